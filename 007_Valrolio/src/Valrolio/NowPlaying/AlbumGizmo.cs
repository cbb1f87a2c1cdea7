/*
 * Shows the current media's album art and album name with year, refreshing only when these differ
 * from what is already shown. The constructor subscribes the gizmo to metadata changes only,
 * through PlayerStateChangedFlags. Both SyncToState and UpdateToState run the same refresh. The
 * refresh reads metadata, builds name, year and art strings, and compares them with three cached
 * fields before touching the AlbumYear and AlbumArt children. The owner must assign those two
 * public children (and DefaultAlbumArt) before anything is shown.
 */
using System;
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.MediaUtils;
using Products.NowPlaying;
using ZAP.MediaPlayer;


namespace Valrolio.NowPlaying
{
    /// <summary>
    /// NowPlayingGizmo that displays the album art image and the
    /// album name.
    /// </summary>
    public class AlbumGizmo : NowPlayingGizmo
    {
        public ImageCacheGizmo AlbumArt;
        public TwoStringGizmo AlbumYear;
        public ZString DefaultAlbumArt;
        /// <summary>
        /// Last values pushed to the children. Comparing against them lets repeated metadata
        /// notifications skip resetting the text and image URL.
        /// </summary>
        private ZString name = ZStrings.Empty;
        private ZString year = ZStrings.Empty;
        private ZString art = ZStrings.Empty;
        
        public AlbumGizmo()
            : base()
        {
            PlayerStateChangedFlags =
                ZMediaPlayerState.ChangedFlags.MediaMetaData;
        }
        
        public override void SyncToState()
        {
            UpdateAlbumInfo();
        }
        
        public override void UpdateToState()
        {
            UpdateAlbumInfo();
        }

        /// <summary>
        /// Pick up changed album info from the metadata.
        /// </summary>
        public void UpdateAlbumInfo()
        {
            // Returns without changing any visibility until both children are assigned.
            if (AlbumYear == null || AlbumArt == null)
            {
                return;
            }
            ZMetaData data;
            // With no metadata or an empty album name, the gizmo and the art are hidden, and the
            // cached values are kept.
            if (GetMetaData(out data) &&
                !ZString.IsNullOrEmpty(data.Album))
                    {
                ZString year = ZStrings.Empty;
                ZString album = data.Album;
                ZString art = ZStrings.Empty;
                // A year of 0 means none: 1999 becomes "1999", while 0 leaves ZStrings.Empty.
                if (data.Year != 0)
                {
                    year = new ZString(data.Year.ToString());
                }
                if (!ZString.IsNullOrEmpty(data.AlbumArtURI))
                {
                    art = data.AlbumArtURI;
                }
                // Any one of year, album or art differing triggers a full update of all three
                // cached fields and both children.
                if (!year.Equals(this.year) ||
                    !album.Equals(name) ||
                    !art.Equals(this.art))
                {
                    this.year = year;
                    this.name = album;
                    this.art = art;
                    AlbumYear.Visible = false;
                    AlbumYear.SetStrings(name, this.year);
                    AlbumYear.Visible = true;
                    // An empty art URI falls back to DefaultAlbumArt, which stays null unless the
                    // owner sets it.
                    if (this.art.Length == 0)
                    {
                        AlbumArt.URL = DefaultAlbumArt;
                    }
                    else
                    {
                        AlbumArt.URL = this.art;
                    }
                }
                // Visibility is reasserted on every call with usable metadata, even when nothing
                // changed.
                AlbumArt.Visible = true;
                Visible = true;
            }
            else
            {
                Visible = false;
                AlbumArt.Visible = false;
            }
        }
   }
}
