/*
 * Exposes the native download manager singleton and routes its progress events to managed
 * handlers. Init lazily wraps the native instance in Instance and creates a ZDownloadWifiManager,
 * which subscribes to OnDownloadProgress. GetInstance runs Init on every call, and Component ties
 * Init and Shutdown to component startup and shutdown. Subscribing goes through a per-thread
 * proxy: the first handler on a thread requests ZDownloadProgressEvent from ZEventDistributor,
 * HandleEvent turns each event into a delegate call, and removing the last handler withdraws the
 * request. Task operations forward to NZDownloadManager_ natives and inflate returned handles into
 * ZDownload, ZList or enumerator objects.
 */
using ZAP.Core;
using System;
using System.Runtime.InteropServices;
using System.Collections;
using System.Threading;

using ZAP.Storage;

namespace ZAP.Download
{
    public sealed class ZDownloadManager : ZObject, IEnumerable
    {
        /// <summary>
        /// Each thread has one proxy, kept in a thread-local data slot, which holds the combined
        /// delegate for the handlers added on that thread; proxies on different threads do not
        /// share handlers.
        /// </summary>
        internal sealed class ZDownloadManagerProxy : IZEventHandler
        {
            private static readonly LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot();

            internal static ZDownloadManagerProxy MyProxy
            {
                get
                {
                    // GetData returns null on a thread that has no proxy yet, and the constructor
                    // stores the new proxy in the slot, so later reads on the same thread return
                    // that same proxy.
                    ZDownloadManagerProxy data = Thread.GetData(proxySlot) as ZDownloadManagerProxy;

                    if (data == null)
                        data = new ZDownloadManagerProxy();

                    return data;
                }
            }

            internal ZString name;
            internal ZDownloadManager.DownloadProgressDelegate downloadProgressDelegate = null;

            internal ZDownloadManagerProxy()
            {
                // The name includes the current context's name, so proxies on different contexts
                // get distinct names.
                name = ZString.Concat("ZDownloadManager.ZDownloadManagerProxy.", ZContext.Context.Name);

                // Registration runs once per proxy, and the slot check in MyProxy limits that to
                // one proxy per thread.
                ZContext.Context.RegisterEventHandler(this, typeof(ZDownloadProgressEvent));
                Thread.SetData(proxySlot, this);
            }

            public ZString Name
            {
                get { return name; }
            }

            public bool HandleEvent(ZEvent evt)
            {
                ZDownloadProgressEvent del = evt as ZDownloadProgressEvent;

                if (del != null)
                {
                    if (downloadProgressDelegate != null)
                    {
                        // Init is 0, so adding it leaves the number unchanged: a Status of Running
                        // (4) reaches handlers as state 4, Running.
                        downloadProgressDelegate(del.Download, del.Transferred, del.Total, (ZDownload.DownloadState)
                                            ((int)ZDownload.DownloadState.Init + (int)del.Status));
                    }
                }

                // Returns false for every event, including ones it passed to handlers.
                return false;
            }
        }

        public delegate void DownloadProgressDelegate(ZDownload download, int transferred, int total, ZDownload.DownloadState state);
        public static event DownloadProgressDelegate OnDownloadProgress
        {
            add
            {
                ZDownloadManagerProxy proxy = ZDownloadManagerProxy.MyProxy;

                // The first handler on this thread requests the event type from the distributor,
                // and later additions only extend the delegate chain.
                if (proxy.downloadProgressDelegate == null)
                {
                    ZEventDistributor.Instance.RequestEvent(typeof(ZDownloadProgressEvent));
                }

                proxy.downloadProgressDelegate += value; // add the downloadProgressDelegate passed in
            }
            remove
            {
                ZDownloadManagerProxy proxy = ZDownloadManagerProxy.MyProxy;

                proxy.downloadProgressDelegate -= value; // remove the downloadProgressDelegate passed in

                // Once the last handler is removed the chain is null, and the event request is
                // withdrawn.
                if (proxy.downloadProgressDelegate == null)
                {
                    ZEventDistributor.Instance.UnrequestEvent(typeof(ZDownloadProgressEvent));
                }
            }
        }

        /// <summary>
        /// Set by Init and cleared by Shutdown.
        /// </summary>
        public static ZDownloadManager Instance;
        /// <summary>
        /// Created once by Init and not cleared by Shutdown, so the WiFi manager and its event
        /// subscriptions survive a Shutdown and Init cycle.
        /// </summary>
        static ZDownloadWifiManager downloadWiFiManager;

        public class Component : ZComponent
        {
            /// <summary>
            /// The component declares no dependencies.
            /// </summary>
            static readonly System.Type[] dependencies = { };
            public override System.Type[] Dependencies
            {
                get { return dependencies; }
            }

            public override void Init()
            {
                ZDownloadManager.Init();
            }

            public override void Shutdown()
            {
                ZDownloadManager.Shutdown();
            }
        }

        [DllImport("__Internal")]
        private static extern IntPtr NZDownloadManager_Instance();
        [DllImport("__Internal")]
        private static extern IntPtr NZDownloadManager_StartDownload(IntPtr mgr, IntPtr name, IntPtr type, IntPtr remoteURI, IntPtr localURI, uint prio);

        [DllImport("__Internal")]
        private static extern ZResultCode NZDownloadManager_PauseAll(IntPtr mgr);
        [DllImport("__Internal")]
        private static extern ZResultCode NZDownloadManager_ResumeAll(IntPtr mgr);
        [DllImport("__Internal")]
        private static extern ZResultCode NZDownloadManager_CancelAll(IntPtr mgr);

        [DllImport("__Internal")]
        private static extern IntPtr NZDownloadManager_GetEnumerator(IntPtr mgr);
        [DllImport("__Internal")]
        private static extern IntPtr NZDownloadManager_GetTasksByType(IntPtr mgr, IntPtr type);
        [DllImport("__Internal")]
        private static extern int NZDownloadManager_GetNumTasksByType(IntPtr mgr, IntPtr type);

        [DllImport("__Internal")]
        private static extern uint NZDownloadManager_GetMaxPrio(IntPtr mgr, byte isFgTask);
        [DllImport("__Internal")]
        private static extern int NZDownloadManager_HasFgTasks(IntPtr mgr);


        public ZDownloadManager(IntPtr obj) : base(obj) { }

        public bool HasFgTasks
        {
            // property HasFgTasks
            get { return (NZDownloadManager_HasFgTasks(_obj) != 0); }
        }

        /// <summary>
        /// Init does nothing once both fields are set, so repeated calls create nothing new; after
        /// a Shutdown, the next call recreates only Instance.
        /// </summary>
        public static ZDownloadManager GetInstance()
        {
            Init();
            return Instance;
        }

        private static void Init()
        {
            if (Instance == null)
            {
                // Instance is assigned before the WiFi manager is built, so GetInstance calls made
                // later by that manager's handlers find it already set.
                Instance = new ZDownloadManager(NZDownloadManager_Instance());
            }

            if (downloadWiFiManager == null)
            {
                downloadWiFiManager = new ZDownloadWifiManager();
            }
        }

        private static void Shutdown()
        {
            if (Instance != null)
            {
                // The wrapper is disposed before the field is cleared, and a later GetInstance
                // wraps the native singleton afresh.
                Instance.Dispose();
                Instance = null;
            }
        }

        public ZDownload StartDownload(ZString name, ZString type, ZString remoteURI, ZString localURI, uint prio)
        {
            // Passes the raw handles of the ZString arguments, so a null argument throws
            // NullReferenceException before the native call. The inflated result is cast to
            // ZDownload.
            return (ZDownload)ZObject.Inflate(NZDownloadManager_StartDownload(_obj, name._obj, type._obj, remoteURI._obj, localURI._obj, prio));
        }

        public ZResultCode PauseAll()
        {
            return NZDownloadManager_PauseAll(_obj);
        }

        public ZResultCode ResumeAll()
        {
            return NZDownloadManager_ResumeAll(_obj);
        }

        public ZResultCode CancelAll()
        {
            return NZDownloadManager_CancelAll(_obj);
        }

        public IEnumerator GetEnumerator()
        {
            // The native enumerator handle is inflated and cast, so foreach over the manager walks
            // the native task list.
            return (IEnumerator)ZObject.Inflate(NZDownloadManager_GetEnumerator(_obj));
        }

        public ZList GetTasksByType(ZString type)
        {
            // Builds the list on the native side; GetNumTasksByType asks only for the count.
            return (ZList)ZObject.Inflate(NZDownloadManager_GetTasksByType(_obj, type._obj));
        }

        public int GetNumTasksByType(ZString type)
        {
            return NZDownloadManager_GetNumTasksByType(_obj, type._obj);
        }

        public uint GetMaxPrio(bool isFgTask)
        {
            // The bool crosses as the byte 1 or 0.
            return NZDownloadManager_GetMaxPrio(_obj, (byte)(isFgTask ? 1 : 0));
        }

        public void UserRequestsDownloads()
        {
            // These three forward to the shared WiFi manager created in Init, so they rely on Init
            // having run.
            downloadWiFiManager.UserRequestsDownloads();
        }

        public void RequestMoreWiFiTime()
        {
            downloadWiFiManager.RequestMoreWiFiTime();
        }
    
        public bool DownloadManagerDoingTheUsersBidding()
        {
            return downloadWiFiManager.DownloadManagerDoingTheUsersBidding();
        }
    }
}
