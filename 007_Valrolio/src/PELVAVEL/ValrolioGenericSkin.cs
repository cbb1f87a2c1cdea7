/*
 * Builds the full-screen generic now-playing layout. The constructor creates each child gizmo and
 * hands the channel text, logo, content and progress to the base view through its properties. It
 * then styles the children from the static rectangles and attaches them to the view in a fixed
 * order. The nested WiFiContentGizmo_0 does the same for the artist and track lines inside the
 * content area. The class has no methods besides its constructors, so all of its work is done once
 * construction finishes.
 */
namespace PELVAVEL
{
    using ZAP.Core;
    using ZAP.Graphics;
    using ZAP.Gizmos;
    using ZAP.Ratings;
    using Valrolio.Gizmos;
    using Valrolio.NowPlaying;

    /// <summary>
    /// Skin implementation for ValrolioGenericView.
    /// </summary>
    internal class ValrolioGenericSkin : ValrolioGenericView
    {
        /// <summary> Skin channel text. </summary>
        internal readonly CrossFadeTextGizmo ValrolioGenericSkinChannelText;
        /// <summary> Skin logo. </summary>
        internal readonly ImageCacheGizmo ValrolioGenericSkinLogo;
        /// <summary> Skin content. </summary>
        internal readonly ValrolioGenericSkin.WiFiContentGizmo_0 ValrolioGenericSkinContent;
        /// <summary> Skin progress. </summary>
        internal readonly ValrolioProgress ValrolioGenericSkinProgress;

        /// <summary>
        /// Static rectangles and strings are built once per type and shared by every instance. _z05
        /// and _z13 hold identical values, so the channel-text background image and the progress
        /// panel are given matching rectangles.
        /// </summary>
        private static readonly ZString _z04 = new ZString("Skins/Valrolio/WebCastTop.png");
        private static readonly ZString _z11 = new ZString("");
        private static readonly ZRectangle _z05 = new ZRectangle(0,0,480,800);
        private static readonly ZRectangle _z07 = new ZRectangle(90,25,370,50);
        private static readonly ZRectangle _z09 = new ZRectangle(5,5,50,50);
        private static readonly ZRectangle _z10 = new ZRectangle(10,680,460,100);
        private static readonly ZRectangle _z13 = new ZRectangle(0,0,480,800);
        private static readonly ZRectangle _z15 = new ZRectangle(0,109,480,671);
        private static readonly ZRectangle _z17 = new ZRectangle(20,490,440,100);
        private static readonly ZRectangle _z19 = new ZRectangle(20,600,440,100);
        
        /// <summary>
        /// Initializes a new instance of the ValrolioGenericSkin class.
        /// </summary>
        internal ValrolioGenericSkin()
        {
            // The background, rating, album art and menu are locals. No field keeps them, so after
            // construction they can be reached only as attached children of the view.
            ImageGizmo ChannelTextBackground = new ImageGizmo();
            this.ValrolioGenericSkinChannelText = new CrossFadeTextGizmo();
            this.ValrolioGenericSkinLogo = new ImageCacheGizmo();
            this.ValrolioGenericSkinContent = new ValrolioGenericSkin.WiFiContentGizmo_0();
            NewRatingGizmo RatingGizmo = new NewRatingGizmo();
            this.ValrolioGenericSkinProgress = new ValrolioProgress();
            ValrolioAlbumGizmo AlbumArtImage = new ValrolioAlbumGizmo();
            ValrolioMenuBackground MediaMenu = new ValrolioMenuBackground();

            // The four base-view properties receive the same instances that are styled and
            // attached below, so what the base view holds is what gets attached.
            this.Bounds = ValrolioStyles.FullScreen;
            this.Content = this.ValrolioGenericSkinContent;
            this.ChannelText = this.ValrolioGenericSkinChannelText;
            this.Progress = this.ValrolioGenericSkinProgress;
            this.ServiceLogoImage = this.ValrolioGenericSkinLogo;
            ChannelTextBackground.AssetName = ValrolioGenericSkin._z04;
            ChannelTextBackground.Bounds = ValrolioGenericSkin._z05;
            this.ValrolioGenericSkinChannelText.Bounds = ValrolioGenericSkin._z07;
            this.ValrolioGenericSkinChannelText.Align = ZAlign.Left;
            this.ValrolioGenericSkinChannelText.Size = 14;
            this.ValrolioGenericSkinChannelText.Ellipsis = ZAlign.Right;
            this.ValrolioGenericSkinChannelText.Color = (uint)(4278203238/*MAGIC NUMBER*/);
            this.ValrolioGenericSkinChannelText.TextEffect = ZAP.Gizmos.TextStyle.Effect.Plain;
            this.ValrolioGenericSkinLogo.Cache = ValrolioStyles.Transient;
            this.ValrolioGenericSkinLogo.Align = ZAlign.Left | ZAlign.Top;
            this.ValrolioGenericSkinLogo.Bounds = ValrolioGenericSkin._z09;
            // The track rating allows up to four stars (NumberMax 4) and starts hidden. Nothing in
            // this class sets Visible back to true.
            RatingGizmo.Bounds = ValrolioGenericSkin._z10;
            RatingGizmo.RatingType = ZRatingManager.RatingType.Track;
            RatingGizmo.NumberMax = 4L;
            RatingGizmo.Visible = false;
            RatingGizmo.BelowImage = ValrolioNowPlayingStyles.StarSelected;
            RatingGizmo.AboveImage = ValrolioNowPlayingStyles.StarUnselected;
            RatingGizmo.CancelSelectedName = ValrolioGenericSkin._z11;
            // Setting Bounds after the ValrolioProgress constructor has run replaces that panel's
            // default _z02 rectangle with the full-size _z13.
            this.ValrolioGenericSkinProgress.Bounds = ValrolioGenericSkin._z13;
            // Children are attached in this order. The background goes first, ahead of the channel
            // text and logo placed inside its area, and the menu background goes last.
            ChannelTextBackground.AttachTo(this);
            this.ValrolioGenericSkinChannelText.AttachTo(this);
            this.ValrolioGenericSkinLogo.AttachTo(this);
            this.ValrolioGenericSkinContent.AttachTo(this);
            RatingGizmo.AttachTo(this);
            this.ValrolioGenericSkinProgress.AttachTo(this);
            AlbumArtImage.AttachTo(this);
            MediaMenu.AttachTo(this);
        }

        /// <summary>
        /// Content area holding the artist and track lines. Assigning Artist and Track hands the
        /// base content gizmo the same two TextGizmo instances that this constructor attaches as
        /// its children.
        /// </summary>
        internal sealed class WiFiContentGizmo_0 : NowPlaying.WiFiContentGizmo
        {
            internal readonly TextGizmo ValrolioGenericSkinArtist;
            internal readonly TextGizmo ValrolioGenericSkinTrack;
            
            internal WiFiContentGizmo_0()
            {
                this.ValrolioGenericSkinArtist = new TextGizmo();
                this.ValrolioGenericSkinTrack = new TextGizmo();
                this.Bounds = ValrolioGenericSkin._z15;
                this.Artist = this.ValrolioGenericSkinArtist;
                this.Track = this.ValrolioGenericSkinTrack;
                // Artist and track share one colour and a plain effect but differ in size (20
                // against 16) and line gap (-7 against -4).
                this.ValrolioGenericSkinArtist.Color = (uint)(4278203238/*MAGIC NUMBER*/);
                this.ValrolioGenericSkinArtist.TextEffect = ZAP.Gizmos.TextStyle.Effect.Plain;
                this.ValrolioGenericSkinArtist.LineGap = -7; /* MAGIC NUMBER */
                this.ValrolioGenericSkinArtist.Size = 20; /* MAGIC NUMBER */
                // The artist is bottom-aligned in _z17 and the track is top-aligned in _z19, so
                // each line is pushed toward the edge that faces the other rectangle.
                this.ValrolioGenericSkinArtist.Align = ZAlign.Bottom;
                this.ValrolioGenericSkinArtist.Bounds = ValrolioGenericSkin._z17;
                this.ValrolioGenericSkinTrack.Color = (uint)(4278203238/*MAGIC NUMBER*/);
                this.ValrolioGenericSkinTrack.TextEffect = ZAP.Gizmos.TextStyle.Effect.Plain;
                this.ValrolioGenericSkinTrack.Size = 16; /* MAGIC NUMBER */
                this.ValrolioGenericSkinTrack.Align = ZAlign.Top;
                this.ValrolioGenericSkinTrack.LineGap = -4; /* MAGIC NUMBER */
                this.ValrolioGenericSkinTrack.Bounds = ValrolioGenericSkin._z19;
                // Both lines are attached only after their styling is set, and the artist is
                // attached before the track.
                this.ValrolioGenericSkinArtist.AttachTo(this);
                this.ValrolioGenericSkinTrack.AttachTo(this);
            }
        }
    }
}
