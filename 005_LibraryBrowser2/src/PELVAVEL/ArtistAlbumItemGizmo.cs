/*
 * Draws one album row showing the album's song count. Instead of the shared list item styles, it
 * sets alignment, size and colour on each line directly. HandleModelUpdate sets the art, title and
 * count summary in one pass, with no idle step. HandleSelect passes the album to the app's policy.
 */
namespace LibraryBrowser2.PELVAVEL
{
    using System.Runtime.CompilerServices;
    using Valrolio.Gizmos;
    using ZAP;
    using ZAP.Core;
    using ZAP.Gizmos;
    using ZAP.Graphics;
    using ZAP.MediaUtils;

    internal class ArtistAlbumItemGizmo : DataItemGizmo
    {
        private readonly ImageCacheGizmo _image;
        private readonly TwoStringGizmo _lines;

        internal ArtistAlbumItemGizmo()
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
            this._image.AssetName = ( new ZString("ad/sort_lib_albums.jpg") );
            this._image.Bounds = ( new ZRectangle(-267, 34, 215, 215) );
            // The text block (508) and the line widths (500) are narrower than in AlbumItemGizmo
            // (568 and 600).
            this._lines.Bounds = ( new ZRectangle(52, 34, 508, 154) );
            this._lines.Line1Bounds = ( new ZRectangle(0, -177, 500, 74) );
            this._lines.Line1Align = ZAlign.Left;
            this._lines.Line1Size = 15;
            this._lines.Line1Color = 0xFF003366u;
            this._lines.Line2Bounds = ( new ZRectangle(0, 638, 500, 80) );
            this._lines.Line2Align = ZAlign.Left;
            // Both lines use the same colour value and differ only in size: 15 for the title and
            // 10 for the count.
            this._lines.Line2Size = 10;
            this._lines.Line2Color = 0xFF003366u;
            this._lines.LineSpacing = 0;
            _outline.AttachTo(this);
            _hover.AttachTo(this);
            this._image.AttachTo(this);
            this._lines.AttachTo(this);
        }

        /// <summary>
        /// The model must be a ZAlbumMediaObject or the cast throws. TrackCount is turned into text
        /// by ContentSummary.GetSummaryForSongCount during the update itself, and the base update
        /// is not called.
        /// </summary>
        public override void HandleModelUpdate()
        {
            ZAlbumMediaObject item  = (ZAlbumMediaObject) this.model;
            this._image.URL = item.MetaData.AlbumArtURI;
            this._lines.Line1Text = item.MetaData.Title;
            this._lines.Line2Text = ContentSummary.GetSummaryForSongCount(item.TrackCount);
        }

        public override void HandleSelect()
        {
            ZAlbumMediaObject aItem  = (ZAlbumMediaObject) this.model;
            LibraryBrowserApp.Instance.Policy.HandleSelectDataItem(aItem);
        }
    }
}
