/*
 * Disposable enumerator over an IZListModel that tracks an Index and can seek relative to itself,
 * a SeekOrigin or another iterator. It can clone itself and reports moves through OnIteratorChange
 * with before, at and after values.
 */
using System;
using System.Collections;
using System.IO;

namespace ZAP.Utils {
	public delegate void IZListModelIteratorChangedDelegate(IZListModelIterator iterator, int before, int at, int after);

	public interface IZListModelIterator : IEnumerator, IDisposable {
		IZListModel List { get; }
		int Index { get; }

		event IZListModelIteratorChangedDelegate OnIteratorChange;

		bool Seek(int offset);
		bool Seek(int offset, SeekOrigin origin);
		bool Seek(int offset, IZListModelIterator origin);
		IZListModelIterator Clone();
	}
}
