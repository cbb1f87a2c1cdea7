using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;
using ZAP.Core;
using ZAP.MediaUtils;

// Media lists and their iterators (the stand-in's medialist.c) through the real ZMediaList and
// ZMediaListIterator classes, in this process. The items are plain native objects (hash tables,
// with a "duration" field) wrapped as ZMediaObject, so no media library is needed; read back from
// a list they inflate as ZHashtable, so items are compared by native pointer.
public class MediaListTests
{
	[DllImport("__Internal")] static extern IntPtr NZHashtable_Create(int capacity);
	[DllImport("__Internal")] static extern int NZObject_SetLongField(IntPtr o, IntPtr name, int v);
	[DllImport("__Internal")] static extern int NZMediaList_ChangeNoisy(IntPtr list, int delta);
	[DllImport("__Internal")] static extern IntPtr NZEventQueue_GetEvent(uint waitMs);

	static ZMediaObject Media(int durationMs)
	{
		IntPtr p = NZHashtable_Create(0);
		NZObject_SetLongField(p, ((ZString)"duration")._obj, durationMs);
		return new ZMediaObject(p);
	}

	// m[i] lasts (i + 1) s
	static ZMediaObject[] Items(int n) => Enumerable.Range(0, n).Select(i => Media(1000 * (i + 1))).ToArray();

	static ZMediaList ListOf(IEnumerable<ZMediaObject> items)
	{
		ZMediaList l = new ZMediaList();
		foreach (ZMediaObject m in items) l.Add(m);
		return l;
	}

	static IntPtr P(object o) => o == null ? IntPtr.Zero : ((ZObject)o)._obj;

	static IntPtr[] Ptrs(IEnumerable<ZMediaObject> items) => items.Select(m => m._obj).ToArray();

	static IntPtr[] Contents(ZMediaList l) => Enumerable.Range(0, l.Count).Select(i => P(l[i])).ToArray();

	// the iterator's walk from Begin
	static IntPtr[] Walk(ZMediaListIterator it)
	{
		List<IntPtr> r = new List<IntPtr>();
		it.Reset();
		for (object o = it.SeekAndGet(1); o != null; o = it.SeekAndGet(1)) r.Add(P(o));
		return r.ToArray();
	}

	[Fact]
	public void InsertAndRemoveByIndexAndIterator()
	{
		ZMediaObject[] m = Items(10);
		ZMediaList l = ListOf(m.Take(6));
		List<ZMediaObject> model = m.Take(6).ToList();

		l.Insert(0, m[6]); model.Insert(0, m[6]);
		l.Insert(3, m[7]); model.Insert(3, m[7]);
		l.Insert(l.Count, m[8]); model.Add(m[8]);
		Assert.Equal(Ptrs(model), Contents(l));
		Assert.Throws<ZException>(() => l.Insert(l.Count + 1, m[9]));

		l.RemoveAt(0); model.RemoveAt(0);
		l.RemoveAt(4); model.RemoveAt(4);
		l.RemoveAt(l.Count - 1); model.RemoveAt(model.Count - 1);
		Assert.Equal(Ptrs(model), Contents(l));
		Assert.Throws<ZException>(() => l.RemoveAt(l.Count));

		// iterator forms: Seek(k, Begin) is item k and Seek(-k, End) the k-th item from the end; an
		// insert goes before the iterator's item, and at the end when it is parked at End
		ZMediaList r = ListOf(m);
		ZMediaListIterator it = r.NewIterator();
		it.Seek(0, SeekOrigin.Begin);
		r.RemoveRange(it, 2);                                   // begin: m0 m1
		it.Seek(3);                                             // it moved on to m2; three on: m5
		Assert.Equal(P(m[5]), P(it.Current));
		r.RemoveRange(it, 2);                                   // mid: m5 m6
		Assert.Equal(P(m[7]), P(it.Current));                   // moved on to the next item
		it.Seek(-2, SeekOrigin.End);
		r.RemoveRange(it, 2);                                   // end: m8 m9
		Assert.True(it.Parked);
		Assert.Equal(SeekOrigin.End, it.ParkedWhere);
		Assert.Equal(Ptrs(new[] { m[2], m[3], m[4], m[7] }), Contents(r));

		r.Insert(it, m[9]);                                     // parked at End: appends
		it.Seek(1, SeekOrigin.Begin);
		r.Insert(it, m[0]);                                     // before m3
		r.RemoveAt(it);                                         // m3 goes, it moves on to m4
		Assert.Equal(P(m[4]), P(it.Current));
		r.SetItem(it, m[5]);
		Assert.Equal(Ptrs(new[] { m[2], m[0], m[5], m[7], m[9] }), Contents(r));
		Assert.Equal(Contents(r), Walk(it));
		it.Reset();
		Assert.Throws<ZException>(() => r.RemoveAt(it));        // parked: no item
		r.RemoveRange(1, 3);
		Assert.Equal(Ptrs(new[] { m[2], m[9] }), Contents(r));
		it.Dispose();
		r.Dispose();
		l.Dispose();
	}

	[Fact]
	public void SourcesAreCopiedIn()
	{
		ZMediaObject[] m = Items(8);
		ZMediaList all = ListOf(m);
		ZMediaList t = new ZMediaList();
		ZMediaListIterator src = all.NewIterator();             // parked at Begin: from item 0
		t.Add(all, src, 3);
		src.Seek(5, SeekOrigin.Begin);
		t.Add(all, src, -1);                                    // -1: to the end
		t.Insert(3, all, 3, 2);
		Assert.Equal(Ptrs(m), Contents(t));
		t.Insert(0, t);                                         // a list into itself
		Assert.Equal(Ptrs(m.Concat(m)), Contents(t));
		Assert.Equal(8, all.Count);
		Assert.Equal(36000, all.Duration);
		Assert.Equal(all.Count, all.FinalCount);
		Assert.False(all.Lazy);

		ZMediaList copy = new ZMediaList(all);
		Assert.Null(copy.Name);
		all.Name = "named";
		Assert.Equal(new ZString("named"), all.Name);
		Assert.Null(copy.Name);
		copy.Clear();
		Assert.True(copy.Empty);
		Assert.Equal(8, all.Count);

		// iterators do not keep their list: it is destroyed by its last Dispose
		ZMediaListIterator leaked = all.NewIterator();
		leaked.Seek(2, SeekOrigin.Begin);
		src.Dispose();
		all.Dispose();
		Assert.True(all.Destructed);
		Assert.Null(leaked.Current);
		Assert.False(leaked.Seek(0, SeekOrigin.Begin));
		leaked.Dispose();
		Assert.True(leaked.Destructed);
		t.Dispose();
		copy.Dispose();
	}

	[Fact]
	public void IndexOfAndRemoveFromAStart()
	{
		ZMediaObject[] m = Items(4);
		ZMediaList l = ListOf(new[] { m[0], m[1], m[0], m[2], m[0] });
		Assert.Equal(2, l.IndexOf(m[0], 1));
		Assert.Equal(-1, l.IndexOf(m[1], 2));
		Assert.Equal(2, l.IndexOf(m[0], 3, -1));
		Assert.Equal(4, l.IndexOf(m[0], 99, -1));
		Assert.Equal(-1, l.IndexOf(m[3]));
		Assert.False(l.Contains(m[3]));

		ZMediaListIterator it = l.NewIterator();
		Assert.Equal(0, l.IndexOf(m[0], it));                   // Begin, forward: from 0
		Assert.Equal(-1, l.IndexOf(m[0], it, -1));              // Begin, backward: nothing
		it.Seek(0, SeekOrigin.End);
		Assert.Equal(4, l.IndexOf(m[0], it, -1));               // End, backward: from the last
		it.Seek(3, SeekOrigin.Begin);
		Assert.Equal(4, l.IndexOf(m[0], it));
		Assert.Equal(2, l.IndexOf(m[0], it, -1));
		Assert.True(it.SeekTo(m[0], -1));
		Assert.Equal(2, it.Index);

		l.Remove(m[0], 1);                                      // the one at 2
		Assert.Equal(Ptrs(new[] { m[0], m[1], m[2], m[0] }), Contents(l));
		Assert.Throws<ZException>(() => l.Remove(m[3]));
		Assert.Equal(2, l.RemoveAllOf(m[0]));
		Assert.Equal(0, l.RemoveAllOf(m[0]));
		Assert.Equal(Ptrs(new[] { m[1], m[2] }), Contents(l));
		it.Dispose();
		l.Dispose();
	}

	[Fact]
	public void IteratorsFollowTheirItems()
	{
		ZMediaObject[] m = Items(12);
		ZMediaList l = ListOf(m);
		ZMediaListIterator begin = l.NewIterator(), end = l.NewIterator(), a = l.NewIterator(),
			b = l.NewIterator(), c = l.NewIterator();
		end.Seek(1, SeekOrigin.End);
		a.Seek(3, SeekOrigin.Begin);
		b.Seek(6, SeekOrigin.Begin);
		c.Seek(9, SeekOrigin.Begin);
		ZMediaListIterator bClone = b.Clone();
		Assert.True(b.Equals(bClone));

		l.Remove(m[6]);                                         // b's item: b moves to m7
		l.RemoveAt(3);                                          // a's item: a moves to m4
		l.Insert(0, m[11]);                                     // before all: they keep their items
		l.RemoveRange(7, l.Count - 7);                          // cuts off c's item: c parks at End
		Assert.Equal(SeekOrigin.Begin, begin.ParkedWhere);
		Assert.Equal(SeekOrigin.End, end.ParkedWhere);
		Assert.Equal(P(m[4]), P(a.Current));
		Assert.Equal(P(m[7]), P(b.Current));
		Assert.Equal(6, b.Index);
		Assert.True(c.Parked);
		Assert.Equal(SeekOrigin.End, c.ParkedWhere);
		Assert.True(b.Equals(bClone));
		Assert.False(a.Equals(b));

		// stepping back from End reaches the last item; a seek past either end parks there
		Assert.Equal(P(l[l.Count - 1]), P(c.SeekAndGet(-1)));
		Assert.False(a.Seek(-9999));
		Assert.Equal(SeekOrigin.Begin, a.ParkedWhere);
		Assert.Equal(P(l[0]), P(a.SeekAndGet(1)));

		l.Clear();
		Assert.Null(b.Current);
		Assert.Equal(SeekOrigin.End, b.ParkedWhere);
		Assert.Equal(SeekOrigin.Begin, begin.ParkedWhere);
		foreach (ZMediaListIterator it in new[] { begin, end, a, b, c, bClone }) it.Dispose();
		l.Dispose();
		Assert.True(l.Destructed);
	}

	[Fact]
	public void ShuffledIteratorsVisitEveryItemOnce()
	{
		ZMediaObject[] m = Items(20);
		ZMediaList l = ListOf(m);
		IntPtr[] inOrder = Ptrs(m);
		ZMediaListIterator it = l.NewIterator();
		it.Seek(10, SeekOrigin.Begin);

		it.Shuffle(ZShuffleMode.ShuffleAfter);
		Assert.Equal(P(m[10]), P(it.Current));
		IntPtr[] w = Walk(it);
		Assert.Equal(inOrder.Take(11), w.Take(11));             // up to the current item: as it was
		Assert.NotEqual(inOrder.Skip(11), w.Skip(11));
		Assert.Equal(inOrder.OrderBy(p => p), w.OrderBy(p => p));

		it.Reset();
		Assert.True(it.SeekTo(m[10]));
		it.Shuffle(ZShuffleMode.ShuffleBeforeAndAfter);
		Assert.Equal(10, it.Index);
		w = Walk(it);
		Assert.Equal(inOrder.Take(10).OrderBy(p => p), w.Take(10).OrderBy(p => p));
		Assert.Equal(P(m[10]), w[10]);
		Assert.Equal(inOrder.OrderBy(p => p), w.OrderBy(p => p));

		it.Reset();
		Assert.True(it.SeekTo(m[10]));
		it.Shuffle(ZShuffleMode.ShuffleAllAndCurrentToStart);
		Assert.Equal(0, it.Index);
		Assert.Equal(P(m[10]), P(it.Current));
		Assert.Equal(inOrder.OrderBy(p => p), Walk(it).OrderBy(p => p));

		it.Reset();
		Assert.True(it.SeekTo(m[10]));
		it.Shuffle(ZShuffleMode.ShuffleAndRewind);
		Assert.Equal(0, it.Index);
		Assert.NotEqual(P(m[10]), P(it.Current));
		Assert.Equal(ZShuffleMode.ShuffleAndRewind, it.ShuffleMode);

		// the list keeps its order; removed items leave the walk, added ones join it
		Assert.Equal(inOrder, Contents(l));
		ZMediaListIterator other = it.Clone();
		other.Seek(5, SeekOrigin.Begin);
		ZMediaObject gone = m.First(x => x._obj == P(other.Current));
		l.Remove(gone);
		Assert.NotEqual(P(gone), P(other.Current));
		Assert.Equal(5, other.Index);
		ZMediaObject added = Media(0);
		l.Insert(0, added);
		w = Walk(it);
		Assert.Equal(20, w.Length);
		Assert.Equal(Contents(l).OrderBy(p => p), w.OrderBy(p => p));

		// Unshuffle walks the list order again, keeping the current item
		ZMediaObject kept = gone == m[3] ? m[4] : m[3];
		it.Reset();
		Assert.True(it.SeekTo(kept));
		it.Shuffle(ZShuffleMode.Unshuffle);
		Assert.Equal(P(kept), P(it.Current));
		Assert.Equal(Contents(l), Walk(it));

		// a shuffled iterator whose only item goes parks at End, then at Begin one step back
		ZMediaList one = ListOf(new[] { m[0] });
		ZMediaListIterator sh = one.NewIterator();
		sh.Shuffle(ZShuffleMode.ShuffleAfter);
		Assert.True(sh.MoveNext());
		one.RemoveAt(0);
		Assert.Equal(SeekOrigin.End, sh.ParkedWhere);
		sh.Seek(-1);
		Assert.Equal(SeekOrigin.Begin, sh.ParkedWhere);
		foreach (ZMediaListIterator i in new[] { it, other, sh }) i.Dispose();
		one.Dispose();
		l.Dispose();
	}

	[Fact]
	public void ListChangesPostTheirDelta()
	{
		ZMediaObject[] m = Items(6);
		ZMediaList l = ListOf(m.Take(2));                       // quiet: nobody listens yet
		NZMediaList_ChangeNoisy(l._obj, 1);
		l.Add(m[2]);
		l.Add(new ZMediaList(l));
		l.RemoveRange(1, 3);
		l.SetItem(0, m[5]);
		l.Clear();
		NZMediaList_ChangeNoisy(l._obj, -1);
		l.Add(m[4]);                                            // quiet again

		List<int> deltas = new List<int>();
		for (IntPtr e = NZEventQueue_GetEvent(200); e != IntPtr.Zero; e = NZEventQueue_GetEvent(200))
		{
			ZObject ev = ZObject.Inflate(e);
			if (ev is ZMediaListChangeEvent change && change.List != null && change.List._obj == l._obj)
				deltas.Add(change.Delta);
			ev.Dispose();
		}
		Assert.Equal(new[] { 1, 3, -3, 0, -3 }, deltas);
		l.Dispose();
	}
}
