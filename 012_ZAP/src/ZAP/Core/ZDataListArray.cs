// ZDataListArray.cs
using System;
using System.Collections;
using System.Runtime.CompilerServices;

namespace ZAP.Core {
	/// <summary>
	/// This is a list of IZDataItem backed by an untyped ArrayList. Every change raises
	/// OnListUpdate after it is applied, with a kind, a start index and an item count, so listeners
	/// can mirror the list.
	/// </summary>
	public class ZDataListArray : IZDataList {
		private ArrayList members;
		private ZDataListDelegate listUpdateDelegates;

		public ZDataListArray() {
			members = new ArrayList();
		}

		public int Count {
			get { return members.Count; }
		}
		
		/// <summary>
		/// Adding and removing handlers is synchronized on this instance.
		/// </summary>
		public event ZDataListDelegate OnListUpdate {
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { listUpdateDelegates += value; }
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { listUpdateDelegates -= value; }
		}

		public IZDataItem this[int index] {
			get { return (IZDataItem)members[index]; }
		}

		public void Add(IZDataItem item) {
			// The position is taken before Add, so on a list of 3 items the event reports Insert
			// at 3 with a count of 1.
			int pos = members.Count;
			members.Add((object)item);
			if (listUpdateDelegates != null) {
				listUpdateDelegates(this, ZDataListUpdate.Insert, pos, 1);
			}
		}

		public void Insert(int index, IZDataItem item) {
			members.Insert(index, (object)item);
			if (listUpdateDelegates != null) {
				listUpdateDelegates(this, ZDataListUpdate.Insert, index, 1);
			}
		}

		public void InsertRange(int index, ICollection items) {
			members.InsertRange(index, items);
			if (listUpdateDelegates != null) {
				// The count is the number of items given, so inserting 2 items at index 1 reports
				// Insert at 1 with a count of 2.
				listUpdateDelegates(this, ZDataListUpdate.Insert, index, items.Count);
			}
		}

		public void Remove(IZDataItem item) {
			// This finds the first equal item and removes only that one. An item not in the list
			// changes nothing and raises no event.
			int index = members.IndexOf((object)item);
			if (index >= 0) {
				members.RemoveAt(index);
				if (listUpdateDelegates != null) {
					listUpdateDelegates(this, ZDataListUpdate.Delete, index, 1);
				}
			}
		}
		
		public void RemoveAt(int index) {
			members.RemoveAt(index);
			if (listUpdateDelegates != null) {
				listUpdateDelegates(this, ZDataListUpdate.Delete, index, 1);
			}
		}

		public void RemoveRange(int index, int count) {
			// An index or count out of range throws from ArrayList before any event is sent.
			members.RemoveRange(index, count);
			if (listUpdateDelegates != null) {
				listUpdateDelegates(this, ZDataListUpdate.Delete, index, count);
			}
		}

		public void SetItem(int index, IZDataItem item) {
			// Replace reports one item at the same index, and Count does not change.
			members[index] = item;
			if (listUpdateDelegates != null) {
				listUpdateDelegates(this, ZDataListUpdate.Replace, index, 1);
			}
		}
	}
}
