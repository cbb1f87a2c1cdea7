using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.Network;
using ZAP.Utils;
using Products.Settings;

using Valrolio.Toolbox;

namespace Valrolio.Settings
{
	/// <summary>
	/// Production node that launches the Mirror applet.
	/// </summary>
	public class ValrolioSetMirrorLaunch : SettingsNode
	{
		public ValrolioSetMirrorLaunch() : base()
		{
		}
		
		public override void NodeActivated()
		{
			// Do not allow the device to go to sleep when launching
			// this mode from production settings (don't want people to get stuck in this simple app).
			
			PowerManagement.Instance.BacklightLevel = 100;
			// Dim timeout of 24 hours (1000*60*60*24 ms) with full backlight keeps the screen
			// awake.
			PowerManagement.Instance.BacklightDimTimeout = 1000 * 60 * 60 * 24;
			
			ZAPManager.Instance.RootContext.PostEvent( new ZAppletRequestEvent("Mirror") );
		}
	}
}
