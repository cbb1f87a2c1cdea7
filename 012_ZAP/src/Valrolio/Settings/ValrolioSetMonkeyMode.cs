/*
 * Monkey-mode switch that leaves the monkey free across apps, starting from a request for
 * "Valrolio.LibraryBrowser".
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
	public class ValrolioSetMonkeyMode : SetMonkeyMode
	{
		
		public ValrolioSetMonkeyMode()
		{
			// Null leaves the monkey unpinned, unlike the other monkey-mode nodes.
			singleAppName = null;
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
