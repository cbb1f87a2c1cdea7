/*
 * Sets up the visuals of the volume meter: a cross-fading mute icon and a slider with a range of 0
 * to 100. Both are handed to VolumeMeter through its Mute and Slider properties, together with the
 * sound-off and sound-on image names. The public fields hold the same objects, so callers can
 * reach them directly.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using Products.Gizmos;
namespace Valrolio.Gizmos.PELVAVEL
{
    public class ValrolioVolumeOverlay : VolumeMeter
    {
        public readonly CrossFadeImageGizmo ValrolioMute;
        public readonly SliderGizmo ValrolioSlider;

        private static readonly ZString _z00 = "valrolio/sound_off_white.png";
        private static readonly ZString _z01 = "valrolio/sound_on_white.png";
        private static readonly ZRectangle _z02 = new ZRectangle(235, 15, 165, 134);
        private static readonly ZRectangle _z04 = new ZRectangle(0, 10, 33, 33);
        /// <summary>
        /// The slider strip spans y 57 to 98, below the 33x33 mute icon at y 10 to 43; both sit
        /// inside the 165x134 meter.
        /// </summary>
        private static readonly ZRectangle _z06 = new ZRectangle(0, 57, 165, 41);

        public ValrolioVolumeOverlay()
        {
            ValrolioMute = new CrossFadeImageGizmo();
            ValrolioSlider = new SliderGizmo();
            Slider = ValrolioSlider;
            Mute = ValrolioMute;
            MuteOffAsset = _z00;
            MuteOnAsset = _z01;
            Bounds = _z02;
            ValrolioMute.Align = ZAlign.Center;
            ValrolioMute.Bounds = _z04;
            ValrolioSlider.NumberMin = 0L;
            ValrolioSlider.NumberMax = 100L;
            ValrolioSlider.BelowImage = ValrolioStyles.VolumeMax;
            ValrolioSlider.AboveImage = ValrolioStyles.VolumeMin;
            ValrolioSlider.Bounds = _z06;
            ValrolioMute.AttachTo(this);
            ValrolioSlider.AttachTo(this);
        }
    }
}
