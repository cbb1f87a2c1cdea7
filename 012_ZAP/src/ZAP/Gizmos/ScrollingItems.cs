namespace ZAP.Gizmos
{
    /// <summary>
    /// The items that can be scrolled.
    /// </summary>
    public enum ScrollingItems
    {
        /// <summary>
        /// Selects whether scrolling moves the viewport or the selection.
        /// </summary>
        Viewport = 0,
        Selection = 1
    }
}
