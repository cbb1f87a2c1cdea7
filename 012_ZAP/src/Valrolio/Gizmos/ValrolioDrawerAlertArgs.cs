/*
 * Sets up drawer alert arguments so the alert is shown by ValrolioDrawerAlertGizmo, with the
 * drawer page picked by index.
 */
using ZAP.Gizmos;
using Valrolio.Gizmos.PELVAVEL;

namespace Valrolio.Gizmos
{
    /// <summary>
    /// ValrolioDrawerAlertArgs class.
    /// </summary>
    public class ValrolioDrawerAlertArgs: DrawerAlertArgs
    {
        #region Constructors
        public ValrolioDrawerAlertArgs(int which) : base(which) 
	{
            Presentation = typeof(ValrolioDrawerAlertGizmo);
            // Only which == 0 picks the left page; any other value, negatives included, picks the
            // right one.
            DrawerPage = (which == 0) ? typeof(ValrolioDrawerPageLeft) : typeof(ValrolioDrawerPageRight);
	}
        #endregion /* PUBLIC */
    }

} // Valrolio.Gizmos
