using System;
using System.Runtime.InteropServices;
using System.Threading;
using ZAP.Core;
using ZAP.Device;
using ZAP.MediaUtils;

namespace ZAP.CardMediaImpl
{
    /// <summary>
    /// Managed handle on the native service that scans storage cards for media, created by
    /// Component.Init and released by Component.Shutdown.
    /// </summary>
    public sealed class ZCardMediaImpl : ZObject
    {
        public class Component : ZComponent
        {
            private static readonly Type[] dependencies = new Type[] { typeof(ZDevice.Component), typeof(ZMediaManager.Component) };

            public Component()
            {
            }

            public override Type[] Dependencies
            {
                get { return dependencies; }
            }

            public override void Init()
            {
                ZCardMediaImpl.Init();
            }

            public override void Shutdown()
            {
                ZCardMediaImpl.Shutdown();
            }
        }

        #region P/Invoke
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZCardMediaImpl_Instance();

        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZCardMediaImpl_WatchCard(IntPtr impl, IntPtr card);
        #endregion

        private static ZCardMediaImpl instance;

        public static ZCardMediaImpl Instance
        {
            get { return instance; }
        }

        private static void Init()
        {
            instance = new ZCardMediaImpl(NZCardMediaImpl_Instance());
        }

        private static void Shutdown()
        {
            instance.Dispose();
            instance = null;
        }

        public ZCardMediaImpl(IntPtr obj) : base(obj)
        {
        }

        /// <summary>
        /// Called when a card is inserted or removed (complete false) and again when the scan of
        /// its media has finished (complete true).
        /// </summary>
        public delegate void ScanDelegate(ZStorageCard card, ZString cardID, bool cardPresent, bool complete);

        /// <summary>
        /// Watches the card for insertion and removal, scanning its media each time; progress is
        /// sent as a ScanEvent.
        /// </summary>
        public void WatchCard(ZStorageCard card)
        {
            ZResultCode result = NZCardMediaImpl_WatchCard(_obj, card._obj);
            if (result != ZResultCode.OK)
            {
                throw new ZException(result, "{0}.WatchCard({1})", this, card);
            }
        }

        /// <summary>
        /// The scan event is requested when a thread adds its first listener and released when
        /// its last one is removed.
        /// </summary>
        public event ScanDelegate OnScan
        {
            add
            {
                ScanProxy proxy = ScanProxy.MyProxy;
                if (proxy.scanDelegates == null)
                    ZEventDistributor.Instance.RequestEvent(typeof(ScanEvent));
                proxy.scanDelegates += value;
            }
            remove
            {
                ScanProxy proxy = ScanProxy.MyProxy;
                proxy.scanDelegates -= value;
                if (proxy.scanDelegates == null)
                    ZEventDistributor.Instance.UnrequestEvent(typeof(ScanEvent));
            }
        }

        /// <summary>
        /// Sent by the native side for a watched card. The fields are copied in the constructor.
        /// </summary>
        public sealed class ScanEvent : ZEvent
        {
            private static readonly ZString cardField = "card";
            private static readonly ZString cardIDField = "cardID";
            private static readonly ZString cardPresentField = "cardPresent";
            private static readonly ZString completeField = "complete";

            public readonly ZStorageCard Card;
            public readonly ZString CardID;
            public readonly bool CardPresent;
            public readonly bool Complete;

            public ScanEvent(IntPtr obj) : base(obj)
            {
                Card = GetZObjectField(cardField) as ZStorageCard;
                CardID = GetStringField(cardIDField, null);
                CardPresent = (GetIntField(cardPresentField) != 0);
                Complete = (GetIntField(completeField) != 0);
            }
        }

        /// <summary>
        /// One proxy per thread, so listeners are called on the context of the thread that added
        /// them.
        /// </summary>
        internal sealed class ScanProxy : IZEventHandler
        {
            private static readonly LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot();

            internal ZString name;
            internal ScanDelegate scanDelegates;

            internal ScanProxy()
            {
                name = ZString.Concat("ZCardMediaImpl.Proxy.", ZContext.Context.Name);
                ZContext.Context.RegisterEventHandler(this, typeof(ScanEvent));
                Thread.SetData(proxySlot, this);
            }

            internal static ScanProxy MyProxy
            {
                get
                {
                    ScanProxy proxy = Thread.GetData(proxySlot) as ScanProxy;
                    if (proxy == null)
                        proxy = new ScanProxy();
                    return proxy;
                }
            }

            public ZString Name
            {
                get { return name; }
            }

            public bool HandleEvent(ZEvent evt)
            {
                ScanEvent scanEvent = evt as ScanEvent;
                if (scanEvent != null && scanDelegates != null)
                {
                    scanDelegates(scanEvent.Card, scanEvent.CardID, scanEvent.CardPresent, scanEvent.Complete);
                }
                return false;
            }
        }
    }
}
