/*
 * Settings page holding only a detail text gizmo, placed and styled with the shared
 * ValrolioSettingsStyles detail bounds and style.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;

using Products.Settings;
using Valrolio.Gizmos;
namespace Valrolio.Settings
{
	public class ValrolioSettingsTextPage : ValrolioSettingsPageGizmo
	{
		public readonly TextGizmo theDetail;
		public ValrolioSettingsTextPage()
		{
			theDetail = new TextGizmo();
			Title2 = PageTitle;
			Detail = theDetail;
			theDetail.Bounds = ValrolioSettingsStyles.DetailBounds;
			theDetail.Style = ValrolioSettingsStyles.DetailStyle;
			theDetail.AttachTo(this);
		}
	}
}
