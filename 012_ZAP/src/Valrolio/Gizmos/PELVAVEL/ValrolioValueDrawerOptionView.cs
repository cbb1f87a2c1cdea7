/*
 * Renders a drawer row with a label and a value from a ValueDrawerOption, as two 12-point texts in
 * the same 28x20 box at (1844, 6): the label aligned left and the value aligned right.
 * ValrolioDrawerPageLeft creates this view for ValueDrawerOption items.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
namespace Valrolio.Gizmos.PELVAVEL
{
    public class ValrolioValueDrawerOptionView : DataItemGizmo
    {
        private readonly TextGizmo _g00;
        private readonly TextGizmo _g01;

        private static readonly ZRectangle _z02 = new ZRectangle(1844, 6, 28, 20);

        public ValrolioValueDrawerOptionView()
        {
            _g00 = new TextGizmo();
            _g01 = new TextGizmo();
            _g00.Bounds = _z02;
            _g00.Align = ZAlign.Left;
            _g00.Size = 12;
            _g01.Bounds = _z02;
            _g01.Align = ZAlign.Right;
            _g01.Size = 12;
            _g00.AttachTo(this);
            _g01.AttachTo(this);
        }

        public override void HandleModelUpdate()
        {
            var drawerOption = (ValueDrawerOption)model;
            _g00.Text = drawerOption.Label;
            _g01.Text = drawerOption.Value;
        }
    }
}
