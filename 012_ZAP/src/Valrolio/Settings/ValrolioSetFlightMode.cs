/*
 * On/off setting that toggles WiFi flight mode on the shared WiFi instance. Its status text is
 * chosen from the live flag on each read, so it reflects changes made elsewhere.
 */
using Products.Gizmos;
using ZAP.Core;
using ZAP.Network;

namespace Valrolio.Settings
{

public class ValrolioSetFlightMode : ValrolioSettingsNodeOnOffWS
{
	public ValrolioSetFlightMode()
	{
		AutoSizeChoices = true;
	}

	public override bool Enabled
	{
		get { return ZWiFi.Instance.FlightMode; }
		set { ZWiFi.Instance.FlightMode = value; }
	}

	public override ZString Status
	{
		get	{ return Enabled ? ValrolioSettingsStrings.FlightModeOn :
			   					ValrolioSettingsStrings.FlightModeOff; }
	}
}

}
