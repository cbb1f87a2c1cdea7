/*
 * Maps native pointers to their managed wrappers through weak references, so the same wrapper can
 * be found again while it is still alive.
 */
using System;
using System.Collections;

namespace ZAP.Core
{
	public class ZCachedObject : ZObject
	{
		protected ZCachedObject() : base()
		{
		}
		
		public ZCachedObject(IntPtr nativeObj) : base(nativeObj)
		{
			memory[nativeObj] = new WeakReference(this);
		}

        static Hashtable memory = Hashtable.Synchronized(new Hashtable(2000));

        internal static ZObject Recall(IntPtr obj)
        {
            if (obj == IntPtr.Zero)
            {
                return null;
            }
            // An unknown pointer or a collected wrapper gives null, and a collected wrapper's
            // stale entry is removed on the way.
            WeakReference weakRef = memory[obj] as WeakReference;
            if (weakRef == null)
            {
                return null;
            }
            ZObject zobj = weakRef.Target as ZObject;
            if (zobj != null)
                return zobj;
            memory.Remove(obj);
            return null;
        }

		public override void Dispose()
		{
			if (this._obj != IntPtr.Zero)
			{
				memory.Remove(_obj);
			}
			base.Dispose();
		}
	}
}
