/*
 * Wraps an IList, by default a new ArrayList, as a list model that keeps a registry of its live
 * ZBaseListIterator objects. Add, Insert, RemoveAt and Clear change the items first and then pass
 * every registered iterator the changed index or the old size, so cursors stay on their items.
 * Setting an item through the indexer raises OnUpdate instead and leaves iterators alone. Each
 * iterator registers itself in its constructor and leaves the registry when disposed.
 */
namespace ZAP.Utils {
    using ZAP.Core;
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;

    public class ZBaseListModel : IList, ICollection, IEnumerable, IZListModel, IDisposable {
	private IList items;
	private ArrayList iterators;

	public ZBaseListModel() {
	    items = new ArrayList();
	    iterators = new ArrayList();
	}

	public ZBaseListModel(IList list) {
	    // The caller's list is kept by reference, so changes made to it directly reach neither
	    // iterators nor OnUpdate handlers.
	    items = list;
	    iterators = new ArrayList();
	}

	public int FinalCount {
	    get {
		return Count;
	    }
	}

	/// <summary>
	/// Never lazy: every item is held in items, which is also why FinalCount equals Count.
	/// </summary>
	public bool Lazy {
	    get {
		return false;
	    }
	}

	public bool Empty {
	    get {
		return Count == 0;
	    }
	}

	private IZListModelUpdateDelegate updateHandlers;

	public event IZListModelUpdateDelegate OnUpdate {
	    [MethodImpl(MethodImplOptions.Synchronized)]
	    add {
		updateHandlers += value;
	    }
	    [MethodImpl(MethodImplOptions.Synchronized)]
	    remove {
		updateHandlers -= value;
	    }
	}

	public object this[int index] {
	    get {
		return items[index];
	    }
	    set {
		items[index] = value;
		if (updateHandlers != null) {
		    updateHandlers(this, items[index]);
		}
	    }
	}

	/// <summary>
	/// Only an ArrayList can be sorted here; for any other IList this does nothing. After a sort,
	/// iterators get an insert at 0, which shifts any index of 0 or more up by one.
	/// </summary>
	public void Sort(IComparer comparer) {
	    ArrayList list = items as ArrayList;
	    if (list != null) {
		list.Sort(comparer);
		OnInsert(0);
	    }
	}

	public IZListModelIterator GetIterator() {
	    return new ZBaseListIterator(this);
	}

	public int Add(object value) {
	    int index = items.Add(value);
	    OnInsert(index);
	    return index;
	}

	public void Insert(int index, object value) {
	    items.Insert(index, value);
	    OnInsert(index);
	}

	public void Remove(object value) {
	    int index = items.IndexOf(value);
	    if (index >= 0) {
		// Only the first match is removed; a value that is not present is ignored and no iterator
		// is notified.
		RemoveAt(index);
	    }
	}

	public void RemoveAt(int index) {
	    items.RemoveAt(index);
	    OnDelete(index);
	}

	public bool IsReadOnly {
	    get {
		return items.IsReadOnly;
	    }
	}

	public bool IsFixedSize {
	    get {
		return items.IsFixedSize;
	    }
	}

	public bool IsSynchronized {
	    get {
		return items.IsSynchronized;
	    }
	}

	public bool Contains(object value) {
	    return items.Contains(value);
	}

	public int IndexOf(object value) {
	    return items.IndexOf(value);
	}

	public virtual void Clear() {
	    int n = items.Count;
	    // An empty list sends no notification; otherwise iterators get the count from before the
	    // clear.
	    if (n > 0) {
		items.Clear();
		OnClear(n);
	    }
	}

	public int Count {
	    get {
		return items.Count;
	    }
	}

        public void Bind(object obj) {
            Add(obj);
        }

        public void CopyTo(Array array, int index) {
            items.CopyTo(array, index);
        }

        public object SyncRoot {
            get {
                return items.SyncRoot;
            }
        }

        public IEnumerator GetEnumerator() {
            // Each call registers a new iterator; foreach disposes it at the end of the loop,
            // which takes it out of the registry.
            return GetIterator();
        }

        public void Dispose() {
            iterators.Clear();
	    items = null;
	}

	public bool Equals(object obj, bool deep) {
	    if (deep) {
		if (obj == null || GetType() != obj.GetType()) {
		    return false;
		}
		ZBaseListModel list = (ZBaseListModel) obj;
		IEnumerator myEnumerator = items.GetEnumerator();
		IEnumerator listEnumerator = list.items.GetEnumerator();
		while (myEnumerator.MoveNext()) {
		    // Compares in order with Equals: [a, b] against [a, b, c] passes this loop, then the
		    // extra element makes the final MoveNext true and the result false.
		    if (!listEnumerator.MoveNext() || !myEnumerator.Current.Equals(listEnumerator.Current)) {
			return false;
		    }
		}
		return !listEnumerator.MoveNext();
	    } else {
		// The shallow case uses object Equals, which is reference equality unless a subclass
		// overrides it.
		return Equals(obj);
	    }
	}

	internal void AddIterator(ZBaseListIterator iterator) {
	    iterators.Add(iterator);
	}

	internal void RemoveIterator(ZBaseListIterator iterator) {
	    iterators.Remove(iterator);
	}

        private void OnInsert(int index) {
            // Iterators are copied to an array first, so a handler that disposes or creates an
            // iterator while being notified changes the registry without breaking this loop, since
            // enumerating an ArrayList that changes throws InvalidOperationException.
            ZBaseListIterator[] iters = new ZBaseListIterator[iterators.Count];
            iterators.CopyTo(iters);
            foreach (ZBaseListIterator iter in iters) {
                iter.OnInsert(index);
            }
        }

        private void OnDelete(int index) {
            ZBaseListIterator[] iters = new ZBaseListIterator[iterators.Count];
            iterators.CopyTo(iters);
            foreach (ZBaseListIterator iter in iters) {
                iter.OnDelete(index);
            }
        }

        private void OnClear(int size) {
            ZBaseListIterator[] iters = new ZBaseListIterator[iterators.Count];
            iterators.CopyTo(iters);
            foreach (ZBaseListIterator iter in iters) {
                iter.OnClear(size);
            }
        }
    }
}
