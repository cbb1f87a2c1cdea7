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


        public ValrolioDeviceTourStyles()
        {
        }

        /// <summary>
        /// Registered component with no dependencies and no work on start or stop.
        /// </summary>
        public class Component : ZComponent
        {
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
