/*
 * Builds a full-screen library now-playing view out of child gizmos: a top bar image, a
 * cross-fading playlist label, shuffle and repeat indicators, artist and track text, a hidden
 * four-star track rating, a position label with a progress bar, album info, a background and
 * drawer tabs. The constructor first creates every child. It then hands the content, progress,
 * playlist and position children to the base view through its properties and sets bounds, images
 * and styles. Only after that does it attach each child to this view. Layout comes from the static
 * rectangles here plus shared values in ValrolioStyles and ValrolioNowPlayingStyles. The two
 * nested classes build their subtrees the same way.
 */
using System;
using System.Runtime.CompilerServices;
using ZAP;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaConductor;
using ZAP.MediaUtils;
using ZAP.Ratings;
using Valrolio.Gizmos;
using Valrolio.NowPlaying;

namespace PELVAVEL
{
    internal class ValrolioLibrarySkin : ValrolioLibraryView
    {
        /// <summary>
        /// These four children are kept as fields, unlike the others, which are locals. The
        /// constructor also assigns them to the inherited Playlist, Content, Position and Progress
        /// properties, so the base view and the child list hold the same objects.
        /// </summary>
        internal readonly CrossFadeTextGizmo ValrolioLibrarySkinPlaylist;
        internal readonly SkinContentGizmo ValrolioLibrarySkinContent;
        internal readonly global::NowPlaying.TrackPositionGizmo ValrolioLibrarySkinPosition;
        internal readonly ValrolioProgress ValrolioLibrarySkinProgress;
        private static readonly ZString CancelImageName = "CancelSelected";
        private static readonly ZRectangle TopBarBounds = ZRectangle.MakeReference(0, 0, 240, 25);
        private static readonly ZRectangle PlaylistBounds = ZRectangle.MakeReference(0xFFB6, 0, 74, 25);
        private static readonly ZRectangle ShuffleRepeatBounds = ZRectangle.MakeReference(0, 25, 240, 74);
        /// <summary>
        /// Passed to the ShuffleRepeatGizmo's ShuffleBounds and RepeatBounds setters, which apply
        /// them to its two indicator images attached beneath it.
        /// </summary>
        private static readonly ZRectangle ShuffleIndicatorBounds = ZRectangle.MakeReference(5, 5, 40, 21);
        private static readonly ZRectangle RepeatIndicatorBounds = ZRectangle.MakeReference(175, 5, 40, 21);
        private static readonly ZRectangle RatingBounds = ZRectangle.MakeReference(80, 25, 136, 40);
        private static readonly ZRectangle PositionBounds = ZRectangle.MakeReference(0, 105, 240, 12);
        private static readonly ZRectangle ProgressBounds = ZRectangle.MakeReference(0, 116, 240, 7);

        internal ValrolioLibrarySkin()
        {
            ImageGizmo theTopBar =
                new ImageGizmo();
            ValrolioLibrarySkinPlaylist = new CrossFadeTextGizmo();
            ShuffleRepeatGizmo theShuffleRepeat =
                new ShuffleRepeatGizmo();
            ValrolioLibrarySkinContent = new SkinContentGizmo();
            NewRatingGizmo ValrolioLibrarySkinRating =
                new NewRatingGizmo();
            ValrolioLibrarySkinPosition = new global::NowPlaying.TrackPositionGizmo();
            ValrolioLibrarySkinProgress = new ValrolioProgress();
            ValrolioAlbumGizmo ValrolioLibrarySkinAlbum =
                new ValrolioAlbumGizmo();
            ValrolioMenuBackground ValrolioLibrarySkinBackground =
                new ValrolioMenuBackground();
            SkinDrawerTabsGizmo theDrawerTab =
                new SkinDrawerTabsGizmo();
            // Setting the inherited properties before the children are configured is harmless,
            // because the same instances are modified in place afterwards.
            Bounds = ValrolioStyles.FullScreen;
            Content = ValrolioLibrarySkinContent;
            Progress = ValrolioLibrarySkinProgress;
            Playlist = ValrolioLibrarySkinPlaylist;
            Position = ValrolioLibrarySkinPosition;
            theTopBar.Bounds = TopBarBounds;
            theTopBar.Image = global::Valrolio.NowPlaying.ValrolioNowPlayingStyles.BarTop;
            ValrolioLibrarySkinPlaylist.Bounds = PlaylistBounds;
            ValrolioLibrarySkinPlaylist.Style = ValrolioStyles.MatchStyleEllipse;
            theShuffleRepeat.Bounds = ShuffleRepeatBounds;
            theShuffleRepeat.ShuffleBounds = ShuffleIndicatorBounds;
            theShuffleRepeat.ShuffleImage = global::Valrolio.NowPlaying.ValrolioNowPlayingStyles.Shuffle;
            theShuffleRepeat.RepeatBounds = RepeatIndicatorBounds;
            theShuffleRepeat.RepeatImage = global::Valrolio.NowPlaying.ValrolioNowPlayingStyles.Repeat;
            ValrolioLibrarySkinRating.Bounds = RatingBounds;
            // Configures the rating for track ratings with a maximum of 4. It starts hidden, and
            // nothing in this constructor shows it.
            ValrolioLibrarySkinRating.RatingType = ZRatingManager.RatingType.Track;
            ValrolioLibrarySkinRating.NumberMax = 4L;
            ValrolioLibrarySkinRating.Visible = false;
            // BelowImage gets the selected star and AboveImage the unselected one.
            // CancelSelectedName is the plain name "CancelSelected", which matches the
            // CancelSelected image file in the styles class.
            ValrolioLibrarySkinRating.BelowImage = 
                global::Valrolio.NowPlaying.ValrolioNowPlayingStyles.StarSelected;
            ValrolioLibrarySkinRating.AboveImage =
                global::Valrolio.NowPlaying.ValrolioNowPlayingStyles.StarUnselected;
            ValrolioLibrarySkinRating.CancelSelectedName = CancelImageName;
            // The label text is entry 3 of the now-playing string table, loaded when that class is
            // first touched.
            ValrolioLibrarySkinPosition.Text = ValrolioNowPlayingStrings.Position;
            ValrolioLibrarySkinPosition.Style = global::Valrolio.NowPlaying.ValrolioNowPlayingStyles.Position;
            ValrolioLibrarySkinPosition.Bounds = PositionBounds;
            ValrolioLibrarySkinProgress.Bounds = ProgressBounds;
            // Each child is attached only after its properties are set. The album, background and
            // drawer-tab gizmos get no settings here, so they carry whatever their own
            // constructors give them.
            theTopBar.AttachTo(this);
            ValrolioLibrarySkinPlaylist.AttachTo(this);
            theShuffleRepeat.AttachTo(this);
            ValrolioLibrarySkinContent.AttachTo(this);
            ValrolioLibrarySkinRating.AttachTo(this);
            ValrolioLibrarySkinPosition.AttachTo(this);
            ValrolioLibrarySkinProgress.AttachTo(this);
            ValrolioLibrarySkinAlbum.AttachTo(this);
            ValrolioLibrarySkinBackground.AttachTo(this);
            theDrawerTab.AttachTo(this);
        }
        
        /// <summary>
        /// Places the artist and track text inside the content area, using the bounds and styles
        /// shared in ValrolioNowPlayingStyles.
        /// </summary>
        internal sealed class SkinContentGizmo : global::NowPlaying.ContentGizmo
        {
            internal readonly CrossFadeTextGizmo ValrolioLibrarySkinArtist;
            internal readonly CrossFadeTextGizmo ValrolioLibrarySkinTrack;
            
            /// <summary>
            /// Artist and Track are handed to the base content gizmo first; the two text children
            /// are then given bounds and styles from the shared styles class and attached under
            /// this gizmo.
            /// </summary>
            internal SkinContentGizmo()
            {
                ValrolioLibrarySkinArtist = new CrossFadeTextGizmo();
                ValrolioLibrarySkinTrack = new CrossFadeTextGizmo();
                Bounds = global::Valrolio.NowPlaying.ValrolioNowPlayingStyles.ContentBounds;
                Artist = ValrolioLibrarySkinArtist;
                Track = ValrolioLibrarySkinTrack;
                ValrolioLibrarySkinArtist.Bounds = global::Valrolio.NowPlaying.ValrolioNowPlayingStyles.ArtistBounds;
                ValrolioLibrarySkinArtist.Style = global::Valrolio.NowPlaying.ValrolioNowPlayingStyles.Artist;
                ValrolioLibrarySkinTrack.Style = global::Valrolio.NowPlaying.ValrolioNowPlayingStyles.Track;
                ValrolioLibrarySkinTrack.Bounds = global::Valrolio.NowPlaying.ValrolioNowPlayingStyles.TrackBounds;
                ValrolioLibrarySkinArtist.AttachTo(this);
                ValrolioLibrarySkinTrack.AttachTo(this);
            }
        }
        
        /// <summary>
        /// Full-screen wrapper that creates a ValrolioDrawerTabsGizmo, gives it to the inherited
        /// DrawerTabs property and attaches it beneath itself.
        /// </summary>
        internal sealed class SkinDrawerTabsGizmo : global::Valrolio.NowPlaying.ValrolioLibraryDrawerTabsGizmo
        {
            internal readonly ValrolioDrawerTabsGizmo theTabs;
            
            internal SkinDrawerTabsGizmo()
            {
                theTabs = new ValrolioDrawerTabsGizmo();
                DrawerTabs = theTabs;
                Bounds = ValrolioStyles.FullScreen;
                theTabs.AttachTo(this);
            }
        }
    }
}
