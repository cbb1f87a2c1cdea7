using ZAP.Core;
using ZAP.Graphics;
using Valrolio.Toolbox;
using Valrolio.Gizmos;

namespace Valrolio.DeviceTour
{
    public class ValrolioDeviceTourAlertGizmo : global::Products.DeviceTour.DeviceTourAlertGizmo
    {


        public ValrolioDeviceTourAlertGizmo()
        {
        }

        public override void Apparate()
        {
            // remote control emulation adds page index and count to the title, do not want in hardware usage 
            AppendPageStatusToTitle = false;

            // remote control emulation uses an event for select, so any button goes away 
            HomeExitsAnywhere = false;
            // Paired with the line above, Home becomes the accept button only on the last page,
            // and Next on the last page bonks instead of dismissing.
            HomeOnlyExitsLastPage = true;
			
            // Images come from this base when a node has no image of its own.
            AssetBase = ValrolioDeviceTourStyles.AssetBase;
			
            base.Apparate();
			
            // Resized after base.Apparate because the page stack only exists once the base has
            // created it.
            ZRectangle bounds = ValrolioStyles.FullScreen;
            PageStack.Bounds = bounds;
            this.Bounds = bounds;
            this.Visible = true;

            // In milliseconds, so the backlight dims after 30 seconds while the tour is shown; it
            // is restored in Disapparate.
            PowerManagement.Instance.BacklightDimTimeout = 30000; // hardcode the timeout
        }

        public override void Disapparate()
        {
            PowerManagement.Instance.UseAppBacklightDimTimeout();
            // Base Disapparate is not called here.
            ZContext.Context.PostEvent(new ValrolioDeviceTourDismissedEvent(0));
        }
        
    }
}
