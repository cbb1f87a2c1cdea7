/*
 * Data item describing one tour page. DeviceTourAlertGizmo instantiates PageType through its
 * public parameterless constructor and copies PageTitle, Detail, TextSize and Image onto the
 * result. A null or empty title or detail leaves the page's own text, a TextSize of 0 keeps the
 * page's size, and a null Image lets the gizmo fall back to a numbered asset frame.
 */
using System;
using ZAP.Core;
using ZAP.Graphics;

namespace Products.DeviceTour
{
    //
    // DeviceTourNode -- encapsulates the info needed to build a page for the tour alert
    //

    public class DeviceTourNode : ZDataItem
    {
        ZString pageTitle;
        /// <summary>
        /// Must be a PageGizmo type that declares its own public parameterless constructor.
        /// </summary>
        Type pageType;
        ZString detail;
        ZImage image;

        ZString status;

        int textSize;

        public DeviceTourNode()
        {
        }

        public ZString PageTitle
        {
            get
            {
                return pageTitle;
            }
            set
            {
                pageTitle = value;
            }
        }

        public Type PageType
        {
            get
            {
                return pageType;
            }
            set
            {
                pageType = value;
            }
        }

        public ZString Detail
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

        public ZImage Image
        {
            get
            {
                return image;
            }
            set
            {
                image = value;
            }
        }

        public ZString Status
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

        public int TextSize
        {
            get
            {
                return textSize;
            }
            set
            {
                textSize = value;
            }
        }


    }
}
