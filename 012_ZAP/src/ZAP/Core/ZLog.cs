using System;
using System.Runtime.InteropServices;

namespace ZAP.Core
{
    /// <summary>
    /// Device logging. Every message is filed under a log ID, and each ID has its own set of
    /// destinations; Log sends a message to the destinations of its ID. A ZLog instance is a named
    /// log file, optionally uploaded to a service address.
    /// </summary>
    public class ZLog : ZObject
    {
        public enum ID
        {
            GenericDebug,
            Error,
            Performance,
            ZAppletError,
            PowerManagement,
            PowerManagerVerbose,
            OppConnection,
            IP,
            DockVerbose,
            MixMaster,
            MixMaster_Verbose,
            DRMVerbose,
            UserSelection,
            Preload,
            PlaybackStarted,
            PlaybackEnded,
            VALROLIO_UPGRADE,
        }

        /// <summary>
        /// Flags; None and All stand for the empty and the full set.
        /// </summary>
        [Flags]
        public enum Destination
        {
            None = 0,
            Debug = 1,
            All = -1,
        }

        public class Component : ZComponent
        {
            private static readonly Type[] dependencies = new Type[] {};
            public override Type[] Dependencies { get { return dependencies; } }

            public override void Init() {}
            public override void Shutdown() {}
        }

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZLog_Create(IntPtr name, int upload, IntPtr uploadUri);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern void NZLog_Clear(IntPtr log);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern void NZLog_Post(IntPtr log, ID id, IntPtr message);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern void NZLog_Log(ID id, IntPtr message);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern Destination NZLog_GetDestination(ID id);
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern void NZLog_SetDestination(ID id, Destination destination);

        private ZLog(IntPtr obj) : base(obj)
        {
        }

        public static ZLog Create(ZString name, bool upload)
        {
            return Create(name, upload, null);
        }

        /// <summary>
        /// With upload set, the log is sent to uploadUri.
        /// </summary>
        public static ZLog Create(ZString name, bool upload, ZString uploadUri)
        {
            return new ZLog(NZLog_Create(name._obj, upload ? 1 : 0, uploadUri == null ? IntPtr.Zero : uploadUri._obj));
        }

        /// <summary>
        /// Messages are text: a '%' in them is written as it stands.
        /// </summary>
        public static void Log(ID id, ZString message)
        {
            NZLog_Log(id, message._obj);
        }

        /// <summary>
        /// True when messages of this ID go anywhere, so callers can skip building them.
        /// </summary>
        public static bool LogPreflight(ID id)
        {
            return GetDestination(id) != Destination.None;
        }

        public static Destination GetDestination(ID id)
        {
            return NZLog_GetDestination(id);
        }

        public static void SetDestination(ID id, Destination destination)
        {
            NZLog_SetDestination(id, destination);
        }

        public void Post(ID id, ZString message)
        {
            NZLog_Post(_obj, id, message._obj);
        }

        public void Clear()
        {
            NZLog_Clear(_obj);
        }
    }
}
