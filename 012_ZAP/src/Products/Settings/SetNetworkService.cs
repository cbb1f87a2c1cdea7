/*
 * Lets a developer pick which network service the device uses. The constructor fills the list
 * once: a fixed Default entry at index 0, then one entry per ZAP.Config.service* registry key,
 * with the entry matching the current default service preselected. Setting Chosen hands the picked
 * pair of service names to ZServiceManager. The page is visible on win32, with the OBLAVAN flag,
 * or with the ptool flag in dev mode.
 */
using System;
using ZAP.Core;
using ZAP.Device;
using ZAP.Network;
using ZAP.Service;
using ZAP.Utils;

namespace Products.Settings
{
    /// <summary>
    /// A choice entry that carries the default and emergency service values parsed from one
    /// registry entry, so Chosen can pass both to the service manager.
    /// </summary>
    public class SettingsNetworkServiceChoice : SettingsChoice
    {
        private ZString defaultService;
        public ZString DefaultService
        {
            get { return defaultService; }
            set { defaultService = value; }
        }
        private ZString emergencyService;
        public ZString EmergencyService { get { return emergencyService; } set { emergencyService = value; } }
    }

    public class SetNetworkService : SettingsNodeChoiceWithStatus,ISettingsConditionallyVisible
    {
        // Determine what the developer's hardware looks like
        private readonly ZString sDebugServiceMenuEnableKeyPtool = "system.parameters.debugservicemenu";
        private readonly ZString sDebugServiceMenuEnableKeyOblavan = "OBLAVAN.DebugServiceMenu";
        private readonly ZString sDebugMenuDisableValue = "0";
        private readonly ZString sWin32 = "win32";

        public SetNetworkService()
        {
            AutoSizeChoices = true;

            InitChoices();
        }

        public override int Chosen
        {
            get { return Choices.SelectedIndex; }
            set 
            {
                // Index 0 is the Default entry and passes nulls for both services. Indexes outside
                // the list are ignored.
                if (value == 0)
                {
                    ZServiceManager.Instance.SetDefaultService(null, null);
                }
                else if (value > 0 && value < Choices.Count)
                {
                    // Entries that are not SettingsNetworkServiceChoice are skipped. For the
                    // others, the service is set first and then pinged.
                    SettingsNetworkServiceChoice c = Choices[value] as SettingsNetworkServiceChoice;
                    if (c != null)
                    {
                        ZServiceManager.Instance.SetDefaultService(c.DefaultService,c.EmergencyService);
                        ZServiceManager.Instance.PingService();
                    }
                }
            }
        }

        public bool NodeCanBeShown
        {
            get
            {
                var developmentDevice = false;   // usually requires a pTool
                var oblavanDebug = ZRegistry.Instance.Get(sDebugServiceMenuEnableKeyOblavan, sDebugMenuDisableValue) != sDebugMenuDisableValue;
                var isWin32 = ZDevice.Device.Platform == sWin32; // development device

                if (ZDevice.Device.InDevMode)
                {
                    developmentDevice = ZRegistry.Instance.Get(sDebugServiceMenuEnableKeyPtool, sDebugMenuDisableValue) != sDebugMenuDisableValue;
                }

                return developmentDevice || oblavanDebug || isWin32;
            }
        }

        /// <summary>
        /// Choices are appended without clearing, so each call adds another full set of entries.
        /// </summary>
        public void InitChoices()
        {
            ZRegistry registry = ZRegistry.Instance;
            ZString defaultService = ZServiceManager.Instance.DefaultService;

            Choices.Add(new SettingsChoice("Default"));
            Choices.Select(0);

            int i = 1;
            // Each matching value needs at least three semicolon-separated parts. For example,
            // Lab;svcA;svcB gives label Lab, default svcA and emergency svcB.
            foreach (ZString key in registry.Keys("ZAP.Config.service*"))
            {
                ZString serviceString = registry.Get(key);
                ZString[] serviceParts = serviceString.Split(';');

                SettingsNetworkServiceChoice choice = new SettingsNetworkServiceChoice();
                choice.Label = serviceParts[0];
                choice.DefaultService = serviceParts[1];
                choice.EmergencyService = serviceParts[2];

                Choices.Add(choice);

                // i is the list index of the entry just added. If several entries match, the last
                // one stays selected; if none match, Default stays selected.
                if (defaultService == choice.DefaultService)
                {
                    Choices.Select(i);
                }

                ++i;
            }
        }
    }
}
