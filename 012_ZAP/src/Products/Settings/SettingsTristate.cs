using ZAP.Core;
using ZAP.Device;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.Settings;
using ZAP.Toolbox;
using ZAP.Service;
using ZAP.Metadata;
using ZAP.Provision;
using ZAP.MediaConductor;
using ZAP.Input;

namespace Products.Settings
{
    /// <summary>
    /// Three-state value of a settings node.
    /// </summary>
    public enum SettingsTristate
    {
        /// <summary>
        /// Semi sits between Off and On, for a node whose state is partly on.
        /// </summary>
        Off = 0,
        Semi = 1,
        On = 2
    }
}
