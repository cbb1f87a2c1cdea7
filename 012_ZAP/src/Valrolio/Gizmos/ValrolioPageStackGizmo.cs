/*
 * Page stack that also carries a TitleBarGizmo. ValrolioDataListPageGizmo casts its PageStack to
 * this type and, when TitleBar is set, writes its page title into it on activation.
 */
using ZAP.Core;
using ZAP.Gizmos;

namespace Valrolio.Gizmos
{
    public class ValrolioPageStackGizmo : PageStackGizmo
    {
        TitleBarGizmo titleBar;
		
        static readonly ZString sTitleBar = "TitleBar";
        public TitleBarGizmo TitleBar
        {
            get
            {
                return titleBar;
            }
            set
            {
                titleBar = value;
            }
        }

        public ValrolioPageStackGizmo(ZContext context) : base(context)
        {
        }
    }
}
