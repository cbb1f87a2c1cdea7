/*
 * Builds the 1920x271 title bar: a top-panel image, a cross-fading title text, and a small 12x12
 * loading indicator near the right edge. The title and the indicator are handed to
 * ValrolioTitleBarGizmo through TitleText and LoadingAnimation, and the public fields hold the
 * same objects. The indicator starts hidden with Go set to true, and its AnimationItem holds ten
 * frames, loading1 to loading10, of 100 each.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
namespace Valrolio.Gizmos.PELVAVEL
{
    public class ValrolioTitle : ValrolioTitleBarGizmo
    {
        private readonly ValrolioTitle titleBar;
        public readonly CrossFadeTextGizmo title;
        public readonly AnimatingImageGizmo loadingAnimation;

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
        /// <summary>
        /// The panel image, the title and the bar itself all share this full 1920x271 box; the
        /// indicator box at (1760, 6) is the only child placed inside it.
        /// </summary>
        private static readonly ZRectangle _z13 = new ZRectangle(0, 0, 1920, 271);
        private static readonly ZRectangle _z16 = new ZRectangle(1760, 6, 12, 12);

        public ValrolioTitle()
        {
            titleBar = this;
            var image = new ImageGizmo();
            title = new CrossFadeTextGizmo();
            loadingAnimation = new AnimatingImageGizmo();
            var animation = new AnimationItem();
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
            Bounds = _z13;
            // These assignments give the base class access to the title and the indicator; the
            // public fields refer to the same objects.
            TitleText = title;
            LoadingAnimation = loadingAnimation;
            image.Image = ValrolioStyles.TopPanel;
            image.Bounds = _z13;
            title.Bounds = _z13;
            title.Style = ValrolioStyles.Title;
            // The indicator starts hidden even though Go is already true, and nothing in this
            // class changes Visible afterwards.
            loadingAnimation.Visible = false;
            loadingAnimation.Go = true;
            loadingAnimation.Bounds = _z16;
            // Ten frames of 100 each make one full pass of 1000. ValrolioUpgradeOverlay uses the
            // same ten images at 125 each, or 1250 per pass.
            g00.AssetUri = _z17;
            g00.Duration = 100;
            g01.AssetUri = _z18;
            g01.Duration = 100;
            g02.AssetUri = _z19;
            g02.Duration = 100;
            g03.AssetUri = _z20;
            g03.Duration = 100;
            g04.AssetUri = _z21;
            g04.Duration = 100;
            g05.AssetUri = _z22;
            g05.Duration = 100;
            g06.AssetUri = _z23;
            g06.Duration = 100;
            g07.AssetUri = _z24;
            g07.Duration = 100;
            g08.AssetUri = _z25;
            g08.Duration = 100;
            g09.AssetUri = _z26;
            g09.Duration = 100;
            image.AttachTo(this);
            title.AttachTo(this);
            animation.Bind(g00);
            animation.Bind(g01);
            animation.Bind(g02);
            animation.Bind(g03);
            animation.Bind(g04);
            animation.Bind(g05);
            animation.Bind(g06);
            animation.Bind(g07);
            animation.Bind(g08);
            animation.Bind(g09);
            // The animation is bound only after all ten frames are in it, and the indicator is
            // attached last, after the panel image and the title.
            loadingAnimation.Bind(animation);
            loadingAnimation.AttachTo(this);
        }
    }
}
