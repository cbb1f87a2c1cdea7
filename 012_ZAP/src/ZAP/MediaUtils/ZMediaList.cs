using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Reflection;
using ZAP.Utils;
using ZAP.Core;

namespace ZAP.MediaUtils
{
    /// <summary>
    /// <p>
    ///   A list of media descriptor objects that can be addressed
    ///   by numeric indexes as well as via iterators.
    ///   A ZMediaList also supports bidirectional streaming-style
    ///   access via its ZMediaListIterator objects.
    /// </p>
    /// Unlike many C# IList implementations, the index into
    /// a MediaList may change as new items are added or existing
    /// items are removed if that change occurs at a position in
    /// front of the index in question.  For example, if you
    /// create a MediaList containing {a, b, c, d, e} and then
    /// add a new item z at index 0, the list will then contain
    /// {z, a, b, c, d, e}, and <c>list[0]</c> will return
    /// item <c>z</c>, <c>list[1]</c> will return item
    /// <c>a</c>, and <c>list[5]</c> will return item <c>e</c>.
    /// <p>
    ///   The main reason ZMediaList is not more like a standard IList
    ///   implementation is that it is not a flat list of items, but is
    ///   rather a hierarchy, which allows for indexes to be affected
    ///   wherever many sublists are joined together.  Another reason
    ///   is that the list is lazy by default, so items are only
    ///   added to the list as you access them via these indexes.
    /// </p>
    /// </summary>
    public sealed class ZMediaList : ZList, IZListModel
    {
        #region Native methods
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern IntPtr NZMediaList_IteratorFor(IntPtr proxy, int index);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern IntPtr NZMediaList_New();
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern IntPtr NZMediaList_CopyConstructor(IntPtr other);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern IntPtr NZMediaList_NewIterator(IntPtr list);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern IntPtr NZMediaList_GetName(IntPtr list);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern void NZMediaList_SetName(IntPtr list, IntPtr name);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern int NZMediaList_FinalCount(IntPtr list);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern int NZMediaList_Lazy(IntPtr list);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern int NZMediaList_LazyCount(IntPtr list);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern int NZMediaList_Empty(IntPtr list);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern int NZMediaList_Duration(IntPtr list);

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern int NZMediaList_Add(IntPtr list, IntPtr mediaInfo);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern ZResultCode NZMediaList_AddSource(IntPtr list, IntPtr source);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern ZResultCode NZMediaList_AddSourceSubset(IntPtr list, IntPtr source,
            int startIndex, int count);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern ZResultCode NZMediaList_AddSourceIteratorSubset(IntPtr list,
            IntPtr source, IntPtr startAt, int count);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern ZResultCode NZMediaList_Clear(IntPtr list);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern ZResultCode NZMediaList_Insert(IntPtr list, int index, IntPtr mediaInfo);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern ZResultCode NZMediaList_InsertSource(IntPtr list, int index, IntPtr source);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern ZResultCode NZMediaList_InsertSourceSubset(IntPtr list, int index,
            IntPtr source, int startIndex, int count);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern ZResultCode NZMediaList_InsertSourceSubsetIterator(IntPtr list, int index,
            IntPtr source, IntPtr startAt, int count);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern ZResultCode NZMediaList_InsertIterator(IntPtr list, IntPtr at, IntPtr mediaInfo);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern ZResultCode NZMediaList_InsertIteratorSource(IntPtr list, IntPtr at, IntPtr source);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern ZResultCode NZMediaList_InsertIteratorSourceSubset(IntPtr list, IntPtr at,
            IntPtr source, int startIndex, int count);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern ZResultCode NZMediaList_InsertIteratorSourceIterator(IntPtr list, IntPtr at,
            IntPtr source, IntPtr startAt, int count);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern int NZMediaList_IndexOf(IntPtr nsMediaList, IntPtr mediaInfo,
            int startIndex, int direction);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern int NZMediaList_IndexOfIterator(IntPtr nsMediaList, IntPtr mediaInfo,
            IntPtr startAt, int direction);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern ZResultCode NZMediaList_Remove(IntPtr list, IntPtr mediaInfo,
            int startIndex, int direction);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern int NZMediaList_RemoveAllOf(IntPtr list, IntPtr mediaInfo);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern ZResultCode NZMediaList_RemoveAt(IntPtr list, int index);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern ZResultCode NZMediaList_RemoveAtIterator(IntPtr list, IntPtr at);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern ZResultCode NZMediaList_RemoveRange(IntPtr list, int index, int count);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern ZResultCode NZMediaList_RemoveRangeIterator(IntPtr list, IntPtr at, int count);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern ZResultCode NZMediaList_SetItem(IntPtr list, int index, IntPtr mediaInfo);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern ZResultCode NZMediaList_SetItemIterator(IntPtr list, IntPtr at, IntPtr mediaInfo);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern ZResultCode NZMediaList_ChangeNoisy(IntPtr list, int delta);

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern int NZDataListProxy_Count(IntPtr obj);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern IntPtr NZDataListProxy_Item(IntPtr obj, int index);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern IntPtr NZDataListProxy_ItemByName(IntPtr obj, IntPtr name);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern int NZDataListProxy_GetUpdate(IntPtr obj, out ZDataListUpdate update,
            out int pos, out int nitems);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern int NZDataListProxy_GetDataStatus(IntPtr obj);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        static extern int NZDataListProxy_Refresh(IntPtr obj);
        #endregion

        #region Constructors
        /// <summary>
        /// This obj constructor wraps an existing native list and is
        /// used by ZObject.Inflate.
        /// </summary>
        public ZMediaList(IntPtr obj) : base(obj)
        {
            // do nothing
        }

        public ZMediaList() : base(NZMediaList_New())
        {
        }

        /// <summary>
        /// The native copy constructor builds a separate native list, so this wrapper does not
        /// share other's pointer. Passing a null other throws NullReferenceException before any
        /// native call is made.
        /// </summary>
        public ZMediaList(ZMediaList other) :
            base(NZMediaList_CopyConstructor(other._obj))
        {
        }
        /// <summary>
        /// Reflection handle to the constructor that takes an IntPtr, the one documented above as
        /// used by ZObject.Inflate. It depends on that constructor's signature staying a single
        /// IntPtr.
        /// </summary>
        public static readonly ConstructorInfo CtorInfo =
            typeof(ZMediaList).GetConstructor(flagsInternal, null,
            signatureIntPtr, null);
        #endregion

        #region Properties
        public new ZString Name
        {
            // The native name object is wrapped through Inflate. The getter may return null when
            // the list has no name.
            get { return (ZString)Inflate(NZMediaList_GetName(_obj)); }
            // Assigning null passes IntPtr.Zero to the native side instead of dereferencing value.
            set { NZMediaList_SetName(_obj, value == null ? IntPtr.Zero : value._obj); }
        }

        public override bool IsReadOnly
        {
            get { return false; }
        }

        public override bool IsFixedSize
        {
            get { return false; }
        }

        /// <summary>
        /// Returns the total number of media objects in the list assuming
        /// that the List is not Lazy, because in the Lazy case you can
        /// only know about as many objects as you've collected so far.
        /// Specifically, in order to count the total number, we would
        /// have to recurse through all nested media lists descending
        /// through all levels of the hierarchy.  So, you have to be sure
        /// what you're doing if you want to use this method.
        /// </summary>
        public int FinalCount
        {
            // This may walk every nested list, so it can be slow on a lazy hierarchy.
            get { return NZMediaList_FinalCount(_obj); }
        }

        /// <summary>
        /// ZMediaLists are lazy by default.
        /// Examine this value if your code needs to know whether using
        /// the list might incur the delay of looking up other
        /// media objects on demand to get the full hierarchy, or if
        /// you're only working with simple arrays.
        /// </summary>
        public bool Lazy
        {
            // The native side returns an int flag, and any nonzero value means the list is lazy.
            get { return NZMediaList_Lazy(_obj) != 0; }
        }

        public override bool Empty
        {
            // This follows the same convention as Lazy: any nonzero value means the list is empty.
            get { return NZMediaList_Empty(_obj) != 0; }
        }

        /// <summary>
        /// The total duration of all media objects in the list.
        /// </summary>
        public int Duration
        {
            // The total comes back from the native side as an int, in whatever unit the native
            // list uses.
            get { return NZMediaList_Duration(_obj); }
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised when the native list reports a change to its contents.
        /// </summary>
        /// <remarks>
        /// Event distribution is bound once per event type and not
        /// per individual list; the shared subscriber distributes
        /// C# events to the C# listeners of any ZMediaList that has them.
        /// </remarks>
        public delegate void ZMediaListChangedDelegate(ZList list, int delta);
        // The event add and remove logic is in this way so that
        // event distribution won't actually be activated for this list
        // unless someone is listening on MediaList changes.
        public event ZMediaListChangedDelegate OnMediaListChange
        {
            add
            {
                ZMediaListProxy theProxy = ZMediaListProxy.MyProxy;
                // Change delegates live in one shared proxy table, keyed by the native list
                // pointer rather than by this wrapper. Two wrappers of the same native list
                // therefore share a single delegate chain and a single activation.
                ZMediaListChangedDelegate existDels =
                    (ZMediaListChangedDelegate)theProxy.mediaListChangeDelegates[_obj];
                // A null entry means this native list has no C# listeners yet. Only this first
                // subscription turns event delivery on, so a list nobody listens to costs nothing.
                if (existDels == null)
                {
                    // activate the event subscriber only when we first
                    // contain a delegate for this list
                    existDels += value;
                    // The delegate is stored before the event is requested and before the list is
                    // made noisy. That way any change reported right after activation already
                    // finds a listener in the table.
                    theProxy.mediaListChangeDelegates[_obj] = existDels;
                    // The distributor request is counted per event type and shared by every
                    // ZMediaList. Each first subscription here must be matched by one
                    // UnrequestEvent in the remove accessor.
                    ZEventDistributor.Instance.RequestEvent(typeof(ZMediaListChangeEvent));
                    // This raises the native noisy count by one, and the remove accessor lowers it
                    // by one. The two calls must stay paired, or the native list will keep sending
                    // changes or stop sending them too early.
                    NZMediaList_ChangeNoisy(_obj, 1);
                }
                else
                {
                    // Later subscribers only join the existing chain. Requesting the event again
                    // here would unbalance the counts kept by the distributor and the native list.
                    existDels += value;
                    theProxy.mediaListChangeDelegates[_obj] = existDels;
                }
            }

            remove
            {
                ZMediaListProxy theProxy = ZMediaListProxy.MyProxy;
                ZMediaListChangedDelegate existDels =
                    (ZMediaListChangedDelegate)theProxy.mediaListChangeDelegates[_obj];
                // With no listeners for this list, nothing was requested, so there is nothing to undo.
                if (existDels == null)
                {
                    return;
                }
                // Delegate subtraction returns null once the last handler is gone. That null is
                // the signal to turn delivery off below.
                existDels -= value;
                // The result is written back even when it is null, so the next add sees an empty
                // slot and activates delivery again.
                theProxy.mediaListChangeDelegates[_obj] = existDels;
                // only deactivate the event subscriber when we no longer
                // contain any C# delegates for this list.
                if (existDels == null)
                {
                    // This undoes the single RequestEvent made when the first listener was added
                    // for this list.
                    ZEventDistributor.Instance.UnrequestEvent(typeof(ZMediaListChangeEvent));
                    // This matches the +1 made on first subscription and brings the native noisy
                    // count back down.
                    NZMediaList_ChangeNoisy(_obj, -1);
                }
            }
        }

        // Required by IZListModel; this list never raises it.
        public event IZListModelUpdateDelegate OnUpdate
        {
            // These accessors are empty, so handlers added to OnUpdate are discarded and are never
            // called.
            add { }
            remove { }
        }
        #endregion Events

        #region Indexers
        public override object this[int index]
        {
            // Reads go through the base list, which for a lazy list may resolve items on access.
            get { return base[index]; }
            // Writes go through SetItem, so the ZMediaObject type check and the native error check
            // apply to indexer assignment as well.
            set { SetItem(index, value); }
        }
        #endregion Indexers

        #region Factories
        /// <summary>
        /// Returns a ZMediaListIterator for the given data list, which
        /// must be a ZDataListProxy or a ZDataListResolver holding one;
        /// otherwise a null reference is returned.  If index > -1 then
        /// the returned iterator points at a member of the list at that
        /// position.
        /// </summary>
        public static ZMediaListIterator IteratorFor(IZDataList dataList)
        {
            // An index of -1 asks for an iterator that is not placed on any particular member.
            return IteratorFor(dataList, -1);
        }
        public static ZMediaListIterator IteratorFor(IZDataList dataList, int index)
        {
            // Only a ZDataListProxy, or a ZDataListResolver that holds one, can be turned into a
            // native iterator. Any other IZDataList yields null.
            ZDataListProxy proxyObj = dataList as ZDataListProxy;
            // The null test is made on the ZObject type, so ZObject's own comparison is the one
            // that applies.
            if ((ZObject)proxyObj == null)
            {
                // some proxy objects are contained in a resolver
                var resolver = dataList as ZAP.Core.ZData.ZDataListResolver;
                if (resolver == null)
                {
                    return null;
                }
                // The resolver's List property supplies the proxy whose native pointer is handed
                // to the iterator factory.
                proxyObj = resolver.List;
            }
            // The native iterator is wrapped through Inflate and then cast, so the native side
            // must return an iterator object.
            return (ZMediaListIterator)Inflate(NZMediaList_IteratorFor(proxyObj._obj, index));
        }
        /// <summary>
        /// Create a new ZMediaListIterator over this ZMediaList.
        /// This new iterator is separately positionable from those of
        /// other ZMediaLists and ZMediaListIterators.
        /// </summary>
        public ZMediaListIterator NewIterator()
        {
            return (ZMediaListIterator)Inflate(NZMediaList_NewIterator(_obj));
        }
        #endregion

        #region Methods
        /// <summary>
        /// Removes the item at a particular index, causing the
        /// indices affected by this change to shift by one.
        /// If the native list reports an error, a ZException is thrown.
        /// </summary>
        public override void RemoveAt(int index)
        {
            // Native failures, such as an index out of range, come back as a result code and are
            // turned into a ZException here.
            ZResultCode errTest = NZMediaList_RemoveAt(_obj, index);
            if (errTest != ZResultCode.OK)
            {
                throw new ZException(errTest, "{0}.RemoveAt({1})", this, index);
            }
        }

        /// <summary>
        /// Insert a given ZMediaObject into a ZMediaList
        /// at a given position/index.
        /// If value is not a ZMediaObject, an ArgumentException
        /// is thrown; if the native list reports an error,
        /// a ZException is thrown.
        /// </summary>
        /// <param name="index">The position/index in the list at which to insert.</param>
        /// <param name="value">Must be a C# instance of ZMediaObject.</param>
        public override void Insert(int index, object value)
        {
            // "as" gives null both for a null value and for a value of the wrong type, so both
            // cases take the ArgumentException branch.
            ZMediaObject newObj = value as ZMediaObject;
            if (newObj != null)
            {
                ZResultCode errTest =
                    NZMediaList_Insert(_obj, index, newObj._obj);
                if (errTest != ZResultCode.OK)
                {
                    throw new ZException(errTest, "{0}.Insert({1}, {2})",
                        GetType(), index, value);
                }
            }
            else
            {
                throw new ArgumentException(
                  string.Format("{0}.Insert({1}, {2})" +
                    " value must be non-null ZMediaObject",
                     GetType(), index, newObj));
            }
        }

        /// <summary>
        /// Remove the first occurrence of a ZMediaObject
        /// equal to the <paramref name="value"/> parameter,
        /// searching forward from the start of the list.
        /// If value is not a ZMediaObject, an ArgumentException
        /// is thrown; if the native list reports an error,
        /// a ZException is thrown.
        /// </summary>
        /// <param name="value">Must be a C# instance of ZMediaObject.</param>
        public override void Remove(object value)
        {
            // Start index 0 with direction 1 gives a forward search from the head, so the first
            // match in list order is the one removed.
            Remove(value, 0, 1);
        }

        /// <summary>
        /// Test whether a ZMediaObject can be found in the ZMediaList.
        /// If value is not a ZMediaObject, an ArgumentException is thrown.
        /// </summary>
        /// <param name="value">Must be a C# instance of ZMediaObject.</param>
        public override bool Contains(object value)
        {
            // A negative result from IndexOf means the item was not found. A value that is not a
            // ZMediaObject throws here rather than returning false.
            return IndexOf(value) >= 0;
        }

        /// <summary>
        /// Removes all items from a ZMediaList.
        /// If the native list reports an error, a ZException is thrown.
        /// </summary>
        public override void Clear()
        {
            // Clear reports failure only through the native result code.
            ZResultCode errTest = NZMediaList_Clear(_obj);
            if (errTest != ZResultCode.OK)
            {
                throw new ZException(errTest, "{0}.Clear()", GetType());
            }
        }

        /// <summary>
        /// Searches for a specific ZMediaObject and returns its index
        /// if it can be found within this ZMediaList.
        /// Searching is done forward from startIndex.
        /// If value is not a ZMediaObject, an ArgumentException is thrown.
        /// </summary>
        public int IndexOf(object value, int startIndex)
        {
            // Direction 1 means forward. The three-argument overload accepts other directions.
            return IndexOf(value, startIndex, 1);
        }

        /// <summary>
        /// Return a new iterator for the receiver.
        /// </summary>
        public IZListModelIterator GetIterator()
        {
            // Each call returns a new, separately positioned iterator.
            return NewIterator();
        }

        /// <summary>
        /// Append an item to the end of the ZMediaList.
        /// If value is not a ZMediaObject, an ArgumentException is thrown.
        /// </summary>
        public override int Add(object value)
        {
            // A value of any type other than ZMediaObject is rejected before reaching native code.
            ZMediaObject newObj = value as ZMediaObject;
            if (newObj != null)
            {
                // The native int result is returned as is, and no result code is checked on this
                // path.
                return NZMediaList_Add(_obj, newObj._obj);
            }
            else
            {
                throw new ArgumentException(
                    string.Format("{0}.Add({1}) value must be non-null ZMediaObject",
                     GetType(), value));
            }
        }

        /// <summary>
        /// Append all items from a source ZMediaList to the end of this
        /// ZMediaList.  The actual source ZMediaList will remain unchanged.
        /// If the native list reports an error, a ZException is thrown.
        /// </summary>
        public void Add(ZMediaList source)
        {
            // A null source throws NullReferenceException when its pointer is read. Errors from
            // the native side become a ZException.
            ZResultCode err = NZMediaList_AddSource(_obj, source._obj);
            if (err != ZResultCode.OK)
            {
                throw new ZException(err,
                    "{0}.Add({1})", GetType(), source);
            }
        }
        /// <summary>
        /// Add a subset of all items from a valid source ZMediaList
        /// to the end of this ZMediaList.
        /// The actual source ZMediaList will remain unchanged.
        /// If the native list reports an error, a ZException is thrown.
        /// </summary>
        /// <param name="startIndex">Must be zero or greater.</param>
        /// <param name="count">The count of items to add, counting from
        /// startIndex.  Must be positive, zero, or -1 (to mean
        /// 'add until end of source list').</param>
        public void Add(ZMediaList source, int startIndex, int count)
        {
            // Range checks on startIndex and count, including the -1 meaning "to the end", are
            // made natively and come back as a result code.
            ZResultCode err = NZMediaList_AddSourceSubset(_obj, source._obj, startIndex, count);
            if (err != ZResultCode.OK)
            {
                throw new ZException(err,
                    "{0}.Add({1}, {2}, {3})", GetType(), source, startIndex, count);
            }
        }
        /// <summary>
        /// Add a subset of all items from a valid source ZMediaList
        /// to the end of this ZMediaList.  The iterator
        /// serves to identify the starting offset of the subset.
        /// The actual source ZMediaList will remain unchanged.
        /// If the native list reports an error, a ZException is thrown.
        /// </summary>
        /// <param name="count">The count of items to add, counting from
        /// startAt.  Must be positive, 0 or -1 (to mean
        /// 'add until end of source list').</param>
        public void Add(ZMediaList source, ZMediaListIterator startAt, int count)
        {
            // startAt must belong to source. A null startAt throws before the native call.
            ZResultCode err = NZMediaList_AddSourceIteratorSubset(
                _obj, source._obj, startAt._obj, count);
            if (err != ZResultCode.OK)
            {
                throw new ZException(err,
                    "{0}.Add({1}, {2}, {3})", GetType(), source, startAt, count);
            }
        }
        /// <summary>
        /// Searches for the specified value and returns an index
        /// if it can be found within this ZMediaList.  Actual searching
        /// in this overload proceeds forward.
        /// </summary>
        public override int IndexOf(object value)
        {
            // This searches the whole list forward from index 0.
            return IndexOf(value, 0, 1);
        }

        /// <summary>
        /// Insert a whole source ZMediaList at a position in this
        /// ZMediaList, causing all items after that position to be
        /// moved forward.  If the native list reports an error,
        /// a ZException is thrown.
        /// </summary>
        public void Insert(int index, ZMediaList source)
        {
            // Items at index and after it shift forward by the length of source, so indexes held
            // by callers become stale.
            ZResultCode err = NZMediaList_InsertSource(_obj, index, source._obj);
            if (err != ZResultCode.OK)
            {
                throw new ZException(err,
                    "{0}.Insert({1}, {2})", GetType(), index, source);
            }
        }
        /// <summary>
        /// Insert a subset of all items from a valid source ZMediaList
        /// at the specified position in this ZMediaList.
        /// The actual source ZMediaList will remain unchanged.
        /// If the native list reports an error, a ZException is thrown.
        /// </summary>
        /// <param name="startIndex">Must be zero or greater.</param>
        /// <param name="count">The count of items to add, counting from
        /// startIndex.  Must be positive, zero, or -1 (to mean
        /// 'add until end of source list').</param>
        public void Insert(int index, ZMediaList source,
            int startIndex, int count)
        {
            // With count -1 the native side takes items from startIndex to the end of source.
            ZResultCode err = NZMediaList_InsertSourceSubset(
                _obj, index, source._obj, startIndex, count);
            if (err != ZResultCode.OK)
            {
                throw new ZException(err,
                    "{0}.Insert({1}, {2}, {3}, {4})", GetType(),
                    index, source, startIndex, count);
            }
        }
        /// <summary>
        /// Insert a subset of all items from a valid source ZMediaList
        /// at the specified position in this ZMediaList.
        /// The actual source ZMediaList will remain unchanged.
        /// If the native list reports an error, a ZException is thrown.
        /// </summary>
        /// <param name="count">The count of items to add, counting from
        /// startAt.  Must be positive, zero, or -1 (to mean
        /// 'add until end of source list').</param>
        public void Insert(int index, ZMediaList source,
            ZMediaListIterator startAt, int count)
        {
            // The iterator marks where the subset starts in source, and index marks where it goes
            // in this list.
            ZResultCode err = NZMediaList_InsertSourceSubsetIterator(
                _obj, index, source._obj, startAt._obj, count);
            if (err != ZResultCode.OK)
            {
                throw new ZException(err,
                    "{0}.Insert({1}, {2}, {3}, {4})", GetType(),
                    index, source, startAt, count);
            }
        }

        /// <summary>
        /// Insert at a position identified by a valid iterator.
        /// </summary>
        /// <seealso cref="Insert(int, object)"/>
        public void Insert(ZMediaListIterator at, object value)
        {
            // The iterator position replaces the numeric index, and everything else follows
            // Insert(int, object).
            ZMediaObject newObj = value as ZMediaObject;
            if (newObj != null)
            {
                ZResultCode err =
                    NZMediaList_InsertIterator(_obj, at._obj, newObj._obj);
                if (err != ZResultCode.OK)
                {
                    throw new ZException(err,
                        "{0}.Insert({1}, {2})", GetType(), at, value);
                }
            }
            else
            {
                throw new ArgumentException(
                    string.Format("{0}.Insert(..., {1}) value must be non-null ZMediaObject",
                     GetType(), value));
            }
        }
        /// <summary>
        /// Insert a whole source media list at the position identified
        /// by a valid iterator.
        /// </summary>
        /// <seealso cref="Insert(int, ZMediaList)"/>
        public void Insert(ZMediaListIterator at, ZMediaList source)
        {
            // A null iterator or a null source throws NullReferenceException before the native
            // call.
            ZResultCode err = NZMediaList_InsertIteratorSource(_obj, at._obj, source._obj);
            if (err != ZResultCode.OK)
            {
                throw new ZException(err,
                    "{0}.Insert({1}, {2})", GetType(), at, source);
            }
        }

        /// <summary>
        /// Insert a subset of all items from a valid source ZMediaList
        /// at the specified position in this ZMediaList.
        /// The actual source ZMediaList will remain unchanged.
        /// If the native list reports an error, a ZException is thrown.
        /// </summary>
        /// <param name="startIndex">Must be zero or greater.</param>
        /// <param name="count">The count of items to add, counting from
        /// startIndex.  Must be positive, zero, or -1 (to mean
        /// 'add until end of source list').</param>
        public void Insert(ZMediaListIterator at, ZMediaList source,
            int startIndex, int count)
        {
            // at places the items in this list, while startIndex and count pick them out of
            // source.
            ZResultCode err = NZMediaList_InsertIteratorSourceSubset(_obj, at._obj,
                source._obj, startIndex, count);
            if (err != ZResultCode.OK)
            {
                throw new ZException(err,
                    "{0}.Insert({1}, {2}, {3}, {4})", GetType(),
                    at, source, startIndex, count);
            }
        }
        /// <summary>
        /// Insert a subset of all items from a valid source ZMediaList
        /// at the specified position in this ZMediaList.
        /// The actual source ZMediaList will remain unchanged.
        /// If the native list reports an error, a ZException is thrown.
        /// </summary>
        /// <param name="count">The count of items to add, counting from
        /// startAt.  Must be positive, zero, or -1 (to mean
        /// 'add until end of source list').</param>
        public void Insert(ZMediaListIterator at, ZMediaList source,
            ZMediaListIterator startAt, int count)
        {
            // Two iterators are involved: at belongs to this list and startAt belongs to source.
            ZResultCode err = NZMediaList_InsertIteratorSourceIterator(_obj, at._obj,
                source._obj, startAt._obj, count);
            if (err != ZResultCode.OK)
            {
                throw new ZException(err,
                    "{0}.Insert({1}, {2}, {3}, {4})", GetType(),
                    at, source, startAt, count);
            }
        }
        /// <summary>
        /// direction is passed through unchanged. The overloads here use 1 for a forward search.
        /// </summary>
        public int IndexOf(object value, int startIndex, int direction)
        {
            ZMediaObject newObj = value as ZMediaObject;
            if (newObj != null)
            {
                // The native result is returned unchecked, and callers such as Contains treat a
                // negative value as not found.
                return NZMediaList_IndexOf(_obj, newObj._obj,
                    startIndex, direction);
            }
            else
            {
                throw new ArgumentException(
                    string.Format("{0}.IndexOf({1}, ...)" +
                        " value must be non-null ZMediaObject",
                     GetType(), value));
            }
        }
        /// <summary>
        /// Searches for the specified value and returns an index
        /// if it can be found within this ZMediaList, starting from
        /// the position identified by the iterator.
        /// Actual searching in this overload proceeds forward.
        /// </summary>
        public int IndexOf(object value, ZMediaListIterator startAt)
        {
            // Direction 1 gives a forward search from the iterator position.
            return IndexOf(value, startAt, 1);
        }

        /// <summary>
        /// Searches for the specified value and returns an index
        /// if it can be found within this ZMediaList, starting from
        /// the position identified by the iterator and either
        /// searching forward or backward, depending on "direction".
        /// </summary>
        public int IndexOf(object value, ZMediaListIterator startAt, int direction)
        {
            ZMediaObject newObj = value as ZMediaObject;
            if (newObj != null)
            {
                // The search starts at the position of startAt rather than at a numeric index.
                return NZMediaList_IndexOfIterator(_obj, newObj._obj,
                    startAt._obj, direction);
            }
            else
            {
                throw new ArgumentException(
                    string.Format("{0}.IndexOf({1}, ...)" +
                        " value must be non-null ZMediaObject",
                     GetType(), value));
            }
        }
        /// <summary>
        /// Searches for a specific ZMediaObject and removes the
        /// first occurrence in list order it finds.  Search proceeds
        /// from startIndex forward.
        /// </summary>
        public void Remove(object value, int startIndex)
        {
            // Direction 1 makes the search forward, so the first match at or after startIndex is
            // removed.
            Remove(value, startIndex, 1);
        }

        /// <summary>
        /// Searches for a specific ZMediaObject and removes the
        /// first occurrence in list order it finds.  Search proceeds
        /// from startIndex forward or backwards, depending on "direction".
        /// </summary>
        public void Remove(object value, int startIndex, int direction)
        {
            ZMediaObject newObj = value as ZMediaObject;
            if (newObj != null)
            {
                // A missing item comes back as a native result code and surfaces as a ZException.
                ZResultCode err = NZMediaList_Remove(_obj, newObj._obj, startIndex, direction);
                if (err != ZResultCode.OK)
                {
                    throw new ZException(err,
                        "{0}.Remove({1}, {2}, {3})", GetType(),
                        value, startIndex, direction);
                }
            }
            else
            {
                throw new ArgumentException(
                  string.Format("{0}.Remove({1}, ...)" +
                    " value must be non-null ZMediaObject",
                     GetType(), value));
            }
        }
        /// <summary>
        /// Removes all occurrences of item in the media list and returns the number
        /// of removed items.
        /// </summary>
        public int RemoveAllOf(ZMediaObject item)
        {
            // No result code is checked here, and the return value is the number of items removed,
            // which is zero when there are none. A null item throws NullReferenceException.
            return NZMediaList_RemoveAllOf(_obj, item._obj);
        }

        /// <summary>
        /// Removes an item at a given position identified by an iterator.
        /// </summary>
        public void RemoveAt(ZMediaListIterator at)
        {
            // Items after the iterator's position shift down by one.
            ZResultCode errTest = NZMediaList_RemoveAtIterator(_obj, at._obj);
            if (errTest != ZResultCode.OK)
            {
                throw new ZException(errTest,
                    "RemoveAt({1})", GetType(), at);
            }
        }

        /// <summary>
        /// Removes a specified range of items from a ZMediaList, moving all extant items
        /// that come after the range down so that the list has count fewer
        /// elements.  If the native list reports an error, a ZException is thrown.
        /// </summary>
        public void RemoveRange(int startIndex, int count)
        {
            // Items after the range move down by count, so indexes held past startIndex become
            // stale.
            ZResultCode err = NZMediaList_RemoveRange(_obj, startIndex, count);
            if (err != ZResultCode.OK)
            {
                throw new ZException(err,
                    "{0}.RemoveRange({1}, {2})", GetType(), startIndex, count);
            }
        }

        /// <summary>
        /// Removes a specified range of items from a ZMediaList, starting at
        /// (and including) the given iterator position, moving all extant items
        /// that come after the range down so that the list has count fewer items.
        /// If the native list reports an error, a ZException is thrown.
        /// </summary>
        public void RemoveRange(ZMediaListIterator at, int count)
        {
            // The range starts at and includes the iterator's position.
            ZResultCode err = NZMediaList_RemoveRangeIterator(_obj, at._obj, count);
            if (err != ZResultCode.OK)
            {
                throw new ZException(err,
                    "{0}.RemoveRange({1}, {2})", GetType(), at, count);
            }
        }

        /// <summary>
        /// Replaces an existing item in the list with a new item.
        /// </summary>
        public void SetItem(int index, object value)
        {
            // Replacement keeps the list length, so no other index shifts.
            ZMediaObject newObj = value as ZMediaObject;
            if (newObj != null)
            {
                ZResultCode err =
                    NZMediaList_SetItem(_obj, index, newObj._obj);
                if (err != ZResultCode.OK)
                {
                    throw new ZException(err,
                        "{0}.SetItem({1}, {2})", GetType(), index, value);
                }
            }
            else
            {
                throw new ArgumentException(
                  string.Format("{0}.SetItem({1}, {2})" +
                    " value must be non-null ZMediaObject",
                     GetType(), index, value));
            }
        }

        /// <summary>
        /// Replaces an existing item in the list with a new
        /// item, identified by an existing iterator.
        /// </summary>
        public void SetItem(ZMediaListIterator at, object value)
        {
            // The item replaced is the one under the iterator, and its position stays the same.
            ZMediaObject newObj = value as ZMediaObject;
            if (newObj != null)
            {
                ZResultCode err =
                    NZMediaList_SetItemIterator(_obj, at._obj, newObj._obj);
                if (err != ZResultCode.OK)
                {
                    throw new ZException(err,
                        "SetItem({1}, {2})", GetType(), at, value);
                }
            }
            else
            {
                throw new ArgumentException(
                  string.Format("{0}.SetItem({1}, {2})" +
                    " value must be non-null ZMediaObject",
                     GetType(), at, value));
            }
        }
        #endregion //Public methods
    }//ZMediaList
}
