/*
 * Draws the bottom-panel style image as a 1920x271 background, aligned left and top, and places a
 * ValrolioBattery child in a 282x19 box at (1559, 107).
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using Products;
namespace Valrolio.Gizmos
{
    public class ValrolioMenuBackground : ImageGizmo
    {

        private static readonly ZRectangle BackgroundBounds = new ZRectangle(0, 0, 1920, 271);
        private static readonly ZRectangle BatteryBounds = new ZRectangle(1559, 107, 282, 19);

        public ValrolioMenuBackground()
        {
            var valrolioBattery = new ValrolioBattery();
            Image = ValrolioStyles.BottomPanel;
            Align = ZAlign.Left | ZAlign.Top;
            Bounds = BackgroundBounds;
            valrolioBattery.Bounds = BatteryBounds;
            valrolioBattery.AttachTo(this);
        }
    }
}
