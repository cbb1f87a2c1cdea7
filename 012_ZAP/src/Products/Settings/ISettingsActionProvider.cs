using System;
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
    /// ISettingsActionProvider interface defines the minimum interface that the Settings
    /// Tree needs to implement in order to run an action when a node is selected.
    /// </summary>
    public interface ISettingsActionProvider
    {
        /// <summary>
        /// True if the page should be popped (else NoOp).
        /// </summary>
        bool PopAfterAction
        {
            // When false, the page stays after Action runs.
            get;
            set;
        }

        /// <summary>
        /// General entry point to perform the action, called when the
        /// page is pushed.
        /// </summary>
        void Action();
    }
}
