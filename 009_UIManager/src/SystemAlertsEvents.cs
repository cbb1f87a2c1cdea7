/*
 * Event types for the user interface. Two carry the ZWiFiSetup whose key entry or provider
 * credentials should be shown, and the third carries no data beyond its type.
 */
using Valrolio.Gizmos;
using Valrolio.Gizmos.PELVAVEL;
using Valrolio.MediaConductor;
using Valrolio.Toolbox;
using ZAP.Core;
using ZAP.Device;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.MediaPlayer;
using ZAP.Network;
using ZAP.Utils;

namespace UIManager
{
	//=========================================================
	public class WiFiShowKeyEntryEvent : ZEvent
	{
		public readonly ZWiFiSetup Setup;

		public
		WiFiShowKeyEntryEvent( ZWiFiSetup setup )
		{
			Setup = setup;
		}
	}

	public class WiFiShowProviderCredentialsEvent : ZEvent
	{
		public readonly ZWiFiSetup Setup;

		public
		WiFiShowProviderCredentialsEvent( ZWiFiSetup setup )
		{
			Setup = setup;
		}
	}

	public class ShowRequestAddedOverlayEvent : ZEvent
	{
		public
		ShowRequestAddedOverlayEvent()
		{
		}
	}
}
