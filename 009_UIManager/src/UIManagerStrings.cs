/*
 * Loads the ten strings used by the no-space, denied-request, device-limit and service-version
 * alerts from the asset named by Source at the given Version. The static constructor runs the load
 * once and then copies positions 0 through 9 into named fields. Index, the assignments and the
 * asset must all keep the same order.
 */
using System;
using ZAP.Core;

namespace UIManager
{
    public sealed class UIManagerStrings : ZStringTable
    {
        /// <summary>
        /// The NoSpaceAlert entries fill positions 0 through 3: a title, a message and two options.
        /// The other alerts use consecutive title and message pairs, such as DeviceLimitAlertTitle
        /// at 6 and its message at 7.
        /// </summary>
        public enum Index
        {
            ServiceVersionNotSupportedAlertMessage = 9,
            ServiceVersionNotSupportedAlertTitle = 8,
            DeviceLimitAlertMessage = 7,
            NoSpaceAlertContinueOption = 2,
            RequestDeniedTitle = 4,
            NoSpaceAlertMessage = 1,
            NoSpaceAlertTitle = 0,
            DeviceLimitAlertTitle = 6,
            RequestDeniedMessage = 5,
            NoSpaceAlertEnableOption = 3,
        }

        public static readonly ZString NoSpaceAlertTitle;
        public static readonly ZString NoSpaceAlertMessage;
        public static readonly ZString NoSpaceAlertContinueOption;
        public static readonly ZString NoSpaceAlertEnableOption;
        public static readonly ZString RequestDeniedTitle;
        public static readonly ZString RequestDeniedMessage;
        public static readonly ZString DeviceLimitAlertTitle;
        public static readonly ZString DeviceLimitAlertMessage;
        public static readonly ZString ServiceVersionNotSupportedAlertTitle;
        public static readonly ZString ServiceVersionNotSupportedAlertMessage;

        public static readonly ZString[] Strings;
        public static readonly string Source = "asset:/ZenraNix/UIManager.zsb";
        public static readonly int Version = 2;

        static UIManagerStrings()
        {
            ZString uriString = Source;
            // Ten matches positions 0 through 9, which are read below.
            Strings = Load(uriString, Version, 10);
            NoSpaceAlertTitle = Strings[0];
            NoSpaceAlertMessage = Strings[1];
            NoSpaceAlertContinueOption = Strings[2];
            NoSpaceAlertEnableOption = Strings[3];
            RequestDeniedTitle = Strings[4];
            RequestDeniedMessage = Strings[5];
            DeviceLimitAlertTitle = Strings[6];
            DeviceLimitAlertMessage = Strings[7];
            ServiceVersionNotSupportedAlertTitle = Strings[8];
            ServiceVersionNotSupportedAlertMessage = Strings[9];
        }
    }
}
