/*
 * Builds a battery meter from a slider and three indicator images, configures each one and
 * attaches it. The same four gizmos are stored in this class's fields and also assigned to the
 * base BatteryMeterGizmo slots Level, ChargingIndicator, NotChargingIndicator and LowIndicator.
 * Both names therefore refer to one object.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using Products.Gizmos;

namespace Valrolio.Gizmos
{
    public class ValrolioBattery : BatteryMeterGizmo
    {

        public ValrolioBattery()
        {
            ValrolioLevel = new SliderGizmo();
            ValrolioChargingIndicator = new ImageGizmo();
            ValrolioNotChargingIndicator = new ImageGizmo();
            ValrolioLowIndicator = new ImageGizmo();

            // Both thresholds, 5 and 90, lie inside the 0 to 100 range given to the slider below.
            ThresholdEmpty = 5;
            ThresholdFull = 90;

            Level = ValrolioLevel;
            ChargingIndicator = ValrolioChargingIndicator;
            NotChargingIndicator = ValrolioNotChargingIndicator;
            LowIndicator = ValrolioLowIndicator;

            Bounds = ValrolioStyles.BatteryMeterBounds;

            ValrolioLevel.NumberMin = 0;
            ValrolioLevel.NumberMax = 100;
            ValrolioLevel.BelowImage = ValrolioStyles.BatteryFull;
            ValrolioLevel.AboveImage = ValrolioStyles.BatteryEmpty;
            ValrolioLevel.Margin = 1;
            ValrolioLevel.Bounds = ValrolioStyles.BatteryLevelBounds;

            ValrolioChargingIndicator.Image = ValrolioStyles.BatteryCharging;
            // All three indicators share BatteryIndicatorBounds, so they occupy the same rectangle
            // on top of each other.
            ValrolioChargingIndicator.Bounds = ValrolioStyles.BatteryIndicatorBounds;
            ValrolioNotChargingIndicator.Image = ValrolioStyles.BatteryNotCharging;
            ValrolioNotChargingIndicator.Bounds = ValrolioStyles.BatteryIndicatorBounds;
            ValrolioLowIndicator.Image = ValrolioStyles.BatteryLow;
            ValrolioLowIndicator.Bounds = ValrolioStyles.BatteryIndicatorBounds;

            ValrolioLevel.AttachTo(this);
            ValrolioChargingIndicator.AttachTo(this);
            ValrolioNotChargingIndicator.AttachTo(this);
            ValrolioLowIndicator.AttachTo(this);
        }                

        //*====================================================================================================================================
        //* Gizmos
        //*====================================================================================================================================
        public readonly SliderGizmo ValrolioLevel;
        /// <summary>
        /// These fields are readonly, so the reference cannot be swapped, but callers can still
        /// change each gizmo's properties.
        /// </summary>
        public readonly ImageGizmo ValrolioChargingIndicator;
        public readonly ImageGizmo ValrolioNotChargingIndicator;
        public readonly ImageGizmo ValrolioLowIndicator;
    }
}
