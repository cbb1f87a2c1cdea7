namespace MediaBrowser
{
    using System;
    using System.Collections;

    using ZAP.Core;

    /// <summary>
    /// Shuffle list takes an input list and shuffles it, whilst keeping a reference to the original model.
    /// </summary>
    public class ZDataListShuffleProxy : IZDataList, IDisposable
    {
        IZDataList list;                        // the list its shuffling

        /// <summary>
        /// Invariant: holds every underlying index exactly once, so pointers.Count equals
        /// list.Count after each handled update.
        /// </summary>
        ArrayList pointers;                     // maps indexes from the proxy to the list inside

        ZDataListDelegate updateDelegate;       // used to respond to changes in the underlying list.

        /// <summary>
        /// Constructor for shuffler that starts at the first item
        /// </summary>
        /// <param name="l">The list to shuffle.</param>
        public ZDataListShuffleProxy(IZDataList l)
        {
            list = l;

            updateDelegate = new ZDataListDelegate(HandleUpdate);
            // The proxy must be disposed to drop this subscription, or the underlying list keeps
            // the proxy alive and notifying.
            list.OnListUpdate += updateDelegate;

            Initialize(0);
        }

        /// <summary>
        /// Constructor for shuffler that starts at a particular index
        /// </summary>
        /// <param name="l">The list to shuffle.</param>
        /// <param name="index">The index of the item to put first.</param>
        public ZDataListShuffleProxy(IZDataList l, int index)
        {
            list = l;

            updateDelegate = new ZDataListDelegate(HandleUpdate);
            list.OnListUpdate += updateDelegate;

            Initialize(index);
        }

        /// <summary>
        /// gets ths size of the proxied list.
        /// </summary>
        public int Count
        {
            get 
            {
                return list.Count; 
            }
        }

        /// <summary>
        /// Get at the underlying list
        /// </summary>
        public IZDataList Model
        {
            get
            {
                return list;
            }
        }

        /// <summary>
        /// When the list is updated.
        /// </summary>
        public event ZDataListDelegate OnListUpdate;

        /// <summary>
        /// Indexing into the shuffled list, rather than the underlying list.
        /// </summary>
        /// <param name="index">The position in the shuffled list.</param>
        /// <returns>The item of the underlying list at that position.</returns>
        public IZDataItem this[int index]
        {
            get
            {
                // Maps a shuffled position to an underlying index; an index outside 0..Count-1
                // throws from the ArrayList.
                return list[(int)(pointers[index])];
            }
        }

        #region IDispose methods

        /// <summary>
        /// Destructor.
        /// </summary>
        ~ZDataListShuffleProxy()
        {
            // Runs on the finalizer thread and may unsubscribe from a list that is itself being
            // finalized.
            Dispose();
        }

        /// <summary>
        /// Called when this proxy is no longer needed.
        /// </summary>
        public void Dispose()
        {
            if( list != null )
            {
                // unsubscribe from changes to the underlying stream
                list.OnListUpdate -= updateDelegate;

                // Nulling the list makes repeated Dispose calls a no-op.
                list = null;
            }
        }

        #endregion


        #region Private methods

        /// <summary>
        /// Initialize the pointers. Create a random list of indexes.
        /// </summary>
        private void Initialize(int start)
        {
            // load up the base list size.
            int size = list.Count;

            // create the array of pointers.
            pointers = new ArrayList(size);

            // the first one is the one that we are starting at. (if we are)
            if (start < size)
            {
                // When start is out of range nothing is put first and every index is added by the
                // loop below.
                pointers.Add(start);
            }

            // load up the array of pointers.
            for (int i = 0; i < size; ++i)
            {
                // skip the one that we were starting up.
                if (i != start)
                {
                    // Adding indexes in order and then shuffling from slot 1 keeps the starting
                    // item fixed at position 0.
                    pointers.Add(i);
                }
            }

            // do a simple swap of random places.
            Random rand = new Random();

            // Fisher-Yates shuffle from slot 1, so slot 0 keeps the chosen start; e.g. size 4
            // picks j from 1..3, then 2..3, then 3.
            for (int i = 1; i < size; i++)
            {
                // Next's upper bound is exclusive, so j ranges over i..size-1 and i may swap with
                // itself.
                int j = rand.Next(i, size);
                Object o = pointers[i];
                pointers[i] = pointers[j];
                pointers[j] = o;
            }
        }


        // Handle an update on list!
        //
        // Always propogates an add/remove unless the element is
        // not in the playing queue.

        void HandleUpdate(IZDataList list, ZDataListUpdate update, int pos, int nitems)
        {
            // save them for propagation.
            ArrayList changedNodes = new ArrayList();

            // get the length of the old list

            int length = pointers.Count;

            switch( update )
            {
                case ZDataListUpdate.Delete:
                    // go through all the items, and adjust the pointers appropriately!
                    for (int i = 0; i < length; i++)
                    {
                        // get the index
                        int index = (int)pointers[i];

                        // Pointers inside the removed range are dropped; e.g. pos 5, nitems 2
                        // removes indexes 5 and 6 and shifts index 9 down to 7.
                        if (index >= pos && index < (pos + nitems))
                        {
                            // delete them!
                            pointers.RemoveAt(i);
                            // Length and i step back together so the element moved into slot i is
                            // checked next.
                            length--;

                            // Records the proxy position at the moment of removal, so the
                            // positions stay valid when the removals are replayed in order.
                            changedNodes.Add(i);
                            i--;
                        }
                        else if (index >= (pos + nitems))
                        {
                            // adjust
                            pointers[i] = (int)pointers[i] - nitems;
                        }
                    }

                    // do the propagation
                    if(OnListUpdate != null)
                    {
                        foreach (int idx in changedNodes)
                        {
                            // Each removal is reported as one element because the removed items
                            // are generally not adjacent in shuffled order.
                            OnListUpdate(this, ZDataListUpdate.Delete, idx, 1);
                        }
                    }
                    break;

                case ZDataListUpdate.Insert:

                    // go through all the elements and adjust them.
                    for (int i = 0; i < length; i++)
                    {
                        // get the index
                        int index = (int)pointers[i];

                        if (index >= pos) 
                        {
                            // Shift existing indexes at or after the insert point so they still
                            // name the same items; e.g. inserting 2 at pos 3 turns index 4 into 6.
                            pointers[i] = (int)pointers[i] + nitems;
                        }
                    }

                    Random rand = new Random();

                    // for each element we inserted, insert it into a random position.
                    for (int i = 0; i < nitems; i++)
                    {
                        // get a random spot in the queue. between current position and the end of the queue.
                        int queuePos = length > 0 ? rand.Next(1, length + 1) : 0;

                        // insert it there in the queue.
                        pointers.Insert(queuePos, pos + i);
                        // Keeps the next random slot within the grown queue.
                        length++;

                        changedNodes.Add(queuePos);
                    }

                    // do the propagation
                    if( OnListUpdate != null )
                    {
                        foreach (int idx in changedNodes)
                        {
                            // Reported one at a time because inserted items land in scattered
                            // positions.
                            OnListUpdate(this, ZDataListUpdate.Insert, idx, 1); 
                        }
                    }
                   // Other update kinds are ignored, so they leave the pointers unchanged.
                   break;
            }
        }

        #endregion

    }

    /// <summary>
    /// Unit Tests for the ZDataListShuffleProxy
    /// </summary>
    #region Unit Tests
    [ZAP.Tests.TestFixture]
    public class ZDataListShuffleTests
    {
        // Constructor - just makes it public
        public ZDataListShuffleTests() { }

        // Tests that the playlist is shuffled
        [ZAP.Tests.Test]
        public void Shuffle()
        {
            ZDataListArray array = new ZDataListArray();

            for (int i = 0; i < 10; i++)
            {
                array.Add(new ZDataItem(i.ToString()));
            }

            ZDataListShuffleProxy shuffle = new ZDataListShuffleProxy(array);

            for (int i = 0; i < 10; i++)
            {
                // if even one value is in a different location, we "pass" the test.
                if (((ZDataItem)shuffle[i]).Label.ToString() != i.ToString())
                {
                    // Passes as soon as one item is out of place; all 10 items staying in order
                    // fails, which happens with probability 1 in 9! because slot 0 is fixed.
                    return;
                }
            }

            // we failed.
            ZAP.Tests.Assert.Fail("List is not shuffled.");
        }

        // Tests that the count of the playlist matches
        [ZAP.Tests.Test]
        public void Count()
        {
            ZDataListArray array = new ZDataListArray();

            ZDataListShuffleProxy shuffle = new ZDataListShuffleProxy(array);

            for (int i = 0; i < 10; i++)
            {
                // Count is read straight from the underlying list, so this holds even before any
                // update is handled.
                ZAP.Tests.Assert.IsTrue(array.Count == shuffle.Count);

                array.Add(new ZDataItem(i.ToString()));

                ZAP.Tests.Assert.IsTrue(array.Count == shuffle.Count);
            }

            while (array.Count > 0)
            {
                ZAP.Tests.Assert.IsTrue(array.Count == shuffle.Count);

                array.RemoveAt(0);
                
                ZAP.Tests.Assert.IsTrue(array.Count == shuffle.Count);
            }
        }

        // Tests the insertion into the list
        [ZAP.Tests.Test]
        public void Insert() 
        {
            // create the original list
            ZDataListArray array = new ZDataListArray();

            // create the _queue
            ZDataListShuffleProxy shuffle = new ZDataListShuffleProxy(array);

            // add some items
            for (int i = 0; i < 10; i++)
            {
                array.Add(new ZDataItem(i.ToString()));
            }

            // check the shuffle
            CheckList(shuffle);
        }

        // Tests the update of items in the shuffle list
        [ZAP.Tests.Test]
        public void Update()
        {
            ZDataListArray array = new ZDataListArray();

            ZDataListShuffleProxy shuffle = new ZDataListShuffleProxy(array);

            // Checks the proxy's consistency on every propagated single-element update.
            ZDataListDelegate checker = new ZDataListDelegate(HandleUpdate);

            shuffle.OnListUpdate += checker;
            
            for (int i = 0; i < 100; i++)
            {
                array.Add(new ZDataItem(i.ToString()));
            }

            // do an assortment of Adds and Removes to test that the Playlist
            // remains consistent with the main list.
            
            // ADD
            array.Insert(0, new ZDataItem("a"));

            // ADD
            array.Insert(5, new ZDataItem("b"));

            // ADD
            array.Insert(15, new ZDataItem("c"));

            // ADD
            array.Insert(23, new ZDataItem("d"));

            // ADD
            array.Insert(47, new ZDataItem("e"));

            // ADD
            array.Insert(64, new ZDataItem("f"));

            // ADD
            array.Insert(74, new ZDataItem("g"));

            // ADD
            array.Insert(99, new ZDataItem("h"));

            // ADD
            array.Add(new ZDataItem("i"));

            // REMOVE
            array.RemoveAt(99);

            // REMOVE
            array.RemoveAt(74);

            // REMOVE
            array.RemoveAt(64);

            // REMOVE
            array.RemoveAt(47);

            // REMOVE
            array.RemoveAt(23);

            // REMOVE
            array.RemoveAt(15);

            // REMOVE
            array.RemoveAt(5);

            // REMOVE
            array.RemoveAt(0);

            // REMOVE
            array.RemoveAt(array.Count - 1);

            // INSERT RANGE
            // REMOVE RANGE
            ArrayList range = new ArrayList();

            for (int i = 100; i < 200; i++)
            {
                range.Add(new ZDataItem(i.ToString()));
            }

            // A 100-item range exercises the many-items branches of both insert and remove
            // handling.
            array.InsertRange(50, range);

            array.RemoveRange(50, range.Count);

            shuffle.OnListUpdate -= checker;
        }

        // Handles updates from the underlying list
        void HandleUpdate(IZDataList izdl, ZDataListUpdate update, int pos, int nitems)
        {
            // Assumes the sender is a proxy over a ZDataListArray; any other sender throws on the
            // cast or on null.
            ZDataListShuffleProxy shuffle = izdl as ZDataListShuffleProxy;

            ZDataListArray array = shuffle.Model as ZDataListArray;

            // check that the shuffle has changed the correct number of elements.
            ZAP.Tests.Assert.IsTrue(array.Count == shuffle.Count);

            // now check that the shuffle contains all the elements from the list.
            CheckList(shuffle);
        }
        
        // Makes sure that all elements in the shuffle list contain the same items as the storage list.
        void CheckList(ZDataListShuffleProxy shuffleProxy)
        {
            // get a count
            for (int i = 0; i < shuffleProxy.Model.Count; i++)
            {
                // get the string
                ZString str = ((ZDataItem)(shuffleProxy.Model[i])).Label;

                int j = 0;

                for (; j < shuffleProxy.Count; j++)
                {
                    // Compares by label, so the test depends on the labels being distinct.
                    if (str == ((ZDataItem)(shuffleProxy[j])).Label)
                    {
                        break;
                    }
                }

                // indicates that we got through the entire list without finding the item.
                ZAP.Tests.Assert.IsTrue( j < shuffleProxy.Count );
            }
        }
    }
    #endregion
}
