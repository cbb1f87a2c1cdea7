/*
 * Drives the WiFi setup user interface. A listener subscribes to status changes of a shared WiFi
 * setup object and to network events. It turns each status into one of several alerts: a status
 * overlay, a network list, a key or network-name entry box, a credentials form or a message alert.
 * Each alert kind has one args field, and DismissOtherNetworkAlerts asks the alert manager to
 * close every other held alert before a new one is shown. HandleAlertResponse maps the user's
 * answer back into Connect, List or Cancel calls on the setup object and clears that field, so the
 * next show builds fresh args. The remaining classes supply alert argument types, a message alert
 * that performs its chosen option at most once, a text box with a blinking cursor and masked
 * secret text, and a timeout-aware alert gizmo.
 */
using System;
using ZAP.Core;
using ZAP.Utils;
using ZAP.Network;
using ZAP.Graphics;
using ZAP.Gizmos;

namespace Products.Gizmos
{
    /// <summary>
    /// Handles all of the WiFi state changes and pops up the correct screens to manage the state.
    /// </summary>
    public abstract class NetworkSetupListener : IZEventHandler, System.IDisposable
    {
        #region Member Variables
        /// <summary>
        /// Static, so it is shared by every listener instance. Start fills it from
        /// ZWiFiSetup.Instance before subscribing HandleWiFiSetup, and HandleEvent returns early
        /// while stopped, so handlers only read it after it has been set.
        /// </summary>
        private static ZWiFiSetup wifiSetup;
        /// <summary>
        /// Holds the exact delegate added to OnStatusChange so Stop can remove the same instance.
        /// It is null whenever no subscription is held.
        /// </summary>
        private ZWiFiSetup.StatusChangeDelegate statusChangeDelegate;
        /// <summary>
        /// Starts true so the constructor's call to Start performs the registration. Start and Stop
        /// both test it, so repeated calls to either do nothing.
        /// </summary>
        private bool stopped = true;
        /// <summary>
        /// Last key delivered by a NetworkKeyEvent. It is read only when the key entry is confirmed
        /// empty while certification mode is enabled.
        /// </summary>
        private ZString autoEntryNetworkKey = ZStrings.Empty;

        /// <summary>
        /// Each args field holds the alert of that kind currently built, or null.
        /// HandleAlertResponse sets a field back to null when its alert answers, and
        /// DismissOtherNetworkAlerts uses the non-null ones to decide what to close.
        /// </summary>
        private PleaseWaitOverlayArgs networkAlertArgs;
        private NetworkListingAlertArgs networkListingArgs;
        private MessageAlertArgs networkFailedArgs;
        private MessageAlertArgs turnOffFlightModeArgs;
        private MessageAlertArgs noNetworkArgs;
        private NetworkKeyAlertArgs networkKeyArgs;
        private EssidEntryAlertArgs essidEntryArgs;
        private NetworkCredentialsAlertArgs networkCredentialsArgs;
        #endregion

        #region To get strings or resources
        /// <summary>
        /// Factories for alert args. Each time a field is null, one call fills it, and
        /// HandleAlertResponse is then added to the returned object's OnResponse.
        /// </summary>
        protected abstract PleaseWaitOverlayArgs GetPleaseWaitArgs();
        protected abstract MessageAlertArgs GetMessageAlertArgs();
        protected abstract EssidEntryAlertArgs GetEssidEntryArgs();
        protected abstract NetworkListingAlertArgs GetNetworkListingArgs();
        protected abstract NetworkCredentialsAlertArgs GetNetworkCredentialsArgs();
        protected abstract NetworkKeyAlertArgs GetNetworkKeyArgs();
        protected abstract ZString GetPleaseWaitMsg();
        protected abstract ZString GetFindingNetworksMsg();
        /// <summary>
        /// The connecting, authorizing, checking and connected formats are passed to ZString.Format
        /// with the network name as their only argument.
        /// </summary>
        protected abstract ZString GetConnectingFormat();
        protected abstract ZString GetAuthorizingFormat();
        protected abstract ZString GetCheckingFormat();
        protected abstract ZString GetConnectedFormat();
        protected abstract ZString GetCancelingMsg();
        protected abstract ZString GetFailedConnectionAlertTitle();
        /// <summary>
        /// Formatted with the failing access point's ESSID as its only argument.
        /// </summary>
        protected abstract ZString GetFailedConnectionAlertFormat();
        protected abstract ZString GetRetryMsg();
        protected abstract ZString GetChooseNetworkMsg();
        protected abstract ZString GetCancelConnectMsg();
        protected abstract ZString GetTurnOffFlightModeAlertTitle();
        protected abstract ZString GetTurnOffFlightModeAlertMsg();
        protected abstract ZString GetTurnOffFlightModeMsg();
        protected abstract ZString GetNoNetworksAlertTitle();
        protected abstract ZString GetNoNetworksAlertMsg();
        protected abstract ZString GetGoBackMsg();
        /// <summary>
        /// A null icon makes ShowNetworkStatus turn on the overlay's animation instead of a static
        /// image.
        /// </summary>
        protected abstract ZImage GetStatusIcon(ZWiFiSetupStatus status);
        #endregion

        #region Constructor
        /// <summary>
        /// A new listener is registered and subscribed before the constructor returns. Stop or
        /// Dispose is needed to detach it.
        /// </summary>
        public NetworkSetupListener()
        {
            Start();
        }
        #endregion

        #region IZEventHandler implementation
        private static readonly ZString sName = "NetworkSetupListener";
        public ZString Name
        {
            get { return sName; }
        }

        /// <summary>
        /// Registers this handler with the context for each event type and asks the distributor to
        /// deliver four of them. HiddenNetworkPromptEvent is registered without a delivery request.
        /// Subscribing to status changes comes last.
        /// </summary>
        public void Start()
        {
            if (stopped) {
                stopped = false;
                ZContext.Context.RegisterEventHandler(this, typeof(NetworkKeyEvent));
                ZEventDistributor.Instance.RequestEvent(typeof(NetworkKeyEvent));
                ZContext.Context.RegisterEventHandler(this, typeof(NetworkConnectEvent));
                ZEventDistributor.Instance.RequestEvent(typeof(NetworkConnectEvent));
                ZContext.Context.RegisterEventHandler(this, typeof(HiddenNetworkPromptEvent));
                ZContext.Context.RegisterEventHandler(this, typeof(NetworkKeyPromptEvent));
                ZEventDistributor.Instance.RequestEvent(typeof(NetworkKeyPromptEvent));
                ZContext.Context.RegisterEventHandler(this, typeof(ZNetworkSetupEvent));
                ZEventDistributor.Instance.RequestEvent(typeof(ZNetworkSetupEvent));

                wifiSetup = ZWiFiSetup.Instance;
                statusChangeDelegate = HandleWiFiSetup;
                wifiSetup.OnStatusChange += statusChangeDelegate;
            }
        }

        /// <summary>
        /// Releases everything in roughly the reverse order of Start. Setting stopped first makes
        /// HandleEvent ignore any event that arrives meanwhile.
        /// </summary>
        public void Stop()
        {
            if (!stopped) {
                stopped = true;
                DisposeAlertArgs();
                // The null check keeps the unsubscribe from running twice. Clearing the field
                // records that no status subscription is held.
                if (statusChangeDelegate != null) {
                    wifiSetup.OnStatusChange -= statusChangeDelegate;
                    statusChangeDelegate = null;
                }

                ZEventDistributor.Instance.UnrequestEvent(typeof(ZNetworkSetupEvent));
                ZContext.Context.UnregisterEventHandler(this, typeof(ZNetworkSetupEvent));
                ZEventDistributor.Instance.UnrequestEvent(typeof(NetworkKeyPromptEvent));
                ZContext.Context.UnregisterEventHandler(this, typeof(NetworkKeyPromptEvent));
                ZContext.Context.UnregisterEventHandler(this, typeof(HiddenNetworkPromptEvent));
                ZEventDistributor.Instance.UnrequestEvent(typeof(NetworkConnectEvent));
                ZContext.Context.UnregisterEventHandler(this, typeof(NetworkConnectEvent));
                ZEventDistributor.Instance.UnrequestEvent(typeof(NetworkKeyEvent));
                ZContext.Context.UnregisterEventHandler(this, typeof(NetworkKeyEvent));
            }
        }

        /// <summary>
        /// Drops only the overlay and listing references, so a later ShowNetworkStatus or
        /// ShowNetworkListingPage builds them anew from the factories. The other args fields keep
        /// their values.
        /// </summary>
        private void DisposeAlertArgs()
        {
            networkAlertArgs = null;
            networkListingArgs = null;
        }

        /// <summary>
        /// Returns true to consume an event and false to leave it for other handlers. Events are
        /// matched by type through as-casts in a fixed order, and anything unmatched, or any event
        /// while stopped, returns false.
        /// </summary>
        public virtual bool HandleEvent(ZEvent evt)
        {
            if (stopped) {
                return false;
            }
            ZNetworkSetupEvent networkSetupEvt = evt as ZNetworkSetupEvent;
            if (networkSetupEvt != null) {
                // Starts the setup run with the event's force-listing and quiet flags. From here
                // on the UI is driven by status callbacks into HandleWiFiSetup.
                wifiSetup.Start(networkSetupEvt.ForceListing, networkSetupEvt.Quiet);
                return true;
            }

            NetworkKeyPromptEvent networkKeyPromptEvt = evt as NetworkKeyPromptEvent;
            if (networkKeyPromptEvt != null) {
                ShowNetworkKeyEntry(networkKeyPromptEvt.AccessPoint);
                return false; // explicitly don't consume
            }

            HiddenNetworkPromptEvent hiddenEvt = evt as HiddenNetworkPromptEvent;
            if (hiddenEvt != null) {
                ShowEssidEntry(hiddenEvt.AccessPoint);
                return true;
            }

            NetworkConnectEvent connectEvt = evt as NetworkConnectEvent;
            if (connectEvt != null) {
                // Connects by network name through the listing page's model; see Connect.
                Connect(connectEvt.ESSID);
                return true;
            }

            NetworkKeyEvent keyEvt = evt as NetworkKeyEvent;
            if (keyEvt != null) {
                // Stores the key for the certification-mode fallback, writes it into the key entry
                // and dismisses that alert with OK. That is the result HandleAlertResponse treats
                // as a confirmed entry. networkKeyArgs must already have been built by
                // ShowNetworkKeyEntry.
                autoEntryNetworkKey = keyEvt.Key;
                networkKeyArgs.Entry = keyEvt.Key;
                ZAlertManager.Instance.DismissAlert(networkKeyArgs, ZAlertResult.OK);
                return true;
            }

            return false;
        }
        #endregion

        #region UI Handling
        /// <summary>
        /// Maps each setup status to UI. When Quiet is set, no alert is shown; statuses that would
        /// prompt the user call Done at once instead, so a quiet run ends without asking anything.
        /// Progress statuses reuse the same overlay with a timeout of 0, while Connected and
        /// Cancelled show theirs with 2000 and then call Done immediately, without waiting for the
        /// overlay.
        /// </summary>
        private void HandleWiFiSetup(ZWiFiSetupStatus status)
        {
            switch (status) {
            case ZWiFiSetupStatus.Requesting:
                if (!wifiSetup.Quiet) {
                    ShowNetworkStatus(GetPleaseWaitMsg(), GetStatusIcon(status), 0);
                }
                break;
            case ZWiFiSetupStatus.Looking:
                // Console logging happens whether or not the run is quiet.
                ZContext.Context.WriteLine(@"Looking for WiFi networks...");
                if (!wifiSetup.Quiet) {
                    ShowNetworkStatus(GetFindingNetworksMsg(), GetStatusIcon(status), 0);
                }
                break;
            case ZWiFiSetupStatus.Connecting:
                ZContext.Context.WriteLine(@"Connecting to {0}...", wifiSetup.NetworkName);
                if (!wifiSetup.Quiet) {
                    ZString msg = ZString.Format(GetConnectingFormat(), wifiSetup.NetworkName);
                    ShowNetworkStatus(msg, GetStatusIcon(status), 0);
                }
                break;
            case ZWiFiSetupStatus.Authorizing:
                ZContext.Context.WriteLine(@"Authorizing {0}...", wifiSetup.NetworkName);
                if (!wifiSetup.Quiet) {
                    ZString msg = ZString.Format(GetAuthorizingFormat(), wifiSetup.NetworkName);
                    ShowNetworkStatus(msg, GetStatusIcon(status), 0);
                }
                break;
            case ZWiFiSetupStatus.Checking:
                ZContext.Context.WriteLine(@"Checking {0}...", wifiSetup.NetworkName);
                if (!wifiSetup.Quiet) {
                    ZString msg = ZString.Format(GetCheckingFormat(), wifiSetup.NetworkName);
                    ShowNetworkStatus(msg, GetStatusIcon(status), 0);
                }
                break;
            case ZWiFiSetupStatus.Listing:
                // Listing is the only status whose alert does not depend on Quiet.
                HandleListingState();
                break;
            case ZWiFiSetupStatus.Connected:
                if (!wifiSetup.Quiet) {
                    ZString msg = ZString.Format(GetConnectedFormat(), wifiSetup.NetworkName);
                    ShowNetworkStatus(msg, GetStatusIcon(status), 2000);
                }
                wifiSetup.Done();
                break;
            case ZWiFiSetupStatus.Failed:
            // Both failure kinds share one alert, whose retry option reopens key entry for secured
            // networks.
            case ZWiFiSetupStatus.BadPassword:
                if (!wifiSetup.Quiet) {
                    ShowNetworkFailedAlert();
                } else {
                    wifiSetup.Done();
                }
                break;
            case ZWiFiSetupStatus.FlightMode:
                if (!wifiSetup.Quiet) {
                    ShowTurnOffFlightModeAlert();
                } else {
                    wifiSetup.Done();
                }
                break;
            case ZWiFiSetupStatus.AuthNeeded:
                if (!wifiSetup.Quiet) {
                    ShowProviderCredentials();
                } else {
                    wifiSetup.Done();
                }
                break;
            // Uses the same form as AuthNeeded. ShowProviderCredentials does nothing while a
            // credentials form is still held, so repeated auth statuses do not stack forms.
            case ZWiFiSetupStatus.AuthFailed:
                if (!wifiSetup.Quiet) {
                    ShowProviderCredentials();
                } else {
                    wifiSetup.Done();
                }
                break;
            case ZWiFiSetupStatus.Cancelled:
                if (!wifiSetup.Quiet) {
                    ShowNetworkStatus(GetCancelingMsg(), GetStatusIcon(status), 2000);
                }
                wifiSetup.Done();
                break;
            case ZWiFiSetupStatus.Done:
                wifiSetup.Done();
                break;
            }
        }

        /// <summary>
        /// A hidden access point takes precedence: a secured one asks for a key, and a Clear one
        /// connects directly. Otherwise any found networks are listed. For example, zero access
        /// points and no hidden one lead to the no-networks alert, whose only option cancels the
        /// run.
        /// </summary>
        private void HandleListingState()
        {
            if (wifiSetup.HiddenAP != null) {
                if (wifiSetup.HiddenAP.Cipher != ZWiFiCipher.Clear) {
                    ShowNetworkKeyEntry(wifiSetup.HiddenAP);
                } else {
                    wifiSetup.Connect(wifiSetup.HiddenAP);
                }
            }
            else if (wifiSetup.AccessPoints.Count > 0) {
                ZContext.Context.WriteLine(@"Listing networks...");
                ShowNetworkListingPage();
            } else {
                ZContext.Context.WriteLine(@"Show no networks available alert...");
                ShowNoNetworksAlert();
            }
        }

        /// <summary>
        /// One overlay is reused for every progress message. HandleAlertResponse is added only when
        /// the overlay is built, so each args object has a single subscription. Each call updates
        /// the text, icon and timeout and shows it again. For example, a null icon gives
        /// ShowAnimation true and StaticImage null.
        /// </summary>
        private void ShowNetworkStatus(ZString msg, ZImage staticIcon, int timeout)
        {
            if (networkAlertArgs == null) {
                networkAlertArgs = GetPleaseWaitArgs();
                networkAlertArgs.System = true;
                networkAlertArgs.OnResponse += HandleAlertResponse;
            }
            networkAlertArgs.Message = msg;
			networkAlertArgs.ShowAnimation = staticIcon==null;
            networkAlertArgs.StaticImage = staticIcon;
            networkAlertArgs.Timeout = timeout;
            ZAlertManager.Instance.ShowAlert(networkAlertArgs);
        }

        /// <summary>
        /// Closes every other network alert but keeps the listing, then builds the listing bound to
        /// the shared setup object if none is held and shows it.
        /// </summary>
        private void ShowNetworkListingPage()
        {
            DismissOtherNetworkAlerts(networkListingArgs);
            if (networkListingArgs == null) {
                networkListingArgs = GetNetworkListingArgs();
                networkListingArgs.WiFiSetup = wifiSetup;
                networkListingArgs.OnResponse += HandleAlertResponse;
            }
            ZAlertManager.Instance.ShowAlert(networkListingArgs);
        }

        private void Connect(ZString essid)
        {
            // Ensure list is present.
            DismissOtherNetworkAlerts(networkListingArgs);
            ShowNetworkListingPage();
            // Every model item whose ESSID equals the requested one is connected, not only the
            // first. With no match, only the list is shown. Items are cast to AccessPointDataItem,
            // so the cast throws for any other item type.
            for (int i = 0; i < networkListingArgs.Model.Count; ++i) {
                AccessPointDataItem apDataItem = (AccessPointDataItem)networkListingArgs.Model[i];
                if (apDataItem.AccessPoint.ESSID == essid) {
                    AccessPointDataItem.Connect(apDataItem);
                }
            }
        }

        /// <summary>
        /// Without a current access point there is no ESSID to name, so this falls back to the
        /// no-networks alert. A fresh args object replaces any previous one on every call.
        /// </summary>
        private void ShowNetworkFailedAlert()
        {
            if (wifiSetup.AccessPoint == null) {
                ShowNoNetworksAlert();
                return;
            }

            DismissOtherNetworkAlerts(null);
            networkFailedArgs = GetMessageAlertArgs();
            networkFailedArgs.Title = GetFailedConnectionAlertTitle();
            networkFailedArgs.Message = ZString.Format(GetFailedConnectionAlertFormat(), wifiSetup.AccessPoint.ESSID);

            // The retry option runs ChangePasswordConnection, which reopens key entry for secured
            // networks and reconnects directly for Clear ones.
            AlertOption retry = new AlertOption(GetRetryMsg(), ChangePasswordConnection, null);
            networkFailedArgs.AddOption(retry);
            AlertOption choose = new AlertOption(GetChooseNetworkMsg(), ChooseNetworkConnection, null);
            networkFailedArgs.AddOption(choose);
            AlertOption cancel = new AlertOption(GetCancelConnectMsg(), CancelNetworkConnection, null);
            networkFailedArgs.AddOption(cancel);
            // Cancel doubles as the timeout and cancel option, so MessageAlertArgs cancels the run
            // whether the alert times out or is cancelled.
            networkFailedArgs.TimeoutOption = cancel;
            networkFailedArgs.CancelOption = cancel;
            networkFailedArgs.Timeout = 30000;
            networkFailedArgs.System = true;
            networkFailedArgs.OnResponse += HandleAlertResponse;
            ZAlertManager.Instance.ShowAlert(networkFailedArgs);
        }

        /// <summary>
        /// No TimeoutOption or CancelOption is set here. If this alert ends with Timeout or Cancel,
        /// MessageAlertArgs finds a null option and performs nothing.
        /// </summary>
        private void ShowTurnOffFlightModeAlert()
        {
            DismissOtherNetworkAlerts(null);
            turnOffFlightModeArgs = GetMessageAlertArgs();
            turnOffFlightModeArgs.Title = GetTurnOffFlightModeAlertTitle();
            turnOffFlightModeArgs.Message = GetTurnOffFlightModeAlertMsg();
            turnOffFlightModeArgs.AddOption(new AlertOption(GetTurnOffFlightModeMsg(), TurnOffFlightMode, null));
            turnOffFlightModeArgs.AddOption(new AlertOption(GetGoBackMsg(), CancelNetworkConnection, null));
            turnOffFlightModeArgs.Timeout = 30000;
            turnOffFlightModeArgs.System = true;
            turnOffFlightModeArgs.OnResponse += HandleAlertResponse;
            ZAlertManager.Instance.ShowAlert(turnOffFlightModeArgs);
        }

        /// <summary>
        /// The single go-back option cancels the run. As with the flight-mode alert, a timeout or
        /// cancel result performs no option.
        /// </summary>
        private void ShowNoNetworksAlert()
        {
            DismissOtherNetworkAlerts(null);
            noNetworkArgs = GetMessageAlertArgs();
            noNetworkArgs.Title = GetNoNetworksAlertTitle();
            noNetworkArgs.Message = GetNoNetworksAlertMsg();
            noNetworkArgs.AddOption(new AlertOption(GetGoBackMsg(), CancelNetworkConnection, null));
            noNetworkArgs.Timeout = 30000;
            noNetworkArgs.System = true;
            noNetworkArgs.OnResponse += HandleAlertResponse;
            ZAlertManager.Instance.ShowAlert(noNetworkArgs);
        }

        /// <summary>
        /// Reuses the held key entry, replacing its access point each time. On OK,
        /// HandleAlertResponse writes the entered key onto that access point and connects.
        /// </summary>
        private void ShowNetworkKeyEntry(ZWiFiAccessPoint ap)
        {
            DismissOtherNetworkAlerts(networkKeyArgs);
            if (networkKeyArgs == null) {
                networkKeyArgs = GetNetworkKeyArgs();
                networkKeyArgs.OnResponse += HandleAlertResponse;
            }
            networkKeyArgs.AccessPoint = ap;
            ZAlertManager.Instance.ShowAlert(networkKeyArgs);
        }

        /// <summary>
        /// On OK, HandleAlertResponse lists networks again under the entered name; otherwise it
        /// returns to the listing page.
        /// </summary>
        private void ShowEssidEntry(ZWiFiAccessPoint ap)
        {
            DismissOtherNetworkAlerts(essidEntryArgs);
            if (essidEntryArgs == null) {
                essidEntryArgs = GetEssidEntryArgs();
                essidEntryArgs.OnResponse += HandleAlertResponse;
            }
            essidEntryArgs.AccessPoint = ap;
            ZAlertManager.Instance.ShowAlert(essidEntryArgs);
        }

        /// <summary>
        /// Shows the form only when none is held. Its inputs come from the network provider and are
        /// written back there on OK before reconnecting.
        /// </summary>
        private void ShowProviderCredentials()
        {
            if (networkCredentialsArgs == null) {
                DismissOtherNetworkAlerts(null);
                if (networkCredentialsArgs == null) {
                    networkCredentialsArgs = GetNetworkCredentialsArgs();
                    networkCredentialsArgs.AuthObjectList = ZNetworkProvider.Instance.GetCredentialUiInputs();
                    networkCredentialsArgs.OnResponse += HandleAlertResponse;
                }
                ZAlertManager.Instance.ShowAlert(networkCredentialsArgs);
            }
        }

        /// <summary>
        /// With no current access point, ShowNetworkFailedAlert itself falls through to the
        /// no-networks alert, because it checks AccessPoint the same way.
        /// </summary>
        private void RetryNetworkConnection(object data)
        {
            ZWiFiAccessPoint ap = wifiSetup.AccessPoint;
            if (ap == null) {
                ShowNetworkFailedAlert();
            } else {
                wifiSetup.Connect(ap);
            }
        }

        /// <summary>
        /// Action of the failed alert's retry option. It mirrors HandleListingState's handling of a
        /// hidden access point, applied to the current one.
        /// </summary>
        private void ChangePasswordConnection(object data)
        {
            if (wifiSetup.AccessPoint != null) {
                if (wifiSetup.AccessPoint.Cipher != ZWiFiCipher.Clear) {
                    ShowNetworkKeyEntry(wifiSetup.AccessPoint);
                } else {
                    wifiSetup.Connect(wifiSetup.AccessPoint);
                }
            } else {
                ShowNetworkFailedAlert();
            }
        }

        /// <summary>
        /// Action of the choose-network option; asks the setup object to list networks again.
        /// </summary>
        private void ChooseNetworkConnection(object data)
        {
            wifiSetup.List();
        }

        /// <summary>
        /// Action of the flight-mode option; it only clears flight mode and calls nothing on the
        /// setup object.
        /// </summary>
        private void TurnOffFlightMode(object data)
        {
            ZWiFi.Instance.FlightMode = false;        
        }

        /// <summary>
        /// Action shared by every cancel and go-back option.
        /// </summary>
        private void CancelNetworkConnection(object data)
        {
            wifiSetup.Cancel();
        }

        /// <summary>
        /// Compares by reference, so passing null dismisses every held alert. The fields are not
        /// cleared here; HandleAlertResponse clears each one when its alert answers.
        /// </summary>
        private void DismissOtherNetworkAlerts(ZAlertArgs argsNotToDismiss) {

			if( networkAlertArgs != null && networkAlertArgs!=argsNotToDismiss )
				ZAlertManager.Instance.DismissAlert(networkAlertArgs, ZAlertResult.OK);
			
			if( networkListingArgs != null && networkListingArgs!=argsNotToDismiss )
				ZAlertManager.Instance.DismissAlert(networkListingArgs, ZAlertResult.OK);
			
			if( networkKeyArgs != null && networkKeyArgs!=argsNotToDismiss )
				ZAlertManager.Instance.DismissAlert(networkKeyArgs, ZAlertResult.OK);
			
			if( essidEntryArgs != null && essidEntryArgs!=argsNotToDismiss )
				ZAlertManager.Instance.DismissAlert(essidEntryArgs, ZAlertResult.OK);
			
			if( networkFailedArgs != null && networkFailedArgs!=argsNotToDismiss )
				ZAlertManager.Instance.DismissAlert(networkFailedArgs, ZAlertResult.OK);
			
			if( turnOffFlightModeArgs != null && turnOffFlightModeArgs!=argsNotToDismiss )
				ZAlertManager.Instance.DismissAlert(turnOffFlightModeArgs, ZAlertResult.OK);
			
			if( noNetworkArgs != null && noNetworkArgs!=argsNotToDismiss )
				ZAlertManager.Instance.DismissAlert(noNetworkArgs, ZAlertResult.OK);
			
			if( networkCredentialsArgs != null && networkCredentialsArgs!=argsNotToDismiss )
				ZAlertManager.Instance.DismissAlert(networkCredentialsArgs, ZAlertResult.OK);
        }

        /// <summary>
        /// Matches the answering alert by reference to the held fields. Every branch sets its field
        /// to null so the next show builds fresh args. Cancel on the overlay, the listing, key
        /// entry or credentials cancels the whole setup run.
        /// </summary>
        private void HandleAlertResponse(ZAlertArgs args, ZAlertResult result)
        {
            if (args == networkListingArgs) {
                if (result == ZAlertResult.Cancel) {
                    wifiSetup.Cancel();
                }
                networkListingArgs = null;
            } else if (args == networkAlertArgs) {
                if (result == ZAlertResult.Cancel) {
                    wifiSetup.Cancel();
                }
                networkAlertArgs = null;
            } else if (args == networkKeyArgs) {
                if (result == ZAlertResult.OK) {
                    // In certification mode an empty entry falls back to the key delivered by the key event.
                    if (networkKeyArgs.Entry == ZStrings.Empty &&
                        ZNetworkManager.Instance.IsWifiCertificationModeEnabled()) {
                        networkKeyArgs.Entry = this.autoEntryNetworkKey;
                    }
                    // The key is stored on the access point object itself before Connect is called
                    // with it.
                    networkKeyArgs.AccessPoint.Key = networkKeyArgs.Entry;
                    wifiSetup.Connect(networkKeyArgs.AccessPoint);
                } else {
                    wifiSetup.Cancel();
                }
                networkKeyArgs = null;
            } else if (args == essidEntryArgs) {
                if (result == ZAlertResult.OK) {
                    // Lists again under the typed network name.
                    wifiSetup.List(essidEntryArgs.Entry);
                } else {
                    ShowNetworkListingPage();
                }
                essidEntryArgs = null;
            } else if (args == networkFailedArgs) {
                // The options of message alerts have already been performed by MessageAlertArgs'
                // own handler, so only the field is cleared here.
                networkFailedArgs = null;
            } else if (args == turnOffFlightModeArgs) {
                turnOffFlightModeArgs = null;
            } else if (args == noNetworkArgs) {
                noNetworkArgs = null;
            } else if (args == networkCredentialsArgs) {
                if (result == ZAlertResult.OK) {
                    if (wifiSetup.AccessPoint != null) {
                        // Credential inputs go back to the provider before the reconnect that uses
                        // them.
                        ZNetworkProvider.Instance.SetCredentialUiInputs(networkCredentialsArgs.AuthObjectList);
                        wifiSetup.Connect(wifiSetup.AccessPoint);
                    } else {
                        ShowNetworkFailedAlert();
                    }
                } else {
                    wifiSetup.Cancel();
                }
                networkCredentialsArgs = null;
            }
        }
        #endregion

		#region IDisposable implementation
		/// <summary>
		/// Dispose is just Stop, which leaves stopped true, so a later Start would register
		/// everything again.
		/// </summary>
		public void Dispose ()
		{
			this.Stop();
		}
		#endregion
    }

    #region ZAP specific code for ALERTS, could be in own files
	#region TimeoutAlertArgs

    /// <summary>
    /// An alert with a title, message, icon and a list of options. Whichever option matches the way
    /// the alert ended is performed once, from its own response handler.
    /// </summary>
    public class MessageAlertArgs : TimeoutAlertArgs
    {
        public ZString Title;
        public ZString Message;
        public ZString IconAsset;

        public AlertOption TimeoutOption;
        public AlertOption CancelOption;
        /// <summary>
        /// Set by SelectOption and read only when the alert ends with OK.
        /// </summary>
        private AlertOption selectedOption;
        private ZDataListArray optionsList;

        /// <summary>
        /// Kept so the handler can remove itself after its first call.
        /// </summary>
        private ZAlertArgs.ResponseDelegate responseHandler;

        public MessageAlertArgs()
            : this(null, null)
        {
        }
        /// <summary>
        /// Priority 100 replaces the 50 set by the TimeoutAlertArgs constructor.
        /// </summary>
        public MessageAlertArgs(System.Type presentationType, ZTransition transition)
            : base(presentationType, transition)
        {
            IconAsset = "AlertGizmo/InfoDialogIcon.png";
            Priority = 100;

            // The handler is subscribed in the constructor, ahead of any handler a caller adds
            // later, such as the listener's HandleAlertResponse.
            this.responseHandler = new ZAlertArgs.ResponseDelegate(HandleAlertResponse);
            this.OnResponse += responseHandler;
        }

        public ZDataListArray OptionList
        {
            get
            {
                return optionsList;
            }
        }

        /// <summary>
        /// The list is created lazily, so OptionList stays null until the first AddOption call.
        /// </summary>
        public void AddOption(AlertOption option)
        {
            if (optionsList == null) {
                optionsList = new ZDataListArray();
            }
            optionsList.Add(option);
        }

        /// <summary>
        /// Records the option and dismisses with that option's AlertResult. Only an OK result makes
        /// the handler perform the recorded option; other results map to CancelOption or
        /// TimeoutOption.
        /// </summary>
        public void SelectOption(AlertOption option)
        {
            selectedOption = option;
            ZAlertManager.Instance.DismissAlert(this, option.AlertResult);
        }

        /// <summary>
        /// The handler runs its body only on the first call, because it unsubscribes and clears
        /// responseHandler. args must be a MessageAlertArgs or the cast throws. For example, a
        /// failed-connection alert ending with Timeout picks TimeoutOption, which is cancel, and so
        /// cancels the run. A null option performs nothing.
        /// </summary>
        public void HandleAlertResponse(ZAlertArgs args, ZAlertResult result)
        {
            // We don't care anymore.  Make sure we dont get called.
            if (responseHandler != null) {
				OnResponse -=  responseHandler;
                responseHandler = null;

                MessageAlertArgs msgArgs = (MessageAlertArgs)args;
                AlertOption selectedOption;
                switch (result) {
                case ZAlertResult.OK:
                    selectedOption = msgArgs.selectedOption;
                    break;
                case ZAlertResult.Cancel:
                    selectedOption = this.CancelOption;
                    break;
                case ZAlertResult.Timeout:
                    selectedOption = this.TimeoutOption;
                    break;
                default:
                    selectedOption = this.CancelOption;
                    break;
                }

                if (selectedOption != null) {
                    selectedOption.Perform();
                }
            }
        }
    }

    #endregion

    #region TimeOutAlertArgs
    /// <summary>
    /// Base args carrying a timeout value, which TimeoutAlert copies onto the gizmo. Its priority
    /// is 50 unless a subclass changes it.
    /// </summary>
    public class TimeoutAlertArgs : ZAlertArgs
    {
        public int Timeout;

        public TimeoutAlertArgs(System.Type presentation, ZTransition transition)
        {
            this.Presentation = presentation;
            this.Transition = transition;
            this.Priority = 50;
        }
    }
    #endregion

    #region PleaseWaitOverlayArgs
    public class PleaseWaitOverlayArgs : TimeoutAlertArgs
    {
        /// <summary>
        /// Defaults to true. ShowNetworkStatus sets it to false whenever a static image is
        /// supplied.
        /// </summary>
        public bool ShowAnimation = true;

        public ZString Message;
        public ZString Status;
        public ZImage StaticImage;
        public ZButton CancelButton;
        public PleaseWaitOverlayArgs(System.Type presentation, ZTransition transition)
            : base(presentation, transition)
        {
        }
    }
    #endregion

    #region TextBoxGizmo
    /// <summary>
    /// A text box gizmo which has an editting cursor
    /// </summary>
    public class TextBoxGizmo : TextGizmo
    {
        private ZView cursorView;
        private bool secret;

        /// <summary>
        /// The cursor is a black child view with transparency 0, so it starts hidden. Text aligns
        /// left and is clipped with a left ellipsis.
        /// </summary>
        public TextBoxGizmo()
        {
            cursorView = new ZView();
            cursorView.Resource = new ZColor((uint)ZColors.Black);
            cursorView.Transparency = 0;
            cursorView.AttachTo(this);

            Align = ZAlign.Left | ZAlign.Center;
			Ellipsis = ZAlign.Left;
        }

        /// <summary>
        /// The getter casts the cursor's resource to ZColor, which the constructor and the setter
        /// always assign.
        /// </summary>
        public uint CursorColor
        {
            get { return (uint)(ZColor)cursorView.Resource; }
            set { cursorView.Resource = new ZColor(value); }
        }

        /// <summary>
        /// Hidden means transparency 0. Turning the cursor on starts a repeating transparency
        /// animation toward 0xff, and turning it off resets transparency to 0. Nothing happens when
        /// the value is unchanged.
        /// </summary>
        public bool ShowCursor
        {
            get { return cursorView.Transparency != 0; }
            set {
                if (ShowCursor != value) {
                    if (value) {
                        ZAnimation blink = new ZAnimation(ZTime.Now, 1000, ZMotion.REPEATING, 0);
                        cursorView.SetTransparency(0xff, blink);
                    } else {
                        cursorView.Transparency = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Clearing the cached text resource and calling Update makes the text render again, so the
        /// mask is applied or removed at once.
        /// </summary>
        public bool Secret
        {
            get { return secret; }
            set {
                this.secret = value;
                this.textResource = null;
                Update();
            }
        }

        /// <summary>
        /// Lets the text be changed before it is rendered; used to mask
        /// the password in the TextBox with bullets.
        /// </summary>
        /// <param name="txt"> the text in its plain form.</param>
        /// <returns>The masked text when secret, otherwise the text unchanged.</returns>
        override protected ZString PrepareText(ZString txt)
        {
            // Builds one bullet per character; for example, "abc" becomes "•••" and an empty text
            // stays empty. The masked text keeps the original length.
            if (secret) {
                String pseudonym = "";
                int pads = txt.Length;
                while (pads-- > 0) {
                    pseudonym = pseudonym + "•";
                }
                txt = ZString.Create(pseudonym);
            }
            return txt;
        }

        override protected void Update()
        {
            base.Update();

            ZText text = this.Resource as ZText;
            if (text != null) {
                // Places the cursor 2 past the rendered text width, but at most at Width - 1,
                // inset by 1 at the top and bottom. For example, text 120 wide in a box 100 wide
                // gives x = min(122, 99) = 99.
                int curPos = text.GetWidth(0, text.Text.Length) + 2;

                int len = Math.Min(curPos, Width - 1);

                cursorView.Bounds = new ZRectangle(len, 1, 1, Height - 2);
            }
        }
    }
    #endregion

    #region TimeoutAlert
    public class TimeoutAlert : AlertGizmo
    {
        public TimeoutAlert()
        {
        }

        /// <summary>
        /// Copies the args' timeout onto the gizmo before the base handling runs. The model must be
        /// a TimeoutAlertArgs or the cast throws.
        /// </summary>
        public override void HandleModelUpdate()
        {
            TimeoutAlertArgs args = (TimeoutAlertArgs)model;
            if (this.Timeout != args.Timeout) {
                this.Timeout = args.Timeout;
            }
            base.HandleModelUpdate();
        }
    }
    #endregion

    #region UserAlertOption
    public class UserAlertOption : AlertOption
    {
        private ZUserAlert zua;

        /// <summary>
        /// Wires the option's action to confirm the given ZUserAlert when the option is performed.
        /// </summary>
        public UserAlertOption(ZString optionLabel, ZUserAlert zua)
            : base(optionLabel)
        {
            this.Action = HandlePerform;
            this.zua = zua;
        }

        public void HandlePerform(object data)
        {
            this.zua.Confirm();
        }
    }
    #endregion

	#endregion
}
