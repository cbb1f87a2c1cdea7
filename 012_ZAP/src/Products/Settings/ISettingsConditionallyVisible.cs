using ZAP.Core;
using ZAP.Graphics;
using ZAP.Device;
using ZAP.Service;

namespace Products.Settings
{
    /// <summary>
    /// ISettingsConditionallyVisible interface defines a generic way of specifying
    /// things that should be settings nodes that are dependent on runtime correctness.
    /// Like the inclusion of a LAN adapter in a Goat IO Dock.
    /// </summary>
    public interface ISettingsConditionallyVisible
    {
        /// <summary>
        /// Indicates whether this node in the settings tree is appropriate for
        /// this product at the current moment.
        /// </summary>
        bool NodeCanBeShown
        {
            // Read-only and evaluated at runtime, so the answer can change between reads.
            get;        
        }
    }
}
