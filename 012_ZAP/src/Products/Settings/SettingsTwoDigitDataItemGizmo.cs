/*
 * Shows a SettingsRange value either as one full-width text or as separate tens and ones digits,
 * toggling visibility so that only one form is shown.
 */
using ZAP.Core;
using ZAP.Gizmos;

namespace Products.Settings
{
	public class SettingsTwoDigitDataItemGizmo : DataItemGizmo
	{
		public TextGizmo DigitTens;
		public TextGizmo DigitOnes;
		public TextGizmo FullWidth;

		public SettingsTwoDigitDataItemGizmo()
		{
		}

		public override void HandleModelUpdate()
		{            
			int value = ((SettingsRange)Model).Value;           

			// A value of 0 shows "Off". Values below 10, including negatives, and exactly 100 use
			// the full-width text.
			if (value == 0)
			{
				DigitsVisible(false);
				FullWidth.Text = new ZString("Off");
			}
			else if (value < 10)
			{
				DigitsVisible(false);
				FullWidth.Text = new ZString(value);
			}
			else if (value == 100)
			{
				DigitsVisible(false);
				FullWidth.Text = new ZString(value);
			}
			else
			{
				// Every other value lands here, so 47 shows "4" and "7".
				DigitsVisible(true);
				DigitTens.Text = new ZString(value / 10);
				DigitOnes.Text = new ZString(value % 10);
			}
		}

		private void DigitsVisible(bool b)
		{
			DigitTens.Visible = b;
			DigitOnes.Visible = b;
			FullWidth.Visible = !b;
		}
	}
}
