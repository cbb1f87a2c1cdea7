/*
 * Wraps a native media-list iterator handle for managed code: nearly every member passes _obj to a
 * statically linked native entry point and turns returned pointers into managed objects with
 * ZObject.Inflate. Change notification runs through a per-thread ZMediaListProxy, which keeps
 * handler chains in tables keyed by native handle. Subscribing to OnIteratorChange requests
 * ZMediaListIteratorChangeEvent from the distributor and raises the native iterator's noisy count.
 * The proxy's HandleEvent later looks up the chain for the event's iterator and invokes it. The
 * two event classes read their native fields into readonly members and dispose the native object
 * inside their constructors.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

using ZAP.Core;
using ZAP.Utils;

namespace ZAP.MediaUtils
{
    /// <summary>
    /// Implements the list-model iterator contract and the IEnumerator members on top of one native
    /// handle; apart from the cached list, no state is held in managed code, so every query
    /// reflects the native iterator at the moment of the call.
    /// </summary>
    public class ZMediaListIterator : ZObject, IZListModelIterator
    {
        /// <summary>
        /// Filled on the first read of List and never refreshed, so later reads return the same
        /// managed wrapper.
        /// </summary>
        ZMediaList list = null;

        #region private DllImports

        [DllImport("__Internal", EntryPoint = "NZMediaListIterator_Clone")]
        private static extern IntPtr NZMediaListIterator_Clone(IntPtr iterator);

        [DllImport("__Internal", EntryPoint = "NZMediaListIterator_List")]
        private static extern IntPtr NZMediaListIterator_List(IntPtr iterator);

        [DllImport("__Internal", EntryPoint = "NZMediaListIterator_Current")]
        private static extern IntPtr NZMediaListIterator_Current(IntPtr iterator);

        [DllImport("__Internal", EntryPoint = "NZMediaListIterator_Index")]
        private static extern int NZMediaListIterator_Index(IntPtr iterator);

        [DllImport("__Internal", EntryPoint = "NZMediaListIterator_ListIndex")]
        private static extern int NZMediaListIterator_ListIndex(IntPtr iterator);

        [DllImport("__Internal", EntryPoint = "NZMediaListIterator_TimeIndex")]
        private static extern int NZMediaListIterator_TimeIndex(IntPtr iterator);

        [DllImport("__Internal", EntryPoint = "NZMediaListIterator_Parked")]
        private static extern int NZMediaListIterator_Parked(IntPtr iterator, out int origin);

        [DllImport("__Internal", EntryPoint = "NZMediaListIterator_Duration")]
        private static extern int NZMediaListIterator_Duration(IntPtr iterator);

        [DllImport("__Internal", EntryPoint = "NZMediaListIterator_FinalCount")]
        private static extern int NZMediaListIterator_FinalCount(IntPtr iterator);

        [DllImport("__Internal", EntryPoint = "NZMediaListIterator_Lazy")]
        private static extern int NZMediaListIterator_Lazy(IntPtr iterator);

        [DllImport("__Internal", EntryPoint = "NZMediaListIterator_Count")]
        private static extern int NZMediaListIterator_Count(IntPtr iterator);

        [DllImport("__Internal", EntryPoint = "NZMediaListIterator_Reset")]
        private static extern void NZMediaListIterator_Reset(IntPtr iterator);

        [DllImport("__Internal", EntryPoint = "NZMediaListIterator_Equals")]
        private static extern int NZMediaListIterator_Equals(IntPtr iterator, IntPtr other);

        [DllImport("__Internal", EntryPoint = "NZMediaListIterator_ShuffleMode")]
        private static extern int NZMediaListIterator_ShuffleMode(IntPtr iterator);

        [DllImport("__Internal", EntryPoint = "NZMediaListIterator_Shuffle")]
        private static extern ZResultCode NZMediaListIterator_Shuffle(IntPtr iterator, int mode);

        [DllImport("__Internal", EntryPoint = "NZMediaListIterator_Seek")]
        private static extern int NZMediaListIterator_Seek(IntPtr iterator, int offset, int origin);

        [DllImport("__Internal", EntryPoint = "NZMediaListIterator_SeekIter")]
        private static extern int NZMediaListIterator_SeekIter(IntPtr iterator, int offset, IntPtr origin);

        [DllImport("__Internal", EntryPoint = "NZMediaListIterator_SeekAndGet")]
        private static extern IntPtr NZMediaListIterator_SeekAndGet(IntPtr iterator, int offset, int origin);

        [DllImport("__Internal", EntryPoint = "NZMediaListIterator_SeekIterAndGet")]
        private static extern IntPtr NZMediaListIterator_SeekIterAndGet(IntPtr iterator, int offset, IntPtr origin);

        [DllImport("__Internal", EntryPoint = "NZMediaListIterator_SeekTo")]
        private static extern int NZMediaListIterator_SeekTo(IntPtr iterator, IntPtr mediaInfo, int direction);

        [DllImport("__Internal", EntryPoint = "NZMediaListIterator_ChangeNoisy")]
        private static extern ZResultCode NZMediaListIterator_ChangeNoisy(IntPtr iterator, int delta);


        #endregion

        public ZMediaListIterator(IntPtr obj) : base(obj) { }

        #region implement IZListModelIterator

        IZListModel IZListModelIterator.List { get { return List; } }

        /// <summary>
        /// Reads the element at the current position without moving, inflating the native pointer
        /// on every read.
        /// </summary>
        public object Current { get { return ZObject.Inflate(NZMediaListIterator_Current(_obj)); } } // the peeker

        public virtual ZMediaList List
        {
            get
            {
                if (list == null)
                    list = (ZMediaList)ZObject.Inflate(NZMediaListIterator_List(_obj));

                return list;
            }
        }

        /// <summary>
        /// These integer properties each make one native call per read and nothing is cached, so
        /// two reads can differ if the native iterator moves in between.
        /// </summary>
        public int Index { get { return NZMediaListIterator_Index(_obj); } }

        public int ListIndex { get { return NZMediaListIterator_ListIndex(_obj); } }

        public int TimeIndex { get { return NZMediaListIterator_TimeIndex(_obj); } }

        public int Duration { get { return NZMediaListIterator_Duration(_obj); } }

        public int FinalCount { get { return NZMediaListIterator_FinalCount(_obj); } }

        /// <summary>
        /// The native flag is an int; any nonzero value maps to true.
        /// </summary>
        public bool Lazy { get { return (NZMediaListIterator_Lazy(_obj) != 0); } }

        public int Count { get { return NZMediaListIterator_Count(_obj); } }

        /// <summary>
        /// The setter goes through Shuffle, so a failed native call surfaces as a ZException from a
        /// property assignment.
        /// </summary>
        public ZShuffleMode ShuffleMode
        {
            get
            {
                return (ZShuffleMode)NZMediaListIterator_ShuffleMode(_obj);
            }

            set
            {
                Shuffle(value);
            }
        }

        public bool Parked
        {
            get
            {
                // The same native call also reports the origin, which this getter discards.
                int parkedWhere;
                bool parked = (NZMediaListIterator_Parked(_obj, out parkedWhere) != 0);
                return parked;
            }
        }

        /// <summary>
        /// Makes its own call to the same native function as Parked and keeps only the origin
        /// out-value, so reading Parked and then ParkedWhere takes two separate native readings.
        /// </summary>
        public System.IO.SeekOrigin ParkedWhere
        {
            get
            {
                int parkedWhere;
                NZMediaListIterator_Parked(_obj, out parkedWhere);
                return (System.IO.SeekOrigin)parkedWhere;
            }
        }

        /// <summary>
        /// Handler chains live in the calling thread's proxy, keyed by this iterator's native
        /// handle, so two wrappers of the same handle on one thread share a single chain.
        /// </summary>
        public event IZListModelIteratorChangedDelegate OnIteratorChange
        {
            add
            {
                ZMediaListProxy _proxy = ZMediaListProxy.MyProxy;
                // Hashtable's indexer yields null for a missing key, so the first subscription for
                // a handle reads null here.
                IZListModelIteratorChangedDelegate handler = (IZListModelIteratorChangedDelegate)_proxy.modelIteratorChangeDelegates[_obj];

                // Only the first handler for this handle starts delivery: one RequestEvent for the
                // event type and a +1 to the native noisy count, both undone by the remove
                // accessor when the chain empties.
                if (handler == null)
                {
                    handler += value;
                    _proxy.modelIteratorChangeDelegates[_obj] = handler;

                    ZEventDistributor.Instance.RequestEvent(typeof(ZMediaListIteratorChangeEvent)); // start listening in

                    NZMediaListIterator_ChangeNoisy(_obj, +1);
                }
                else
                {
                    handler += value;
                    _proxy.modelIteratorChangeDelegates[_obj] = handler;
                }
            }

            remove
            {
                ZMediaListProxy _proxy = ZMediaListProxy.MyProxy;
                IZListModelIteratorChangedDelegate handler = (IZListModelIteratorChangedDelegate)_proxy.modelIteratorChangeDelegates[_obj];

                // With no listeners for this iterator, nothing was requested, so there is nothing to undo.
                if (handler == null)
                {
                    return;
                }
                // Removing a handler that is not in the chain leaves the chain unchanged, so the
                // request stays active.
                handler -= value;
                _proxy.modelIteratorChangeDelegates[_obj] = handler;

                // Delegate subtraction yields null once the last handler is gone, which is the
                // point to balance the first subscription.
                if (handler == null)
                {
                    ZEventDistributor.Instance.UnrequestEvent(typeof(ZMediaListIteratorChangeEvent)); // stop listening if there are no listeners left

                    NZMediaListIterator_ChangeNoisy(_obj, -1);
                }
            }
        }

        /// <summary>
        /// The interface accepts any iterator, but the cast requires a ZMediaListIterator; any
        /// other implementation throws InvalidCastException here.
        /// </summary>
        bool IZListModelIterator.Seek(int offset, IZListModelIterator origin)
        {
            return Seek(offset, (ZMediaListIterator)origin);
        }

        IZListModelIterator IZListModelIterator.Clone()
        {
            return Clone();
        }

        #endregion

        #region implement IEnumerator

        /// <summary>
        /// Steps one position from the current one and returns the native success flag, so an
        /// enumeration loop stops when the native seek returns zero.
        /// </summary>
        public bool MoveNext() { return Seek(1); }

        public void Reset() { NZMediaListIterator_Reset(_obj); }

        #endregion

        #region implement ZEquatable
        /// <summary>
        /// Equality is decided natively from the two handles; other must be non-null because its
        /// handle is read directly.
        /// </summary>
        public bool Equals(ZMediaListIterator other)
        {
            return (NZMediaListIterator_Equals(_obj, other._obj) != 0);
        }
        #endregion

        #region misc

        /// <summary>
        /// Any result other than OK becomes a ZException carrying the code and the requested mode.
        /// </summary>
        public void Shuffle(ZShuffleMode mode)
        {
            int hack = (int)mode; // create look-a-like but different type to prevent ambiguous method selection
            ZResultCode result = NZMediaListIterator_Shuffle(_obj, hack);
            if (result != ZResultCode.OK)
                throw new ZException(result, "ZMediaList.Shuffle({0})", mode);
        }

        /// <summary>
        /// The offset is measured from SeekOrigin.Current.
        /// </summary>
        public bool Seek(int offset)
        {
            return Seek(offset, System.IO.SeekOrigin.Current);
        }

        /// <summary>
        /// SeekOrigin is passed as its integer value (Begin 0, Current 1, End 2); a nonzero native
        /// result maps to true.
        /// </summary>
        public bool Seek(int offset, System.IO.SeekOrigin origin)
        {
            return NZMediaListIterator_Seek(_obj, offset, (int)origin) != 0;
        }

        /// <summary>
        /// Inflates whatever the native clone call returns and casts it to ZMediaListIterator.
        /// </summary>
        public ZMediaListIterator Clone()
        {
            return (ZMediaListIterator)ZObject.Inflate(NZMediaListIterator_Clone(_obj));
        }

        /// <summary>
        /// Passes both native handles; origin must be non-null because its handle is read directly.
        /// </summary>
        public bool Seek(int offset, ZMediaListIterator origin)
        {
            return (NZMediaListIterator_SeekIter(_obj, offset, origin._obj) != 0);
        }

        /// <summary>
        /// Seeks and reads the element at the new position in one native call, instead of Seek
        /// followed by Current.
        /// </summary>
        public object SeekAndGet(int offset)
        {
            return SeekAndGet(offset, System.IO.SeekOrigin.Current);
        }

        public object SeekAndGet(int offset, System.IO.SeekOrigin origin)
        {
            return ZObject.Inflate(NZMediaListIterator_SeekAndGet(_obj, offset, (int)origin));
        }

        public object SeekAndGet(int offset, ZMediaListIterator origin)
        {
            return ZObject.Inflate(NZMediaListIterator_SeekIterAndGet(_obj, offset, origin._obj));
        }

        /// <summary>
        /// Uses direction 1 when none is given.
        /// </summary>
        public bool SeekTo(object value)
        {
            return SeekTo(value, 1);
        }

        /// <summary>
        /// Only ZMediaObject values reach the native call; null or any other type throws
        /// ArgumentException first.
        /// </summary>
        public bool SeekTo(object value, int direction)
        {
            ZMediaObject obj = value as ZMediaObject;
            if (obj != null)
            {
                return (NZMediaListIterator_SeekTo(_obj, obj._obj, direction) != 0);
            }
            else
            {
                throw new ArgumentException(string.Format("{0}.SeekTo({1}, ...) value must be a non-null ZMediaObject",
                    GetType(), value));
            }
        }

        #endregion
    }

    /// <summary>
    /// One instance per thread, kept in a thread data slot; it holds the list and iterator handler
    /// tables and is registered with the current context for ZMediaListEvent.
    /// </summary>
    internal sealed class ZMediaListProxy : IZEventHandler
    {

        private static readonly LocalDataStoreSlot mediaListProxySlot = System.Threading.Thread.AllocateDataSlot();

        internal static ZMediaListProxy MyProxy
        {
            get
            {
                // GetData returns null on a thread without a proxy; the constructor stores the new
                // instance in the slot, so the next read on this thread returns the same one.
                ZMediaListProxy proxy = System.Threading.Thread.GetData(mediaListProxySlot) as ZMediaListProxy;
                if (proxy == null)
                {
                    proxy = new ZMediaListProxy();
                }
                return proxy;
            }
        }

        #region private fields

        internal ZString name;

        /// <summary>
        /// Keyed by native list handle with ZMediaList.ZMediaListChangedDelegate chains as values;
        /// the iterator table uses native iterator handles and IZListModelIteratorChangedDelegate
        /// chains.
        /// </summary>
        internal Hashtable mediaListChangeDelegates;
        internal Hashtable modelIteratorChangeDelegates;
        #endregion;


        #region constructor

        internal ZMediaListProxy()
        {
            // The name combines a fixed prefix with the current context's name.
            name = ZString.Format("ZMediaListProxy.{0}", ZContext.Context.Name);

            this.mediaListChangeDelegates = new Hashtable();
            this.modelIteratorChangeDelegates = new Hashtable();

            ZContext.Context.RegisterEventHandler(this, typeof(ZMediaListEvent));

            System.Threading.Thread.SetData(mediaListProxySlot, this);
        }
        #endregion

        #region globalized IZEventHandler implementation

        #region public properties
        public ZString Name { get { return this.name; } }

        #endregion

        #region IZEventHandler implement

        /// <summary>
        /// A list change is tried first and returns straight after its chain runs; otherwise an
        /// iterator change is tried. Events without a matching chain on this thread are ignored,
        /// and every path returns false.
        /// </summary>
        public bool HandleEvent(ZEvent evt)
        {
            ZMediaListChangeEvent changeEvt = evt as ZMediaListChangeEvent;
            // The lookup uses the event's list handle, so only handlers registered for that native
            // list on this thread run.
            if (changeEvt != null && mediaListChangeDelegates[changeEvt.List._obj] != null)
            {
                ZMediaList.ZMediaListChangedDelegate listener
                    = (ZMediaList.ZMediaListChangedDelegate)mediaListChangeDelegates[changeEvt.List._obj];

                listener.Invoke(changeEvt.List, changeEvt.Delta);
                return false;
            }

            ZMediaListIteratorChangeEvent iterChangeEvt = evt as ZMediaListIteratorChangeEvent;
            if (iterChangeEvt != null && modelIteratorChangeDelegates[iterChangeEvt.Iterator._obj] != null)
            {
                IZListModelIteratorChangedDelegate listener
                    = (IZListModelIteratorChangedDelegate)modelIteratorChangeDelegates[iterChangeEvt.Iterator._obj];

                listener.Invoke(iterChangeEvt.Iterator, iterChangeEvt.Before, iterChangeEvt.At, iterChangeEvt.After);
            }

            return false;
        }
        #endregion

        #endregion


    }

    public class ZMediaListEvent : ZAP.Core.ZEvent
    {
        #region constructors
        public ZMediaListEvent(IntPtr obj) : base(obj) { }
        #endregion
    }

    public sealed class ZMediaListChangeEvent : ZMediaListEvent
    {
        #region private fields
        private static readonly ZString ListField = (ZString)"List";
        private static readonly ZString DeltaField = (ZString)"Delta";
        #endregion

        #region public fields
        public readonly ZMediaList List;
        public readonly int Delta;
        #endregion

        #region constructors
        /// <summary>
        /// Reads the list and delta from the native event, then disposes it; handlers and
        /// ToParamString use only these readonly fields afterwards.
        /// </summary>
        public ZMediaListChangeEvent(IntPtr obj) : base(obj)
        {
            this.List = GetZObjectField(ListField) as ZMediaList;
            this.Delta = GetIntField(DeltaField);
            Dispose();
        }
        #endregion

        /// <summary>
        /// Appends the list and delta to the base parameter text.
        /// </summary>
        public override string ToParamString()
        {
            return String.Format("{0}, List: {1}, Delta: {2}",
                base.ToParamString(), List, Delta);
        }
    }

    public sealed class ZMediaListIteratorChangeEvent : ZMediaListEvent
    {
        #region private fields
        private static readonly ZString iteratorField = (ZString)"Iterator";
        private static readonly ZString beforeField = (ZString)"Before";
        private static readonly ZString atField = (ZString)"At";
        private static readonly ZString afterField = (ZString)"After";
        #endregion

        #region public fields
        public readonly ZMediaListIterator Iterator;
        public readonly int Before;
        public readonly int At;
        public readonly int After;
        #endregion

        #region constructors
        /// <summary>
        /// Reads the iterator and the three position values before Dispose releases the native
        /// event.
        /// </summary>
        public ZMediaListIteratorChangeEvent(IntPtr obj) : base(obj)
        {
            this.Iterator = GetZObjectField(iteratorField) as ZMediaListIterator;
            this.Before = GetIntField(beforeField);
            this.At = GetIntField(atField);
            this.After = GetIntField(afterField);
            Dispose();
        }
        #endregion

        public override string ToParamString()
        {
            return String.Format("{0}, Iterator: {1}, Before: {2}, At: {3}, After: {4}",
                base.ToParamString(), Iterator, Before, At, After);
        }
    }
}
