/*
 * Tests ZMediaList and its ZMediaListIterator against media rows loaded from ZMediaLibrary. The
 * tests cover construction, copying, naming, searching, adding, inserting, removing, replacing
 * items, keeping iterators in place across edits, and the shuffle modes. One shared list, all,
 * holds up to 50 library items and is loaded once per fixture. Each test builds its own ZMediaList
 * from all and checks positions against all[i]. Iterators come from NewIterator and are expected
 * to follow edits to their list, parking at Begin or End when their position is gone. A per-test
 * list, adlist, carries a change handler that posts a PassedEvent on its second notification.
 */
using System.IO;

using ZAP.Core;
using ZAP.MediaUtils;
using ZAP.Tests;

namespace ZAP.MediaLibrary {

	[TestFixture]
	public class ZMediaListTests 
	{
		/// <summary>
		/// Singleton captured by OneTimeSetup; only the Library test uses it, to run raw SQL for
		/// comparison.
		/// </summary>
		ZMediaLibrary library;
		/// <summary>
		/// Reference list that tests read but never change. OneTimeSetup requires at least 7 items,
		/// which the tests need: they index up to all[5] and remove up to five items.
		/// </summary>
		ZMediaList all;
		/// <summary>
		/// Counts change notifications raised by adlist. AddDelegate resets it to 0 before adding,
		/// so the count reflects only that test's adds.
		/// </summary>
		int delegateCalls;
		/// <summary>
		/// Rebuilt by EVSetup before every test and disposed by EVTearDown, so no test sees another
		/// test's notifications.
		/// </summary>
		ZMediaList adlist;
		/// <summary>
		/// Kept in a field so the same handler instance is the one subscribed to adlist.
		/// </summary>
		ZMediaList.ZMediaListChangedDelegate mediaDel;
		/// <summary>
		/// Static counter that pairs OneTimeSetup with OneTimeTearDown. all is loaded on the first
		/// setup and disposed when the count returns to zero.
		/// </summary>
		static int times_called = 0;

		public ZMediaListTests()
		{
		}

		[SetUp]
		public void EVSetup()
		{
			// The handler is subscribed to a fresh list on every test, so delegateCalls depends
			// only on the adds in the current test.
			mediaDel = new ZMediaList.ZMediaListChangedDelegate(ListChangeDelegate);
			adlist = new ZMediaList();
			adlist.OnMediaListChange += mediaDel;
		}

		[TearDown]
		public void EVTearDown()
		{
			adlist.Dispose();
		}

		/// <summary>
		/// Change handler for adlist. The first call only counts. The second call posts a
		/// PassedEvent, and later calls do nothing. AddDelegate makes two adds, so if each Add
		/// raises one notification, the second Add triggers the post.
		/// </summary>
		public void ListChangeDelegate(ZList list, int delta)
		{
			delegateCalls++;
			if (delegateCalls < 2)
				return;

			if (delegateCalls == 2) {
				ZContext.Context.PostEvent(new PassedEvent());
				return;
			}			
		}

		[TestFixtureSetUp]
		public void OneTimeSetup()
		{
			// The post-increment compares the old value. The first call sees 0 and loads
			// (times_called goes 0 to 1), while a later call sees 1 and skips (1 to 2).
			if (times_called++ == 0) {
				library = ZMediaLibrary.Instance;
				// The argument is the text after FROM, matching the query in the Library test, so
				// both read the same first 50 rows of media.
				all = ZMediaLibrary.ListSelectFrom("media LIMIT 50");
				Assert.IsNotNull(all);
				Assert.IsTrue(all.FinalCount >= 7, "less than 7 items in Library");
			}
		}

		[TestFixtureTearDown]
		public void OneTimeTearDown()
		{
			// The pre-decrement compares the new value, so all is disposed only when the last
			// matching setup is undone.
			if (--times_called == 0) {
				all.Dispose();
				Assert.IsTrue(all.Destructed);
			}
		}
		
		[Test]
		public void Library() 
		{
			// Both start as null so the finally block can dispose only the objects that were
			// actually created.
			ZAP.Core.SQLiteStatement stmt = null;
			ZMediaList list = null;
			
			try {
				// A raw statement over the same rows gives an independent row count. The test
				// expects it to equal FinalCount of the list built from the same clause.
				stmt = library.Select("SELECT uri FROM media LIMIT 50");
				Assert.IsNotNull(stmt);
				int sqlCount = stmt.Count;
				list = ZMediaLibrary.ListSelectFrom("media LIMIT 50");
				Assert.IsNotNull(list, "list is not null");
				int count = list.FinalCount;
				Assert.AreEqual(count, sqlCount, "count is equal to sqlCount");
			} finally {
				if (stmt != null) 
					stmt.Dispose();
				if (list != null) 
					list.Dispose();
			}
		}

		[Test]
		public void ConstructorDestructor()
		{
			// Dispose is expected to set Destructed; most tests below repeat this check in their
			// finally blocks.
			ZMediaList test = new ZMediaList();
			Assert.IsNotNull(test);
			test.Dispose();
			Assert.IsTrue(test.Destructed);
		}

		[Test]
		public void CopyConstructor() 
		{
			// The copy constructor is expected to give the same count and the same item at every
			// index as the source.
			ZMediaList test = new ZMediaList(all);
			Assert.IsNotNull(test);
			
			try {
				Assert.AreEqual(test.Count, all.Count);
				for (int i = 0; i < test.Count; i++) {
					Assert.AreEqual(test[i], all[i]);
				}
			} finally {
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}	

		[Test]
		public void GetName() 
		{
			ZMediaList test = new ZMediaList(all);
			Assert.IsNotNull(test);
			
			try {
				// A list copied from all is expected to have a null Name.
				Assert.IsNull(test.Name); 
			} finally {
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}

		[Test]
		public void SetName() 
		{
			ZMediaList test = new ZMediaList(all);
			Assert.IsNotNull(test);
			
			try {
				// Name accepts a string but reads back as something equal to a ZString with the
				// same text. Assigning null clears it back to null.
				test.Name = "Foo";
				Assert.AreEqual(new ZString("Foo"), test.Name);
				test.Name = "Foo+2";
				Assert.AreEqual(new ZString("Foo+2"), test.Name);
				test.Name = null;
				Assert.IsNull(test.Name);
			} finally {
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}	

		[Test]
		public void IndexOf() 
		{
			ZMediaList test = new ZMediaList(all);
			Assert.IsNotNull(test);
			
			try {
				// IndexOf(item) returns the position of the first match. These checks rely on all
				// having no duplicate of the looked-up item at an earlier index.
				Assert.AreEqual(4, test.IndexOf(all[4]));
				Assert.AreEqual(0, test.IndexOf(all[0]));
				Assert.AreEqual(test.Count - 1, test.IndexOf(all[all.Count - 1]));
				// An item that is no longer in the list yields -1.
				test.Remove(all[1]);
				Assert.AreEqual(-1, test.IndexOf(all[1]));	
			} finally {
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}
	
		[Test]
		public void IndexOfAdvanced() 
		{
			ZMediaList test = new ZMediaList(all);
			Assert.IsNotNull(test);
			
			try {
				// With a start index, the search runs forward and includes the start: from 5 it
				// finds index 5, from 6 it misses.
				Assert.AreEqual(5, test.IndexOf(all[5], 5));
				Assert.AreEqual(-1, test.IndexOf(all[5], 6));
				// A step of -1 searches backward and includes the start: from 5 it finds index 5,
				// from 4 it misses.
				Assert.AreEqual(5, test.IndexOf(all[5], 5, -1));
				Assert.AreEqual(-1, test.IndexOf(all[5], 4, -1));
				// A backward search from the last index reaches index 0, so the whole list is
				// covered.
				Assert.AreEqual(0, test.IndexOf(all[0], test.Count - 1, -1));
				Assert.AreEqual(test.Count - 1, test.IndexOf(all[all.Count - 1], test.Count - 1, -1));
			} finally {
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}

		[Test]
		public void IndexOfIterator() 
		{
			ZMediaList test = new ZMediaList(all);
			ZMediaListIterator iter = null;
			Assert.IsNotNull(test);
			
			try {
				// The iterator supplies the start position. Seek(5, SeekOrigin.Begin) puts it on
				// index 5, so the forward search finds all[5] at once.
				iter = test.NewIterator();
				iter.Seek(5, SeekOrigin.Begin);
				Assert.AreEqual(5, test.IndexOf(all[5], iter));
				// The one-argument Seek moves relative to the current position, from index 5 to 6,
				// so a forward search no longer reaches all[5].
				iter.Seek(1);
				Assert.AreEqual(-1, test.IndexOf(all[5], iter));	

				iter.Seek(5, SeekOrigin.Begin);
				Assert.AreEqual(5, test.IndexOf(all[5], iter, -1));
				// This moves back from index 5 to 4, so a backward search starts below all[5] and
				// misses it.
				iter.Seek(-1);
				Assert.AreEqual(-1, test.IndexOf(all[5], iter, -1));	

				// Seek(0, End) parks the iterator at End, past the last item, so a backward search
				// from there starts at the last item and covers every index.
				iter.Seek(0, SeekOrigin.End);
				Assert.AreEqual(0, test.IndexOf(all[0], iter, -1));
				Assert.AreEqual(test.Count - 1, test.IndexOf(all[all.Count - 1], iter, -1));
			} finally {
				iter.Dispose();
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}

		[Test]
		public void Add() 
		{
			// Add(item) appends to the end; the order check confirms the items stay in insertion
			// order.
			ZMediaList test = new ZMediaList();
			Assert.IsNotNull(test);
			
			try {
				test.Add(all[0]);
				Assert.AreEqual(1, test.Count);
				test.Add(all[1]);
				Assert.AreEqual(2, test.Count);
				for (int i = 0; i < 2; i++)
					Assert.AreEqual(test[i], all[i]);
			} finally {
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}		
		}

		[Test]
		public void AddList() 
		{
			ZMediaList test = new ZMediaList();
			Assert.IsNotNull(test);
			
			try {
				// Add(list) appends every item of the source, in order.
				test.Add(all);
				Assert.AreEqual(all.Count, test.Count);
				for (int i = 0; i < test.Count; i++)
				       	Assert.AreEqual(test[i], all[i]);	
			} finally {
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}

		[Test]
		public void AddRange() 
		{
			ZMediaList test = new ZMediaList();
			Assert.IsNotNull(test);
			
			try {
				// Add(list, start, count) copies a slice. The slices (0, 5) and then (5, Count -
				// 5) together rebuild all in order.
				test.Add(all, 0, 5);
				Assert.AreEqual(5, test.Count);
				test.Add(all, 5, all.Count - 5);
				Assert.AreEqual(all.Count, test.Count);
				for (int i = 0; i < test.Count; i++)
				       	Assert.AreEqual(test[i], all[i]);	
			} finally {
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}

		[Test]
		public void AddRangeIterator() 
		{
			ZMediaList test = new ZMediaList();
			Assert.IsNotNull(test);
			
			try {
				// A fresh iterator on all starts parked at Begin, and Add copies from index 0.
				// After Seek(5, SeekOrigin.Begin) it copies from index 5.
				ZMediaListIterator iter = all.NewIterator();
				test.Add(all, iter, 5);
				Assert.AreEqual(5, test.Count);
				iter.Seek(5, SeekOrigin.Begin);
				test.Add(all, iter, all.Count - 5);
				Assert.AreEqual(all.Count, test.Count);
				iter.Dispose();
				Assert.IsTrue(iter.Destructed);
				for (int i = 0; i < test.Count; i++)
				       	Assert.AreEqual(test[i], all[i]);	
			} finally {
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}
		
		[Test]
		public void Clear()
		{
			ZMediaList test = new ZMediaList();

			// Clearing an empty list leaves it empty.
			test.Clear();
			Assert.AreEqual(test.Count, 0);

			test = new ZMediaList(all);
			Assert.AreNotEqual(test.Count, 0);
			test.Clear();
			Assert.AreEqual(test.Count, 0);

			test = new ZMediaList(all);
			// Two iterators on the same list, one moved onto an item and one left untouched, show
			// how Clear treats each case.
			ZMediaListIterator iter0 = test.NewIterator();
			ZMediaListIterator iter1 = test.NewIterator();
			// MoveNext from the parked Begin position lands on the first item.
			iter0.MoveNext();
			Assert.IsNotNull(iter0.Current);
			test.Clear();
			// An iterator that stood on an item loses it on Clear and parks at End. An iterator
			// that never moved stays parked at Begin.
			Assert.IsNull(iter0.Current);
			Assert.IsTrue(iter0.Parked);
			Assert.AreEqual(iter0.ParkedWhere, SeekOrigin.End);
			Assert.AreEqual(iter1.ParkedWhere, SeekOrigin.Begin);

		}

		[Test] 
		public void Remove() 
		{
			ZMediaList test = new ZMediaList(all);
			Assert.IsNotNull(test);
			
			try {
				// Remove(item) deletes the first match and shifts later items down, so index 5 now
				// holds all[6].
				test.Remove(test[5]);
				Assert.AreEqual(all.Count - 1, test.Count);
				for (int i = 0; i < 5; i++)
					Assert.AreEqual(test[i], all[i]);
				Assert.AreNotEqual(test[5], all[5]);

				// Remove(item, start) searches forward from start for the item to delete.
				test.Remove(test[0], 0);
				Assert.AreEqual(all.Count - 2, test.Count);
				Assert.AreNotEqual(test[0], all[0]);

				// With a step of -1, the search runs backward from the last index. This removes
				// what was originally all[Count - 2].
				test.Remove(test[test.Count - 2], test.Count - 1, -1);
				Assert.AreEqual(all.Count - 3, test.Count);

				test.Remove(test[test.Count - 1]);
				Assert.AreEqual(all.Count - 4, test.Count);

				// A backward search from the end reaches index 0. This removes the original
				// all[1], which is now at the front.
				test.Remove(test[0], test.Count - 1, -1);
				Assert.AreEqual(all.Count - 5, test.Count);
				
				// The removed original positions are 0, 1, 5 and the last two, so the loop skips
				// exactly those while walking test with its own counter.
				int count = 0;
				for (int i = 0; i < test.Count; i++) {
					if (i < 2 || i == 5 || i >= all.Count - 2) 
						continue;
					Assert.AreEqual(test[count++], all[i]);
				}
			} finally {
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}

		[Test]
		public void RemoveAllOf()
		{
			ZMediaList test = new ZMediaList();
			Assert.IsNotNull(test);
	
			ZMediaObject meda0 = (ZMediaObject)all[0];
			ZMediaObject medb1 = (ZMediaObject)all[1];
			Assert.AreNotEqual(meda0, medb1);

			try {
				// The list holds meda0 three times and medb1 twice, interleaved, so RemoveAllOf
				// must find matches that are not adjacent.
				test.Add(meda0);
				test.Add(medb1);
				test.Add(meda0);
				test.Add(medb1);
				test.Add(meda0);
				// RemoveAllOf returns how many copies it deleted. A second call for the same item
				// returns 0.
				Assert.AreEqual(3, test.RemoveAllOf(meda0));
				Assert.AreEqual(2, test.Count);
				Assert.AreEqual(0, test.RemoveAllOf(meda0));
				Assert.AreEqual(2, test.RemoveAllOf(medb1));
				Assert.AreEqual(0, test.Count);
				test.Add(meda0);
				test.Add(medb1);
				test.Add(meda0);
				test.Add(medb1);
				test.Add(meda0);
				Assert.AreEqual(2, test.RemoveAllOf(medb1));
				Assert.AreEqual(3, test.Count);
				Assert.AreEqual(0, test.RemoveAllOf(medb1));
				Assert.AreEqual(3, test.RemoveAllOf(meda0));
				Assert.AreEqual(0, test.Count);
			} finally {
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}

		[Test] 
		public void RemoveAt() 
		{
			ZMediaList test = new ZMediaList(all);
			Assert.IsNotNull(test);
			
			try {
				Assert.AreEqual(test[3], all[3]);
				// Original positions 3, 0 and the last are removed in turn; the loop below skips
				// those three.
				test.RemoveAt(3);
				Assert.AreEqual(all.Count - 1, test.Count);
				Assert.AreNotEqual(test[3], all[3]);
				test.RemoveAt(0);
				Assert.AreEqual(all.Count - 2, test.Count);
				Assert.AreNotEqual(test[0], all[0]);
				test.RemoveAt(test.Count - 1);
				Assert.AreEqual(all.Count - 3, test.Count);

				int count = 0;
				for (int i = 0; i < test.Count; i++) {
					if (i < 1 || i == 3 || i >= all.Count - 1) 
						continue;
					Assert.AreEqual(test[count++], all[i]);
				}
			} finally {
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}

		[Test] 
		public void RemoveRange() 
		{
			ZMediaList test = new ZMediaList(all);
			Assert.IsNotNull(test);
			
			try {
				// RemoveRange(start, count) removes indices 1, 2 and 3, that is, three items
				// starting at 1.
				test.RemoveRange(1, 3);
				Assert.AreEqual(all.Count - 3, test.Count);
				
				int count = 0;
				for (int i = 0; i < test.Count; i++) {
					if (i >= 1 && i < 4) continue;
					Assert.AreEqual(test[count++], all[i]);
				}
			} finally {
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}

		[Test] 
		public void RemoveRangeIteratorMid() 
		{
			ZMediaList test = new ZMediaList(all);
			ZMediaListIterator iter = null;
			Assert.IsNotNull(test);
			
			try {
				iter = test.NewIterator();
				// The iterator on index 2 marks where RemoveRange starts, so indices 2, 3 and 4
				// are removed.
				iter.Seek(2, SeekOrigin.Begin);

				test.RemoveRange(iter, 3);
				Assert.AreEqual(all.Count - 3, test.Count);
				// Reset parks the iterator at Begin. Each SeekAndGet(1) then steps forward once
				// and returns the item it lands on.
				iter.Reset();

				for (int i = 0; i < all.Count; i++) {
					if (i == 2 || i == 3 || i == 4)
						continue;
					Assert.AreEqual(iter.SeekAndGet(1), all[i]);
				}

				iter.Reset();

				for (int i = 0; i < test.Count; i++)
					Assert.AreEqual(iter.SeekAndGet(1), test[i]);

				// Stepping past the last item returns null.
				Assert.IsNull(iter.SeekAndGet(1));

			} finally {
				iter.Dispose();
				Assert.IsTrue(iter.Destructed);
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}

		[Test] 
		public void RemoveRangeIteratorBegin() 
		{
			ZMediaList test = new ZMediaList(all);
			ZMediaListIterator iter = null;
			Assert.IsNotNull(test);
			
			try {
				iter = test.NewIterator();
				// Seek(0, SeekOrigin.Begin) lands on index 0, so RemoveRange removes the first
				// four items.
				iter.Seek(0, SeekOrigin.Begin);

				test.RemoveRange(iter, 4);
				Assert.AreEqual(all.Count - 4, test.Count);
				iter.Reset();

				for (int i = 0; i < all.Count; i++) {
					if (i < 4)
						continue;
					Assert.AreEqual(iter.SeekAndGet(1), all[i]);
				}

				iter.Reset();

				for (int i = 0; i < test.Count; i++)
					Assert.AreEqual(iter.SeekAndGet(1), test[i]);

				Assert.IsNull(iter.SeekAndGet(1));

			} finally {
				iter.Dispose();
				Assert.IsTrue(iter.Destructed);
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}
		
		[Test] 
		public void RemoveRangeIteratorEnd() 
		{
			ZMediaList test = new ZMediaList(all);
			ZMediaListIterator iter = null;
			Assert.IsNotNull(test);
			
			try {
				iter = test.NewIterator();
				// Seek(-5, End) lands on the fifth item from the end, the first of the final 5:
				// Seek(0, End) parks at End, past the last item, and Seek(-1, End) is the last item.
				iter.Seek(-5, SeekOrigin.End);

				test.RemoveRange(iter, 5);
				Assert.AreEqual(all.Count - 5, test.Count);
				iter.Reset();

				for (int i = 0; i < all.Count; i++) {
					if (i >= all.Count - 5)
						continue;
					Assert.AreEqual(iter.SeekAndGet(1), all[i]);
				}

				iter.Reset();

				for (int i = 0; i < test.Count; i++)
					Assert.AreEqual(iter.SeekAndGet(1), test[i]);

				Assert.IsNull(iter.SeekAndGet(1));

			} finally {
				iter.Dispose();
				Assert.IsTrue(iter.Destructed);
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}
		
		[Test] 
		public void Insert() 
		{
			ZMediaList test = new ZMediaList();
			Assert.IsNotNull(test);

			try {
				// Insert(index, item) puts the item at that index and shifts later items.
				// Inserting all[0] at 0 ahead of all[1] gives the original order.
				test.Insert(0, all[1]);
				Assert.AreEqual(1, test.Count);
				test.Insert(0, all[0]);
				Assert.AreEqual(2, test.Count);
				for (int i = 0; i < 2; i++)
					Assert.AreEqual(test[i], all[i]);

			} finally {
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}

		[Test] 
		public void InsertList() 
		{
			ZMediaList test = new ZMediaList();
			Assert.IsNotNull(test);
	
			try {
				test.Insert(0, all);
				Assert.AreEqual(all.Count, test.Count);
				for (int i = 0; i < all.Count; i++)
					Assert.AreEqual(test[i], all[i]);

				// Inserting at index Count appends, so the list becomes two copies of all.
				test.Insert(test.Count, all);
				for (int i = all.Count; i < all.Count * 2; i++)
					Assert.AreEqual(test[i], all[i - all.Count]);

			} finally {
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}

		[Test] 
		public void InsertRange() 
		{
			ZMediaList test = new ZMediaList();
			Assert.IsNotNull(test);
	
			try {
				// The tail from index 3 goes in first and the three head items are then inserted
				// at the front, which rebuilds all.
				test.Insert(0, all, 3, all.Count - 3);
				Assert.AreEqual(all.Count - 3, test.Count);
				test.Insert(0, all, 0, 3);
				Assert.AreEqual(all.Count, test.Count);
				for (int i = 0; i < all.Count; i++)
					Assert.AreEqual(test[i], all[i]);

			} finally {
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}

		[Test] 
		public void InsertRangeIterator() 
		{
			ZMediaList test = new ZMediaList();
			ZMediaListIterator iter = null;
			Assert.IsNotNull(test);
	
			try {
				iter = all.NewIterator();
				// A relative seek from the parked Begin counts the first step as reaching index 0.
				// Seek(4) therefore lands on index 3, and the copy starts at all[3].
				iter.Seek(4);
				test.Insert(0, all, iter, all.Count - 3);
				Assert.AreEqual(all.Count - 3, test.Count);

				iter.Seek(0, SeekOrigin.Begin);
				test.Insert(0, all, iter, 3);
				Assert.AreEqual(all.Count, test.Count);
				for (int i = 0; i < all.Count; i++)
					Assert.AreEqual(test[i], all[i]);

				iter.Seek(0, SeekOrigin.Begin);
				// Index all.Count is the current end of test, so this appends a full second copy.
				test.Insert(all.Count, all, iter, all.Count);
				for (int i = all.Count; i < all.Count * 2; i++)
					Assert.AreEqual(test[i], all[i - all.Count]);
			} finally {
				test.Dispose();
				Assert.IsTrue(test.Destructed);
				iter.Dispose();
			}
			
		}

		[Test] 
		public void InsertIterator() 
		{
			ZMediaList test = new ZMediaList();
			ZMediaListIterator iter = null;
			Assert.IsNotNull(test);
	
			try {
				iter = test.NewIterator();
				// An insert through an iterator on an empty list puts the item at the front.
				test.Insert(iter, all[0]);
				Assert.AreEqual(1, test.Count);

				// Seeking three steps from the only item goes past the end, so the iterator parks.
				// The next insert through it appends all[2] after all[0].
				iter.Seek(3);
				Assert.IsTrue(iter.Parked);

				test.Insert(iter, all[2]);
				Assert.AreEqual(2, test.Count);

				// Insert through an iterator on index 1 places the new item at that index and
				// pushes the current item later, giving the order all[0], all[1], all[2].
				iter.Seek(1, SeekOrigin.Begin);
				test.Insert(iter, all[1]);
				Assert.AreEqual(3, test.Count);

				for (int i = 0; i < 3; i++) {
					Assert.AreEqual(test[i], all[i]);
				}
			} finally {
				iter.Dispose();
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}

		[Test] 
		public void InsertIteratorList() 
		{
			ZMediaList test = new ZMediaList();
			ZMediaListIterator iter = all.NewIterator();
			Assert.IsNotNull(test);
	
			try {
				// The iterator is parked at Begin. Because test ends up as all twice over, these
				// checks pass whichever side the second batch lands on.
				test.Insert(iter, all);
				Assert.AreEqual(all.Count, test.Count);
				for (int i = 0; i < all.Count; i++)
					Assert.AreEqual(test[i], all[i]);

				test.Insert(iter, all);
				Assert.AreEqual(all.Count * 2, test.Count);
				for (int i = all.Count; i < all.Count * 2; i++)
					Assert.AreEqual(test[i], all[i - all.Count]);

			} finally {
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}

		[Test] 
		public void InsertIteratorRange() 
		{
			ZMediaList test = new ZMediaList();
			ZMediaListIterator iter = all.NewIterator();
			Assert.IsNotNull(test);
	
			try {
				// With the iterator parked at Begin, each insert goes to the front. The second
				// insert must put all[0..2] ahead of all[3..] for the order check to pass.
				test.Insert(iter, all, 3, all.Count - 3);
				Assert.AreEqual(all.Count - 3, test.Count);

				test.Insert(iter, all, 0, 3);
				Assert.AreEqual(all.Count, test.Count);
				for (int i = 0; i < all.Count; i++)
					Assert.AreEqual(test[i], all[i]);

				test.Insert(iter, all, 0, all.Count);
				Assert.AreEqual(all.Count * 2, test.Count);
				for (int i = 0; i < all.Count; i++)
					Assert.AreEqual(test[i], all[i]);
				for (int i = all.Count; i < all.Count * 2; i++)
					Assert.AreEqual(test[i], all[i - all.Count]);
			} finally {
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
					
		}
		
		[Test] 
		public void InsertIteratorRangeIterator() 
		{
			ZMediaList test = new ZMediaList();
			ZMediaListIterator old_iter = all.NewIterator();
			ZMediaListIterator new_iter = all.NewIterator();
			Assert.IsNotNull(test);
			
			try {
				// old_iter picks the start in the source list and new_iter picks the insert
				// position in the target, so the source start here is index 3.
				old_iter.Seek(3, SeekOrigin.Begin);
				test.Insert(new_iter, all, old_iter, all.Count - 3);
				Assert.AreEqual(all.Count - 3, test.Count);

				// A large negative relative seek parks old_iter at Begin, so the next copy starts
				// from all[0].
				old_iter.Seek(-9999);
				test.Insert(new_iter, all, old_iter, 3);
				Assert.AreEqual(all.Count, test.Count);
				for (int i = 0; i < all.Count; i++)
					Assert.AreEqual(test[i], all[i]);

				old_iter.Seek(-9999);
				test.Insert(new_iter, all, old_iter, all.Count);
				Assert.AreEqual(all.Count * 2, test.Count);
				for (int i = 0; i < all.Count; i++)
					Assert.AreEqual(test[i], all[i]);
				for (int i = all.Count; i < all.Count * 2; i++)
					Assert.AreEqual(test[i], all[i - all.Count]);
			} finally {
				test.Dispose();
				Assert.IsTrue(test.Destructed);
				old_iter.Dispose();
			}
					
		}
		
		[Test]
		public void SetItem()
		{
			ZMediaList test = new ZMediaList(all);
			ZMediaListIterator iter = null;
			Assert.IsNotNull(test);
	
			try {
				iter = test.NewIterator();
				// The indexer setter, SetItem(index, item) and SetItem(iterator, item) all replace
				// an item in place. Each change is reverted, so the final walk must match all
				// exactly.
				test[3] = all[0];
				Assert.AreEqual(test[3], all[0]);
				test[3] = all[3];

				test.SetItem(4, all[1]);
				Assert.AreEqual(test[4], all[1]);
				test.SetItem(4, all[4]);
				Assert.AreEqual(test[4], all[4]);

				iter.Seek(6);
				test.SetItem(iter, all[2]);
				Assert.AreEqual(iter.Current, all[2]);
				test.SetItem(iter, all[5]);
				
				iter.Reset();
				for (int i = 0; i < all.Count; i++)
					Assert.AreEqual(iter.SeekAndGet(1), all[i]);

				Assert.IsNull(iter.SeekAndGet(1));
			} finally {
				iter.Dispose();
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}

		[Test] 
		public void Iterators() 
		{
			ZMediaList test = new ZMediaList(all);
			Assert.IsNotNull(test);
			ZMediaListIterator null_iter = null;
			ZMediaListIterator finish_iter = null;
			ZMediaListIterator q1_iter = null;
			ZMediaListIterator half_iter = null;
			ZMediaListIterator q3_iter = null;

			try {
				null_iter = test.NewIterator();
				finish_iter = test.NewIterator();
				q1_iter = test.NewIterator();
				half_iter = test.NewIterator();
				q3_iter = test.NewIterator();

				// Seeking forward from End keeps the iterator parked at End.
				finish_iter.Seek(1, SeekOrigin.End);
				// Positions use integer division. With 7 items the iterators land on indices 3, 1
				// and 5.
				half_iter.Seek(all.Count / 2, SeekOrigin.Begin);
				q1_iter.Seek(all.Count / 4, SeekOrigin.Begin);
				q3_iter.Seek(all.Count * 3 / 4, SeekOrigin.Begin);

				Assert.AreEqual(null_iter.ParkedWhere, SeekOrigin.Begin);
				Assert.AreEqual(finish_iter.ParkedWhere, SeekOrigin.End);
				Assert.AreEqual(half_iter.Current, all[all.Count / 2]);
				Assert.AreEqual(q1_iter.Current, all[all.Count / 4]);
				Assert.AreEqual(q3_iter.Current, all[all.Count * 3 / 4]);
			} finally {
				null_iter.Dispose();
				finish_iter.Dispose();
				q1_iter.Dispose();
				half_iter.Dispose();
				q3_iter.Dispose();
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
					
		}

		[Test]
		public void IteratorClone()
		{
			ZMediaList test = new ZMediaList(all);
			Assert.IsNotNull(test);

			try {
				ZMediaListIterator iter0 = test.NewIterator();
				// Clone copies the iterator's position, so stepping both together yields the same
				// item at every step.
				ZMediaListIterator iter1 = iter0.Clone();
				
				for (int i = 0; i < test.Count; i++)
					Assert.AreEqual(iter0.SeekAndGet(1), iter1.SeekAndGet(1));

				// Both are parked at Begin first, so the next clone is taken from a parked
				// iterator and must still step in lockstep with iter0.
				iter1.Seek(-9999);
				iter0.Seek(-9999);

				ZMediaListIterator iter2 = iter1.Clone();
				for (int i = 0; i < test.Count; i++)
					Assert.AreEqual(iter0.SeekAndGet(1), iter2.SeekAndGet(1));

			} finally {
				test.Dispose();
			}
		}


		[Test] 
		public void IteratorsRemoving() 
		{
			ZMediaList test = new ZMediaList(all);
			Assert.IsNotNull(test);
			ZMediaListIterator null_iter = null;
			ZMediaListIterator finish_iter = null;
			ZMediaListIterator q1_iter = null;
			ZMediaListIterator third_iter = null;

			try {
				null_iter = test.NewIterator();
				finish_iter = test.NewIterator();
				q1_iter = test.NewIterator();
				third_iter = test.NewIterator();

				finish_iter.Seek(1, SeekOrigin.End);
				q1_iter.Seek(all.Count / 3, SeekOrigin.Begin);
				third_iter.Seek(all.Count * 2 / 3, SeekOrigin.Begin);

				// This removes indices 1 through Count/3 - 1, all before q1_iter. With 9 items it
				// removes indices 1 and 2, while q1_iter (index 3) and third_iter (index 6) keep
				// their items.
				test.RemoveRange(1, all.Count / 3 - 1);
				
				Assert.AreEqual(null_iter.ParkedWhere, SeekOrigin.Begin);
				Assert.AreEqual(finish_iter.ParkedWhere, SeekOrigin.End);
				Assert.AreEqual(q1_iter.Current, all[all.Count / 3]);
				Assert.AreEqual(third_iter.Current, all[all.Count * 2 / 3]);
			} finally {
				null_iter.Dispose();
				finish_iter.Dispose();
				q1_iter.Dispose();
				third_iter.Dispose();
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
					
		}

		[Test] 
		public void IteratorsChanging() 
		{
			ZMediaList test = new ZMediaList(all);
			Assert.IsNotNull(test);
			ZMediaListIterator null_iter = null;
			ZMediaListIterator finish_iter = null;
			ZMediaListIterator q1_iter = null;
			ZMediaListIterator half_iter = null;
			ZMediaListIterator q3_iter = null;

			try {
				null_iter = test.NewIterator();
				finish_iter = test.NewIterator();
				q1_iter = test.NewIterator();
				half_iter = test.NewIterator();
				q3_iter = test.NewIterator();

				finish_iter.Seek(1, SeekOrigin.End);
				half_iter.Seek(all.Count / 2, SeekOrigin.Begin);
				q1_iter.Seek(all.Count / 4, SeekOrigin.Begin);
				q3_iter.Seek(all.Count * 3 / 4, SeekOrigin.Begin);

				// With 8 items, half_iter, q1_iter and q3_iter sit on indices 4, 2 and 6. Removing
				// all[4] moves half_iter to all[5]. RemoveAt(2) removes all[2], moving q1_iter to
				// all[3]. Truncating at index 4 then removes all[6] and all[7], so q3_iter parks
				// at End.
				test.Remove(all[all.Count / 2]);
				test.RemoveAt(all.Count / 4);
				test.RemoveRange(all.Count / 2, test.Count - all.Count / 2);

				Assert.AreEqual(null_iter.ParkedWhere, SeekOrigin.Begin);
				Assert.AreEqual(finish_iter.ParkedWhere, SeekOrigin.End);
				Assert.AreEqual(half_iter.Current, all[all.Count / 2 + 1]);
				Assert.AreEqual(q1_iter.Current, all[all.Count / 4 + 1]);
				Assert.AreEqual(SeekOrigin.End, q3_iter.ParkedWhere);
			} finally {
				null_iter.Dispose();
				finish_iter.Dispose();
				q1_iter.Dispose();
				half_iter.Dispose();
				q3_iter.Dispose();
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
		}

		
		[Test] 
		public void IteratorsRemoveLast() 
		{
			ZMediaList test = new ZMediaList();
			Assert.IsNotNull(test);
			test.Add(all[0]);
			ZMediaListIterator nullIter = null;
			ZMediaListIterator shIter = null;

			try {
				nullIter = test.NewIterator();
				// Both iterators stand on the list's single item, one in plain order and one
				// shuffled, so both orders are checked when it is removed.
				nullIter.MoveNext();
				Assert.IsNotNull(nullIter.Current);
				shIter = test.NewIterator();
				shIter.Shuffle(ZShuffleMode.ShuffleAfter);
				shIter.MoveNext();
				Assert.IsNotNull(shIter.Current);
				// RemoveAt(iterator) deletes the item under the iterator. With nothing left, both
				// iterators park at End with a null Current.
				test.RemoveAt(nullIter);
				Assert.IsNull(nullIter.Current);
				Assert.IsNull(shIter.Current);
				Assert.AreEqual(nullIter.ParkedWhere, SeekOrigin.End);
				Assert.AreEqual(shIter.ParkedWhere, SeekOrigin.End);

				// In an empty list, one step back from End parks at Begin.
				nullIter.Seek(-1);
				shIter.Seek(-1);
				Assert.AreEqual(nullIter.ParkedWhere, SeekOrigin.Begin);
				Assert.AreEqual(shIter.ParkedWhere, SeekOrigin.Begin);
			} finally {
				nullIter.Dispose();
				shIter.Dispose();
				test.Dispose();
				Assert.IsTrue(test.Destructed);
			}
					
		}
		
		[Test]
		public void Shuffle()
		{
			ZMediaList test = new ZMediaList();
			
			// Only items with a positive Duration are kept for the shuffle tests.
			foreach (ZMediaObject m in all) {
				if (m.Duration > 0) {
					test.Add(m);
				}
			}

			Assert.IsNotNull(test, "Shuffle test can't find any music...is there any on your device?"); 

			ZMediaListIterator unshuffledIter = test.NewIterator();
			ZMediaListIterator nullIter = test.NewIterator();
			ZMediaListIterator sanityIter = null;
			// halfWay rounds half of Count up: 7 items give 7 - 3 = 4.
			int halfWay = test.Count - test.Count / 2;
			int sameObj = 0;
			int totalObj = 0;

			// SeekTo(item) moves the iterator onto that item. Shuffle modes are then applied
			// relative to this current item.
			unshuffledIter.SeekTo(test[halfWay]);
			unshuffledIter.Shuffle(ZShuffleMode.Unshuffle);
	
			// Test 2-way unshuffle 
			nullIter = unshuffledIter.Clone();
			nullIter.Reset();
			Assert.AreEqual(unshuffledIter.Current, test[halfWay], "Unshuffle changes iterator's current object");
			for (int i = 0; i < test.Count; i++) {
				Assert.AreEqual(nullIter.SeekAndGet(1), test[i]);
			}
			Assert.IsNull(nullIter.SeekAndGet(1), "Extra media in Iterator!");

			unshuffledIter.Shuffle(ZShuffleMode.ShuffleAfter);

			// Test shuffle after
			nullIter = unshuffledIter.Clone();
			nullIter.Reset();
			Assert.AreEqual(unshuffledIter.Current, test[halfWay], "ShuffleAfter changes iterator's current object");
			// ShuffleAfter keeps every item before the current one in list order, and the current
			// item keeps its place.
			for (int i = 0; i < halfWay; i++) {
				Assert.AreEqual(nullIter.SeekAndGet(1), test[i], "ShuffleAfter fails because it shuffled items before the iterator");
			}
			
			// This steps over the current item, so the loop compares only the shuffled tail.
			nullIter.SeekAndGet(1);
			for (int i = halfWay + 1; i < test.Count; i++) {
				if (nullIter.SeekAndGet(1).Equals(test[i]))
					++sameObj;
				
				// ListIndex is the item's position in the underlying list. A tail item reporting a
				// position before halfWay would mean a head item was mixed into the tail.
				if (nullIter.ListIndex < halfWay)
					Assert.IsFalse(true, "ShuffleAfter fails because it has shuffled items before the iterator into the items after the iterator");
				++totalObj;
			}
			// sameObj counts tail items still in their list position. If every one matched, the
			// tail would not have been shuffled.
			Assert.AreNotEqual(sameObj, totalObj, "ShuffleAfter fails because the items after iterator are in the same position");

			sameObj = 0;
			totalObj = 0;
			// sanityIter keeps the first shuffled order. nullIter is unshuffled and shuffled again
			// so its tail order can be compared with it.
			sanityIter = unshuffledIter.Clone();
			sanityIter.SeekTo(test[halfWay], -1);
			nullIter = unshuffledIter.Clone();
			nullIter.Shuffle(ZShuffleMode.Unshuffle);
			nullIter.Shuffle(ZShuffleMode.ShuffleAfter);
			nullIter.SeekTo(test[halfWay], -1);
			for (int i = halfWay + 1; i < test.Count; i++) {
				if (nullIter.SeekAndGet(1).Equals(sanityIter.SeekAndGet(1)))
					++sameObj;
				++totalObj;
			}
			Assert.AreNotEqual(sameObj, totalObj, "ShuffleAfter fails because ShuffleAfter-UnShuffle-ShuffleAfter produces the same 'random' order twice");

			

			sameObj = 0;
			totalObj = 0;
			// ShuffleBeforeAndAfter shuffles both sides of the current item separately and leaves
			// the current item in place.
			unshuffledIter.Shuffle(ZShuffleMode.ShuffleBeforeAndAfter);

			// Test shuffle before and after
			nullIter = unshuffledIter.Clone();
			nullIter.Reset();
			Assert.AreEqual(unshuffledIter.Current, test[halfWay], "ShuffleBeforeAndAfter changes iterator's current object");
			for (int i = 0; i < halfWay; i++) {
				if (nullIter.SeekAndGet(1).Equals(test[i]))
					++sameObj;
				// Items in the head must come from list positions no later than halfWay.
				if (nullIter.ListIndex > halfWay)
					Assert.IsFalse(true, "ShuffleBeforeAndAfter fails because the 'before' list contains items after the iterator");
				++totalObj;
			}
			Assert.AreNotEqual(sameObj, totalObj, "ShuffleBeforeAndAfter fails as the items before iterator are not shuffled");
			
			totalObj = 0;
			nullIter.SeekAndGet(1);
			for (int i = halfWay + 1; i < test.Count; i++) {
				if (nullIter.SeekAndGet(1).Equals(test[i]))
					++sameObj;
				if (nullIter.ListIndex < halfWay)
					Assert.IsFalse(true, "ShuffleBeforeAndAfter fails because the 'before' list contains items after the iterator");
				++totalObj;
			}
			Assert.AreNotEqual(sameObj, totalObj, "ShuffleBeforeAndAfter fails as the items after iterator are not shuffled");
		
			sameObj = 0;
			sanityIter = unshuffledIter.Clone();
			sanityIter.Reset();
			nullIter = unshuffledIter.Clone();
			nullIter.Shuffle(ZShuffleMode.Unshuffle);
			nullIter.Shuffle(ZShuffleMode.ShuffleBeforeAndAfter);
			nullIter.Reset();
			for (int i = 0; i < test.Count; i++) {
				if (nullIter.SeekAndGet(1).Equals(sanityIter.SeekAndGet(1)))
					++sameObj;
			}
			Assert.AreNotEqual(sameObj, test.Count, "ShuffleBeforeAndAfter fails because ShuffleBeforeAndAfter-UnShuffle-ShuffleBeforeAndAfter produces the same 'random' order twice");

			sameObj = 0;
			totalObj = 0;
			// ShuffleAllAndCurrentToStart moves the current item to play position 0, read through
			// Index, and shuffles the rest behind it.
			unshuffledIter.Shuffle(ZShuffleMode.ShuffleAllAndCurrentToStart);

			nullIter = unshuffledIter.Clone();
			nullIter.Reset();
			// This skips position 0, which holds the current item, so only the shuffled remainder
			// is compared.
			nullIter.SeekAndGet(1);
			Assert.AreEqual(unshuffledIter.Current, test[halfWay], "ShuffleAllAndCurrentToStart changes iterator's current object");
			Assert.AreEqual(unshuffledIter.Index, 0, "ShuffleAllAndCurrentToStart does not set ListIndex to 0");

			for (int i = 1; i < test.Count; i++) {
				if (nullIter.SeekAndGet(1).Equals(test[i]))
					++sameObj;
				++totalObj;
			}
			Assert.AreNotEqual(sameObj, totalObj, "ShuffleAllAndCurrentToStart fails because the iterator is not shuffled");

			sameObj = 0;
			totalObj = 0;
			sanityIter = unshuffledIter.Clone();
			sanityIter.Reset();
			sanityIter.SeekAndGet(1);
			nullIter = unshuffledIter.Clone();
			nullIter.Shuffle(ZShuffleMode.Unshuffle);
			nullIter.Shuffle(ZShuffleMode.ShuffleAllAndCurrentToStart);
			nullIter.Reset();
			nullIter.SeekAndGet(1);
			for (int i = 1; i < test.Count; i++) {
				if (nullIter.SeekAndGet(1).Equals(sanityIter.SeekAndGet(1)))
					++sameObj;
				++totalObj;
			}
			Assert.AreNotEqual(sameObj, totalObj, "ShuffleAllAndCurrentToStart fails because the iterator is not shuffled");
						
			sameObj = 0;
			totalObj = 0;
			// ShuffleAndRewind shuffles everything and rewinds to position 0, so Current is
			// expected to change.
			unshuffledIter.Shuffle(ZShuffleMode.ShuffleAndRewind);
	
			nullIter = unshuffledIter.Clone();
			nullIter.Reset();
			Assert.AreNotEqual(unshuffledIter.Current, test[halfWay], "ShuffleAndRewind does NOT change iterator's current object");
			Assert.AreEqual(unshuffledIter.Index, 0);
			for (int i = 0; i < test.Count; i++) {
				if (nullIter.SeekAndGet(1).Equals(test[i]))
					++sameObj;
				++totalObj;
			}
			Assert.AreNotEqual(sameObj, totalObj, "ShuffleAndRewind fails because the iterator is not shuffled");

			sameObj = 0;
			totalObj = 0;
			sanityIter = unshuffledIter.Clone();
			sanityIter.Reset();
			sanityIter.SeekAndGet(1);
			nullIter = unshuffledIter.Clone();
			nullIter.Shuffle(ZShuffleMode.Unshuffle);
			nullIter.Shuffle(ZShuffleMode.ShuffleAndRewind);
			nullIter.Reset();
			for (int i = 0; i < test.Count; i++) {
				if (nullIter.SeekAndGet(1).Equals(sanityIter.SeekAndGet(1)))
					++sameObj;
				++totalObj;
			}
			Assert.AreNotEqual(sameObj, totalObj, "ShuffleAllAndCurrentToStart fails because the iterator is not shuffled");

			// Unshuffle must restore the full list order with no extra items, even after the
			// earlier shuffles.
			unshuffledIter.Shuffle(ZShuffleMode.Unshuffle);
			unshuffledIter.Reset();
			for (int i = 0; i < test.Count; i++) {
				Assert.AreEqual(unshuffledIter.SeekAndGet(1), test[i]);
			}
			Assert.IsNull(unshuffledIter.SeekAndGet(1), "Extra media in Iterator!");

			try {
				unshuffledIter.Dispose();
				nullIter.Dispose();
				sanityIter.Dispose();
			} finally {
				Assert.IsTrue(unshuffledIter.Destructed);
				Assert.IsTrue(nullIter.Destructed);
				Assert.IsTrue(sanityIter.Destructed);
			}
		}

		[Test]
		public void ShuffleAndAdd()
		{
			ZMediaList src = new ZMediaList();
			Assert.IsNotNull(src);
			ZMediaListIterator iter = src.NewIterator();

			try {
				foreach (ZMediaObject m in all) {
					src.Add(m);

					// After each add, the iterator is moved to the middle and reshuffled. Items
					// added while shuffled must still appear in add order once unshuffled.
					iter.Seek(src.Count / 2, SeekOrigin.Begin);
					iter.Shuffle(ZShuffleMode.ShuffleBeforeAndAfter);
				}
				Assert.AreEqual(all.Count, src.Count);

				iter.Shuffle(ZShuffleMode.Unshuffle);
				iter.Reset();

				foreach (ZMediaObject m in all) {
					Assert.AreEqual(iter.SeekAndGet(1), m);
				}
				Assert.IsNull(iter.SeekAndGet(1));
			} finally {
				iter.Dispose();
				src.Dispose();
			}
		}

		[Test]
		public void ShuffleAndRemove()
		{
			ZMediaList test = new ZMediaList(all);
			Assert.IsNotNull(test);
			
			ZMediaListIterator shufIter = null;
			ZMediaListIterator sanityIter = null;
			ZMediaObject obj = null;
			int okaySz = test.Count;

			try {
				shufIter = test.NewIterator();
				sanityIter = test.NewIterator();

				// The iterator is shuffled around a middle position. Removals are then made
				// elsewhere while it keeps its play position, Index.
				shufIter.Seek(test.Count / 2);
				shufIter.Shuffle(ZShuffleMode.ShuffleBeforeAndAfter);

				obj = shufIter.Current as ZMediaObject;
				// The removal falls before the middle. The list shrinks by one, the shuffled
				// iterator keeps its Index, and a plain iterator still walks the list in order.
				test.RemoveAt(test.Count / 4);	
				Assert.AreEqual(okaySz - 1, test.Count);
				Assert.AreNotEqual(obj, test[okaySz / 4]);
				Assert.AreEqual(shufIter.Index, okaySz / 2);

				sanityIter.Reset();
				object tmp;
				for (int i = 0; i < test.Count; i++) {
					tmp = sanityIter.SeekAndGet(1);
					Assert.AreEqual(tmp, test[i]);
				}
				Assert.IsNull(sanityIter.SeekAndGet(1));

				int preSize = test.Count;

				// A second removal, this time after the middle, must leave the same guarantees in
				// place.
				obj = test[test.Count / 4 * 3] as ZMediaObject;
				test.RemoveAt(test.Count / 4 * 3);	
				Assert.AreEqual(preSize - 1, test.Count);
				Assert.AreNotEqual(obj, test[preSize / 4 * 3]);
				Assert.AreEqual(shufIter.Index, okaySz / 2);

				sanityIter.Reset();
				for (int i = 0; i < test.Count; i++) {
					object got = sanityIter.SeekAndGet(1);
					Assert.AreEqual(got, test[i]);
				}
			} finally {
				shufIter.Dispose();
				test.Dispose();
			}
		}

		[Test]
		public void ShuffleAndRemoveVerify()
		{
			ZMediaList total = new ZMediaList(all);
			Assert.IsNotNull(total);
			ZMediaList test = new ZMediaList(total);
			ZMediaListIterator shIt = test.NewIterator();
			shIt.Shuffle(ZShuffleMode.ShuffleAfter);

			try {
				// The first item in the shuffled order is removed from test. Walking the rest of
				// the shuffled order then removes every other item from total, so only the removed
				// item can remain in total.
				shIt.MoveNext();
				ZMediaObject preRemove = (ZMediaObject)shIt.Current;
				test.Remove(preRemove);
				shIt.Reset();
				while (shIt.MoveNext()) {
					total.Remove(shIt.Current);
				}

				Assert.AreEqual(total.Count, 1);
				Assert.AreEqual(total[0], preRemove);
			} finally {
				shIt.Dispose();
				test.Dispose();
				total.Dispose();
			}
		}
		
		[Test]
		public void ShuffleAndAddVerify()
		{
			ZMediaList total = new ZMediaList(all);
			Assert.IsNotNull(total);
			ZMediaObject preRemove = (ZMediaObject)total[0];
			total.Remove(preRemove);

			ZMediaList test = new ZMediaList(total);
			// The shuffled iterator walks total, which lacks preRemove. Removing each item it
			// yields from test must leave only preRemove, so the shuffled walk covers every item
			// of total.
			ZMediaListIterator shIt = total.NewIterator();
			shIt.Shuffle(ZShuffleMode.ShuffleAfter);

			try {
				test.Add(preRemove);
				while (shIt.MoveNext()) {
					test.Remove(shIt.Current);
				}

				Assert.AreEqual(test.Count, 1);
				Assert.AreEqual(test[0], preRemove);
			} finally {
				shIt.Dispose();
				test.Dispose();
				total.Dispose();
			}
		}

		/// <summary>
		/// Runs with a 5000 ms limit. The second change notification from the adds below makes
		/// ListChangeDelegate post a PassedEvent.
		/// </summary>
		[Test]
		[HandlesEvents]
		[Timeout(5000)]
		public void AddDelegate() 
		{
			try {
				delegateCalls = 0;

				Assert.IsNotNull(mediaDel, "mediaDel was null");
				Assert.IsNotNull(adlist, "list was null");

				// Each Add is expected to raise a change notification on adlist, which drives
				// delegateCalls up to 2.
				adlist.Add(all[0]);
				Assert.AreEqual(1, adlist.Count);
				adlist.Add(all[1]);
				Assert.AreEqual(2, adlist.Count);
				for (int i = 0; i < 2; i++)
					Assert.AreEqual(adlist[i], all[i]);
			} finally {
				adlist.Dispose();
			}
		}
	}

	
}
