/*
 * Settings navigation page: a scrolling list of settings nodes under the title "Settings". A
 * handler builds each row per item: a two-line row with icon, label and status for items that
 * provide status, and a one-line row with icon and label for the rest. Selecting a row asks
 * ValrolioSettingsNavigation to push another ValrolioSettingsNavPage for the chosen node.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.Network;

using Products.Settings;
using Valrolio.Gizmos;

namespace Valrolio.Settings
{	
	public class ValrolioSettingsNavPage : ValrolioSettingsPageGizmo
	{
		public readonly ValrolioDataListGizmo_0 theList;
		public readonly ValrolioScrollbarGizmo theScroller;
		public ValrolioSettingsNavPage()
		{
			theList = new global::Valrolio.Settings.ValrolioSettingsNavPage.ValrolioDataListGizmo_0();
			theScroller = new global::Valrolio.Gizmos.ValrolioScrollbarGizmo();
			// Title2 is pointed at the inherited PageTitle before its text is set, so the
			// "Settings" string lands on that gizmo.
			Title2 = PageTitle;
			List = theList;
			Title2.Text = _z00;
			Title = _z00;
			// The scrollbar is handed to the list before either one is attached.
			theList.Init_ValrolioDataListGizmo_0(theScroller);
			theList.AttachTo(this);
			theScroller.AttachTo(this);
		}
		public sealed class ValrolioDataListGizmo_0 : ValrolioDataListGizmo
		{
			public ValrolioDataListGizmo_0()
			{
				// The handler runs once per item, so one list can mix both row types.
				OnCreateItem += new ZAP.Gizmos.BaseDataListGizmo.CreateItemDelegate(CreateItemHandler_0);
			}
			internal void Init_ValrolioDataListGizmo_0(ValrolioScrollbarGizmo theScroller)
			{
				this.theScroller = theScroller;
				Scrollbar = theScroller;
			}
			/// <summary>
			/// Current is cast to SettingsNode, so every selectable item in this list must be one.
			/// </summary>
			public override void HandleSelect()
			{
				// Push into a NAV with node data
				ValrolioSettingsNavigation.Instance.PushSettingsNodeGateway((SettingsNode)Current, typeof(ValrolioSettingsNavPage));
			}
			private ValrolioScrollbarGizmo theScroller;
			private DataItemGizmo CreateItemHandler_0(ZAP.Core.IZDataItem item)
			{
				object candidate = item;
				// Items that implement ISettingsStatusProvider get the two-line row. Any other
				// item gets DataItemGizmo_2, whose update casts its model to SettingsNode.
				if (candidate is ISettingsStatusProvider)
				{
					return new global::Valrolio.Settings.ValrolioSettingsNavPage.DataItemGizmo_1();
				}
				else
				{
					return new global::Valrolio.Settings.ValrolioSettingsNavPage.DataItemGizmo_2();
				}
			}
		}		
		public sealed class DataItemGizmo_1 : DataItemGizmo
		{
			private readonly ImageGizmo _g05;
			private readonly TwoStringGizmo _g06;
			public DataItemGizmo_1()
			{
				// Row layout: a 580 by 49 background, a divider 1 high at y 49, an icon 47 wide at
				// x 16, and text starting at x 77.
				ColorGizmo background = new global::ZAP.Gizmos.ColorGizmo();
				background.Color = (uint)ZColors.White;
				background.Bounds = _z09;
				background.Transparency = 0;
				ColorGizmo divider = new global::ZAP.Gizmos.ColorGizmo();
				divider.Color = (uint)ZColors.White;
				divider.Bounds = _z10;
				ImageGizmo iconGizmo = _g05 = new global::ZAP.Gizmos.ImageGizmo();
				iconGizmo.Bounds = _z11;
				iconGizmo.Align = ZAlign.Center;
				TwoStringGizmo textGizmo = _g06 = new global::ZAP.Gizmos.TwoStringGizmo();
				textGizmo.Bounds = _z12;
				// The two text lines sit at y 2 (30 high) and y 31 (15 high) inside the 484-wide
				// text area.
				textGizmo.Line1Bounds = _z13;
				textGizmo.Line2Bounds = _z14;
				background.AttachTo(this);
				divider.AttachTo(this);
				iconGizmo.AttachTo(this);
				textGizmo.AttachTo(this);
			}
			public override void HandleModelUpdate()
			{
				// Icon, label and status are read through the interface, so the item need not be a
				// SettingsNode.
				ISettingsStatusProvider statusProvider = (ISettingsStatusProvider)Model;
				_g05.Image = statusProvider.Icon;
				_g06.Line1Text = statusProvider.Label;
				_g06.Line1Style = ValrolioStyles.ListItemTitle;
				_g06.Line2Text = statusProvider.Status;
				_g06.Line2Style = ValrolioStyles.ListItemStatus;
			}
		}
		public sealed class DataItemGizmo_2 : DataItemGizmo
		{
			private readonly ImageGizmo _g15;
			private readonly TextGizmo _g16;
			public DataItemGizmo_2()
			{
				ColorGizmo background = new global::ZAP.Gizmos.ColorGizmo();
				background.Color = (uint)ZColors.White;
				background.Bounds = _z09;
				background.Transparency = 0;
				ColorGizmo divider = new global::ZAP.Gizmos.ColorGizmo();
				divider.Color = (uint)ZColors.White;
				divider.Bounds = _z10;
				ImageGizmo iconGizmo = _g15 = new global::ZAP.Gizmos.ImageGizmo();
				iconGizmo.Bounds = _z11;
				iconGizmo.Align = ZAlign.Center;
				TextGizmo textGizmo = _g16 = new global::ZAP.Gizmos.TextGizmo();
				// Without a status line, the text spans from x 77 to 580 (77 + 503), the full row
				// width.
				textGizmo.Bounds = _z19;
				textGizmo.Align = ZAlign.Left | ZAlign.Center | ZAlign.Wrap;
				textGizmo.Color = 0xFF003366u;
				textGizmo.Size = 15;
				background.AttachTo(this);
				divider.AttachTo(this);
				iconGizmo.AttachTo(this);
				textGizmo.AttachTo(this);
			}
			public override void HandleModelUpdate()
			{
				SettingsNode node = (SettingsNode)Model;
				_g15.Image = node.Icon;
				_g16.Text = node.Label;
			}
		}		
		private static readonly ZString _z00 = (ZString)"Settings";
		private static readonly ZRectangle _z09 = new ZRectangle(0, 0, 580, 49);
		private static readonly ZRectangle _z10 = new ZRectangle(0, 49, 580, 1);
		private static readonly ZRectangle _z11 = new ZRectangle(16, 0, 47, 49);
		private static readonly ZRectangle _z12 = new ZRectangle(77, 0, 484, 49);
		private static readonly ZRectangle _z13 = new ZRectangle(0, 2, 484, 30);
		private static readonly ZRectangle _z14 = new ZRectangle(0, 31, 484, 15);
		private static readonly ZRectangle _z19 = new ZRectangle(77, 0, 503, 49);
	}

}
