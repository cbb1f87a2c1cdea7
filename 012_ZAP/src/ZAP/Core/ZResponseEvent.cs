/*
 * Base for events that report a result code back to native code when they finish. Complete, Cancel
 * and Dispose all funnel into NZResponseEvent_Complete, and WaitComplete blocks on the native side
 * until completion.
 */
using System;
using System.Runtime.InteropServices;

namespace ZAP.Core
{
    public abstract class ZResponseEvent : ZEvent
    {
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZResponseEvent_Complete(IntPtr obj, ZResultCode result);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZResponseEvent_WaitComplete(IntPtr obj);


        public ZResponseEvent(IntPtr obj) : base(obj) {}
        public ZResponseEvent() {}

        public override void Dispose()
        {
            if (_obj != IntPtr.Zero)
            {
                // Disposing an event completes it as CANCELLED, and the result code is ignored so
                // that Dispose itself cannot throw here.
                NZResponseEvent_Complete(_obj, ZResultCode.CANCELLED);
            }
            base.Dispose();
        }

        public virtual void Complete()
        {
            Complete(ZResultCode.OK);
        }

        public virtual void Complete(ZResultCode result)
        {
            // With no native handle, completing does nothing instead of throwing.
            if (_obj != IntPtr.Zero)
            {
                ZResultCode code = NZResponseEvent_Complete(_obj, result);
                if (code != ZResultCode.OK)
                {
                    throw new ZException(code, "{0}.Complete({1})", this, result);
                }
            }
        }

        public virtual void Cancel()
        {
            Complete(ZResultCode.CANCELLED);
        }

        public ZResultCode WaitComplete()
        {
            return NZResponseEvent_WaitComplete(_obj);
        }
    }
}
