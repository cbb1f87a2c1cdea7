/*
 * Monkey-mode switch that pins the monkey to "Valrolio.MediaBrowser" and requests the same applet
 * whenever it is toggled.
 */
using Valrolio.MediaConductor;
using Valrolio.Toolbox;
using Products.Settings;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Network;
using ZAP.Sounds;
using ZAP.MediaUtils;
using ZAP.Utils;

namespace Valrolio.Settings
{
	public class ValrolioSetMediaBrowserMonkeyMode : SetMonkeyMode
	{
		public ValrolioSetMediaBrowserMonkeyMode()
		{
			// Must match LibraryAppName below for the requested applet and the pinned app to
			// agree.
			singleAppName = "Valrolio.MediaBrowser";
		}
		
		public override ZString LibraryAppName
		{
			get
			{ 
				return new ZString("Valrolio.MediaBrowser");
			}
		}
		
	}
}
