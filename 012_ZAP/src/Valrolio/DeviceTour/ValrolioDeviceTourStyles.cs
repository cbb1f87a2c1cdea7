/*
 * Static layout for the Valrolio tour pages, filled once by the static constructor: three stacked
 * text areas, their text styles, the image path prefix and some preloaded frame images. AssetBase
 * is the prefix the tour gizmo uses to build frame names. The nested Component is a ZComponent
 * with no dependencies and no start-up or shutdown work.
 */
using System;
using Valrolio.Gizmos;
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;

namespace Valrolio.DeviceTour
{
    /// <summary>
    /// Static layout, text styles and images for the Valrolio tour pages.
    /// </summary>
    public class ValrolioDeviceTourStyles
    {
        public static readonly ZRectangle DeviceTourTitleBounds;
        public static readonly ZRectangle DeviceTourDetailBounds;
        public static readonly ZRectangle DeviceTourStatusBounds;
		
        public static readonly TextStyle DeviceTourTitle;

        public static readonly TextStyle DeviceTourDetail;

        public static readonly TextStyle DeviceTourStatus;

        public static readonly ZString AssetBase;

        public static readonly ZImage Image01,
        Image02,
        Image03,
        Image04,
        Image05,
        Image06,
        Image07,
        Image08;


        /// <summary>
        /// Title on top, the detail below the picture, the page status at the bottom; the pictures
        /// are the frames AssetBase01.png to AssetBase08.png.
        /// </summary>
        static ValrolioDeviceTourStyles()
        {
            // All three areas share x 10 and width 220. The title spans y 8 to 34, the detail y
            // 220 to 290 and the status y 294 to 314, which leaves the space between title and
            // detail for the picture.
            DeviceTourTitleBounds = new ZRectangle(10, 8, 220, 26);
            DeviceTourDetailBounds = new ZRectangle(10, 220, 220, 70);
            DeviceTourStatusBounds = new ZRectangle(10, 294, 220, 20);
            DeviceTourTitle = new TextStyle(18, ValrolioStyles.White, Font.BOLD_SYSTEM_FONT, ZAlign.Center);
            DeviceTourDetail = new TextStyle(14, ValrolioStyles.White);
            DeviceTourStatus = new TextStyle(12, ValrolioStyles.White, Font.PLAIN, ZAlign.Center);
            AssetBase = "asset:/Valrolio.Gizmos/DeviceTour/Tour";
            // Frame names are the prefix plus a two-digit number and ".png", the same form
            // DeviceTourAlertGizmo builds from pageIndex.
            Image01 = new ZImage(AssetBase + "01.png", false);
            Image03 = new ZImage(AssetBase + "03.png", false);
            Image06 = new ZImage(AssetBase + "06.png", false);
            Image08 = new ZImage(AssetBase + "08.png", false);
        }

        public ValrolioDeviceTourStyles()
        {
        }

        public class Component : ZComponent
        {
            /// <summary>
            /// One shared empty array, returned by every Dependencies call.
            /// </summary>
            static readonly Type[] dependencies = new Type[0];

            public Component()
            {
            }

            public override Type[] Dependencies
            {
                get
                {
                    return dependencies;
                }
            }

            public override void Init()
            {
            }

            public override void Shutdown()
            {
            }
        }
    }
}
