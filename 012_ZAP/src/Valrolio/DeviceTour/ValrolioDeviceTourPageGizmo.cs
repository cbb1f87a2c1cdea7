/*
 * Valrolio tour page that holds the title, detail and status text gizmos and the position values
 * exposed through IDeviceTourPage, which DeviceTourAlertGizmo fills in for each page it builds. On
 * activation, the page shows or hides its left and right navigation tabs based on those position
 * values. The tabs are only touched when both have been assigned.
 */
using Valrolio.Gizmos;
using Valrolio.Toolbox;
using ZAP.Gizmos;
using Products.DeviceTour;

namespace Valrolio.DeviceTour
{
    //
    // ValrolioDeviceTourPageGizmo - encapsulates the visuals for an Valrolio device tour page
    // 

    public class ValrolioDeviceTourPageGizmo : PageGizmo, IDeviceTourPage
    {
        // IDeviceTourPage properties

        int pageIndex;
        /// <summary>
        /// Set by the tour alert to the node count minus one, and compared against pageIndex in
        /// Activate.
        /// </summary>
        int lastPageIndex;

        TextGizmo title2;
        TextGizmo detail;
        TextGizmo status;

        /// <summary>
        /// Both tabs must be non-null for Activate to change either one.
        /// </summary>
        Gizmo leftTab = null;
        Gizmo rightTab = null;

        public ValrolioDeviceTourPageGizmo()
        {
        }

        public int PageIndex
        {
            get
            {
                return pageIndex;
            }
            set
            {
                pageIndex = value;
            }
        }

        public int LastPageIndex
        {
            get
            {
                return lastPageIndex;
            }
            set
            {
                lastPageIndex = value;
            }
        }

        public TextGizmo Title2
        {
            get
            {
                return title2;
            }
            set
            {
                title2 = value;
            }
        }

        public TextGizmo Detail
        {
            get
            {
               return detail;
            }
            set
            {
                detail = value;
            }
        }


        public TextGizmo Status
        {
            get
            {
                return status;
            }
            set
            {
               status = value;
            }
        }

        public Gizmo LeftTab
        {
            get
            {
                return leftTab;
            }
            set
            {
               leftTab = value;
            }
        }

        public Gizmo RightTab
        {
            get
            {
                return rightTab;
            }
            set
            {
               rightTab = value;
            }
        }


        /// <summary>
        /// The left tab shows only when an earlier page exists and the right tab only when a later
        /// one does; with LastPageIndex 7, page 0 hides the left tab and page 7 hides the right.
        /// </summary>
        public override void Activate()
        {
            // only show navigation tab bars when present
            if (leftTab != null && rightTab != null)
            {
                if (pageIndex > 0)
                {
                    leftTab.Visible = true;
                }
                else
                {
                    leftTab.Visible = false;
                }

                if (pageIndex < LastPageIndex)
                {
                    rightTab.Visible = true;
                }
                else
                {
                    rightTab.Visible = false;
                }
            }
        }
    }
}
