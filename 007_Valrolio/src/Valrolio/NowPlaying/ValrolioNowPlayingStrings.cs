/*
 * Loads the now-playing screens' 21 localized strings from a packaged string-table asset and
 * exposes each as a static read-only field. All loading happens in the static constructor, which
 * runs before any static member is first used. Callers such as the library skin's position label
 * can therefore read a field like Position directly. The Index enum fixes which slot of the loaded
 * array each name takes.
 */
using System;
using ZAP.Core;

namespace Valrolio.NowPlaying
{
    public sealed class ValrolioNowPlayingStrings : ZStringTable
    {
        /// <summary>
        /// Values run 0 through 20 with no gaps and must match each entry's slot in the asset. A
        /// new entry needs an enum value, a field, an assignment below, and a higher count than 21
        /// passed to Load.
        /// </summary>
        public enum Index
        {
            AdvertisementDesc = 0,
            Connecting = 1,
            Buffering = 2,
            Position = 3,
            ChangeShuffleRepeat = 4,
            Repeat = 5,
            Shuffle = 6,
            On = 7,
            Off = 8,
            BackSong = 9,
            RemoveSong = 10,
            ShuffleRepeatDrawerLabel = 11,
            RateIt = 12,
            RemoveFavorite = 13,
            AddFavorite = 14,
            GoBack = 15,
            RemoveVideo = 16,
            BackVideo = 17,
            UnsupportedVideoTitle = 18,
            UnsupportedVideoMessage = 19,
            DeviceDisabled = 20,
        };
        
        public static readonly ZString AdvertisementDesc;
        public static readonly ZString Connecting;
        public static readonly ZString Buffering;
        public static readonly ZString Position;
        public static readonly ZString ChangeShuffleRepeat;
        public static readonly ZString Repeat;
        public static readonly ZString Shuffle;
        public static readonly ZString On;
        public static readonly ZString Off;
        public static readonly ZString BackSong;
        public static readonly ZString RemoveSong;
        public static readonly ZString ShuffleRepeatDrawerLabel;
        public static readonly ZString RateIt;
        public static readonly ZString RemoveFavorite;
        public static readonly ZString AddFavorite;
        public static readonly ZString GoBack;
        public static readonly ZString RemoveVideo;
        public static readonly ZString BackVideo;
        public static readonly ZString UnsupportedVideoTitle;
        public static readonly ZString UnsupportedVideoMessage;
        public static readonly ZString DeviceDisabled;
        
        public static readonly ZString[] Strings;
        /// <summary>
        /// Source and Version are set by static field initializers, which C# runs before the static
        /// constructor body, so both are ready when Load is called.
        /// </summary>
        public static readonly string Source = "asset:/Valrolio.NowPlaying/ValrolioNowPlaying.zsb";
        public static readonly int Version = 1;
        
        static ValrolioNowPlayingStrings()
        {
            // The count 21 matches the 21 Index values. Each following line copies one slot; for
            // example, Index.Position is 3, so Position gets Strings[3].
            Strings = ZStringTable.Load(Source, Version, 21);
            AdvertisementDesc = Strings[(int)Index.AdvertisementDesc];
            Connecting = Strings[(int)Index.Connecting];
            Buffering = Strings[(int)Index.Buffering];
            Position = Strings[(int)Index.Position];
            ChangeShuffleRepeat = Strings[(int)Index.ChangeShuffleRepeat];
            Repeat = Strings[(int)Index.Repeat];
            Shuffle = Strings[(int)Index.Shuffle];
            On = Strings[(int)Index.On];
            Off = Strings[(int)Index.Off];
            BackSong = Strings[(int)Index.BackSong];
            RemoveSong = Strings[(int)Index.RemoveSong];
            ShuffleRepeatDrawerLabel = Strings[(int)Index.ShuffleRepeatDrawerLabel];
            RateIt = Strings[(int)Index.RateIt];
            RemoveFavorite = Strings[(int)Index.RemoveFavorite];
            AddFavorite = Strings[(int)Index.AddFavorite];
            GoBack = Strings[(int)Index.GoBack];
            RemoveVideo = Strings[(int)Index.RemoveVideo];
            BackVideo = Strings[(int)Index.BackVideo];
            UnsupportedVideoTitle = Strings[(int)Index.UnsupportedVideoTitle];
            UnsupportedVideoMessage = Strings[(int)Index.UnsupportedVideoMessage];
            DeviceDisabled = Strings[(int)Index.DeviceDisabled];
        }
    }
}
