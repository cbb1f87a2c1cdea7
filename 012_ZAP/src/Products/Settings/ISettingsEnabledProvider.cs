using ZAP.Core;
using ZAP.Graphics;
using ZAP.Device;
using ZAP.Service;

namespace Products.Settings
{
    /// <summary>
    /// ISettingsEnabledProvider interface defines a generic way of specifying
    /// things that should be settings nodes that can be turned on (enabled) and
    /// off (disabled).
    /// </summary>
    public interface ISettingsEnabledProvider
    {
        /// <summary>
        /// The enabled state of this settings node.
        /// </summary>
        bool Enabled
        {
            // Whether this node is on or off.
            get;
            set;
        }
    }
}
