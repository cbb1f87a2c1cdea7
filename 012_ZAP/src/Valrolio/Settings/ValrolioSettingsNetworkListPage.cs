/*
 * Network list page built from a switching gizmo with two full-screen bodies: a default body
 * holding a scrolling list of icon rows, and an alternate body holding a detail text. The page
 * reads its List and Detail from the switcher's default body. Selecting any row asks
 * ValrolioSettingsNavigation to push a ValrolioSettingsTextPage.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.Network;

using Products.Settings;

using Valrolio;
using Valrolio.Gizmos;


namespace Valrolio.Settings
{
	public class ValrolioSettingsNetworkListPage : ValrolioSettingsPageGizmo
	{
		public readonly SettingsSwitchingGizmo_0 theSwitcher;
		public ValrolioSettingsNetworkListPage()
		{
			theSwitcher = new global::Valrolio.Settings.ValrolioSettingsNetworkListPage.SettingsSwitchingGizmo_0();
			Title2 = PageTitle;
			Switcher = theSwitcher;
			// Switcher must be assigned first, because List and Detail are read through its
			// DefaultGizmo, which is the list body here.
			List = Switcher.DefaultGizmo.List;
			Detail = Switcher.DefaultGizmo.Detail;
			theSwitcher.AttachTo(this);
		}
		public sealed class SettingsSwitchingGizmo_0 : SettingsSwitchingGizmo
		{
			public readonly SettingsBodyGizmo_1 theDefaultGizmo;
			public readonly SettingsBodyGizmo_2 theAltGizmo;
			public SettingsSwitchingGizmo_0()
			{
				// Both bodies are created and attached together; which one shows is left to
				// SettingsSwitchingGizmo.
				theDefaultGizmo = new global::Valrolio.Settings.ValrolioSettingsNetworkListPage.SettingsBodyGizmo_1();
				theAltGizmo = new global::Valrolio.Settings.ValrolioSettingsNetworkListPage.SettingsBodyGizmo_2();
				Bounds = ValrolioStyles.FullScreen;
				DefaultGizmo = theDefaultGizmo;
				AltGizmo = theAltGizmo;
				theDefaultGizmo.AttachTo(this);
				theAltGizmo.AttachTo(this);
			}
		}
		public sealed class SettingsBodyGizmo_1 : SettingsBodyGizmo
		{
			public readonly SettingsDataListGizmo_3 theList;
			public readonly ValrolioScrollbarGizmo theScroller;
			public SettingsBodyGizmo_1()
			{
				theList = new global::Valrolio.Settings.ValrolioSettingsNetworkListPage.SettingsDataListGizmo_3();
				theScroller = new global::Valrolio.Gizmos.ValrolioScrollbarGizmo();
				Bounds = ValrolioStyles.FullScreen;
				// Only List is set on this body; the detail text lives on the alternate body.
				List = theList;
				theList.Init_SettingsDataListGizmo_3(theScroller);
				theList.AttachTo(this);
				theScroller.AttachTo(this);
			}
		}
		public sealed class SettingsBodyGizmo_2 : SettingsBodyGizmo
		{
			public readonly TextGizmo theDetail;
			public SettingsBodyGizmo_2()
			{
				theDetail = new global::ZAP.Gizmos.TextGizmo();
				Bounds = ValrolioStyles.FullScreen;
				Detail = theDetail;
				theDetail.Bounds = ValrolioSettingsStyles.DetailBounds;
				theDetail.Style = ValrolioSettingsStyles.DetailStyle;
				theDetail.AttachTo(this);
			}
		}
		public sealed class SettingsDataListGizmo_3 : SettingsDataListGizmo
		{
			public SettingsDataListGizmo_3()
			{
				OnCreateItem += new ZAP.Gizmos.BaseDataListGizmo.CreateItemDelegate(CreateItemHandler_0);
			}
			internal void Init_SettingsDataListGizmo_3(ValrolioScrollbarGizmo theScroller)
			{
				this.theScroller = theScroller;
				Scrollbar = theScroller;
				// Besides the scrollbar, this sets the list's bounds, row height and highlight
				// image from ValrolioStyles, and sets ScrollingItem to Selection.
				Bounds = ValrolioStyles.ListBounds;
				LineHeight = ValrolioStyles.ListItemHeight;
				SelectionImage = ValrolioStyles.ListHilite;
				ScrollingItem = global::ZAP.Gizmos.ScrollingItems.Selection;
			}
			/// <summary>
			/// The chosen item is not passed along; the call only names the
			/// ValrolioSettingsTextPage type to push.
			/// </summary>
			public override void HandleSelect()
			{
				ValrolioSettingsNavigation.Instance.PushSettingsTextPage(typeof(ValrolioSettingsTextPage));
			}
			private ValrolioScrollbarGizmo theScroller;
			private DataItemGizmo CreateItemHandler_0(ZAP.Core.IZDataItem item)
			{
				// Every item gets the same row type, so every model in this list must be a
				// SettingsIconDataItem.
				return new global::Valrolio.Settings.ValrolioSettingsNetworkListPage.DataItemGizmo_4();
			}
		}
		public sealed class DataItemGizmo_4 : DataItemGizmo
		{
			private readonly ImageGizmo _g07;
			private readonly TwoStringGizmo _g08;
			public DataItemGizmo_4()
			{
				// Same row geometry as the navigation list: a 580 by 49 background, a divider at y
				// 49, an icon at x 16, and two text lines inside a 484-wide area starting at x 77.
				ColorGizmo background = new global::ZAP.Gizmos.ColorGizmo();
				background.Color = (uint)ZColors.White;
				background.Bounds = _z11;
				background.Transparency = 0;
				ColorGizmo divider = new global::ZAP.Gizmos.ColorGizmo();
				divider.Color = (uint)ZColors.White;
				divider.Bounds = _z12;
				ImageGizmo iconGizmo = _g07 = new global::ZAP.Gizmos.ImageGizmo();
				iconGizmo.Bounds = _z13;
				iconGizmo.Align = ZAlign.Center;
				TwoStringGizmo textGizmo = _g08 = new global::ZAP.Gizmos.TwoStringGizmo();
				textGizmo.Bounds = _z14;
				textGizmo.Line1Bounds = _z15;
				textGizmo.Line2Bounds = _z16;
				background.AttachTo(this);
				divider.AttachTo(this);
				iconGizmo.AttachTo(this);
				textGizmo.AttachTo(this);
			}
			public override void HandleModelUpdate()
			{
				SettingsIconDataItem info = (SettingsIconDataItem)Model;
				_g07.Image = info.Icon;
				_g08.Line1Text = info.Label;
				_g08.Line1Style = ValrolioStyles.ListItemTitle;
				// The status line is always blank here; only the icon and label come from the
				// item.
				_g08.Line2Text = ZStrings.Empty;
				_g08.Line2Style = ValrolioStyles.ListItemStatus;
			}
		}
		/// <summary>
		/// These rectangles repeat the values in ValrolioSettingsNavPage, so a layout change there
		/// needs the same change here.
		/// </summary>
		private static readonly ZRectangle _z11 = new ZRectangle(0, 0, 580, 49);
		private static readonly ZRectangle _z12 = new ZRectangle(0, 49, 580, 1);
		private static readonly ZRectangle _z13 = new ZRectangle(16, 0, 47, 49);
		private static readonly ZRectangle _z14 = new ZRectangle(77, 0, 484, 49);
		private static readonly ZRectangle _z15 = new ZRectangle(0, 2, 484, 30);
		private static readonly ZRectangle _z16 = new ZRectangle(0, 31, 484, 15);
	}
}
