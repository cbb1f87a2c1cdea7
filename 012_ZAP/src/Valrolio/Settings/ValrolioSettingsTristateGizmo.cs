/*
 * Check-box form of the tristate switch: three overlapping image children for off, semi and on.
 * They are attached in the same order as the Selected values 0, 1 and 2 used by
 * SettingsTristateGizmo.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;

using Products.Settings;
using Valrolio.Gizmos;

namespace Valrolio.Settings
{
    public class ValrolioSettingsTristateGizmo : SettingsTristateGizmo
	{
		public readonly ImageGizmo theOffGizmo;
		public readonly ImageGizmo theSemiGizmo;
		public readonly ImageGizmo theOnGizmo;
		public ValrolioSettingsTristateGizmo()
		{
			theOffGizmo = new ImageGizmo();
			theSemiGizmo = new ImageGizmo();
			theOnGizmo = new ImageGizmo();
			Bounds = _z00;
			CrossFade = false;
			OffGizmo = theOffGizmo;
			SemiGizmo = theSemiGizmo;
			OnGizmo = theOnGizmo;
			theOffGizmo.Bounds = _z02;
			theOffGizmo.Image = ValrolioStyles.UncheckedIcon;
			theSemiGizmo.Bounds = _z02;
			// The semi state uses the unchecked icon, so it looks the same as off.
			theSemiGizmo.Image = ValrolioStyles.UncheckedIcon;
			theOnGizmo.Bounds = _z02;
			theOnGizmo.Image = ValrolioStyles.CheckedIcon;
			theOffGizmo.AttachTo(this);
			theSemiGizmo.AttachTo(this);
			theOnGizmo.AttachTo(this);
		}		
		private static readonly ZRectangle _z00 = new ZRectangle(17, 17, 47, 47);
		/// <summary>
		/// The children sit at -17 on each axis, the negative of the gizmo's own offset of 17, and
		/// keep the same 47 by 47 size.
		/// </summary>
		private static readonly ZRectangle _z02 = new ZRectangle(-17, -17, 47, 47);
	}
}
