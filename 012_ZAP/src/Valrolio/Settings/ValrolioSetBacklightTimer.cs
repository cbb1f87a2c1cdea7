/*
 * Offers four fixed backlight dim timeouts and maps the selected one to and from the power
 * manager's user-selected timeout.
 */
using ZAP.Core;
using ZAP.Device;

using Products.Settings;

namespace Valrolio.Settings
{
    public class ValrolioSetBacklightTimer : ValrolioSettingsNodeChoiceShortWS
    {        
        public ValrolioSetBacklightTimer()
        {
            // Populate our choices list.
            Choices.Add(new SettingsChoice(ValrolioSettingsStrings.Seconds5,  5000));
            Choices.Add(new SettingsChoice(ValrolioSettingsStrings.Seconds10, 10000));
            Choices.Add(new SettingsChoice(ValrolioSettingsStrings.Seconds30, 30000));
            Choices.Add(new SettingsChoice(ValrolioSettingsStrings.Seconds60, 60000));
            
            SyncChoices();
        }

		// Return the array index of the currently selected Timer.
		public override int Chosen
		{
			get
			{
                int current = Valrolio.Toolbox.PowerManagement.Instance.BacklightDimTimeoutUserSelected;
                // Linear search for the choice whose value equals the current timeout: a current
                // 10000 yields index 1, and a timeout not in the list yields -1.
                for (int i=0; i < Choices.Count; i++)
                {
                    if (Choices.Bracket(i).Value == current) { return i; }
                }                    
                // if not already selected, return unknown
				return -1;
			}
			
			set 
			{
				// The assigned index is not used; the value comes from the selected choice, so the
				// selection must already be updated before this setter runs.
				Valrolio.Toolbox.PowerManagement.Instance.BacklightDimTimeoutUserSelected = Choices.SelectedChoice.Value;
			}
		}
    }
}
