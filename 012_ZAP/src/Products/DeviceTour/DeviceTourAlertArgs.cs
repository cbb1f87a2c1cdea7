/*
 * Alert arguments that carry the list of tour nodes; DeviceTourAlertGizmo reads NavModel from its
 * Model to build one page per entry.
 */
using ZAP.Core;
using ZAP.Utils;

namespace Products.DeviceTour
{

    public class DeviceTourAlertArgs : ZAlertArgs
    {
        IZDataList navModel;

        public DeviceTourAlertArgs()
        {
        }

        public IZDataList NavModel
        {
            get
            {
                return navModel;
            }
            set
            {
                navModel = value;
            }
        }

    }

}
