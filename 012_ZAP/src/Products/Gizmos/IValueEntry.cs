/*
 * Declares two small gizmo contracts: one exposes a PIN text gizmo, the other an editable ZString
 * entry value.
 */
using ZAP.Core;
using ZAP.Device;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.MediaConductor;
using ZAP.MediaUtils;
using ZAP.LicenseManager;


namespace Products.Gizmos
{
    public interface IPinProvider
    {
        TextGizmo Pin
        {
            get;
            set;
        }
    }

    public interface IValueEntry
    {
        ZString Entry { get; set; }
    }

}
