/*
 * Alert arguments carrying a Status code, shown by SleepOverlayGizmo with the overlay transition.
 */
using ZAP.Utils;


namespace Valrolio.Gizmos {
	public class SleepOverlayArgs : ZAlertArgs {
		public int Status;

		public SleepOverlayArgs() {
			this.Presentation = typeof( SleepOverlayGizmo );
			this.Transition = ValrolioStyles.OverlayTransition;
		}
	}
}
