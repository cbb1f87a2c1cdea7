/*
 * Monkey-mode switch that pins the monkey to "Valrolio.Community" and requests the same applet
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
	public class ValrolioSetFriendsMonkeyMode : SetMonkeyMode
	{
		public ValrolioSetFriendsMonkeyMode()
		{
			// Relies on ZString's implicit conversion from a string literal.
			singleAppName = "Valrolio.Community";
		}
		
		public override ZString LibraryAppName
		{
			get
			{ 
				return new ZString("Valrolio.Community");
			}
		}
		
	}
}
