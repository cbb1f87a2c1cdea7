/*
 * Event object that only carries the ZWiFiAccessPoint handed to its constructor.
 */
namespace Products.Gizmos
{
	using ZAP;
	using ZAP.Core;
	using ZAP.Network;

	public class HiddenNetworkPromptEvent : ZEvent
	{
		public ZWiFiAccessPoint AccessPoint;

		public HiddenNetworkPromptEvent (ZWiFiAccessPoint ap)
		{
			AccessPoint = ap;
		}
	}
}
