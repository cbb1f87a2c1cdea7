/*
 * Builds a full-screen alert that dims the screen with a translucent black layer, shows a centred
 * image, and writes the text of a MessageSentArgs model into a wrapped white label. Only the label
 * is kept in a field, because HandleModelUpdate rewrites it on each update; the other children are
 * fixed at construction. Timeout is set to 2500 here and is not changed later.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using Products.Gizmos;
namespace Valrolio.Gizmos.PELVAVEL
{
    public class MessageSentOverlay : AlertGizmo
    {
        private readonly TextGizmo _g00;

        private static readonly ZString _z04 = "bg";
        private static readonly ZString _z05 = "img";
        private static readonly ZString _z06 = "quarterMasterBackTransp.png";
        private static readonly ZString _z08 = "label";
        private static readonly ZRectangle _z03 = new ZRectangle(0, 0, 1920, 1080);
        /// <summary>
        /// The 180x180 image spans x 870 to 1050 and y 440 to 620, centred on the 1920 width. The
        /// label below it starts at y 639.
        /// </summary>
        private static readonly ZRectangle _z07 = new ZRectangle(870, 440, 180, 180);
        private static readonly ZRectangle _z09 = new ZRectangle(513, 639, 894, 58);

        public MessageSentOverlay()
        {
            var colorGizmo = new ColorGizmo();
            var quarterMasterTranspImage = new ImageGizmo();
            _g00 = new TextGizmo();
            Bounds = _z03;
            Timeout = 2500;
            colorGizmo.Name = _z04;
            colorGizmo.Color = (uint)ZColors.Black;
            colorGizmo.Transparency = 168;
            colorGizmo.Bounds = _z03;
            quarterMasterTranspImage.Name = _z05;
            quarterMasterTranspImage.AssetName = _z06;
            quarterMasterTranspImage.Align = ZAlign.Center;
            quarterMasterTranspImage.Bounds = _z07;
            _g00.Name = _z08;
            _g00.Align = ZAlign.Center | ZAlign.Wrap | ZAlign.Top;
            _g00.Size = 22;
            _g00.Color = (uint)ZColors.White;
            _g00.Bounds = _z09;
            colorGizmo.AttachTo(this);
            quarterMasterTranspImage.AttachTo(this);
            _g00.AttachTo(this);
        }

        public override void HandleModelUpdate()
        {
            // The model must be a MessageSentArgs: any other type makes this cast throw
            // InvalidCastException, and a null model passes the cast but fails when Text is read.
            // The text is set before the base call so it is already in place when the base update
            // runs.
            var messageSentArgs = (MessageSentArgs)model;
            _g00.Text = messageSentArgs.Text;
            base.HandleModelUpdate();
        }
    }
}
