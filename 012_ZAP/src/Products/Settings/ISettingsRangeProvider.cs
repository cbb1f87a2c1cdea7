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
    /// ISettingsRangeProvider interface defines the minimum interface that the Settings
    /// Tree needs to implement in order to allow page access to the source's range/granularity
    /// and current value.
    /// </summary>
    public interface ISettingsRangeProvider
    {
        /// <summary>
        /// The source's range and granularity; Value is read and written within it.
        /// </summary>
        SettingsRange Range
        {
            get;
            set;
        }

        int Value
        {
            get;
            set;
        }
    }
}
