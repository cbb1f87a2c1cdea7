/*
 * Connects the Lua networks script to the Wi-Fi setup flow. A single instance, created when its
 * component starts, loads the "LNetworks" script into its own Lua state and rebuilds that state
 * whenever a script update event arrives. Lookup methods pass an ESSID or a network name to script
 * functions and pop the results. CheckNetwork hands the selected access point and its credentials
 * to the script and registers for HTTP responses. HandleEvent feeds each response to the script,
 * maps the script's verdict onto setup and check status, and calls Done to unregister and finish
 * unless the script is still authorizing.
 */
using System;
using System.Collections;

using ZAP.Core;
using ZAP.Lua;

namespace ZAP.Network
{
    /// <summary>
    /// One credential field shown to the user: the key it is stored under, its prompt text, whether
    /// input is hidden, and the value the user enters. The value is the only part that can change
    /// after construction.
    /// </summary>
    public class ZNetworkCredentialInput
    {
        protected ZString key;
        protected ZString value;
        protected ZString prompt;
        protected bool obscured;

        public ZNetworkCredentialInput( ZString key, ZString value, ZString prompt, bool obscured )
        {
            this.key = key;
            this.value = value;
            this.prompt = prompt;
            this.obscured = obscured;
        }

        public ZString Key { get { return key; } }
        public ZString Value { get { return value; } set { this.value = value; } }
        public ZString Prompt { get { return prompt; } }
        public bool Obscured { get { return obscured; } }
    }

    public class ZNetworkProvider : IZEventHandler
    {
        public class Component : ZComponent
        {
            /// <summary>
            /// The constructor reads ZWiFi.Instance and ZWiFiSetup.Instance, so their components
            /// are listed as dependencies.
            /// </summary>
            static readonly Type[] dependencies = new Type[] { typeof(ZWiFi.Component), typeof(ZWiFiSetup.Component) };
            public override Type[] Dependencies { get { return dependencies; } }

            public override void Init() { ZNetworkProvider.Init(); }
            public override void Shutdown() { ZNetworkProvider.Shutdown(); }
        }

        private static readonly ZString sZNetworkProvider = "ZNetworkProvider";
        protected static readonly ZString kLuaScript = new ZString("LNetworks");

        protected static readonly ZDebugString ProviderDebug = new ZDebugString("wifi.provider");
        /// <summary>
        /// Registry key that, when true, makes Done pass forceLog true to the script even when
        /// setup did not fail.
        /// </summary>
        protected static readonly ZString kAlwaysLogLuaKey = new ZString("wifi.scripts.forcelog");

        private static ZNetworkProvider instance;
        public static ZNetworkProvider Instance { get { return instance; } }

        public ZString Name { get { return sZNetworkProvider; } }

        protected ZWiFi wifi;
        protected ZWiFiSetup setup;
        protected ZLuaState lua;

        /// <summary>
        /// Tracks whether this object is currently registered for ZHTTPResponse events, so
        /// registering and unregistering each happen only once.
        /// </summary>
        protected bool registered;
        protected ZCheckNetworkStatus checkStatus;
        public ZCheckNetworkStatus NetworkCheckStatus { get { return checkStatus; } }

        protected ZNetworkProvider()
        {
                wifi = ZWiFi.Instance;
                setup = ZWiFiSetup.Instance;
                ResetScripts();
                registered = false;
                checkStatus = ZCheckNetworkStatus.Untested;
        }

        private static void Init()
        {
                instance = new ZNetworkProvider();

                // Requests script update events from the distributor and registers the instance
                // for them, so HandleEvent can reload the script. Shutdown removes this
                // registration.
                ZEventDistributor.Instance.RequestEvent( typeof(ZLuaScriptUpdateEvent) );
                ZContext.Context.RegisterEventHandler( instance, typeof(ZLuaScriptUpdateEvent) );
        }

        private static void Shutdown()
        {
                ZContext.Context.UnregisterEventHandler( instance, typeof(ZLuaScriptUpdateEvent) );
                instance = null;
        }

        private void ResetScripts()
        {
                // A new Lua state replaces the old one, so any values the script held are dropped
                // on each reload.
                lua = new ZLuaState();
                lua.LoadScript( kLuaScript );
        }

        public ZString GetIconUri( ZString name, bool large )
        {
                // The script maps the name to a file base name. If it returns "foo" and large is
                // true, "zsm:/state/LuaScripts/Networks/foo_60x60.png" is tried before the bundled
                // asset path. Null is returned if neither file exists or if the script gave no
                // name.
                lua.Function( "NetworkIconPath", name ).Call(1);
                ZString fileName = lua.PopString();
                ZString ext = large ? "_60x60.png" : ".png";
                if ( fileName != null ) {
                        ZString uri = ZString.Format( "zsm:/state/LuaScripts/Networks/{0}{1}", fileName, ext );
                        if ( ZUri.Exists( uri ) ) return uri;
                        uri = ZString.Format( "asset:/ZAP.Lua/LuaScripts/Networks/{0}{1}", fileName, ext );
                        if ( ZUri.Exists( uri ) ) return uri;
                }
                return null;
        }

        public ArrayList GetCredentialUiInputs()
        {
                ArrayList list = new ArrayList( 3 );
                // The script returns a table whose "fields" entry is a comma list of keys, and
                // each key also indexes its own prompt. A key containing '*' is obscured and loses
                // its first character, so "user,*pass" yields inputs "user" and "pass", with the
                // second hidden and both starting empty.
                lua.Method( "theNetworkProvider", "GetCredentialInputs" ).Call(1);
                ZHashtable map = lua.PopTable();
                ZString[] fields = map["fields"].Split(',');
                for (int i = 0; i < fields.Length; ++i) {
                        bool obscured = false;
                        ZString key = fields[i];
                        if ( key.IndexOf('*') > -1 ) {
                                obscured = true;
                                key = key.Substring(1);
                        }
                        ZString prompt = map[key];
                        list.Add( new ZNetworkCredentialInput( key, ZStrings.Empty, prompt, obscured ) );
                }
                return list;
        }

        public void SetCredentialUiInputs( ArrayList uiInputs )
        {
                // Writes each entered value into the credentials of the access point being set up,
                // keyed by the input's key and overwriting any earlier value.
                ZWiFiAccessPoint essid= setup.AccessPoint;
                foreach ( ZNetworkCredentialInput uiInput in uiInputs )
                        essid.Credentials[uiInput.Key] = uiInput.Value;
        }

        public bool IsSupported( ZString name )
        {
                lua.Function( "NetworkPolicyLookup", name ).Call(1);
                // Any policy other than Denied counts as supported.
                ZNetworkAccessPolicy policy = (ZNetworkAccessPolicy)lua.PopInt();
                return policy != ZNetworkAccessPolicy.Denied;
        }

        public ZString MatchFromESSID( ZString essid )
        {
                ZString name;
                ZString icon;
                ZNetworkAccessPolicy policy;
                ZString script;

                Match( essid, out name, out icon, out policy, out script );
                return name;
        }

        public void Match( ZString essid, out ZString name, out ZString icon, out ZNetworkAccessPolicy policy, out ZString script )
        {
                // NetworkMatch returns four values, which are popped last-first: script comes off
                // before policy, icon and name. The pop order must stay the reverse of the
                // script's return order.
                lua.Function( "NetworkMatch", essid ).Call(4);
                script = lua.PopString();
                policy = (ZNetworkAccessPolicy)lua.PopInt();
                icon = lua.PopString();
                name = lua.PopString();
        }

        /// <summary>
        /// Starts a check of the current access point, and the results come back through
        /// HandleEvent.
        /// </summary>
        internal void CheckNetwork()
        {
                // Remove any existing DNS entries.
                ZNetworkManager.Instance.FlushDNS();

                // Make sure we're registered to receive ZHTTPResponses.
                if ( !registered ) {
                        ZContext.Context.RegisterEventHandler( this, typeof(ZHTTPResponse) );
                        registered = true;
                }

                ZWiFiAccessPoint essid = setup.AccessPoint;

                // Reset network check.
                checkStatus = ZCheckNetworkStatus.Untested;

                // Handle credentials.
                lua.Function( "NetworkSelect", essid.ESSID ).Call();
                lua.Method( "theNetworkProvider", "SetCredentials", essid.Credentials ).Call();
                lua.Method( "theNetworkProvider", "CheckNetwork" ).Call();
        }

        public virtual bool HandleEvent( ZEvent evt )
        {
                ZHTTPResponse response = evt as ZHTTPResponse;
                if ( response != null ) {
                        // When Wi-Fi power is off the attempt is ended here and the response is
                        // not passed to the script.
                        if ( !wifi.Power ) {
                                // Cancelled.
                                Done();
                                setup.Done();
                                return false;
                        }

                        // Connecting.
                        lua.Method( "theNetworkProvider", "HandleResponse", response ).Call(2);
                        ZWiFiSetupStatus status = (ZWiFiSetupStatus)lua.PopInt();
                        bool result = lua.PopBool();

                        // Nothing changes unless the script reports success with a known status. A
                        // Done verdict is reported to setup as Failed, with check status Unknown.
                        // Failed maps to a bad portal, and AuthNeeded resets the check to
                        // Untested. Statuses not listed here, such as Authorizing, leave
                        // checkStatus as it was.
                        if ( result && status != ZWiFiSetupStatus.Unknown ) {
                                switch ( status ) {
                                        case ZWiFiSetupStatus.Done:
                                                status = ZWiFiSetupStatus.Failed;
                                                checkStatus = ZCheckNetworkStatus.Unknown;
                                                break;
                                        case ZWiFiSetupStatus.Failed:
                                                checkStatus = ZCheckNetworkStatus.BadPortal;
                                                break;
                                        case ZWiFiSetupStatus.AuthFailed:
                                                checkStatus = ZCheckNetworkStatus.AuthFailed;
                                                break;
                                        case ZWiFiSetupStatus.AuthNeeded:
                                                checkStatus = ZCheckNetworkStatus.Untested;
                                                break;
                                        case ZWiFiSetupStatus.Connected:
                                                checkStatus = ZCheckNetworkStatus.Success;
                                                break;
                                }

                                setup.SetStatus( status );
                                if ( status == ZWiFiSetupStatus.Connected ) Connected();

                                // Authorizing keeps the response registration, so the next
                                // response still reaches the script. Every other handled status
                                // ends the attempt.
                                if ( status != ZWiFiSetupStatus.Authorizing ) Done();
                        }

                        return result;
                }

                ZLuaScriptUpdateEvent luaScriptUpdateEvent = evt as ZLuaScriptUpdateEvent;
                if ( luaScriptUpdateEvent != null ) {
                        // A script update reloads the Lua state and is reported as handled.
                        ResetScripts();
                        return true;
                }

                return false;
        }

        protected void Connected()
        {
                // Marks Wi-Fi as configured and records the access point as a successful preferred
                // network.
                wifi.Configured = true;

                // If they're connecting to the network, mark it as preferred.
                ZWiFiAccessPoint essid = setup.AccessPoint;
                ZWiFiSetup.GetPreferredNetworks().Succeeded( essid );

                lua.Method( "theNetworkProvider", "GetPolicy" ).Call(1);
                ZNetworkAccessPolicy policy = (ZNetworkAccessPolicy)lua.PopInt();
        }

        protected void Done()
        {
                if ( registered ) {
                        ZContext.Context.UnregisterEventHandler( this, typeof(ZHTTPResponse) );
                        registered = false;
                }

                // Logging is forced when setup ended in Failed or AuthFailed, or when the registry
                // key is set. The key defaults to off.
                bool forceLog = setup.Status == ZWiFiSetupStatus.Failed || setup.Status == ZWiFiSetupStatus.AuthFailed;
                if ( !forceLog ) forceLog = ZRegistry.Instance.GetBoolean( kAlwaysLogLuaKey, false );

                lua.Method( "theNetworkProvider", "Done", forceLog ).Call();
        }

        public override string ToString()
        {
            return string.Format("ZNetworkProvider[name={0}]", Name);
        }
    }
}
