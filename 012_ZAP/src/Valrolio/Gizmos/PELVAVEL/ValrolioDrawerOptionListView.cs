/*
 * Sets up the scrolling list used on both drawer pages: a 1881x440 box at (9, 46) with 22-pixel
 * lines, DrawerOption.png as the selection image, and scrolling that follows the selected item.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
namespace Valrolio.Gizmos.PELVAVEL
{
    public class ValrolioDrawerOptionListView : DataListGizmo
    {
        private static readonly ZString _z01 = "DrawerOption.png";
        private static readonly ZRectangle _z00 = new ZRectangle(9, 46, 1881, 440);

        public ValrolioDrawerOptionListView()
        {
            Bounds = _z00;
            LineHeight = 22;
            Selection = _z01;
            ScrollingItem = ScrollingItems.Selection;
        }
    }
}
