/*
 * Two pop-up alerts built on AlertGizmo are defined here. One lists choices taken from its
 * PropertyAlertArgs model. The other shows the text from its MessageAlertArgs model above a fixed
 * one-row list holding an OK entry. Each alert keeps a reference to itself and hands it to every
 * row gizmo its list creates through OnCreateItem. Selecting a row asks ZAlertManager to dismiss
 * the owning alert's model with ZAlertResult.OK and the row's label, so the caller gets the picked
 * entry.
 */
using ZAP;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Utils;
using ZAP.Core;
using ZAP.MediaProvider;
using ZAP.MediaUtils;

using DataBrowser;

namespace PELVAVEL
{
	public class PropertyAlert : AlertGizmo
	{
		/// <summary>
		/// Set to this in the constructor and passed to each row, so a row can reach the alert's
		/// Model when it is selected.
		/// </summary>
		private readonly PropertyAlert Alert;

		/// <summary>
		/// Row gizmo for one choice; the list builds one per item through CreateItemHandler_0.
		/// </summary>
		internal sealed class DataItemGizmo_0 : ZAP.Gizmos.DataItemGizmo
		{
			private PropertyAlert Alert;
			private readonly ZAP.Gizmos.TextGizmo _labelText;

			internal DataItemGizmo_0(PropertyAlert Alert)
			{
				this.Alert = Alert;
				_labelText = new ZAP.Gizmos.TextGizmo();


				// Create all of the child gizmos
				_labelText.Bounds = new ZRectangle(0, 0, 628, 30);
				_labelText.Style = DataBrowserStyles.AlertItemStyle;


				// Attach child gizmos to their parents
				_labelText.AttachTo(this);
			}

			public override void HandleModelUpdate()
			{
				// The cast throws InvalidCastException if the list supplies a model that is not a
				// ZDataItem.
				ZDataItem opt = (ZDataItem)model;
				_labelText.Text = opt.Label;
			}

			public override void HandleSelect()
			{
				// Dismisses using the alert's own model (the PropertyAlertArgs), not the row's,
				// and reports the row label as the chosen value.
				ZAlertManager.Instance.DismissAlert(Alert.Model, ZAlertResult.OK, Model.Label);
			}
		}  // end of DataItemGizmo_0


		internal readonly ZAP.Gizmos.DataListGizmo List;
		private static readonly ZAP.Core.ZString IconAssetName = "resource://PELVAVEL.Resources/PELVAVEL_UI_Icons_Chapters_48x.png";

		public PropertyAlert()
		{
			Alert = this;

			// Create all of the child gizmos
			ZAP.Gizmos.ImageGizmo icon = new ZAP.Gizmos.ImageGizmo();
			ZAP.Gizmos.TextGizmo header = new ZAP.Gizmos.TextGizmo();
			List = new ZAP.Gizmos.DataListGizmo();
			// Every row the list creates comes from CreateItemHandler_0, which builds a
			// DataItemGizmo_0 bound to this alert.
			List.OnCreateItem += new BaseDataListGizmo.CreateItemDelegate(CreateItemHandler_0);

			Bounds = new ZRectangle(656, 8, 656, 432);
			Timeout = 20000;
			icon.Bounds = new ZRectangle(0, 45, 48, 30);
			icon.AssetName = IconAssetName;
			icon.Align = ZAlign.Right | ZAlign.Bottom;
			header.Bounds = new ZRectangle(96, 40, 544, 40);
			header.Text = DataBrowserStrings.SelectProperty;
			header.Style = DataBrowserStyles.AlertHeaderStyle;
			List.Bounds = new ZRectangle(8, 88, 640, 338);
			List.LineHeight = 30;


			// Attach child gizmos to their parents
			icon.AttachTo(this);
			header.AttachTo(this);
			List.AttachTo(this);
		}

		public override void HandleModelUpdate()
		{
			PropertyAlertArgs args = (PropertyAlertArgs)model;
			// Each update swaps in the new Props list, so the rows follow the latest args;
			// base.HandleModelUpdate runs only after the list has its model.
			List.Model = args.Props;
			base.HandleModelUpdate();
		}

		/// <summary>
		/// The item is not read here; each row reads its label from its own model in
		/// HandleModelUpdate.
		/// </summary>
		private ZAP.Gizmos.DataItemGizmo CreateItemHandler_0(IZDataItem item)
		{
			return new DataItemGizmo_0(Alert);
		}
	}  // end of PropertyAlert



	public class MessageAlert : AlertGizmo
	{
		private readonly MessageAlert Alert;
		private readonly ZAP.Gizmos.TextGizmo _messageText;

		internal sealed class DataItemGizmo_0 : ZAP.Gizmos.DataItemGizmo
		{
			private MessageAlert Alert;
			private readonly ZAP.Gizmos.TextGizmo _labelText;

			internal DataItemGizmo_0(MessageAlert Alert)
			{
				this.Alert = Alert;
				_labelText = new ZAP.Gizmos.TextGizmo();


				// Create all of the child gizmos
				_labelText.Bounds = new ZRectangle(0, 0, 628, 30);
				_labelText.Style = DataBrowserStyles.AlertItemStyle;


				// Attach child gizmos to their parents
				_labelText.AttachTo(this);
			}

			public override void HandleModelUpdate()
			{
				ZDataItem okButton = (ZDataItem)model;
				_labelText.Text = okButton.Label;
			}

			public override void HandleSelect()
			{
				ZAlertManager.Instance.DismissAlert(this.Alert.Model, ZAlertResult.OK, Model.Label);
			}
		}

		internal readonly ZAP.Gizmos.DataListGizmo List;
		private static readonly ZAP.Core.ZString IconAssetName = "resource://PELVAVEL.Resources/PELVAVEL_UI_Icons_Chapters_48x.png";
		/// <summary>
		/// Label of the single list entry; this text is what DismissAlert reports when the message
		/// is acknowledged.
		/// </summary>
		private static readonly ZAP.Core.ZString OkLabel = "OK";

		public MessageAlert()
		{
			Alert = this;

			// Create all of the child gizmos
			ZAP.Gizmos.ImageGizmo icon = new ZAP.Gizmos.ImageGizmo();
			ZAP.Gizmos.TextGizmo header = new ZAP.Gizmos.TextGizmo();
			_messageText = new ZAP.Gizmos.TextGizmo();
			List = new ZAP.Gizmos.DataListGizmo();
			List.OnCreateItem += new BaseDataListGizmo.CreateItemDelegate(CreateItemHandler_0);

			Bounds = new ZRectangle(116, 75, 408, 306);
			Timeout = 10000;
			icon.Bounds = new ZRectangle(0, 45, 48, 30);
			icon.AssetName = IconAssetName;
			icon.Align = ZAlign.Right | ZAlign.Bottom;
			header.Bounds = new ZRectangle(96, 40, 296, 40);
			header.Text = DataBrowserStrings.Message;
			header.Style = DataBrowserStyles.AlertHeaderStyle;
			_messageText.Bounds = new ZRectangle(96, 80, 296, 30);
			_messageText.Style = DataBrowserStyles.MessageStyle;
			// The list starts at y 196 and is 102 high, ending at 298, 8 short of the alert's 306
			// height; that fits three 30-high lines.
			List.Bounds = new ZRectangle(8, 196, 392, 102);
			List.LineHeight = 30;


			// Create a data list for the OK button
			ZDataListArray buttonList = new ZAP.Core.ZDataListArray();
			ZDataItem okButton = new ZAP.Core.ZDataItem();
			okButton.Label = OkLabel;
			buttonList.Add(okButton);
			List.Model = buttonList;

			// Attach child gizmos to their parents
			icon.AttachTo(this);
			header.AttachTo(this);
			_messageText.AttachTo(this);
			List.AttachTo(this);
		}

		public override void HandleModelUpdate()
		{
			// The cast throws InvalidCastException if the model is not a MessageAlertArgs.
			MessageAlertArgs args = (MessageAlertArgs)model;
			_messageText.Text = args.Text;

			base.HandleModelUpdate();
		}

		private ZAP.Gizmos.DataItemGizmo CreateItemHandler_0(IZDataItem item)
		{
			return new DataItemGizmo_0(Alert);
		}
	}  // end of MessageAlert
}
