/*
 * Sends MixMaster debug messages to the verbose log, and formats them only when that log ID passes
 * its preflight check.
 */
using ZAP.Core;


namespace ZAP.MixMaster
{
    class ZMixMasterDebug : ZDebugString
    {
        public ZMixMasterDebug()
            : base((ZString)"MixMaster")
        {
        }


        public void Write(string fmt, params object[] args)
        {
            if (ZLog.LogPreflight(ZLog.ID.MixMaster_Verbose))
            {
                ZLog.Log(ZLog.ID.MixMaster_Verbose, string.Format(fmt, args));
            }
        }

    }


}
