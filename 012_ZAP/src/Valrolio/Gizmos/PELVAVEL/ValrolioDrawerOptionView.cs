/*
 * Renders one plain drawer row: a left-aligned 12-point label across most of the row and a chevron
 * image near the right edge. HandleModelUpdate copies the label from a DrawerOption model and
 * shows the chevron only when that option's Model is not null.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
namespace Valrolio.Gizmos.PELVAVEL
{
    public class ValrolioDrawerOptionView : DrawerItemGizmo
    {
        private readonly TextGizmo _g00;
        private readonly ImageGizmo _g01;
        private static readonly ZString _z04 = "valrolio/ic_chevron_right_white_48dp.png";
        private static readonly ZRectangle _z02 = new ZRectangle(1850, 6, 22, 20);
        private static readonly ZRectangle _z03 = new ZRectangle(0, 4, 1818, 15);

        public ValrolioDrawerOptionView()
        {
            _g00 = new TextGizmo();
            _g01 = new ImageGizmo();
            _g00.Bounds = _z03;
            _g00.Align = ZAlign.Left;
            _g00.Size = 12;
            _g01.Bounds = _z02;
            _g01.AssetName = _z04;
            _g01.Align = ZAlign.Center | ZAlign.Right;
            _g00.AttachTo(this);
            _g01.AttachTo(this);
        }

        public override void HandleModelUpdate()
        {
            var drawerOption = (DrawerOption)model;
            _g00.Text = drawerOption.Label;
            // A null Model hides the chevron; any non-null value shows it, whatever its type.
            _g01.Visible = drawerOption.Model != null;
            base.HandleModelUpdate();
        }

    }
}
