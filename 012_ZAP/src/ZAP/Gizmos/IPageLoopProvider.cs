using ZAP.Core;

namespace ZAP.Gizmos
{
    /// <summary>
    /// Apple Style-like page looping.
    /// 
    /// This is called by the page looping class to access
    /// pages on a per-request basis.
    /// </summary>
    public interface IPageLoopProvider
    {
        /// <summary>
        /// Called by the page looping class before it requests pages again.
        /// </summary>
        void Reset();

        int Count();

        /// <summary>
        /// index should be in the range 0 to Count() minus 1.
        /// </summary>
        PageGizmo GetPage(int index);
    }
}
