/*
 * Builds a 240 by 19 strip holding a left and a right tab, which ValrolioDrawerTabsGizmo reaches
 * through TabLeft and TabRight to show, hide and handle button presses.
 */
using ZAP.Gizmos;
using ZAP.Core;
using ZAP.Graphics;

using Products.Gizmos;

namespace Valrolio.Gizmos.PELVAVEL
{   
    public class ValrolioDrawerTabs : DrawerTabsGizmo
    {
        #region Member variables

        public readonly ValrolioDrawerTabLeft TabLeft;
        public readonly ValrolioDrawerTabRight TabRight;

        #endregion

        #region Initialize and clean up

        public ValrolioDrawerTabs() : base()
        {
            TabLeft   = new ValrolioDrawerTabLeft();
            TabRight  = new ValrolioDrawerTabRight();

            Bounds = new ZRectangle(0, 0, 240, 19);

			// Both tabs start hidden, so the not-visible check in ShowTab lets the first call
			// animate them in.
			TabLeft.Visible    = false;
			TabRight.Visible   = false;

			TabLeft.AttachTo (this);
            TabRight.AttachTo(this);
        }
        #endregion 
    }
}
