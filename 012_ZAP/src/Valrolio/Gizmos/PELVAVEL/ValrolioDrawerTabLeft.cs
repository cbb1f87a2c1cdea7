/*
 * Draws the left drawer tab: a 1920x58 strip image at y 494 with a fixed, centred label,
 * "Performance Coach", exposed through a public field. The page background it sits on is 494
 * pixels high, so the strip starts exactly where that background ends.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
namespace Valrolio.Gizmos.PELVAVEL
{
    public class ValrolioDrawerTabLeft : Gizmo
    {
        private readonly ValrolioDrawerTabLeft TabLeft;
        public readonly TextGizmo Label;

        private static readonly ZString _z03 = "valrolio/drawer_tab_top_open.png";
        private static readonly ZRectangle _z02 = new ZRectangle(0, 494, 1920, 58);
        private static readonly ZString _z05 = "Performance Coach";
        private static readonly ZRectangle _z06 = new ZRectangle(0, 15, 1920, 29);

        public ValrolioDrawerTabLeft()
        {
            TabLeft = this;
            var g00 = new ImageGizmo();
            Label = new TextGizmo();
            Bounds = _z02;
            g00.AssetName = _z03;
            g00.Bounds = _z02;
            Label.Text = _z05;
            Label.Size = 12;
            Label.Align = ZAlign.Center;
            // The 29-pixel label box starts 15 pixels down inside the 58-pixel strip.
            Label.Bounds = _z06;
            g00.AttachTo(this);
            Label.AttachTo(this);
        }
    }
}
