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
    /// ISettingsInfoProvider interface defines the minimum interface that the Settings
    /// Tree needs to implement in order to supply an informational list for both leaf
    /// as well as container pages (provides method finding from TitleData, etc.) in 
    /// addition to ISettingsProvider.
    /// </summary>
    public interface ISettingsInfoProvider
    {
        /// <summary>
        /// An informational ZDataList that corresponds to the page's node.
        /// </summary>
        ZDataListArray Info
        {
            // The list that informational pages display.
            get;
            set;
        }

        /// <summary>
        /// Refreshes Info from its source.
        /// </summary>
        void UpdateInfo();
    }
}
