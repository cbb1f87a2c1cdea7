/*
 * Loads a 36-entry string table from a packaged asset when the class is first used, and exposes
 * each entry both as a named static field and as a value of the Index enum. The static constructor
 * fetches the whole table into Strings and then copies each slot into its field, so Strings[i],
 * the field and (int)Index.X all refer to the same entry. Adding a string means raising the count
 * passed to Load and adding a field, an assignment and an enum value for the same slot.
 */
namespace MediaBrowser
{
    using ZAP.Core;
    
    /// <summary>
    /// Class to represent the strings for the main MediaBrowser app.
    /// </summary>
    public sealed class MediaBrowserStrings : ZStringTable
    {
        /// <summary>
        /// Each of these fields is set once, in the static constructor, from the Strings slot that
        /// matches its Index value; for example, RemoveAllPhotos comes from slot 15.
        /// </summary>
        public static readonly ZString ApplicationTitle;
        public static readonly ZString PhotoLibrary;
        public static readonly ZString FlickrPhotos;
        public static readonly ZString VideoLibrary;
        public static readonly ZString AllPhotos;
        public static readonly ZString SDCardPhotos;
        public static readonly ZString TodaysInteresting;
        public static readonly ZString YourPhotos;
        public static readonly ZString UpdatedDaily;
        public static readonly ZString Photo;
        public static readonly ZString Photos;
        public static readonly ZString Video;
        public static readonly ZString Videos;
        public static readonly ZString RemovePhoto;
        public static readonly ZString RemoveVideo;
        public static readonly ZString RemoveAllPhotos;
        public static readonly ZString RemoveSDCardPhotos;
        public static readonly ZString RemovePhotoAlbum;
        public static readonly ZString ShowPhotoInfo;
        public static readonly ZString HidePhotoInfo;
        public static readonly ZString ChangeSlideshowOptions;
        public static readonly ZString ShowEachPhoto;
        public static readonly ZString ShuffleOn;
        public static readonly ZString ShuffleOff;
        public static readonly ZString RepeatOn;
        public static readonly ZString RepeatOff;
        public static readonly ZString GoBackToPhotoList;
        public static readonly ZString NoPhotos;
        public static readonly ZString NoVideos;
        public static readonly ZString Options;
        public static readonly ZString XofY;
        public static readonly ZString DurationAndMB;
        public static readonly ZString MinsAndSecs;
        public static readonly ZString Mins;
        public static readonly ZString Secs;
        public static readonly ZString RefreshAll;

        // all strings of the table, by index
        public static readonly ZString[] Strings;

        // where the string table is loaded from
        public static readonly string Source;
        /// <summary>
        /// Passed to ZStringTable.Load together with Source and the entry count.
        /// </summary>
        public static readonly int Version;

        /// <summary>
        /// Runs once, before the first access to any static member, so every field is filled before
        /// callers such as the menu items read it.
        /// </summary>
        static MediaBrowserStrings()
        {
            Source = "asset:/Valrolio.MediaBrowser/MediaBrowser.zsb";
            Version = 1;
            // The last argument is the number of entries. The assignments below index slots 0
            // through 35, so if the returned array is shorter, the indexing throws inside this
            // constructor and the type cannot be initialized.
            Strings = ZStringTable.Load((ZString)Source, Version, 36);

            // Slots are copied in ascending order, and each assignment must agree with the Index
            // enum value of the same name.
            ApplicationTitle = Strings[0];
            PhotoLibrary = Strings[1];
            FlickrPhotos = Strings[2];
            VideoLibrary = Strings[3];
            AllPhotos = Strings[4];
            SDCardPhotos = Strings[5];
            TodaysInteresting = Strings[6];
            YourPhotos = Strings[7];
            UpdatedDaily = Strings[8];
            Photo = Strings[9];
            Photos = Strings[10];
            Video = Strings[11];
            Videos = Strings[12];
            RemovePhoto = Strings[13];
            RemoveVideo = Strings[14];
            RemoveAllPhotos = Strings[15];
            RemoveSDCardPhotos = Strings[16];
            RemovePhotoAlbum = Strings[17];
            ShowPhotoInfo = Strings[18];
            HidePhotoInfo = Strings[19];
            ChangeSlideshowOptions = Strings[20];
            ShowEachPhoto = Strings[21];
            ShuffleOn = Strings[22];
            ShuffleOff = Strings[23];
            RepeatOn = Strings[24];
            RepeatOff = Strings[25];
            GoBackToPhotoList = Strings[26];
            NoPhotos = Strings[27];
            NoVideos = Strings[28];
            Options = Strings[29];
            XofY = Strings[30];
            DurationAndMB = Strings[31];
            MinsAndSecs = Strings[32];
            Mins = Strings[33];
            Secs = Strings[34];
            RefreshAll = Strings[35];
        }

        // indexes of the strings in the table
        public enum Index
        {
            /// <summary>
            /// The values are listed out of order, but each one equals the slot assigned to the
            /// like-named field above: (int)Index.AllPhotos is 4, and Strings[4] is AllPhotos. Keep
            /// both in step when editing.
            /// </summary>
            AllPhotos = 4,
            RemoveAllPhotos = 15,
            Mins = 33,
            RefreshAll = 35,
            ApplicationTitle = 0,
            NoVideos = 28,
            ShuffleOn = 22,
            RepeatOn = 24,
            Videos = 12,
            MinsAndSecs = 32,
            SDCardPhotos = 5, 
            Photos = 10,
            TodaysInteresting = 6,
            RepeatOff = 25,
            GoBackToPhotoList = 26,
            ShowPhotoInfo = 18,
            Secs = 34,
            ChangeSlideshowOptions = 20,
            ShowEachPhoto = 21,
            HidePhotoInfo = 19,
            PhotoLibrary = 1,
            Photo = 9,
            FlickrPhotos = 2,
            UpdatedDaily = 8,
            RemoveSDCardPhotos = 16,
            RemovePhotoAlbum = 17,
            Video = 11,
            ShuffleOff = 23,
            DurationAndMB = 31,
            Options = 29,
            RemovePhoto = 13,
            YourPhotos = 7,
            XofY = 30,
            RemoveVideo = 14,
            VideoLibrary = 3,
            NoPhotos = 27,
        }
    }
}
