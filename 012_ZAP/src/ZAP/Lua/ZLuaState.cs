/*
 * Drives a native Lua interpreter through a handle held by the ZObject base: every instance method
 * forwards _obj and the unwrapped handles of its arguments to a native export. Values are pushed
 * onto the Lua stack, Call runs the callee pushed below them, and the Pop methods read results
 * back. ZLuaFunction and ZLuaMethod push the callee and all arguments while they are being
 * constructed and remember the argument count. A call is therefore prepared in the constructor and
 * run later by Call. The pushes go onto the shared stack immediately, in construction order.
 */
#pragma warning disable 1591

using System.Runtime.InteropServices;

using ZAP.Core;

namespace ZAP.Lua
{
  public class ZLuaState : ZObject
  {
    public ZLuaState(System.IntPtr obj) : base(obj) { }

    public ZLuaState() : base(NZLuaState_Create()) { }

    [DllImport("__Internal")]
    private static extern System.IntPtr NZLuaState_Create();

    /// <summary>
    /// The native result code is returned as is rather than thrown, so callers check it against
    /// ZResultCode values.
    /// </summary>
    public ZResultCode LoadScript(ZString scriptPath) { return NZLuaState_LoadScript(_obj, scriptPath._obj); }

    [DllImport("__Internal")]
    private static extern ZResultCode NZLuaState_LoadScript(System.IntPtr script, System.IntPtr scriptPath);

    /// <summary>
    /// narguments is the number of values pushed after the callee and nresults the number of
    /// results asked for; ZLuaFunction.Call supplies the count it recorded while pushing.
    /// </summary>
    public ZResultCode Call(int narguments, int nresults) { return NZLuaState_Call(_obj,narguments,nresults); }

    [DllImport("__Internal")]
    private static extern ZResultCode NZLuaState_Call(System.IntPtr script, int narguments, int nresults);


    public void PushGlobal(ZString symbol) { NZLuaState_PushGlobal(_obj, symbol._obj); }

    [DllImport("__Internal")]
    private static extern void NZLuaState_PushGlobal(System.IntPtr script, System.IntPtr function);

    public void PushZObject(ZObject obj) { NZLuaState_PushNZObject(_obj, obj._obj); }

    [DllImport("__Internal")]
    private static extern void NZLuaState_PushNZObject(System.IntPtr script, System.IntPtr idx);

    public void PushString(ZString value) { NZLuaState_PushString(_obj, value._obj); }

    [DllImport("__Internal")]
    private static extern void NZLuaState_PushString(System.IntPtr script, System.IntPtr value);

    public void PushInt(int value) { NZLuaState_PushInt(_obj, value); }

    [DllImport("__Internal")]
    private static extern void NZLuaState_PushInt(System.IntPtr script, int value);

    public void PushBool(bool value) { NZLuaState_PushBool(_obj, value); }

    [DllImport("__Internal")]
    private static extern void NZLuaState_PushBool(System.IntPtr script, bool value);

    public void PushTable(ZHashtable value) { NZLuaState_PushTable(_obj, value._obj); }

    [DllImport("__Internal")]
    private static extern void NZLuaState_PushTable(System.IntPtr script, System.IntPtr value);

    public void PushNil() { NZLuaState_PushNil(_obj); }

    [DllImport("__Internal")]
    private static extern void NZLuaState_PushNil(System.IntPtr script);

    /// <summary>
    /// Pushes each argument onto the Lua stack in list order. The ZString and ZHashtable checks
    /// must come before the ZObject check, or those values would be pushed as plain objects instead
    /// of strings and tables. A value of any other type, such as a long or a double, is pushed
    /// as nil, so the count passed to Call still matches what was pushed.
    /// </summary>
    public void PushParameters(params object[] list)
    {
        for (int i=0;i<list.Length;++i)
        {
        object obj = list[i];
        if (obj is int)
            PushInt((int)obj);
        else if (obj is bool)
            PushBool((bool)obj);
        else if (obj is ZString)
            PushString((ZString)((ZString)obj));
        else if (obj is string)
            PushString((ZString)((string)obj));
        else if (obj is ZHashtable)
            PushTable((ZHashtable)((ZHashtable)obj));
        else if (obj is ZObject)
            PushZObject((ZObject)obj);
        else
            PushNil();
        }
    }

    /// <summary>
    /// A zero pointer from native code becomes null instead of being wrapped, so callers must test
    /// for null; PopTable and GetVersion follow the same rule.
    /// </summary>
    public ZString PopString()
    {
        System.IntPtr ptr = NZLuaState_PopString(_obj);
        if (ptr == System.IntPtr.Zero)
            return null;

        return new ZString(ptr);
    }

    [DllImport("__Internal")]
    private static extern System.IntPtr NZLuaState_PopString(System.IntPtr script);

    public int PopInt() { return NZLuaState_PopInt(_obj); }

    [DllImport("__Internal")]
    private static extern int NZLuaState_PopInt(System.IntPtr script);

    public bool PopBool() { return NZLuaState_PopBool(_obj); }

    [DllImport("__Internal")]
    private static extern bool NZLuaState_PopBool(System.IntPtr script);

    public ZHashtable PopTable()
    {
        System.IntPtr ptr = NZLuaState_PopTable(_obj);
        if (ptr == System.IntPtr.Zero)
            return null;
        
        return new ZHashtable(ptr);
    }

    [DllImport("__Internal")]
    private static extern System.IntPtr NZLuaState_PopTable(System.IntPtr script);

    // FACTORIES

    public ZLuaMethod Method(ZString theObject, ZString methodName, params object[] list)
    {
      // Constructing the call object already pushes onto this state's stack, before Call is
      // invoked.
      return new ZLuaMethod(this,theObject,methodName,list);
    }

    public ZLuaFunction Function(ZString functionName, params object[] list)
    {
      return new ZLuaFunction(this,functionName,list);
    }

    public static ZString GetVersion()
    {
        System.IntPtr ptr = NZLuaState_GetVersion();
        if (ptr == System.IntPtr.Zero)
            return null;
        return new ZString(ptr);
    }

    [DllImport("__Internal")]
    private static extern System.IntPtr NZLuaState_GetVersion();
  }


  public class ZLuaFunction
  {
    /// <summary>
    /// The function is looked up as a global and pushed first, then the arguments, so it sits below
    /// them on the stack. With an empty list nothing more is pushed and narguments stays 0.
    /// </summary>
    public ZLuaFunction(ZLuaState L, ZString functionName, params object[] list)
    {
      lua = L;
      lua.PushGlobal(functionName);
      narguments = list.Length;
      if (narguments > 0)
        lua.PushParameters(list);
    }

    /// <summary>
    /// Call() asks for zero results; pass a count to leave that many results for the Pop methods.
    /// </summary>
    public ZResultCode Call() { return Call(0); }
    public ZResultCode Call(int nresults) { return lua.Call(narguments,nresults); }

    protected int narguments;
    protected ZLuaState lua;
  }

  public class ZLuaMethod : ZLuaFunction
  {
    /// <summary>
    /// The base constructor pushes the global LZObject_Call with no arguments, leaving narguments
    /// at 0. This body then pushes the global named by theObject and the method name as its first
    /// two arguments. Example: object name "player", method "draw" and arguments 5 and true leave
    /// LZObject_Call, player, "draw", 5, true on the stack, with narguments at 4.
    /// </summary>
    public ZLuaMethod(ZLuaState L, ZString theObject, ZString methodName, params object[] list) : base(L,kMethodCaller) 
    {      
      lua.PushGlobal(theObject);
      lua.PushString(methodName);
      narguments = 2;
      if (list.Length > 0)
      {
        lua.PushParameters(list);
        narguments += list.Length;
      }
    }
    protected static readonly ZString kMethodCaller = new ZString("LZObject_Call");
  }

}
