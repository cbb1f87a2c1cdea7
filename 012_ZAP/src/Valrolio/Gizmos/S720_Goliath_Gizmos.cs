using ZAP.Gizmos;

namespace Valrolio.Gizmos
{
    /// <summary>
    /// constants for the direction of the browser link
    /// </summary>
    public enum ValrolioDrawer
    {
        /// <summary>
        /// Left is 0 and Right is 1.
        /// </summary>
        Left = 0,
        Right = 1
    }

    /// <summary>
    /// Interface for browser pages that can take menu items.
    /// </summary>
    public interface IBrowserPageGizmo
    {
        /// <summary>
        /// Adds one menu item to a browser page.
        /// </summary>
        void AddItem( BrowserMenuItem item );
    }
}
