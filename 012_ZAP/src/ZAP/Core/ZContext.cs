/*
 * Runs one hosted applet on its own thread, with a native context, an event queue and a tree of
 * child contexts. A constructor builds the native context, queue and thread and links it to its
 * parent. Start launches ThreadProc, which loads or takes the applet, starts it, reports each
 * status change to the listener, then loops taking events from the queue and running idle
 * delegates between them. Events go to handlers through a registry keyed by event type and kept in
 * priority order. When the queue yields null the thread stops its children, waits for Exterminate,
 * and disposes itself; save-state streams live under a per-context zsm path.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections;
using System.Threading;
using System.Runtime.InteropServices;

namespace ZAP.Core
{
    public class ZContext : ZCachedObject, IZEventDispatcher
    {
        /// <summary>
        /// Set in every constructor; AddChild links this context to it at construction and
        /// RemoveChild unlinks it at the end of teardown or after a failed assembly load.
        /// </summary>
        ZContext parent;
        /// <summary>
        /// Receives the ZAppletStatusEvent posts. It equals parent except when the five-argument
        /// constructor is given a different dispatcher.
        /// </summary>
        IZEventDispatcher listener;
        ZString name;
		/// <summary>
		/// When true the applet goes to Suspended right after starting instead of Running.
		/// </summary>
		bool preload;
        object[] args;
        ThreadPriority priority;
		Assembly assembly;
		ZApplet zapplet;
        Thread thread;
		/// <summary>
		/// ThreadProc's loop takes its events from here and ends when GetNextEvent returns null.
		/// </summary>
		internal ZEventQueue queue;
        ZAppletStatus status;
        Hashtable resources;
        ArrayList children;
        /// <summary>
        /// Maps an event Type to an ArrayList of EventRegistryEntry, kept sorted by
        /// EventRegistryEntry's CompareTo.
        /// </summary>
        Hashtable registry;
		/// <summary>
		/// Non-null only while BroadcastEvent walks a registry list; register and unregister calls
		/// clone that list instead of changing it, so the running foreach is not disturbed.
		/// </summary>
		ArrayList broadcastList;
		/// <summary>
		/// ThreadProc holds this monitor for its whole run; Exterminate pulses it to end the
		/// teardown waits early.
		/// </summary>
		ZMonitor monitor;
		/// <summary>
		/// Absolute ZTime deadline given to Exterminate; teardown waits on the monitor until this
		/// time has passed.
		/// </summary>
		long endTime;
		bool exterminated;
		object childrenLock;
		/// <summary>
		/// ZTime.Now when the current event began, 0 between events. CheckBlocked reads it,
		/// together with lastEvent, to measure how long one event has run.
		/// </summary>
		internal long lastEventTime;
		ZEvent lastEvent;

        /// <summary>
        /// Run on the context thread, head first, only while the queue is idle; see OnIdle.
        /// </summary>
        ArrayList idleDelegates = new ArrayList();

        /// <summary>
        /// Idle delegates run only while queue.TimeToNextEvent() is above this value.
        /// </summary>
        internal long idleThreshold = 10;

		/// <summary>
		/// Index-addressed slot list that grows when an index beyond its end is set.
		/// </summary>
		public class RootList
		{
			ArrayList roots = new ArrayList();

			public RootList()
			{
			}

			public int Count
			{
				get
				{
					return roots.Count;
				}
			}
			public ZObject this [int index]
			{
				get
				{
					// Reading past the end gives null rather than an exception.
					return (index < roots.Count ? (ZObject)roots[index] : null);
				}
				set
				{
					// Pads with nulls; setting index 3 on an empty list adds four slots, leaving 0
					// to 2 null.
					while (index >= roots.Count)
						roots.Add(null);
					roots[index] = value;
				}
			}
		}
		/// <summary>
		/// Only the assembly-loading constructor creates this; it stays null for a context built
		/// around a supplied faceless applet.
		/// </summary>
		public readonly ZContext.RootList Root;
		/// <summary>
		/// Limits the excessive-blockage dump and report to once per blockage; CheckBlocked clears
		/// it again once a blockage under 5000 ms is seen.
		/// </summary>
		private bool dumpedStack;

		/// <summary>
		/// Read once at thread start, and only when no applet was supplied to the constructor.
		/// </summary>
		public bool WaitForRunning;

		#region Native interface

		[DllImport("__Internal")]
		private static extern IntPtr NZContext_CreateContext(IntPtr name);
		
		#endregion

		#region Constructor

		/// <summary>
		/// Always throws, so a ZContext can never be built around an existing native pointer.
		/// </summary>
		public ZContext(IntPtr obj) {
			throw new System.ArgumentException("Invalid ZContext");
		}
		
        /// <summary>
        /// Not preloaded, with the parent as listener.
        /// </summary>
        public ZContext (ZContext parent, ZString name, object [] args)
            : this (parent, name, false, args)
        {
        }

        public ZContext (ZContext parent, ZString name, bool preload, object [] args)
            : this (parent, parent, name, preload, args)
        {
        }
		
        /// <summary>
        /// Takes a ready faceless applet, so no assembly is loaded and Root stays null. parent is
        /// used without a null check, so it must be given. The applet's context is pointed back at
        /// this object.
        /// </summary>
        public ZContext (ZContext parent, ZString name, ZFacelessApplet zapplet, ThreadPriority priority, object [] args) : base (NZContext_CreateContext (name._obj))		{
            this.parent = parent;
            this.listener = parent;
            this.name = name;
			this.preload = false;
            this.args = args;
            this.priority = priority;
			this.Root = null;
            this.monitor = new ZMonitor (name);
            parent.AddChild (this);
			this.assembly = null;
            this.zapplet = zapplet;
			zapplet.context = this;
            this.queue = new ZEventQueue (name);
            this.thread = new Thread (new ThreadStart (this.ThreadProc));
			this.thread.Priority = priority;
			// Priority maps to a digit in the thread name: above Normal gives 7, Normal gives 8,
			// below Normal gives 9. A Lowest-priority context named Foo gets thread name "M9:Foo".
			int n = ((int)priority >= (int)ThreadPriority.Normal 
				? ((int)priority <= (int)ThreadPriority.Normal ? 8 : 7) 
				: 9);
			this.thread.Name = "M" + n + ":" + name;
            this.resources = new Hashtable ();
            this.children = new ArrayList ();
            registry = new Hashtable();
			broadcastList = null;
            childrenLock = new object ();
        }

        /// <summary>
        /// Loads the applet's assembly from name plus ".dll". With no parent the context asks the
        /// distributor for ZUIEvent itself. If the load throws, the child link is removed before
        /// rethrowing, so the parent never keeps a half-built child.
        /// </summary>
        public ZContext (ZContext parent, IZEventDispatcher listener, ZString name, bool preload, object [] args)
            : base (NZContext_CreateContext (name._obj))
        {
			this.parent = parent;
			this.listener = listener;
			this.name = name;
			this.preload = preload;
			this.args = args;
			this.priority = ThreadPriority.Normal;
			this.Root = new ZContext.RootList();
			this.monitor = new ZMonitor (name);
			if (parent != null)
				parent.AddChild(this);
			else
				ZEventDistributor.Instance.RequestEvent(typeof(ZUIEvent), this);
			try
			{
				this.assembly = Assembly.Load (name + ".dll");
			}
			catch
			{
				if (parent != null)
					parent.RemoveChild(this);
				throw;
			}
			this.queue = new ZEventQueue (name);
			this.thread = new Thread (new ThreadStart (this.ThreadProc));
			this.thread.Priority = priority;
			int n = ((int)priority >= (int)ThreadPriority.Normal 
				? ((int)priority <= (int)ThreadPriority.Normal ? 8 : 7) 
				: 9);
			// priority is always Normal in this constructor, so the name is "Z8:" followed by the
			// context name.
			this.thread.Name = "Z" + n + ":" + name;
			this.resources = new Hashtable ();
			this.children = new ArrayList ();
			registry = new Hashtable();
			broadcastList = null;
			childrenLock = new object ();
		}
		#endregion

		#region Accessors

        /// <summary>
        /// Per-thread slot; ThreadProc stores this context in it, so Context returns the context
        /// owning the calling thread, or null on any thread where none was set.
        /// </summary>
        static LocalDataStoreSlot contextSlot = Thread.AllocateDataSlot ();
		public static ZContext Context
		{
			get
			{
				return Thread.GetData(contextSlot) as ZContext;
			}
		}

        public long IdleThreshold
        {
            get
            {
                return idleThreshold;
            }

            set
            {
                idleThreshold = value;
            }
        }

		public ZApplet ZApplet
		{
			get
			{
				return zapplet;
			}
		}
        
        public ZAppletStatus Status
		{
			get
			{
				return status;
			}
		}
		
		public Assembly Assembly
        {
            get
            {
                return assembly;
            }
        }
		
        public ZContext Parent
        {
            get
            {
                return parent;
            }
        }

        public IZEventDispatcher Listener
        {
            get
            {
                return listener;
            }
        }

        public ZString Name
        {
            get
            {
                return name;
            }
        }
		
        public object [] Args
        {
            get
            {
                return args;
            }
        }

        public ArrayList Children
        {
            get
            {
                return children;
            }
        }

        public bool Suspended
        {
            get
            {
                return status == ZAppletStatus.Suspended;
            }
        }

		/// <summary>
		/// Kept on the native side; CheckBlocked reads it before deciding whether to report an
		/// excessive blockage.
		/// </summary>
		public bool PreventBlockingExceptions
		{
			get
			{
				return NZContext_GetPreventBlockingExceptions(_obj) != 0;
			}

			set
			{
				NZContext_SetPreventBlockingExceptions(_obj, (value ? 1 : 0));
			}
		}
		
        /// <summary>
        /// Counts only events already past due, not every queued event.
        /// </summary>
        public int QueueLength
        {
            get
            {
                return queue.PastDueCount;
            }
        }

        public delegate bool IdleDelegate();

        /// <summary>
        /// A delegate that returns true is added back at the end of the list; one that returns
        /// false or throws runs only once.
        /// </summary>
        public event IdleDelegate OnIdle
        {
            add
            {
                idleDelegates.Add(value);
            }

            remove
            {
                idleDelegates.Remove(value);
            }
        }
		#endregion

		#region Context Management

		/// <summary>
		/// Binds the calling thread to a context so Context returns it there.
		/// </summary>
		internal static void SetContext(ZContext context)
		{
			Thread.SetData(contextSlot, context);
		}

		[DllImport("__Internal")]
		private static extern void NZContext_StopContext(IntPtr context);

		[DllImport("__Internal")]
		private static extern void NZContext_SetPreventBlockingExceptions(IntPtr context, int value);

		[DllImport("__Internal")]
		private static extern int NZContext_GetPreventBlockingExceptions(IntPtr context);

		[DllImport("__Internal")]
		private static extern void NZContext_SetPriority(int priority);

		[DllImport("__Internal")]
		private static extern void NZContext_SetCurrentContext(IntPtr context);

		[DllImport("__Internal")]
		private static extern void NZContext_SetBlockingAllowed(IntPtr context, int value);
		#endregion

		private int SLEEP_DEFAULT = 1000;

		/// <summary>
		/// Checks whether the event now running has run longer than ms, then checks every child the
		/// same way. lastEventTime and lastEvent are first copied to locals because the context
		/// thread may clear them at any moment. Faceless applets are never reported here, but their
		/// children still are. For example, with ms 2000 and an event that started 3500 ms ago, it
		/// logs a 3500 ms block.
		/// </summary>
		internal void CheckBlocked (int ms)
		{
			long blockedSince = lastEventTime;
			ZEvent evt = lastEvent;
			if (blockedSince != 0 && blockedSince + ms < ZTime.Now)
			{
				long t = ZTime.Now - blockedSince;
				if (!(zapplet is ZFacelessApplet))
				{
					WriteLine("BLOCKED FOR {1} ms on {0}", evt.ToParamString(), t);
					// Past 30 s the first pass dumps all stack traces, sleeps 10 s on the calling
					// thread, then reports ZExcessiveBlockageException unless
					// PreventBlockingExceptions was set; ReportException ends that path in
					// ZDebug.Panic.
					if (t > 30 * 1000)
					{
						WriteLine("EXCESSIVE BLOCKAGE FOR {1:#,##0} ms on {0}", evt.ToParamString(), t);
						if (!dumpedStack)
						{
							// The flag is read before the 10 s sleep, so a change made during the
							// sleep does not count.
							bool doThrow = !PreventBlockingExceptions;
							dumpedStack = true;

							ZDebug.DumpStackTraces();
							Thread.Sleep(10000);

							if(doThrow)
								ReportException(new ZExcessiveBlockageException("Excessive Blockage over 30 seconds"));
						}
					}
					else if (t < 5000)
						dumpedStack = false;
				}
			}

			// Propagate to children
			if (children != null)
			{
				// Each child recurses under this context's lock and then takes its own lock for
				// its own children.
				lock (childrenLock)
				{
					foreach (ZContext child in children)
					{
						child.CheckBlocked(ms);
					}
				}
			}
		}

        public void ClearArgs ()
        {
            args = new object [0];
        }
		
        void AddChild (ZContext child)
        {
			lock (childrenLock) {
                children.Add (child);
			}
        }

        void RemoveChild (ZContext child)
        {
			lock (childrenLock) {
                children.Remove (child);
			}
        }
		
        /// <summary>
        /// Prefixes the formatted text with the context name.
        /// </summary>
        public void WriteLine (string format, params object [] args)
        {
			Console.WriteLine("[{0}]: {1}", name, String.Format (format, args));
        }

		/// <summary>
		/// Posts an Error status to the listener (faceless applets included, unlike SetStatus),
		/// logs, and prints each inner exception numbered from 1. The finally block makes
		/// OutOfMemoryException and ZExcessiveBlockageException always end in ZDebug.Panic even if
		/// the logging threw. Stacks are dumped only for out-of-memory, because CheckBlocked has
		/// already dumped them for a blockage.
		/// </summary>
		public void ReportException(Exception e)
		{
			try
			{
				if (listener != null)
					listener.PostEvent(new ZAppletStatusEvent(this, ZAppletStatus.Error, e));
				ZLog.Log(ZLog.ID.ZAppletError, String.Format("{0},{1}", Name, e));
				Console.WriteLine("### WARNING unhandled exception in {0} : {1}", Name, e);
				int j = 0;
				for (Exception p = e.InnerException; p != null; p = p.InnerException)
				{
					++j;
					Console.WriteLine("### WARNING inner exception {0} in {1} : {2}", j, Name, p);
				}
			}
			finally
			{
				if (e is OutOfMemoryException || e is ZExcessiveBlockageException)
				{
					try
					{
						if(!(e is ZExcessiveBlockageException))
							ZDebug.DumpStackTraces();
						ZDebug.Panic(Name);
					}
					catch { ZDebug.Panic("failed"); }
				}
			}
		}

        /// <summary>
        /// Does nothing when the status is unchanged. Faceless applets change status silently.
        /// </summary>
        void SetStatus (ZAppletStatus status)
        {
            if (this.status != status)
            {
                this.status = status;
				if (listener != null && !(zapplet is ZFacelessApplet))
					listener.PostEvent(new ZAppletStatusEvent(this, status));
            }
        }
		
        /// <summary>
        /// Picks the applet class from the assembly's first ZAppletAttribute, or else the first
        /// exported type deriving from ZApplet. If no class is found, or creating it throws (that
        /// error is reported first), it throws FileNotFoundException. An attribute naming ZApplet
        /// itself counts as not found.
        /// </summary>
        ZApplet LoadZApplet()
        {
            // first, get the list of exported types, try getting assembly-specific class declaration
            Type appletType = (typeof (ZApplet));
			object [] appletAttrs = assembly.GetCustomAttributes(typeof(ZAppletAttribute), false);
			if (appletAttrs.Length > 0)
			{
				ZAppletAttribute appletAttr = (ZAppletAttribute)(appletAttrs[0]);
				appletType = appletAttr.Type;
			}
			else
			{
				Type[] allTypes = assembly.GetExportedTypes();
				foreach (Type t in allTypes)
				{
					if (t.IsSubclassOf(appletType))
					{
						appletType = t;
						break;
					}
				}
			}
            // now attempt to initialize 
            if (appletType != typeof (ZApplet)) 
            {
                try 
                {
					return (ZApplet)(assembly.CreateInstance (appletType.FullName));
				} 
				catch (Exception e) 
				{
					 WriteLine ("### exception during assembly.CreateInstance of {0}: {1}", name, e.Message);
					 ReportException (e);
				 }
            }
            throw new FileNotFoundException (String.Format ("ZApplet class not found: {0}", name));
        }

        /// <summary>
        /// Launches ThreadProc; call it once per context.
        /// </summary>
        public void Start ()
        {
            thread.Start ();
        }
		
		/// <summary>
		/// Suspend and Resume go through the queue, so the change is made on the context thread in
		/// order with other events.
		/// </summary>
		public void Suspend()
        {
			PostEvent (new ZAppletSuspensionEvent (this, ZAppletStatus.Suspended));
        }

        public void Resume ()
        {
			PostEvent (new ZAppletSuspensionEvent (this, ZAppletStatus.Running));
		}
		
        /// <summary>
        /// Shuts down this queue and, recursively, every child's. The child list is copied under
        /// the lock so the recursive calls run without holding it. Returns without waiting for any
        /// thread.
        /// </summary>
        public void Stop ()
        {
            ZContext[] clist;
			queue.Shutdown();
			lock (childrenLock)
			{
				clist = (ZContext[])children.ToArray(typeof(ZContext));
			}
			foreach (ZContext ctx in clist)
				ctx.Stop();
		}

		/// <summary>
		/// Every call updates the deadline, but only the first pulses the monitor, which wakes
		/// ThreadProc's teardown wait.
		/// </summary>
		public void Exterminate(long endTime)
		{
			this.endTime = endTime;
			if (!exterminated)
			{
				exterminated = true;
				monitor.Pulse();
			}
		}

		/// <summary>
		/// Blocks until the context thread has finished its whole teardown.
		/// </summary>
		public void Join()
		{
			Exterminate(0);
			thread.Join();
		}
		
        /// <summary>
        /// Body of the context thread: load, start, event loop, then teardown in the finally block.
        /// The native current context and the thread slot are set first and cleared last.
        /// </summary>
        void ThreadProc ()
        {
			NZContext_SetCurrentContext(this._obj);

			Thread.SetData(contextSlot, this);
			NZContext_SetPriority((int)priority);

			if (WaitForRunning && zapplet == null)
				ZComponent.WaitForRunning(SLEEP_DEFAULT);

			try
			{
				// Held through every phase, and released only as the last step of teardown.
				monitor.Enter();
				SetStatus(ZAppletStatus.Loading);
				try
				{
					if(zapplet == null)
					{
						zapplet = LoadZApplet();
						zapplet.context = this;
					}
				}
				catch (Exception e)
				{
					WriteLine("### exception during load: {0}", e.Message);
					ReportException(e);
					// Returning here still runs the finally block, so a failed load goes through
					// Stopping, Stopped and Disposed.
					return;
				}

				SetStatus(ZAppletStatus.Starting);
				try
				{
					zapplet.Start(args);
				}
				catch (Exception e)
				{
					WriteLine("### exception in Start -- {0}", e);
					ReportException(e);
					return;
				}

				SetStatus(ZAppletStatus.Started);
				// Status moves Loading, Starting, Started, then Running or Suspended depending on
				// preload, and the applet is told which one.
				if(!preload)
				{
					// post resumed intent
					SetStatus(ZAppletStatus.Running);
					zapplet.CallSuspend(false);
				}
				else
				{
					SetStatus(ZAppletStatus.Suspended);
					zapplet.CallSuspend(true);
				}

                while (true)
                {
                    // Round robin while the queue is idle: the head delegate is removed and run,
                    // and put back at the end if it returned true. For A and B where A returns
                    // true and B false, one pass leaves only A.
                    while (idleDelegates.Count > 0 && queue.TimeToNextEvent() > idleThreshold)
                    {
                        bool keep = false;
                        IdleDelegate d = (IdleDelegate)idleDelegates[0];
                        idleDelegates.RemoveAt(0);
                        try
                        {
                            keep = d();
                        }
                        catch (Exception e)
                        {
                            WriteLine ("### exception in OnIdle delegate -- {0}", e.Message);
                            ReportException(e);
                        }
                        if (keep)
                        {
                            idleDelegates.Add(d);
                        }
                    }

                    ZEvent evt = queue.GetNextEvent ();
                    // A null event ends the loop and starts teardown.
                    if (evt == null) break;
					lastEvent = evt;
					lastEventTime = ZTime.Now;
                    // An args event addressed to this context replaces args before any handler
                    // sees the event.
                    ZAppletArgsEvent argIntent = evt as ZAppletArgsEvent;
                    if (argIntent != null && argIntent.Context == this)
                        args = argIntent.Args;

                    try
                    {
						BroadcastEvent(evt);
                    }
                    catch (Exception e)
                    {
						WriteLine ("### exception in BroadcastEvent -- {0}", e.Message);
						ReportException (e);
                    }

					// Warns when one event took more than 1500 ms to dispatch.
					if (lastEventTime + 1500 < ZTime.Now)
						WriteLine("WARNING event took {0} ms to handle {1}", ZTime.Now - lastEventTime, lastEvent.ToParamString());
                    ZAppletSuspensionEvent suspEvt = evt as ZAppletSuspensionEvent;
                    // status is set directly here rather than through SetStatus; the check above
                    // already ensures it changed. Only suspension is passed on to children, not
                    // resumption.
                    if (suspEvt != null && status != suspEvt.Status)
                    {
						status = suspEvt.Status;
						try
						{
							zapplet.CallSuspend(suspEvt.Suspended);
						} 
						catch (Exception e)
						{
							WriteLine ("### exception in OnSuspend callback -- {0}", e.Message);
							ReportException (e);
						}
						if (listener != null && !(zapplet is ZFacelessApplet))
							listener.PostEvent (new ZAppletStatusEvent (this, status));
						if (suspEvt.Suspended)
						{
							lock (childrenLock)
							{
								foreach (ZContext c in children)
									c.Suspend();
							}
						}
                    }
					// Cleared so CheckBlocked sees the context as idle between events.
					lastEventTime = 0;
					lastEvent = null;
                }
            }
            finally
            {
				// post stopping intent
				SetStatus(ZAppletStatus.Stopping);
				try
				{
					if (zapplet != null)
						zapplet.Stop();
				} 
				catch (Exception e)
				{
					WriteLine ("### exception in Stop -- {0}", e.Message);
					ReportException (e);
				}
				
				// shut down our stuff before sending AppletStatus.Stopped
				// as that is the signal for our parent to dispose us
				Stop();
				
				SetStatus(ZAppletStatus.Stopped);
				
				// Waits up to 10 s for Exterminate unless it was already called, then waits out
				// any remaining deadline. With endTime set to now plus 3000, the second wait lasts
				// up to 3000 ms.
				if (!exterminated)
					monitor.Wait(10000);
                exterminated = true;
				long msec;
				if (endTime != 0)
				{
					msec = endTime - ZTime.Now;
					if (msec > 0)
					{
						endTime = 0;
						monitor.Wait((int)msec);
					}
				}

				// Children are exterminated and joined one by one from a snapshot; each Join
				// blocks until that child's thread has finished.
				ZContext[] clist;
				lock (childrenLock)
				{
					clist = (ZContext[])children.ToArray(typeof(ZContext));
				}
				foreach (ZContext ctx in clist)
				{
					ctx.Exterminate(0);
					ctx.Join();
				}
				// The root context keeps its distributor requests.
				if (this != ZAPManager.Instance.RootContext)
				{
					ZEventDistributor.Instance.UnrequestAll(this);
				}
				NZContext_StopContext(_obj);
				
				// Disposed is posted before the context unlinks from its parent and releases the
				// monitor.
				SetStatus(ZAppletStatus.Disposed);
				if (parent != null)
					parent.RemoveChild(this);
				monitor.Exit();
            }
			Thread.SetData(contextSlot, null);
			NZContext_SetCurrentContext(IntPtr.Zero);
        }

		#region Event & Backward Routing

        public void PostEvent (ZEvent evt)
        {
			// Notifies the event before queueing it.
			evt.CallPosted(this);
            queue.PostEvent (evt);
        }

		// The event has to be in the queue on this context, or it won't get
		// canceled
        public void CancelEvent (ZEvent evt)
        {
            // CallCancelled runs only if the queue actually removed the event.
            if (queue.CancelEvent (evt))
             	evt.CallCancelled(this);
		}

        #endregion
		
        #region ToParamString & Serialization of ZContext

        /// <summary>
        /// Appends the context name to the base parameter string.
        /// </summary>
        public override string ToParamString ()
        {
            string s = base.ToParamString ();
            return string.Format ("{0},{1}", s, name);
        }

        /// <summary>
        /// Compiled only in DEBUG builds; the loops visit the resources and children but do nothing
        /// with them.
        /// </summary>
        [System.Diagnostics.Conditional ("DEBUG")]
        public void DumpProperties ()
        {
            foreach (ZString name in resources.Keys)
            {
                ZObject r = (ZObject)resources[name];
                if (r != null)
                {
             	}
            }
     
            lock (childrenLock)
            {
                foreach (ZContext c in children)
                {
                }
            }           
        }

        #endregion

		#region Persistent Save State Management

		// zsm: /data/state
		ZUri NameToURI(ZString name)
		{
			// A context named Foo and a stream named bar map to "zsm:/data/state/Foo/bar".
			ZString path = ZString.Format("zsm:/data/state/{0}/{1}", this.name, name);
			return new ZUri(path);
		}
		
		/// <summary>
		/// A missing stream is ignored; other errors propagate.
		/// </summary>
		public void RemoveStream(ZString name)
		{
			ZUri uri = NameToURI(name);
			try
			{
				uri.Remove();
			}
			catch (FileNotFoundException)
			{
				// Do nothing.
			}
		}
		
		/// <summary>
		/// Returns null on FileNotFoundException; any other exception propagates.
		/// </summary>
		public ZStream SaveStream(ZString name)
		{
			ZStream stream;
			ZUri uri = NameToURI(name);
			try
			{
				stream = uri.Open(FileAccess.Write);
			}
			catch (FileNotFoundException)
			{
				stream = null;
			}
			return stream;

		}
		
		/// <summary>
		/// Returns null when the stream does not exist.
		/// </summary>
		public ZStream LoadStream(ZString name)
		{
			ZStream stream;
			ZUri uri = NameToURI(name);
			try
			{
				stream = uri.Open(FileAccess.Read);
			}
			catch (FileNotFoundException)
			{
				stream = null;
			}
			return stream;
		}

		#endregion

		#region Event Handler Registration and Unregistration

        public void RegisterEventHandler (IZEventHandler handler, Type which)
        {
            RegisterEventHandler (handler, which, 0);
        }

        /// <summary>
        /// A type seen for the first time gets a copy of its nearest registered ancestor's list, so
        /// handlers for base types also apply to it. The walk includes ZEvent. The entry is then
        /// added, in sorted position, to the list of which and of every registered subclass. For
        /// example, registering for A when B, a subclass of A, already has a list adds the entry to
        /// both.
        /// </summary>
        public void RegisterEventHandler (IZEventHandler handler, Type which, int priority)
        {
            EventRegistryEntry e = new EventRegistryEntry (handler, which, priority);
            ArrayList list = (ArrayList)registry[which];
            if (list == null)
            {
                // Find nearest base class and copy its sorted list
                // to this entry.
                for (Type type = which.BaseType;
                    type != typeof (ZEvent).BaseType;
                    type = type.BaseType)
                {
                    list = (ArrayList)registry[type];
                    if (list != null) break;
                }

                if (list != null)
                {
                    list = (ArrayList)list.Clone ();
                }
                else
                {
                    list = new ArrayList ();
                }
                registry[which] = list;
            }

            // The plain branch may edit lists in place. During a broadcast the keys are copied
            // first, because assigning registry[type] during enumeration would break the Hashtable
            // enumerator, and the list being broadcast is cloned before the insert.
            if (broadcastList == null)
            {                
                // insert in nearest base class.
                // and derived classes if they inherit
                foreach (Type type in registry.Keys)
                {              
                    if (type == which ||
                        type.IsSubclassOf (which))
                    {
                        list = (ArrayList)registry[type];
                        int i = list.BinarySearch (e);
                        if (i >= 0)
                        {
                            list.Insert (i, e);
                        }
                        else
                        {
                            list.Insert (~i, e);
                        }
                    }
                }
            }
            else
            {            
                Type[] types = new Type[registry.Keys.Count];
                registry.Keys.CopyTo (types, 0);
                foreach (Type type in types)
                {              
                    if (type == which ||
                        type.IsSubclassOf (which))
                    {
                        list = (ArrayList)registry[type];
                        if (list == broadcastList)
                        {
                            list = (ArrayList)list.Clone ();
                            registry[type] = list;
                        }
                        int i = list.BinarySearch (e);
                        if (i >= 0)
                        {
                            list.Insert (i, e);
                        }
                        else
                        {
                            list.Insert (~i, e);
                        }
                    }
                }
            }
        }

		/// <summary>
		/// Removes every entry for the handler from every list, whatever its type or priority, and
		/// throws InvalidOperationException if there was none. During a broadcast it uses the same
		/// copy-on-write as registration.
		/// </summary>
		public void UnregisterEventHandler(IZEventHandler handler)
		{
			// Unregister the specified handler for all event types
			// Once a handler is registered, its priority is always the same.
			// There aren't really overrides, so there is no reason to keep
			// the priority at unregistration

			bool found = false;
			if (broadcastList == null)
			{
				foreach (Type type in registry.Keys)
				{              
					ArrayList list = (ArrayList)registry[type];
					for (int i = list.Count-1; i >= 0; i--)
					{
						EventRegistryEntry e = list[i] as EventRegistryEntry;
						if (e.Handler == handler)
						{
							found = true;
							list.RemoveAt(i);
						}
					}
				}
			}
			else
			{
				// already in broadcast. iterate over copy
				Type[] types = new Type[registry.Keys.Count];
				registry.Keys.CopyTo (types, 0);
				foreach (Type type in types)
				{              
					ArrayList list = (ArrayList)registry[type];
					for (int i = list.Count-1; i >= 0; i--)
					{
						EventRegistryEntry e = list[i] as EventRegistryEntry;
						if (e.Handler == handler)
						{
							found = true;
							if (list == broadcastList)
							{
								list = (ArrayList)list.Clone();
								registry[type] = list;
							}
							list.RemoveAt(i);
						}
					}
				}
			}

			if (found == false)
				throw new InvalidOperationException ("Unregister for an event that " +
													 "was never registered.  Check the context?");
		}

        public void UnregisterEventHandler (IZEventHandler handler, Type which)
        {
            UnregisterEventHandler (handler, which, 0);
        }

        /// <summary>
        /// Removes only entries whose type and priority match exactly, looking in the lists of
        /// which and its subclasses. The two-argument overload passes priority 0, so a handler
        /// registered with another priority must be removed with that priority.
        /// </summary>
        public void UnregisterEventHandler (IZEventHandler handler, Type which, int priority)
        {
            bool found = false;
			if (broadcastList == null)
			{
				foreach (Type type in registry.Keys)
				{              
					if (type == which ||
						type.IsSubclassOf (which))
					{
						ArrayList list = (ArrayList)registry[type];
						for (int i = list.Count-1; i >= 0; i--)
						{
							EventRegistryEntry e = list[i] as EventRegistryEntry;
							if (e.Handler == handler &&
								e.EventType == which &&
								e.Priority == priority)
							{
								found = true;
								list.RemoveAt(i);
							}
						}
					}
				}
			}
			else
			{
				// already in broadcast. iterate over copy
				Type[] types = new Type[registry.Keys.Count];
				registry.Keys.CopyTo (types, 0);
				foreach (Type type in types)
				{              
					if (type == which ||
						type.IsSubclassOf (which))
					{
						ArrayList list = (ArrayList)registry[type];
						for (int i = list.Count-1; i >= 0; i--)
						{
							EventRegistryEntry e = list[i] as EventRegistryEntry;
							if (e.Handler == handler &&
								e.EventType == which &&
								e.Priority == priority)
							{
								found = true;
								if (list == broadcastList)
								{
									list = (ArrayList)list.Clone();
									registry[type] = list;
								}
								list.RemoveAt(i);
							}
						}
					}
				}
			}
			if (found == false)
				throw new InvalidOperationException ("Unregister for an event that " +
            										 "was never registered.  Check the context?");
        }

        /// <summary>
        /// Registry item; a static counter gives each entry a creation order used to break priority
        /// ties. Equals and GetHashCode ignore that order.
        /// </summary>
        private class EventRegistryEntry : IComparable
        {
            private static int nextOrder;
            public readonly IZEventHandler Handler;
            public readonly Type EventType;
            public readonly int Priority;
            private int order;

            public EventRegistryEntry (IZEventHandler handler, Type which, int priority)
            {
                this.Handler = handler;
                this.EventType = which;
                this.Priority = priority;
                this.order = nextOrder++;
            }

            #region IComparable Members

            int IComparable.CompareTo (object obj)
            {
                EventRegistryEntry e = obj as EventRegistryEntry;
                // Comparing with anything other than an entry returns 0.
                if (e == null) return 0;
                // Higher priority sorts first, and among equal priorities the newer entry does.
                // Entries (priority 5, order 1), (5, 2) and (0, 0) sort as (5,2), (5,1), (0,0).
                if (this.Priority == e.Priority) { return e.order - this.order; }
                return e.Priority - this.Priority;
            }

            public override bool Equals (object obj)
            {
                EventRegistryEntry e = obj as EventRegistryEntry;
                if (e == null) return false;
                return e.Handler == this.Handler &&
                    e.EventType == this.EventType &&
                    e.Priority == this.Priority;
            }

            public override int GetHashCode ()
            {
                return this.Handler.GetHashCode () ^ 
                    this.EventType.GetHashCode () ^
                    this.Priority;
            }
            #endregion
        }
		#endregion
		
		#region Thread sensitive event delivery

		/// <summary>
		/// Forwards to the handler and returns its result.
		/// </summary>
		internal bool LogAndHandleEvent(IZEventHandler handler, ZEvent evt)
		{
			bool handled = handler.HandleEvent(evt);			
			return handled;
		}

		/// <summary>
		/// A handler sets this during HandleEvent to stop a handled ZUIEvent from being disposed.
		/// It only takes effect when the event is lastEvent, the one ThreadProc is dispatching.
		/// </summary>
		bool dontDisposeThisUIEvent = false;
		public void DontDisposeThisUIEvent(ZEvent evt)
		{
			if (lastEvent == evt)
				dontDisposeThisUIEvent = true;
		}

		/// <summary>
		/// Callback events are invoked directly, with no handlers and no CallHandled. Otherwise it
		/// walks from the event's runtime type up to ZEvent and uses the first type that has a
		/// list; derived lists already hold their ancestors' handlers, so one list is enough.
		/// Handlers run in order until one returns true; a throwing handler is reported and the
		/// next one is tried. If no type on the chain has a list, CallHandled is not called.
		/// </summary>
		internal void BroadcastEvent (ZEvent evt)
		{
			if (evt is ZCallbackEvent) {
				((ZCallbackEvent)evt).Invoke();			
				return;
			}
		    for (Type eventType = evt.GetType ();
		        eventType != typeof(ZEvent).BaseType; 
		        eventType = eventType.BaseType)
		    {
				broadcastList = (ArrayList)registry[eventType];
				if(broadcastList != null)
				{								
					bool result = false;
					dontDisposeThisUIEvent = false;
					foreach(EventRegistryEntry e in broadcastList)
					{
						try 
						{
							IZEventHandler handler = e.Handler;
							result = handler.HandleEvent( evt );
							if (result) {
								if (!dontDisposeThisUIEvent)
									if (evt is ZUIEvent) {
										evt.Dispose();
									}
								break;
							}
						}
						catch (Exception e2)
						{
							WriteLine ("### exception in HandleEvent -- {0}", e2);
							WriteLine ("### offending event -- {0}", evt.ToParamString());
							ReportException (e2);
							// keep going
						}
					}
					// Cleared so later registrations edit lists directly again; CallHandled
					// receives the result of the last handler that ran.
					broadcastList = null;
					evt.CallHandled(this, result);
					break;			
		        }
		    }
		}
		
		#endregion
		
	}
}
