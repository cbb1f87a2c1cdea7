using System;
using System.Collections;
using ZAP.Core;

namespace ZAP.Core
{
    public class ZList : ZObject, IEnumerable
    {
        public virtual int Count { get { return 0; } }
        public virtual bool IsReadOnly { get { return false; } }
        public virtual bool IsFixedSize { get { return false; } }
        public virtual bool Empty { get { return true; } }
        public virtual object this[int index] { get { return null; } set { } }
        public virtual void RemoveAt(int index) { }
        public virtual void Insert(int index, object value) { }
        public virtual void Remove(object value) { }
        public virtual bool Contains(object value) { return false; }
        public virtual void Clear() { }
        public virtual int Add(object value) { return -1; }
        public virtual int IndexOf(object value) { return -1; }
        public virtual IEnumerator GetEnumerator() { return null; }
    }
}
