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
    /// ISettingsDataListProvider interface defines the minimum interface
    /// that a skin needs to distinguish between a normal SettingsPage and
    /// a page which needs to be connected to a specified data list.
    /// </summary>
    public interface ISettingsDataListProvider
    {
        /// <summary>
        /// The data list the page is connected to.
        /// </summary>
        IZDataList DataList
        {
            // Used by skins to tell a data-list-backed page from a normal settings page.
            get;
            set;
        }

        /// <summary>
        /// The index initially selected in the data list.
        /// </summary>
        int InitialIndex
        {
            // Where the selection starts when the list is first shown.
            get;
            set;
        }

        /// <summary>
        /// Resolves the data list the page is connected to.
        /// </summary>
        void ResolveDataList();
    }
}
