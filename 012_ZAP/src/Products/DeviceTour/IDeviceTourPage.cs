using ZAP.Core;
using ZAP.Gizmos;
using Products.Settings;

namespace Products.DeviceTour
{
    /// <summary>
    /// Interface that various pages/gizmos on the device tour pages must support
    /// in addition to IPage.
    /// </summary>
    public interface IDeviceTourPage
    {
        /// <summary>
        /// Page index and properties for last page.
        /// </summary>
        int PageIndex
        {
            // The index of the tour page currently shown.
            get;
            set;
        }

        /// <summary>
        /// Paired with PageIndex to tell when the tour has reached its final page.
        /// </summary>
        int LastPageIndex
        {
            get;
            set;
        }

        /// <summary>
        /// Demo titles.
        /// </summary>
        TextGizmo Title2
        {
            // These text fields are filled in by the tour; each may be replaced through its
            // setter.
            get;
            set;
        }

        TextGizmo Detail
        {
            get;
            set;
        }

        TextGizmo Status
        {
            get;
            set;
        }
    }
}
