/*
 * Builds the progress panel that all three skins here create and then re-bound. Five state panels
 * are created: full play, simple play, connect, buffer and error. Their inner gizmos are handed to
 * the base ProgressGizmo properties, and the panels are attached after two white ColorGizmo fills.
 * The play and simple-play panels start hidden. The connect, buffer and error panels share one
 * rectangle. Connect and buffer are built in two steps: their constructors only create children,
 * and Init_Gizmo_2 and Init_Gizmo_3, called here, set bounds and text and attach them.
 */
namespace PELVAVEL
{
    using ZAP.Gizmos;
    using ZAP.Core;
    using ZAP.Graphics;
    using Valrolio.NowPlaying;
    using Valrolio.Gizmos;

    /// <summary>
    /// Skin implementation for ProgressGizmo.
    /// </summary>
    internal class ValrolioProgress : ProgressGizmo
    {
        /// <summary> 
        /// Media Status Progress Info gizmos. 
        /// </summary>
        internal readonly ValrolioProgress.Gizmo_0 Play;
        /// <summary>
        /// Simple Progress Info gizmos. 
        /// </summary>
        internal readonly ValrolioProgress.Gizmo_1 PlaySimple;
        /// <summary> 
        /// Connect Progress Info gizmos. 
        /// </summary>
        internal readonly ValrolioProgress.Gizmo_2 Connect;
        /// <summary> 
        /// Buffer Progress Info gizmos. 
        /// </summary>
        internal readonly ValrolioProgress.Gizmo_3 Buffer;
        /// <summary> 
        /// Error Progress Info gizmos. 
        /// </summary>
        internal readonly ValrolioProgress.Gizmo_4 Error;

        /// <summary>
        /// Several rectangles are shared. _z01 is used by the play and simple-play panels, and _z22
        /// by the connect, buffer and error panels. _z25 is used by their texts and _z24 by both
        /// animations. _z11 is used by the full panel's right time and the simple panel's time, so
        /// those gizmos occupy the same spots.
        /// </summary>
        private static readonly ZString _z31 = new ZString("Skins/Valrolio/Error.png");
        private static readonly ZRectangle _z01 = new ZRectangle(0,0,480,225);
        /// <summary>
        /// _z02 is the panel bounds; skins that set their own Bounds replace it.
        /// </summary>
        private static readonly ZRectangle _z02 = new ZRectangle(0,545,480,225);
        private static readonly ZRectangle _z03 = new ZRectangle(20,20,450,100);
        private static readonly ZRectangle _z04 = new ZRectangle(20,95,450,10);
        private static readonly ZRectangle _z07 = new ZRectangle(20,55,200,20);
        private static readonly ZRectangle _z09 = new ZRectangle(220,55,200,20);
        private static readonly ZRectangle _z11 = new ZRectangle(125,70,230,35);
        private static readonly ZRectangle _z13 = new ZRectangle(0,0,450,20);
        private static readonly ZRectangle _z16 = new ZRectangle(0,35,355,25);
        private static readonly ZRectangle _z19 = new ZRectangle(360,35,90,25);
        private static readonly ZRectangle _z22 = new ZRectangle(0,45,450,35);
        private static readonly ZRectangle _z24 = new ZRectangle(0,22,450,35);
        private static readonly ZRectangle _z25 = new ZRectangle(0,0,450,45);
        private static readonly ZRectangle _z32 = new ZRectangle(0,15,480,72);
        
        /// <summary>
        /// Initializes a new instance of the ValrolioProgress class.
        /// </summary>
        internal ValrolioProgress()
        {
            // TheWhiteN and TheWhiteU are white fills at _z03 and _z04. They are kept only as
            // children and are attached ahead of every state panel.
            ColorGizmo TheWhiteN = new ColorGizmo();
            ColorGizmo TheWhiteU = new ColorGizmo();
            this.Play = new ValrolioProgress.Gizmo_0();
            this.PlaySimple = new ValrolioProgress.Gizmo_1();
            this.Connect = new ValrolioProgress.Gizmo_2();
            this.Buffer = new ValrolioProgress.Gizmo_3();
            this.Error = new ValrolioProgress.Gizmo_4();
            this.Bounds = ValrolioProgress._z02;
            // The two animations can be read here, before Init_Gizmo_2 and Init_Gizmo_3 run,
            // because they are created in the nested constructors and not in the Init methods.
            this.ConnectAnimation = this.Connect.ProgressConnectAnimation;
            this.BufferAnimation = this.Buffer.ProgressBufferAnimation;
            this.PlayInfo = this.Play;
            this.PlaySimpleInfo = this.PlaySimple;
            this.ConnectInfo = this.Connect;
            this.BufferInfo = this.Buffer;
            this.ErrorInfo = this.Error;
            // Times and sliders come from the play panel, and the simple-play properties come from
            // its own panel. No property receives the connect panel's private label, so only
            // Gizmo_2 can change the Connecting text.
            this.LeftSongTime = this.Play.ProgressLeftSongTime;
            this.RightSongTime = this.Play.ProgressRightSongTime;
            this.MediaProgress = this.Play.ProgressMediaProgress;
            this.PlayPoint = this.Play.ProgressPlayPoint;
            this.SimplePlayText = this.PlaySimple.ProgressSimplePlayText;
            this.SimpleTime = this.PlaySimple.ProgressSimpleTime;
            this.SimplePlayMeter = this.PlaySimple.ProgressSimplePlayMeter;
            this.BufferText = this.Buffer.ProgressBufferText;
            this.ErrorText = this.Error.ProgressErrorText;
            TheWhiteN.Color = ValrolioStyles.White;
            TheWhiteN.Bounds = ValrolioProgress._z03;
            TheWhiteU.Color = ValrolioStyles.White;
            TheWhiteU.Bounds = ValrolioProgress._z04;
            // The Init calls run after all five panels exist, because each call takes the play
            // panel, and before any panel is attached.
            this.Connect.Init_Gizmo_2(this.Play, this.Connect);
            this.Buffer.Init_Gizmo_3(this.Play, this.Buffer);
            TheWhiteN.AttachTo(this);
            TheWhiteU.AttachTo(this);
            // Attachment order is play, simple play, connect, buffer and error. Any Init call must
            // finish before its panel is attached here, so that the panel's children are already
            // in place.
            this.Play.AttachTo(this);
            this.PlaySimple.AttachTo(this);
            this.Connect.AttachTo(this);
            this.Buffer.AttachTo(this);
            this.Error.AttachTo(this);
        }

        /// <summary>
        /// Full play panel with left and right time readouts and two sliders. It starts hidden, and
        /// the outer constructor passes all four of its children to the base view.
        /// </summary>
        internal sealed class Gizmo_0 : Gizmo
        {
            internal readonly LargeTimeGizmo ProgressLeftSongTime;
            internal readonly SliderGizmo ProgressMediaProgress;
            internal readonly LargeTimeGizmo ProgressRightSongTime;
            internal readonly SliderGizmo ProgressPlayPoint;
            
            internal Gizmo_0()
            {
                this.ProgressLeftSongTime = new LargeTimeGizmo();
                this.ProgressMediaProgress = new SliderGizmo();
                this.ProgressRightSongTime = new LargeTimeGizmo();
                this.ProgressPlayPoint = new SliderGizmo();
                // Starts hidden. Nothing in this file sets Visible back to true.
                this.Visible = false;
                this.Bounds = ValrolioProgress._z01;
                // Both time readouts use a small size of 9 and a large size of 12. The left one is
                // aligned bottom-left in _z07 and the right one bottom-right in _z11.
                this.ProgressLeftSongTime.SmallSize = 9;
                this.ProgressLeftSongTime.LargeSize = 12;
                this.ProgressLeftSongTime.Align = ZAlign.Left | ZAlign.Bottom;
                this.ProgressLeftSongTime.Bounds = ValrolioProgress._z07;
                // Both sliders use a NumberMax of 100. The play-point slider differs by its larger
                // margin (15 against 3) and by its Anchor at Start, and it takes no images here.
                this.ProgressMediaProgress.NumberMax = 100L;
                this.ProgressMediaProgress.Margin = 3;
                this.ProgressMediaProgress.BelowImage = ValrolioStyles.ProgressFull;
                this.ProgressMediaProgress.AboveImage = ValrolioStyles.ProgressEmpty;
                this.ProgressMediaProgress.Bounds = ValrolioProgress._z09;
                this.ProgressRightSongTime.SmallSize = 9;
                this.ProgressRightSongTime.LargeSize = 12;
                this.ProgressRightSongTime.Align = ZAlign.Right | ZAlign.Bottom;
                this.ProgressRightSongTime.Bounds = ValrolioProgress._z11;
                this.ProgressPlayPoint.NumberMax = 100L;
                this.ProgressPlayPoint.Margin = 15;
                this.ProgressPlayPoint.Anchor = SliderGizmo.AnchorFlavor.Start;
                this.ProgressPlayPoint.Bounds = ValrolioProgress._z13;
                this.ProgressLeftSongTime.AttachTo(this);
                this.ProgressMediaProgress.AttachTo(this);
                this.ProgressRightSongTime.AttachTo(this);
                this.ProgressPlayPoint.AttachTo(this);
            }
        }

        /// <summary>
        /// Simple play panel holding one text line, one time readout and one meter image. It starts
        /// hidden and shares the full panel's _z01 rectangle.
        /// </summary>
        internal sealed class Gizmo_1 : Gizmo
        {
            internal readonly TextGizmo ProgressSimplePlayText;
            internal readonly LargeTimeGizmo ProgressSimpleTime;
            internal readonly ImageGizmo ProgressSimplePlayMeter;
            
            internal Gizmo_1()
            {
                this.ProgressSimplePlayText = new TextGizmo();
                this.ProgressSimpleTime = new LargeTimeGizmo();
                this.ProgressSimplePlayMeter = new ImageGizmo();
                this.Visible = false;
                this.Bounds = ValrolioProgress._z01;
                // The text style (size 9, plain, top-left) matches the connect, buffer and error
                // labels except for their top-only alignment.
                this.ProgressSimplePlayText.Size = 9;
                this.ProgressSimplePlayText.Color = (uint)(4278203238/*MAGIC NUMBER*/);
                this.ProgressSimplePlayText.TextEffect = ZAP.Gizmos.TextStyle.Effect.Plain;
                this.ProgressSimplePlayText.Align = ZAlign.Left | ZAlign.Top;
                this.ProgressSimplePlayText.Bounds = ValrolioProgress._z16;
                this.ProgressSimpleTime.SmallSize = 9;
                this.ProgressSimpleTime.LargeSize = 12;
                this.ProgressSimpleTime.Align = ZAlign.Right | ZAlign.Bottom;
                this.ProgressSimpleTime.Bounds = ValrolioProgress._z11;
                // Only bounds are set on the meter image here. It gets no image or asset name in
                // this file.
                this.ProgressSimplePlayMeter.Bounds = ValrolioProgress._z19;
                this.ProgressSimplePlayText.AttachTo(this);
                this.ProgressSimpleTime.AttachTo(this);
                this.ProgressSimplePlayMeter.AttachTo(this);
            }
        }

        /// <summary>
        /// Connecting panel. Its constructor only creates the animation and label, and nothing is
        /// placed or attached until Init_Gizmo_2 runs.
        /// </summary>
        internal sealed class Gizmo_2 : Gizmo
        {
            private ValrolioProgress.Gizmo_0 Play;
            private ValrolioProgress.Gizmo_2 Connect;
            internal readonly ProgressAnimationGizmo ProgressConnectAnimation;
            private readonly TextGizmo _g20;
            
            internal Gizmo_2()
            {
                this.ProgressConnectAnimation = new ProgressAnimationGizmo();
                this._g20 = new TextGizmo();
            }

            /// <summary>
            /// Called once from the ValrolioProgress constructor. Calling it again would attach the
            /// children a second time.
            /// </summary>
            internal void Init_Gizmo_2(ValrolioProgress.Gizmo_0 Play, ValrolioProgress.Gizmo_2 Connect)
            {
                // Stores the play panel and the panel passed as Connect. The ValrolioProgress
                // constructor passes this same instance as Connect.
                this.Play = Play;
                this.Connect = Connect;
                this.Bounds = ValrolioProgress._z22;
                this.ProgressConnectAnimation.Bounds = ValrolioProgress._z24;
                // The label text is set once, from ValrolioNowPlayingStrings.Connecting. Because
                // _g20 is private, only this class can change it afterwards.
                this._g20.Text = ValrolioNowPlayingStrings.Connecting;
                this._g20.Size = 9;
                this._g20.Color = (uint)(4278203238/*MAGIC NUMBER*/);
                this._g20.TextEffect = ZAP.Gizmos.TextStyle.Effect.Plain;
                this._g20.Align = ZAlign.Top;
                this._g20.Bounds = ValrolioProgress._z25;
                // The animation is attached before the label, and both use the same top-of-panel
                // placement as the buffer panel.
                this.ProgressConnectAnimation.AttachTo(this);
                this._g20.AttachTo(this);
            }
        }

        /// <summary>
        /// Buffering panel, built the same two-step way as the connect panel. Unlike that panel,
        /// its text is internal and is handed to the base view as BufferText, so code outside this
        /// class can change it after Init_Gizmo_3 sets it.
        /// </summary>
        internal sealed class Gizmo_3 : Gizmo
        {
            private ValrolioProgress.Gizmo_0 Play;
            private ValrolioProgress.Gizmo_3 Buffer;
            internal readonly ProgressAnimationGizmo ProgressBufferAnimation;
            internal readonly TextGizmo ProgressBufferText;
            
            internal Gizmo_3()
            {
                this.ProgressBufferAnimation = new ProgressAnimationGizmo();
                this.ProgressBufferText = new TextGizmo();
            }

            /// <summary>
            /// Called once from the ValrolioProgress constructor. Calling it again would attach the
            /// children a second time.
            /// </summary>
            internal void Init_Gizmo_3(ValrolioProgress.Gizmo_0 Play, ValrolioProgress.Gizmo_3 Buffer)
            {
                this.Play = Play;
                this.Buffer = Buffer;
                this.Bounds = ValrolioProgress._z22;
                this.ProgressBufferAnimation.Bounds = ValrolioProgress._z24;
                // Starts from ValrolioNowPlayingStrings.Buffering. Any later change made through
                // BufferText acts on this same gizmo.
                this.ProgressBufferText.Text = ValrolioNowPlayingStrings.Buffering;
                this.ProgressBufferText.Size = 9;
                this.ProgressBufferText.Color = (uint)(4278203238/*MAGIC NUMBER*/);
                this.ProgressBufferText.TextEffect = ZAP.Gizmos.TextStyle.Effect.Plain;
                this.ProgressBufferText.Align = ZAlign.Top;
                this.ProgressBufferText.Bounds = ValrolioProgress._z25;
                this.ProgressBufferAnimation.AttachTo(this);
                this.ProgressBufferText.AttachTo(this);
            }
        }

        /// <summary>
        /// Error panel, fully set up in its constructor with no Init step. It shares _z22 with the
        /// connect and buffer panels, shows the _z31 image at _z32, and exposes only its text,
        /// which the base view receives as ErrorText.
        /// </summary>
        internal sealed class Gizmo_4 : Gizmo
        {
            internal readonly TextGizmo ProgressErrorText;
            
            internal Gizmo_4()
            {
                // The error image is a local, so it can be reached only as a child of this panel.
                // Unlike the play panels, this panel does not set Visible to false.
                ImageGizmo ErrorImage = new ImageGizmo();
                this.ProgressErrorText = new TextGizmo();
                this.Bounds = ValrolioProgress._z22;
                ErrorImage.AssetName = ValrolioProgress._z31;
                ErrorImage.Align = ZAlign.Left | ZAlign.Top;
                ErrorImage.Bounds = ValrolioProgress._z32;
                // The text style here (size 9, plain, top-aligned, _z25) matches the connect and
                // buffer labels, so the three panels print their text in the same place.
                this.ProgressErrorText.Size = 9;
                this.ProgressErrorText.Color = (uint)(4278203238/*MAGIC NUMBER*/);
                this.ProgressErrorText.TextEffect = ZAP.Gizmos.TextStyle.Effect.Plain;
                this.ProgressErrorText.Align = ZAlign.Top;
                this.ProgressErrorText.Bounds = ValrolioProgress._z25;
                ErrorImage.AttachTo(this);
                this.ProgressErrorText.AttachTo(this);
            }
        }
    }
}
