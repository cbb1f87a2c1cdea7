/*
 * Slider setting for the percentage of storage reserved for mix lists, capped at 90. Action
 * neither commits nor closes the page on its own. Raising the value first asks for confirmation
 * through an alert, while lowering or keeping it commits at once. Both paths end by popping the
 * settings page.
 */
using ZAP.Core;
using Products.Gizmos;
using ZAP.Utils;

namespace Valrolio.Settings
{

public class ValrolioSetMixesRecommendations : ValrolioSettingsNodeRangeWS
{
	public ValrolioSetMixesRecommendations()
	{
		// Both flags are off because ConfirmValue and the alert handler commit the value and pop
		// the page themselves.
		ImmediateAction = false;
		PopAfterAction = false;
		Range.Max	= 90;
		Range.Value	= Toolbox.ValrolioStoragePolicy.Instance.MixListStoragePercent;
	}

	public override ZString Status
	{
		get 
		{
			int percent = Toolbox.ValrolioStoragePolicy.Instance.MixListStoragePercent; 
			// A stored 25 reads as the reserve label, then "25%", then the of-memory label.
			if (percent == 0)
				return ValrolioSettingsStrings.MixesNoMemory;
			return ZString.Format("{0} {1}% {2}", 
									ValrolioSettingsStrings.MixesReserve,
									percent,
									ValrolioSettingsStrings.MixesOfMemory);
		}
	}

	public override void Action()
	{
		ConfirmValue();
	}

	void ConfirmValue()
	{	
		// Example: with 20 stored, a slider value of 40 shows the alert, while a slider value of
		// 10 stores 10 immediately.
		if( Range.Value > Toolbox.ValrolioStoragePolicy.Instance.MixListStoragePercent )
		{
			MessageAlertArgs msgArgs = new MessageAlertArgs();
			msgArgs.Title = ValrolioSettingsStrings.MixesAlertTitle;
			msgArgs.Message = ValrolioSettingsStrings.MixesAlertMessage;
			msgArgs.AddOption(new AlertOption (ValrolioSettingsStrings.MixesAlertOk, ZAlertResult.OK));
			msgArgs.AddOption(new AlertOption (ValrolioSettingsStrings.MixesAlertCancel, ZAlertResult.Cancel));
			msgArgs.OnResponse += new ZAlertArgs.ResponseDelegate(HandleConfirmAlertResponse);
			ZAlertManager.Instance.ShowAlert( msgArgs );
		}
		else
		{	// OK, use the new value
			Toolbox.ValrolioStoragePolicy.Instance.MixListStoragePercent = Range.Value;
			ValrolioSettingsNavigation.Instance.PageStack.Pop();
		}
	}
	
	public void HandleConfirmAlertResponse(ZAlertArgs args, ZAlertResult result)
	{
		if (result == ZAlertResult.OK)
		{	// Increase the value
			Toolbox.ValrolioStoragePolicy.Instance.MixListStoragePercent = Range.Value;
		}
		else
		{	// set the slider back
			// On cancel the slider goes back to the stored value, for example from 40 to 20, so
			// the page does not show a number that was never committed.
			Range.Value = Toolbox.ValrolioStoragePolicy.Instance.MixListStoragePercent;
			if (Page != null && Page.Slider != null)
			{	Page.Slider.Number = Range.Value;
			}
		}
		ValrolioSettingsNavigation.Instance.PageStack.Pop();
	}
}

}
