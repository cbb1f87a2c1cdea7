/*
 * Slider page with a detail text, a SettingsSliderGizmo drawn with the full and empty progress
 * images, and a large centred percentage readout that shows ValrolioSettingsStrings.Off at 0. The
 * page hands each part to its inherited Detail, Slider and SliderText slots before attaching them.
 */
using ZAP.Gizmos;

using Products.Settings;

using Valrolio.Gizmos;

namespace Valrolio.Settings
{
	public class ValrolioSettingsSliderPage : ValrolioSettingsPageGizmo
	{
		public readonly TextGizmo theDetail;
		public readonly SettingsPercentDataItemGizmo_0 theSliderText;
		public readonly SettingsSliderGizmo theSlider;
		public ValrolioSettingsSliderPage()
		{
			theDetail = new TextGizmo();
			theSliderText = new global::Valrolio.Settings.ValrolioSettingsSliderPage.SettingsPercentDataItemGizmo_0();
			theSlider = new SettingsSliderGizmo();
			Title2 = PageTitle;
			Detail = theDetail;
			Slider = theSlider;
			SliderText = theSliderText;
			theDetail.Bounds = ValrolioSettingsStyles.DetailBounds;
			theDetail.Style = ValrolioSettingsStyles.DetailStyle;
			// The slider track sits at x 10, y 33, and is 550 wide and 15 high, with no margin.
			theSlider.Bounds = _z02;
			theSlider.BelowImage = ValrolioStyles.ProgressFull;
			theSlider.AboveImage = ValrolioStyles.ProgressEmpty;
			theSlider.Margin = 0;
			theDetail.AttachTo(this);
			theSliderText.AttachTo(this);
			theSlider.AttachTo(this);
		}
		public sealed class SettingsPercentDataItemGizmo_0 : SettingsPercentDataItemGizmo
		{
			public readonly TextGizmo full;
			public SettingsPercentDataItemGizmo_0()
			{
				full = new TextGizmo();
				// FullWidth is assigned in the constructor because HandleModelUpdate writes to it
				// on every model update.
				FullWidth = full;
				// The readout band starts at y 228 and spans the 580 width, and its text fills the
				// band at size 40.
				Bounds = _z04;
				Visible = true;
				OffText = ValrolioSettingsStrings.Off;
				full.Bounds = _z06;
				full.Align = global::ZAP.Graphics.ZAlign.Center;
				full.Size = 40;
				full.AttachTo(this);
			}
		}		
		private static readonly global::ZAP.Graphics.ZRectangle _z02 = new global::ZAP.Graphics.ZRectangle(10, 33, 550, 15);
		private static readonly global::ZAP.Graphics.ZRectangle _z04 = new global::ZAP.Graphics.ZRectangle(0, 228, 580, 48);
		private static readonly global::ZAP.Graphics.ZRectangle _z06 = new global::ZAP.Graphics.ZRectangle(0, 0, 580, 48);
	}
}
