using ZAP.Core;
using ZAP.Utils;
using Products.Settings;

namespace Valrolio.Settings
{
	/// <summary>
	/// Confirm node for the device tour, where "No" is listed first.
	/// </summary>
	public class ValrolioSetDeviceFeatures : SettingsNodeBoolCautiousWS
	{
		public ValrolioSetDeviceFeatures()
		{
			Choices.Bracket(IndexTrueOnYes).Label = ValrolioSettingsStrings.YesShowOverview;
			Choices.Bracket(IndexFalseOffNo).Label = ValrolioSettingsStrings.NoGoBack;
		}

		public override bool Enabled
		{
		    // Always reads as false, so the node never shows as switched on.
		    get { return false;}
            set { 
                if (value) { // yes! show me!
					// NOTE: DO NOT Pop and Clear the current settings stack here...
					// the Excursion won't work properly.
                    ZAlertManager.Instance.ShowAlert(new Valrolio.DeviceTour.ValrolioDeviceTourAlertArgs());
                } else { // no, go back
                    // Declining leaves this page by popping it from the settings stack.
                    ValrolioSettingsNavigation.Instance.PageStack.Pop();
                }
            }
		}

		public override ZString Status
		{
			get { return StaticStatus; }
		}

	}
}
