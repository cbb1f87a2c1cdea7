/*
 * MakeGizmos builds one 240 by 26 settings row with five children, attached in creation order.
 * They are a white base color, a "focus" color layer with Transparency 0, an "icon" image, a
 * wrapping "title" text of size 15 and a "value" text of size 10. Only the base color is unnamed.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;

namespace ZAP.GZC
{
    public sealed class DoubleTitleSettingsList_pelvavel : Gizmo
    {
        public static Gizmo MakeGizmos()
        {
            return new DoubleTitleSettingsList_pelvavel();
        }

        public DoubleTitleSettingsList_pelvavel()
        {
            ColorGizmo g00 = new ColorGizmo();
            ColorGizmo g01 = new ColorGizmo();
            ImageGizmo g02 = new ImageGizmo();
            TextGizmo g03 = new TextGizmo();
            TextGizmo g04 = new TextGizmo();

            Bounds = _z05;

            g00.Color = ((uint) ZColors.White);
            g00.Bounds = _z06;

            g01.Name = _z07;
            g01.Color = ((uint) 0xffffffff);
            g01.Bounds = _z05;
            g01.Transparency = 0;

            g02.Name = _z08;
            g02.Bounds = _z09;
            g02.Align = ZAlign.Center;

            g03.Name = _z10;
            g03.Bounds = _z11;
            g03.Align = ZAlign.Left | ZAlign.Wrap | ZAlign.Top;
            g03.Size = 15;
            g03.TextEffect = TextStyle.Effect.Plain;
            g03.LineGap = -4;
            g03.Color = 4278203238u;

            g04.Name = _z12;
            g04.Bounds = _z13;
            g04.TextEffect = TextStyle.Effect.Plain;
            g04.Align = ZAlign.Left;
            g04.Size = 10;
            g04.LineGap = -2;
            g04.Color = 4278203238u;

            g00.AttachTo(this);
            g01.AttachTo(this);
            g02.AttachTo(this);
            g03.AttachTo(this);
            g04.AttachTo(this);
        }

        private static readonly ZString _z07 = new ZString("focus");
        private static readonly ZString _z08 = new ZString("icon");
        private static readonly ZString _z10 = new ZString("title");
        private static readonly ZString _z12 = new ZString("value");
        private static readonly ZRectangle _z05 = new ZRectangle(0, 0, 240, 26);
        /// <summary>
        /// _z05 and _z06 hold the same rectangle, so the base color and the focus layer both cover
        /// the whole row.
        /// </summary>
        private static readonly ZRectangle _z06 = new ZRectangle(0, 0, 240, 26);
        private static readonly ZRectangle _z09 = new ZRectangle(10, 2, 21, 22);
        /// <summary>
        /// Read as x, y, width and height, the icon spans x 10 to 31 and the title x 40 to 160. The
        /// value starts at 160, where the title ends, and runs to 226.
        /// </summary>
        private static readonly ZRectangle _z11 = new ZRectangle(40, 0, 120, 26);
        private static readonly ZRectangle _z13 = new ZRectangle(160, 0, 66, 26);
    }
}
