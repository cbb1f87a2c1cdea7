using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using Products.Gizmos;

namespace Valrolio.Gizmos
{
    /// <summary>
    /// Battery meter with a 0 to 100 level slider, charging and not-charging images in one spot,
    /// and a low-battery image.
    /// </summary>
    public class ValrolioBattery : BatteryMeterGizmo
    {

        public ValrolioBattery()
        {
            ValrolioLevel = new SliderGizmo();
            ValrolioChargingIndicator = new ImageGizmo();
            ValrolioNotChargingIndicator = new ImageGizmo();
            ValrolioLowIndicator = new ImageGizmo();

            // The empty and full thresholds sit inside the slider's 0 to 100 range.
            ThresholdEmpty = 5;
            ThresholdFull = 90;

            // The meter drives the base slots, so the gizmos must be assigned here before they are
            // configured and attached.
            Level = ValrolioLevel;
            ChargingIndicator = ValrolioChargingIndicator;
            NotChargingIndicator = ValrolioNotChargingIndicator;
            LowIndicator = ValrolioLowIndicator;

            Bounds = _z00;

            ValrolioLevel.NumberMin = 0;
            ValrolioLevel.NumberMax = 100;
            ValrolioLevel.BelowImage = ValrolioStyles.BatteryFull;
            ValrolioLevel.AboveImage = ValrolioStyles.BatteryEmpty;
            ValrolioLevel.Margin = 1;
            ValrolioLevel.Bounds = _z02;

            ValrolioChargingIndicator.Image = ValrolioStyles.BatteryCharging;
            ValrolioChargingIndicator.Bounds = _z04;
            ValrolioNotChargingIndicator.Image = ValrolioStyles.BatteryNotCharging;
            // Charging and not-charging share the same bounds, so they occupy one spot.
            ValrolioNotChargingIndicator.Bounds = _z04;
            ValrolioLowIndicator.Image = ValrolioStyles.BatteryLow;
            ValrolioLowIndicator.Bounds = _z07;

            ValrolioLevel.AttachTo(this);
            ValrolioChargingIndicator.AttachTo(this);
            ValrolioNotChargingIndicator.AttachTo(this);
            ValrolioLowIndicator.AttachTo(this);
        }                

        //*====================================================================================================================================
        //* Gizmos
        //*====================================================================================================================================
        public readonly SliderGizmo ValrolioLevel;
        public readonly ImageGizmo ValrolioChargingIndicator;
        public readonly ImageGizmo ValrolioNotChargingIndicator;
        public readonly ImageGizmo ValrolioLowIndicator;

        private static readonly ZRectangle _z00 = ValrolioStyles.BatteryMeterBounds;
        private static readonly ZRectangle _z02 = ValrolioStyles.BatteryLevelBounds;
        private static readonly ZRectangle _z04 = ValrolioStyles.BatteryIndicatorBounds;
        /// <summary>
        /// Bounds for the low indicator: a 10x10 box at x=20.
        /// </summary>
        private static readonly ZRectangle _z07 = new ZRectangle(20, 0, 10, 10);
    }
}
