/*
 * Carries an FM transmitter enabled state; unlike the native-backed events, it is built from a
 * bool by ZFMTransmitter's polling watcher.
 */
using ZAP.Core;

namespace ZAP.Device
{
    public class ZDockFMXmitStatusChangeEvent : ZEvent
    {
        private static readonly ZString fmStatusField = (ZString)"enabled";

        public readonly bool FMStatus;

        public ZDockFMXmitStatusChangeEvent(bool status)
        {
            FMStatus = status;
        }
    }
}
