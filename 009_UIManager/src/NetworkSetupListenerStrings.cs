/*
 * Loads the network-setup string table once, in the static constructor, and exposes each entry
 * both as a named static field and through the Strings array. The inherited Load call reads 18
 * entries from the asset named by Source, passing Version. Each field is then copied from a fixed
 * array position. The Index enum values, the field order and the asset's entry order must
 * therefore all agree, or a field will hold another entry's text.
 */
using System;
using ZAP.Core;

namespace UIManager
{
    public sealed class NetworkSetupListenerStrings : ZStringTable
    {
        /// <summary>
        /// Index values are declared out of order, but each one equals the array position its
        /// same-named field is read from. For example, ConnectingFormat is 6, and the constructor
        /// sets ConnectingFormat from Strings[6].
        /// </summary>
        public enum Index
        {
            ConnectingFormat = 6,
            TurnOffFlightModeAlertMsg = 14,
            Retry = 0,
            Canceling = 10,
            TurnOffFlightModeAlertTitle = 13,
            FailedConnectionAlertTitle = 11,
            GoBack = 3,
            NoNetworksAlertMessage = 17,
            AuthorizingFormat = 7,
            CheckingFormat = 8,
            NoNetworksAlertTitle = 16,
            TurnOffFlightModeMsg = 15,
            CancelConnect = 2,
            PleaseWaitFindingNetworks = 5,
            ConnectedFormat = 9,
            PleaseWait = 4,
            FailedConnectionAlertFormat = 12,
            ChooseNetwork = 1,
        }

        public static readonly ZString Retry;
        public static readonly ZString ChooseNetwork;
        public static readonly ZString CancelConnect;
        public static readonly ZString GoBack;
        public static readonly ZString PleaseWait;
        public static readonly ZString PleaseWaitFindingNetworks;
        public static readonly ZString ConnectingFormat;
        public static readonly ZString AuthorizingFormat;
        public static readonly ZString CheckingFormat;
        public static readonly ZString ConnectedFormat;
        public static readonly ZString Canceling;
        public static readonly ZString FailedConnectionAlertTitle;
        public static readonly ZString FailedConnectionAlertFormat;
        public static readonly ZString TurnOffFlightModeAlertTitle;
        public static readonly ZString TurnOffFlightModeAlertMsg;
        public static readonly ZString TurnOffFlightModeMsg;
        public static readonly ZString NoNetworksAlertTitle;
        public static readonly ZString NoNetworksAlertMessage;

        /// <summary>
        /// Holds all 18 loaded entries in asset order, so a caller can index it with a cast Index
        /// value instead of using the named fields.
        /// </summary>
        public static readonly ZString[] Strings;
        public static readonly string Source = "asset:/ZenraNix/NetworkSetup.zsb";
        public static readonly int Version = 2;

        static NetworkSetupListenerStrings()
        {
            ZString uriString = Source;
            // The count 18 must equal the highest Index value plus one, because positions 0
            // through 17 are read below.
            Strings = Load(uriString, Version, 18);
            Retry = Strings[0];
            ChooseNetwork = Strings[1];
            CancelConnect = Strings[2];
            GoBack = Strings[3];
            PleaseWait = Strings[4];
            PleaseWaitFindingNetworks = Strings[5];
            ConnectingFormat = Strings[6];
            AuthorizingFormat = Strings[7];
            CheckingFormat = Strings[8];
            ConnectedFormat = Strings[9];
            Canceling = Strings[10];
            FailedConnectionAlertTitle = Strings[11];
            FailedConnectionAlertFormat = Strings[12];
            TurnOffFlightModeAlertTitle = Strings[13];
            TurnOffFlightModeAlertMsg = Strings[14];
            TurnOffFlightModeMsg = Strings[15];
            NoNetworksAlertTitle = Strings[16];
            NoNetworksAlertMessage = Strings[17];
        }
    }
}
