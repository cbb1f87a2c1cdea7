using Valrolio.Gizmos;
using Valrolio.Toolbox;
using Products.Settings;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Network;
using ZAP.Sounds;
using ZAP.Utils;

namespace Valrolio.Settings
{
	/// <summary>
	/// Singleton that builds the settings tree from ValrolioSettingsModel and sets the title bar
	/// text.
	/// </summary>
	public class ValrolioSettingsNavigation : SettingsNavigation
	{
		private ZDataListArray navModel;

		public ValrolioSettingsNavigation() : base()
		{
		
		}

		public override ZDataListArray NavModel
		{
			get
			{
				// Built lazily once; setting NavModel to null forces a rebuild on next access.
				if (navModel == null) {
				    long alpha = ZAnimation.Now;				
					navModel = (ZDataListArray)(new ValrolioSettingsModel().Model);
					
					ZDataListArray zd = InflateNodes(navModel);
					
					// If inflation returns null the uninflated model is kept.
					if (zd != null) {
						navModel = zd;
					}
		
				}
				
				return navModel;				
			}
			
			set{
				navModel = value;
			}
		}
		
		/// <summary>
		/// Hides the base Instance so a first access creates the Valrolio subclass.
		/// </summary>
		public new static SettingsNavigation Instance
		{
			get
			{
				if (instance == null) {
				    long alpha = ZAnimation.Now;				
					instance = new ValrolioSettingsNavigation();
				}
				
				return instance;
			}
			
		}		
		
		override protected void 	SetAppTitle(ZString title)
		{
			ValrolioPageStackGizmo pageStack = PageStack as ValrolioPageStackGizmo;
			// Title is only written when the page stack is the Valrolio type with a title bar that
			// already has a title.
			if ((title!=null) && (pageStack != null) && (pageStack.TitleBar != null) && (pageStack.TitleBar.Title != null)) {
				pageStack.TitleBar.Title = title;
			}   	
		}
		
		/// <summary>
		/// Clears the page stack and model before releasing the singleton, so a later Instance
		/// starts fresh.
		/// </summary>
		new public static void Dismiss()
		{
			Instance.PageStack = null;
			Instance.NavModel = null;
			ReleaseInstance();
		}
		
	}
}
