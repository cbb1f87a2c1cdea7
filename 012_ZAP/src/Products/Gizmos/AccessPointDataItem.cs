/*
 * Wraps a WiFi access point as a list item labelled with its ESSID. It supplies a type icon and a
 * signal-strength icon for display. The static Connect acts on an item the user picked and then
 * dismisses the network listing alert it came from. AccessPointItem is a separate plain holder of
 * a name, a title and an access point.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Network;
using ZAP.Utils;

namespace Products.Gizmos
{
public class AccessPointDataItem : ZDataItem
{
	public AccessPointDataItem( ZWiFiAccessPoint ap, NetworkListingAlertArgs args )
	{
		accessPoint = ap;
		this.args = args;
		Label = accessPoint.ESSID;
	}

	ZWiFiAccessPoint accessPoint;
	NetworkListingAlertArgs args;

	public ZWiFiAccessPoint AccessPoint
	{
		get
		{
			return accessPoint;
		}
	}

	/// <summary>
	/// An access point that cannot be connected, or that uses any cipher other than Clear, gets the
	/// lock icon. An open access point with a provider gets the provider's logo if it has one. In
	/// every other case the result is null.
	/// </summary>
	public ZImage TypeImage
	{
		get
		{
			ZImage icon = null;

			if (! accessPoint.CanConnect)
			{
				icon = GetLockIcon();
			}
			else if (accessPoint.Cipher != ZWiFiCipher.Clear)
			{
				icon = GetLockIcon();
			}
			else if (accessPoint.Provider != null)
			{
				ZString providerLogoUri = ZNetworkProvider.Instance.GetIconUri( accessPoint.Provider, false );
				if (providerLogoUri != null)
					icon = new ZImage(providerLogoUri);
			}

			return icon;
		}
	}

	public ZImage StrengthImage
	{
		get
		{
			ZImage icon = null;

			if (!accessPoint.CanConnect)
			{
				icon = new ZImage("asset:/System/Wireless/InaccessibleIcon.png");
			}
			else
			{
				// The signal is sorted into five bands 20 wide. For example, a signal of 45 fails
				// the tests for below 20 and below 40 and passes the test for below 60, so it
				// shows WirelessSignalStrength3.
				int s = accessPoint.Signal;
				if (s < 20)
				{
					icon = new ZImage("asset:/System/Wireless/WirelessSignalStrength1.png");
				}
				else if (s < 40)
				{
					icon = new ZImage("asset:/System/Wireless/WirelessSignalStrength2.png");
				}
				else if (s < 60)
				{
					icon = new ZImage("asset:/System/Wireless/WirelessSignalStrength3.png");
				}
				else if (s < 80)
				{
					icon = new ZImage("asset:/System/Wireless/WirelessSignalStrength4.png");
				}
				else
				{
					icon = new ZImage("asset:/System/Wireless/WirelessSignalStrength5.png");
				}
			}
			return icon;
		}
	}

	public static void Connect(AccessPointDataItem dataItem)
	{
		ZWiFiSetup setup = ZWiFiSetup.Instance;
		ZWiFiAccessPoint ap = dataItem.accessPoint;
	  
		// An access point that cannot be connected cancels setup, and the alert is dismissed with
		// Cancel.
		if (! ap.CanConnect)
		{
			ZAlertManager.Instance.DismissAlert(dataItem.args,
				ZAlertResult.Cancel);
			setup.Cancel();
		}
		else if (ap.ESSID == ZStrings.Empty)
		{
			ZContext.Context.PostEvent(new HiddenNetworkPromptEvent(ap));
			ZAlertManager.Instance.DismissAlert(dataItem.args,
				ZAlertResult.OK);
		}
		else 
		{
			// A matching saved network supplies the configuration. The key prompt appears only for
			// an encrypted access point with no saved match. All other cases connect directly.
			ZWiFiNetwork privateNetDescriptor = ZWiFiSetup.GetPreferredNetworks().Match(ap);
			if (privateNetDescriptor != null)
			{
				ap.Configure(privateNetDescriptor);
			}
			if ((ap.Cipher != ZWiFiCipher.Clear ) && (privateNetDescriptor == null))
			{
				ZEventDistributor.Instance.DistributeEvent(new NetworkKeyPromptEvent(ap));
			}
			else
			{
				setup.Connect(ap);
			}
			ZAlertManager.Instance.DismissAlert(dataItem.args,
				ZAlertResult.OK);
		}
	}

	/// <summary>
	/// The base class has no lock image and returns null, so subclasses supply one by overriding
	/// this method.
	/// </summary>
	protected virtual ZImage GetLockIcon()
	{
		return null;
	}
}

public class AccessPointItem
{
	ZString name;
	ZString title;
	ZWiFiAccessPoint accessPoint;

	public AccessPointItem(ZString name, ZString title, ZWiFiAccessPoint ap)
	{
		this.name = name;
		this.title = title;
		this.accessPoint = ap;
	}

	public ZString Name
	{
		get
		{
			return name;
		}
		set
		{
			name = value;
		}
	}

	public ZString Title
	{
		get
		{
			return title;
		}
		set
		{
			title = value;
		}
	}

	public ZWiFiAccessPoint AccessPoint
	{
		get
		{
			return accessPoint;
		}
		set
		{
			accessPoint = value;
		}
	}

	/// <summary>
	/// The display text is the title, not the name.
	/// </summary>
	public override string ToString()
	{
		return title.ToString();
	}
}
}
