using ZAP.Core;
using ZAP.AssetManager;
using ZAP.Gizmos;
using ZAP.Graphics;
using Products.Gizmos;
using ZAP.Sounds;
using ZAP.Utils;

namespace Valrolio.Gizmos
{
	/// <summary>
	/// ValrolioMessageAlert is a subclass of MessageAlert that supports the option selectability that
	/// Valrolio requires (rather than just being informational).
	/// </summary>
	public class ValrolioMessageAlert : Valrolio.Gizmos.PELVAVEL.MessageAlert
	{
		public ValrolioMessageAlert() : base()
		{
		}
		
		private static readonly int margin = 15;
		
		/// <summary>
		/// When everything has matched up on the alert screen we need to lay out the list to finish up.
		/// </summary>
		public override void Apparate()
		{
			base.Apparate ();
			LayoutAlert ();
		}

		/// <summary>
		/// Re-adjust the positioning of the Options list.
		/// </summary>
		public void LayoutAlert()
		{
			int height = 0;
			// With no list or no model the height is zero, but List is still dereferenced below.
			if (List != null && List.Model != null)
			{
				height = List.Model.Count * List.LineHeight;
			}

			ZRectangle listBounds = List.Bounds;
			// The list is pinned to the bottom of the background with a 15-pixel gap. Example: 3
			// options give 69 pixels, so the top is 296 - 84 = 212.
			listBounds.Top = Background.Bounds.Bottom - (height + margin);
			listBounds.Height = height;

            List.Bounds = listBounds;
		}
		
		/// <summary>
		/// We switch the 'cancel button' depending on whether there's a cancel option or not.
		/// </summary>
		public override void HandleModelUpdate ()
		{
			MessageAlertArgs args = (MessageAlertArgs)model;

			// Back becomes the cancel button only when a cancel option exists; otherwise the
			// existing cancel button stays.
			if(args.CancelOption != null)
			{
				CancelButton = ZButton.Back;
			}

			// CancelButton is set before the base update so the base sees the new value.
			base.HandleModelUpdate ();
		}
	}
}
