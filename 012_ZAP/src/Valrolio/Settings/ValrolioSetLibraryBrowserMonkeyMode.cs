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
	/// Automated UI testing confined to the library browser.
	/// </summary>
	public class ValrolioSetLibraryBrowserMonkeyMode : SetMonkeyMode
	{
		
		public ValrolioSetLibraryBrowserMonkeyMode()
		{
			// Limits the monkey to the same app LibraryAppName launches.
			ZUIMonkey.Instance.SingleAppName = "Valrolio.LibraryBrowser";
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
