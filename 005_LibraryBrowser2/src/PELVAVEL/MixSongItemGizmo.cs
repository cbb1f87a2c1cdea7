/*
 * Renders one song row in a mix: album art taken from the song's metadata, title and artist lines,
 * and two overlay images whose visibility depends on the song. HandleModelUpdate and HandleSelect
 * both cast the model to ZMediaObject. Each model update copies the metadata into the child
 * gizmos, and selection passes the song to the app policy.
 */
using System;

using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaUtils;
using ZAP.MixMaster;

using Valrolio.Gizmos;

namespace LibraryBrowser2.PELVAVEL
{
    partial class MixSongItemGizmo : ZAP.Gizmos.DataItemGizmo
    {
        private readonly ImageCacheGizmo _g00;
        private readonly TwoStringGizmo _g01;
        private readonly ImageCacheGizmo _g02;
        private readonly ImageCacheGizmo _g03;

        internal MixSongItemGizmo()
        {
            ColorGizmo gfoc = new ColorGizmo();
            ColorGizmo gfocBack = new ColorGizmo();

            _g00 = new ImageCacheGizmo();
            _g01 = new TwoStringGizmo();
            _g02 = new ImageCacheGizmo();
            _g03 = new ImageCacheGizmo();

            gfoc.Color = ValrolioStyles.White;
            gfoc.Bounds = new ZRectangle(0, 0, 173, 50);

            gfocBack.Color = (uint)ZColors.White;
            gfocBack.Bounds = new ZRectangle(0, 0, 140, 47);
            gfocBack.Transparency = 0;

            _g00.Name = "art";
            _g00.Cache = ValrolioStyles.AlbumArt;
            _g00.Align = ZAlign.Center;
            // Only AssetName is set here. The URL comes from the song's metadata in
            // HandleModelUpdate.
            _g00.AssetName = defaultAlbumArtUrl;
            _g00.Bounds = new ZRectangle(4, 3, 44, 44);

            _g01.Bounds = new ZRectangle(49, 0, 100, 50);
            _g01.Line1Bounds = new ZRectangle(0, 0, 100, 25);
            _g01.Line1Style = ValrolioStyles.ListItemTitle;
            _g01.Line2Bounds = new ZRectangle(0, 25, 100, 25);
            _g01.Line2Style = ValrolioStyles.ListItemStatus;

            _g02.Name = "mixnew";
            _g02.Cache = ValrolioStyles.AlbumArt;
            _g02.Align = ZAlign.Center;
            _g02.URL = removeArtUrl;
            _g02.AssetName = removeArtUrl;
            // _g02 and _g03 share the art rectangle at (4, 3), so when visible they sit over the
            // album art.
            _g02.Bounds = new ZRectangle(4, 3, 44, 44);

            _g03.Name = "played";
            _g03.Cache = ValrolioStyles.AlbumArt;
            _g03.Align = ZAlign.Center;
            _g03.URL = newArtUrl;
            _g03.AssetName = newArtUrl;
            _g03.Bounds = new ZRectangle(4, 3, 44, 44);

            gfoc.AttachTo(this);
            gfocBack.AttachTo(this);
            _g00.AttachTo(this);
            _g01.AttachTo(this);
            _g02.AttachTo(this);
            _g03.AttachTo(this);
        }

        public override void HandleModelUpdate()
        {
            ZMediaObject song = (ZMediaObject)model;

            _g00.URL = song.MetaData.AlbumArtURI;
            _g01.Line1Text = song.MetaData.Title;
            _g01.Line2Text = song.MetaData.Artist;
            // _g02 shows only for songs whose implementation name equals "mixlist", and _g03 only
            // for songs with a PlayCount of 0. A single song can show both.
            _g02.Visible = song.ImplementationName.Equals((ZString)"mixlist");
            _g03.Visible = song.PlayCount == 0;
        }

        public override void HandleSelect()
        {
            ZMediaObject song = (ZMediaObject)model;
            LibraryBrowserApp app = LibraryBrowserApp.Instance;

            app.Policy.HandleSelectDataItem(song);
        }
    }
}
