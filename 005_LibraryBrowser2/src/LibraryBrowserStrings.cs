/*
 * Loads the library browser's localized strings from one string-table asset and exposes each as a
 * named static field. The static constructor runs before the first use of any static member, calls
 * ZStringTable.Load once for 96 entries, and copies each slot into its field. The Index enum gives
 * the same slot numbers by name, so a string can also be fetched as Strings[(int)Index.X]. Enum
 * values, field assignments and the count passed to Load must stay in step; adding a string means
 * a new enum member, a new field, a new assignment and a larger count.
 */
using System;
using ZAP.Core;

namespace LibraryBrowser2
{
    /// <summary>
    /// Sealed and instantiable, but every string lives in static fields; instances add no state of
    /// their own in this class.
    /// </summary>
    public sealed class LibraryBrowserStrings : ZStringTable
    {
        /// <summary>
        /// Slot numbers into Strings, listed out of numeric order; each value matches the index its
        /// same-named field is read from, e.g. RecentSongs = 57 and the constructor sets
        /// RecentSongs from Strings[57]. The 96 values cover 0 to 95 with no gaps or repeats.
        /// </summary>
        public enum Index
        {
            RecentSongs = 57,
            Like = 70,
            ConnectAndStartDownloads = 63,
            SingleSong = 20,
            SingleUnavailableItem = 33,
            SaveAsPlaylist = 49,
            DownloadErrorSong = 87,
            NoAlbumsForArtist = 19,
            RemoveAlbum = 45,
            DownloadErrorAlbumNotAvailable = 90,
            NoArtists = 5,
            RemoveSong = 47,
            AllRecommendations = 55,
            PluralArtists = 25,
            NoPlaylistsAndMixes = 3,
            SingleAlbum = 22,
            RemovePlaylist = 48,
            DownloadErrorMixNotAvailable = 91,
            PlayLists = 12,
            UnableToDownload = 66,
            NoGenres = 11,
            RateArtist = 42,
            AllAlbums = 37,
            Songs = 8,
            GetSongImmediately = 65,
            DownloadErrorAlbum = 89,
            UnableToDownloadNoParens = 67,
            PluralItem = 69,
            DownloadingPrefix = 84,
            NewSongSuffix = 32,
            DownloadErrorMix = 92,
            Artists = 4,
            RateSongAlbumOrArtist = 40,
            SavingAsPlaylist = 54,
            MixLists = 13,
            PluralAlbums = 23,
            DownloadErrorEmptyList = 94,
            DownloadManagerProgressTemplate = 79,
            RecentSongsNoParens = 58,
            NewSongPrefix = 30,
            NotConnected = 81,
            NewSong = 31,
            /// <summary>
            /// UnknownGenre = 95 is the highest slot, which is why Load is asked for 96 entries.
            /// </summary>
            UnknownGenre = 95,
            /// <summary>
            /// ApplicationTitle takes slot 0, the lowest value; the main page uses it as its title.
            /// </summary>
            ApplicationTitle = 0,
            DownloadErrorDeviceFull = 86,
            PluralUnavailableItem = 34,
            DownloadManagerPercentageTemplate = 80,
            NoSongs = 9,
            LikeSuffix = 73,
            Albums = 6,
            DownloadingSuffix = 85,
            RemoveMix = 50,
            RateAlbum = 44,
            SingleArtist = 24,
            UnableToDownloadEmptyText = 74,
            Space = 83,
            SingleGenre = 26,
            KeepThisSong = 41,
            NoSongsForGenre = 18,
            RemoveFromDownloadList = 64,
            AllGenres = 39,
            PluralSongs = 21,
            DownloadErrorDeviceWasFull = 93,
            LikePrefix = 72,
            DownloadManager = 61,
            NoSongsForPlaylist = 14,
            RemoveFailedDownloadFromList = 76,
            PluralLists = 29,
            NoSongsForArtist = 16,
            NoSongsForAlbum = 17,
            RecommendationsEmptyText = 59,
            EmptyDownloadManagerQueue = 78,
            AllSongs = 38,
            DownloadManagerEmptyText = 62,
            MakeAMixLikeThisSong = 53,
            RemoveAllFailedDownloadsFromList = 77,
            RemoveArtist = 43,
            PluralGenres = 27,
            NoAlbums = 7,
            Downloading = 82,
            AllRecommendationsNoParens = 56,
            AlbumSongsSeparator = 35,
            ShuffleAll = 1,
            From = 60,
            DownloadErrorSongNotAvailable = 88,
            SingleList = 28,
            RetryFailedDownload = 75,
            SingleItem = 68,
            AllArtists = 36,
            GetThisAlbum = 52,
            LikeSep = 71,
            NoSongsForMixlist = 15,
            PlaylistsAndMixes = 2,
            MakeAMixLikeThisArtist = 51,
            Genres = 10,
            RemoveAllSongsForGenre = 46,
        };

        /// <summary>
        /// Named handles filled once by the static constructor; being static readonly, they cannot
        /// be reassigned after it finishes.
        /// </summary>
        public static readonly ZString ApplicationTitle;
        public static readonly ZString ShuffleAll;
        public static readonly ZString PlaylistsAndMixes;
        public static readonly ZString NoPlaylistsAndMixes;
        public static readonly ZString Artists;
        public static readonly ZString NoArtists;
        public static readonly ZString Albums;
        public static readonly ZString NoAlbums;
        public static readonly ZString Songs;
        public static readonly ZString NoSongs;
        public static readonly ZString Genres;
        public static readonly ZString NoGenres;
        public static readonly ZString PlayLists;
        public static readonly ZString MixLists;
        public static readonly ZString NoSongsForPlaylist;
        public static readonly ZString NoSongsForMixlist;
        public static readonly ZString NoSongsForArtist;
        public static readonly ZString NoSongsForAlbum;
        public static readonly ZString NoSongsForGenre;
        public static readonly ZString NoAlbumsForArtist;
        /// <summary>
        /// Singular and plural count labels come in pairs on consecutive slots (20/21 songs, 22/23
        /// albums, 24/25 artists, 26/27 genres, 28/29 lists); the main page hands each pair to its
        /// list items as SingleCountText and PluralCountText.
        /// </summary>
        public static readonly ZString SingleSong;
        public static readonly ZString PluralSongs;
        public static readonly ZString SingleAlbum;
        public static readonly ZString PluralAlbums;
        public static readonly ZString SingleArtist;
        public static readonly ZString PluralArtists;
        public static readonly ZString SingleGenre;
        public static readonly ZString PluralGenres;
        public static readonly ZString SingleList;
        public static readonly ZString PluralLists;
        /// <summary>
        /// NewSongPrefix, NewSong and NewSongSuffix sit on slots 30, 31 and 32 as three separate
        /// table entries.
        /// </summary>
        public static readonly ZString NewSongPrefix;
        public static readonly ZString NewSong;
        public static readonly ZString NewSongSuffix;
        public static readonly ZString SingleUnavailableItem;
        public static readonly ZString PluralUnavailableItem;
        public static readonly ZString AlbumSongsSeparator;
        public static readonly ZString AllArtists;
        public static readonly ZString AllAlbums;
        public static readonly ZString AllSongs;
        public static readonly ZString AllGenres;
        public static readonly ZString RateSongAlbumOrArtist;
        public static readonly ZString KeepThisSong;
        public static readonly ZString RateArtist;
        public static readonly ZString RemoveArtist;
        public static readonly ZString RateAlbum;
        public static readonly ZString RemoveAlbum;
        public static readonly ZString RemoveAllSongsForGenre;
        public static readonly ZString RemoveSong;
        public static readonly ZString RemovePlaylist;
        public static readonly ZString SaveAsPlaylist;
        public static readonly ZString RemoveMix;
        public static readonly ZString MakeAMixLikeThisArtist;
        public static readonly ZString GetThisAlbum;
        public static readonly ZString MakeAMixLikeThisSong;
        public static readonly ZString SavingAsPlaylist;
        public static readonly ZString AllRecommendations;
        public static readonly ZString AllRecommendationsNoParens;
        public static readonly ZString RecentSongs;
        public static readonly ZString RecentSongsNoParens;
        /// <summary>
        /// RecommendationsEmptyText, DownloadManagerEmptyText and UnableToDownloadEmptyText are
        /// separate slots (59, 62 and 74), one per view that can be empty.
        /// </summary>
        public static readonly ZString RecommendationsEmptyText;
        public static readonly ZString From;
        public static readonly ZString DownloadManager;
        public static readonly ZString DownloadManagerEmptyText;
        public static readonly ZString ConnectAndStartDownloads;
        public static readonly ZString RemoveFromDownloadList;
        public static readonly ZString GetSongImmediately;
        public static readonly ZString UnableToDownload;
        public static readonly ZString UnableToDownloadNoParens;
        public static readonly ZString SingleItem;
        public static readonly ZString PluralItem;
        public static readonly ZString Like;
        public static readonly ZString LikeSep;
        public static readonly ZString LikePrefix;
        public static readonly ZString LikeSuffix;
        public static readonly ZString UnableToDownloadEmptyText;
        public static readonly ZString RetryFailedDownload;
        public static readonly ZString RemoveFailedDownloadFromList;
        public static readonly ZString RemoveAllFailedDownloadsFromList;
        public static readonly ZString EmptyDownloadManagerQueue;
        /// <summary>
        /// DownloadManagerProgressTemplate and DownloadManagerPercentageTemplate are slots 79 and
        /// 80; they are loaded like every other slot and this class does no formatting on them.
        /// </summary>
        public static readonly ZString DownloadManagerProgressTemplate;
        public static readonly ZString DownloadManagerPercentageTemplate;
        public static readonly ZString NotConnected;
        public static readonly ZString Downloading;
        public static readonly ZString Space;
        public static readonly ZString DownloadingPrefix;
        public static readonly ZString DownloadingSuffix;
        /// <summary>
        /// The DownloadError entries fill slots 86 through 94 in a single unbroken run.
        /// </summary>
        public static readonly ZString DownloadErrorDeviceFull;
        public static readonly ZString DownloadErrorSong;
        public static readonly ZString DownloadErrorSongNotAvailable;
        public static readonly ZString DownloadErrorAlbum;
        public static readonly ZString DownloadErrorAlbumNotAvailable;
        public static readonly ZString DownloadErrorMixNotAvailable;
        public static readonly ZString DownloadErrorMix;
        public static readonly ZString DownloadErrorDeviceWasFull;
        public static readonly ZString DownloadErrorEmptyList;
        public static readonly ZString UnknownGenre;

        /// <summary>
        /// All loaded entries in slot order; the field reference is read-only, but the array itself
        /// is public and its elements can still be written by callers.
        /// </summary>
        public static readonly ZString[] Strings;
        /// <summary>
        /// Asset location handed to ZStringTable.Load together with Version; both are set by their
        /// initializers before the static constructor body runs, since static initializers run
        /// first.
        /// </summary>
        public static readonly string Source =  "asset:/Valrolio.LibraryBrowser/LibraryBrowser2.zsb";
        public static readonly int Version = 1;

        /// <summary>
        /// Runs once, before the first access to any static member or the first instance, so every
        /// field is set by the time other code reads it.
        /// </summary>
        static LibraryBrowserStrings()
        {
            // The count 96 covers slots 0 through 95, the full range the assignments below read;
            // raising the highest slot means raising this count too, or the new index falls
            // outside what is requested.
            Strings = ZStringTable.Load(Source, Version, 96);
            // Each assignment reads one fixed slot; the order of these lines does not matter,
            // since each only reads Strings.
            ApplicationTitle = Strings[0];
            ShuffleAll = Strings[1];
            PlaylistsAndMixes = Strings[2];
            NoPlaylistsAndMixes = Strings[3];
            Artists = Strings[4];
            NoArtists = Strings[5];
            Albums = Strings[6];
            NoAlbums = Strings[7];
            Songs = Strings[8];
            NoSongs = Strings[9];
            Genres = Strings[10];
            NoGenres = Strings[11];
            PlayLists = Strings[12];
            MixLists = Strings[13];
            NoSongsForPlaylist = Strings[14];
            NoSongsForMixlist = Strings[15];
            NoSongsForArtist = Strings[16];
            NoSongsForAlbum = Strings[17];
            NoSongsForGenre = Strings[18];
            NoAlbumsForArtist = Strings[19];
            SingleSong = Strings[20];
            PluralSongs = Strings[21];
            SingleAlbum = Strings[22];
            PluralAlbums = Strings[23];
            SingleArtist = Strings[24];
            PluralArtists = Strings[25];
            SingleGenre = Strings[26];
            PluralGenres = Strings[27];
            SingleList = Strings[28];
            PluralLists = Strings[29];
            NewSongPrefix = Strings[30];
            NewSong = Strings[31];
            NewSongSuffix = Strings[32];
            SingleUnavailableItem = Strings[33];
            PluralUnavailableItem = Strings[34];
            AlbumSongsSeparator = Strings[35];
            AllArtists = Strings[36];
            AllAlbums = Strings[37];
            AllSongs = Strings[38];
            AllGenres = Strings[39];
            RateSongAlbumOrArtist = Strings[40];
            KeepThisSong = Strings[41];
            RateArtist = Strings[42];
            RemoveArtist = Strings[43];
            RateAlbum = Strings[44];
            RemoveAlbum = Strings[45];
            RemoveAllSongsForGenre = Strings[46];
            RemoveSong = Strings[47];
            RemovePlaylist = Strings[48];
            SaveAsPlaylist = Strings[49];
            RemoveMix = Strings[50];
            MakeAMixLikeThisArtist = Strings[51];
            GetThisAlbum = Strings[52];
            MakeAMixLikeThisSong = Strings[53];
            SavingAsPlaylist = Strings[54];
            // AllRecommendations/AllRecommendationsNoParens (55/56),
            // RecentSongs/RecentSongsNoParens (57/58) and
            // UnableToDownload/UnableToDownloadNoParens (66/67) are each two separate table
            // entries, not one string trimmed in code.
            AllRecommendations = Strings[55];
            AllRecommendationsNoParens = Strings[56];
            RecentSongs = Strings[57];
            RecentSongsNoParens = Strings[58];
            RecommendationsEmptyText = Strings[59];
            From = Strings[60];
            DownloadManager = Strings[61];
            DownloadManagerEmptyText = Strings[62];
            ConnectAndStartDownloads = Strings[63];
            RemoveFromDownloadList = Strings[64];
            GetSongImmediately = Strings[65];
            UnableToDownload = Strings[66];
            UnableToDownloadNoParens = Strings[67];
            SingleItem = Strings[68];
            PluralItem = Strings[69];
            Like = Strings[70];
            LikeSep = Strings[71];
            LikePrefix = Strings[72];
            LikeSuffix = Strings[73];
            UnableToDownloadEmptyText = Strings[74];
            RetryFailedDownload = Strings[75];
            RemoveFailedDownloadFromList = Strings[76];
            RemoveAllFailedDownloadsFromList = Strings[77];
            EmptyDownloadManagerQueue = Strings[78];
            DownloadManagerProgressTemplate = Strings[79];
            DownloadManagerPercentageTemplate = Strings[80];
            NotConnected = Strings[81];
            Downloading = Strings[82];
            // Space is slot 83, stored in the table like any other entry rather than built in
            // code.
            Space = Strings[83];
            DownloadingPrefix = Strings[84];
            DownloadingSuffix = Strings[85];
            DownloadErrorDeviceFull = Strings[86];
            DownloadErrorSong = Strings[87];
            DownloadErrorSongNotAvailable = Strings[88];
            DownloadErrorAlbum = Strings[89];
            DownloadErrorAlbumNotAvailable = Strings[90];
            DownloadErrorMixNotAvailable = Strings[91];
            DownloadErrorMix = Strings[92];
            DownloadErrorDeviceWasFull = Strings[93];
            DownloadErrorEmptyList = Strings[94];
            // Slot 95, the last one read, matching the count of 96 passed to Load.
            UnknownGenre = Strings[95];
        }

        /// <summary>
        /// Public parameterless constructor with an empty body; it does not touch the static
        /// fields, which the static constructor has filled before any instance is made.
        /// </summary>
        public LibraryBrowserStrings() {}
    }
}
