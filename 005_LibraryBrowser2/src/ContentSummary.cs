using ZAP;
using ZAP.Core;
using ZAP.Network;
using ZAP.Device;
using ZAP.Download;
using ZAP.MixMaster;
using ZAP.MediaUtils;

namespace LibraryBrowser2
{
    public class ContentSummary
	{
        /// <summary>
        /// Get summary for a song count.
        /// </summary>
        public static ZString GetSummaryForSongCount(int songCount)
        {
            return GetTextForSingleOrPlural(songCount, LibraryBrowserStrings.SingleSong, LibraryBrowserStrings.PluralSongs);
        }

        /// <summary>
        /// Get summary for an album count.
        /// </summary>
        public static ZString GetSummaryForAlbumCount(int albumCount)
        {
            return GetTextForSingleOrPlural(albumCount, LibraryBrowserStrings.SingleAlbum, LibraryBrowserStrings.PluralAlbums);
        }

        /// <summary>
        /// Get summary for an album and song count.
        /// </summary>
        public static ZString GetSummaryForAlbumSongCounts(int albumCount, int songCount)
        {
            ZString albums = GetSummaryForAlbumCount(albumCount);
            ZString songs = GetSummaryForSongCount(songCount);
            // An empty album part means the album count was zero or negative, so only the song part is
            // returned, with no leading separator.
            if (albums == ZStrings.Empty)
                return songs;
            return albums + LibraryBrowserStrings.AlbumSongsSeparator + songs;
        }

        /// <summary>
        /// Get summary for a song and new counts.  Appends the new song count.
        /// </summary>
        public static ZString GetSummaryForSongAndNewCounts(int songCount, int newSongCount)
        {
            ZString summary = GetSummaryForSongCount(songCount);
            // A zero or negative song count gives an empty summary, and the new count is then dropped as
            // well.
            if (summary == ZStrings.Empty)
                return summary;

            ZString newCount = GetSummaryForNewCount(newSongCount);
            if (newCount == ZStrings.Empty)
                return summary;

            // For 12 songs with 3 new, this gives the song summary, a space, then the new-count
            // text.
            return summary + " " +  newCount;
        }

        /// <summary>
        /// Get summary for a new count.  Has "New" after a plurality.
        /// </summary>
        public static ZString GetSummaryForNewCount(int newSongCount)
        {
            // Zero or negative new counts add nothing, so the caller's summary stays unchanged.
            if (newSongCount <= 0)
                return ZStrings.Empty;
            return LibraryBrowserStrings.NewSongPrefix + 
                new ZString(newSongCount) + " " + 
                LibraryBrowserStrings.NewSong +
                LibraryBrowserStrings.NewSongSuffix;
        }

        /// <summary>
        /// Get summary for unavailable items.
        /// </summary>
        public static ZString GetSummaryForUnavailableItems(int count)
        {
            return GetTextForSingleOrPlural(count, LibraryBrowserStrings.SingleUnavailableItem, LibraryBrowserStrings.PluralUnavailableItem);
        }

        /// <summary>
        /// Get summary for download items.
        /// </summary>
        public static ZString GetSummaryForDownloadItems(int count)
        {
            // Zero or fewer items show the empty-queue text instead of "0 items".
            if (count <= 0)
                return LibraryBrowserStrings.EmptyDownloadManagerQueue;
            return GetTextForSingleOrPlural(count, LibraryBrowserStrings.SingleItem, LibraryBrowserStrings.PluralItem);
        }

        /// <summary>
        /// Get text for a number, and a word that will be either 
        /// the singular or plural form of the word depending on the count.
        /// </summary>
        public static ZString GetTextForSingleOrPlural(int number, ZString single, ZString plural)
        {
            // A zero or negative count yields an empty string, which callers treat as "nothing to show".
            if (number <= 0)
                return ZStrings.Empty;
            ZString ret = new ZString(number) + " " ;
            // Only exactly 1 takes the singular form; 2 and more take the plural.
            if (number == 1)
                ret += single;
            else
                ret +=  plural;
            return ret;
        }

        /// <summary>
        /// Get the visible value for a genre name, whether blank or not.
        /// </summary>
        public static ZString GetGenreName(ZString genreName)
        {
            // A null name and an empty name both fall back to the unknown-genre text.
            if (genreName != null && genreName != ZStrings.Empty)
                return genreName;
            return LibraryBrowserStrings.UnknownGenre;
        }

        /// <summary>
        /// Get the recommender for a media object.
        /// </summary>
        public static ZString GetRecommenderForMedia(ZMediaObject media)
        {
            // Stays empty when the media is null or its metadata is not mix metadata.
            ZString recommender = ZStrings.Empty;
            if (media != null)
            {
                ZMixMetaData metadata = media.MetaData as ZMixMetaData;
                if (metadata != null)
                    recommender = metadata.Recommender;
            }
            return recommender;
        }
	}
}
