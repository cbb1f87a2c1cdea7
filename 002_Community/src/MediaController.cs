/*
 * Publishes what the Valrolio media conductor is playing to one community connection. Start
 * subscribes to connection status and conductor state changes, and Stop removes both. On each
 * authentication the current track and channel are sent; after that, only a stop or a change to a
 * fully tagged track is forwarded.
 */
using ZAP.Core;
using ZAP.Community;
using ZAP.Device;
using ZAP.MediaUtils;
using ZAP.MediaPlayer;
using ZAP.MediaConductor;
using ZAP.MediaProvider;
using Valrolio.MediaConductor;

namespace Community
{
    class MediaController
    {
        private ZCommunityNetwork network;

        //models
        private ValrolioMediaConductor conductor;

        //delegates
        private ZCommunityConnection.CommunityStatusUpdateDelegate stateDelegate;
        private ZMediaConductorModel.StateChangeDelegate mediaChangeDelegate;
			
        public MediaController(ZCommunityNetwork network)
        {
            conductor = ValrolioMediaConductor.ValrolioInstance;
            this.network = network;

            //delegates
            stateDelegate = new ZCommunityConnection.CommunityStatusUpdateDelegate(OnStatus);
            mediaChangeDelegate = new ZMediaConductorModel.StateChangeDelegate(OnMediaStateChange);
        }

        public void Start()
        {
            network.Connection.OnCommunityStatusUpdate += stateDelegate;
            conductor.OnStateChange += mediaChangeDelegate;
        }

        public void Stop()
        {
            network.Connection.OnCommunityStatusUpdate -= stateDelegate;
            conductor.OnStateChange -= mediaChangeDelegate;
        }

        /// <summary>
        /// Authentication pushes the conductor's present state at once, so the community sees what
        /// is already playing; other states are ignored.
        /// </summary>
        private void OnStatus(CommunityState state)
        {
            switch(state) {
	    case CommunityState.Authenticated:
		ZMediaConductorState mstate = conductor.State;
		network.Connection.SetMedia(mstate.PlayerState.MediaObject, mstate.Channel);
		break;
            }
        }

        #region media controller
        /// <summary>
        /// A PlayMode change to Stop sends null media and channel, clearing what is shown.
        /// Otherwise a MediaObject change is sent only if the new object has metadata with both
        /// artist and title. A track lacking a title sends nothing and the previous media stays
        /// published, and null states or other changes are ignored too.
        /// </summary>
        public void OnMediaStateChange(ZMediaConductorState state)
        {
            if(state != null)
            {
                ZMediaObject media = null;
				ZChannel channel = null;
				bool changed = false;
                if ((state.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.PlayMode) == ZMediaPlayerState.ChangedFlags.PlayMode &&
                    state.PlayerState.PlayMode == ZMediaPlayer.PlayMode.Stop)
                {
                    changed = true;
                }
                else if((state.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.MediaObject) == ZMediaPlayerState.ChangedFlags.MediaObject) {
                    media = state.PlayerState.MediaObject;
					channel = state.Channel;
                    if (media != null && media.MetaData != null && media.MetaData.Artist != null && media.MetaData.Title != null)
                    {
                        changed = true;
                    }
                }

                if(changed) {
                    network.Connection.SetMedia(media, channel);
                }
            }
        }
        #endregion
    }
}
