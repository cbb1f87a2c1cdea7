using WELROFEN.MediaProvider;
using ZAP.Core;
using ZAP.Device;
using ZAP.MediaProvider;
using ZAP.Mirror;
using ZAP.Network;
using ZAP.Service;
using ZAP.Utils;

namespace Products.Settings
{
    /// <summary>
    /// Visible when any of the enabling registry keys is set to something other than "0", or when
    /// running on win32, but always hidden while ZUIMonkey is live.
    /// </summary>
    public class SetDebugMenu : SettingsNode,ISettingsConditionallyVisible
    {
        // Determine what the developer's hardware looks like
        private readonly ZString sDebugMenuEnableKeyPtool = "system.parameters.debugmenu";
        private readonly ZString sDebugMenuEnableKeyZapconfig = "ZAP.Config.enabledebugmenu";
        private readonly ZString sDebugMenuEnableKeyOblavan = "OBLAVAN.DebugMenu";
        private readonly ZString sDebugMenuDisableValue = "0";
        private readonly ZString sWin32 = "win32";

        public bool NodeCanBeShown
        {
            get
            {
                var developmentDevice = false;   // usually requires a pTool
                var zapConfigEnable = false;     // see ZAP.Config.xml
                var oblavanDebug = ZRegistry.Instance.Get(sDebugMenuEnableKeyOblavan, sDebugMenuDisableValue) != sDebugMenuDisableValue;
                var isWin32 = ZDevice.Device.Platform == sWin32; // development device

                // The ptool and config keys count only in dev mode; the OBLAVAN key and win32 check
                // apply on any device.
                if (ZDevice.Device.InDevMode)
                {
                    developmentDevice = ZRegistry.Instance.Get(sDebugMenuEnableKeyPtool, sDebugMenuDisableValue) != sDebugMenuDisableValue;
                    zapConfigEnable = ZRegistry.Instance.Get(sDebugMenuEnableKeyZapconfig, sDebugMenuDisableValue) != sDebugMenuDisableValue;
                }

                // ZUIMonkey being live overrides every enabling condition.
                return (developmentDevice || zapConfigEnable || oblavanDebug || isWin32) && !ZUIMonkey.Instance.Live;
            }
        }
    }
}
