/*
 * Shows a text next to an optional image, and gives the text the wider ExtendedTextBounds whenever
 * no image is set.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using Products.Gizmos;


namespace Valrolio.Gizmos
{
	public class RevealTextGizmo : DataItemGizmo {
		/// <summary>
		/// Narrow text area used beside an image; ExtendedTextBounds is the area used when the
		/// image is null.
		/// </summary>
		private ZRectangle textBounds;
		public ZRectangle ExtendedTextBounds;

		private TextGizmo textGizmo = new TextGizmo();
		private ImageGizmo imageGizmo = new ImageGizmo();

		public RevealTextGizmo()
		{
			textGizmo.AttachTo(this);
			imageGizmo.AttachTo(this);
		}

		public ZString Text {
			set {
				textGizmo.Text = value;
			}
		}

		/// <summary>
		/// The bounds are chosen from the new value, so ExtendedTextBounds must be set before a
		/// null Image is assigned for it to take effect.
		/// </summary>
		public ZImage Image {
			set {
				if (value == null) {
					textGizmo.Bounds = ExtendedTextBounds;
				} else {
					textGizmo.Bounds = textBounds;
				}
				imageGizmo.Image = value;
			}
		}

		public ZAlign ImageAlign {
			set {
				imageGizmo.Align = value;
			}
		}

		public TextStyle Style {
			set {
				textGizmo.Style = value;
			}
		}

		/// <summary>
		/// Applied at once, even with no image, until Image or Apparate picks the bounds again.
		/// </summary>
		public ZRectangle TextBounds {
			set {
				ZRectangle r = value;
				textBounds = r;
				textGizmo.Bounds = r;
			}
		}

		public ZRectangle ImageBounds {
			set {
				imageGizmo.Bounds = value;
			}
		}

		/// <summary>
		/// Repeats the Image setter's choice, so the bounds are right whatever order the properties
		/// were set in.
		/// </summary>
		public override void Apparate()
		{
			base.Apparate();
			if (imageGizmo.Image == null) {
				textGizmo.Bounds = ExtendedTextBounds;
			} else {
				textGizmo.Bounds = textBounds;
			}
		}

	}
}
