using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Network;
using Products.Gizmos;
using ZAP.Utils;

namespace Valrolio.Gizmos
{
	/// <summary>
	/// This subclass configures and displays the unlock network alert.
	/// </summary>
	public class ValrolioNetworkListingAlertArgs : NetworkListingAlertArgs
	{
		/// <summary>
		/// Uses the shared overlay transition together with the Valrolio listing alert.
		/// </summary>
		public ValrolioNetworkListingAlertArgs() : base(typeof(Valrolio.Gizmos.PELVAVEL.NetworkListingAlert), ValrolioStyles.OverlayTransition)
		{
		}

		/// <summary>
		/// We only need to override this to provide a good data item (list row) for the network alert.
		/// </summary>
		/// <param name="ap">Access Point to wrap in a data item.</param>
		/// <returns>A constructed and initialized Valrolio.Gizmos.ValrolioAccessPointDataItem object.</returns>
        protected override AccessPointDataItem GetAccessPointDataItem(ZWiFiAccessPoint ap)
        {
            // Each access point is wrapped in an Valrolio row that keeps a reference to these
            // arguments.
            return new ValrolioAccessPointDataItem(ap, this);
        }
	}
}
