/*
 * Connects a native streamer to a channel and turns tune-status events into ZMediaProviderState
 * snapshots for OnStateChange handlers. Delivery goes through a proxy kept in a thread-local data
 * slot, so each thread that adds handlers, connects or disconnects uses its own proxy. That proxy
 * holds the handler list, the connected channel and the last snapshot. Connect sets the channel
 * that HandleEvent needs before it reports anything, and Disconnect or a failed Connect clears it.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using ZAP.Core;
namespace ZAP.MediaProvider
{
    public class ZMediaProviderStreamer : ZObject
    {
		public delegate void StateChangeDelegate(ZMediaProviderState state);

        [DllImport ("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZMediaProviderStreamer_Connect (IntPtr streamer, IntPtr chan, out IntPtr mediaList);

        [DllImport ("__Internal", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZMediaProviderStreamer_Disconnect (IntPtr streamer);
        
        [DllImport ("__Internal", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZMediaProviderStreamer_ForceTransition (IntPtr streamer);

        public ZMediaProviderStreamer (IntPtr obj) : base(obj)
        {   
        }

        private sealed class ZMediaProviderStreamerProxy : IZEventHandler
        {
            /// <summary>
            /// One slot is allocated for the whole process, and Thread.GetData and SetData keep a
            /// separate value in it for each thread.
            /// </summary>
            public static readonly LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot ();

            ZString name;

            ZChannel channel;

            internal StateChangeDelegate stateChangeDelegates = null;

            private ZMediaProviderState lastState = null;

            /// <summary>
            /// Registers the new proxy for ZTuneStatusEvent with the current context and stores it
            /// in the calling thread's slot, so MyProxy finds it on later calls from this thread.
            /// </summary>
            private ZMediaProviderStreamerProxy ()
            {
                this.name = ZString.Concat ("ZMediaProviderStreamerProxy.", ZContext.Context.Name);
                ZContext.Context.RegisterEventHandler (this, typeof(ZTuneStatusEvent));
                Thread.SetData (proxySlot, this);
            }

            public ZString Name
            {
                get
                {
                    return name;
                }
            }

            public ZChannel Channel
            {
                get
                {
                    return channel;
                }
                set
                {
                    channel = value;
                }
            }

            public static ZMediaProviderStreamerProxy MyProxy
            {
                get
                {
                    // GetData returns null for a thread that has never set the slot, so the first
                    // call on each thread creates and registers a proxy.
                    ZMediaProviderStreamerProxy e = (ZMediaProviderStreamerProxy)Thread.GetData (proxySlot);

                    if (e == null)
                    {
                        e = new ZMediaProviderStreamerProxy();
                    }
                    return e;
                }
            }

            public bool HandleEvent (ZEvent evt)
            {
                ZTuneStatusEvent tuneStatusEvent = evt as ZTuneStatusEvent;

                // Events become states only while handlers exist and Connect has set a channel.
                if (tuneStatusEvent != null && stateChangeDelegates != null && Channel != null)
                {
                    ZMediaProviderState sta = new ZMediaProviderState(Channel);
                    sta.SetChannelStatus(tuneStatusEvent.Status);
                    sta.SetChannelError(tuneStatusEvent.ErrorCode);

                    // The first state after the proxy is created keeps AllFields, and later ones
                    // mark only what differs from the previous event's state. The Connecting state
                    // sent by Connect is not stored here.
                    if (lastState != null)
                    {
                        sta.SetChangedFlagsFrom(lastState);
                    }

                    lastState = sta;

                    stateChangeDelegates (sta);

                    // Handlers are notified first. Then, for a service-updating error, the
                    // provider's lineup is refreshed, and the log names the provider, or NULL when
                    // the channel has none.
                    if (tuneStatusEvent.ErrorCode == ZResultCode.MediaProviderServiceUpdating)
                    {
                        ZLog.Log(ZLog.ID.Error, ZString.Format("{0} Error in {1} media provider - refreshing lineup",
                            tuneStatusEvent.ErrorCode, sta.MediaProvider != null ? sta.MediaProvider.Name.ToString() : "NULL"));
                        if(sta.MediaProvider != null)
                        {
                            sta.MediaProvider.RefreshLineup();
                        }
                    }
                }

                return false;
            }
        }

        public event StateChangeDelegate OnStateChange
        {
            add
            {
                // The event request goes out only when the first handler is added to an empty
                // list.
                ZMediaProviderStreamerProxy proxy = ZMediaProviderStreamerProxy.MyProxy;
                if (proxy.stateChangeDelegates == null)
                {
                    ZEventDistributor.Instance.RequestEvent (typeof(ZTuneStatusEvent));
                }
                proxy.stateChangeDelegates += value;
            }

            remove
            {
                ZMediaProviderStreamerProxy proxy = ZMediaProviderStreamerProxy.MyProxy;
                proxy.stateChangeDelegates -= value;
                // UnrequestEvent is called whenever the list is empty after a removal.
                if (proxy.stateChangeDelegates == null)
                {
                    ZEventDistributor.Instance.UnrequestEvent (typeof(ZTuneStatusEvent));
                }
            }
        }

        public ZAP.MediaUtils.ZMediaList Connect (ZChannel chan)
        {
            IntPtr ml;

            ZMediaProviderStreamerProxy proxy = ZMediaProviderStreamerProxy.MyProxy;
            proxy.Channel = chan;

            // Handlers get a Connecting state before the native call. chan must be non-null,
            // because its handle is read below.
            if (proxy.stateChangeDelegates != null)
            {
                ZMediaProviderState sta = new ZMediaProviderState(chan);
                sta.SetChannelStatus(SPTuneStatus.Connecting);
                proxy.stateChangeDelegates(sta);
            }

            ZResultCode resultCode = NZMediaProviderStreamer_Connect (_obj, chan._obj, out ml);

            if (resultCode != ZResultCode.OK)
            {
                // A failed connect clears the proxy's channel before throwing, so later tune
                // events are not reported for it.
                proxy.Channel = null;
                throw new ZException (resultCode, "{0}.Connect({1})", this, chan.ServiceURI);
            }
            else if (ml == IntPtr.Zero)
            {
                // A successful call that returns no media list also clears the channel and returns
                // null.
                proxy.Channel = null;
                return null;
            }
            else
            {
                return (ZAP.MediaUtils.ZMediaList)ZObject.Inflate (ml);
            }
        }

        public void Disconnect ()
        {
            ZMediaProviderStreamerProxy proxy = ZMediaProviderStreamerProxy.MyProxy;
            // Cleared before the native call, so tune events stop being reported even if
            // Disconnect then throws.
            proxy.Channel = null;

            ZResultCode resultCode = NZMediaProviderStreamer_Disconnect (_obj);
            if (resultCode != ZResultCode.OK)
            {
                throw new ZException (resultCode, "{0}.Disconnect()", this);
            }
        }

        public ZAP.MediaUtils.ZMediaObject ForceTransition ()
        {
            ZObject o = ZObject.Inflate (NZMediaProviderStreamer_ForceTransition (_obj));
            // Returns null when the inflated object is not a ZMediaObject.
            return o as ZAP.MediaUtils.ZMediaObject;
        }
    }
}
