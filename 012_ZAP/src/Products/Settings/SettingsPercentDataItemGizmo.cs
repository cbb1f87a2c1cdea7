/*
 * Shows a SettingsRange value in FullWidth as a percentage, so 35 shows as "35%", or shows OffText
 * ("Off" unless replaced) when the value is 0. FullWidth must be assigned before any update.
 */
using ZAP.Core;
using ZAP.Gizmos;

namespace Products.Settings
{
	public class SettingsPercentDataItemGizmo : DataItemGizmo
	{
		public TextGizmo FullWidth;

		public SettingsPercentDataItemGizmo()
		{
		}

		public ZString OffText
		{
			set
			{
				offText = value;
			}
			get
			{
				return offText;
			}
		}

		public override void HandleModelUpdate()
		{
			int value = ((SettingsRange)Model).Value;

			if (value == 0)
				FullWidth.Text = OffText;
			else
				FullWidth.Text = (ZString)(value + "%");
		}

		private ZString offText = (ZString)"Off";
	}
}
