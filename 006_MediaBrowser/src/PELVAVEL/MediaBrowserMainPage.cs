/*
 * Builds the media browser's front page: a full-screen list with a scrollbar that holds two
 * library entries, one for photos and one for videos, each backed by a playlist found at a content
 * path. Setting an entry's ContentPath fetches its playlist and subscribes to its updates, so the
 * entry's count can refresh later. The list asks CreateItem for a row gizmo for each item; it
 * picks PlaylistItemGizmo for playlist entries and MenuItemGizmo otherwise. Both row classes share
 * the names and rectangles set up once in the static constructor.
 */
namespace MediaBrowser.PELVAVEL
{
    using ZAP.Core;
    using ZAP.Gizmos;
    using ZAP.Graphics;

    using Valrolio.Gizmos;

    /// <summary>
    /// Main page of the media browser, listing the photo and video libraries.
    /// </summary>
    internal class MediaBrowserMainPage : MediaBrowserMainPageGizmo
    {
        /// <summary>
        /// Both are created in the constructor; the list gets Scroller as its scrollbar, and then
        /// both are attached to the page.
        /// </summary>
        internal readonly ValrolioDataListGizmo DataList;
        internal readonly ValrolioScrollbarGizmo Scroller;

        // images and content paths of the libraries
        static readonly ZString PhotoLibraryImage;
        static readonly ZString PhotoLibraryPath;
        static readonly ZString VideoLibraryImage;
        static readonly ZString VideoLibraryPath;

        // names of the item parts
        static readonly ZString HighlightName;
        static readonly ZString ImageName;

        // layout of the item parts
        static readonly ZRectangle BackgroundBounds;
        static readonly ZRectangle HighlightBounds;
        static readonly ZRectangle ImageBounds;
        static readonly ZRectangle TextBounds;
        static readonly ZRectangle TitleBounds;
        static readonly ZRectangle StatusBounds;

        /// <summary>
        /// Runs once for the type. Every row gizmo of either class reuses these bounds and part
        /// names, so changing one here changes all rows.
        /// </summary>
        static MediaBrowserMainPage()
        {
            PhotoLibraryImage = MediaBrowserApp.AlbumArt("photolibrary");
            // The ContentPath setter casts the item found at this path to ZPlaylistMediaObject and
            // subscribes to it, so the path must resolve to a playlist.
            PhotoLibraryPath = "Photos";
            VideoLibraryImage = MediaBrowserApp.AlbumArt("videolibrary");
            VideoLibraryPath = "Videos";

            HighlightName = "Highlight";
            ImageName = "Image";

            // the rows of the photo albums page
            BackgroundBounds = new ZRectangle(1, 1, 178, 118);
            HighlightBounds = new ZRectangle(1, 1, 178, 118);
            ImageBounds = new ZRectangle(1, 1, 60, 93);
            TextBounds = new ZRectangle(67, 33, 112, 57);
            TitleBounds = new ZRectangle(0, 5, 112, 26);
            StatusBounds = new ZRectangle(0, 25, 112, 30);
        }

        internal MediaBrowserMainPage()
        {
            DataList = new ValrolioDataListGizmo();
            // CreateItem is attached here, before the model is assigned at the end of the
            // constructor.
            DataList.OnCreateItem += new BaseDataListGizmo.CreateItemDelegate(CreateItem);
            Scroller = new ValrolioScrollbarGizmo();

            this.Bounds = ValrolioStyles.FullScreen;
            this.Title = MediaBrowserStrings.ApplicationTitle;
            this.List = DataList;
            DataList.Scrollbar = Scroller;

            // the libraries shown on the page
            ZDataListArray libraries = new ZDataListArray();

            MediaBrowserPlaylistItem photoLibrary = new MediaBrowserPlaylistItem();
            photoLibrary.Image = PhotoLibraryImage;
            photoLibrary.Name = MediaBrowserStrings.PhotoLibrary;
            photoLibrary.Description = MediaBrowserStrings.Photo;
            photoLibrary.PluralDescription = MediaBrowserStrings.Photos;
            // Setting the path fetches the playlist, hooks its update event and raises
            // DataChanged. It must come before any read of Count, which reads the playlist's
            // TrackCount.
            photoLibrary.ContentPath = PhotoLibraryPath;
            photoLibrary.NextPage = typeof(MediaBrowserPhotoAlbumsPage);
            libraries.Add(photoLibrary);

            MediaBrowserPlaylistItem videoLibrary = new MediaBrowserPlaylistItem();
            videoLibrary.Image = VideoLibraryImage;
            videoLibrary.Name = MediaBrowserStrings.VideoLibrary;
            videoLibrary.Description = MediaBrowserStrings.Video;
            videoLibrary.PluralDescription = MediaBrowserStrings.Videos;
            videoLibrary.ContentPath = VideoLibraryPath;
            videoLibrary.NextPage = typeof(MediaBrowserVideosPage);
            libraries.Add(videoLibrary);

            // Both entries here are MediaBrowserPlaylistItem objects, so CreateItem returns a
            // PlaylistItemGizmo for each of them.
            DataList.Model = libraries;

            DataList.AttachTo(this);
            Scroller.AttachTo(this);
        }

        // Playlist items show their count, all others their description.
        DataItemGizmo CreateItem(IZDataItem item)
        {
            // The is test also matches subclasses such as PhotoAlbumMenuItem, so those get the
            // count-showing row as well.
            if (item is MediaBrowserPlaylistItem)
            {
                return new PlaylistItemGizmo();
            }

            return new MenuItemGizmo();
        }

        /// <summary>
        /// List entry for a playlist item.
        /// </summary>
        internal sealed class PlaylistItemGizmo : DataItemGizmo
        {
            private readonly ImageCacheGizmo image;
            private readonly TwoStringGizmo text;

            /// <summary>
            /// Builds the same four parts with the same layout as MenuItemGizmo; the two classes
            /// differ only in what HandleModelUpdate writes to the second text line.
            /// </summary>
            internal PlaylistItemGizmo()
            {
                ColorGizmo background = new ColorGizmo();
                ColorGizmo highlight = new ColorGizmo();
                image = new ImageCacheGizmo();
                text = new TwoStringGizmo();

                background.Color = ValrolioStyles.White;
                background.Bounds = MediaBrowserMainPage.BackgroundBounds;

                highlight.Name = MediaBrowserMainPage.HighlightName;
                highlight.Color = (uint)ZColors.White;
                highlight.Bounds = MediaBrowserMainPage.HighlightBounds;
                highlight.Transparency = 0;

                image.Name = MediaBrowserMainPage.ImageName;
                // The asset named by item.Image is looked up in the AlbumArt cache; the library
                // images come from MediaBrowserApp.AlbumArt in the static constructor.
                image.Cache = ValrolioStyles.AlbumArt;
                image.Align = ZAlign.Center;
                image.Bounds = MediaBrowserMainPage.ImageBounds;

                text.Bounds = MediaBrowserMainPage.TextBounds;
                text.Line1Bounds = MediaBrowserMainPage.TitleBounds;
                text.Line1Style = ValrolioStyles.ListItemTitle;
                text.Line2Bounds = MediaBrowserMainPage.StatusBounds;
                text.Line2Style = ValrolioStyles.ListItemStatus;

                background.AttachTo(this);
                highlight.AttachTo(this);
                image.AttachTo(this);
                text.AttachTo(this);
            }

            /// <summary>
            /// The cast relies on CreateItem creating this gizmo only for MediaBrowserPlaylistItem
            /// models.
            /// </summary>
            public override void HandleModelUpdate()
            {
                MediaBrowserPlaylistItem item = (MediaBrowserPlaylistItem)model;

                image.AssetName = item.Image;
                text.Line1Text = item.Name;
                // Passes the playlist's track count with the singular and plural descriptions
                // (Photo and Photos for the photo library) and leaves the choice of wording to
                // GetCountBasedString.
                text.Line2Text = MediaBrowserApp.GetCountBasedString(item.Count, item.Description, item.PluralDescription);
            }
        }

        /// <summary>
        /// List entry for any other menu item.
        /// </summary>
        internal sealed class MenuItemGizmo : DataItemGizmo
        {
            private readonly ImageCacheGizmo image;
            private readonly TwoStringGizmo text;

            internal MenuItemGizmo()
            {
                ColorGizmo background = new ColorGizmo();
                ColorGizmo highlight = new ColorGizmo();
                image = new ImageCacheGizmo();
                text = new TwoStringGizmo();

                background.Color = ValrolioStyles.White;
                background.Bounds = MediaBrowserMainPage.BackgroundBounds;

                highlight.Name = MediaBrowserMainPage.HighlightName;
                highlight.Color = (uint)ZColors.White;
                highlight.Bounds = MediaBrowserMainPage.HighlightBounds;
                highlight.Transparency = 0;

                image.Name = MediaBrowserMainPage.ImageName;
                image.Cache = ValrolioStyles.AlbumArt;
                image.Align = ZAlign.Center;
                image.Bounds = MediaBrowserMainPage.ImageBounds;

                text.Bounds = MediaBrowserMainPage.TextBounds;
                text.Line1Bounds = MediaBrowserMainPage.TitleBounds;
                text.Line1Style = ValrolioStyles.ListItemTitle;
                text.Line2Bounds = MediaBrowserMainPage.StatusBounds;
                text.Line2Style = ValrolioStyles.ListItemStatus;

                background.AttachTo(this);
                highlight.AttachTo(this);
                image.AttachTo(this);
                text.AttachTo(this);
            }

            public override void HandleModelUpdate()
            {
                // Any model that reaches this row must be a MediaBrowserMenuItem, or the cast
                // throws. Playlist items never come here, because CreateItem routes them to
                // PlaylistItemGizmo.
                MediaBrowserMenuItem item = (MediaBrowserMenuItem)model;

                image.AssetName = item.Image;
                text.Line1Text = item.Name;
                // Unlike the playlist row, the second line is the plain description with no count.
                text.Line2Text = item.Description;
            }
        }
    }
}
