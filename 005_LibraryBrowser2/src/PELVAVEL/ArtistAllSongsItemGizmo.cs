/*
 * Renders the artist's all-songs row: a cached cover fixed to the default art, a title line with
 * the fixed all-songs text, and a second line summarising the artist's track count. The model must
 * be a ValrolioArtistAllSongsLibraryDataItem. HandleModelUpdate refreshes only the summary, and
 * HandleSelect passes the item to the app policy.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaUtils;

using Valrolio.Gizmos;

namespace LibraryBrowser2.PELVAVEL
{
    partial class ArtistAllSongsItemGizmo : ZAP.Gizmos.DataItemGizmo
    {
        private readonly TwoStringGizmo _g00;

        internal ArtistAllSongsItemGizmo()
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
            // URL and AssetName both point at the default art, and nothing in this class replaces
            // them later, so the cover always shows the default image.
            gcover.URL = defaultAlbumArtUrl;
            gcover.AssetName = defaultAlbumArtUrl;
            gcover.Bounds = new ZRectangle(4, 3, 44, 44);

            _g00.Bounds = new ZRectangle(49, 0, 100, 50);
            _g00.Line1Bounds = new ZRectangle(0, 0, 100, 25);
            _g00.Line1Text = LibraryBrowserStrings.AllSongs;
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
            ValrolioArtistAllSongsLibraryDataItem item = (ValrolioArtistAllSongsLibraryDataItem)model;

            // The count comes from the item's Artist rather than from the item itself, so it
            // covers all of that artist's tracks.
            _g00.Line2Text = ContentSummary.GetSummaryForSongCount(item.Artist.TrackCount);
        }

        public override void HandleSelect()
        {
            ValrolioArtistAllSongsLibraryDataItem item = (ValrolioArtistAllSongsLibraryDataItem)model;
            LibraryBrowserApp app = LibraryBrowserApp.Instance;

            app.Policy.HandleSelectDataItem(item);
        }
    }
}
