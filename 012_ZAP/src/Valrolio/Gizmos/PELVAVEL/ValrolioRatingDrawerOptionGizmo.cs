/*
 * Renders a drawer row with a label and star images read from a RatingDrawerOption. Four image
 * layers and a text label are attached, and two of the layers are kept in fields and changed on
 * each update. The stars-off layer shows only for a rating of -1, and the off_afib layer is
 * resized and shown only for ratings above zero. The glow layer and the 20-pixel stars-on layer
 * keep their constructor settings.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
namespace Valrolio.Gizmos.PELVAVEL
{
    public class ValrolioRatingDrawerOptionGizmo : DrawerItemGizmo
    {
        private readonly TextGizmo _g00;
        private readonly ImageGizmo _g01;
        private readonly ImageGizmo _g02;

        private static readonly ZString _z07 = "valrolio/rating_stars-glow.png";
        private static readonly ZString _z08 = "valrolio/rating_stars-off.png";
        private static readonly ZString _z10 = "valrolio/rating_stars-on.png";
        private static readonly ZString _z11 = "valrolio/rating_stars-off_afib.png";
        private static readonly ZRectangle _z05 = new ZRectangle(0, 4, 1818, 15);
        private static readonly ZRectangle _z06 = new ZRectangle(1844, 4, 105, 15);
        /// <summary>
        /// A fixed 20-pixel box for the stars-on image; unlike the field layer, it is never
        /// resized.
        /// </summary>
        private static readonly ZRectangle _z09 = new ZRectangle(1844, 4, 20, 15);

        public ValrolioRatingDrawerOptionGizmo()
        {
            _g00 = new TextGizmo();
            var g01 = new ImageGizmo();
            _g01 = new ImageGizmo();
            var g02 = new ImageGizmo();
            _g02 = new ImageGizmo();
            _g00.Bounds = _z05;
            _g00.Align = ZAlign.Left;
            _g00.Size = 12;
            g01.Bounds = _z06;
            g01.AssetName = _z07;
            _g01.Bounds = _z06;
            _g01.AssetName = _z08;
            g02.Bounds = _z09;
            g02.AssetName = _z10;
            // No bounds are set here; HandleModelUpdate sizes this layer on every update.
            _g02.AssetName = _z11;
            _g00.AttachTo(this);
            g01.AttachTo(this);
            _g01.AttachTo(this);
            g02.AttachTo(this);
            _g02.AttachTo(this);
        }

        public override void HandleModelUpdate()
        {
            var rating = (RatingDrawerOption)model;
            _g00.Text = rating.Label;
            // -1 is the only value that shows the stars-off layer. A rating of 0 hides both field
            // layers, because the check below needs a rating above 0.
            _g01.Visible = rating.Rating == -1;
            // Width grows by 21 pixels per star, so rating 3 gives 63 pixels; the box starts at x
            // 1844.
            _g02.Bounds = new ZRectangle(1844, 4, 21 * rating.Rating, 15);
            _g02.Visible = rating.Rating > 0;
            base.HandleModelUpdate();
        }
    }
}
