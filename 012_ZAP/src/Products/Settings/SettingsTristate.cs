using ZAP.Core;
using ZAP.Device;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.Service;
using ZAP.MediaConductor;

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
