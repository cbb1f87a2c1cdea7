using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace ZAP.Core
{
    /// <summary>
    /// Native property bag: each entry is a field of the native object, keyed by string.
    /// Enumerating the table gives its keys.
    /// </summary>
    public class ZHashtable : ZObject, IEnumerable
    {
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZHashtable_Create(int capacity);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZHashtable_Copy(IntPtr other);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern int NZHashtable_Count(IntPtr table);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern void NZHashtable_Clear(IntPtr table);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern void NZHashtable_RemoveField(IntPtr table, IntPtr field);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZHashtable_GetEnumerator(IntPtr table);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZHashtable_GetValuesEnumerator(IntPtr table);

        public ZHashtable() : this(0)
        {
        }

        /// <summary>
        /// The capacity is a hint only; the table grows past it.
        /// </summary>
        public ZHashtable(int capacity) : base(NZHashtable_Create(capacity))
        {
        }

        public ZHashtable(IntPtr obj) : base(obj)
        {
        }

        /// <summary>
        /// Builds a separate native table holding the same entries as other.
        /// </summary>
        public ZHashtable(ZHashtable other) : base(NZHashtable_Copy(other._obj))
        {
        }

        public int Count
        {
            get { return NZHashtable_Count(_obj); }
        }

        public bool Empty
        {
            get { return Count == 0; }
        }

        /// <summary>
        /// An absent key reads as null, and assigning null removes the entry.
        /// </summary>
        public ZString this[ZString key]
        {
            get { return GetStringField(key, null); }
            set
            {
                if (value == null)
                    RemoveField(key);
                else
                    SetStringField(key, value);
            }
        }

        public new void SetStringField(ZString field, ZString value)
        {
            base.SetStringField(field, value);
        }

        public new void SetIntField(ZString field, int value)
        {
            base.SetIntField(field, value);
        }

        public new void SetLongField(ZString field, long value)
        {
            base.SetLongField(field, value);
        }

        /// <summary>
        /// Removing an absent key does nothing.
        /// </summary>
        public void RemoveField(ZString field)
        {
            NZHashtable_RemoveField(_obj, field._obj);
        }

        public void Clear()
        {
            NZHashtable_Clear(_obj);
        }

        /// <summary>
        /// Enumerates the keys. An enumerator keeps the entry it stands on, so Current stays
        /// valid after that entry is removed from the table.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new ZEnumerator(NZHashtable_GetEnumerator(_obj));
        }

        public IEnumerator GetValuesEnumerator()
        {
            return new ZEnumerator(NZHashtable_GetValuesEnumerator(_obj));
        }
    }
}
