// ZDataListCollection.cs
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace ZAP.Core {
	public class ZDataListCollection : IZDataList, IZDataState {
		private int count;
		private ArrayList members;
		private ZDataListDelegate myListDelegate;
		private ZDataStatus status;
		private ZDataStateDelegate myStateDelegate;
		private ZDataStateDelegate dataStateDelegates;
		private ZDataListDelegate q;

		public ZDataListCollection() {
			members = new ArrayList();
			myListDelegate = new ZDataListDelegate(HandleUpdate);
			myStateDelegate = new ZDataStateDelegate(HandleDataState);
			status = ZDataStatus.Ready;
		}

		public int Count {
			get { return count; }
		}

		public ArrayList Members {
			get { return members; }
		}

		public ZDataStatus Status {
			get { return status; }
		}

		public event ZDataListDelegate OnListUpdate {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { q += value; }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { q -= value; }
		}

		public event ZDataStateDelegate OnStateChange {
			add { dataStateDelegates += value; }
			remove { dataStateDelegates -= value; }
		}

		#region IZDataList Members

		public IZDataItem this[int index] {
			get {
				for (int i = 0, stop = members.Count; i < stop; ++i) {
					IZDataList member = (IZDataList)(members[i]);
					// Walk members in order, taking away each member's count until the index falls
					// inside one; an index past the total, or a negative one, throws.
					if (index < member.Count) {
						return member[index];
					}
					index -= member.Count;
				}
				throw new IndexOutOfRangeException();
			}
		}

		#endregion

		/// <summary>
		/// Each single item is wrapped in its own one-item ZDataListArray member.
		/// </summary>
		public void Add(IZDataItem item) {
			ZDataListArray array = new ZDataListArray();
			array.Add(item);
			Add(array);
		}

		public void Add(IZDataList list) {
			// Subscribe before the member is added so later member changes are forwarded; Remove
			// unsubscribes the same delegate instance.
			list.OnListUpdate += myListDelegate;
			members.Add((object)list);
			// New members always go at the end, so their block starts at the old total count.
			int position = count;
			int nitems = list.Count;
			count += nitems;
			if ((nitems > 0) && (q != null)) {
				q(this, ZDataListUpdate.Insert, position, nitems);
			}
			IZDataState state = (list as IZDataState);
			if (state != null) {
				state.OnStateChange += myStateDelegate;
				// Recompute only when the new member's status differs from the combined one, since
				// an equal status cannot change the minimum.
				if (status != state.Status) {
					ResetStatus();
				}
			}
		}

		public void Remove(IZDataList list) {
			int position = 0;
			for (int i = 0, stop = members.Count; i < stop; ++i) {
				IZDataList member = (IZDataList)(members[i]);
				if (member == list) {
					member.OnListUpdate -= myListDelegate;
					int nitems = member.Count;
					count -= nitems;
					// Count and the member list are both updated before the Delete notice is
					// raised, so handlers already see the list without the removed block.
					members.Remove(member);
					if ((nitems > 0) && (q != null)) {
						q(this, ZDataListUpdate.Delete, position, nitems);
					}
					IZDataState state = (member as IZDataState);
					if (state != null) {
						state.OnStateChange -= myStateDelegate;
						ResetStatus();
					}
					break;
				}
				// Only members before the removed one add to position, so the Delete notice gives
				// the start of the removed block in the old combined order.
				position += member.Count;
			}
		}

		public void RemoveAll() {
			// Remove drops members[0] each time, so the loop ends once the list is empty.
			while (members.Count > 0) {
				IZDataList member = (IZDataList)(members[0]);
				Remove(member);
			}
		}

		private void HandleUpdate(IZDataList list, ZDataListUpdate update, int pos, int nitems) {
			int position = 0;
			for (int i = 0, stop = members.Count; i < stop; ++i) {
				IZDataList member = (IZDataList)(members[i]);
				if (member == list) {
					switch (update) {
						case ZDataListUpdate.Insert:
							// Count must track the sum of member counts because the indexer and
							// position offsets rely on it; a Replace leaves the count unchanged.
							count += nitems;
							if (q != null) {
								q(this, update, position + pos, nitems);
							}
							break;
						case ZDataListUpdate.Delete:
							count -= nitems;
							if (q != null) {
								q(this, update, position + pos, nitems);
							}
							break;

						case ZDataListUpdate.Replace:
							if (q != null) {
								q(this, update, position + pos, nitems);
							}
							break;
					}
					break;
				}
				// Members before the sender shift its local position into combined space, e.g.
				// members of 3 and 4 items turn pos 1 in the second member into 4.
				position += member.Count;
			}
		}

		public void Refresh() {
			for (int i = 0, stop = members.Count; i < stop; ++i) {
				IZDataState state = (members[i] as IZDataState);
				if (state != null) state.Refresh();
			}
			ResetStatus();
		}

		private void HandleDataState(IZDataState data, ZDataStatus status) {
			if (status != this.status) {
				ResetStatus();
			}
		}

		private void ResetStatus() {
			ZDataStatus newStatus = ZDataStatus.Ready;
			// Start from Ready and keep the lowest member status, so the combined status is the
			// least advanced of its IZDataState members; with no such members it is Ready.
			for (int i = 0, stop = members.Count; i < stop; ++i) {
				IZDataState state = (members[i] as IZDataState);
				if (state != null) {
					ZDataStatus status = state.Status;
					if (status < newStatus) {
						newStatus = status;
					}
				}
			}

			// Listeners hear only real transitions, so a recompute that lands on the current value
			// raises no OnStateChange.
			if (status != newStatus) {
				status = newStatus;
				if (dataStateDelegates != null) {
					dataStateDelegates(this, status);
				}
			}
		}
	}
}
// ZDataListArray.cs
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace ZAP.Core {
	public class ZDataListArray : IZDataList {
		private ArrayList members;
		private ZDataListDelegate u;

		public ZDataListArray() {
			members = new ArrayList();
		}

		public int Count {
			get { return members.Count; }
		}
		
		public event ZDataListDelegate OnListUpdate {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { u += value; }
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { u -= value; }
		}

		public IZDataItem this[int index] {
			get { return (IZDataItem)members[index]; }
		}

		public void Add(IZDataItem item) {
			int pos = members.Count;
			members.Add((object)item);
			if (u != null) {
				u(this, ZDataListUpdate.Insert, pos, 1);
			}
		}

		public void Insert(int index, IZDataItem item) {
			members.Insert(index, (object)item);
			if (u != null) {
				u(this, ZDataListUpdate.Insert, index, 1);
			}
		}

		public void InsertRange(int index, ICollection items) {
			members.InsertRange(index, items);
			if (u != null) {
				u(this, ZDataListUpdate.Insert, index, items.Count);
			}
		}

		public void Remove(IZDataItem item) {
			int index = members.IndexOf((object)item);
			if (index >= 0) {
				members.RemoveAt(index);
				if (u != null) {
					u(this, ZDataListUpdate.Delete, index, 1);
				}
			}
		}
		
		public void RemoveAt(int index) {
			members.RemoveAt(index);
			if (u != null) {
				u(this, ZDataListUpdate.Delete, index, 1);
			}
		}

		public void RemoveRange(int index, int count) {
			members.RemoveRange(index, count);
			if (u != null) {
				u(this, ZDataListUpdate.Delete, index, count);
			}
		}

		public void SetItem(int index, IZDataItem item) {
			members[index] = item;
			if (u != null) {
				u(this, ZDataListUpdate.Replace, index, 1);
			}
		}
	}
}
// ZDataChangedEvent.cs
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Threading;

namespace ZAP.Core {
	public class ZDataChangedEvent : ZEvent {
		[DllImport("__Internal", CharSet=CharSet.Ansi, ExactSpelling=false)]
		private static extern IntPtr NZDataChangedEvent_GetTarget(IntPtr obj);

		private readonly IntPtr Target;
		
		public ZDataChangedEvent(IntPtr obj) : base(obj) {
			// The native target is read once and the native event is disposed at once; only Target
			// is used after construction.
			Target = NZDataChangedEvent_GetTarget(_obj);
			Dispose();
		}
		
		/// <summary>
		/// Each thread gets its own EventProxy, made on first use and registered with that thread's
		/// ZContext.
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

			public void AddDelegate(IntPtr obj, ZDataChangedDelegate del) {
				lock (this) {
					// The event type is requested from the distributor only when the first
					// delegate is registered, and given up again in RemoveDelegate once the table
					// becomes empty.
					if (dataChangedDelegates.Count == 0) {
						ZEventDistributor.Instance.RequestEvent(typeof(ZDataChangedEvent));
					}
					ZDataChangedDelegate prev = (ZDataChangedDelegate)dataChangedDelegates[obj];
					if (prev == null) {
						dataChangedDelegates[obj] = del;
					} else {
						// Delegates for the same native object are combined into one multicast
						// delegate, so every callback for that target runs.
						prev += del;
						dataChangedDelegates[obj] = prev;
					}
				}
			}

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
					// Any ZDataChangedEvent counts as handled even with no delegate for its
					// target; other event types return false.
					return true;
				}
				return false;
			}
		}
	}
}
// ZTestGroup.cs
using System;
using System.Collections;

namespace ZAP.Tests {
	public class ZTestGroup : ZTestBase {
		public ZTestGroup(string myName, ZTestBase myParent, ZTestBase[] myChildren) : base(myName, null, myParent) {
			children = new ArrayList(myChildren);
		}

		public ZTestGroup(string myName, ZTestBase myParent) : base(myName, null, myParent) {
			children = new ArrayList();
		}

		public void AddChild(ZTestBase child) {
			children.Add(child);
			// Adding a child also sets its Parent, keeping the tree links consistent both ways.
			child.Parent = this;
		}
	}
}
