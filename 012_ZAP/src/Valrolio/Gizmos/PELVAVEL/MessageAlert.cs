using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using Products.Gizmos;

namespace Valrolio.Gizmos.PELVAVEL
{
	/// <summary>
	/// MessageAlert builds upon AlertGizmo to modal messages with Valrolio-specific
	/// styling - i.e. an opaque background and crisp text.
	/// </summary>
	public class MessageAlert : AlertGizmo
	{
		internal readonly ImageGizmo Background;
		internal readonly ImageGizmo Icon;
		internal readonly TextGizmo Title;
		internal readonly TextGizmo Message;
		internal readonly DataListGizmo List;

		/// <summary>
		/// Create and initialize all child gizmos.
		/// </summary>
		public MessageAlert()
		{
			Background = new ImageGizmo();
			Icon       = new ImageGizmo();
			Title      = new TextGizmo();
			Message    = new TextGizmo();
			List       = new DataListGizmo();
			List.OnCreateItem += new BaseDataListGizmo.CreateItemDelegate(this.List_OnCreateItem);

			// A 148-pixel-wide column offset 46 pixels from the screen's left edge and running its
			// full height.
			Bounds = new ZRectangle(46, 0, 148, 320);
			
			Background.AssetName = "valrolio/background_alert.png";
			Background.Bounds    = new ZRectangle(12, 41, 136, 255);

			Icon.Bounds          = new ZRectangle(52, 48, 36, 36);
			
			Title.Align          = ZAlign.Left | ZAlign.Center | ZAlign.Wrap;
			Title.Size           = 16;
			Title.Color          = 0xFF003366;
			Title.Bounds         = new ZRectangle(4, 85, 120, 24);
			Title.ShadowSize     = 0;

			Message.Align        = ZAlign.Left | ZAlign.Wrap;
			Message.Size         = 12;
			Message.Color        = 0xFF003366;
			Message.Bounds       = new ZRectangle(20, 124, 108, 200);
			Message.ShadowSize   = 0;

			// Room for seven 23-pixel lines until LayoutAlert resizes the list.
			List.Bounds          = new ZRectangle(20, 253, 108, 7*23);
			
			List.LineHeight      = 23;
			List.Selection       = "valrolio/highlight_alert.png";

			// Wire them all up
			Background.AttachTo(this);
			Icon.AttachTo(this);
			Title.AttachTo(this);
			Message.AttachTo(this);
			List.AttachTo(this);
		}

		#region ZGizmo implementation
		//<summary>
		//HandleModelUpdate is called whenever the gizmo's model is changed
		//</summary> 
        public override void HandleModelUpdate()
        {
            MessageAlertArgs args = (MessageAlertArgs) model;
            Icon.AssetName = args.IconAsset;
            Title.Text    = args.Title;
            Message.Text  = args.Message;
            List.Model    = args.OptionList;

            base.HandleModelUpdate();
        }
		#endregion

		/// <summary>
		/// The DataListGizmo OnCreateItem delegate is used to construct the DataItemGizmo subclass
		/// for each option in the list.
		/// </summary>
		/// <param name="item">Item which triggered the event (an AlertOption)</param>
		/// <returns>The MessageAlert.DataItemGizmo (predeclared) which will handle selection.</returns>
        private ZAP.Gizmos.DataItemGizmo List_OnCreateItem(IZDataItem item)
        {
            // Every row gets the alert's Message gizmo.
            ZAP.Gizmos.DataItemGizmo gizmo = new DataItemGizmo(Message);
            return gizmo;
        }

		/// <summary>
		/// This inner DataItemGizmo class executes when the user selects an option in the list.
		/// </summary>
        internal sealed class DataItemGizmo : ZAP.Gizmos.DataItemGizmo
        {
            private TextGizmo Message;
            private readonly TextGizmo Label;

            internal DataItemGizmo(TextGizmo Message)
            {
                this.Message = Message;
				
                Label = new TextGizmo();
                Label.Bounds = new ZRectangle(5, 2, 100, 23);
                Label.Align  = ZAlign.Left | ZAlign.Center;
                Label.Size   = 12;
                
                Label.AttachTo(this);
            }

			/// <summary>
			/// HandleModelUpdate is called whenever the gizmo's model is changed.
			/// </summary>
            public override void HandleModelUpdate()
            {
                AlertOption option = (AlertOption) model;
                Label.Text = option.Label;
            }

			/// <summary>
			/// HandleSelect executes when the list item is selected.
			/// </summary>
            public override void HandleSelect()
            {
                // Parent.Parent.Parent is expected to be the MessageAlert; the cast throws if the
                // row is nested any other way.
                AlertOption option = (AlertOption) model;
                ((MessageAlertArgs) ((MessageAlert) Parent.Parent.Parent).Model).SelectOption(option);

            }
        }
	}
}
