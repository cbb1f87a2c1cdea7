/*
 * Builds a 320 by 200 list page for a mix's songs. One data list is wired to a scrollbar and a
 * status text gizmo, and every item gets a MixSongItemGizmo.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaUtils;

using Valrolio.Gizmos;

namespace LibraryBrowser2.PELVAVEL
{
    class MixSongsPage : ValrolioDataListPageGizmo
    {
        internal readonly ValrolioDataListGizmo MixSongsList;
        internal readonly ValrolioScrollbarGizmo Scroller;
        internal readonly ValrolioDataStatusTextGizmo EmptyText;

        internal MixSongsPage()
        {
            MixSongsList = new ValrolioDataListGizmo();
            MixSongsList.OnCreateItem += CreateItemHandler;
            Scroller = new ValrolioScrollbarGizmo();
            EmptyText = new ValrolioDataStatusTextGizmo();

            // This page has a fixed size, where the artist and recommendations pages use
            // ValrolioStyles.FullScreen.
            Bounds = new ZRectangle(0, 0, 320, 200);

            List = MixSongsList;
            MixSongsList.Scrollbar = Scroller;
            MixSongsList.StatusGizmo = EmptyText;

            EmptyText.Bounds = LibraryStyles.EmptyTextBounds;
            EmptyText.Size = 15;
            EmptyText.Align = LibraryStyles.PageEmptyTextAlign;
            EmptyText.Ellipsis = LibraryStyles.PageEmptyTextEllipsis;

            MixSongsList.AttachTo(this);
            Scroller.AttachTo(this);
            EmptyText.AttachTo(this);
        }

        private ZAP.Gizmos.DataItemGizmo CreateItemHandler(IZDataItem item)
        {
            // The item is not inspected, so each row's model must suit MixSongItemGizmo, which
            // casts it to ZMediaObject.
            ZAP.Gizmos.DataItemGizmo g = new MixSongItemGizmo();

            return g;
        }
    }
}
