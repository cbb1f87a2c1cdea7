/*
 * Builds a full-screen 1920x1080 alert for an upgrade in progress: a centred animation of ten
 * loading images above two wrapped, white, 22-point text lines. HandleModelUpdate reads an
 * UpgradeOverlayArgs model and copies its Timeout, Message and Progress into the alert and the two
 * lines before the base update runs. This lets each new model reset how long the alert stays up.
 * The animation and its frames are built and bound once in the constructor and are not kept in
 * fields.
 */
using System;
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using Products.Gizmos;
namespace Valrolio.Gizmos.PELVAVEL
{

    public class ValrolioUpgradeOverlay : AlertGizmo
    {
        private readonly TextGizmo _g00;
        private readonly TextGizmo _g01;

        private static readonly ZString _z15 = "img_upgrading";
        private static readonly ZString _z17 = "valrolio/loading1.png";
        private static readonly ZString _z18 = "valrolio/loading2.png";
        private static readonly ZString _z19 = "valrolio/loading3.png";
        private static readonly ZString _z20 = "valrolio/loading4.png";
        private static readonly ZString _z21 = "valrolio/loading5.png";
        private static readonly ZString _z22 = "valrolio/loading6.png";
        private static readonly ZString _z23 = "valrolio/loading7.png";
        private static readonly ZString _z24 = "valrolio/loading8.png";
        private static readonly ZString _z25 = "valrolio/loading9.png";
        private static readonly ZString _z26 = "valrolio/loading10.png";
        private static readonly ZRectangle _z14 = new ZRectangle(0, 0, 1920, 1080);
        /// <summary>
        /// The 513x124 animation box spans y 260 to 384, which leaves 24 pixels above the first
        /// text line at y 408.
        /// </summary>
        private static readonly ZRectangle _z16 = new ZRectangle(510, 260, 513, 124);
        private static readonly ZRectangle _z27 = new ZRectangle(0, 408, 1920, 30);
        /// <summary>
        /// The second line starts at y 444, 6 pixels below the end of the first line (408 + 30 =
        /// 438).
        /// </summary>
        private static readonly ZRectangle _z28 = new ZRectangle(0, 444, 1920, 30);

        public ValrolioUpgradeOverlay()
        {
            var img_upgrading = new AnimatingImageGizmo();
            var animationItem = new AnimationItem();
            var g00 = new FrameItem();
            var g01 = new FrameItem();
            var g02 = new FrameItem();
            var g03 = new FrameItem();
            var g04 = new FrameItem();
            var g05 = new FrameItem();
            var g06 = new FrameItem();
            var g07 = new FrameItem();
            var g08 = new FrameItem();
            var g09 = new FrameItem();
            _g00 = new TextGizmo();
            _g01 = new TextGizmo();
            Bounds = _z14;
            img_upgrading.Name = _z15;
            img_upgrading.Go = true;
            img_upgrading.Align = ZAlign.Center;
            img_upgrading.Bounds = _z16;
            g00.AssetUri = _z17;
            // Each frame lasts 125, so one pass of ten frames takes 1250, slower than
            // ValrolioTitle's 100 per frame.
            g00.Duration = 125;
            g01.AssetUri = _z18;
            g01.Duration = 125;
            g02.AssetUri = _z19;
            g02.Duration = 125;
            g03.AssetUri = _z20;
            g03.Duration = 125;
            g04.AssetUri = _z21;
            g04.Duration = 125;
            g05.AssetUri = _z22;
            g05.Duration = 125;
            g06.AssetUri = _z23;
            g06.Duration = 125;
            g07.AssetUri = _z24;
            g07.Duration = 125;
            g08.AssetUri = _z25;
            g08.Duration = 125;
            g09.AssetUri = _z26;
            g09.Duration = 125;
            _g00.Align = ZAlign.Center | ZAlign.Wrap | ZAlign.Top;
            _g00.Size = 22;
            _g00.Color = (uint)ZColors.White;
            _g00.Bounds = _z27;
            _g01.Align = ZAlign.Center | ZAlign.Wrap | ZAlign.Top;
            _g01.Size = 22;
            _g01.Color = (uint)ZColors.White;
            _g01.Bounds = _z28;
            animationItem.Bind(g00);
            animationItem.Bind(g01);
            animationItem.Bind(g02);
            animationItem.Bind(g03);
            animationItem.Bind(g04);
            animationItem.Bind(g05);
            animationItem.Bind(g06);
            animationItem.Bind(g07);
            animationItem.Bind(g08);
            animationItem.Bind(g09);
            // The frames are bound into the AnimationItem before it is bound to the gizmo, and the
            // gizmo is attached before the two text lines.
            img_upgrading.Bind(animationItem);
            img_upgrading.AttachTo(this);
            _g00.AttachTo(this);
            _g01.AttachTo(this);
        }

        public override void HandleModelUpdate()
        {
            // A model of any other type makes this cast throw InvalidCastException, and a null
            // model fails when Timeout is read. Timeout comes from the model instead of a fixed
            // value, unlike the 2500 in MessageSentOverlay.
            var upgradeOverlayArgs = (UpgradeOverlayArgs)model;
            Timeout = upgradeOverlayArgs.Timeout;
            // _g00 carries the message and _g01, on the lower line, the progress text.
            _g00.Text = upgradeOverlayArgs.Message;
            _g01.Text = upgradeOverlayArgs.Progress;
            base.HandleModelUpdate();
        }
    }
}
