/*
 * On/off node that reads Wi-Fi certification mode from ZNetworkManager and changes it only by
 * distributing a WiFiCertModeEvent.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.Network;

namespace Valrolio.Settings
{
	public class ValrolioSetWifiCertMode : ValrolioSettingsNodeOnOffWS
	{
		public ValrolioSetWifiCertMode() : base()
		{
		}
		
        public override bool Enabled
		{
			get
			{
				return ZNetworkManager.Instance.IsWifiCertificationModeEnabled();				
			}
			
			set
			{
				// Both branches send the event carrying the new value; nothing is set directly
				// here.
				if (value) {
					ZEventDistributor.Instance.DistributeEvent (new WiFiCertModeEvent (true));				
				}
				else {
					ZEventDistributor.Instance.DistributeEvent (new WiFiCertModeEvent (false));
				}
			}
		}
	}
}
