/*
 * Wi-Fi access point list item whose overridden lock icon comes from ValrolioStyles; the
 * constructor passes the access point and alert arguments straight to the base class.
 */
using Products.Gizmos;

using ZAP.Graphics;
using ZAP.Network;

namespace Valrolio.Gizmos {
    public class ValrolioAccessPointDataItem : AccessPointDataItem {
        public ValrolioAccessPointDataItem(ZWiFiAccessPoint ap, NetworkListingAlertArgs args)
                : base(ap, args) {
        }

        protected override ZImage GetLockIcon() {
            return ValrolioStyles.LockIcon;
        }
    }
}
