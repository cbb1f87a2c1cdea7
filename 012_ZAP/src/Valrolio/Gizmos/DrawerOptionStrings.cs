/*
 * Holds the drawer-option texts as one table of 23 localized strings loaded from an asset. The
 * static constructor loads the table once and copies each slot into a named static field. The
 * Index enum lists the same names in the same order, so an enum value equals the slot of its
 * string. Adding a string means changing the enum, the count passed to Load, a field and its
 * assignment together.
 */
using System;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;

namespace Valrolio.Gizmos
{
    public sealed class DrawerOptionStrings: ZStringTable
    {
        public enum Index
        {
            Options, GetTrack, GetTrackIfAvailable, GetAlbum,
  GetAlbumIfAvailable, GetPlaylist, GetMixFromTrack, GetMixFromPlaylist,
  FindMoreFromArtist, FindMoreFromArtistWithName,
  LaunchFriends, RecommendToFriend,
  RateTrackAlbumArtist, RateAlbumArtist, RateTrackArtist, RateArtist,
  Track, Album, Artist,
  NoMixMemoryTitle, NoMixMemoryMessage, NoMixMemoryOk, NoMixMemoryCancel,
        };

        //*====================================================================================================================================
        //* Constructor
        //*====================================================================================================================================
        static DrawerOptionStrings()
        {
            // Static field initializers run before this body, so Source and Version are already
            // set even though they are declared further down. The 23 is the highest slot read
            // below, 22, plus one. If the array comes back shorter, an index below throws and the
            // type fails to initialize.
            Strings = Load(Source, Version, 23);

            
  // Slots 0 to 15 are the option entries, in the same order as the first sixteen Index members.
  Options = Strings[0];
  GetTrack = Strings[1];
  GetTrackIfAvailable = Strings[2];
  GetAlbum = Strings[3];
  GetAlbumIfAvailable = Strings[4];
  GetPlaylist = Strings[5];
  GetMixFromTrack = Strings[6];
  GetMixFromPlaylist = Strings[7];
  FindMoreFromArtist = Strings[8];
  FindMoreFromArtistWithName = Strings[9];
  LaunchFriends = Strings[10];
  RecommendToFriend = Strings[11];
  RateTrackAlbumArtist = Strings[12];
  RateAlbumArtist = Strings[13];
  RateTrackArtist = Strings[14];
  RateArtist = Strings[15];
            
  Track = Strings[16];
  Album = Strings[17];
  Artist = Strings[18];
            
  // Slots 16 to 18 hold Track, Album and Artist. Slots 19 to 22 hold the four no-mix-memory texts,
  // which also come last in the enum.
  NoMixMemoryTitle = Strings[19];
  NoMixMemoryMessage = Strings[20];
  NoMixMemoryOk = Strings[21];
  NoMixMemoryCancel = Strings[22];
        }

        public DrawerOptionStrings()
        {
        }

        //* Strings
        //*====================================================================================================================================
        
        public static readonly ZString Options;
        
        public static readonly ZString GetTrack;
        
        public static readonly ZString GetTrackIfAvailable;
        
        public static readonly ZString GetAlbum;
        
        public static readonly ZString GetAlbumIfAvailable;
        
        public static readonly ZString GetPlaylist;
        
        public static readonly ZString GetMixFromTrack;
        
        public static readonly ZString GetMixFromPlaylist;
        
        public static readonly ZString FindMoreFromArtist;
        
        public static readonly ZString FindMoreFromArtistWithName;
        
        public static readonly ZString LaunchFriends;
        
        public static readonly ZString RecommendToFriend;
        
        public static readonly ZString RateTrackAlbumArtist;
        
        public static readonly ZString RateAlbumArtist;
        
        public static readonly ZString RateTrackArtist;
        
        public static readonly ZString RateArtist;
        
        public static readonly ZString Track;
        
        public static readonly ZString Album;
        
        public static readonly ZString Artist;
        
        public static readonly ZString NoMixMemoryTitle;
        
        public static readonly ZString NoMixMemoryMessage;
        
        public static readonly ZString NoMixMemoryOk;
        
        public static readonly ZString NoMixMemoryCancel;
        
        /// <summary>
        /// readonly fixes only the array reference. Replacing a slot later does not change the
        /// named fields, which were assigned once in the static constructor.
        /// </summary>
        public static readonly ZString[] Strings;

        //* Source
        //*====================================================================================================================================
        public static readonly string Source = "asset:/Valrolio.Gizmos/DrawerOptionStrings.zsb";
        public static readonly int Version = 2;
    }
}
