using ZAP.Core;
using ZAP.Graphics;
using ZAP.Device;
using ZAP.Service;

namespace Products.Settings
{
    /// <summary>
    /// ISettingsStatus interface defines a generic way of supplying dynamic
    /// status to a settings node.
    /// </summary>
    public interface ISettingsStatusProvider : IZDataItem
    {
        /// <summary>
        /// The well-known status of this settings node.
        /// </summary>
        ZString Status
        {
            // Read-only; UpdateStatus is the way to change it.
            get;
        }

        /// <summary>
        /// Option icon to display with status
        /// </summary>
        ZImage Icon
        {
            get;
            set;
        }

        /// <summary>
        /// Cause the settings node to update its own status.
        /// </summary>
        void UpdateStatus();
    }
}
