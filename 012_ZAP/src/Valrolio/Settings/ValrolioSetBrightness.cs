using System;
using ZAP.Core;
using Products.Settings;

namespace Valrolio.Settings
{
	public class ValrolioSetBrightness : ValrolioSettingsNodeRangeWS
	{
		// Keep the Minimum brightness value at 5% so that the menus
		// are always visible.
		public ValrolioSetBrightness()
		{
		    // Keeps the backlight from being set so low that the menus cannot be seen.
		    Range.Min = 5;
		}

		public override int Value
		{
			// The stored level is unsigned; the casts carry it through the int-based range node
			// unchanged for values within range.
			get { return (int)Valrolio.Toolbox.PowerManagement.Instance.BacklightLevelUserSelected; }
			set { Valrolio.Toolbox.PowerManagement.Instance.BacklightLevelUserSelected = (uint)value; }
		}
	}
}
