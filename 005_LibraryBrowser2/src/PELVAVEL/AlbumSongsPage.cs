/*
 * Full-screen page that lists an album's songs, with a scrollbar and a status text for the empty
 * case. The constructor connects the list to the scrollbar and the status gizmo. It also registers
 * CreateItemHandler, which the list calls to build a row for each data item.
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

    internal class AlbumSongsPage : ValrolioDataListPageGizmo
    {
        internal readonly ValrolioDataListGizmo AlbumSongsList;
        internal readonly ValrolioScrollbarGizmo Scroller;
        internal readonly ValrolioDataStatusTextGizmo EmptyText;
        
        internal AlbumSongsPage()
        {
            this.AlbumSongsList = new ValrolioDataListGizmo();
            this.AlbumSongsList.OnCreateItem += new BaseDataListGizmo.CreateItemDelegate(this.CreateItemHandler);
            this.Scroller = new ValrolioScrollbarGizmo();
            this.EmptyText = new ValrolioDataStatusTextGizmo();
            this.Bounds = ValrolioStyles.FullScreen;
            this.List = this.AlbumSongsList;
            this.AlbumSongsList.Scrollbar = this.Scroller;
            this.AlbumSongsList.StatusGizmo = this.EmptyText;
            this.EmptyText.Bounds = LibraryStyles.EmptyTextBounds;
            this.EmptyText.Size = 15;
            this.EmptyText.Align = ZAlign.Left;
            this.EmptyText.Ellipsis = ZAlign.Bottom;
            this.AlbumSongsList.AttachTo(this);
            this.Scroller.AttachTo(this);
            this.EmptyText.AttachTo(this);
        }
        
        /// <summary>
        /// Ignores the item's type and always returns a new AlbumSongItemGizmo. Every entry must
        /// therefore be a ZMediaObject, or that row's cast fails.
        /// </summary>
        private DataItemGizmo CreateItemHandler(IZDataItem item)
        {
            DataItemGizmo i = new AlbumSongItemGizmo();
            return i;
        }
    }
}
