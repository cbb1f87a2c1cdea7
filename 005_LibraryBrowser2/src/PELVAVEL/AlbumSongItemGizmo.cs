/*
 * Draws one track row in an album's song list: a frame, a hover panel, a fixed song image, an
 * overlay image for mixlists, the track number and two text lines. The constructor builds the
 * layout once. HandleModelUpdate copies the title, artist and track number from the model and
 * shows the mixlist image only for mixlist items. HandleSelect hands the item to the app's policy.
 * AlbumSongsPage creates this row for every item it lists.
 */
namespace LibraryBrowser2.PELVAVEL
{
    using System;
    using System.Runtime.CompilerServices;
    using Valrolio.Gizmos;
    using ZAP;
    using ZAP.Core;
    using ZAP.Gizmos;
    using ZAP.Graphics;
    using ZAP.MediaUtils;

    internal class AlbumSongItemGizmo : DataItemGizmo
    {
        private readonly TwoStringGizmo _lines;
        private readonly TextGizmo _trackNumber;
        private readonly ImageCacheGizmo _mixImage;

        internal AlbumSongItemGizmo()
        {
            ColorGizmo _outline  = new ColorGizmo();
            ColorGizmo _hover  = new ColorGizmo();
            // _image stays a local because its URL and asset name are fixed here and are never
            // changed per item.
            ImageCacheGizmo _image  = new ImageCacheGizmo();
            this._lines = new TwoStringGizmo();
            this._trackNumber = new TextGizmo();
            this._mixImage = new ImageCacheGizmo();
            _outline.Color = ValrolioStyles.White;
            _outline.Bounds = ( new ZRectangle(-389, -283, 778, 283) );
            _hover.Color = ((uint) ZColors.White);
            _hover.Bounds = ( new ZRectangle(32, 34, 714, 215) );
            _hover.Transparency = ((byte) 0);
            _image.Name = ( new ZString("image") );
            _image.Cache = ValrolioStyles.AlbumArt;
            _image.Align = ZAlign.Right;
            _image.URL = ( new ZString("SongImage") );
            _image.AssetName = ( new ZString("SongImage") );
            _image.Bounds = ( new ZRectangle(-267, 34, 215, 215) );
            // The text block begins at x 112 rather than the 52 used by the other row gizmos, and
            // both line widths shrink to 508 to match.
            this._lines.Bounds = ( new ZRectangle(112, 34, 508, 154) );
            this._lines.Line1Bounds = ( new ZRectangle(0, -177, 508, 74) );
            this._lines.Line1Style = ValrolioStyles.ListItemTitle;
            this._lines.Line2Bounds = ( new ZRectangle(0, 638, 508, 80) );
            this._lines.Line2Style = ValrolioStyles.ListItemStatus;
            this._trackNumber.Bounds = ( new ZRectangle(32, 120, 90, 30) );
            this._trackNumber.Align = ZAlign.Right;
            this._trackNumber.Size = 8;
            this._trackNumber.Color = ((uint) ZColors.Black);
            this._mixImage.Name = ( new ZString("image") );
            this._mixImage.Cache = ValrolioStyles.AlbumArt;
            this._mixImage.Align = ZAlign.Right;
            this._mixImage.URL = ( new ZString("MixImage") );
            this._mixImage.AssetName = ( new ZString("MixImage") );
            // _mixImage has the same bounds as _image and is attached after it, so when visible it
            // occupies the same spot.
            this._mixImage.Bounds = ( new ZRectangle(-267, 34, 215, 215) );
            _outline.AttachTo(this);
            _hover.AttachTo(this);
            _image.AttachTo(this);
            this._lines.AttachTo(this);
            this._trackNumber.AttachTo(this);
            this._mixImage.AttachTo(this);
        }

        /// <summary>
        /// Unlike AlbumItemGizmo, this override does not call the base method, and it leaves both
        /// image URLs as the constructor set them.
        /// </summary>
        public override void HandleModelUpdate()
        {
            ZMediaObject item  = (ZMediaObject) this.model;
            this._lines.Line1Text = item.MetaData.Title;
            this._lines.Line2Text = item.MetaData.Artist;
            // TrackNumber is wrapped in a new ZString on each update.
            this._trackNumber.Text =  new ZString(item.MetaData.TrackNumber);
            // Visibility is recomputed on every update, so the overlay is hidden again whenever
            // the model changes to an item whose ImplementationName is not "mixlist".
            this._mixImage.Visible = item.ImplementationName.Equals( new ZString("mixlist"));
        }
        
        /// <summary>
        /// Casts to ZMediaObject and passes the item to the shared policy; a model of any other
        /// type throws InvalidCastException.
        /// </summary>
        public override void HandleSelect()
        {
            ZMediaObject aItem  = (ZMediaObject) this.model;
            LibraryBrowserApp.Instance.Policy.HandleSelectDataItem(aItem);
        }
    }
}
