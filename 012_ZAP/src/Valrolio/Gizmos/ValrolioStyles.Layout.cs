using ZAP.AssetManager;
using ZAP.Core;
using ZAP.Graphics;

using Products.Gizmos;

namespace Valrolio.Gizmos
{
	/// <summary>
	/// Layout constants and asset names of the styles.
	/// </summary>
	public partial class ValrolioStyles
	{
		//
		// List rows of the main pages: two rows of ListItemHeight, an icon square on the left and
		// title and status lines beside it (the text lines are relative to ListItemTextBounds).
		//
		public static readonly ZRectangle ListItemBackgroundBounds = new ZRectangle(0, 0, 237, 46);
		public static readonly ZRectangle ListItemIconBounds       = new ZRectangle(0, 0, 46, 46);
		public static readonly ZRectangle ListItemIconImageBounds  = new ZRectangle(3, 3, 40, 40);
		public static readonly ZRectangle ListItemTextBounds       = new ZRectangle(50, 0, 180, 46);
		public static readonly ZRectangle ListItemTitleBounds      = new ZRectangle(0, 2, 180, 23);
		public static readonly ZRectangle ListItemStatusBounds     = new ZRectangle(0, 25, 180, 18);

		//
		// Battery meter at the right end of the header: the level bar, then the 10x10 spot the
		// charging, not-charging and low indicators share.
		//
		public static readonly ZRectangle BatteryMeterBounds       = new ZRectangle(208, 2, 30, 10);
		public static readonly ZRectangle BatteryLevelBounds       = new ZRectangle(0, 0, 20, 10);
		public static readonly ZRectangle BatteryIndicatorBounds   = new ZRectangle(20, 0, 10, 10);

		/// <summary>
		/// Extra drop of the list below an entry field; 0 keeps it right below the field.
		/// </summary>
		public static readonly int SetListOffset = 0;

		public static readonly uint Grey1 = 0xFF808080;

		//
		// Search keyboard: letters, space and digits, and the image of the selected key.
		//
		public static readonly ZString KeyboardAssetName          = KeyboardGizmo.KEYBOARD_AB0;
		public static readonly ZString KeyboardSelectionAssetName = "KeyboardSelection.png";

		/// <summary>
		/// Folder under dir of the shared skin files with the given extension, "png/" for ".png";
		/// localized files sit in the folder of the device locale, like the sounds ("sound_en-US").
		/// </summary>
		public static ZString BuildSharedDirPath(ZString dir, ZString extension, bool localized)
		{
			ZString folder = extension.Substring(1);
			if (localized)
			{
				folder = folder + "_" + ZLocale.Instance.Locale;
			}
			return dir + FileStructure.DeviceFileSeparator + folder + FileStructure.DeviceFileSeparator;
		}
	}
}
