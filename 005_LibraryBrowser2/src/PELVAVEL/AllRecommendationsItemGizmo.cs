/*
 * Renders the all-recommendations row: a fixed cover image, a text block with a fixed title and a
 * track-count summary, and a second image shown only while the item has new items. The constructor
 * builds and attaches the child gizmos once, and HandleModelUpdate then refreshes only the summary
 * and that image's visibility. The model must be a ValrolioAllRecommendedLibraryDataItem. Apparate
 * registers its delegates before the base call, Disapparate unregisters them, and HandleSelect
 * hands the item to the app policy.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaUtils;

using Valrolio.Gizmos;

namespace LibraryBrowser2.PELVAVEL
{
    partial class AllRecommendationsItemGizmo : ZAP.Gizmos.DataItemGizmo
    {
        private static readonly ZString recAlbumArtUrl = "assets://valrolio/gfxa/library/app/supersong_blank.gif";

        private readonly TwoStringGizmo _g00;
        private readonly ImageGizmo _g01;

        internal AllRecommendationsItemGizmo()
        {
            ColorGizmo gfoc = new ColorGizmo();
            ColorGizmo gfocBack = new ColorGizmo();
            ImageGizmo gcover = new ImageGizmo();

            _g00 = new TwoStringGizmo();
            _g01 = new ImageGizmo();

            gfoc.Color = ValrolioStyles.White;
            gfoc.Bounds = new ZRectangle(0, 0, 173, 50);

            gfocBack.Name = "gfocBack";
            gfocBack.Color = (uint)ZColors.White;
            gfocBack.Bounds = new ZRectangle(0, 0, 140, 47);
            gfocBack.Transparency = 0;

            gcover.Bounds = new ZRectangle(4, 3, 44, 44);
            gcover.AssetName = recAlbumArtUrl;
            gcover.Align = ZAlign.Center;

            // The text block starts at x = 49, one unit right of the cover, which spans x = 4 to
            // 48. Its two 25-high lines stack inside its 50-high box.
            _g00.Bounds = new ZRectangle(49, 0, 100, 50);
            _g00.Line1Bounds = new ZRectangle(0, 0, 100, 25);
            _g00.Line1Text = LibraryBrowserStrings.AllRecommendations;
            _g00.Line1Style = ValrolioStyles.ListItemTitle;
            _g00.Line2Bounds = new ZRectangle(0, 25, 100, 25);
            _g00.Line2Style = ValrolioStyles.ListItemStatus;

            // This image uses the same rectangle as gcover, so it overlays the cover area.
            // HandleModelUpdate sets its visibility for each model.
            _g01.AssetName = badgeArtUrl;
            _g01.Bounds = new ZRectangle(4, 3, 44, 44);

            gfoc.AttachTo(this);
            gfocBack.AttachTo(this);
            gcover.AttachTo(this);
            _g00.AttachTo(this);
            _g01.AttachTo(this);
        }

        public override void HandleModelUpdate()
        {
            ValrolioAllRecommendedLibraryDataItem item = (ValrolioAllRecommendedLibraryDataItem)model;
            _g00.Line2Text = ContentSummary.GetSummaryForSongAndNewCounts(item.TrackCount, item.NewTrackCount);
            _g01.Visible = item.HasNewItems;
        }

        public override void HandleSelect()
        {
            ValrolioAllRecommendedLibraryDataItem item = (ValrolioAllRecommendedLibraryDataItem)model;
            LibraryBrowserApp app = LibraryBrowserApp.Instance;

            app.Policy.HandleSelectDataItem(item);
        }

        public override void Apparate()
        {
            ValrolioAllRecommendedLibraryDataItem item = (ValrolioAllRecommendedLibraryDataItem)model;
            item.RegisterDelegates();
            base.Apparate();
        }

        public override void Disapparate()
        {
            ValrolioAllRecommendedLibraryDataItem item = (ValrolioAllRecommendedLibraryDataItem)model;
            // A null model skips unregistration but still lets the base disapparate.
            if (item != null)
            {
                item.UnregisterDelegates();
            }
            base.Disapparate();
        }
    }
}
