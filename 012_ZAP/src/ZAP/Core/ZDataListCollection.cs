// ZDataListCollection.cs
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace ZAP.Core {
	/// <summary>
	/// Presents several IZDataList sources as one flat list, with the members placed end to end in
	/// the order they were added. Add and Remove attach or detach this object's handlers on each
	/// member, adjust the cached count and raise OnListUpdate at positions shifted by the lengths
	/// of earlier members. Changes inside a member arrive through HandleUpdate, which adds that
	/// member's offset and forwards the event. Status is recomputed by ResetStatus as the lowest
	/// status among members that implement IZDataState, and OnStateChange is raised when it
	/// changes.
	/// </summary>
	public class ZDataListCollection : IZDataList, IZDataState {
		/// <summary>
		/// Running total of member item counts, kept current by Add, Remove and HandleUpdate
		/// instead of being summed on each read.
		/// </summary>
		private int count;
		private ArrayList members;
		private ZDataListDelegate myListDelegate;
		private ZDataStatus status;
		private ZDataStateDelegate myStateDelegate;
		private ZDataStateDelegate dataStateDelegates;
		private ZDataListDelegate listUpdateDelegates;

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
			add { listUpdateDelegates += value; }

			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { listUpdateDelegates -= value; }
		}

		public event ZDataStateDelegate OnStateChange {
			add { dataStateDelegates += value; }
			remove { dataStateDelegates -= value; }
		}

		#region IZDataList Members

		public IZDataItem this[int index] {
			get {
				// Subtracts each member's count until the index falls inside one; with members of
				// 3 and 5 items, index 4 skips the first, becomes 1 and returns the second
				// member's item 1.
				for (int i = 0, stop = members.Count; i < stop; ++i) {
					IZDataList member = (IZDataList)(members[i]);
					if (index < member.Count) {
						return member[index];
					}
					index -= member.Count;
				}
				// Reached when the index is at or past the combined count.
				throw new IndexOutOfRangeException();
			}
		}

		#endregion

		public void Add(IZDataItem item) {
			ZDataListArray array = new ZDataListArray();
			array.Add(item);
			Add(array);
		}

		public void Add(IZDataList list) {
			list.OnListUpdate += myListDelegate;
			members.Add((object)list);
			// Combined index where the new member's items begin, taken before count grows.
			int position = count;
			int nitems = list.Count;
			count += nitems;
			if ((nitems > 0) && (listUpdateDelegates != null)) {
				listUpdateDelegates(this, ZDataListUpdate.Insert, position, nitems);
			}
			IZDataState state = (list as IZDataState);
			if (state != null) {
				state.OnStateChange += myStateDelegate;
				// A full recompute runs only when the new member's status differs from the current
				// combined status.
				if (status != state.Status) {
					ResetStatus();
				}
			}
		}

		public void Remove(IZDataList list) {
			int position = 0;
			// position sums the counts of members before the match, so the Delete event reports
			// where the removed items started.
			for (int i = 0, stop = members.Count; i < stop; ++i) {
				IZDataList member = (IZDataList)(members[i]);
				if (member == list) {
					member.OnListUpdate -= myListDelegate;
					int nitems = member.Count;
					count -= nitems;
					members.Remove(member);
					if ((nitems > 0) && (listUpdateDelegates != null)) {
						listUpdateDelegates(this, ZDataListUpdate.Delete, position, nitems);
					}
					IZDataState state = (member as IZDataState);
					if (state != null) {
						state.OnStateChange -= myStateDelegate;
						// Recomputed because the removed member may have held the lowest status.
						ResetStatus();
					}
					break;
				}
				position += member.Count;
			}
		}

		public void RemoveAll() {
			// Always takes index 0, since each Remove call shrinks the list.
			while (members.Count > 0) {
				IZDataList member = (IZDataList)(members[0]);
				Remove(member);
			}
		}

		/// <summary>
		/// pos is relative to the sending member; with 4 items in earlier members, an insert of 2
		/// at pos 1 is reported at 5. Replace leaves count unchanged.
		/// </summary>
		private void HandleUpdate(IZDataList list, ZDataListUpdate update, int pos, int nitems) {
			int position = 0;
			for (int i = 0, stop = members.Count; i < stop; ++i) {
				IZDataList member = (IZDataList)(members[i]);
				if (member == list) {
					switch (update) {
						case ZDataListUpdate.Insert:
							count += nitems;
							if (listUpdateDelegates != null) {
								listUpdateDelegates(this, update, position + pos, nitems);
							}
							break;
						case ZDataListUpdate.Delete:
							count -= nitems;
							if (listUpdateDelegates != null) {
								listUpdateDelegates(this, update, position + pos, nitems);
							}
							break;

						case ZDataListUpdate.Replace:
							if (listUpdateDelegates != null) {
								listUpdateDelegates(this, update, position + pos, nitems);
							}
							break;
					}
					break;
				}
				position += member.Count;
			}
		}

		public void Refresh() {
			for (int i = 0, stop = members.Count; i < stop; ++i) {
				IZDataState state = (members[i] as IZDataState);
				if (state != null) state.Refresh();
			}
			// Members refresh first, so the recomputed status reflects their new states.
			ResetStatus();
		}

		private void HandleDataState(IZDataState data, ZDataStatus status) {
			if (status != this.status) {
				ResetStatus();
			}
		}

		private void ResetStatus() {
			// Starting at Ready means that with no stateful members the status is Ready, and it
			// never ranks above Ready.
			ZDataStatus newStatus = ZDataStatus.Ready;
			for (int i = 0, stop = members.Count; i < stop; ++i) {
				IZDataState state = (members[i] as IZDataState);
				if (state != null) {
					ZDataStatus status = state.Status;
					if (status < newStatus) {
						newStatus = status;
					}
				}
			}

			// Listeners hear only real changes.
			if (status != newStatus) {
				status = newStatus;
				if (dataStateDelegates != null) {
					dataStateDelegates(this, status);
				}
			}
		}
	}
}
