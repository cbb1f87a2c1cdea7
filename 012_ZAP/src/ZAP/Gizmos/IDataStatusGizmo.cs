using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;

namespace ZAP.Gizmos
{
    /// <summary>
    /// An interface for gizmos that can display an IZDataList's current state.
    /// </summary>
    public interface IDataStatusGizmo
    {
        /// <summary>
        /// Updates the gizmo to reflect the given list's state.
        /// </summary>
        void SetState(IZDataList list);
    }
}
