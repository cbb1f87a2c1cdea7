/*
 * Wraps a native parental-control singleton. Component.Init stores a managed handle in Instance,
 * and Enabled, Locked, Enable, Disable, Lock and Unlock each call the matching native function and
 * turn its result code into a bool, a return value or an exception. Change notices flow the other
 * way: subscribing to OnParentalControlChange requests ZParentalControlChangeEvent from the event
 * distributor, and a per-thread ParentalControlProxy receives those events and calls the
 * subscribed delegates with the decoded flags. Instance is null before Init and after Shutdown.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

using ZAP.Core;

namespace ZAP.MediaPlayer
{
    public sealed class ZParentalControl : ZObject
	{
		public class Component : ZAP.Core.ZComponent
		{
			static readonly Type[] dependencies = new Type[] {
					typeof(ZAP.Core.ZString.Component),
					typeof(ZAP.Core.ZRegistry.Component)
			};

			public override Type[] Dependencies {
				get { return dependencies; }
			}

			public override void Init ()
			{
				ZParentalControl.Init ();
			}

			public override void Shutdown ()
			{
				ZParentalControl.Shutdown ();
			}
		}

		public static ZParentalControl Instance;

		[DllImport("__Internal",CharSet=CharSet.Ansi)]
		static extern IntPtr NZParentalControl_Instance();

		[DllImport("__Internal",CharSet=CharSet.Ansi)]
		static extern int NZParentalControl_IsEnabled (IntPtr obj);
		[DllImport("__Internal",CharSet=CharSet.Ansi)]
		static extern ZResultCode NZParentalControl_Enable (IntPtr obj, IntPtr code);
		[DllImport("__Internal",CharSet=CharSet.Ansi)]
		static extern ZResultCode NZParentalControl_Disable (IntPtr obj);

		[DllImport("__Internal",CharSet=CharSet.Ansi)]
		static extern int NZParentalControl_IsLocked (IntPtr obj);
		[DllImport("__Internal",CharSet=CharSet.Ansi)]
		static extern ZResultCode NZParentalControl_Lock (IntPtr obj);
		[DllImport("__Internal",CharSet=CharSet.Ansi)]
		static extern ZResultCode NZParentalControl_Unlock (IntPtr obj, IntPtr code);

		public ZParentalControl (IntPtr obj) : base (obj) {}

		static void Init ()
		{
			Instance = new ZParentalControl (NZParentalControl_Instance ());
		}

		static void Shutdown ()
		{
			Instance = null;
		}

		public bool Enabled {
			get { return (NZParentalControl_IsEnabled(_obj) != 0); }
		}

		public void Disable ()
		{
			ZResultCode s = NZParentalControl_Disable (_obj);
			// EPERM becomes NotAllowedException, NOTINITIALIZED becomes NotEnabledException, and
			// any other non-OK code becomes a ZException naming the call.
			if (s == ZResultCode.EPERM)
				throw new NotAllowedException ();
			else if (s == ZResultCode.NOTINITIALIZED)
				throw new NotEnabledException ();
			else if (s != ZResultCode.OK)
				throw new ZException (s, "ZParentalControl.Disable()");
		}

		public void Enable (ZString code)
		{
			// The handle of code is read directly, so a null code throws NullReferenceException
			// before the native call. Unlike Disable, NOTINITIALIZED has no special case here and
			// ends up as a ZException.
			ZResultCode s = NZParentalControl_Enable (_obj, code._obj);
			if (s == ZResultCode.EPERM)
				throw new NotAllowedException ();
			else if (s == ZResultCode.INVALIDARG)
				throw new ArgumentException (String.Format ("ZParentalControl.Enable({0}) code format invalid", code));
			else if (s != ZResultCode.OK)
				throw new ZException (s, "ZParentalControl.Enable({0})", new object[] {code});
		}

		/// <summary>
		/// Return the state of the parental Control.
		/// </summary>
 		public bool Locked {
			get { return NZParentalControl_IsLocked(_obj)!=0; }
		}

		public class NotEnabledException : ZException
		{
			public NotEnabledException () : base("Parental controls not enabled.") {}
		}

		public class NotAllowedException : ZException
		{
			public NotAllowedException () : base("Operation is not allowed.") {}
		}

		/// <summary>
		/// Lock the current media playback session
		/// </summary>
		public void Lock ()
		{
			ZResultCode s = NZParentalControl_Lock (_obj);
			if (s == ZResultCode.NOTINITIALIZED)
				throw new NotEnabledException ();
			else if (s != ZResultCode.OK)
				throw new ZException (s, "ZParentalControl.Lock()");
		}

		/// <summary>
		/// Unlock the current media playback session.
		/// Returns false if the unlock code is not accepted.
		/// </summary>
		/// <param name='code'>
		/// Non-null unlock code, or null to continue locked.
		/// </param>
		/// <exception cref="ZException">
		/// If unlock failed for a reason other than an incorrect unlock code.
		/// </exception>
		public bool Unlock (ZString code)
		{
			// A null code reaches the native side as a zero pointer, as the parameter doc allows.
			IntPtr pCode = (code == null) ? IntPtr.Zero : code._obj;
			ZResultCode s = NZParentalControl_Unlock (_obj, pCode);
			// EPERM means the code was refused, so it yields false; every other failure throws,
			// and only OK returns true.
			if (s == ZResultCode.EPERM)
				return false;
			else if (s == ZResultCode.NOTINITIALIZED)
				throw new NotEnabledException ();
			else if (s == ZResultCode.INVALIDARG)
				throw new ArgumentException (String.Format ("ZParentalControl.Unlock({0}) code format invalid", code));
			else if (s != ZResultCode.OK)
				throw new ZException (s, "ZParentalControl.Unlock({0})", new object[] {code});
			else
				return true;
		}

		public delegate void ParentalControlChangeDelegate (bool enabled, bool locked);

		public event ParentalControlChangeDelegate OnParentalControlChange {
			add {
				// The proxy is per thread, so subscriptions made on different threads go to
				// different delegate lists.
				ParentalControlProxy proxy = ParentalControlProxy.MyParentalControlProxy;
				// This is checked before adding, so only the first subscriber on this proxy
				// requests the event type.
				if (proxy.parentalControlChangeDelegates == null)
					ZEventDistributor.Instance.RequestEvent (typeof (ZParentalControlChangeEvent));
				proxy.parentalControlChangeDelegates += value;
			}

			remove {
				ParentalControlProxy proxy = ParentalControlProxy.MyParentalControlProxy;
				proxy.parentalControlChangeDelegates -= value;
				// This is checked after removing, so the event type is released once the last
				// delegate on this proxy is gone. Removing from an already empty list also reaches
				// this.
				if (proxy.parentalControlChangeDelegates == null)
					ZEventDistributor.Instance.UnrequestEvent (typeof (ZParentalControlChangeEvent));
			}
		}

		internal sealed class ParentalControlProxy : IZEventHandler
		{
			static readonly LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot ();

			internal static ParentalControlProxy MyParentalControlProxy {
				get {
					ParentalControlProxy proxy = (ParentalControlProxy)Thread.GetData (proxySlot);
					// The constructor stores the new proxy in the thread slot, so later calls on
					// this thread get the same object instead of creating and registering another.
					if (proxy == null)
						proxy = new ParentalControlProxy ();
					return proxy;
				}
			}

			internal ZString name;

			internal ParentalControlChangeDelegate parentalControlChangeDelegates;

			internal ParentalControlProxy ()
			{
				// The name includes the current context's name; for example, a context named Main
				// gives "ZParentalControl.Proxy.Main".
				name = ZString.Format ("ZParentalControl.Proxy.{0}", ZContext.Context.Name);
				ZContext.Context.RegisterEventHandler (this, typeof (ZParentalControlChangeEvent));
				Thread.SetData (proxySlot, this);
			}

			public ZString Name {
				get { return name; }
			}

			public bool HandleEvent (ZEvent evt)
			{
				ZParentalControlChangeEvent pcce = evt as ZParentalControlChangeEvent;
				// Other event types, and events that arrive with no subscribers, are ignored; the
				// method returns false in either case.
				if (pcce != null && parentalControlChangeDelegates != null)
					parentalControlChangeDelegates (pcce.Enabled, pcce.Locked);
				return false;
			}
		}
	}

	public sealed class ZParentalControlChangeEvent : ZEvent
	{
		static readonly ZString dataField = "data";
		public readonly bool Enabled;
		public readonly bool Locked;

		public ZParentalControlChangeEvent (IntPtr obj) : base (obj)
		{
			// The flags are packed into the "data" field, with bit 0 for enabled and bit 1 for
			// locked. For example, 3 makes both true, and 2 gives Enabled false and Locked true.
			int value = GetIntField (dataField);
			Enabled = ((value & 1) != 0);
			Locked = ((value & 2) != 0);
			// Both flags are copied into fields before Dispose, so they stay readable after it.
			Dispose ();
		}
	}
}
