/*
 * Runs a text command channel for Wi-Fi certification: commands arrive as ZWiFiCommandEvent,
 * WiFiCommand parses them, and answers go back through PostResult. Init registers for command and
 * network key prompt events, requests both from the distributor, subscribes to ZWiFiSetup status
 * changes, then starts the native server; Shutdown undoes these steps. A connect command sets
 * autoConnect and an essid, then asks for a network list. The Listing status sends the connect
 * event, a key prompt is answered with the stored password, and the final setup status posts one
 * OK or FAIL result.
 */
using System;
using System.Runtime.InteropServices;
using ZAP;
using ZAP.Core;

namespace ZAP.Network
{
    public class ZWiFiCertServer : IZEventHandler
    {
        [DllImport("__Internal")]
        private extern static ZResultCode NZWiFiCertServer_Init();
        
        [DllImport("__Internal")]
        private extern static ZResultCode NZWiFiCertServer_Shutdown();
        
        [DllImport("__Internal")]
        private extern static ZResultCode NZWiFiCertServer_PostCommand(IntPtr command);
        
        [DllImport("__Internal")]
        private extern static ZResultCode NZWiFiCertServer_PostResult(IntPtr result);

        /// <summary>
        /// Holds the value from the last set_password command; it is supplied to key prompts during
        /// an auto connect.
        /// </summary>
        ZString password = ZStrings.Empty;
        
        private bool initialized = false;
        
        ZWiFiSetup wifiSetUp;
        ZWiFiSetup.StatusChangeDelegate myStatusChangeDelegate = null;
        
        /// <summary>
        /// Network name from a pending connect command; it is cleared once its connect event has
        /// been sent.
        /// </summary>
        ZString essid;
        /// <summary>
        /// True from a connect command until a final setup status posts its result; it also decides
        /// whether key prompts get the password.
        /// </summary>
        bool autoConnect = false;
        
        public ZWiFiCertServer()
        {
        }

        ZString name = new ZString("ZWiFiCertServer");
        public ZString Name {
            get {
                return name;
            }
        }

        public bool HandleEvent(ZEvent evt)
        {
            // Before Init or after Shutdown, every event is passed on unhandled.
            if (!initialized)
            {
                return false;
            }
            
            ZWiFiCommandEvent commEvent = evt as ZWiFiCommandEvent;
            if (commEvent != null) {
                WiFiCommand(commEvent.Command);
                // Command events return true to mark them handled, while key prompts below always
                // return false.
                return true;
            }

            NetworkKeyPromptEvent promptEvent = evt as NetworkKeyPromptEvent;
            if (promptEvent != null) {
                if (autoConnect) {
                    // Answers the prompt with the stored password only during an auto connect;
                    // returning false still lets other handlers see the prompt.
                    ZEventDistributor.Instance.DistributeEvent (new NetworkKeyEvent (password));
                }
                return false;
            }
            return false;
        }

        public void Init()
        {
            // A second call while already initialized does nothing.
            if (!initialized) {
                initialized = true;
        
        		// Register for the network key prompt event:
        		ZContext.Context.RegisterEventHandler (this, typeof (NetworkKeyPromptEvent));
                ZEventDistributor.Instance.RequestEvent(typeof(NetworkKeyPromptEvent));                

                // Register for the wifi event:
                ZContext.Context.RegisterEventHandler (this, typeof (ZWiFiCommandEvent));
                ZEventDistributor.Instance.RequestEvent(typeof(ZWiFiCommandEvent));  
                
                wifiSetUp = ZWiFiSetup.Instance;
                myStatusChangeDelegate = new ZWiFiSetup.StatusChangeDelegate(HandleWiFiSetup);
                // The delegate is kept in a field so that Shutdown can remove the same instance.
                wifiSetUp.OnStatusChange += myStatusChangeDelegate;
                
                // The native server starts last, after the event registrations and the status
                // subscription are in place.
                ZResultCode result = NZWiFiCertServer_Init();
                if (result != ZResultCode.Success) {
                    throw new ZException(result, "ZWiFiCertServer.NZWiFiCertServer_Init()");
                }
            }
        }
        
        public void Shutdown()
        {
            if (initialized) {
                initialized = false;
                
                // Shutdown stops the native server first, then releases the subscription and the
                // event registrations.
                ZResultCode result = NZWiFiCertServer_Shutdown();
                if (result != ZResultCode.Success) {
                    throw new ZException(result, "ZWiFiCertServer.NZWiFiCertServer_Shutdown()");
                }
                wifiSetUp.OnStatusChange -= myStatusChangeDelegate;
                myStatusChangeDelegate = null;
                wifiSetUp = null;
                
                ZEventDistributor.Instance.UnrequestEvent (typeof (ZWiFiCommandEvent));
            	ZContext.Context.UnregisterEventHandler (this, typeof (ZWiFiCommandEvent));
                
                // Unregister for the network key prompt event:
                ZEventDistributor.Instance.UnrequestEvent(typeof(NetworkKeyPromptEvent));
                ZContext.Context.UnregisterEventHandler(this, typeof(NetworkKeyPromptEvent));
            }
        }
        
        internal void WiFiCommand(ZString commandLine)
		{
            char[] delimiters = new char[] { ' ', '\t' };
            // Splits on each single space or tab, so doubled separators leave empty tokens:
            // "connect  net" gives an empty second token.
            string[] parsed = commandLine.ToString ().Split (delimiters);
            
            ZWiFiNetworkList list;

            // The first token selects the command; set_password and connect also read a second
            // token, and indexing throws when it is absent.
            string compareString = parsed[0];
            // A string with no interned copy yields null and matches no case, so unknown commands
            // do nothing and post no result.
            switch(String.IsInterned(compareString)) {
                case "shutdown":
                    // Leaving cert mode is announced as an event; no result is posted for this
                    // command.
                    ZEventDistributor.Instance.DistributeEvent (new WiFiCertModeEvent (false));
                    break;
                case "set_password":
                    password = ZString.Create (parsed [1]);
                    PostResult (ZString.Create ("OK"));
                    break;
                case "connect":
                    autoConnect = true;
                    essid = ZString.Create (parsed [1]);
                    // This only starts a network listing; the connection itself follows when
                    // HandleWiFiSetup sees the Listing status.
                    ZNetworkManager.Instance.List ();
                    break;
                case "disconnect":
                    // Disconnecting is done by switching Wi-Fi power off.
                    ZWiFi.Instance.Power = false;
                    PostResult (ZString.Create ("OK"));
                    break;
                case "clear_preferred_networks_list":
                    list = ZWiFi.GetPreferredNetworks();
                    list.Clear();
                    PostResult (ZString.Create ("OK"));
                    break;
            }
        }

        private void HandleWiFiSetup(ZWiFiSetupStatus status) {
            switch (status)
            {
            case ZWiFiSetupStatus.Requesting:
            case ZWiFiSetupStatus.Looking:
            case ZWiFiSetupStatus.Connecting:
            case ZWiFiSetupStatus.Authorizing:
            case ZWiFiSetupStatus.Checking:
                break;
            case ZWiFiSetupStatus.Listing:
                // Each connect command sends its connect event once; clearing essid keeps later
                // listings from connecting again.
                if (essid != null) {
                    ZEventDistributor.Instance.DistributeEvent (new NetworkConnectEvent(essid));
                    essid = null;
                }
                break;
            case ZWiFiSetupStatus.Connected:
                // Each final status posts one result per connect command and clears autoConnect,
                // so repeated statuses after that post nothing.
                if (autoConnect) {
                    autoConnect = false;
                    PostResult (ZString.Create ("OK"));
                }
                break;
            case ZWiFiSetupStatus.BadPassword:
                if (autoConnect) {
                    autoConnect = false;
                    PostResult (ZString.Create ("FAIL BadPassword"));
                }
                break;
            case ZWiFiSetupStatus.Failed:
                if (autoConnect) {
                    autoConnect = false;
                    PostResult (ZString.Create ("FAIL Failed"));
                }
                break;
            case ZWiFiSetupStatus.FlightMode:
                if (autoConnect) {
                    autoConnect = false;
                    PostResult (ZString.Create ("FAIL FlightMode"));
                }
                break;
            case ZWiFiSetupStatus.AuthFailed:
                if (autoConnect) {
                    autoConnect = false;
                    PostResult (ZString.Create ("FAIL AuthFailed"));
                }
                break;
            case ZWiFiSetupStatus.Cancelled:
                if (autoConnect) {
                    autoConnect = false;
                    PostResult (ZString.Create ("FAIL Cancelled"));
                }
                break;
            case ZWiFiSetupStatus.AuthNeeded:
                break;
            case ZWiFiSetupStatus.Done:
                break;
            }
        }
        
        internal void PostCommand(ZString command)
        {
            // Hands the native server the string's underlying handle; a non-success code becomes a
            // ZException naming the command.
            ZResultCode result = NZWiFiCertServer_PostCommand(command._obj);
            if (result != ZResultCode.Success) {
                throw new ZException(result, "ZWiFiCertServer.PostCommand({0})", command);
            }
        }

        internal void PostResult(ZString result)
        {
            // Hands the native server the string's underlying handle; a non-success code becomes a
            // ZException naming the result text.
            ZResultCode resultIdx = NZWiFiCertServer_PostResult(result._obj);
            if (resultIdx != ZResultCode.Success) {
                throw new ZException(resultIdx, "ZWiFiCertServer.PostResult({0})", result);
            }
        }
	}
}
