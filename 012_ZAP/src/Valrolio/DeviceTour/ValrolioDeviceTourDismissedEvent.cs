/*
 * Event the Valrolio tour gizmo posts, with time 0, on Disapparate.
 */
using ZAP.Core;

namespace Valrolio.DeviceTour
{
    public class ValrolioDeviceTourDismissedEvent : ZEvent
    {
        public ValrolioDeviceTourDismissedEvent(long time) : base(time)
        {
        }
    }
}
