/*
 * Builds the list model for a WiFi network listing alert, shown as a non-modal system alert on
 * layer 3 with priority 100. Assigning WiFiSetup rebuilds Model from the setup's access points.
 * Connectable named networks come first in scan order, then one hidden network, then named
 * networks that cannot be connected.
 */
using System;
using System.Collections;

using ZAP.Core;
using ZAP.Network;
using ZAP.Utils;

namespace Products.Gizmos
{
	public class NetworkListingAlertArgs : ZAlertArgs
	{
		public NetworkListingAlertArgs(Type presentation, ZTransition transition)
		{
			Presentation = presentation;
			Transition = transition;
			System = true;
			Modal = false;
			Layer = 3;
			Priority = 100;
		}

		public ZDataListArray Model;

		public ZWiFiSetup WiFiSetup
		{
			set
			{
				ArrayList secureAccessPoints = new ArrayList();
				AccessPointDataItem hiddenAccessPoint = null;

				Model = new ZDataListArray();

				foreach (ZWiFiAccessPoint ap in value.AccessPoints)
				{
					AccessPointDataItem dataItem = GetAccessPointDataItem(ap);
					// Only the last connectable hidden access point is kept. An access point that
					// cannot connect and has no name is dropped.
					if (ap.CanConnect && ap.ESSID != ZStrings.Empty)
					{
						Model.Add(dataItem);
					}
					else if (ap.CanConnect && ap.ESSID == ZStrings.Empty)
					{
						hiddenAccessPoint = dataItem;
					}
					else if (!ap.CanConnect && ap.ESSID != ZStrings.Empty)
					{
						secureAccessPoints.Add(dataItem);
					}
				}

				if (hiddenAccessPoint != null)
				{
					Model.Add(hiddenAccessPoint);
				}

				foreach (AccessPointDataItem dataItem in secureAccessPoints)
				{
					Model.Add(dataItem);
				}
			}
		}

		/// <summary>
		/// Subclasses can override this to supply their own item type.
		/// </summary>
		protected virtual AccessPointDataItem GetAccessPointDataItem(ZWiFiAccessPoint ap)
		{
			return new AccessPointDataItem(ap, this);
		}
	}
}
