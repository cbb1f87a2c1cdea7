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
    /// ISettingsChoiceProvider interface defines the minimum interface that the Settings
    /// Tree needs to implement in order to support multiple selectable choices that modifiy
    /// a non-boolean value. The interface allows the skin to access the list of changeable
    /// values and the currently chosen one in order to update the UI.
    /// </summary>
    public interface ISettingsChoiceProvider
    {
        /// <summary>
        /// List of values which can be plugged into the source of this node.
        /// </summary>
        SettingsChoices Choices
        {
            // The values this node can take.
            get;
            set;
        }

        /// <summary>
        /// Gets the currently chosen value, or sets it.
        /// </summary>
        int Chosen
        {
            // An int value; the mapping from Chosen to Choices is left to the implementer.
            get;
            set;
        }

        /// <summary>
        /// Causes this choice-provider to replace its effective choices with its
        /// current source(s) value(s).
        /// </summary>
        void SyncChoices();
    }
}
