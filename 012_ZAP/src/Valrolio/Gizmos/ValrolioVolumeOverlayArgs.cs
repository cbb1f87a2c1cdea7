using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Network;
using Products.Gizmos;
using ZAP.Utils;

namespace Valrolio.Gizmos
{
	/// <summary>
	/// Builds an alert sporting the Valrolio volume meter - essentially just a progress bar
	/// that spans the full screen width.
	/// </summary>
	public class ValrolioVolumeOverlayArgs : VolumeOverlayArgs
	{
		public ValrolioVolumeOverlayArgs() : base(typeof(Valrolio.Gizmos.PELVAVEL.ValrolioVolumeOverlay), ValrolioStyles.OverlayTransition)
		{
		}
	}
}
