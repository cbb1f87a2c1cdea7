/*
 * Describes one alert request: where and how it is shown, whether it is system-wide or modal, its
 * priority within its layer, and a response event raised on each dismissal.
 */
using System;

namespace ZAP.Utils
{
    public class ZAlertArgs
    {
        public delegate void ResponseDelegate(ZAlertArgs args, ZAlertResult result);
        public event ResponseDelegate OnResponse;

        internal void CallResponse(ZAlertResult result)
        {
            if (OnResponse != null)
                OnResponse(this, result);
        }

        public Type Presentation;
        public int Layer = 1;
        public ZTransition Transition;
        public bool System;
        public bool Modal;
        public object Data;
        public int Priority;
    }
}
