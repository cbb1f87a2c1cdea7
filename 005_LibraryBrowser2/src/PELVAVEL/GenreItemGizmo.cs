namespace LibraryBrowser2.PELVAVEL
{
    using System.Runtime.CompilerServices;
    using Valrolio.Gizmos;
    using ZAP;
    using ZAP.Core;
    using ZAP.Gizmos;
    using ZAP.Graphics;
    using ZAP.MediaUtils;

    internal class GenreItemGizmo : DataItemGizmo
    {
        private readonly ImageCacheGizmo _image;
        private readonly TwoStringGizmo _lines;

        internal GenreItemGizmo()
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
            this._image.AssetName = ( new ZString("ad/sort_lib_genres.jpg") );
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
        
        /// <summary>
        /// Casts to ZGenreMediaObject and throws on any other model; there is no idle step and no
        /// base call.
        /// </summary>
        public override void HandleModelUpdate()
        {
            ZGenreMediaObject item  = (ZGenreMediaObject) this.model;
            this._image.URL = item.MetaData.GenreArtURI;
            // The raw title is not shown directly; GetGenreName produces the displayed name from
            // it.
            this._lines.Line1Text = ContentSummary.GetGenreName(item.MetaData.Title);
            // Uses the same song-count summary helper as ArtistAlbumItemGizmo.
            this._lines.Line2Text = ContentSummary.GetSummaryForSongCount(item.TrackCount);
        }

        public override void HandleSelect()
        {
            ZGenreMediaObject aItem  = (ZGenreMediaObject) this.model;
            LibraryBrowserApp.Instance.Policy.HandleSelectDataItem(aItem);
        }
    }
}
