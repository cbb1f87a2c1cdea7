using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace ZAP.Core
{
    /// <summary>
    /// Managed handle on a native list. Lists handed out by native code are read-only snapshots;
    /// subclasses such as ZMediaList override the mutators.
    /// </summary>
    public class ZList : ZObject, IEnumerable
    {
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern int NZList_Count(IntPtr list);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZList_Item(IntPtr list, int index);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZList_GetEnumerator(IntPtr list);

        public ZList(IntPtr obj) : base(obj)
        {
        }

        public int Count
        {
            get { return NZList_Count(_obj); }
        }

        public virtual bool IsReadOnly
        {
            get { return true; }
        }

        public virtual bool IsFixedSize
        {
            get { return true; }
        }

        public virtual bool Empty
        {
            get { return Count == 0; }
        }

        /// <summary>
        /// Items are inflated from the native list, so each read gives a new wrapper.
        /// </summary>
        public virtual object this[int index]
        {
            get
            {
                if (index < 0 || index >= Count)
                    throw new ArgumentOutOfRangeException("index");
                return Inflate(NZList_Item(_obj, index));
            }
            set { throw new NotSupportedException(); }
        }

        public virtual int Add(object value)
        {
            throw new NotSupportedException();
        }

        public virtual void Insert(int index, object value)
        {
            throw new NotSupportedException();
        }

        public virtual void Remove(object value)
        {
            throw new NotSupportedException();
        }

        public virtual void RemoveAt(int index)
        {
            throw new NotSupportedException();
        }

        public virtual void Clear()
        {
            throw new NotSupportedException();
        }

        public virtual bool Contains(object value)
        {
            return IndexOf(value) >= 0;
        }

        /// <summary>
        /// Items are compared with Equals, so ZStrings match by content and other objects by
        /// native pointer. Returns -1 when absent.
        /// </summary>
        public virtual int IndexOf(object value)
        {
            int count = Count;
            for (int i = 0; i < count; i++)
            {
                if (Object.Equals(this[i], value))
                    return i;
            }
            return -1;
        }

        public virtual IEnumerator GetEnumerator()
        {
            // Caller owns the returned enumerator.
            return new ZEnumerator(NZList_GetEnumerator(_obj));
        }
    }
}
