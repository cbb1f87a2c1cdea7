/*
 * Renders one playlist row with a default cached cover, the playlist's title and a summary of its
 * track count. The model must be a ZPlaylistMediaObject. HandleModelUpdate copies the title and
 * count into the two-line text gizmo, and HandleSelect passes the playlist to the app policy.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaUtils;

using Valrolio.Gizmos;

namespace LibraryBrowser2.PELVAVEL
{
    partial class PlaylistItemGizmo : ZAP.Gizmos.DataItemGizmo
    {
        private readonly TwoStringGizmo _g00;

        internal PlaylistItemGizmo()
        {
            ColorGizmo gfoc = new ColorGizmo();
            ColorGizmo gfocBack = new ColorGizmo();
            ImageCacheGizmo gcover = new ImageCacheGizmo();
            _g00 = new TwoStringGizmo();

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
            // The cover stays on the default art, because unlike the mix song row, no update
            // replaces its URL.
            gcover.AssetName = defaultAlbumArtUrl;
            gcover.Bounds = new ZRectangle(4, 3, 44, 44);

            // The text block begins at x = 49, just past the cover's right edge at 4 + 44 = 48.
            _g00.Bounds = new ZRectangle(49, 0, 100, 50);
            _g00.Line1Bounds = new ZRectangle(0, 0, 100, 25);
            _g00.Line1Style = ValrolioStyles.ListItemTitle;
            _g00.Line2Bounds = new ZRectangle(0, 25, 100, 25);
            _g00.Line2Style = ValrolioStyles.ListItemStatus;

            gfoc.AttachTo(this);
            gfocBack.AttachTo(this);
            gcover.AttachTo(this);
            _g00.AttachTo(this);
        }

        public override void HandleModelUpdate()
        {
            ZPlaylistMediaObject playlist = (ZPlaylistMediaObject)model;

            _g00.Line1Text = playlist.MetaData.Title;
            // Only the total track count feeds the summary, unlike the mixlist row, which also
            // passes its unplayed count.
            _g00.Line2Text = ContentSummary.GetSummaryForSongCount(playlist.TrackCount);
        }

        public override void HandleSelect()
        {
            ZPlaylistMediaObject playlist = (ZPlaylistMediaObject)model;
            LibraryBrowserApp app = LibraryBrowserApp.Instance;

            app.Policy.HandleSelectDataItem(playlist);
        }
    }
}
