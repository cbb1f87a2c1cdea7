/*
 * Supplies the device-specific pieces for the base NetworkSetupListener. Each override returns
 * either a new alert-arguments object or a string from NetworkSetupListenerStrings. Most alert
 * arguments use the Valrolio subclasses, while the message alert and the credentials alert use the
 * plain types. Every factory method builds a new object on each call, so no state is shared
 * between alerts.
 */
using ZAP.Core;
using ZAP.Device;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.Network;
using ZAP.Utils;

using Products.Gizmos;
using Valrolio.Gizmos;
using Valrolio.Gizmos.PELVAVEL;

namespace UIManager
{
	using ZString = ZAP.Core.ZString;

	public class ValrolioNetworkSetupListener: NetworkSetupListener
	{
		public ValrolioNetworkSetupListener()
		{
		}

		override protected PleaseWaitOverlayArgs GetPleaseWaitArgs()
		{
			PleaseWaitOverlayArgs alert  =   new ValrolioPleaseWaitOverlayArgs();
			// Sets Back as the cancel button for the please-wait alert, the only alert arguments
			// here that are given a button.
			alert.CancelButton = ZButton.Back;
			return alert;
		}

		override protected MessageAlertArgs GetMessageAlertArgs()
		{
			return new MessageAlertArgs();
		}

		override protected EssidEntryAlertArgs GetEssidEntryArgs()
		{
			return new ValrolioEssidEntryAlertArgs();
		}

		override protected NetworkListingAlertArgs GetNetworkListingArgs()
		{
			return new ValrolioNetworkListingAlertArgs();
		}

		override protected NetworkCredentialsAlertArgs GetNetworkCredentialsArgs()
		{
			// Unlike the other factories, this one passes the presentation type
			// NetworkCredentialsAlert in explicitly.
			return new NetworkCredentialsAlertArgs( typeof( NetworkCredentialsAlert ));
		}

		override protected NetworkKeyAlertArgs GetNetworkKeyArgs()
		{
			return new ValrolioNetworkKeyAlertArgs();
		}

		//===============================================
		override protected ZString GetPleaseWaitMsg()
		{
			return NetworkSetupListenerStrings.PleaseWait;
		}

		override protected ZString GetFindingNetworksMsg()
		{
			return NetworkSetupListenerStrings.PleaseWaitFindingNetworks;
		}

		/// <summary>
		/// This and the other Format getters return format strings rather than finished messages;
		/// filling them in is left to the caller.
		/// </summary>
		override protected ZString GetConnectingFormat()
		{
			return NetworkSetupListenerStrings.ConnectingFormat;
		}

		override protected ZString GetAuthorizingFormat()
		{
			return NetworkSetupListenerStrings.AuthorizingFormat;
		}

		override protected ZString GetCheckingFormat()
		{
			return NetworkSetupListenerStrings.CheckingFormat;
		}

		override protected ZString GetConnectedFormat()
		{
			return NetworkSetupListenerStrings.ConnectedFormat;
		}

		override protected ZString GetCancelingMsg()
		{
			return NetworkSetupListenerStrings.Canceling;
		}

		override protected ZString GetFailedConnectionAlertTitle()
		{
			return NetworkSetupListenerStrings.FailedConnectionAlertTitle;
		}

		override protected ZString GetFailedConnectionAlertFormat()
		{
			return NetworkSetupListenerStrings.FailedConnectionAlertFormat;
		}

		override protected ZString GetRetryMsg()
		{
			return NetworkSetupListenerStrings.Retry;
		}

		override protected ZString GetChooseNetworkMsg()
		{
			return NetworkSetupListenerStrings.ChooseNetwork;
		}

		override protected ZString GetCancelConnectMsg()
		{
			return NetworkSetupListenerStrings.CancelConnect;
		}

		override protected ZString GetTurnOffFlightModeAlertTitle()
		{
			return NetworkSetupListenerStrings.TurnOffFlightModeAlertTitle;
		}

		override protected ZString GetTurnOffFlightModeAlertMsg()
		{
			return NetworkSetupListenerStrings.TurnOffFlightModeAlertMsg;
		}

		override protected ZString GetTurnOffFlightModeMsg()
		{
			return NetworkSetupListenerStrings.TurnOffFlightModeMsg;
		}

		override protected ZString GetNoNetworksAlertTitle()
		{
			return NetworkSetupListenerStrings.NoNetworksAlertTitle;
		}

		override protected ZString GetNoNetworksAlertMsg()
		{
			return NetworkSetupListenerStrings.NoNetworksAlertMessage;
		}

		override protected ZString GetGoBackMsg()
		{
			return NetworkSetupListenerStrings.GoBack;
		}

		/// <summary>
		/// Maps a setup status to an icon loaded from the application assets: an exiting arrow for
		/// Cancelled and a checkmark for Connected.
		/// </summary>
		override protected ZImage GetStatusIcon( ZWiFiSetupStatus status )
		{
			ZImage icon  =   null;
			switch ( status )
			{
			case ZWiFiSetupStatus.Cancelled:
				icon = new ZImage( "asset:/System/WiFiSetup/ExitingArrow.png" );
				break;
			case ZWiFiSetupStatus.Connected:
				icon = new ZImage( "asset:/System/WiFiSetup/AssignedCheckmark.png" );
				break;
			}
			// Every other status leaves icon null, so callers must accept a missing image.
			return icon;
		}
	}
}
