/*
 * Offers a list of one-shot network maintenance actions. Choosing an entry runs its action at once
 * rather than storing a setting.
 */
using ZAP.Core;
using ZAP.Device;
using ZAP.Network;
using ZAP.Service;
using System.Runtime.InteropServices;

namespace Products.Settings
{
    public class SetNetworkTools : SettingsNodeChoice
    {
        public SetNetworkTools()
        {
            AutoSizeChoices = true;
            PopAfterAction = false;
            // The order of these entries must match the case numbers in the Chosen setter, because
            // the index is the only link between a label and its action.
            Choices.Add(new SettingsChoice("Ping Service"));
            Choices.Add(new SettingsChoice("Register Device"));
            Choices.Add(new SettingsChoice("Reset Bulletins"));
            Choices.Add(new SettingsChoice("Delete Cookies"));
        }

        public override int Chosen
        {
            get
            {
                return Choices.SelectedIndex;
            }
            set
            {
                // Indexes without a case fall through to default and do nothing.
                switch (value)
                {
                    case 0:
                        ZServiceManager.Instance.PingService();
                        break;
                    case 1:
                        ZServiceManager.Instance.RegisterDevice();
                        break;
                    case 2:
                        ZBulletinManager.ResetBulletins();
                        break;
                    case 3:
                        NZCookieJar_DeleteAll();
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// __Internal binds to a native function linked into the app itself rather than to a
        /// separate library.
        /// </summary>
        [DllImport("__Internal", EntryPoint = "NZCookieJar_DeleteAll", CharSet = CharSet.Ansi)]
        private static extern void NZCookieJar_DeleteAll();
    }
}
