/*
 * Wraps a native media provider and records partner music events for it. A ZComponent with no
 * dependencies creates the static Instance from the native pointer at Init, and at Shutdown ends
 * logging before disposing it. The first GetStreamer call subscribes a handler to conductor state
 * changes. That handler follows the track this provider plays through pml and pmlLastState,
 * writing a request event when a titled track starts and a completion, skip, error or
 * station-change event when it ends.
 */
using System;
using ZAP.Core;
using ZAP.MediaConductor;
using ZAP.MediaPlayer;
using ZAP.MediaProvider;
using ZAP.MediaUtils;
using System.Runtime.InteropServices;

namespace WELROFEN.MediaProvider
{
    public class LCMediaProvider : ZMediaProvider
    {
        public LCMediaProvider(IntPtr obj) : base(obj)
        {
        }

        public override ZMediaProperties Properties
        {
            get { return (ZMediaProperties.NeedWiFi); }
        }

        public static LCMediaProvider Instance;

        [DllImport("__Internal", EntryPoint = "NLCMediaProvider_Instance", CharSet = CharSet.Ansi)]
        private static extern IntPtr NLCMediaProvider_Instance();

        // initialization
        private static void Init()
        {
            Instance = (LCMediaProvider)(ZObject.Inflate(NLCMediaProvider_Instance()));
        }

        private static void Shutdown()
        {
            // Logging stops first, so the handler is unsubscribed and any open track is closed
            // before Dispose. Shutdown needs Init to have set Instance.
            Instance.StopPartnerMusicLogging();
            Instance.Dispose();
            Instance = null;
        }

        public class Component : ZComponent
        {
            private readonly static Type[] dependencies = new Type[] { };

            public override Type[] Dependencies
            {
                get { return dependencies; }
            }

            public override void Init()
            {
                LCMediaProvider.Init();
            }

            public override void Shutdown()
            {
                LCMediaProvider.Shutdown();
            }
        }

        /// <summary>
        /// Maps the names root, track and stream to license fetch events. Track and stream also
        /// record eventData, and any other name writes nothing.
        /// </summary>
        public override void PartnerLogEntry(string eventIdName, ZString eventData)
        {
            PartnerMusicLogger p = new PartnerMusicLogger();
            if (eventIdName == "root")
            {
                p.etid = PartnerMusicLogger.EventTypeID.Fetch_Root_License;
                p.WriteToLog();
                return;
            }
            if (eventIdName == "track")
            {
                p.etid = PartnerMusicLogger.EventTypeID.Fetch_Track_License;
                p.mid = eventData;
                p.WriteToLog();
                return;
            }
            if (eventIdName == "stream")
            {
                p.etid = PartnerMusicLogger.EventTypeID.Fetch_Stream_License;
                p.mid = eventData;
                p.WriteToLog();
                return;
            }
        }
        
        /// <summary>
        /// pml is the event for the track now playing, or null when none is open. pmlLastState is
        /// the latest state seen for that track and supplies the position used when the event is
        /// closed.
        /// </summary>
        private PartnerMusicLogger pml;
        private ZMediaConductorState pmlLastState;
        private ZMediaConductorModel.StateChangeDelegate conductorStateChange;

        public override ZMediaProviderStreamer GetStreamer(int index)
        {
            // The null check keeps the handler subscribed at most once, however often streamers
            // are requested.
            if (conductorStateChange == null)
            {
                conductorStateChange = PartnerMusicLog_StateExaminer;
                ZMediaConductorModel.Instance.OnStateChange += conductorStateChange;
            }
            return base.GetStreamer(index);
        }

        private void StopPartnerMusicLogging()
        {
            if (conductorStateChange != null)
            {
                ZMediaConductorModel.Instance.OnStateChange -= conductorStateChange;
                conductorStateChange = null;
            }
            PartnerMusicLog_ClearCurrentLogSession();
        }

        private void PartnerMusicLog_StateExaminer(ZMediaConductorState s)
        {
            // A state for another provider, or for none, closes any open track as a station
            // change.
            if (s.ProviderState == null || s.ProviderState.MediaProvider == null || s.ProviderState.MediaProvider != this)
            {
                PartnerMusicLog_ClearCurrentLogSession();
                return;
            }

            if (s.PlayerState.HasModifiedField(ZMediaPlayerState.ChangedFlags.MediaObject) || s.PlayerState.HasModifiedField(ZMediaPlayerState.ChangedFlags.MediaMetaData))
            {
                if (pml != null && pmlLastState.PlayerState.MediaObject != s.PlayerState.MediaObject)
                {
                    // Less than 5000 ms left counts as completed. For example, duration 180000 and
                    // position 176500 leave 3500, giving Play_Completed_Successfully, while
                    // position 120000 counts as a skip. Integer division stores the position in
                    // whole seconds, so 176500 becomes 176.
                    if (pmlLastState.PlayerState.ExpectedMediaDurationInMs - pmlLastState.PlayerState.MediaPositionInMs < 5000)
                    {
                        pml.etid = PartnerMusicLogger.EventTypeID.Play_Completed_Successfully;
                    }
                    else
                    {
                        pml.etid = PartnerMusicLogger.EventTypeID.Play_Interrupted_Skip;
                    }
                    pml.em = pmlLastState.PlayerState.MediaPositionInMs / 1000;
                    pml.WriteToLog();
                    pml = null;
                    pmlLastState = null;
                }
                // A new track is logged only once its metadata has a title, so a track whose title
                // arrives later is picked up by a later metadata change.
                if (pml == null && s.PlayerState.MediaObject != null && s.PlayerState.MediaObject.MetaData != null && s.PlayerState.MediaObject.MetaData.Title != null)
                {
                    pml = new PartnerMusicLogger(PartnerMusicLogger.EventTypeID.Play_Requested, s.PlayerState.MediaObject);
                    pml.WriteToLog();
                    pmlLastState = s;
                }
            }
            if ((s.PlayerState.HasModifiedField(ZMediaPlayerState.ChangedFlags.PlaybackError) && s.PlayerState.PlaybackError != 0) || (s.HasModifiedField(ZMediaConductorState.ChangedFlags.ChannelErrorStatus) && s.ChannelErrorCode != 0))
            {
                if (pml != null)
                {
                    pml.etid = PartnerMusicLogger.EventTypeID.Play_Incomplete_Error;
                    pml.em = pmlLastState.PlayerState.MediaPositionInMs / 1000;
                    // The playback error code is used when set; otherwise the channel error code
                    // is recorded.
                    if (s.PlayerState.PlaybackError != 0)
                    {
                        pml.ec = (int)s.PlayerState.PlaybackError;
                    }
                    else
                    {
                        pml.ec = (int)(s.ChannelErrorCode);
                    }
                    pml.WriteToLog();
                    pml = null;
                    pmlLastState = null;
                }
                // Returning here keeps pmlLastState from being replaced by the error state.
                return;
            }
            // While the same track plays, the newest state is kept so a later close uses its
            // latest position.
            if (pmlLastState != null && s.PlayerState.MediaObject == pmlLastState.PlayerState.MediaObject)
            {
                pmlLastState = s;
            }
        }

        private void PartnerMusicLog_ClearCurrentLogSession()
        {
            if (pml != null)
            {
                pml.etid = PartnerMusicLogger.EventTypeID.Play_Interrupted_StationChange;
                pml.em = pmlLastState.PlayerState.MediaPositionInMs / 1000;
                pml.WriteToLog();
                pml = null;
                pmlLastState = null;
            }
        }
    }

}
