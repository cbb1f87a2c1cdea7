// ZDataChangedEvent.cs
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;

namespace ZAP.Core {
	/// <summary>
	/// Wraps a native change notification: the constructor copies the target pointer, then disposes
	/// the native event, so only Target is used afterwards.
	/// </summary>
	public class ZDataChangedEvent : ZEvent {
		[DllImport("__Internal", CharSet=CharSet.Ansi, ExactSpelling=false)]
		private static extern IntPtr NZDataChangedEvent_GetTarget(IntPtr obj);

		private readonly IntPtr Target;
		
		public ZDataChangedEvent(IntPtr obj) : base(obj) {
			Target = NZDataChangedEvent_GetTarget(_obj);
			Dispose();
		}
		
		/// <summary>
		/// Each thread gets its own proxy the first time Proxy is read, and that proxy is
		/// registered with the context of that same thread.
		/// </summary>
		private static readonly LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot();
		public static EventProxy Proxy {
			get {
				EventProxy proxy = Thread.GetData(proxySlot) as EventProxy;
				if (proxy == null) {
					proxy = new EventProxy();
					Thread.SetData(proxySlot, proxy);
				}
				return proxy;
			}
		}

		public sealed class EventProxy : IZEventHandler {
			public readonly ZContext Context;
			internal Hashtable dataChangedDelegates = new Hashtable();

			internal EventProxy() {
				Context = ZContext.Context;
				Context.RegisterEventHandler(this, typeof(ZDataChangedEvent));
			}

			private static readonly ZString sEventProxy = "ZDataChangedEvent.EventProxy";
			public ZString Name { get { return sEventProxy; } }

			/// <summary>
			/// Delegates are combined per native pointer, so one key can hold several listeners;
			/// the event is requested from the distributor when the first key is added.
			/// </summary>
			public void AddDelegate(IntPtr obj, ZDataChangedDelegate del) {
				lock (this) {
					if (dataChangedDelegates.Count == 0) {
						ZEventDistributor.Instance.RequestEvent(typeof(ZDataChangedEvent));
					}
					ZDataChangedDelegate prev = (ZDataChangedDelegate)dataChangedDelegates[obj];
					if (prev == null) {
						dataChangedDelegates[obj] = del;
					} else {
						prev += del;
						dataChangedDelegates[obj] = prev;
					}
				}
			}

			/// <summary>
			/// A key whose last listener is removed leaves the table, and once the table is empty
			/// the event is no longer requested.
			/// </summary>
			public void RemoveDelegate(IntPtr obj, ZDataChangedDelegate del) {
				lock (this) {
					ZDataChangedDelegate prev = (ZDataChangedDelegate)dataChangedDelegates[obj];
					prev -= del;
					if (prev == null) {
						dataChangedDelegates.Remove(obj);
					} else {
						dataChangedDelegates[obj] = prev;
					}
					if (dataChangedDelegates.Count == 0) {
						ZEventDistributor.Instance.UnrequestEvent(typeof(ZDataChangedEvent));
					}
				}
			}

			/// <summary>
			/// Every ZDataChangedEvent counts as handled even when no delegate matches its target;
			/// the matching delegate runs while the lock is held.
			/// </summary>
			public bool HandleEvent(ZEvent evt) {
				ZDataChangedEvent dc = (evt as ZDataChangedEvent);
				if (dc != null) {
					lock (this) {
						ZDataChangedDelegate del = (ZDataChangedDelegate)dataChangedDelegates[dc.Target];
						if (del != null) {
							del();
							return true;
						}
					}
					return true;
				}
				return false;
			}
		}
	}
}
