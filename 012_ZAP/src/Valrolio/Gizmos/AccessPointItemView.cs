/*
 * Shows one access point as a list row: a white divider, an image gizmo and a reveal-text gizmo,
 * all created and attached in the constructor. HandleModelUpdate fills them from the
 * AccessPointDataItem model, and HandleSelect passes that same item to
 * AccessPointDataItem.Connect.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using Products.Gizmos;

namespace Valrolio.Gizmos
{
    public class AccessPointItemView : DataItemGizmo
    {
        public AccessPointItemView()
        {
            divider = new ColorGizmo();
            _g00 = new ImageGizmo();
            Reveal = new RevealTextGizmo();

            divider.Color = (uint)ZColors.White;
            divider.Bounds = Rects.HalfSize[2];

            _g00.Bounds = Rects.HalfSize[0];

            Reveal.Bounds = Valrolio.Gizmos.Rects.FullSize;
            Reveal.ExtendedTextBounds = Rects.HalfSize[1];
            Reveal.TextBounds = Rects.HalfSize[3];
            Reveal.Style = ValrolioStyles.ListItemTitleCentered;
            Reveal.ImageBounds = Rects.HalfSize[5];
            Reveal.ImageAlign = ZAlign.Center;

            divider.AttachTo(this);
            _g00.AttachTo(this);

            Reveal.AttachTo(this);
        }

        public override void HandleModelUpdate()
        {
            // The cast throws InvalidCastException when the model is not an AccessPointDataItem.
            AccessPointDataItem dataItem = (AccessPointDataItem)this.model;

            _g00.Image = dataItem.StrengthImage;
            // An ESSID equal to ZStrings.Empty shows the hidden-network label instead of the
            // access point's Name.
            Reveal.Text  = dataItem.AccessPoint.ESSID != ZStrings.Empty ?
                dataItem.AccessPoint.Name : ValrolioGizmoStrings.HiddenNetworkLabel;
            Reveal.Image = dataItem.TypeImage;
        }

        public override void HandleSelect()
        {
            AccessPointDataItem dataItem = (AccessPointDataItem)this.model;
            // Selection reads the current model, so it acts on whichever item was last set.
            AccessPointDataItem.Connect(dataItem);
        }

        public readonly ColorGizmo divider;

        private readonly ImageGizmo _g00;

        public readonly RevealTextGizmo Reveal;
    }
}
