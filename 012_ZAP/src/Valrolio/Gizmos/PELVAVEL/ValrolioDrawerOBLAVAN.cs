/*
 * Defines a 96x47 animated figure as one AnimationItem of twelve frames drawn from four images.
 * The frames run the same four-image sequence three times, and each run ends on the big-tap image,
 * which is held longer than the others. The animation is bound to the gizmo itself with Bind, not
 * attached as a child.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
namespace Valrolio.Gizmos.PELVAVEL
{
    public class ValrolioDrawerOBLAVAN : ValrolioDrawerOBLAVANGizmo
    {
        private static readonly ZString _z14 = "valrolio/female_oblavan1.png";
        private static readonly ZString _z15 = "valrolio/female_oblavan9.png";
        private static readonly ZString _z16 = "valrolio/female_oblavan4.png";
        private static readonly ZString _z17 = "valrolio/female_oblavan_big-tap.png";
        /// <summary>
        /// This is the same 96x47 size that ValrolioDrawerTabRight gives the figure's box.
        /// </summary>
        private static readonly ZRectangle _z13 = new ZRectangle(0, 0, 96, 47);

        public ValrolioDrawerOBLAVAN()
        {
            var g00 = new AnimationItem();
            var g01 = new FrameItem();
            var g02 = new FrameItem();
            var g03 = new FrameItem();
            var g04 = new FrameItem();
            var g05 = new FrameItem();
            var g06 = new FrameItem();
            var g07 = new FrameItem();
            var g08 = new FrameItem();
            var g09 = new FrameItem();
            var g10 = new FrameItem();
            var g11 = new FrameItem();
            var g12 = new FrameItem();
            Bounds = _z13;
            g01.AssetUri = _z14;
            g01.Duration = 200;
            g02.AssetUri = _z15;
            g02.Duration = 200;
            g03.AssetUri = _z16;
            g03.Duration = 200;
            g04.AssetUri = _z17;
            g04.Duration = 1000;
            // The second run repeats the first one exactly: three 200 frames, then big-tap for
            // 1000, a total of 1600.
            g05.AssetUri = _z14;
            g05.Duration = 200;
            g06.AssetUri = _z15;
            g06.Duration = 200;
            g07.AssetUri = _z16;
            g07.Duration = 200;
            g08.AssetUri = _z17;
            g08.Duration = 1000;
            g09.AssetUri = _z14;
            g09.Duration = 200;
            g10.AssetUri = _z15;
            g10.Duration = 200;
            g11.AssetUri = _z16;
            g11.Duration = 200;
            g12.AssetUri = _z17;
            // The final frame holds for 3000 instead of 1000, so the third run lasts 3600. One
            // full pass of twelve frames adds up to 1600 + 1600 + 3600 = 6800.
            g12.Duration = 3000;
            g00.Bind(g01);
            g00.Bind(g02);
            g00.Bind(g03);
            g00.Bind(g04);
            g00.Bind(g05);
            g00.Bind(g06);
            g00.Bind(g07);
            g00.Bind(g08);
            g00.Bind(g09);
            g00.Bind(g10);
            g00.Bind(g11);
            g00.Bind(g12);
            this.Bind(g00);
        }
    }
}
