/*
 * Holds the sign-in and service-request strings, loaded in one step when the class is first used.
 * The static constructor converts Source to a ZString, asks the inherited Load for 18 entries at
 * Version, and copies positions 0 through 17 into named read-only fields. Entries whose names end
 * in Format are stored exactly as loaded. No formatting is applied to them here.
 */
using System;
using ZAP.Core;

namespace UIManager
{
    public sealed class ServiceRequestStrings : ZStringTable
    {
        /// <summary>
        /// Each Index value matches the position its field is read from. For example, UserID is 13
        /// and Password is 14, matching the assignments from Strings[13] and Strings[14].
        /// </summary>
        public enum Index
        {
            RhapsodySansaURL = 12,
            YahooSansaURL = 11,
            PleaseSignInMessageFormat = 2,
            PleaseSignInTitle = 0,
            SignInFailed = 1,
            ServiceUnavailableMessageFormat = 9,
            CancelSignIn = 6,
            SignInFailedMessageFormat = 3,
            GoBack = 10,
            SignInNow = 4,
            Password = 14,
            TryAgain = 7,
            UserID = 13,
            PasswordExplanationFormat1 = 16,
            TryToSignInAgain = 5,
            UserIDExplanationFormat = 15,
            PasswordExplanationFormat2 = 17,
            ServiceUnavailableTitleFormat = 8,
        }

        public static readonly ZString PleaseSignInTitle;
        public static readonly ZString SignInFailed;
        public static readonly ZString PleaseSignInMessageFormat;
        public static readonly ZString SignInFailedMessageFormat;
        public static readonly ZString SignInNow;
        public static readonly ZString TryToSignInAgain;
        public static readonly ZString CancelSignIn;
        public static readonly ZString TryAgain;
        public static readonly ZString ServiceUnavailableTitleFormat;
        public static readonly ZString ServiceUnavailableMessageFormat;
        public static readonly ZString GoBack;
        public static readonly ZString YahooSansaURL;
        public static readonly ZString RhapsodySansaURL;
        public static readonly ZString UserID;
        public static readonly ZString Password;
        public static readonly ZString UserIDExplanationFormat;
        public static readonly ZString PasswordExplanationFormat1;
        public static readonly ZString PasswordExplanationFormat2;

        /// <summary>
        /// All entries in load order. Each named field below is set from one element of this array,
        /// so the two views must be kept in step.
        /// </summary>
        public static readonly ZString[] Strings;
        public static readonly string Source = "asset:/ZenraNix/ServiceRequest.zsb";
        public static readonly int Version = 2;

        static ServiceRequestStrings()
        {
            ZString uriString = Source;
            // Asking for 18 entries keeps Strings[17], the last position read below, in range.
            Strings = Load(uriString, Version, 18);
            PleaseSignInTitle = Strings[0];
            SignInFailed = Strings[1];
            PleaseSignInMessageFormat = Strings[2];
            SignInFailedMessageFormat = Strings[3];
            SignInNow = Strings[4];
            TryToSignInAgain = Strings[5];
            CancelSignIn = Strings[6];
            TryAgain = Strings[7];
            ServiceUnavailableTitleFormat = Strings[8];
            ServiceUnavailableMessageFormat = Strings[9];
            GoBack = Strings[10];
            YahooSansaURL = Strings[11];
            RhapsodySansaURL = Strings[12];
            UserID = Strings[13];
            Password = Strings[14];
            UserIDExplanationFormat = Strings[15];
            PasswordExplanationFormat1 = Strings[16];
            PasswordExplanationFormat2 = Strings[17];
        }
    }
}
