namespace Valrolio.DeviceTour
{
    /// <summary>
    /// Alert arguments preset for the Valrolio tour: a modal system alert shown with the Valrolio
    /// tour gizmo, with pages taken from the Valrolio tour model.
    /// </summary>
    public class ValrolioDeviceTourAlertArgs : global::Products.DeviceTour.DeviceTourAlertArgs
    {
        public ValrolioDeviceTourAlertArgs()
        {
            this.Modal = true;
            this.System = true;
            this.Presentation = typeof(ValrolioDeviceTourAlertGizmo);
            this.NavModel = new ValrolioDeviceTourModel().Model;
        }
    }
}
