/*
 * Exposes mirroring as an on/off setting. Reading reports on when either of two registry keys is
 * nonzero. Writing stores only the mirror key and then starts or stops ZMirror to match.
 */
using ZAP.Core;
using ZAP.Mirror;
using ZAP.Network;
using ZAP.Utils;
using ZAP.Device;

namespace Products.Settings
{
    public class SetMirrorMode : SettingsNodeOnOffWithStatus
    {
        public SetMirrorMode()
        {
        }


        public override bool Enabled
        {
            get
            {
                return ZRegistry.Instance.GetLong("mirror", 0) != 0 || ZRegistry.Instance.GetLong("system.parameters.mirror", 0) != 0;
            }
            set 
            {
                ZRegistry.Instance.SetLong("mirror", value ? 1 : 0);

                if (value)
                {
                    ZMirror.Start();
                }
                else
                {
                    ZMirror.Stop();
                }
            }

        }
    }
}
