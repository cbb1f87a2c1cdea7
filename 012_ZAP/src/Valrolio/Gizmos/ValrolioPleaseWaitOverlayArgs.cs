using ZAP;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Utils;
using Products.Gizmos;


namespace Valrolio.Gizmos
{
    /// <summary>
    /// Please-wait overlay args that use the Valrolio overlay presentation and transition, with the
    /// Valrolio wait message as default text.
    /// </summary>
    public class ValrolioPleaseWaitOverlayArgs : Products.Gizmos.PleaseWaitOverlayArgs
    {
        public ValrolioPleaseWaitOverlayArgs()
            : base(typeof(Valrolio.Gizmos.PELVAVEL.PleaseWaitOverlay), ValrolioStyles.OverlayTransition)
        {
            // Callers may replace this message after construction, as StatusPageGizmo does.
            this.Message = ValrolioGizmoStrings.PleaseWait;
        }
    }
}
