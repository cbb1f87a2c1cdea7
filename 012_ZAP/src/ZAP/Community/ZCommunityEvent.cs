/*
 * Wraps the native community events that ZCommunityConnection's proxies dispatch. The base class
 * reads the owning connection once at construction, and the dispatcher uses that connection as its
 * lookup key. Message events add the sending buddy. Each subclass exposes its payload through
 * getters that query native code on every access and return null when the call does not report OK.
 * The status event instead copies its value in the constructor and disposes its native object at
 * once.
 */
using System;
using System.Reflection;
using ZAP.Core;
using ZAP.MediaUtils;

namespace ZAP.Community
{
  /// <summary>
  /// Base for all community events. Connection is filled by the pointer constructor and stays null
  /// with the parameterless one.
  /// </summary>
  public class ZCommunityEvent : ZEvent
  {
    public ZCommunityConnection Connection;

    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern ZResultCode NZCommunityEvent_GetConnection(IntPtr evt, ref IntPtr connection);

    internal ZCommunityEvent()
    {
    }
      
    /// <summary>
    /// Reading Connection here lets ZCommunityProxy.HandleEvent key on its native pointer without
    /// another native call.
    /// </summary>
    internal ZCommunityEvent(IntPtr obj) : base(obj) 
    {
      Connection = GetConnection();
    }

    /// <summary>
    /// Checks the returned pointer rather than the result code: a zero pointer gives null, and any
    /// other value is inflated as a ZCommunityConnection.
    /// </summary>
    public ZCommunityConnection GetConnection()
    {
      ZCommunityConnection conn = null;
      IntPtr conPtr = IntPtr.Zero;
      NZCommunityEvent_GetConnection(_obj, ref conPtr);
      if (conPtr != IntPtr.Zero)
      {
        conn = (ZCommunityConnection)Inflate(conPtr);
      }
      return conn;
    }

  }
    
  internal class ZCommunityStatusEvent : ZCommunityEvent
  {
    internal static readonly ZString sStatus = (ZString)"status";
    public readonly CommunityState Status;
    public new static readonly ConstructorInfo CtorInfo = typeof(ZCommunityStatusEvent).GetConstructor(
      flagsInternal, null, signatureIntPtr, null);

    /// <summary>
    /// Status is copied into a field before Dispose releases the native event, and Connection was
    /// already set by the base constructor, so both values are held in fields when Dispose runs.
    /// </summary>
    public ZCommunityStatusEvent(IntPtr obj) : base(obj) 
    {
      Status = (CommunityState)GetIntField(sStatus, 0);
      Dispose();
    }
  }

  /// <summary>
  /// Abstract base for events sent by a buddy; Sender() supplies the first argument of the
  /// recommendation, text and audio delegates.
  /// </summary>
  public abstract class ZCommunityMessageEvent : ZCommunityEvent
  {
    public ZCommunityMessageEvent(IntPtr obj) : base(obj) 
    {
    }

    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern ZResultCode NZCommunityMessage_GetSender(IntPtr evt, ref IntPtr buddy);

    /// <summary>
    /// Returns null unless the native lookup reports OK; each call queries native code again.
    /// </summary>
    public ZBuddy Sender()
    {
      ZBuddy buddy = null;
      IntPtr buddyPtr = IntPtr.Zero;
      ZResultCode result = NZCommunityMessage_GetSender(_obj, ref buddyPtr);
      if (result == ZResultCode.OK)
      {
        buddy = (ZBuddy)Inflate(buddyPtr);
      }
      return buddy;
    }

  }
    
  public class ZRecommendationEvent : ZCommunityMessageEvent
  {
    public new static readonly ConstructorInfo CtorInfo = typeof(ZRecommendationEvent).GetConstructor(
      flagsInternal, null, signatureIntPtr, null);

    public ZRecommendationEvent(IntPtr obj) : base(obj) 
    {
    }

    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern ZResultCode NZRecommendation_GetMetaData(IntPtr evt, ref IntPtr metaData);

    /// <summary>
    /// Null on a result other than OK; this value is what OnRecommendation handlers receive as
    /// metadata.
    /// </summary>
    public ZMetaData MetaData()
    {
      ZMetaData data = null;
      IntPtr dataPtr = IntPtr.Zero;
      ZResultCode result = NZRecommendation_GetMetaData(_obj, ref dataPtr);
      if (result == ZResultCode.OK)
      {
        data = (ZMetaData)Inflate(dataPtr);
      }
      return data;
    }
  }

  public class ZTextMessageEvent : ZCommunityMessageEvent
  {
    public new static readonly ConstructorInfo CtorInfo = typeof(ZTextMessageEvent).GetConstructor(
      flagsInternal, null, signatureIntPtr, null);

    public ZTextMessageEvent(IntPtr obj) : base(obj) 
    {
    }

    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern ZResultCode NZTextMessageEvent_GetMessage(IntPtr evt, ref IntPtr msg);

    /// <summary>
    /// Fetched from native code on every access, and null on a result other than OK.
    /// </summary>
    public ZString Message
    {
      get
      {
        IntPtr msg = IntPtr.Zero;
        ZResultCode result = NZTextMessageEvent_GetMessage(_obj, ref msg);
        if (result != ZResultCode.OK)
        {
          return null;
        }
        return (ZString)Inflate(msg);
      }
    }
  }
    
  public class ZAudioMessageEvent : ZCommunityMessageEvent
  {
    public new static readonly ConstructorInfo CtorInfo = typeof(ZAudioMessageEvent).GetConstructor(
      flagsInternal, null, signatureIntPtr, null);

    public ZAudioMessageEvent(IntPtr obj) : base(obj) 
    {
    }

    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern ZResultCode NZAudioMessageEvent_GetMediaObject(IntPtr evt, ref IntPtr media);

    /// <summary>
    /// Fetched on every access in the same way; this is the ZMediaObject handed to OnAudioMessage
    /// handlers.
    /// </summary>
    public ZMediaObject Media
    {
      get
      {
        IntPtr media = IntPtr.Zero;
        ZResultCode result = NZAudioMessageEvent_GetMediaObject(_obj, ref media);
        if (result != ZResultCode.OK)
        {
          return null;
        }
        return (ZMediaObject)Inflate(media);
      }
    }
  }
    
  /// <summary>
  /// Carries account details. First, Last and Avatar each make their own native call, so one can be
  /// null while the others are set.
  /// </summary>
  internal class ZCommunityAccountInfoEvent : ZCommunityEvent
  {
    public ZCommunityAccountInfoEvent(IntPtr nativeObj) : base(nativeObj) 
    {
    }

    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern ZResultCode NZAccountInfoEvent_GetFirst(IntPtr node, ref IntPtr name);
    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern ZResultCode NZAccountInfoEvent_GetLast(IntPtr node, ref IntPtr name);
    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern ZResultCode NZAccountInfoEvent_GetAvatar(IntPtr node, ref IntPtr name);

    public ZString First
    {
      get
      {
        IntPtr first = IntPtr.Zero;
        ZResultCode result = NZAccountInfoEvent_GetFirst(_obj, ref first);
        if (result != ZResultCode.OK)
        {
          return null;
        }
        return (ZString)Inflate(first);
      }
    }

    public ZString Last
    {
      get
      {
        IntPtr last = IntPtr.Zero;
        ZResultCode result = NZAccountInfoEvent_GetLast(_obj, ref last);
        if (result != ZResultCode.OK)
        {
          return null;
        }
        return (ZString)Inflate(last);
      }
    }

    public ZString Avatar
    {
      get
      {
        IntPtr avatar = IntPtr.Zero;
        ZResultCode result = NZAccountInfoEvent_GetAvatar(_obj, ref avatar);
        if (result != ZResultCode.OK)
        {
          return null;
        }
        return (ZString)Inflate(avatar);
      }
    }
  }

  internal class ZCommunityBuddyRequestEvent : ZCommunityEvent
  {
    public ZCommunityBuddyRequestEvent(IntPtr nativeObj) : base(nativeObj) 
    {
    }

    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern ZResultCode NZBuddyRequestEvent_GetBuddy(IntPtr node, ref IntPtr buddy);

    /// <summary>
    /// The requested buddy as a ZString, or null when the native getter does not report OK;
    /// AcceptBuddy and DeclineBuddy take the same type.
    /// </summary>
    public ZString Buddy
    {
      get
      {
        IntPtr buddy = IntPtr.Zero;
        ZResultCode result = NZBuddyRequestEvent_GetBuddy(_obj, ref buddy);
        if (result != ZResultCode.OK)
        {
          return null;
        }
        return (ZString)Inflate(buddy);
      }
    }
  }
}
