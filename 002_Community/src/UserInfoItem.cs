/*
 * Data item exposing a network account's display name and avatar URL and the artist and title
 * currently playing. RegisterDelegates subscribes to the media conductor model and to the
 * connection's account-info and status events. It also seeds every field at once from the current
 * media and the connection's current name and photo, so the item is filled before any event. Each
 * update calls DataChanged, and a disconnect sends the applet's page stack home.
 */
using ZAP.Core;
using ZAP.Community;
using ZAP.Device;
using ZAP.MediaUtils;
using ZAP.MediaPlayer;
using ZAP.MediaConductor;

namespace Community
{
    public class UserInfoItem : DelegateDataItem
    {
        protected ZCommunityNetwork network;

        // delegates
        protected ZCommunityConnection.AccountInfoDelegate accountInfoDelegate;
        protected ZCommunityConnection.CommunityStatusUpdateDelegate statusDelegate;
        private ZMediaConductorModel.StateChangeDelegate mediaChangeDelegate;

        //data
        protected ZString userName;
        protected ZString title;
        protected ZString artist;
        protected ZString imageURL;

        public UserInfoItem(ZCommunityNetwork n) : base()
        {
            network = n;
            accountInfoDelegate = new ZCommunityConnection.AccountInfoDelegate(OnAccountInfo);
            statusDelegate = new ZCommunityConnection.CommunityStatusUpdateDelegate(OnStatusUpdate);
            mediaChangeDelegate = new ZMediaConductorModel.StateChangeDelegate(OnMediaStateChange);
        }

        public ZString UserName
        {
            get { return userName; }
        }

        public ZString Title
        {
            get { return title; }
        }

        public ZString Artist
        {
            get { return artist; }
        }

        public ZString ImageURL
        {
            get { return imageURL; }
        }

        public override void RegisterDelegates()
        {
            ZMediaConductorModel.Instance.OnStateChange += mediaChangeDelegate;
            // Seeds artist and title from what is already playing; SetMedia also calls
            // DataChanged.
            SetMedia(ZMediaConductorModel.Instance.State.PlayerState.MediaObject);

            network.Connection.OnAccountInfo += accountInfoDelegate;
            network.Connection.OnCommunityStatusUpdate += statusDelegate;

            // Calling the delegate directly reuses OnAccountInfo to fill userName and imageURL
            // from the connection's present values.
            accountInfoDelegate(network.Connection.FirstName(), network.Connection.LastName(), network.Connection.Photo());
        }

        public override void UnregisterDelegates()
        {
            ZMediaConductorModel.Instance.OnStateChange -= mediaChangeDelegate;
            network.Connection.OnAccountInfo -= accountInfoDelegate;
            network.Connection.OnCommunityStatusUpdate -= statusDelegate;
        }

        /// <summary>
        /// A switch to Stop empties artist and title. A MediaObject change applies only when the
        /// new object has both artist and title, otherwise the previous values stay.
        /// </summary>
        public void OnMediaStateChange(ZMediaConductorState state)
        {
            if (state != null)
            {
                if ((state.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.PlayMode) == ZMediaPlayerState.ChangedFlags.PlayMode &&
                    state.PlayerState.PlayMode == ZMediaPlayer.PlayMode.Stop)
                {
                    SetMedia(null);
                }
                else if ((state.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.MediaObject) == ZMediaPlayerState.ChangedFlags.MediaObject)
                {
                    ZMediaObject media = state.PlayerState.MediaObject;
                    if (media != null && media.MetaData != null && media.MetaData.Artist != null && media.MetaData.Title != null)
                    {
                        SetMedia(media);
                    }
                }
            }
        }

        /// <summary>
        /// Null media or metadata yields empty strings rather than nulls.
        /// </summary>
        protected void SetMedia(ZMediaObject media)
        {
            if (media != null && media.MetaData != null)
            {
                this.artist = media.MetaData.Artist;
                this.title = media.MetaData.Title;
            }
            else
            {
                this.artist = ZStrings.Empty;
                this.title = ZStrings.Empty;
            }
            DataChanged();
        }

        /// <summary>
        /// Names join as first, space, last: "Ann" and "Lee" give "Ann Lee", and "Ann" with null
        /// gives "Ann". When both are null userName keeps its previous value, while imageURL is
        /// always replaced, even by null.
        /// </summary>
        public void OnAccountInfo(ZString first, ZString last, ZString avatar)
        {
            if (first != null)
            {
                if (last != null)
                {
                    userName = ZString.Concat(first, ZStrings.Space, last);
                }
                else
                {
                    userName = first;
                }
            }
            else if (last != null)
            {
                userName = last;
            }
            imageURL = avatar;
            DataChanged();
        }

        /// <summary>
        /// Disconnected and Disconnecting both return to the home page. The cast requires the
        /// running applet to be a PageStackZAPlet and throws otherwise.
        /// </summary>
        private void OnStatusUpdate(CommunityState state)
        {
            if (state == CommunityState.Disconnected ||
                state == CommunityState.Disconnecting)
            {
                // go back to top community page
                ((ZAPlet.Utils.PageStackZAPlet)ZAP.Core.ZContext.Context.ZApplet).PageStack.Home();
            }
        }
    }
}
