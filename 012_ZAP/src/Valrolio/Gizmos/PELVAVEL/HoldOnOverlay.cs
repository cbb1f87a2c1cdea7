/*
 * Builds a full-screen 1920x1080 timed alert that shows a centred loading image above a line of
 * white 22-point text from HoldOnOverlayStrings.Message. All layout is fixed in the constructor.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using Products.Gizmos;
namespace Valrolio.Gizmos.PELVAVEL
{
    public class HoldOnOverlay : TimeoutAlert
    {
        private static readonly ZString _z03 = "valrolio/loading0.png";
        private static readonly ZRectangle _z02 = new ZRectangle(0, 0, 1920, 1080);
        /// <summary>
        /// The 220x220 image box runs from x 850 to 1070, so it is centred on the 1920 width (850 +
        /// 110 = 960). It ends at y 520, where the text strip begins.
        /// </summary>
        private static readonly ZRectangle _z04 = new ZRectangle(850, 300, 220, 220);
        private static readonly ZRectangle _z05 = new ZRectangle(0, 520, 1920, 40);

        public HoldOnOverlay()
        {
            var holding = new ImageGizmo();
            var message = new TextGizmo();
            Bounds = _z02;
            holding.AssetName = _z03;
            holding.Align = ZAlign.Center;
            holding.Bounds = _z04;
            message.Text = HoldOnOverlayStrings.Message;
            message.Align = ZAlign.Center | ZAlign.Wrap | ZAlign.Top;
            message.Size = 22;
            message.Color = (uint)ZColors.White;
            message.Bounds = _z05;
            holding.AttachTo(this);
            message.AttachTo(this);
        }

        /// <summary>
        /// Only forwards to TimeoutAlert, so the text set in the constructor stays as it is on
        /// every model update.
        /// </summary>
        public override void HandleModelUpdate()
        {
            base.HandleModelUpdate();
        }
    }
}
