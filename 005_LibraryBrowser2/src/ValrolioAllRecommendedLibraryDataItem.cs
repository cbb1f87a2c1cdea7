/*
 * Provides the main-page library entry for the recommendations playlist. The constructor looks up
 * the playlist at ContentPath, keeps its model as a data-state source when the model supports it,
 * and creates both event delegates once. The count properties read live values from that playlist
 * on each access. RegisterDelegates and UnregisterDelegates add and remove those same delegate
 * instances, and both events lead to DataChanged. GetPage builds a RecommendationsPage set up by
 * the base class.
 */
namespace LibraryBrowser2
{
    using LibraryBrowser2.PELVAVEL;
    using ZAP.Core;
    using ZAP.MediaUtils;
    using ZAP.MixMaster;
    using ZAP.Network;
    using ZAP.Gizmos;
    using Valrolio.Gizmos;


    public class ValrolioAllRecommendedLibraryDataItem : ValrolioMainPageLibraryDataItem
    {
        private ZPlaylistMediaObject recommendations;
        private ZAP.Core.ZDataStateDelegate stateDelegate;
        private ZAP.Core.IZDataItemDelegate updateDelegate;
        private ZAP.Core.IZDataState recommendationsState;

        public ValrolioAllRecommendedLibraryDataItem() : base()
        {
            this.Label = LibraryBrowserStrings.AllRecommendations;
            this.MediaListName = LibraryBrowserStrings.AllRecommendationsNoParens;
            this.IsCollection = true;
            this.EmptyText = LibraryBrowserStrings.RecommendationsEmptyText;

            this.ContentPath = "/Library/Music/Recommendations";
            // The direct cast throws if the item at this path is not a ZPlaylistMediaObject. Every
            // member after this uses recommendations without a null check.
            this.recommendations = (ZPlaylistMediaObject)ZData.GetItem(this.ContentPath);
            // "as" gives null when the model does not implement IZDataState. Registration then
            // skips the state event and only listens for OnUpdate.
            this.recommendationsState = this.recommendations.Model as ZAP.Core.IZDataState;
            // The delegates are stored in fields so that -= in UnregisterDelegates removes the
            // exact instances that += added.
            this.stateDelegate = new ZAP.Core.ZDataStateDelegate(this.OnDataStateChange);
            this.updateDelegate = new ZAP.Core.IZDataItemDelegate(this.OnRecommendationsUpdate);
        }

        public int TrackCount
        {
            get
            {
                return this.recommendations.TrackCount;
            }
        }

        public int NewTrackCount
        {
            get
            {
                return this.recommendations.UnplayedTrackCount;
            }
        }

        public bool HasNewItems
        {
            get
            {
                // True for any nonzero unplayed count, so it agrees with NewTrackCount being
                // nonzero.
                return (this.recommendations.UnplayedTrackCount != 0);
            }
        }

        /// <summary>
        /// Calls must be paired with UnregisterDelegates. Registering twice subscribes twice, so
        /// each event would then call DataChanged twice.
        /// </summary>
        public void RegisterDelegates()
        {
            if (this.recommendationsState != null)
            {
                this.recommendationsState.OnStateChange += this.stateDelegate;
            }
            this.recommendations.OnUpdate += this.updateDelegate;
        }

        public void UnregisterDelegates()
        {
            if (this.recommendationsState != null)
            {
                this.recommendationsState.OnStateChange -= this.stateDelegate;
            }
            this.recommendations.OnUpdate -= this.updateDelegate;
        }

        private void OnDataStateChange(ZAP.Core.IZDataState data, ZAP.Core.ZDataStatus status)
        {
            // Both handlers ignore their arguments and just raise DataChanged.
            this.DataChanged();
        }

        private void OnRecommendationsUpdate(ZAP.Core.IZDataItem item)
        {
            this.DataChanged();
        }


        // Methods
        public override ZAP.Gizmos.PageGizmo GetPage()
        {
            RecommendationsPage p = new RecommendationsPage();
            // The page is initialised through the base class before it is returned.
            this.InitializePage(p);
            return p;
        }
    }
}
