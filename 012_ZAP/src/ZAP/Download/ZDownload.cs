/*
 * Wraps one native download task, identified by the handle in _obj, and forwards every property
 * and method to an NZDownload_ function bound through "__Internal". Nothing is cached on the
 * managed side, so each read shows the native state at that moment. String properties wrap the
 * returned native pointer in a new ZString on every read, and native int or byte flags become
 * bools by testing for nonzero. The DownloadState enum names the status numbers that
 * ZDownloadProgressEvent and ZDownloadManager cast into it. The static GetFgPrio and GetBgPrio
 * turn a priority order into a priority value, which the tests pass to StartDownload.
 */
using System;
using System.Runtime.InteropServices;

using ZAP.Core;
using ZAP.Service;
using ZAP.Storage;


namespace ZAP.Download
{
    public class ZDownload : ZDataItem
    {
        /// <summary>
        /// Values count up from Init = 0 to Removed = 12, then PrioChanged = 14 and CancelAll = 15
        /// are pinned, so 13 has no name. Inserting or moving a member shifts every later number.
        /// Casting an int with no member, such as 13, still yields a DownloadState, just an unnamed
        /// one.
        /// </summary>
        public enum DownloadState
        {
            // order important! these are direct mappings of NZDownload::DownloadState (#defines in .h file)
            Init,
            Starting,
            Connecting,
            Connected,
            Running,
            Paused,
            Resumed,
            Cancelled,
            Err,
            Fail,
            Done,
            Added,
            Removed,
            CancelAll = 15,
            PrioChanged = 14
        }

        /// <summary>
        /// Pause, Resume and Cancel return the native result code as is, and the wrappers below add
        /// no checks of their own.
        /// </summary>
        [DllImport("__Internal")]
        private static extern ZResultCode NZDownload_Pause(IntPtr download);
        [DllImport("__Internal")]
        private static extern ZResultCode NZDownload_Resume(IntPtr download);
        [DllImport("__Internal")]
        private static extern ZResultCode NZDownload_Cancel(IntPtr download);

        // properties
        [DllImport("__Internal")]
        private static extern IntPtr NZDownload_GetName(IntPtr download);
        [DllImport("__Internal")]
        private static extern IntPtr NZDownload_GetType(IntPtr download);
        [DllImport("__Internal")]
        private static extern IntPtr NZDownload_GetRemoteURI(IntPtr download);
        [DllImport("__Internal")]
        private static extern IntPtr NZDownload_GetLocalURI(IntPtr download);
        /// <summary>
        /// Transferred and Total cross as 32-bit ints, the width the extern signatures declare.
        /// </summary>
        [DllImport("__Internal")]
        private static extern int NZDownload_GetTransferred(IntPtr download);
        [DllImport("__Internal")]
        private static extern int NZDownload_GetTotal(IntPtr download);
        [DllImport("__Internal")]
        private static extern uint NZDownload_GetPrio(IntPtr download);
        /// <summary>
        /// The priority class crosses as a byte, which the PrioClass property maps to and from a
        /// bool as nonzero or 1/0.
        /// </summary>
        [DllImport("__Internal")]
        private static extern byte NZDownload_GetPrioClass(IntPtr download);
        [DllImport("__Internal")]
        private static extern uint NZDownload_GetPrioOrder(IntPtr download);
        [DllImport("__Internal")]
        private static extern void NZDownload_SetPrio(IntPtr download, uint value);
        [DllImport("__Internal")]
        private static extern void NZDownload_SetPrioClass(IntPtr download, byte prioClass);
        [DllImport("__Internal")]
        private static extern void NZDownload_SetPrioOrder(IntPtr download, uint prioOrder);

        // priorities
        [DllImport("__Internal")]
        private static extern uint NZDownload_GetFgPrio(uint value);
        [DllImport("__Internal")]
        private static extern uint NZDownload_GetBgPrio(uint value);

        // downloadtasks state
        [DllImport("__Internal")]
        private static extern int NZDownload_IsPaused(IntPtr download);
        [DllImport("__Internal")]
        private static extern int NZDownload_IsRunning(IntPtr download);
        [DllImport("__Internal")]
        private static extern int NZDownload_IsCancelled(IntPtr download);

        [DllImport("__Internal")]
        private static extern void NZDownload_SetSendRunEvents(IntPtr download);

        // error
        [DllImport("__Internal")]
        private static extern ZResultCode NZDownload_GetError(IntPtr download);
        [DllImport("__Internal")]
        private static extern ErrorCode NZDownload_GetServiceError(IntPtr download);

        /// <summary>
        /// obj is the native download handle, and every member below passes the inherited _obj to
        /// native code.
        /// </summary>
        public ZDownload(IntPtr obj) : base(obj) { }

        public static bool FgPriorityClass = true;
        public static bool BgPriorityClass = true;

        /// <summary>
        /// Each read wraps a fresh native pointer in a new ZString, so two reads give distinct
        /// objects and should not be compared by reference.
        /// </summary>
        public virtual ZString Name
        {
            // property Name
            get { return new ZString(NZDownload_GetName(_obj)); }
        }

        public virtual ZString Type
        {
            // property Type
            get { return new ZString(NZDownload_GetType(_obj)); }
        }

        /// <summary>
        /// Prio, PrioClass and PrioOrder write straight through to native code with no range
        /// checks, and the getters return whatever the native side holds.
        /// </summary>
        public uint Prio
        {
            // property Prio
            get { return NZDownload_GetPrio(_obj); }
            set { NZDownload_SetPrio(_obj, value); }
        }

        public bool PrioClass
        {
            // property PrioClass
            get { return (NZDownload_GetPrioClass(_obj) != 0); }
            set { NZDownload_SetPrioClass(_obj, (byte)(value ? 1 : 0)); }
        }

        public uint PrioOrder
        {
            // property PrioOrder
            get { return NZDownload_GetPrioOrder(_obj); }
            set { NZDownload_SetPrioOrder(_obj, value); }
        }

        public virtual ZString RemoteURI
        {
            // property RemoteURI
            get { return new ZString(NZDownload_GetRemoteURI(_obj)); }
        }

        public virtual ZString LocalURI
        {
            // property LocalURI
            get { return new ZString(NZDownload_GetLocalURI(_obj)); }
        }

        public int Transferred
        {
            // property Transferred
            get { return NZDownload_GetTransferred(_obj); }
        }

        public int Total
        {
            // property Total
            get { return NZDownload_GetTotal(_obj); }
        }


        /// <summary>
        /// The three flags are separate native queries, so reading them one after another is not
        /// atomic and the task can change state between reads.
        /// </summary>
        public bool IsPaused
        {
            // property IsPaused
            get { return (NZDownload_IsPaused(_obj) != 0); }
        }
        public bool IsCancelled
        {
            // property IsCancelled
            get { return (NZDownload_IsCancelled(_obj) != 0); }
        }
        public bool IsRunning
        {
            // property IsRunning
            get { return (NZDownload_IsRunning(_obj) != 0); }

        }

        /// <summary>
        /// This property is write-only and has no getter.
        /// </summary>
        public bool SendRunEvents
        {
            // property SendRunEvents
            set { NZDownload_SetSendRunEvents(_obj); }
        }


        /// <summary>
        /// Error is the engine result code and ServiceError a separate ErrorCode from the service
        /// layer; both are fetched anew on each access.
        /// </summary>
        public ZResultCode Error
        {
            // property Error
            get { return NZDownload_GetError(_obj); }
        }

        public ErrorCode ServiceError
        {
            // property ServiceError
            get { return NZDownload_GetServiceError(_obj); }
        }

        /// <summary>
        /// These act on this one task only, while ZDownloadManager has PauseAll, ResumeAll and
        /// CancelAll for every task.
        /// </summary>
        public ZResultCode Pause()
        {
            return NZDownload_Pause(_obj);
        }

        public ZResultCode Resume()
        {
            return NZDownload_Resume(_obj);
        }

        public ZResultCode Cancel()
        {
            return NZDownload_Cancel(_obj);
        }


        /// <summary>
        /// For example, PrioTest passes GetFgPrio(0) for its first ten downloads and GetFgPrio(i)
        /// for the rest, and hands each result to StartDownload as prio.
        /// </summary>
        public static uint GetFgPrio(uint prioOrder)
        {
            return NZDownload_GetFgPrio(prioOrder);
        }

        public static uint GetBgPrio(uint prioOrder)
        {
            return NZDownload_GetBgPrio(prioOrder);
        }

    }
}
