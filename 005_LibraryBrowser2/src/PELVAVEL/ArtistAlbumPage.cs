/*
 * Builds a full-screen list page for an artist's entries. One data list is wired to a scrollbar
 * and a status text gizmo, and CreateItemHandler gives the list a row gizmo for each data item.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaUtils;

using Valrolio.Gizmos;

namespace LibraryBrowser2.PELVAVEL
{
    class ArtistAlbumPage : ValrolioDataListPageGizmo
    {
        internal readonly ValrolioDataListGizmo ArtistAlbumsList;
        internal readonly ValrolioScrollbarGizmo Scroller;
        internal readonly ValrolioDataStatusTextGizmo EmptyText;

        internal ArtistAlbumPage()
        {
            ArtistAlbumsList = new ValrolioDataListGizmo();
            ArtistAlbumsList.OnCreateItem += CreateItemHandler;
            Scroller = new ValrolioScrollbarGizmo();
            EmptyText = new ValrolioDataStatusTextGizmo();

            Bounds = ValrolioStyles.FullScreen;

            List = ArtistAlbumsList;
            ArtistAlbumsList.Scrollbar = Scroller;
            ArtistAlbumsList.StatusGizmo = EmptyText;

            EmptyText.Bounds = LibraryStyles.EmptyTextBounds;
            EmptyText.Size = 15;
            EmptyText.Align = LibraryStyles.PageEmptyTextAlign;
            EmptyText.Ellipsis = LibraryStyles.PageEmptyTextEllipsis;

            ArtistAlbumsList.AttachTo(this);
            Scroller.AttachTo(this);
            EmptyText.AttachTo(this);
        }

        private ZAP.Gizmos.DataItemGizmo CreateItemHandler(IZDataItem item)
        {
            ZAP.Gizmos.DataItemGizmo g;
            // An item of ValrolioArtistAllSongsLibraryDataItem, or of a subclass, gets the
            // all-songs row. Any other item, including null, gets an album row, so the list can
            // mix both row types.
            if (item is ValrolioArtistAllSongsLibraryDataItem)
            {
                g = new ArtistAllSongsItemGizmo();
            }
            else
            {
                g = new ArtistAlbumItemGizmo();
            }
            return g;
        }
    }
}
