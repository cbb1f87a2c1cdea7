using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.Device;
using ZAP.Service;
using ZAP.MediaUtils;
using ZAP.MediaConductor;
using ZAP.MediaProvider;

namespace Products.Settings
{
    /// <summary>
    /// ISettingsReferringNodeProvider interface defines the minimum interface that the Settings
    /// Tree needs to implement in order to supply the referring node to an action
    /// that is sub-referential.
    /// </summary>
    public interface ISettingsReferringNodeProvider
    {
        /// <summary>
        /// The node that referred to this one.
        /// </summary>
        ISettingsActionProvider ReferringNode
        {
            // Lets a sub-referential action reach the node that invoked it.
            get;
            set;
        }
    }
}
