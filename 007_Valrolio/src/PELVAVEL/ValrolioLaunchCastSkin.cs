/*
 * Builds the LaunchCast now-playing layout around a top strip holding a panel image, the playlist
 * name and a network icon. The layout also contains a content area, a hidden rating row, a
 * progress panel that shows buffering, album art, a menu background and a drawer-tabs overlay.
 * Only content and progress are wired into the base view. The nested WiFiContentGizmo_0 takes its
 * bounds and styles from the shared ValrolioNowPlayingStyles rather than from local rectangles.
 * The nested drawer-tabs gizmo wraps one ValrolioDrawerTabsGizmo.
 */
namespace PELVAVEL
{
    using Products.NowPlaying;
    using ZAP.Core;
    using ZAP.Graphics;
    using ZAP.Gizmos;
    using ZAP.Ratings;
    using Valrolio.Gizmos;
    using Valrolio.NowPlaying;

    /// <summary>
    /// Skin implementation for ValrolioLaunchCastView.
    /// </summary>
    internal class ValrolioLaunchCastSkin : ValrolioLaunchCastView
    {
        /// <summary> Skin content. </summary>
        internal readonly ValrolioLaunchCastSkin.WiFiContentGizmo_0 ValrolioLaunchCastSkinContent;
        /// <summary> Skin progress. </summary>
        internal readonly ValrolioProgress ValrolioLaunchCastSkinProgress;

        /// <summary>
        /// _z07 is the whole top strip. _z08 and _z09 place the playlist name and the network icon
        /// side by side within it, starting at 5 and 200 across.
        /// </summary>
        private static readonly ZString _z11 = new ZString("");
        private static readonly ZRectangle _z07 = new ZRectangle(0, 0, 240, 25);
        private static readonly ZRectangle _z08 = new ZRectangle(5, 0, 190, 25);
        private static readonly ZRectangle _z09 = new ZRectangle(200, 0, 35, 25);
        private static readonly ZRectangle _z10 = new ZRectangle(80, 25, 136, 40);
        /// <summary>
        /// _z13 replaces the default _z02 rectangle of the progress panel once the ValrolioProgress
        /// constructor has finished.
        /// </summary>
        private static readonly ZRectangle _z13 = new ZRectangle(0, 116, 240, 7);

        /// <summary>
        /// Initializes a new instance of the ValrolioLaunchCastSkin class.
        /// </summary>
        internal ValrolioLaunchCastSkin()
        {
            ImageGizmo theTopPanel = new ImageGizmo();
            PlaylistNameGizmo thePlaylistNameText = new PlaylistNameGizmo();
            ImageGizmo theNetworkStatus = new ImageGizmo();
            // Only content and progress are kept in fields. The other children, including the
            // drawer tabs, can be reached after construction only as attached children.
            ValrolioLaunchCastSkinContent = new ValrolioLaunchCastSkin.WiFiContentGizmo_0();
            NewRatingGizmo RatingGizmo = new NewRatingGizmo();
            ValrolioLaunchCastSkinProgress = new ValrolioProgress();
            ValrolioAlbumGizmo AlbumArtImage = new ValrolioAlbumGizmo();
            ValrolioMenuBackground MediaMenu = new ValrolioMenuBackground();
            ValrolioLaunchCastSkin.ValrolioLaunchCastDrawerTabsGizmo_1 DrawerTabsView = new ValrolioLaunchCastSkin.ValrolioLaunchCastDrawerTabsGizmo_1();

            // Unlike the generic skin, this view hands the base view only Content and Progress. No
            // channel text or service logo is set here.
            this.Bounds = ValrolioStyles.FullScreen;
            this.Content = this.ValrolioLaunchCastSkinContent;
            this.Progress = this.ValrolioLaunchCastSkinProgress;
            theTopPanel.Image = ValrolioNowPlayingStyles.TopPanel;
            theTopPanel.Bounds = ValrolioLaunchCastSkin._z07;
            thePlaylistNameText.Bounds = ValrolioLaunchCastSkin._z08;
            thePlaylistNameText.Style = ValrolioStyles.MatchStyleEllipse;
            theNetworkStatus.Image = ValrolioNowPlayingStyles.YahooIcon;
            // The icon is right-aligned inside _z09, so it sits against the right end of the top
            // strip.
            theNetworkStatus.Align = ZAlign.Right;
            theNetworkStatus.Bounds = ValrolioLaunchCastSkin._z09;
            RatingGizmo.Bounds = ValrolioLaunchCastSkin._z10;
            RatingGizmo.RatingType = ZRatingManager.RatingType.Track;
            RatingGizmo.NumberMax = 4L;
            // The rating row starts hidden, and nothing in this class makes it visible.
            RatingGizmo.Visible = false;
            RatingGizmo.BelowImage = ValrolioNowPlayingStyles.StarSelected;
            RatingGizmo.AboveImage = ValrolioNowPlayingStyles.StarUnselected;
            RatingGizmo.CancelSelectedName = ValrolioLaunchCastSkin._z11;
            this.ValrolioLaunchCastSkinProgress.Bounds = ValrolioLaunchCastSkin._z13;
            // This skin is the only one here that switches on DisplayBuffering. The
            // ValrolioProgress constructor leaves that property untouched.
            this.ValrolioLaunchCastSkinProgress.DisplayBuffering = true;
            // The top panel is attached before the playlist name and icon that lie inside its
            // strip. The drawer tabs are attached after everything else.
            theTopPanel.AttachTo(this);
            thePlaylistNameText.AttachTo(this);
            theNetworkStatus.AttachTo(this);
            this.ValrolioLaunchCastSkinContent.AttachTo(this);
            RatingGizmo.AttachTo(this);
            this.ValrolioLaunchCastSkinProgress.AttachTo(this);
            AlbumArtImage.AttachTo(this);
            MediaMenu.AttachTo(this);
            DrawerTabsView.AttachTo(this);
        }

        /// <summary>
        /// Places the artist and track text using bounds and styles taken entirely from
        /// ValrolioNowPlayingStyles, so changing those shared values moves these lines without any
        /// edit here.
        /// </summary>
        internal sealed class WiFiContentGizmo_0 : NowPlaying.WiFiContentGizmo
        {
            internal readonly TextGizmo ValrolioLaunchCastSkinArtist;
            internal readonly TextGizmo ValrolioLaunchCastSkinTrack;
            
            internal WiFiContentGizmo_0()
            {
                this.ValrolioLaunchCastSkinArtist = new TextGizmo();
                this.ValrolioLaunchCastSkinTrack = new TextGizmo();
                this.Bounds = ValrolioNowPlayingStyles.ContentBounds;
                this.Artist = this.ValrolioLaunchCastSkinArtist;
                this.Track = this.ValrolioLaunchCastSkinTrack;
                this.ValrolioLaunchCastSkinArtist.Bounds = ValrolioNowPlayingStyles.ArtistBounds;
                this.ValrolioLaunchCastSkinArtist.Style = ValrolioNowPlayingStyles.Artist;
                this.ValrolioLaunchCastSkinTrack.Bounds = ValrolioNowPlayingStyles.TrackBounds;
                this.ValrolioLaunchCastSkinTrack.Style = ValrolioNowPlayingStyles.Track;
                this.ValrolioLaunchCastSkinArtist.AttachTo(this);
                this.ValrolioLaunchCastSkinTrack.AttachTo(this);
            }
        }

        /// <summary>
        /// Wraps one ValrolioDrawerTabsGizmo. It exposes the tabs through DrawerTabs, sizes the
        /// wrapper to the full screen and attaches the tabs as its only child. No bounds are set on
        /// the tabs themselves.
        /// </summary>
        internal sealed class ValrolioLaunchCastDrawerTabsGizmo_1 : ValrolioLaunchCastDrawerTabsGizmo
        {
            internal readonly ValrolioDrawerTabsGizmo theTabs;
            
            internal ValrolioLaunchCastDrawerTabsGizmo_1()
            {
                this.theTabs = new ValrolioDrawerTabsGizmo();
                this.DrawerTabs = this.theTabs;
                this.Bounds = ValrolioStyles.FullScreen;
                this.theTabs.AttachTo(this);
            }
        }
    }
}
