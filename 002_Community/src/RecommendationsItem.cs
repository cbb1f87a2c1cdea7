/*
 * Data item describing the recommendations playlist at Library/Music/Recommendations. Its status
 * text and new-items flag are computed from the playlist's track counts on every read. Between
 * RegisterDelegates and UnregisterDelegates, playlist updates call DataChanged. State changes call
 * it as well when the playlist's model exposes IZDataState.
 */
using ZAP.Core;
using ZAP.MediaUtils;

namespace Community
{
    public class RecommendationsItem : DelegateDataItem
    {
        private ZPlaylistMediaObject recommendations;

        // delegates
        private ZDataStateDelegate stateDelegate;
        private IZDataItemDelegate updateDelegate;

        // data state
        private IZDataState recommendationsState;

        public RecommendationsItem()
        : base()
        {
            IZDataItem item = ZData.GetItem("Library/Music/Recommendations");
            recommendations = item as ZPlaylistMediaObject;
            // If the model does not implement IZDataState this is null, and only playlist updates
            // are watched.
            recommendationsState = recommendations.Model as IZDataState;
            stateDelegate = new ZDataStateDelegate(OnDataStateChange);
            updateDelegate = new IZDataItemDelegate(OnRecommendationsUpdate);
        }


        /// <summary>
        /// The singular label is used only for exactly one track, so 0 or 2 tracks take Songs. For
        /// 2 tracks with 1 unplayed, the text is 2, Songs, then 1 and New in parentheses.
        /// </summary>
        public ZString Status
        {
            get
            {
                if (recommendations.TrackCount == 1)
                {
                    return ZString.Format("{0} {1} ({2} {3})",
                        recommendations.TrackCount, CommunityStrings.Song,
                        recommendations.UnplayedTrackCount, CommunityStrings.New);
                }
                else
                {
                    return ZString.Format("{0} {1} ({2} {3})",
                        recommendations.TrackCount, CommunityStrings.Songs,
                        recommendations.UnplayedTrackCount, CommunityStrings.New);
                }
            }
        }

        public bool HasNewItems
        {
            get
            {
                // Any unplayed track at all counts as new.
                return recommendations.UnplayedTrackCount != 0;
            }
        }

        public override void RegisterDelegates()
        {
            if (recommendationsState != null)
            {
                recommendationsState.OnStateChange += stateDelegate;
            }

            recommendations.OnUpdate += updateDelegate;
        }

        public override void UnregisterDelegates()
        {
            if (recommendationsState != null)
            {
                recommendationsState.OnStateChange -= stateDelegate;
            }

            recommendations.OnUpdate -= updateDelegate;
        }

        private void OnDataStateChange(IZDataState data, ZDataStatus status)
        {
            DataChanged();
        }

        private void OnRecommendationsUpdate(IZDataItem item)
        {
            DataChanged();
        }

    }

}
