/*
 * Builds the application shell. Start creates the ValrolioZaplet gizmo and attaches it to the root
 * view before the base start. CreatePageStackGizmo reads that gizmo's titleBar, so it needs the
 * gizmo to exist already. Pages live in a ValrolioPageStackGizmo, transitions use the shared
 * PageTransitions instance, and drawer tabs come from ValrolioDrawerTabsGizmo.
 */
using ZAP.Gizmos;
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Network;
using ZAPlet.Utils;

namespace Valrolio.ZAPlet.Utils
{
	/// <summary>
	/// ValrolioZAPlet class.
	/// </summary>
	public class ValrolioZAPlet : DrawersZAPlet
	{
		#region Constructor

		/// <summary>
		/// ValrolioZAPlet()
		/// </summary>
		public ValrolioZAPlet (ZString startPage) : base(startPage)
		{
		
		}

        public ValrolioZAPlet(PageGizmo startPage)
            : base(startPage)
        {
            // Only this constructor turns on home-key handling; the ZString one leaves the base
            // setting.
            this.ShouldHandleHomeKey = true;
        }
		#endregion 
		
		#region Public Overrides
		
		/// <summary>
		/// Start()
		/// </summary>
		public override void Start (params object [] args)
		{
			zapletGizmo = (Valrolio.Gizmos.PELVAVEL.ValrolioZaplet) CreateZAPletGizmo();
			
			if (zapletGizmo != null)
			{
				zapletGizmo.AttachTo(ZView.RootView);
			}
			
			base.Start(args);
        }
		
		/// <summary>
		/// CreatePageStackGizmo()
		/// </summary>
		public override PageStackGizmo CreatePageStackGizmo(ZContext context, PageGizmo page)
		{
			// The stack shares the zaplet gizmo's title bar and starts with the given page pushed.
			Valrolio.Gizmos.ValrolioPageStackGizmo stack = new Valrolio.Gizmos.ValrolioPageStackGizmo(context);
			stack.TitleBar = zapletGizmo.titleBar;
			stack.Push(page);
			
			return stack;
		}
		
		/// <summary>
		/// CreatePageTransitions()
		/// </summary>
		protected override IPageTransitions CreatePageTransitions ()
		{
			// do nothing, no animation for now
			return PageTransitions.Instance;
		}
		
		/// <summary>
		/// CreateZAPletGizmo()
		/// </summary>
		protected Gizmo CreateZAPletGizmo ()
		{
			return new Valrolio.Gizmos.PELVAVEL.ValrolioZaplet ();
		}

		/// <summary>
		/// CreateDrawerTabsGizmo()
		/// </summary>
		protected override DrawerTabsGizmo CreateDrawerTabsGizmo ()
		{
			// Also kept in drawerTabsGizmo, so the created tabs stay reachable from this zaplet.
			drawerTabsGizmo = new Valrolio.Gizmos.ValrolioDrawerTabsGizmo();
			return drawerTabsGizmo;
		}

		#endregion
		
		#region Public Members
		
		public Valrolio.Gizmos.PELVAVEL.ValrolioZaplet zapletGizmo;		
		public Valrolio.Gizmos.ValrolioDrawerTabsGizmo drawerTabsGizmo;
		
		#endregion

	}
}
