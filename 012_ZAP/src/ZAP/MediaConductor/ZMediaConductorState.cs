using System;
using System.Threading;

using ZAP.Core;
using ZAP.MediaPlayer;
using ZAP.MediaProvider;
using ZAP.MediaUtils;

namespace ZAP.MediaConductor
{
    //========================================================================

    /// <summary>The state of the <see cref="ZMediaConductorModel">MediaConductor Model</see></summary>
    /// <remarks>
    /// <p>You usually get a ZMediaConductorState by waiting for 
    /// a media conductor state change event</p>.
    /// </remarks>
    public class ZMediaConductorState : ZObject
    {
        /// <summary>This states sequence number.</summary>
        /// <remarks>
        /// <p>Each time a new state is created a new number is assigned to it.
        /// This counter increments forever.</p>
        /// <p>This field is useful in determine the order states occur in.</p>
        /// </remarks>
        public readonly int StateCounter;

        /// <summary>The time this state became active (in UTC)</summary>
        public readonly DateTime StateUTC;

        #region Construction --------------------------------------------------

        /// <summary>Create a copy of a ZMediaConductorState object</summary>
        protected ZMediaConductorState(ZMediaConductorState copyMe)
        {
            StateCounter = copyMe.StateCounter;
            StateUTC = copyMe.StateUTC;
            whatChanged = copyMe.WhatChanged;
            playerState = copyMe.PlayerState;
            providerState = copyMe.ProviderState;
            recorderState = copyMe.RecorderState;
            originator = copyMe.OriginatingMediaObject;
            options = copyMe.Options;
            channel = copyMe.Channel;
            mediaProvider = copyMe.MediaProvider;
            channelStatus = copyMe.ChannelStatus;
            channelErrorCode = copyMe.ChannelErrorCode;
        }

        /// <summary>Create a new ZMediaConductorState object</summary>
        protected ZMediaConductorState()
        {
            lock (stateCounterLock)
            {
                StateCounter = stateCounter++;
            }
            StateUTC = DateTime.UtcNow;
            whatChanged = ChangedFlags.AllFields;
            playerState = null;
            providerState = null;
            recorderState = null;
            originator = null;
            channel = null;
            mediaProvider = null;
            channelStatus = SPTuneStatus.Successful;
            channelErrorCode = ZResultCode.OK;
        }

        #endregion Construction -----------------------------------------------


        #region ChangedFlags --------------------------------------------------

        /// <summary>Usage flags used by the ZMediaConductorState object</summary>
        /// <remarks>
        /// <p>Call <see cref="HasModifiedField"/> to check to see if a state field has changed.</p>
        /// </remarks>
        [Flags]
        public enum ChangedFlags
        {
            /// <summary>No fields have changed</summary>
            NoFields = 0x00,
            /// <summary>The <see cref="ZMediaConductorState.PlayerState"/> has changed</summary>
            PlayerState = 0x0001,
            /// <summary>The <see cref="ZMediaConductorState.ProviderState"/> has changed</summary>
            ProviderState = 0x0002,
            /// <summary>The <see cref="ZMediaConductorState.RecorderState"/> has changed</summary>
            RecorderState = 0x0004,
            /// <summary>The <see cref="ZMediaConductorState.OriginatingMediaObject"/> has changed</summary>
            OriginatingMediaObject = 0x0008,
            /// <summary>The <see cref="ZMediaConductorState.Options"/> has changed</summary>
            Options = 0x0010,
            /// <summary>The user attempted to retune to the same channel</summary>
            UserRequestedRetune = 0x0020,
            /// <summary>The <see cref="ZMediaConductorState.Channel"/> has changed</summary>
            Channel = 0x0100,
            /// <summary>The <see cref="ZMediaConductorState.MediaProvider"/> has changed</summary>
            MediaProvider = 0x0200,
            /// <summary>The <see cref="ZMediaConductorState.ChannelStatus"/> or <see cref="ZMediaConductorState.ChannelErrorCode"/> has changed</summary>
            ChannelErrorStatus = 0x0400,
            /// <summary>Our internal AllFields flag</summary>
            AllFields = 0xFFFF,
        }

        #endregion ChangedFlags -----------------------------------------------

        #region Accessors -----------------------------------------------------

        /// <summary>A list of flags indicating which ZMediaConductorState fields have changed</summary>
        /// <remarks>
        /// <p>Call <see cref="HasModifiedField"/> to see if a specific state field has changed.</p>
        /// </remarks>
        public ChangedFlags WhatChanged { get { return whatChanged; } }

        /// <summary>The current ZMediaPlayerState</summary>
        public ZMediaPlayerState PlayerState { get { return playerState; } }

        /// <summary>The current ZMediaProviderState</summary>
        public ZMediaProviderState ProviderState { get { return providerState; } }

        /// <summary>The current IZRecordingState</summary>
        public IZRecordingState RecorderState { get { return recorderState; } }

        /// <summary>The current ZMediaObject being used for input</summary>
        public ZMediaObject OriginatingMediaObject { get { return originator; } }

        /// <summary>The current ZMediaConductorOptions</summary>
        public ZMediaConductorOptions Options { get { return options; } }

        #region Channel Stuff -------------------------------------------------

        /// <summary>The last channel requested to tuned</summary>
        public ZChannel Channel { get { return channel; } }

        /// <summary>The current media provider tuned to a channel (or null if none)</summary>
        public ZMediaProvider MediaProvider { get { return mediaProvider; } }

        /// <summary>Returns the current ChannelTuneStatus value</summary>
        public SPTuneStatus ChannelStatus { get { return channelStatus; } }

        /// <summary>Returns the current channel error code</summary>
        public ZResultCode ChannelErrorCode { get { return channelErrorCode; } }

        #endregion Channel Stuff ----------------------------------------------

        #endregion Accessors --------------------------------------------------

        #region Public functions ----------------------------------------------

        /// <summary>Tests whether or not a state field has been modified</summary>
        public bool HasModifiedField(ChangedFlags flags)
        {
            if(flags == ChangedFlags.NoFields)  return false;
            return ((whatChanged & flags) == flags);
        }

        #endregion Public functions -------------------------------------------


        #region State Modificatoin --------------------------------------------

        /// <summary>Sets the automatic state modification fields</summary>
        /// <remarks>
        /// <p>Note the state fields can't be directly changed.
        /// However each time a new state is created this
        /// is where the state is told what has changed</p>
        /// </remarks>
        internal void SetWhatChanged(ChangedFlags what) { whatChanged = what; }

        /// <summary>Modify the PlayerState</summary>
        /// <remarks>
        /// <p>This is the only way to set the <see cref="ZMediaConductorState.PlayerState">PlayerState</see>
        /// for a ZMediaConductorState.</p>
        /// </remarks>
        internal void SetPlayerState(ZMediaPlayerState state) { playerState = state; }

        /// <summary>Modify the ProviderState</summary>
        /// <remarks>
        /// <p>This is the only way to set the <see cref="ZMediaConductorState.ProviderState">ProviderState</see>
        /// for a ZMediaConductorState.</p>
        /// </remarks>
        internal void SetProviderState(ZMediaProviderState state)
        {
            providerState = state;
            if(state != null)
            {
                channel = state.Channel;
                mediaProvider = state.MediaProvider;
                channelStatus = state.ChannelStatus;
                channelErrorCode = state.ChannelError;
            }
            else
            {
                channel = null;
                mediaProvider = null;
                channelStatus = SPTuneStatus.Successful;
                channelErrorCode = ZResultCode.OK;
            }
        }

        /// <summary>Modify the RecordingState</summary>
        /// <remarks>
        /// <p>This is the only way to set the <see cref="ZMediaConductorState.RecorderState">RecorderState</see>
        /// for a ZMediaConductorState.</p>
        /// </remarks>
        internal void SetRecorderState(IZRecordingState state) { recorderState = state; }

        /// <summary>Modify the OriginatingMedia</summary>
        /// <remarks>
        /// <p>This is the only way to set the <see cref="ZMediaConductorState.OriginatingMediaObject">OriginatingMediaObject</see>
        /// for a ZMediaConductorState.</p>
        /// </remarks>
        internal void SetOriginatingMediaObject(ZMediaObject mo) { originator = mo; }

        /// <summary>Modify the Options</summary>
        /// <remarks>
        /// <p>This is the only way to set the <see cref="ZMediaConductorState.Options">Options</see>
        /// for a ZMediaConductorState.</p>
        /// </remarks>
        internal void SetOptions(ZMediaConductorOptions op) { options = op; }

        /// <summary>Make a copy of this ZMediaConductorState</summary>
        public virtual ZMediaConductorState Clone() { return new ZMediaConductorState(this); }

        /// <summary>A state factory method</summary>
        internal static ZMediaConductorState CreateZMediaConductorState()
        {
            return new ZMediaConductorState();
        }

        #endregion State Modificatoin -----------------------------------------


        #region Private Fields ------------------------------------------------

        ChangedFlags whatChanged;
        ZMediaPlayerState playerState = null;
        ZMediaProviderState providerState = null;
        IZRecordingState recorderState = null;
        ZMediaObject originator = null;
        ZMediaConductorOptions options = null;
        ZChannel channel = null;
        ZMediaProvider mediaProvider = null;
        SPTuneStatus channelStatus = SPTuneStatus.Successful;
        ZResultCode channelErrorCode = ZResultCode.OK;

        // Our local state counter and lock
        //
        static int stateCounter = 100;
        static object stateCounterLock = new object();

        #endregion Private Fields ---------------------------------------------
    }


    #region ZMediaConductorStateEvent ---------------------------------------------

    //========================================================================

    /// <summary>A ZEvent for announcing the distribution of MediaConductor state</summary>
    internal class ZMediaConductorStateEvent : ZEvent
    {
        public readonly ZMediaConductorState State;

        private ZMediaConductorStateEvent(ZMediaConductorState state) { State = state; }

        internal static void PostEvent(ZMediaConductorState state)
        {
            ZMediaConductorStateEvent evt = new ZMediaConductorStateEvent(state);
            ZEventDistributor.Instance.DistributeEvent(evt);
        }
    }

    #endregion ZMediaConductorStateEvent --------------------------------------------

    #region ZMediaConductorUserActionEvent --------------------------------------------

    //========================================================================

    /// <summary>A ZEvent for announcing the availability of a new UserActionData struct</summary>
    internal class ZMediaConductorUserActionEvent : ZEvent
    {
        public readonly ZMediaConductorModel.UserActionData Data;
        internal ZMediaConductorUserActionEvent(ZMediaConductorModel.UserActionData data) { Data = data; }

        internal static void PostEvent(ZMediaConductorModel.UserAction action, bool allowed)
        {
            ZMediaConductorModel.UserActionData data = new ZMediaConductorModel.UserActionData(action, allowed);
            ZMediaConductorUserActionEvent evt = new ZMediaConductorUserActionEvent(data);
            ZEventDistributor.Instance.DistributeEvent(evt);
        }
    }

    #endregion ZMediaConductorUserActionEvent -----------------------------------------

    #region ZMediaConductorShuffleRepeatEvent --------------------------------------------

    //========================================================================

    /// <summary>A ZEvent for announcing a change of the shuffle and repeat settings</summary>
    internal class ZMediaConductorShuffleRepeatEvent : ZEvent
    {
        public readonly bool Shuffle;
        public readonly bool Repeat;

        private ZMediaConductorShuffleRepeatEvent(bool shuffle, bool repeat) { Shuffle = shuffle; Repeat = repeat; }

        internal static void PostEvent(bool shuffle, bool repeat)
        {
            ZMediaConductorShuffleRepeatEvent evt = new ZMediaConductorShuffleRepeatEvent(shuffle, repeat);
            ZEventDistributor.Instance.DistributeEvent(evt);
        }
    }

    #endregion ZMediaConductorShuffleRepeatEvent --------------------------------------------

    #region ZMediaConductorIncrementPlayCountEvent --------------------------------------------

    //========================================================================

    internal class ZMediaConductorIncrementPlayCountEvent : ZEvent
    {
        public readonly ZMediaObject Media;
        public readonly DateTime PlayedUTC;

        private ZMediaConductorIncrementPlayCountEvent(ZMediaObject media, DateTime whenPlayed) { Media = media; PlayedUTC = whenPlayed; }

        public static void PostEvent(ZMediaObject media, DateTime whenPlayed)
        {
            if(media != null)
            {
                ZMediaConductorIncrementPlayCountEvent evt = new ZMediaConductorIncrementPlayCountEvent(media, whenPlayed);
                ZEventDistributor.Instance.DistributeEvent(evt);
            }
        }
    }

    #endregion ZMediaConductorIncrementPlayCountEvent --------------------------------------------

    #region ZMediaConductorIncrementSkipCountEvent --------------------------------------------

    //========================================================================

    internal class ZMediaConductorIncrementSkipCountEvent : ZEvent
    {
        public readonly ZMediaObject Media;

        private ZMediaConductorIncrementSkipCountEvent(ZMediaObject media) { Media = media; }

        public static void PostEvent(ZMediaObject media)
        {
            if(media != null)
            {
                ZMediaConductorIncrementSkipCountEvent evt = new ZMediaConductorIncrementSkipCountEvent(media);
                ZEventDistributor.Instance.DistributeEvent(evt);
            }
        }
    }

    #endregion ZMediaConductorIncrementSkipCountEvent --------------------------------------------

    #region ZMediaConductorUpdateBookmarkEvent --------------------------------------------

    //========================================================================

    internal class ZMediaConductorUpdateBookmarkEvent : ZEvent
    {
        public readonly ZMediaObject Media;
        public readonly int MediaPositionInMs;

        private ZMediaConductorUpdateBookmarkEvent(ZMediaObject media, int mediaPositionInMs) { Media = media; MediaPositionInMs = mediaPositionInMs; }

        public static void PostEvent(ZMediaObject media, int mediaPositionInMs)
        {
            if(media != null)
            {
                ZMediaConductorUpdateBookmarkEvent evt = new ZMediaConductorUpdateBookmarkEvent(media, mediaPositionInMs);
                ZEventDistributor.Instance.DistributeEvent(evt);
            }
        }
    }

    #endregion ZMediaConductorUpdateBookmarkEvent --------------------------------------------

    #region ZMediaConductorRetuneChannelEvent --------------------------------------------

    //========================================================================

    internal class ZMediaConductorRetuneChannelEvent : ZEvent
    {
        public readonly ZChannel Channel;
        public readonly ZMediaConductorOptions Options;

        private ZMediaConductorRetuneChannelEvent(ZChannel channel, ZMediaConductorOptions options) { Channel = channel; Options = options; }

        public static void PostEvent(ZChannel channel, ZMediaConductorOptions options)
        {
            if(channel != null)
            {
                ZMediaConductorRetuneChannelEvent evt = new ZMediaConductorRetuneChannelEvent(channel, options);
                ZEventDistributor.Instance.DistributeEvent(evt);
            }
        }
    }

    #endregion ZMediaConductorRetuneChannelEvent --------------------------------------------

    #region ZMediaConductorFastSeekEvent --------------------------------------------

    //========================================================================

    internal class ZMediaConductorFastSeekEvent : ZEvent
    {
        private ZMediaConductorFastSeekEvent() { }

        public static void PostEvent()
        {
            ZMediaConductorFastSeekEvent evt = new ZMediaConductorFastSeekEvent();
            ZEventDistributor.Instance.DistributeEvent(evt);
        }
    }

    #endregion ZMediaConductorFastSeekEvent --------------------------------------------

    #region ZMediaConductorCloseStreamerEvent --------------------------------------------

    //========================================================================

    internal class ZMediaConductorCloseStreamerEvent : ZEvent
    {
        public readonly ZMediaProviderStreamer Streamer;

        private ZMediaConductorCloseStreamerEvent(ZMediaProviderStreamer streamer) { Streamer = streamer; }

        public static void PostEvent(ZMediaProviderStreamer streamer)
        {
            if(streamer != null)
            {
                ZMediaConductorCloseStreamerEvent evt = new ZMediaConductorCloseStreamerEvent(streamer);
                ZEventDistributor.Instance.DistributeEvent(evt);
            }
        }
    }

    #endregion ZMediaConductorCloseStreamerEvent --------------------------------------------

    #region ZMediaConductorTuneStreamerEvent --------------------------------------------

    //========================================================================

    internal class ZMediaConductorTuneStreamerEvent : ZEvent
    {
        public readonly ZChannel Channel;
        public readonly ZMediaConductorOptions Options;

        private ZMediaConductorTuneStreamerEvent( ZChannel channel
                                                , ZMediaConductorOptions options
                                                )
        {
            Channel = channel;
            Options = options;
        }

        public static void PostEvent( ZChannel channel
                                    , ZMediaConductorOptions options
                                    )
        {
            if(channel != null)
            {
                ZMediaConductorTuneStreamerEvent evt = new ZMediaConductorTuneStreamerEvent( channel
                                                                                           , options
                                                                                           );
                ZEventDistributor.Instance.DistributeEvent(evt);
            }
        }
    }

    #endregion ZMediaConductorTuneStreamerEvent --------------------------------------------

    #region ZMediaConductorStartPauseBufferEvent --------------------------------------------

    //========================================================================

    internal class ZMediaConductorStartPauseBufferEvent : ZEvent
    {
        public readonly ZPauseBuffer PauseBuffer;
        public readonly bool Startup;

        private ZMediaConductorStartPauseBufferEvent(ZPauseBuffer buffer, bool startup) { PauseBuffer = buffer; Startup = startup; }

        public static void PostStartupEvent(ZPauseBuffer buffer)
        {
            ZMediaConductorStartPauseBufferEvent evt = new ZMediaConductorStartPauseBufferEvent(buffer, true);
            ZEventDistributor.Instance.DistributeEvent(evt);
        }

        public static void PostShutdownEvent(ZPauseBuffer buffer)
        {
            ZMediaConductorStartPauseBufferEvent evt = new ZMediaConductorStartPauseBufferEvent(buffer, false);
            ZEventDistributor.Instance.DistributeEvent(evt);
        }
    }

    #endregion ZMediaConductorStartPauseBufferEvent --------------------------------------------

    #region ZMediaConductorProxy --------------------------------------------

    //========================================================================

    /// <summary>An event handler for receiving MediaConductor state over the ZEventDistributor</summary>
    internal sealed class ZMediaConductorProxy : IZEventHandler
    {
        #region Construction ------------------------------------------------

        internal ZMediaConductorProxy()
        {
            name = ZString.Concat((ZString)"ZMediaConductorProxy.", ZContext.Context.Name);
            ZContext.Context.RegisterEventHandler(this, typeof(ZMediaConductorStateEvent));
            ZContext.Context.RegisterEventHandler(this, typeof(ZMediaConductorUserActionEvent));
            ZContext.Context.RegisterEventHandler(this, typeof(ZMediaConductorShuffleRepeatEvent));
            Thread.SetData(proxySlot, this);
        }

        /// <summary>
        /// Proxy objects are thread specific. The thread slot holds our proxy
        /// object for this thread.
        /// </summary>
        static readonly LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot();

        /// <summary>This is the singleton instance access method for each thread</summary>
        internal static ZMediaConductorProxy MyProxy
        {
            get
            {
                ZMediaConductorProxy obj = Thread.GetData(proxySlot) as ZMediaConductorProxy;
                if(obj == null)
                {
                    obj = new ZMediaConductorProxy();
                }
                return obj;
            }
        }

        #endregion Construction ---------------------------------------------



        #region IZEventHandler Interface ------------------------------------

        /// <summary>A name for use in logging</summary>
        public ZString Name { get { return name; } }

        internal void AddDelegate(ZMediaConductorModel.StateChangeDelegate handler)
        {
            if(stateChangeDelegates == null)
            {
                ZEventDistributor.Instance.RequestEvent(typeof(ZMediaConductorStateEvent));
            }
            stateChangeDelegates += handler;
        }

        internal void RemoveDelegate(ZMediaConductorModel.StateChangeDelegate handler)
        {
            stateChangeDelegates -= handler;
            if(stateChangeDelegates == null)
            {
                ZEventDistributor.Instance.UnrequestEvent(typeof(ZMediaConductorStateEvent));
            }
        }

        internal void AddUADelegate(ZMediaConductorModel.UserActionDelegate handler)
        {
            if(onUserAction == null)
            {
                ZEventDistributor.Instance.RequestEvent(typeof(ZMediaConductorUserActionEvent));
            }
            onUserAction += handler;
        }

        internal void RemoveUADelegate(ZMediaConductorModel.UserActionDelegate handler)
        {
            onUserAction -= handler;
            if(onUserAction == null)
            {
                ZEventDistributor.Instance.UnrequestEvent(typeof(ZMediaConductorUserActionEvent));
            }
        }

        internal void AddShuffleRepeatDelegate(ZMediaConductorModel.ShuffleRepeatDelegate handler)
        {
            if(onShuffleRepeat == null)
            {
                ZEventDistributor.Instance.RequestEvent(typeof(ZMediaConductorShuffleRepeatEvent));
            }
            onShuffleRepeat += handler;
        }

        internal void RemoveShuffleRepeatDelegate(ZMediaConductorModel.ShuffleRepeatDelegate handler)
        {
            onShuffleRepeat -= handler;
            if(onShuffleRepeat == null)
            {
                ZEventDistributor.Instance.UnrequestEvent(typeof(ZMediaConductorShuffleRepeatEvent));
            }
        }

        public bool HandleEvent(ZEvent evt)
        {
            ZMediaConductorStateEvent sEvt = evt as ZMediaConductorStateEvent;
            if(sEvt != null)
            {
                if(stateChangeDelegates != null)
                {
                    stateChangeDelegates(sEvt.State);
                }
                return false;
            }

            ZMediaConductorUserActionEvent uaEvt = evt as ZMediaConductorUserActionEvent;
            if(uaEvt != null)
            {
                if(onUserAction != null)
                {
                    onUserAction(uaEvt.Data);
                }
                return false;
            }

            ZMediaConductorShuffleRepeatEvent srEvt = evt as ZMediaConductorShuffleRepeatEvent;
            if(srEvt != null)
            {
                if(onShuffleRepeat != null)
                {
                    onShuffleRepeat(srEvt.Shuffle, srEvt.Repeat);
                }
                return false;
            }

            return false;
        }

        #endregion IZEventHandler Interface ---------------------------------

        #region Private Fields ----------------------------------------------

        ZString                           name;
        ZMediaConductorModel.StateChangeDelegate    stateChangeDelegates;
        ZMediaConductorModel.UserActionDelegate     onUserAction;
        ZMediaConductorModel.ShuffleRepeatDelegate  onShuffleRepeat;

        #endregion Private Fields -------------------------------------------
    }

    #endregion ZMediaConductorProxy --------------------------------------------

    #region ZMediaConductorDBHelper --------------------------------------------

    //========================================================================

    public class ZMediaConductorDBHelper : ZFacelessApplet, IZEventHandler
    {
        #region Construction --------------------------------------------

        internal ZMediaConductorDBHelper()
        {
            ZContext context = new ZContext(ZAPManager.Instance.RootContext, ConductorDBHelperName, this, System.Threading.ThreadPriority.BelowNormal, null);
            context.Start();
        }

        static readonly ZString ConductorDBHelperName = new ZString("MediaConductorDBHelper");

        #endregion Construction -----------------------------------------

        #region IZEventHandler Interface --------------------------------

        public bool HandleEvent(ZEvent evt)
        {
            ZMediaConductorIncrementPlayCountEvent pcEvt = evt as ZMediaConductorIncrementPlayCountEvent;
            if(pcEvt != null)
            {
                ZMediaObject mediaObject = pcEvt.Media;
                if((mediaObject != null) && (mediaObject.IsPersistent))
                {
                    try
                    {
                        DateTime start = DateTime.Now;

                        mediaObject.PlayCount++;
                        mediaObject.Update(ZMediaObject.PlayCountField);
                        mediaObject.Played = pcEvt.PlayedUTC;
                        mediaObject.Update(ZMediaObject.PlayedField);

                        TimeSpan ts = DateTime.Now.Subtract(start);

                        ZMetaData md = mediaObject.MetaData;
                        if((md != null) && (md.Title != null))
                        {
                        }
                    }
                    catch(ZException) { }
                }
                return true;
            }

            ZMediaConductorIncrementSkipCountEvent skEvt = evt as ZMediaConductorIncrementSkipCountEvent;
            if(skEvt != null)
            {
                ZMediaObject mediaObject = skEvt.Media;
                if((mediaObject != null) && (mediaObject.IsPersistent))
                {
                    try
                    {
                        DateTime start = DateTime.Now;

                        mediaObject.SkipCount++;
                        mediaObject.Update(ZMediaObject.SkipCountField);

                        TimeSpan ts = DateTime.Now.Subtract(start);

                        ZMetaData md = mediaObject.MetaData;
                        if((md != null) && (md.Title != null))
                        {
                        }
                    }
                    catch(ZException) { }
                }
                return true;
            }

            ZMediaConductorUpdateBookmarkEvent bmEvt = evt as ZMediaConductorUpdateBookmarkEvent;
            if(bmEvt != null)
            {
                ZMediaObject mediaObject = bmEvt.Media;
                if(mediaObject != null)
                {
                    try
                    {
                        DateTime start = DateTime.Now;

                        mediaObject.Bookmark = bmEvt.MediaPositionInMs;
                        mediaObject.Update(ZMediaObject.BookmarkField);

                        TimeSpan ts = DateTime.Now.Subtract(start);

                        ZMetaData md = mediaObject.MetaData;
                        if((md != null) && (md.Title != null))
                        {
                        }
                    }
                    catch(ZException) { }
                }
                return true;
            }
            return false;
        }

        #endregion IZEventHandler Interface -----------------------------

        #region ZFacelessApplet Overrides -------------------------------

        public override void Start(params object[] args)
        {
            ZContext.Context.RegisterEventHandler(this, typeof(ZMediaConductorIncrementPlayCountEvent));
            ZEventDistributor.Instance.RequestEvent(typeof(ZMediaConductorIncrementPlayCountEvent));
            ZContext.Context.RegisterEventHandler(this, typeof(ZMediaConductorIncrementSkipCountEvent));
            ZEventDistributor.Instance.RequestEvent(typeof(ZMediaConductorIncrementSkipCountEvent));
            ZContext.Context.RegisterEventHandler(this, typeof(ZMediaConductorUpdateBookmarkEvent));
            ZEventDistributor.Instance.RequestEvent(typeof(ZMediaConductorUpdateBookmarkEvent));
            ZMediaConductorModel.Instance.ConductorHelperStart();
        }

        public override void Stop()
        {
            ZEventDistributor.Instance.UnrequestEvent(typeof(ZMediaConductorIncrementPlayCountEvent));
            ZContext.Context.UnregisterEventHandler(this, typeof(ZMediaConductorIncrementPlayCountEvent));
            ZEventDistributor.Instance.UnrequestEvent(typeof(ZMediaConductorIncrementSkipCountEvent));
            ZContext.Context.UnregisterEventHandler(this, typeof(ZMediaConductorIncrementSkipCountEvent));
            ZEventDistributor.Instance.UnrequestEvent(typeof(ZMediaConductorUpdateBookmarkEvent));
            ZContext.Context.UnregisterEventHandler(this, typeof(ZMediaConductorUpdateBookmarkEvent));
        }

        ZString IZEventHandler.Name
        {
            get { return this.Name; }
        }

        #endregion ZFacelessApplet Overrides ---------------------------
    }

    #endregion ZMediaConductorDBHelper --------------------------------------------

    #region ZMC_NotRecordableException --------------------------------------------

    //========================================================================

    public class ZMC_NotRecordableException : ZException
    {
        public readonly ZMediaObject MediaObject;

        public ZMC_NotRecordableException(ZMediaObject mediaObject, ZResultCode resultCode, string message)
        : base(resultCode, message)
        {
            MediaObject = mediaObject;
        }
    }

    #endregion ZMC_NotRecordableException --------------------------------------------

    #region ZPauseBuffer --------------------------------------------

    //========================================================================

    public class ZPauseBuffer
    {
        private static readonly object PauseBufferLock = new object();
        private static ZPauseBuffer PauseBuffer = null;

        public ZPauseBuffer(ZString name, ZString recordSection, ZMediaProvider provider, ZMediaListIterator listIter, int maxDurationMilliseconds)
        {
            PauseBufferName = name;
            MaxDuration = maxDurationMilliseconds;
            recordSectionName = recordSection;
            mediaProvider = provider;
            mediaListIter = listIter;
        }

        private readonly ZString PauseBufferName;

        /// <summary>Configure the media conductor to make use of this pause buffer</summary>
        /// <remarks>
        /// <p>Only one pause buffer may be active in the conductor at a time. If a second pause buffer is activated the first is
        /// automatically deactivated.</p>
        /// </remarks>
        public void Activate()
        {
            ZMediaConductorStartPauseBufferEvent.PostStartupEvent(this);
        }

        /// <summary>Deactivate this pause buffer</summary>
        /// <remarks>
        /// <p>The active pause buffer can be deactivated either by calling Deactivate() or by activating
        /// another pause buffer.</p>
        /// <p>Deactivating the pause buffer does not automatically stop any media objects that may be recording in the buffer.
        /// The pause buffer simply tells the media conductor that it is no longer interested in performing the recording.</p>
        /// </remarks>
        public void Deactivate()
        {
            ZMediaConductorStartPauseBufferEvent.PostShutdownEvent(this);
        }

        private readonly int MaxDuration;
        private readonly ZMediaProvider mediaProvider;
        private ZMediaListIterator mediaListIter;
        private ZString recordSectionName;

        private void PauseBufferChanged(ZList list, int delta)
        {
            if(delta > 0)
            {
                lock(PauseBufferLock)
                {
                    if(list == mediaListIter.List)
                    {
                        MediaAddedToPauseBuffer();
                    }
                }
            }
        }

        private void MediaAddedToPauseBuffer()
        {
            // Get all the media objects up to the end to initiate a record op on (except for the current one).
            //
            ZMediaObject mediaObj;
            while(mediaListIter.Index < mediaListIter.Count - 1)
            {
                mediaListIter.Seek(1, System.IO.SeekOrigin.Current);
                mediaObj = mediaListIter.Current as ZMediaObject;
                IssueRecordForNext(mediaObj);
            }

            // Remove media objects from the beginning that are over the max duration.

            int maxAppendDur = MaxDuration + 120000;
            int dur = mediaListIter.Duration;
            while(dur > maxAppendDur)
            {
                ZMediaObject obj = mediaListIter.List[0] as ZMediaObject;
                int objDur = obj.Duration;

                if(dur - objDur > maxAppendDur)
                {
                    IZRecordable recordable = obj as IZRecordable;
                    if(recordable != null)
                    {
                        recordable.RemovedFromPauseBuffer();
                    }
                    mediaListIter.List.Remove(obj, 0);
                }
                else
                {
                    break;
                }

                dur = mediaListIter.Duration;
            }
        }

        internal void Startup()
        {
            lock(PauseBufferLock)
            {
                // First, deactivate any currently active pause buffers,
                //

#if !ZAP_FEATURE_MULTIPLE_PAUSEBUFFERS

                if(PauseBuffer != null)
                {
                    PauseBuffer.Shutdown();
                }

#endif

                if(mediaListIter != null)
                {
                    PauseBuffer = this;

                    // Initiate a record on the media objects.
                    //
                    mediaListIter.Seek(0, System.IO.SeekOrigin.Begin);
                    ZMediaObject mediaObj = mediaListIter.Current as ZMediaObject;
                    IssueRecordForNext(mediaObj);

                    // Request notifications of list changes
                    mediaListIter.List.OnMediaListChange += new ZMediaList.ZMediaListChangedDelegate(PauseBufferChanged);

                    // Request notifications of conductor state changes
                    ZMediaConductorModel.Instance.OnStateChange += new ZMediaConductorModel.StateChangeDelegate(ConductorStateChanged);

                    ZMediaProvider prov = ZMediaConductorModel.Instance.GetCurrentProvider();

                    if(prov == null || prov != mediaProvider)
                    {
                        this.Shutdown();
                    }
                }
            }
        }

        internal void Shutdown()
        {
            lock(PauseBufferLock)
            {
                if(PauseBuffer != null && PauseBuffer == this)
                {
                    mediaListIter.List.OnMediaListChange -= new ZMediaList.ZMediaListChangedDelegate(PauseBufferChanged);
                    ZMediaConductorModel.Instance.OnStateChange -= new ZMediaConductorModel.StateChangeDelegate(ConductorStateChanged);

                    mediaListIter.Seek(0, System.IO.SeekOrigin.Begin);
                    IZRecordable mediaObj = mediaListIter.Current as IZRecordable;
                    while(mediaObj != null)
                    {
                        mediaObj.RemovedFromPauseBuffer();
                        if(!mediaListIter.MoveNext()) break;
                        mediaObj = mediaListIter.Current as IZRecordable;
                    }

                    mediaListIter = null;
                    PauseBuffer = null;
                }
            }
        }

        private void ConductorStateChanged(ZMediaConductorState state)
        {
            ZMediaProviderState providerState = state.ProviderState;

            if(providerState != null
            && providerState.MediaProvider == this.mediaProvider
            && state.HasModifiedField(ZMediaConductorState.ChangedFlags.PlayerState)
            )
            {
                ZMediaPlayerState playerState = state.PlayerState;

                if(playerState.HasModifiedField(ZMediaPlayerState.ChangedFlags.MediaPosition)
                || playerState.HasModifiedField(ZMediaPlayerState.ChangedFlags.MediaListDuration)
                )
                {
                    HandleListDurationChanged(state);
                }
            }
        }

        private void HandleListDurationChanged(ZMediaConductorState state)
        {
            ZMediaPlayerState playerState = state.PlayerState;

            int dur = playerState.MediaListDurationInMs;
            int pos = playerState.MediaListPositionInMs;

            if(dur > pos && dur - pos >= MaxDuration)
            {
                ZMediaPlayer.PlayMode playMode = playerState.PlayMode;
                if(playMode != ZMediaPlayer.PlayMode.Stop && (playMode != ZMediaPlayer.PlayMode.FastForward))
                {
                    // Keep playback within the pause buffer window
                    ZMediaPlayer.Instance.PlayConfig( ZMediaPlayer.PlayMode.Play
                                                    , ZMediaPlayer.ScalingRatioMultiplier
                                                    , -MaxDuration
                                                    , System.IO.SeekOrigin.End
                                                    , ZMediaPlayer.OffsetType.List
                                                    );
                }
            }
        }

        private void IssueRecordForNext(ZMediaObject needToIssueRecord)
        {
            lock(PauseBufferLock)
            {
                if(needToIssueRecord != null)
                {
                    if(needToIssueRecord is IZRecordable)
                    {
                        IZRecordable mediaObj = needToIssueRecord as IZRecordable;
                        try
                        {
                            mediaObj.PauseBufferRecord(recordSectionName);
                        }
                        catch(Exception) { }
                    }
                    needToIssueRecord = null;
                }
            }
        }
    }

    #endregion ZPauseBuffer --------------------------------------------
}
