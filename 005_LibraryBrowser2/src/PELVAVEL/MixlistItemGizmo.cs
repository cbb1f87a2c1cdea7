/*
 * Renders one mixlist row: a default cached cover, the mixlist title, a summary of total and
 * unplayed tracks, and an extra image shown while any track is unplayed. The model must be a
 * ZMixlistMediaObject. HandleModelUpdate recomputes the text and the visibility from its counts on
 * every update, and HandleSelect passes the mixlist to the app policy.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaUtils;
using ZAP.MixMaster;

using Valrolio.Gizmos;

namespace LibraryBrowser2.PELVAVEL
{
    partial class MixlistItemGizmo : ZAP.Gizmos.DataItemGizmo
    {
        private readonly TwoStringGizmo _g00;
        private readonly ImageCacheGizmo _g01;

        internal MixlistItemGizmo()
        {
            ColorGizmo gfoc = new ColorGizmo();
            ColorGizmo gfocBack = new ColorGizmo();
            ImageCacheGizmo gcover = new ImageCacheGizmo();

            _g00 = new TwoStringGizmo();
            _g01 = new ImageCacheGizmo();

            gfoc.Color = ValrolioStyles.White;
            gfoc.Bounds = new ZRectangle(0, 0, 173, 50);

            gfocBack.Name = "gfocBack";
            gfocBack.Color = (uint)ZColors.White;
            gfocBack.Bounds = new ZRectangle(0, 0, 140, 47);
            gfocBack.Transparency = 0;

            gcover.Name = "gcover";
            gcover.Cache = ValrolioStyles.AlbumArt;
            gcover.Align = ZAlign.Center;
            gcover.URL = defaultAlbumArtUrl;
            gcover.AssetName = defaultAlbumArtUrl;
            gcover.Bounds = new ZRectangle(4, 3, 44, 44);

            _g00.Bounds = new ZRectangle(49, 0, 100, 50);
            _g00.Line1Bounds = new ZRectangle(0, 0, 100, 25);
            // No Line1Text is set here. The title arrives only through HandleModelUpdate.
            _g00.Line1Style = ValrolioStyles.ListItemTitle;
            _g00.Line2Bounds = new ZRectangle(0, 25, 100, 25);
            _g00.Line2Style = ValrolioStyles.ListItemStatus;

            _g01.Name = "gNew";
            _g01.Cache = ValrolioStyles.AlbumArt;
            _g01.Align = ZAlign.Center;
            _g01.URL = newMixlistArtUrl;
            _g01.AssetName = newMixlistArtUrl;
            // This image shares the cover's rectangle, so when visible it sits over the cover.
            _g01.Bounds = new ZRectangle(4, 3, 44, 44);

            gfoc.AttachTo(this);
            gfocBack.AttachTo(this);
            gcover.AttachTo(this);
            _g00.AttachTo(this);
            _g01.AttachTo(this);
        }

        public override void HandleModelUpdate()
        {
            ZMixlistMediaObject mixlist = (ZMixlistMediaObject)model;

            _g00.Line1Text = mixlist.MetaData.Title;
            // For a mixlist with 12 tracks, 3 of them unplayed, the summary is built from (12, 3)
            // and _g01 is shown. With 0 unplayed, _g01 is hidden.
            _g00.Line2Text = ContentSummary.GetSummaryForSongAndNewCounts(mixlist.TrackCount, mixlist.UnplayedTrackCount);
            _g01.Visible = mixlist.UnplayedTrackCount != 0;
        }

        public override void HandleSelect()
        {
            ZMixlistMediaObject mixlist = (ZMixlistMediaObject)model;
            LibraryBrowserApp app = LibraryBrowserApp.Instance;

            app.Policy.HandleSelectDataItem(mixlist);
        }
    }
}
