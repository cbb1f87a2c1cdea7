namespace LibraryBrowser2.PELVAVEL
{
    using System.Runtime.CompilerServices;
    using Valrolio.Gizmos;
    using ZAP;
    using ZAP.Core;
    using ZAP.Gizmos;
    using ZAP.Graphics;
    using ZAP.MediaUtils;

    internal class ArtistItemGizmo : DataItemIdleGizmo
    {
        private readonly ImageCacheGizmo _image;
        private readonly TwoStringGizmo _lines;

        internal ArtistItemGizmo()
        {
            ColorGizmo _outline  = new ColorGizmo();
            ColorGizmo _hover  = new ColorGizmo();
            this._image = new ImageCacheGizmo();
            this._lines = new TwoStringGizmo();
            _outline.Color = ValrolioStyles.White;
            _outline.Bounds = ( new ZRectangle(-389, -283, 778, 283) );
            _hover.Name = ( new ZString("hover") );
            _hover.Color = ((uint) ZColors.White);
            _hover.Bounds = ( new ZRectangle(32, 34, 714, 215) );
            _hover.Transparency = ((byte) 0);
            this._image.Name = ( new ZString("image") );
            this._image.Cache = ValrolioStyles.AlbumArt;
            this._image.Align = ZAlign.Right;
            // The asset name is set once here; the per-artist picture comes from the URL set in
            // HandleModelUpdate.
            this._image.AssetName = ( new ZString("ad/sort_lib_artists.jpg") );
            this._image.Bounds = ( new ZRectangle(-267, 34, 215, 215) );
            this._lines.Bounds = ( new ZRectangle(52, 34, 568, 154) );
            this._lines.Line1Bounds = ( new ZRectangle(0, -177, 600, 74) );
            this._lines.Line1Style = ValrolioStyles.ListItemTitle;
            this._lines.Line2Bounds = ( new ZRectangle(0, 638, 600, 80) );
            this._lines.Line2Style = ValrolioStyles.ListItemStatus;
            _outline.AttachTo(this);
            _hover.AttachTo(this);
            this._image.AttachTo(this);
            this._lines.AttachTo(this);
        }

        public override void HandleModelUpdate()
        {
            ZArtistMediaObject item = (ZArtistMediaObject) this.model;
            // Uses ArtistArtURI, not the AlbumArtURI that the album and song rows read.
            this._image.URL = item.MetaData.ArtistArtURI;
            this._lines.Line1Text = item.MetaData.Title;
            this._lines.Line2Text =  new ZString("");
            base.HandleModelUpdate();
        }

        protected override bool HandleIdle()
        {
            ZArtistMediaObject artist  = (ZArtistMediaObject) this.model;
            // AlbumCount and TrackCount are combined into one summary string by ContentSummary,
            // and this work runs in the idle pass rather than in the model update.
            this._lines.Line2Text = ContentSummary.GetSummaryForAlbumSongCounts(artist.AlbumCount, artist.TrackCount);
            return base.HandleIdle();
        }

        public override void HandleSelect()
        {
            ZArtistMediaObject aItem  = (ZArtistMediaObject) this.model;
            LibraryBrowserApp.Instance.Policy.HandleSelectDataItem(aItem);
        }
    }
}
