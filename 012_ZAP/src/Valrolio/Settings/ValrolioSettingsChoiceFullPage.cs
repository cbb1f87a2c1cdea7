/*
 * Shows a full-screen, scrollable list of mutually exclusive settings choices. The page hands its
 * title and list to the base class's Title2 and List slots. The list builds one DataItemGizmo_0
 * per choice, and on each model update that row shows the choice's icon and label.
 */
using ZAP;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;

using Valrolio.Gizmos;

namespace Valrolio.Settings
{
	//--------------------------------------------------------------------
	/// <summary>
	/// A page for switching between a series of mutually
	/// exclusive settings choice items (drop box).
	/// </summary>
	public class ValrolioSettingsChoiceFullPage : ValrolioSettingsPageGizmo
	{
		public readonly Products.Settings.SettingsChoicesGizmo  theList    = new Products.Settings.SettingsChoicesGizmo();
		public readonly ValrolioScrollbarGizmo theScroller = new ValrolioScrollbarGizmo();
		private static readonly ZRectangle    _z07 = new ZRectangle(   2,  2, 472, 88);
		private static readonly ZRectangle    _z08 = new ZRectangle(   0,  2, 472, 88);
		private static readonly ZRectangle    _z09 = new ZRectangle(  42, 44,  76, 80);
		private static readonly ZRectangle    _z10 = new ZRectangle( 132, 30, 350, 20);
		public ValrolioSettingsChoiceFullPage()
		{
			// Every row, whatever its item, is a new DataItemGizmo_0.
			theList.OnCreateItem += CreateItemHandler_0;

			Title2               = PageTitle;
			List                 = theList;

			theList.Scrollbar    = theScroller;
			theList.Bounds       = ValrolioStyles.ListBounds;
			theList.LineHeight   = ValrolioStyles.ListItemHeight;
			theList.SelectionImage = ValrolioStyles.ListHilite;
			theList.ScrollingItem  = ScrollingItems.Selection;

			theList.AttachTo(this);
			theScroller.AttachTo(this);
		}

		private DataItemGizmo CreateItemHandler_0(IZDataItem item)
		{
			DataItemGizmo         giz = new DataItemGizmo_0();
			return giz;
		}

		public sealed class DataItemGizmo_0 : DataItemGizmo
		{
			private readonly ImageGizmo   _g03    = new ImageGizmo();
			private readonly TextGizmo    _g04    = new TextGizmo();
			public DataItemGizmo_0()
			{
				ColorGizmo                 green  = new ColorGizmo();
				ColorGizmo                 overlay = new ColorGizmo();
				green.Color              = (uint)ZColors.White;
				// The nested row class reads the page's private static rectangles, qualified with
				// the outer class name.
				green.Bounds             = ValrolioSettingsChoiceFullPage._z07;
				// This white strip at 2,2 has Transparency 0; the second white strip has the same
				// 472×88 size but sits at x 0.
				green.Transparency       = 0;
				overlay.Color            = (uint)ZColors.White;
				overlay.Bounds           = ValrolioSettingsChoiceFullPage._z08;
				_g03.Bounds              = ValrolioSettingsChoiceFullPage._z09;
				_g03.Align               = ZAlign.Center;
				_g04.Bounds              = ValrolioSettingsChoiceFullPage._z10;
				_g04.Align               = ZAlign.Left | ZAlign.Center | ZAlign.Wrap;
				_g04.Color               = 4278203238u;
				_g04.Size                = 15;
				green.AttachTo(this);
				overlay.AttachTo(this);
				_g03.AttachTo(this);
				_g04.AttachTo(this);
			}

			public override void HandleModelUpdate()
			{
				// The model must be a SettingsChoice. Icon and label are refreshed from it on each
				// update, and the base HandleModelUpdate is not called.
				Products.Settings.SettingsChoice i   = (Products.Settings.SettingsChoice)model;
				_g03.Image                             = i.Icon;
				_g04.Text                              = i.Label;
			}
		}
	}
}
