/*
 * Plain settings node whose only behaviour is showing the debug list icon.
 */
using ZAP.Core;
using ZAP.Graphics;
using Products.Settings;


namespace Valrolio.Settings
{
	public class ValrolioSettingsNodeDebug : SettingsNode
	{
		public ValrolioSettingsNodeDebug()
		{
			Icon = ValrolioSettingsStyles.DebugListIcon;
		}
	}
}
