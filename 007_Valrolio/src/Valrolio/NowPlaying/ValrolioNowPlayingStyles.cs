/*
 * Collects the now-playing screens' shared visual resources as static read-only fields: asset
 * images, one color value, text styles and layout rectangles. Other classes read them directly.
 * The library skin takes BarTop, Shuffle, Repeat, the star images and Position, and its content
 * gizmo takes ContentBounds, ArtistBounds, TrackBounds, Artist and Track. Everything is built by
 * static field initializers, in declaration order.
 */
using ZAP;
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.Ratings;
using ZAP.MediaConductor;
using ZAP.MediaPlayer;
using ZAP.MediaUtils;
using Valrolio.Gizmos;
using Valrolio.MediaConductor;
using Valrolio.NowPlaying;

namespace Valrolio.NowPlaying
{
    public class ValrolioNowPlayingStyles
    {
        // Images
        public static readonly ZImage BarTop =
            new ZImage("asset:/Valrolio.NowPlaying/BarTopLibrary.png");
        public static readonly ZImage BarBottom =
            new ZImage("asset:/Valrolio.NowPlaying/BarBottom.png");
        public static readonly ZImage Repeat =
            new ZImage("asset:/Valrolio.NowPlaying/Repeat.png");
        public static readonly ZImage Shuffle =
            new ZImage("asset:/Valrolio.NowPlaying/Shuffle.png");
        public static readonly ZImage TopPanel =
            new ZImage("asset:/Valrolio.NowPlaying/BarTopWiFi.png");
        public static readonly ZImage YahooIcon =
            new ZImage("asset:/Valrolio.NowPlaying/YahooIcon.png");
        public static readonly ZImage PlayPointFF =
            new ZImage("asset:/Valrolio.NowPlaying/PlayPointFF.png");
        public static readonly ZImage PlayPointPause =
            new ZImage("asset:/Valrolio.NowPlaying/PlayPointPause.png");
        public static readonly ZImage PlayPointPlay =
            new ZImage("asset:/Valrolio.NowPlaying/PlayPointPlay.png");
        public static readonly ZImage PlayPointReplay =
            new ZImage("asset:/Valrolio.NowPlaying/PlayPointReplay.png");
        public static readonly ZImage PlayPointRW =
            new ZImage("asset:/Valrolio.NowPlaying/PlayPointRW.png");
        /// <summary>
        /// The rating gizmo uses StarSelected as its below-value image and StarUnselected as its
        /// above-value image.
        /// </summary>
        public static readonly ZImage StarSelected =
            new ZImage("asset:/Valrolio.NowPlaying/StarSelected.png");
        public static readonly ZImage StarUnselected =
            new ZImage("asset:/Valrolio.NowPlaying/StarUnselected.png");
        public static readonly ZImage CancelSelected =
            new ZImage("asset:/Valrolio.NowPlaying/CancelSelected.png");
        
        
        // Color
        public static readonly uint AlmostBlack = 0xFF111111;
        
        
        // (Text) Styles
        public static readonly TextStyle Artist = new TextStyle(
            ZStrings.Default,
            ValrolioStyles.DarkBlue,
            20,
            ZAlign.Top | ZAlign.Center,
            ZAlign.Center,
            -7);
        /// <summary>
        /// Built with the same six arguments as Artist, at size 16 with bottom-left alignment and
        /// -4 as the last value instead of -7.
        /// </summary>
        public static readonly TextStyle Track = new TextStyle(
            ZStrings.Default,
            ValrolioStyles.DarkBlue,
            16,
            ZAlign.Bottom | ZAlign.Left,
            ZAlign.Center,
            -4);
        /// <summary>
        /// Uses the four-argument TextStyle constructor, leaving out the second alignment and the
        /// trailing number that Artist, Track and Album pass.
        /// </summary>
        public static readonly TextStyle Position = new TextStyle(
            ZStrings.Default,
            ValrolioStyles.DarkBlue,
            12,
            ZAlign.Bottom | ZAlign.Left);
        public static readonly TextStyle Album = new TextStyle(
            ZStrings.Default,
            ValrolioStyles.DarkBlue,
            14,
            ZAlign.Bottom | ZAlign.Center,
            ZAlign.Center,
            -3);
        /// <summary>
        /// Built from Position with SetAlign(ZAlign.Top). Static initializers run in textual order,
        /// so Position is already set here; moving this line above Position would break that.
        /// </summary>
        public static readonly TextStyle Year = Position.SetAlign(ZAlign.Top);
        /// <summary>
        /// The only text style here that uses white instead of DarkBlue.
        /// </summary>
        public static readonly TextStyle VideoTitle = new TextStyle(
            ZStrings.Default,
            (uint)ZColors.White,
            14,
            ZAlign.Left | ZAlign.Center,
            ZAlign.Top);

        
        // Gizmo Bounds
        public static readonly ZRectangle ContentBounds =
            ZRectangle.Make(0, 25, 240, 115);
        /// <summary>
        /// Taking the arguments as x, y, width and height, the artist (y 0 to 58) and track (y 58
        /// to 106) areas stack inside the 115-high content area, both 228 wide from x 5.
        /// </summary>
        public static readonly ZRectangle ArtistBounds =
            ZRectangle.Make(5, 0, 228, 58);
        public static readonly ZRectangle TrackBounds =
            ZRectangle.Make(5, 58, 228, 48);
        /// <summary>
        /// Album areas nest. The name-and-year area is 132 wide at x 103 and is split into the name
        /// (height 68) and the year (from y 68, height 22), which fill its 90-pixel height
        /// together. The image is 88 by 88 at x 5.
        /// </summary>
        public static readonly ZRectangle AlbumGizmoBounds =
            ZRectangle.Make(0, 203, 240, 90);
        public static readonly ZRectangle AlbumNameAndYearBounds =
            ZRectangle.Make(103, 0, 132, 90);
        public static readonly ZRectangle AlbumImageBounds =
            ZRectangle.Make(5, 2, 88, 88);
        public static readonly ZRectangle AlbumNameBounds =
            ZRectangle.Make(0, 0, 132, 68);
        public static readonly ZRectangle AlbumYearBounds =
            ZRectangle.Make(0, 68, 132, 22);
    }
}
