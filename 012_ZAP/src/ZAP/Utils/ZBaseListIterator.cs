/*
 * A cursor over a ZBaseListModel that registers itself with the model when built and leaves the
 * registry on Dispose, so the model can call OnInsert, OnDelete and OnClear after each change.
 * Those calls shift the index so it stays on the same item, and they pass three change numbers to
 * any OnIteratorChange handlers. Index -1 means before the first item, so MoveNext from a fresh or
 * reset cursor lands on 0.
 */
namespace ZAP.Utils {
    using ZAP.Core;
    using System;
    using System.IO;
    using System.Collections;
    using System.Runtime.CompilerServices;

    public class ZBaseListIterator : IZListModelIterator, IEnumerator, IDisposable {
	private ZBaseListModel list;
	/// <summary>
	/// -1 is the before-first position; Current throws there and at any index at or past Count.
	/// </summary>
	private int index = -1;

	public ZBaseListIterator(ZBaseListModel obj) {
	    list = obj;
	    list.AddIterator(this);
	}

	public ZBaseListIterator(ZBaseListIterator iterator) {
	    list = iterator.list;
	    index = iterator.index;
	    list.AddIterator(this);
	}

	public int Index {
	    get {
		return index;
	    }
	}

	public IZListModel List {
	    get {
		return list;
	    }
	}

	public object Current {
	    get {
		if (index >= 0 && index < list.Count) {
		    return list[index];
		} else {
		    throw new InvalidOperationException("Iterator is out of bounds");
		}
	    }
	}

	private IZListModelIteratorChangedDelegate changeHandlers;

	public event IZListModelIteratorChangedDelegate OnIteratorChange {
	    // Synchronized locks the iterator instance, so concurrent adds and removes of handlers do
	    // not lose a delegate.
	    [MethodImpl(MethodImplOptions.Synchronized)]
	    add {
		changeHandlers += value;
	    }
	    [MethodImpl(MethodImplOptions.Synchronized)]
	    remove {
		changeHandlers -= value;
	    }
	}

        // Seek with default origin of current position
	public bool Seek(int offset) {
	    return Seek(offset, SeekOrigin.Current);
	}

        public bool Seek(int offset, SeekOrigin origin) {
	    if (origin == SeekOrigin.Begin) {
		index = offset;
	    } else if (origin == SeekOrigin.End) {
		// End counts back from Count: with 3 items, Seek(-1, SeekOrigin.End) sets index 2 and
		// returns true.
		index = list.Count + offset;
	    } else {
		index += offset;
	    }
	    // Check bounds
	    if (index < 0 || index >= list.Count) {
		return false;
	    }
	    return true;
	}

	public bool Seek(int offset, IZListModelIterator origin) {
	    ZBaseListIterator iter = origin as ZBaseListIterator;
	    if (iter != null) {
		if (list == iter.list) {
		    // Copies the other cursor's position, then moves offset from there; an origin of
		    // another type leaves this cursor unchanged.
		    index = iter.index;
		    return Seek(offset);
		} else {
		    throw new InvalidOperationException("Model/iterator mismatch.");
		}
	    }
	    return false;
	}

	public IZListModelIterator Clone() {
	    return new ZBaseListIterator(this);
	}

	public bool MoveNext() {
	    return Seek(1, SeekOrigin.Current);
	}

	public void Reset() {
	    index = -1;
	}

	public void Dispose() {
	    list.RemoveIterator(this);
	}

	// Called by *ListModel

	internal void OnClear(int size) {
	    if (size > 0) {
		Reset();
		if (changeHandlers != null) {
		    // After the reset the index is -1, so the last number equals size, the count of items
		    // removed after the cursor.
		    changeHandlers(this, index, -1, size - index - 1);
		}
	    }
	}

	internal void OnInsert(int n) {
	    // An insert at or before the cursor shifts it up, so it keeps pointing at the same item.
	    if (n <= index) {
		if (index >= 0) {
		    index++;
		}
		if (changeHandlers != null) {
		    changeHandlers(this, 1, 0, 0);
		}
	    } else if (n > index) {
		if (changeHandlers != null) {
		    changeHandlers(this, 0, 0, 1);
		}
	    }
	}

	internal void OnDelete(int n) {
	    if (n < index) {
		index--;
		if (changeHandlers != null) {
		    changeHandlers(this, -1, 0, 0);
		}
	    } else if (n > index) {
		if (changeHandlers != null) {
		    changeHandlers(this, 0, 0, -1);
		}
	    } else {
		// Deleting the current item moves the cursor back one, for example from 2 to 1; at 0 it
		// stays and now points at the item that slid into slot 0.
		if (index > 0) {
		    index--;
		}
		if (changeHandlers != null) {
		    changeHandlers(this, 0, -1, 0);
		}
	    }
	}
    }
}
