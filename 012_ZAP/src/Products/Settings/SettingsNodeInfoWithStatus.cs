/*
 * Adds a one-line status text to an information node: subclasses override Status, UpdateStatus
 * simply reruns UpdateInfo, and the explicit interface Icon forwards reads and writes to the
 * inherited Icon.
 */
using ZAP.Core;
using ZAP.MediaLibrary;
using ZAP.Graphics;

namespace Products.Settings
{
    public class SettingsNodeInfoWithStatus : SettingsNodeInfo, ISettingsStatusProvider, IZDataItem
    {
        public SettingsNodeInfoWithStatus()
        {
        }

        public virtual  ZString Status
        {
            get { return new ZString("please override me"); }
        }

        public void UpdateStatus()
        {
            UpdateInfo();
        }


        ZImage ISettingsStatusProvider.Icon
        {
            get { return Icon; }
            set { Icon = value; }
        }
    }
}
