using Valrolio.MediaConductor;
using Valrolio.Toolbox;
using Products.ApplicationCommon;
using Products.Settings;
using ZAP.Core;
using ZAP.FXUtils;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Network;
using ZAP.Sounds;
using ZAP.Core.Xml;
using ZAP.MediaUtils;
using ZAP.Utils;
using ZAP.XmlUtils;

namespace Valrolio.Settings
{
	/// <summary>
	/// Automated UI testing across all apps, starting in the library browser.
	/// </summary>
	public class ValrolioSetMonkeyMode : SetMonkeyMode
	{
		
		public ValrolioSetMonkeyMode()
		{
			// Null clears any single-app limit left by another monkey node.
			ZUIMonkey.Instance.SingleAppName = null;
		}
		
		public override ZString LibraryAppName
		{
			get
			{ 
				return new ZString("Valrolio.LibraryBrowser");
			}
		}
		
	}
}
