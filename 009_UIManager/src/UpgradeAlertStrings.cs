/*
 * Supplies the seven strings shown on the upgrade overlay: one Progress template and the messages
 * chosen per upgrade phase or component. They are loaded once in the static constructor and copied
 * from positions 0 through 6 into named fields.
 */
using System;
using ZAP.Core;

namespace UIManager
{
    public sealed class UpgradeAlertStrings : ZStringTable
    {
        public enum Index
        {
            OSMsg = 3,
            VerifyingMsg = 5,
            TransferringMsg = 6,
            DownloadingMsg = 4,
            Progress = 0,
            ZAPMsg = 1,
            BBFWMsg = 2,
        }

        /// <summary>
        /// The upgrade listener passes Progress to ZI18N.FormatPosition with a single numeric
        /// argument. It does this both for reported event progress and for its own timer-driven
        /// estimate.
        /// </summary>
        public static readonly ZString Progress;
        public static readonly ZString ZAPMsg;
        public static readonly ZString BBFWMsg;
        public static readonly ZString OSMsg;
        public static readonly ZString DownloadingMsg;
        public static readonly ZString VerifyingMsg;
        public static readonly ZString TransferringMsg;

        public static readonly ZString[] Strings;
        public static readonly string Source = "asset:/ZenraNix/UpgradeAlert.zsb";
        public static readonly int Version = 2;

        static UpgradeAlertStrings()
        {
            ZString uriString = Source;
            Strings = Load(uriString, Version, 7);
            Progress = Strings[0];
            ZAPMsg = Strings[1];
            BBFWMsg = Strings[2];
            OSMsg = Strings[3];
            DownloadingMsg = Strings[4];
            VerifyingMsg = Strings[5];
            TransferringMsg = Strings[6];
        }
    }
}
