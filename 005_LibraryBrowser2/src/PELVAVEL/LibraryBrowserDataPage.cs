/*
 * Full-screen list page for the library browser that can show several kinds of item. The
 * constructor builds the list, the scrollbar and the empty-status text, then registers
 * CreateItemHandler. The list calls that handler for each data item, and the handler picks a row
 * gizmo by testing the item's runtime type in a fixed order. Items that match no test get the
 * nested DefaultItemGizmo, which shows only the item's Label.
 */
namespace LibraryBrowser2.PELVAVEL
{
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using Valrolio.Gizmos;
    using ZAP;
    using ZAP.Core;
    using ZAP.Gizmos;
    using ZAP.Graphics;
    using ZAP.MediaUtils;
    using ZAP.MixMaster;

    internal class LibraryBrowserDataPage : ValrolioDataListPageGizmo
    {
        internal readonly ValrolioDataListGizmo DataList;
        internal readonly ValrolioScrollbarGizmo Scroller;
        internal readonly ValrolioDataStatusTextGizmo EmptyText;

        internal LibraryBrowserDataPage()
        {
            this.DataList = new ValrolioDataListGizmo();
            this.DataList.OnCreateItem += new BaseDataListGizmo.CreateItemDelegate(this.CreateItemHandler);
            this.Scroller = new ValrolioScrollbarGizmo();
            this.EmptyText = new ValrolioDataStatusTextGizmo();
            this.Bounds = ValrolioStyles.FullScreen;
            this.List = this.DataList;
            this.DataList.Scrollbar = this.Scroller;
            this.DataList.StatusGizmo = this.EmptyText;
            this.EmptyText.Bounds = LibraryStyles.EmptyTextBounds;
            this.EmptyText.Size = 15;
            this.EmptyText.Align = ZAlign.Left;
            this.EmptyText.Ellipsis = ZAlign.Bottom;
            this.DataList.AttachTo(this);
            this.Scroller.AttachTo(this);
            this.EmptyText.AttachTo(this);
        }
        
        /// <summary>
        /// Returns a new gizmo on every call. The tests run top to bottom and the first match wins,
        /// so an item of several of these types gets the earliest one. For example, a
        /// ZAlbumMediaObject that was also a ZMediaObject would get AlbumItemGizmo, not
        /// SongItemGizmo.
        /// </summary>
        private DataItemGizmo CreateItemHandler(IZDataItem item)
        {
            if (item is ZArtistMediaObject)
            {
                ArtistItemGizmo i1  = new ArtistItemGizmo();
                return i1;
            }
            
            if (item is ValrolioArtistAllSongsLibraryDataItem)
            {
                ArtistAllSongsItemGizmo i2  = new ArtistAllSongsItemGizmo();
                return i2;
            }
            
            if (item is ZAlbumMediaObject)
            {
                AlbumItemGizmo i3  = new AlbumItemGizmo();
                return i3;
            }
            
            if (item is ZGenreMediaObject)
            {
                GenreItemGizmo i4  = new GenreItemGizmo();
                return i4;
            }
            
            if (item is ZMixlistMediaObject)
            {
                MixlistItemGizmo i5  = new MixlistItemGizmo();
                return i5;
            }
            
            if (item is ZPlaylistMediaObject)
            {
                PlaylistItemGizmo i6  = new PlaylistItemGizmo();
                return i6;
            }
            
            if (item is ValrolioAllRecommendedLibraryDataItem)
            {
                AllRecommendationsItemGizmo i7  = new AllRecommendationsItemGizmo();
                return i7;
            }
            
            if (item is ValrolioRecentlyAddedLibraryDataItem)
            {
                RecentSongsDataItemGizmo i8  = new RecentSongsDataItemGizmo();
                return i8;
            }
            
            // The plain ZMediaObject test comes last among the typed checks. Moved higher, it
            // would capture any later-listed item that is also a ZMediaObject.
            if (item is ZMediaObject)
            {
                SongItemGizmo i9  = new SongItemGizmo();
                return i9;
            }
            
            // Fallback for any other IZDataItem, so the handler never returns null.
            DataItemGizmo i  = new LibraryBrowserDataPage.DefaultItemGizmo();
            return i;
        }
        
        /// <summary>
        /// Minimal row for unknown item types: a frame, a hover panel and one text line. It
        /// overrides only HandleModelUpdate, so selection is left to DataItemGizmo's own behaviour.
        /// </summary>
        internal sealed class DefaultItemGizmo : DataItemGizmo
        {
            private readonly TextGizmo _text;
            
            internal DefaultItemGizmo()
            {
                ColorGizmo _outline  = new ColorGizmo();
                ColorGizmo _hover  = new ColorGizmo();
                this._text = new TextGizmo();
                _outline.Color = ValrolioStyles.White;
                _outline.Bounds = ( new ZRectangle(-389, -283, 778, 283) );
                _hover.Name = ( new ZString("hover") );
                _hover.Color = ((uint) ZColors.White);
                _hover.Bounds = ( new ZRectangle(32, 34, 714, 215) );
                _hover.Transparency = ((byte) 0);
                this._text.Name = ( new ZString("text") );
                this._text.Bounds = ( new ZRectangle(52, 34, 600, 154) );
                this._text.Align = ZAlign.Left;
                this._text.Size = 15;
                this._text.TextEffect = TextStyle.Effect.Plain;
                this._text.Color = 0xFF003366u;
                _outline.AttachTo(this);
                _hover.AttachTo(this);
                this._text.AttachTo(this);
            }
            
            /// <summary>
            /// Reads Label through the IZDataItem interface without a cast, so this works for any
            /// model.
            /// </summary>
            public override void HandleModelUpdate()
            {
                IZDataItem _datumItem  = this.model;
                this._text.Text = _datumItem.Label;
            }
        }
    }
}
