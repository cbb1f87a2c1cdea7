/*
 * Builds the library browser's full-screen main page: a data list of seven fixed entries (shuffle
 * all, playlists and mixes, artists, albums, songs, genres, downloads) with a scrollbar. The
 * list's OnCreateItem handler picks a row gizmo per item: the download-manager entry gets
 * DownloadManagerItemGizmo_0 and every other entry gets DataItemGizmo_1. Each row gizmo fills
 * itself from its model in HandleModelUpdate and forwards a selection to
 * LibraryBrowserApp.Instance.Policy.HandleSelectDataItem.
 */
using ZAP.Core;
using ZAP.MediaUtils;
using ZAP.MixMaster;
using ZAP.Graphics;
using ZAP.Gizmos;
using Valrolio.Gizmos;

namespace LibraryBrowser2.PELVAVEL
{
    class LibraryBrowserMainPage : ValrolioDataListPageGizmo
    {
        internal readonly ValrolioDataListGizmo DataList = new ValrolioDataListGizmo();
        internal readonly ValrolioScrollbarGizmo Scroller = new ValrolioScrollbarGizmo();

        /// <summary>
        /// Paths are lowercased before wrapping, so kShuffleAllPath and kSongsPath hold the same
        /// text, library/music/songs, and the shuffle-all and songs entries point at the same path.
        /// </summary>
        static readonly ZString kShuffleAllPath = new ZString("library/Music/Songs".ToLower());
        static readonly ZString kArtistsPath = new ZString("Library/Music/Artists".ToLower());
        static readonly ZString kAlbumsPath = new ZString("Library/Music/Albums".ToLower());
        static readonly ZString kSongsPath = new ZString("Library/Music/Songs".ToLower());
        static readonly ZString kGenresPath = new ZString("Library/Music/Genres".ToLower());
        /// <summary>
        /// Shared layout rectangles for every DataItemGizmo_1 row, built once from ValrolioStyles
        /// values and reused by each row.
        /// </summary>
        static readonly ZRectangle kIconBounds = new ZRectangle(ValrolioStyles.ListItemIconBounds);
        static readonly ZString kListItemName = new ZString("listItem");
        static readonly ZRectangle kBackgroundBounds = new ZRectangle(ValrolioStyles.ListItemBackgroundBounds);
        static readonly ZString kIconName = new ZString("icon");
        static readonly ZRectangle kIconImageBounds = new ZRectangle(ValrolioStyles.ListItemIconImageBounds);
        static readonly ZRectangle kTextBounds = new ZRectangle(ValrolioStyles.ListItemTextBounds);
        static readonly ZRectangle kTitleBounds = new ZRectangle(ValrolioStyles.ListItemTitleBounds);
        static readonly ZRectangle kStatusBounds = new ZRectangle(ValrolioStyles.ListItemStatusBounds);

        internal LibraryBrowserMainPage()
        {
            Bounds = ValrolioStyles.FullScreen;
            Title = LibraryBrowserStrings.ApplicationTitle;
            List = DataList;
            DataList.Scrollbar = Scroller;
            // Called per item to create its row; the is test also matches any subclass of
            // ValrolioDownloadManagerLibraryDataItem. Every other item, the playlists-and-mixes
            // entry included, gets DataItemGizmo_1, whose HandleModelUpdate cast decides which
            // item types it can display.
            DataList.OnCreateItem += delegate(IZDataItem item) {
            if(item is ValrolioDownloadManagerLibraryDataItem)
            {
                return new DownloadManagerItemGizmo_0();
            }
            return new DataItemGizmo_1();
            };

            // Entries are added in the order below, seven in all; DataList receives the finished
            // array only after the last Add.
            ZDataListArray mainList = new ZDataListArray();
            ValrolioMainPageLibraryDataItem shuffleAll = new ValrolioMainPageLibraryDataItem();
            shuffleAll.Image = LibraryStyles.ShuffleAllIcon;
            shuffleAll.Label = LibraryBrowserStrings.ShuffleAll;
            shuffleAll.ContentPath = kShuffleAllPath;
            shuffleAll.EmptyText = LibraryBrowserStrings.NoSongs;
            shuffleAll.SingleCountText = LibraryBrowserStrings.SingleSong;
            shuffleAll.PluralCountText = LibraryBrowserStrings.PluralSongs;
            // Shuffle all is the only entry marked as not a collection, and the only one set
            // playable with playable children and ContentType ShuffleAll; it shares its count
            // texts with the songs entry.
            shuffleAll.IsCollection = false;
            shuffleAll.IsPlayable = true;
            shuffleAll.IsPlayableChildren = true;
            shuffleAll.ContentType = Valrolio.MediaConductor.ValrolioMediaConductor.MedialistContentType.ShuffleAll;
            shuffleAll.MediaListName = LibraryBrowserStrings.ShuffleAll;
            mainList.Add(shuffleAll);
            // Unlike the other main-page entries, this one sets no ContentPath or MediaListName,
            // and it counts lists with SingleList and PluralLists.
            ValrolioAllMixesAndPlaylistsLibraryDataItem mixesAndPlaylists = new ValrolioAllMixesAndPlaylistsLibraryDataItem();
            mixesAndPlaylists.Image = LibraryStyles.PlaylistIcon;
            mixesAndPlaylists.Label = LibraryBrowserStrings.PlaylistsAndMixes;
            mixesAndPlaylists.EmptyText = LibraryBrowserStrings.NoPlaylistsAndMixes;
            mixesAndPlaylists.SingleCountText = LibraryBrowserStrings.SingleList;
            mixesAndPlaylists.PluralCountText = LibraryBrowserStrings.PluralLists;
            mixesAndPlaylists.IsCollection = true;
            mainList.Add(mixesAndPlaylists);
            ValrolioMainPageLibraryDataItem artists = new ValrolioMainPageLibraryDataItem();
            artists.Image = LibraryStyles.ArtistIcon;
            artists.Label = LibraryBrowserStrings.Artists;
            artists.ContentPath = kArtistsPath;
            artists.EmptyText = LibraryBrowserStrings.NoArtists;
            artists.SingleCountText = LibraryBrowserStrings.SingleArtist;
            artists.PluralCountText = LibraryBrowserStrings.PluralArtists;
            artists.IsCollection = true;
            artists.MediaListName = LibraryBrowserStrings.AllArtists;
            mainList.Add(artists);
            ValrolioMainPageLibraryDataItem albums = new ValrolioMainPageLibraryDataItem();
            albums.Image = LibraryStyles.AlbumIcon;
            albums.Label = LibraryBrowserStrings.Albums;
            albums.ContentPath = kAlbumsPath;
            albums.EmptyText = LibraryBrowserStrings.NoAlbums;
            albums.SingleCountText = LibraryBrowserStrings.SingleAlbum;
            albums.PluralCountText = LibraryBrowserStrings.PluralAlbums;
            albums.IsCollection = true;
            albums.MediaListName = LibraryBrowserStrings.AllAlbums;
            mainList.Add(albums);
            ValrolioMainPageLibraryDataItem songs = new ValrolioMainPageLibraryDataItem();
            songs.Image = LibraryStyles.SongIcon;
            songs.Label = LibraryBrowserStrings.Songs;
            songs.ContentPath = kSongsPath;
            songs.EmptyText = LibraryBrowserStrings.NoSongs;
            songs.SingleCountText = LibraryBrowserStrings.SingleSong;
            songs.PluralCountText = LibraryBrowserStrings.PluralSongs;
            songs.IsCollection = true;
            songs.MediaListName = LibraryBrowserStrings.AllSongs;
            mainList.Add(songs);
            ValrolioMainPageLibraryDataItem genres = new ValrolioMainPageLibraryDataItem();
            genres.Image = LibraryStyles.GenreIcon;
            genres.Label = LibraryBrowserStrings.Genres;
            genres.ContentPath = kGenresPath;
            genres.EmptyText = LibraryBrowserStrings.NoGenres;
            genres.SingleCountText = LibraryBrowserStrings.SingleGenre;
            genres.PluralCountText = LibraryBrowserStrings.PluralGenres;
            genres.IsCollection = true;
            genres.MediaListName = LibraryBrowserStrings.AllGenres;
            mainList.Add(genres);
            // Only IsCollection is set, with no image, label or count text; its row gizmo,
            // DownloadManagerItemGizmo_0, reads none of them in this file.
            ValrolioDownloadManagerLibraryDataItem downloads = new ValrolioDownloadManagerLibraryDataItem();
            downloads.IsCollection = true;
            mainList.Add(downloads);
            // The model is assigned once the array is complete, then the list and scrollbar are
            // attached to the page.
            DataList.Model = mainList;
            DataList.AttachTo(this);
            Scroller.AttachTo(this);
        }

        /// <summary>
        /// Row for the download-manager entry; model updates go straight to the base class and
        /// selection is forwarded to the policy.
        /// </summary>
        internal sealed class DownloadManagerItemGizmo_0 : DownloadManagerItemGizmo
        {
            internal DownloadManagerItemGizmo_0()
            {
            }

            public override void HandleModelUpdate()
            {
                base.HandleModelUpdate();
            }

            public override void HandleSelect()
            {
                // The cast gives the policy call the download-manager item type; any other model
                // would throw InvalidCastException.
                ValrolioDownloadManagerLibraryDataItem dmi = (ValrolioDownloadManagerLibraryDataItem)(model);
                LibraryBrowserApp.Instance.Policy.HandleSelectDataItem(dmi);
            }
        }

        /// <summary>
        /// Row for all other entries: an icon over a white icon background, a white row background,
        /// and a two-line text block holding the label and a count line.
        /// </summary>
        internal sealed class DataItemGizmo_1 : DataItemGizmo
        {
            private readonly ImageCacheGizmo _icon = new ImageCacheGizmo();
            private readonly TwoStringGizmo _text = new TwoStringGizmo();

            internal DataItemGizmo_1()
            {
                ColorGizmo iconBackground = new ColorGizmo();
                ColorGizmo itemBackground = new ColorGizmo();
                iconBackground.Color = ValrolioStyles.White;
                iconBackground.Bounds = kIconBounds;
                itemBackground.Name = kListItemName;
                itemBackground.Color = (uint)ZColors.White;
                itemBackground.Bounds = kBackgroundBounds;
                // Transparency 0 is set explicitly on the row background; the icon background
                // keeps its default.
                itemBackground.Transparency = 0;
                _icon.Name = kIconName;
                _icon.Align = ZAlign.Left;
                _icon.Bounds = kIconImageBounds;
                _text.Bounds = kTextBounds;
                _text.Line1Bounds = kTitleBounds;
                _text.Line1Style = ValrolioStyles.ListItemTitle;
                _text.Line2Bounds = kStatusBounds;
                _text.Line2Style = ValrolioStyles.ListItemStatus;
                iconBackground.AttachTo(this);
                itemBackground.AttachTo(this);
                _icon.AttachTo(this);
                _text.AttachTo(this);
            }

            public override void HandleModelUpdate()
            {
                // The cast requires the model to be an ValrolioMainPageLibraryDataItem or a type
                // derived from it. Other types throw InvalidCastException.
                ValrolioMainPageLibraryDataItem item = (ValrolioMainPageLibraryDataItem)(model);
                _icon.Image = item.Image;
                _text.Line1Text = item.Label;
                _text.Line2Text = ContentSummary.GetTextForSingleOrPlural(item.Count, item.SingleCountText, item.PluralCountText);
            }

            public override void HandleSelect()
            {
                // Same cast as in HandleModelUpdate, so selection hands the policy the main-page
                // item type.
                ValrolioMainPageLibraryDataItem item = (ValrolioMainPageLibraryDataItem)(model);
                LibraryBrowserApp.Instance.Policy.HandleSelectDataItem(item);
            }
        }
    }
}
