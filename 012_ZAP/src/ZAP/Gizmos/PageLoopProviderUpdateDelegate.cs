using ZAP.Core;

namespace ZAP.Gizmos
{
    /// <summary>
    /// Raised when a page loop provider is updated.
    /// </summary>
    public delegate void PageLoopProviderUpdateDelegate(PageLoopProvider sender);
}
