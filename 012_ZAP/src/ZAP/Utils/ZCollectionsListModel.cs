/*
 * Combines several child list models into one. Count and FinalCount add up the children's values,
 * Lazy is true if any child is lazy, and Empty is true only if all children are empty, so a model
 * with no children is empty with count 0. Each child added through AddCollection gets the shared
 * updateDelegate, which raises this model's OnUpdate with the composite as sender.
 */
namespace ZAP.Utils {
    using ZAP.Core;
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;

    public class ZCollectionsListModel : IZListModel, IEnumerable, IDisposable {
	private ArrayList list;
	private ArrayList iterators;

	private IZListModelUpdateDelegate updateDelegate;
	private bool isDisposed = false;

	public ZCollectionsListModel() {
	    list = new ArrayList();
	    iterators = new ArrayList();
	    updateDelegate = new IZListModelUpdateDelegate(OnModelUpdate);
	}

	public int FinalCount {
	    get {
		int count = 0;
		foreach (IZListModel m in list) {
		    count += m.FinalCount;
		}
		return count;
	    }
	}

	public bool Lazy {
	    get {
		foreach (IZListModel m in list) {
		    if (m.Lazy) {
			return true;
		    }
		}
		return false;
	    }
	}

	public int Count {
	    get {
		int count = 0;
		foreach (IZListModel m in list) {
		    count += m.Count;
		}
		return count;
	    }
	}

	public bool Empty {
	    get {
		foreach (IZListModel m in list) {
		    if (!m.Empty) {
			return false;
		    }
		}
		return true;
	    }
	}

	/// <summary>
	/// Models added straight to this ArrayList are counted, but they are not subscribed, so their
	/// updates are not forwarded.
	/// </summary>
	public ArrayList List {
	    get {
		return list;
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

	public IZListModel this[int i] {
	    get {
		if (i >= 0 && i < list.Count) {
		    return (IZListModel) list[i];
		} else {
		    // The indexer returns a child model, not an item; a bad index throws with the index as
		    // the message.
		    throw new IndexOutOfRangeException(i.ToString());
		}
	    }
	}

	public void AddCollection(IZListModel model) {
	    list.Add(model);
	    model.OnUpdate += updateDelegate;
	}

	private void OnModelUpdate(IZListModel sender, object obj) {
	    if (updateHandlers != null) {
		updateHandlers(this, obj);
	    }
	}

	public IZListModelIterator GetIterator() {
	    return new ZCollectionsModelIterator(this);
	}

        public IEnumerator GetEnumerator() {
            return GetIterator();
        }

        public void Dispose() {
	    Dispose(true);
	}

	private void Dispose(bool disposing) {
	    // isDisposed makes repeat calls do nothing; each child loses the forwarding handler before
	    // the list and the iterator registry are cleared.
	    if (!isDisposed && disposing) {
		foreach (IZListModel item in list) {
		    item.OnUpdate -= updateDelegate;
		}
		list.Clear();
		iterators.Clear();
	    }
	    isDisposed = true;
	}

	internal void AddIterator(ZCollectionsModelIterator iterator) {
	    iterators.Add(iterator);
	}

	internal void RemoveIterator(ZCollectionsModelIterator iterator) {
	    iterators.Remove(iterator);
	}
    }
}
