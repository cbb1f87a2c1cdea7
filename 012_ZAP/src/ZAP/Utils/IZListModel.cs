/*
 * Enumerable, disposable list model that reports counts, laziness and emptiness, raises OnUpdate
 * with the sender and an object, and hands out iterators.
 */
using System;
using System.Collections;

namespace ZAP.Utils {
	public delegate void IZListModelUpdateDelegate(IZListModel sender, object obj);

	public interface IZListModel : IEnumerable, IDisposable {
		int FinalCount { get; }
		bool Lazy { get; }
		int Count { get; }
		bool Empty { get; }

		event IZListModelUpdateDelegate OnUpdate;

		IZListModelIterator GetIterator();
	}
}
