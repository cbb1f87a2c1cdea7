/*
 * Shows a short list of mutually exclusive settings choices, without a scrollbar, below a detail
 * text. Each row is a DataItemGizmo_0 holding a white strip and a checkbox item. On update, the
 * checkbox follows the choice's Selected flag and its text shows the choice's label.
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
	/// A page for displaying and changing a single mutually exclusive
	/// settings choice item.
	/// </summary>
	public class ValrolioSettingsChoiceShortPage : ValrolioSettingsPageGizmo
	{
		public readonly TextGizmo            theDetail = new TextGizmo();
		public readonly Products.Settings.SettingsChoicesGizmo theList   = new Products.Settings.SettingsChoicesGizmo();
		private static readonly ZRectangle   _z05 = new ZRectangle(   0,  2, 472, 88);
		public ValrolioSettingsChoiceShortPage()
		{
			theList.OnCreateItem += CreateItemHandler_0;

			Title2              = PageTitle;
			Detail              = theDetail;
			List                = theList;

			theDetail.Bounds     = ValrolioSettingsStyles.DetailBounds;
			theDetail.Style      = ValrolioSettingsStyles.DetailStyle;
			theList.Bounds       = ValrolioSettingsStyles.ShortItemListBounds;
			theList.LineHeight   = ValrolioSettingsStyles.ShortItemListLineHeight;
			theList.SelectionImage = ValrolioSettingsStyles.ShortItemListSelectionImage;

			theDetail.AttachTo(this);
			theList.AttachTo(this);
		}

		private DataItemGizmo CreateItemHandler_0(IZDataItem item)
		{
			DataItemGizmo         giz = new DataItemGizmo_0();
			return giz;
		}

		public sealed class DataItemGizmo_0 : DataItemGizmo
		{
			/// <summary>
			/// Checkbox row gizmo; the constructor turns off its Tristate CrossFade.
			/// </summary>
			private readonly ValrolioSettingsCheckboxItemGizmo _g03  = new ValrolioSettingsCheckboxItemGizmo();
			public DataItemGizmo_0()
			{
				ColorGizmo                 tape = new ColorGizmo();
				tape.Color               = (uint)ZColors.White;
				tape.Bounds              = ValrolioSettingsChoiceShortPage._z05;
				_g03.Tristate.CrossFade  = false;
				tape.AttachTo(this);
				_g03.AttachTo(this);
			}

			public override void HandleModelUpdate()
			{
				// The model must be a SettingsChoice. Tristate.Enabled mirrors its Selected flag,
				// and the base HandleModelUpdate is not called.
				Products.Settings.SettingsChoice i   = (Products.Settings.SettingsChoice)model;
				_g03.Tristate.Enabled                  = i.Selected;
				_g03.Text1.Text                        = i.Label;
			}
		}
	}
}
