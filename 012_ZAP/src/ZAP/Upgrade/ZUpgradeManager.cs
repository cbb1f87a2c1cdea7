/*
 * Declares the upgrade types. ZUpgradeManager is an empty ZObject wrapper. ZUpgradeEvent copies
 * the state, installed-software mask, progress and forced flag out of a native event and then
 * disposes it. ZNewBasebandFirmwareEvent carries no data and disposes at once. ZUpgradeEvent.Last
 * asks the native side for the most recent upgrade event and inflates it.
 */
using System;
using ZAP.Core;

namespace ZAP.Upgrade
{
    public class ZUpgradeManager : ZObject
    {
        public ZUpgradeManager()
        {
        }
    }

    public class ZUpgradeEvent : ZEvent
    {
        /// <summary>
        /// One bit per component, bits 0 to 11, combined in the Type mask read from "swInstalled".
        /// For example, Type 5 is OS plus ZAP (1 | 4), and Type &amp; RootFS tests a single bit.
        /// </summary>
        public static int OS =        1 << 0;
        public static int RootFS =    1 << 1;
        public static int ZAP =       1 << 2;
        public static int BBFW =      1 << 3;
        public static int DockFW =    1 << 4;
        public static int Asset =     1 << 5;
        public static int Blob =      1 << 6;
        public static int eOS =       1 << 7;
        public static int eRootFS =   1 << 8;
        public static int eZAP =      1 << 9;
        public static int eBBFW =     1 << 10;
        public static int OTABBFW =   1 << 11;

        public enum UpgradeState 
        {
            None        = 0,
            Successful  = 1,
            Pending     = 2,
            Downloading = 3,
            Extracting  = 4,
            Failed      = 5,
            Waiting     = 6,
            Verifying   = 7,
            Transferring = 8,
            Decrypting  = 9,
            Cancelled   = 10
        }
        
        private static readonly ZString state = "state";
        public readonly UpgradeState State;
        
        private static readonly ZString installType = "swInstalled";
        public readonly int Type;
        
        private static readonly ZString progress = "progress";
        public readonly int Progress;
        
        private static readonly ZString forced = "forced";
        public readonly bool Forced;
        
        public static ZUpgradeEvent Last
        {
            // Each read calls NZUpgradeEvent_Last again and inflates a new wrapper.
            get { return (ZUpgradeEvent)Inflate(NZUpgradeEvent_Last()); }
        }
        
        public ZUpgradeEvent(IntPtr obj)
            : base(obj)
        {
            // The int is cast with no range check, so a value above 10 is kept as an unnamed
            // UpgradeState.
            State = (UpgradeState)GetIntField(state);
            Type = GetIntField(installType);
            Progress = GetIntField(progress);
            Forced = (GetIntField(forced) != 0);

            Dispose();
        }

        [System.Runtime.InteropServices.DllImport("__Internal", EntryPoint = "NZUpgradeEvent_Last")]
        private static extern IntPtr NZUpgradeEvent_Last();
    }

    public class ZNewBasebandFirmwareEvent : ZEvent
    {
        internal ZNewBasebandFirmwareEvent(IntPtr obj)
            : base(obj) 
        {
            // Disposed inside the constructor; the event carries no fields, so only its type
            // conveys anything.
            Dispose();
        }
    }
}
