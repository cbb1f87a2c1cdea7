/*
 * MakeGizmos builds a full-screen alert layout with three children, attached in creation order.
 * They are a background image loaded by asset name, a white color layer named "focus" with
 * Transparency 0, and a text gizmo named "text". Only the color layer and the text gizmo carry
 * names.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;

namespace ZAP.GZC
{
    public sealed class AlertGizmoList_pelvavel : Gizmo
    {
        public static Gizmo MakeGizmos()
        {
            return new AlertGizmoList_pelvavel();
        }

        public AlertGizmoList_pelvavel()
        {
            ImageGizmo g00 = new ImageGizmo();
            ColorGizmo g01 = new ColorGizmo();
            TextGizmo g02 = new TextGizmo();

            Bounds = _z03;

            g00.AssetName = _z04;
            g00.Bounds = _z05;

            g01.Name = _z06;
            g01.Color = ((uint) ZColors.White);
            g01.Bounds = _z03;
            g01.Transparency = 0;

            g02.Name = _z07;
            g02.Bounds = _z08;
            g02.Align = ZAlign.Left | ZAlign.Center;
            g02.Size = 15;
            g02.TextEffect = TextStyle.Effect.Plain;
            g02.Color = 4278203238u;

            g00.AttachTo(this);
            g01.AttachTo(this);
            g02.AttachTo(this);
        }

        private static readonly ZString _z04 = new ZString("Valrolio.Gizmos:dialog_bg.png");
        private static readonly ZString _z06 = new ZString("focus");
        private static readonly ZString _z07 = new ZString("text");
        /// <summary>
        /// _z03 and _z05 both equal ValrolioStyles.FullScreen, so the background and the focus
        /// layer match the alert's own bounds.
        /// </summary>
        private static readonly ZRectangle _z03 = Valrolio.Gizmos.ValrolioStyles.FullScreen;
        private static readonly ZRectangle _z05 = Valrolio.Gizmos.ValrolioStyles.FullScreen;
        /// <summary>
        /// Read as x, y, width and height, the text area spans x 20 to 220 and y 20 to 300.
        /// </summary>
        private static readonly ZRectangle _z08 = new ZRectangle(20, 20, 200, 280);
    }
}
