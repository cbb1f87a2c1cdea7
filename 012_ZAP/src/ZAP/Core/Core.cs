/*
 * Provides the core runtime plumbing: a debug applet that runs debug commands and periodic tasks,
 * a time-ordered event queue, a distributor that fans events out by type, several event classes,
 * an enumerator over native lists, and 8-bit-fraction fixed-point arithmetic. An event given to
 * ZEventDistributor.DistributeEvent is posted to every context that requested its type or one of
 * its base types. ZEventQueue keeps its events in a linked list sorted by Time, and GetNextEvent
 * blocks on a monitor until the head event is due. ZDebug keeps its commands and tasks in static
 * collections shared by every caller. Many members are thin wrappers over native functions
 * imported from "__Internal".
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ZAP.Core
{
/// <summary>
/// Singleton applet that runs on its own ZContext. It handles ZDebugCommandEvent by looking up a
/// registered command by name and running it. It handles ZDebugPeriodicTaskEvent by running every
/// registered task in turn.
/// </summary>
public class ZDebug : ZFacelessApplet, IZEventHandler
{
    /// <summary>
    /// Set by Init and cleared by Shutdown; it is the only reference to the applet held here.
    /// </summary>
    private static ZDebug instance;

    public class Component : ZComponent
	{
	    /// <summary>
	    /// These are the components whose singletons ZDebug reads. The constructor uses
	    /// ZAPManager.Instance.RootContext and Start uses ZEventDistributor.Instance, so both must
	    /// already exist when Init runs.
	    /// </summary>
	    private static readonly Type[] dependencies = new Type[] {typeof(global::ZAP.Core.ZAPManager.Component),
	                                                             typeof(global::ZAP.Core.ZEventDistributor.Component)};
	    public override Type[] Dependencies
	    {
	        get { return Component.dependencies; }
	    }
	    
		public override void Init()
		{
			ZDebug.Init();
		}
		
		public override void Shutdown()
		{
			ZDebug.Shutdown();
		}
	}

	/// <summary>
	/// Because of Conditional("DEBUG"), calls to this import are removed unless DEBUG is defined
	/// where the call is compiled.
	/// </summary>
	[DllImport("__Internal", CharSet=CharSet.Ansi)]
	[Conditional("DEBUG")]
	private static extern void NZDebug_WriteLine(System.IntPtr msg);
	
	[DllImport("__Internal", CharSet=CharSet.Ansi)]
	private static extern void NZDebug_Panic(System.IntPtr msg);
	
	[DllImport("__Internal", CharSet=CharSet.Ansi)]
	private static extern void NZDebug_DumpStackTrace();
	
	[DllImport("__Internal", CharSet=CharSet.Ansi)]
	private static extern void NZDebug_DumpStackTraces();

	/// <summary>
	/// Private, so only Init creates the applet. It builds a child of the root context named
	/// "ZDebug" that runs this applet at below-normal thread priority. WaitForRunning is assigned
	/// before Start, so the setting is already in place when the context starts.
	/// </summary>
	private ZDebug() : base()
	{
		global::ZAP.Core.ZContext context = new global::ZAP.Core.ZContext(global::ZAP.Core.ZAPManager.Instance.RootContext, new ZString("ZDebug"), this, ThreadPriority.BelowNormal, null);
		context.WaitForRunning = true;
		context.Start();
	}
	
	/// <summary>
	/// Signature of a registered command. HandleEvent always passes 0 as id, and args is the
	/// argument string split on single spaces.
	/// </summary>
	public delegate void Command(int id, string[] args);

	//---> list of all registered commands, hashed on name
    private static Hashtable commands = new Hashtable();
	//---> list of periodic tasks (ZDebugTask)
    private static System.Collections.ArrayList tasks = new System.Collections.ArrayList();
    
    private static readonly ZString sName = "ZDebug";

	/// <summary>
	/// Registers this handler for both debug event types on the current context, then asks the
	/// distributor to deliver those types there. Each RequestEvent adds one to this context's
	/// count. Stop's matching UnrequestEvent calls must therefore resolve ZContext.Context to the
	/// same context, or UnrequestEvent throws.
	/// </summary>
	public override void  Start(params System.Object[] args)
	{
		ZContext.Context.RegisterEventHandler(this, typeof(ZDebugCommandEvent));
		ZContext.Context.RegisterEventHandler(this, typeof(ZDebugPeriodicTaskEvent));
		ZEventDistributor.Instance.RequestEvent(typeof(ZDebugCommandEvent));
		ZEventDistributor.Instance.RequestEvent(typeof(ZDebugPeriodicTaskEvent));
	}
	
	/// <summary>
	/// Reverses Start. It drops one distributor request for each of the two types, then unregisters
	/// the handler from the current context.
	/// </summary>
	public override void  Stop()
	{
		ZEventDistributor.Instance.UnrequestEvent(typeof(ZDebugCommandEvent));
		ZEventDistributor.Instance.UnrequestEvent(typeof(ZDebugPeriodicTaskEvent));
		ZContext.Context.UnregisterEventHandler(this);
	}

	//************* Static public methods *************//
	
	[Conditional("DEBUG")]
	public static void WriteLine(string fmt, params object[] args)
	{
		ZString outputStr = ZString.Format(fmt, args);
	}

	[Conditional("DEBUG")]
	public static void Assert(bool condition)
	{
		// The method and every call to it disappear unless DEBUG is defined. On failure it breaks
		// into an attached debugger first, so the failing frame can be inspected, and then throws
		// ZException.
		if (!condition)
		{
			ZString assertMessage = ZString.Create("assertion failed");
			if (Debugger.IsAttached)
			{
				Debugger.Break();
			}
			throw new ZException(assertMessage);
		}
	}
	
	[Conditional("DEBUG")]
	public static void Assert(bool condition, string fmt, params object[] args)
	{
		if (!condition)
		{
			// The message is built only when the condition fails. fmt is formatted with args and
			// then wrapped, so Assert(false, "x={0}", -1) throws with "assert failed: x=-1".
			ZString assertMessage = ZString.Format("assert failed: {0}", ZString.Format(fmt, args));
			if (Debugger.IsAttached)
			{
				Debugger.Break();
			}
			throw new ZException(assertMessage);
		}
	}
	
	public static void Panic(ZString msg)
	{
		// Passes msg._obj, the string's native handle, directly to the native panic routine.
		// Unlike the assert methods, this is not conditional on DEBUG.
		NZDebug_Panic(msg._obj);
	}

	//*************** Static Commands ****************//

	[Conditional("DEBUG")]
	public static void RegisterCommand(ZString cmd, Command func, ZString desc)
	{
	    // The ZDebugCommand constructor registers the name and description with the native side
	    // before Add runs. Hashtable.Add throws when a key equal under ZString's equality is
	    // already present.
	    commands.Add(cmd, new ZDebugCommand(cmd, func, desc));        
	}
	
	//***************** Profiling ******************//

	[Conditional("DEBUG")]
	public static void RegisterPeriodicTask(ZDebugTask task) {
		// Tasks run in registration order on every periodic-task event, and a task added twice
		// runs twice.
		tasks.Add(task);
	}
	
	public static void DumpStackTrace()
	{
		// The native routine decides where the trace is written. Neither dump method depends on
		// DEBUG.
		NZDebug_DumpStackTrace();
	}
	
	public static void DumpStackTraces()
	{
		NZDebug_DumpStackTraces();
	}
	
	public bool HandleEvent(ZEvent evt)
	{
		// Both known event types return true even when the command name is unknown, so they always
		// count as handled. Any other event returns false.
		if (evt is ZDebugCommandEvent) {
		    ZDebugCommandEvent commandEvent = (ZDebugCommandEvent)evt;
		    // The Hashtable indexer returns null for a missing key, so an unknown command name is
		    // ignored instead of throwing.
		    ZDebugCommand command = (ZDebugCommand)commands[commandEvent.Command];
		    if (command != null)
		        command.Execute(0, commandEvent.Arguments.ToString().Split(' '));
		    return true;
		} else if (evt is ZDebugPeriodicTaskEvent) {
		    /* Run each periodic task */
		    foreach (ZDebugTask task in tasks) {
		        // An exception from one task is swallowed so that the later tasks in the list
		        // still run on this tick. Commands have no such guard, so their exceptions
		        // propagate.
		        try {
		            task();
		        } catch {}
		    }
		    return true;
	    }
	    
	    return false;
	}
	
	//********************************//
	
	ZString IZEventHandler.Name
	{
		get { return this.Name; }
	}
	
	/// <summary>
	/// Called through Component.Init. Shutdown only drops the reference and does not call Stop.
	/// </summary>
	private static void Init()
	{
		instance = new ZDebug();
	}
	
	private static void Shutdown()
	{
		instance = null;
	}
}

/// <summary>
/// Base for named debug values. It stores a name and a type-name string, which subclasses supply
/// through the constructor.
/// </summary>
public abstract class ZDebugVariable
{
    // Pointer to the C++ ZDebug::Variable opaque object.
    protected IntPtr _obj;
    protected ZString name;
    protected ZString type;

    protected ZDebugVariable(ZString name, ZString type)
    {
        this.name = name;
        this.type = type;
    }
    
    public bool Enabled
    {
        get { return false; }
    }
    
    public ZString Name
    {
        get { return name; }
    }
    
    public ZString Type
    {
        get { return type; }
    }
    
    [Conditional("DEBUG")]
    public void Set(long val)
    {
        if (this.Enabled) {
        }
    }
    
    [Conditional("DEBUG")]
    public void Set(object val)
    {
        if (this.Enabled) {
        }
    }
    
    [Conditional("DEBUG")]
    public void Set(string val)
    {
        if (this.Enabled) {
        }
    }
    
    [Conditional("DEBUG")]
    public void Set(ZString str)
    {
        if (this.Enabled) {
        }
    }
    
    [DllImport("__Internal", CharSet=CharSet.Ansi)]
	[Conditional("DEBUG")]
    private static extern void NZDebugVariable_SetLong(IntPtr nzvar, long val);
	
	[DllImport("__Internal", CharSet=CharSet.Ansi)]
	[Conditional("DEBUG")]
    private static extern void NZDebugVariable_SetString(IntPtr nzvar, IntPtr val);
}

public class ZDebugString : ZDebugVariable
{
    /// <summary>
    /// Type name passed to the base constructor and returned by the Type property.
    /// </summary>
    private static readonly ZString sType = ("System.String");
    
    public ZDebugString(ZString name) : base(name, sType)
    {}

    [Conditional("DEBUG")]
    public void WriteLine(string fmt, params object[] args)
    {
        if (this.Enabled) {
        }
    }
}

public class ZDebugInt : ZDebugVariable
{
    /// <summary>
    /// Type name passed to the base constructor and returned by the Type property.
    /// </summary>
    private static readonly ZString sType = ("System.Int64");
    
    public ZDebugInt(ZString name) : base(name, sType)
    {}
}

/// <summary>
/// Pairs a managed delegate with a native command registration. The base ZObject receives the
/// handle returned by NZDebug_RegisterManagedCommand, so native registration happens before func
/// and name are assigned.
/// </summary>
class ZDebugCommand : ZObject
{
    [DllImport("__Internal", CharSet=CharSet.Unicode)]
    private static extern IntPtr NZDebug_RegisterManagedCommand(IntPtr name, IntPtr desc);

    public ZDebugCommand(ZString name, ZDebug.Command func, ZString desc) : 
        base(NZDebug_RegisterManagedCommand(name._obj, desc._obj))
    {
        this.func = func;
        this.name = name;
    }
    
    public ZString Name
    {
        get { return this.name; }
    }

    public void Execute(int id, string[] args)
    {
        // Invokes the delegate directly. Any exception reaches the caller of HandleEvent.
        func(id, args);
    }
    
    ZDebug.Command func;
    ZString name;
}

internal class ZDebugCommandEvent : ZEvent
{
	/// <summary>
	/// The IntPtr-taking constructor, found once by reflection using ZObject's internal binding
	/// flags and IntPtr signature. It lets code construct this event from a native handle without
	/// naming the type.
	/// </summary>
	public readonly static System.Reflection.ConstructorInfo CtorInfo =
	  typeof(ZDebugCommandEvent).GetConstructor(ZObject.flagsInternal, null, ZObject.signatureIntPtr, null);

	static readonly ZString commandField = "command";
	static readonly ZString argumentsField = "arguments";
	public ZDebugCommandEvent()
	{}
	
    public ZDebugCommandEvent(System.IntPtr obj):base(obj)
    {
		// Both string fields are read before Dispose; after that only the copied ZString values
		// are used.
		Command = GetStringField(commandField);
		Arguments = GetStringField(argumentsField);
		this.Dispose();
    }
	
	public ZString Command;
	public ZString Arguments;
}

internal class ZDebugPeriodicTaskEvent : ZEvent
{
	public readonly static System.Reflection.ConstructorInfo CtorInfo =
	  typeof(ZDebugPeriodicTaskEvent).GetConstructor(ZObject.flagsInternal, null, ZObject.signatureIntPtr, null);

	public ZDebugPeriodicTaskEvent()
	{}
	
    public ZDebugPeriodicTaskEvent(System.IntPtr obj):base(obj)
    {
        // Carries no data, so the native object is disposed as soon as the wrapper exists.
        this.Dispose();
    }
}

/// <summary>
/// Wraps a native enumerator and serves as both IEnumerable and IEnumerator. GetEnumerator returns
/// this without calling Reset, so a second foreach over the same instance continues from where the
/// first one stopped unless Reset is called.
/// </summary>
public class ZEnumerator : ZObject, IEnumerator, IEnumerable
{
	[DllImport("__Internal", CharSet=CharSet.Ansi)]
	private static extern System.IntPtr NZEnumerator_GetManagedItemType(System.IntPtr nzList);

	[DllImport("__Internal", CharSet=CharSet.Ansi)]
    private static extern void NZEnumerator_Reset(IntPtr obj);
	
	[DllImport("__Internal", CharSet=CharSet.Ansi)]
	private static extern byte NZEnumerator_MoveNext(IntPtr obj);
	
	[DllImport("__Internal", CharSet=CharSet.Ansi)]
    private static extern IntPtr NZEnumerator_Current(IntPtr obj);


    public ZEnumerator(IntPtr obj) : base(obj)
    {
        // The constructor for the items is resolved once from the list's managed item type. It may
        // be null, in which case Current falls back to the untyped Inflate.
        constructor = FindConstructorInfo(NZEnumerator_GetManagedItemType(obj));
    }
    
    public object Current
    {
        get
		{
			// Current asks the native side for the item and runs Inflate on every read.
			IntPtr p = NZEnumerator_Current(_obj);
			if (constructor != null)
				return Inflate(constructor, p);
			return Inflate(p);
		}
    }

    public IEnumerator GetEnumerator()
    {
        return this;
    }

    public bool MoveNext()
    {
        // The native call returns a byte, and any nonzero value means an item is available.
        return NZEnumerator_MoveNext(_obj) != 0;
    }

    public void Reset()
    {
        NZEnumerator_Reset(_obj);
    }
    
    System.Reflection.ConstructorInfo constructor;
}

/// <summary>
/// Adapts a name and a delegate to IZEventHandler, so a handler can be registered without writing a
/// class. The delegate's result is returned as the handled flag.
/// </summary>
public class ZEventHandler : IZEventHandler
{
    private ZEventDelegate eventDelegate;
    private ZString name;
    
    public ZEventHandler(ZString name, ZEventDelegate eventDelegate)
    {
        this.name = name;
        this.eventDelegate = eventDelegate;
    }
    
    public ZString Name
    {
        get { return this.name; }
    }
    
    public bool HandleEvent(ZEvent evt)
    {
        return eventDelegate(evt);
    }
}

/// <summary>
/// Marker base class. ZEventQueue.PostEvent removes the first queued event of exactly the same
/// runtime type before inserting, so repeated posts replace the pending one instead of piling up.
/// </summary>
public abstract class ZUniqueEvent : ZEvent
{
    public ZUniqueEvent() : base()
    {}
    
    public ZUniqueEvent(long time) : base(time)
    {}
}

/// <summary>
/// Carries the handler that should receive it. Invoke calls handler.HandleEvent(this) and ignores
/// the returned bool. Without an explicit time, the event's Time is ZTime.Now.
/// </summary>
public abstract class ZCallbackEvent : ZEvent
{
    private IZEventHandler handler;
    
    protected ZCallbackEvent(IZEventHandler handler) : this(handler, ZTime.Now)
    {}
    
    protected ZCallbackEvent(IZEventHandler handler, long time) : base(time)
    {
        this.handler = handler;
    }
    
    public void Invoke()
    {
        handler.HandleEvent(this);
    }
}

public class ZTimerCallbackEvent : ZCallbackEvent
{
    /// <summary>
    /// The delay is added to the current time; for example, Now 5000 with delay 200 gives Time
    /// 5200.
    /// </summary>
    public ZTimerCallbackEvent(IZEventHandler handler, int delay) : this(handler, ZTime.Now + delay)
    {}
    
    public ZTimerCallbackEvent(IZEventHandler handler, long time) : base(handler, time)
    {}
}

public class ZTimerEvent : ZEvent
{
    /// <summary>
    /// Time is the start time plus Delay. ID defaults to 0 and lets a handler tell its timers
    /// apart.
    /// </summary>
    public readonly int Delay;
    public readonly int ID;
    
    public ZTimerEvent(int delay) : this(delay, 0)
    {}
    
    public ZTimerEvent(int delay, int id) : this(ZTime.Now, delay, id)
    {}

    /// <summary>
    /// Same as the three-argument constructor with id 0.
    /// </summary>
    public ZTimerEvent(long time, int delay) : base(time + delay)
    {
        Delay = delay;
        ID = 0;
    }

    public ZTimerEvent(long time, int delay, int id) : base(time + delay)
    {
        Delay = delay;
        ID = id;
    }
    
    public override string ToParamString()
    {
        // Appends Delay and ID to the base text, for example "..., Delay=200, ID=3".
        return string.Format("{0}, Delay={1}, ID={2}", base.ToParamString(), Delay, ID);
    }
}

public sealed class ZLogStampedEvent : ZEvent
{
	public ZLogStampedEvent(System.IntPtr obj) : base(obj)
	{
		// Reads no fields, so the native object is disposed immediately.
		this.Dispose();
	}
}

public sealed class ZShutdownEvent : ZEvent
{
    public readonly bool RebootOS;
    
	public ZShutdownEvent(System.IntPtr obj) : base(obj)
	{
		// A nonzero native int field becomes true. It is read before Dispose.
		RebootOS = GetIntField("rebootOS") != 0;
		this.Dispose();
	}
}

///<summary>
/// This class manages a time-ordered queue for event delivery.
/// Usage: EventQueue.GetNextEvent() pops the next event from the queue.
/// Usage: EventQueue.PostEvent(event) posts an event to the queue.
///</summary>
public class ZEventQueue
{
	/// <summary>
	/// These static imports act on the native queue, not on the managed list that an instance
	/// keeps.
	/// </summary>
	[DllImport("__Internal", CharSet=CharSet.Ansi)]
    private static extern System.IntPtr NZEventQueue_GetEvent(uint waitInMs);

    [DllImport("__Internal", CharSet=CharSet.Ansi)]
    private static extern void NZEventQueue_CancelGet();

    [DllImport("__Internal", CharSet=CharSet.Ansi)]
    private static extern System.IntPtr NZEventQueue_Stop();
        
    [DllImport("__Internal", CharSet=CharSet.Ansi)]
    private static extern void NZEventQueue_ResetKeyDownEvents();

    [DllImport("__Internal", EntryPoint="NZEventQueue_PostButton", CharSet=CharSet.Ansi)]
    public static extern void PostButtonEvent(int source, int button, int state);
    
    [DllImport("__Internal", EntryPoint="NZEventQueue_PostWheel", CharSet=CharSet.Ansi)]
    public static extern void PostWheelEvent(int source, int delta);
    
    [DllImport("__Internal", EntryPoint="NZEventQueue_PostVolumeWheel", CharSet=CharSet.Ansi)]
    public static extern void PostVolumeWheelEvent(int source, int delta);

    /// <summary>
    /// Singly linked node. The list runs from head to tail in ascending Evt.Time, and events with
    /// equal times stay in posting order.
    /// </summary>
    private sealed class EventWrapper
    {
        public ZEvent Evt;
        public EventWrapper Next;
        
        public EventWrapper(ZEvent evt)
        {
            Evt = evt;
        }
    }
    
    //********* Constructors *********//

    public ZEventQueue(ZString name) 
    {
        // Every list access except Count goes through this monitor.
        myLock = new ZMonitor(name);
    }
    
    //********* Public methods *********//

    public int Count 
    {
        get { return count; }
    }

    public int PastDueCount
    {
        get 
        {
            // Returns 0 after Shutdown. Otherwise it counts leading events with Time not later
            // than now and stops at the first future event, which is valid because the list is
            // sorted. For example, times 100, 200, 300 at now 250 give 2.
            if (shutdown) return 0;
            
            myLock.Enter();
            int count = 0;

            long now = ZTime.Now;
            EventWrapper wrapper;
            for (wrapper = head; wrapper != null && now >= wrapper.Evt.Time; wrapper = wrapper.Next)
            {
                count++;
            }
            
            myLock.Exit();
            return count;
        }
    }
    
    // Post event to the event queue
    public void PostEvent(ZEvent e)
    {
        // A null event is rejected before the lock is taken.
        if (e == null)
            throw new ArgumentNullException("null event posted"); 
            
        try
        {
            myLock.Enter();
            // After Shutdown, posts are silently dropped. The return still passes through finally,
            // so the monitor is exited.
            if (shutdown) return;
            
            bool wakeup = false;

            EventWrapper newHeadWrapper = new EventWrapper(e);

            // If this event is unique, remove the preceding event of the same type.
            if (e is ZUniqueEvent && head != null)
            {
                // The match is on the exact runtime type, so subclasses count as different types.
                // If removing the head empties the queue, the insert below takes the empty-queue
                // branch and wakes a waiter.
                if (head.Evt.GetType() == e.GetType())
                {
                    head = head.Next;
                    if (head == null)
                        tail = null;
                    count--;
                }
                else
                {
                    EventWrapper wrapper, next;
                    wrapper = head;
                    // The scan stops after the first match. If the removed node was the tail, tail
                    // moves back to its predecessor.
                    for (next = wrapper.Next; next != null; next = next.Next)
                    {
                        if (next.Evt.GetType() == e.GetType())
                        {
                            wrapper.Next = next.Next;
                            if (next == tail)
                                tail = wrapper;
                            count--;
                            break;
                        }
                        
                        wrapper = next;
                    }
                }
            }
            
            if (head == null)
            {
                // There are four placement cases. An empty queue makes the event both head and
                // tail, and a waiter blocked on an empty queue is woken.
                newHeadWrapper.Next = null;
                tail = head = newHeadWrapper;
                wakeup = true;
            }
            else if (e.Time >= tail.Evt.Time)
            {
                // An event whose Time is not earlier than the tail's is appended, so equal
                // timestamps keep FIFO order without a walk. The head is unchanged, so no wakeup
                // is needed.
                newHeadWrapper.Next = null;
                tail.Next = newHeadWrapper;
                tail = newHeadWrapper;
            }
            else if (e.Time < head.Evt.Time)
            {
                // An event earlier than the head becomes the new head. A waiter sleeping until the
                // old head's time must recompute its wait, so wakeup is set.
                newHeadWrapper.Next = head;
                head = newHeadWrapper;
                wakeup = true;
            }
            else
            {
                EventWrapper wrapper;
                // The walk stops at the last node whose successor has a later Time. It always ends
                // because in this branch the tail's Time is greater than e.Time. For example, with
                // times 10, 20, 30, posting 20 inserts after the existing 20 and before 30.
                for (wrapper = head; e.Time >= wrapper.Next.Evt.Time; wrapper = wrapper.Next) {}
                newHeadWrapper.Next = wrapper.Next;
                wrapper.Next = newHeadWrapper;
            }

            count++;
            // Pulse only when the head changed, because appends and middle inserts leave the
            // earliest due time unchanged.
            if (wakeup)
            {
                myLock.Pulse();
            }
        }			
		finally
		{
			myLock.Exit();
		}
    }

    // Find an event of the specified class in the queue, or return null
    public ZEvent FindEventType(Type t)
    {
        try
		{
			// Returns the earliest queued event of exactly type t, or null. Returning from inside
			// the loop still exits the monitor through finally.
			myLock.Enter();
			for (EventWrapper wrapper = head; wrapper != null; wrapper = wrapper.Next)
			{
				if (wrapper.Evt.GetType() == t)
					return wrapper.Evt;
			}
            return null;
		}			
		finally
		{
			myLock.Exit();
		}
        
    }
    
    // Replace an event in queue with another one.  Keep the old event's time.
    public bool ReplaceEvent(ZEvent oldEvt, ZEvent newEvt)
    {
        try
		{
			myLock.Enter();
			for (EventWrapper wrapper = head; wrapper != null; wrapper = wrapper.Next)
			{
				// The match is by reference identity. The method returns false when oldEvt is not
				// queued.
				if (wrapper.Evt == oldEvt) 
				{
				    // The queue is sorted by time, so newEvt will go into
				    // exactly the same position that oldEvt was, given it
				    // was in sorted order.
				    wrapper.Evt = newEvt;
				    return true;
				}
			}
			return false;
		}			
		finally
		{
			myLock.Exit();
		}
    }
    
    // Remove a given event from the queue (used for timers) 
    public bool CancelEvent(ZEvent e)
    {
        try
		{
			// Removes by reference identity and returns false when the queue is empty or e is
			// absent. No Pulse is needed: a waiter timed to the removed head wakes at that time,
			// rechecks the head and waits again.
			myLock.Enter();

            // Empty queue
            if (head == null)
                return false;
            
            // If we need to cancel the head
            if (head.Evt == e)
            {
                EventWrapper wrapper = head;
                head = head.Next;
                // Clears the removed node's link, and tail is reset when the list becomes empty.
                wrapper.Next = null;
                if (head == null)
                    tail = null;
                count--;
                return true;
            }
            
            // Remove it from somewhere in the list
            EventWrapper wrapper1 = head;
            for (EventWrapper wrapper2 = wrapper1.Next; wrapper2 != null; wrapper2 = wrapper2.Next)
            {
                if (wrapper2.Evt == e)
                {
                    wrapper1.Next = wrapper2.Next;
                    if (wrapper2 == tail)
                        tail = wrapper1;
                    EventWrapper temp = wrapper2;
                    wrapper1 = wrapper2;
                    wrapper2 = wrapper2.Next;
                    temp.Next = null;
                    count--;
                    return true;
                }
                else
                {
                    wrapper1 = wrapper2;
                }
            }
		}			
		finally
		{
			myLock.Exit();
		}
        return false;
    }

    //
    // Return the amount of time to wait until the next event becomes available.
    // Return 0 if the event queue has been shutdown.
    // Return long.MaxValue if queue is empty
    public long TimeToNextEvent()
    {
        try
		{
			myLock.Enter();

			// After Shutdown this returns 0, the same value as an event due now. If the head is
			// overdue the result is negative; for example, Time 1500 at now 1600 gives -100.
			if (shutdown) return 0;
			if (head == null) return long.MaxValue;

			return head.Evt.Time - ZTime.Now;
		}			
		finally
		{
			myLock.Exit();
		}
    }

	// Return next time-ordered event.
	// If there are no events in the queue, block until one is posted.
	// Return null if the event queue has been shutdown.
    public ZEvent GetNextEvent()
    {
        try
		{
			myLock.Enter();
    
            // The loop rechecks shutdown and the head after every wake. A wake can come from
            // Shutdown, from a new earlier head, from a post into an empty queue, or from a
            // timeout.
            while (true)
            {
            	if (shutdown) return null;

                if (head == null)
                {
                    myLock.Wait();	// block until PostEvent signals
                } 
                else 
                {
                	long now = ZTime.Now;
                	if (now >= head.Evt.Time)
                    	break;
                    
                    // Waits only until the head's Time, so an earlier post that Pulses can cut the
                    // wait short.
                    int wait = (int) (head.Evt.Time - now);
				    myLock.Wait(wait);	// block until PostEvent signals or event is ready to run    
                }        
			}
			
            // Pops the head, clears its link and resets tail when the list becomes empty.
            EventWrapper wrapper = head;
            head = wrapper.Next;
            wrapper.Next = null;
            if (head == null)
                tail = null;
            count--;
            return wrapper.Evt;
		}			
		finally
		{
			myLock.Exit();
		}						
    }


    public void Shutdown()
    {
		myLock.Enter();

        // Shutdown is idempotent. The single Pulse lets a thread blocked in GetNextEvent see the
        // flag and return null. Events still queued are never returned after that.
        if (!shutdown)
        {
            shutdown = true;
            myLock.Pulse();
        }
        
		myLock.Exit();
    }

    //********* Native queue access *********//

    internal static IntPtr GetEvent(uint waitInMs)
    {
        return NZEventQueue_GetEvent(waitInMs);
    }

    public static void CancelGet()
    {
        NZEventQueue_CancelGet();
    }

    public static void Stop()
    {
        NZEventQueue_Stop();
    }

    public static void ResetKeyDownEvents()
    {
        NZEventQueue_ResetKeyDownEvents();
    }

    //********* Private members *********//

    private int count;
    private bool shutdown;
    private EventWrapper head, tail;
    private ZMonitor myLock;
}

///<summary>
/// A distributor takes all events that were registered with it and copies 
/// them to the queues of all the contexts.  Each event of the same type 
/// and context counts as a reference, so you must unregister for all 
/// events of that type in that context for it to actually stop getting
/// the event.
///</summary>
public class ZEventDistributor
{
    /// <summary>
    /// Has no dependencies, so it can be initialised before the components that call Instance.
    /// </summary>
    public class Component : ZComponent
	{
	    private static readonly Type[] dependencies = new Type[0];
	    public override Type[] Dependencies
	    {
	        get { return Component.dependencies; }
	    }
	    
		public override void Init()
		{
			global::ZAP.Core.ZEventDistributor.Init();
		}
		
		public override void Shutdown()
		{
			global::ZAP.Core.ZEventDistributor.Shutdown();
		}
	}

    /// <summary>
    /// One entry per event type and context. Count starts at 1 and tracks how many requests are
    /// outstanding.
    /// </summary>
    private sealed class DistributorRegistryEntry
    {
        public readonly ZContext Destination;
        public int Count;

        public DistributorRegistryEntry(ZContext destination)
        {
            Destination = destination;
            Count = 1;
        }
    }
    
    //********* Constructors *********//

	public ZEventDistributor()
	{
		// The initial capacity of 64 applies to the number of distinct event types. A single lock
		// object guards the registry and every list in it.
		registry = new Hashtable(64);
		myLock = new Object();
	}
	
	public static ZEventDistributor Instance
	{
		get { return instance; }
	}

    //********* Public methods *********//
    
    public void RequestEvent(Type eventType)
    {
        // Registers for the current ZContext.Context.
        RequestEvent(eventType, ZContext.Context);
    }
    
    public void RequestEvent(Type eventType, ZContext destination)
    {
        lock(myLock)
        {
            // DistributeEvent stops before it reaches ZEvent, so a registration for ZEvent itself
            // could never be delivered.
            if (eventType == typeof(ZEvent))
                throw new InvalidOperationException("Requesting to get all ZEvents is inefficient and not allowed.");

			// Get the list of requestees for this event type
            ArrayList theList = (ArrayList) registry[eventType];
            if (theList == null)
            {
                theList = new ArrayList(10);
                registry[eventType] = theList;
            }

			// Check target to see if it is already a requestee
            foreach (DistributorRegistryEntry requestee in theList)
            {
                // A repeated request from the same context only increments Count, so it must be
                // balanced by the same number of unrequests.
                if (requestee.Destination == destination)
                {
                    requestee.Count++;
                    return;
                }
            }

			// New requestee, put on list
            theList.Add(new DistributorRegistryEntry(destination));
        }
    }
    
    public void UnrequestEvent(Type eventType)
    {
        UnrequestEvent(eventType, ZContext.Context);
    }

    public void UnrequestEvent(Type eventType, ZContext destination)
    {
        lock(myLock)
        {
            ArrayList theList = (ArrayList) registry[eventType];
            if (theList != null)
            {
                foreach (DistributorRegistryEntry requestee in theList)
                {
                    if (requestee.Destination == destination)
                    {
                        // Returning right after Remove means the foreach never advances over the
                        // modified list. The throw below is reached when the type was never listed
                        // or the context has no entry, including after its Count hit 0. For
                        // example, two requests followed by three unrequests make the third throw.
                        requestee.Count--;
                        
                        if (requestee.Count == 0)
                        {
                            theList.Remove(requestee);
                        }
                        return;
                    }
                }
            }

            throw new InvalidOperationException("Unrequest for an event that was never requested.  Check the context?");
		}
    }
    
    public void UnrequestAll(ZContext destination)
    {
        lock(myLock)
        {
            // Removes the destination from every type regardless of its counts. Iterating
            // backwards keeps RemoveAt from shifting entries not yet visited. Empty lists stay in
            // the registry, which DistributeEvent tolerates.
            foreach (DictionaryEntry theEntry in registry)
            {
                ArrayList theList = (ArrayList) theEntry.Value;
                for (int i = theList.Count - 1; i >= 0; --i) 
                {
                    DistributorRegistryEntry requestee = (DistributorRegistryEntry) theList[i];
                    if (requestee.Destination == destination)
                    {
                        theList.RemoveAt(i);
                    }
                }
			}
        }
    }
    
    public bool DistributeEvent(ZEvent evt)
    {
        lock(myLock)
        {
			bool deliveredAtLeastOnce = false;
            // Deliver the event to every requestee, whether or not they are interested
            // in the direct event type -- it might be interesting as a superclass
            // event.
            for (Type eventType = evt.GetType(); eventType != typeof(ZEvent); eventType = eventType.BaseType) 
            {
				// Get the requestees for this event
                ArrayList theList = (ArrayList) registry[eventType];
                if (theList != null)
                {
                    foreach (DistributorRegistryEntry requestee in theList)
                    {
						// The same instance is posted to every requestee while the lock is held.
						requestee.Destination.PostEvent(evt);
						deliveredAtLeastOnce = true;
                    }
                }
            }
            return deliveredAtLeastOnce;
        }
    }
    
    //********* C# private methods *********//

    internal static void Init() 
    { 
    	// Instance is null before Init and after Shutdown.
    	instance = new ZEventDistributor(); 
    }
    
    internal static void Shutdown() 
    { 
    	instance = null; 
    }
    

    //********* Private members *********//

	private Hashtable registry;
	private Object myLock;
    private static ZEventDistributor instance;
}

/// <summary>
/// Fixed-point number stored in an int with 8 fraction bits, so the raw value is the number times
/// 256. val is set only in constructors, and every operator returns a new instance.
/// </summary>
public sealed class ZFixed
{
    public ZFixed(int val)
    {
        // ZFixed(3) stores raw 768. Integers beyond plus or minus 2^23 wrap when shifted.
        this.val = val << SHIFT;
    }

    public ZFixed(int num, int den)
    {
        // Shifting before dividing keeps the fraction, so (1, 2) gives 256 / 2 = 128, which is
        // 0.5. A den of 0 throws DivideByZeroException.
        val = (num << SHIFT) / den;
    }

    public ZFixed(ZFixed other)
    {
        val = other.val;
    }
    
    private ZFixed(int val, bool bogus)
    {
        // bogus is to prevent ambiguity with the public ZFixed(int val) constructor
        this.val = val;
    }

    public int Value
    {
        // The arithmetic right shift rounds toward negative infinity. Raw 384 (1.5) gives 1, and
        // raw -128 (-0.5) gives -1.
        get { return val >> SHIFT; }
    }
    
    public int FixedValue
    {
        get { return val; }
    }
    
    public static ZFixed FromFixedValue(int fixedVal)
    {
        // bogus is to prevent ambiguity with the public ZFixed(int val) constructor
        return new ZFixed(fixedVal, true);
    }
    
    public override bool Equals(object other) 
    {
        // An int is compared by shifting it into raw form, so 3 equals a ZFixed with raw 768.
        if (other is ZFixed) {
            return (this == (ZFixed)other);
        } else if (other is int) {
            return (this == (int)other);
        } else {
            return false;
        }
    }
    
    public override int GetHashCode()
    {
        // Returning the raw value keeps the hash consistent with Equals between ZFixed values.
        return val;
    }
    
    public ZFixed SquareRoot()
    {
        // Sends the raw value to the native routine and wraps its raw result unchanged.
        return FromFixedValue(NZFixed_SquareRoot(this.FixedValue));
    }
    
    public static ZFixed Sine(int angle)
    {
        return FromFixedValue(NZFixed_Sine(angle));
    }
    
    public static ZFixed Cosine(int angle)
    {
        // Computed through Sine with the angle increased by 64, in whatever angle units
        // NZFixed_Sine takes.
        return Sine(angle + 64);
    }
    
    public ZString ToZString()
    {
        return new ZString(NZFixed_ToString(this.FixedValue));
    }
    
    public override string ToString()
    {
        return this.ToZString().ToString();
    }
    
    [DllImport("__Internal", CharSet=CharSet.Ansi)]
    private static extern int NZFixed_Sine(int angle);
    
    [DllImport("__Internal", CharSet=CharSet.Ansi)]
    private static extern int NZFixed_SquareRoot(int fixedVal);
    
    [DllImport("__Internal", CharSet=CharSet.Ansi)]
    private static extern IntPtr NZFixed_ToString(int fixedVal);
    
    // CASTS
    
    public static implicit operator ZFixed(int val)
    {
        // Because this cast is implicit, plain ints can appear wherever a ZFixed is expected.
        return new ZFixed(val);
    }
    
    public static explicit operator int(ZFixed val)
    {
        // Drops the fraction the same way as Value.
        return val.Value;
    }
    
    // ARITHMETIC OPERATORS
    
    public static ZFixed operator +(ZFixed a, int b)
    {
        // The int is shifted into raw form before adding, so 1.5 + 2 gives 384 + 512 = 896, which
        // is 3.5.
        return new ZFixed(a.val + (b << SHIFT), true);
    }
    
    public static ZFixed operator +(ZFixed a, ZFixed b)
    {
        return new ZFixed(a.val + b.val, true);
    }
    
    public static ZFixed operator -(ZFixed a, int b)
    {
        return new ZFixed(a.val - (b << SHIFT), true);
    }
    
    public static ZFixed operator -(ZFixed a, ZFixed b)
    {
        return new ZFixed(a.val - (b.val), true);
    }
    
    public static ZFixed operator *(ZFixed a, int b)
    {
        // An int factor multiplies the raw value directly, because the result keeps 8 fraction
        // bits.
        return new ZFixed(a.val * b, true);
    }
    
    public static ZFixed operator *(ZFixed a, ZFixed b)
    {
        // The raw product carries 16 fraction bits, so it is shifted back by 8. For example, 1.5 *
        // 2.0 gives 384 * 512 = 196608, then >> 8 = 768, which is 3.0. The product is computed in
        // int, so it wraps if it exceeds the int range before the shift.
        return new ZFixed((a.val * b.val) >> SHIFT, true);
    }
    
    public static ZFixed operator /(ZFixed a, int b)
    {
        // Dividing the raw value by an int keeps 8 fraction bits and truncates toward zero.
        return new ZFixed(a.val / b, true);
    }
    
    public static ZFixed operator /(ZFixed a, ZFixed b)
    {
        // The numerator is shifted first so the quotient keeps 8 fraction bits. For example, 3.0 /
        // 2.0 gives (768 << 8) / 512 = 384, which is 1.5. A zero divisor throws.
        return new ZFixed((a.val << SHIFT) / b.val, true);
    }
    
    // EQUALITY OPERATORS
    
    public static bool operator ==(ZFixed a, int b)
    {
        // The int is shifted into raw form before comparing.
        return (a.val == (b << SHIFT));
    }
    
    public static bool operator ==(ZFixed a, ZFixed b)
    {
        return (a.val == b.val);
    }
    
    public static bool operator !=(ZFixed a, int b)
    {
        return !(a.val == (b << SHIFT));
    }
    
    public static bool operator !=(ZFixed a, ZFixed b)
    {
        return !(a.val == b.val);
    }

    //*************** Static Instances ***************//
    
    public static readonly ZFixed ZERO = new ZFixed(0);
    /// <summary>
    /// ONE holds raw 256, and ZERO holds raw 0.
    /// </summary>
    public static readonly ZFixed ONE = new ZFixed(1);
    
    //****************** Private *********************//
    
    const int SHIFT = 8;
    static readonly int MASK = ((1 << (SHIFT & 31)) - 1);
    
    /// <summary>
    /// Raw fixed-point value; FromFixedValue and FixedValue expose it unchanged.
    /// </summary>
    private int val;
}

} // end namespace ZAP.Core
