using ZAP.Core;

namespace LibraryBrowser2.PELVAVEL
{
    /// <summary>
    /// Fixed art of the library rows: the default cover and the marks drawn over it. Like the
    /// recommendations cover, these are plain assets beside it.
    /// </summary>
    partial class AllRecommendationsItemGizmo
    {
        private static readonly ZString badgeArtUrl = "assets://valrolio/gfxa/library/app/badge_new.gif";
    }

    partial class ArtistAllSongsItemGizmo
    {
        private static readonly ZString defaultAlbumArtUrl = "assets://valrolio/gfxa/library/app/album_blank.gif";
    }

    partial class MixlistItemGizmo
    {
        private static readonly ZString defaultAlbumArtUrl = "assets://valrolio/gfxa/library/app/album_blank.gif";
        private static readonly ZString newMixlistArtUrl = "assets://valrolio/gfxa/library/app/mixlist_new.gif";
    }

    partial class MixSongItemGizmo
    {
        private static readonly ZString defaultAlbumArtUrl = "assets://valrolio/gfxa/library/app/album_blank.gif";
        private static readonly ZString newArtUrl = "assets://valrolio/gfxa/library/app/song_new.gif";
        private static readonly ZString removeArtUrl = "assets://valrolio/gfxa/library/app/song_remove.gif";
    }

    partial class PlaylistItemGizmo
    {
        private static readonly ZString defaultAlbumArtUrl = "assets://valrolio/gfxa/library/app/album_blank.gif";
    }
}
