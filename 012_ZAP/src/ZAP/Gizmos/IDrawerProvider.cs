using ZAP.Core;

namespace ZAP.Gizmos
{
    /// <summary>
    /// The interface that server pages should implement if they want to tell
    /// the drawers that an alert is available.
    /// </summary>
    public interface IDrawerProvider
    {
        /// <summary>
        /// The method that should return drawer alert arguements.
        /// </summary>
        DrawerAlertArgs GetDrawerAlertArgs(int whichDrawer);

        /// <summary>
        /// whichDrawer is the same index passed to GetDrawerAlertArgs.
        /// </summary>
        bool ShouldShowDrawerTab(int whichDrawer);
    }
}
