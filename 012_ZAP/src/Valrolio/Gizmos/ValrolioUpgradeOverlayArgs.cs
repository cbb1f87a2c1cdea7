using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Network;
using Products.Gizmos;
using ZAP.Utils;

namespace Valrolio.Gizmos
{
	/// <summary>
	/// Constructs an alert that Valrolio shows when the user needs to allow an upgrade check.
	/// </summary>
	public class ValrolioUpgradeOverlayArgs : UpgradeOverlayArgs
	{
		public ValrolioUpgradeOverlayArgs() : base(typeof(Valrolio.Gizmos.PELVAVEL.ValrolioUpgradeOverlay), ValrolioStyles.OverlayTransition)
		{
		}
	}
}
