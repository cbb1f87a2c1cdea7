/*
 * Wraps the native media recorder as one shared instance. The nested Component declares the
 * ZAPManager and ZMediaManager components as dependencies; its Init wraps the native handle and
 * its Shutdown disposes it. Record and StopRecording pass the native handles of their arguments to
 * the natives and turn any result other than OK into a ZMediaRecorderException. State changes
 * arrive as ZMediaRecorderState events. A per-thread RecorderProxy registers for them with that
 * thread's ZContext and passes them to that thread's OnStateChange listeners. The event
 * distributor is asked for these events while a proxy has listeners.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using ZAP.Core;
using ZAP.MediaUtils;

namespace ZAP.MediaRecorder
{
    /// <summary>
    /// Managed handle on the native media recorder, created by Component.Init and released by
    /// Component.Shutdown. Progress of every recording is reported through OnStateChange.
    /// </summary>
    public sealed class ZMediaRecorder : ZObject
    {
        public class Component : ZComponent
        {
            /// <summary>
            /// These are returned as Dependencies, and the component list places them before this
            /// component.
            /// </summary>
            private static readonly Type[] dependencies = new Type[] { typeof(ZAPManager.Component), typeof(ZMediaManager.Component) };

            public Component()
            {
            }

            public override Type[] Dependencies
            {
                get { return dependencies; }
            }

            public override void Init()
            {
                ZMediaRecorder.Init();
            }

            public override void Shutdown()
            {
                ZMediaRecorder.Shutdown();
            }
        }

        #region P/Invoke
        /// <summary>
        /// __Internal binds to natives linked into the running executable rather than to a separate
        /// library.
        /// </summary>
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZMediaRecorder_Instance();

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZMediaRecorder_Record(IntPtr recorder, IntPtr mediaObject, IntPtr sectionName);

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZMediaRecorder_StopRecording(IntPtr recorder, IntPtr mediaObject);
        #endregion

        /// <summary>
        /// This is null before Component.Init and after Shutdown, and Instance returns it without a
        /// check.
        /// </summary>
        private static ZMediaRecorder instance;

        public static ZMediaRecorder Instance
        {
            get { return instance; }
        }

        private static void Init()
        {
            instance = new ZMediaRecorder(NZMediaRecorder_Instance());
        }

        private static void Shutdown()
        {
            // This needs a prior Init. The field is then cleared, so Instance yields null
            // afterwards.
            instance.Dispose();
            instance = null;
        }

        public ZMediaRecorder(IntPtr obj) : base(obj)
        {
        }

        public delegate void StateChangeDelegate(ZMediaRecorderState state);

        /// <summary>
        /// Starts recording the media object into the storage section. Each change of the
        /// recording is sent as a ZMediaRecorderState.
        /// </summary>
        public void Record(ZMediaObject mediaObject, ZString sectionName)
        {
            // A null section name is sent as IntPtr.Zero. mediaObject is dereferenced for its
            // handle, so it must not be null.
            ZResultCode result = NZMediaRecorder_Record(_obj, mediaObject._obj, (sectionName == null) ? IntPtr.Zero : sectionName._obj);
            if (result != ZResultCode.OK)
            {
                throw new ZMediaRecorderException(result, string.Format("ZMediaRecorder.Record({0}, {1})", mediaObject, sectionName));
            }
        }

        public void StopRecording(ZMediaObject mediaObject)
        {
            ZResultCode result = NZMediaRecorder_StopRecording(_obj, mediaObject._obj);
            if (result != ZResultCode.OK)
            {
                throw new ZMediaRecorderException(result, string.Format("ZMediaRecorder.StopRecording({0})", mediaObject));
            }
        }

        /// <summary>
        /// The state event is requested when a thread adds its first listener and released when
        /// its last one is removed.
        /// </summary>
        public event StateChangeDelegate OnStateChange
        {
            add
            {
                // MyProxy creates and registers the proxy for the calling thread on first use, so
                // a removal can create one as well.
                RecorderProxy proxy = RecorderProxy.MyProxy;
                // The event is requested only when this thread's chain goes from empty to one
                // listener. Each thread has its own proxy, so each thread makes its own request.
                if (proxy.stateChangeDelegates == null)
                    ZEventDistributor.Instance.RequestEvent(typeof(ZMediaRecorderState));
                proxy.stateChangeDelegates += value;
            }
            remove
            {
                RecorderProxy proxy = RecorderProxy.MyProxy;
                proxy.stateChangeDelegates -= value;
                // Removing the last listener leaves the chain null, which releases this thread's
                // request.
                if (proxy.stateChangeDelegates == null)
                    ZEventDistributor.Instance.UnrequestEvent(typeof(ZMediaRecorderState));
            }
        }

        /// <summary>
        /// One proxy per thread, so listeners are called on the context of the thread that added
        /// them.
        /// </summary>
        internal sealed class RecorderProxy : IZEventHandler
        {
            /// <summary>
            /// This is a thread-local slot holding each thread's proxy, and it is allocated once
            /// when the class is first used.
            /// </summary>
            private static readonly LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot();

            internal ZString name;
            internal StateChangeDelegate stateChangeDelegates;

            internal RecorderProxy()
            {
                name = ZString.Concat("ZMediaRecorder.Proxy.", ZContext.Context.Name);
                // The proxy registers for recorder state events with the current context, then
                // stores itself in the slot so later MyProxy calls on this thread reuse it.
                ZContext.Context.RegisterEventHandler(this, typeof(ZMediaRecorderState));
                Thread.SetData(proxySlot, this);
            }

            internal static RecorderProxy MyProxy
            {
                get
                {
                    // The as cast yields null both for an empty slot and for a value of another
                    // type, and either case creates a new proxy.
                    RecorderProxy proxy = Thread.GetData(proxySlot) as RecorderProxy;
                    if (proxy == null)
                        proxy = new RecorderProxy();
                    return proxy;
                }
            }

            public ZString Name
            {
                get { return name; }
            }

            public bool HandleEvent(ZEvent evt)
            {
                ZMediaRecorderState state = evt as ZMediaRecorderState;
                // Other event types, and events arriving while no listener is attached, are
                // ignored.
                if (state != null && stateChangeDelegates != null)
                {
                    stateChangeDelegates(state);
                }
                // This returns false whether or not any listener ran.
                return false;
            }
        }
    }
}
