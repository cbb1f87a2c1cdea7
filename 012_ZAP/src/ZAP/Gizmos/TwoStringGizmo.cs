using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos {
	/// <summary>
	/// Represents a two string gizmo.
	/// </summary>
	public class TwoStringGizmo : Gizmo {
		private TextGizmo line1;
		private TextGizmo line2;
		private int line1MaxHeight;
		private int lineSpacing;
		private bool verticallyCentered;

		/// <summary>
		/// Constructor.
		/// </summary>
		public TwoStringGizmo() {
			this.line1 = new TextGizmo();
			this.line1.AttachTo(this);
			this.line2 = new TextGizmo();
			this.line2.AttachTo(this);
		}

		/// <summary>
		/// The Vertically Centered flag.
		/// Set to true if you want the gizmo to vertically-center the text.
		/// </summary>
		public bool VerticallyCentered {
			set {
				verticallyCentered = value;
			}
		}
		#region Line 1
		/// <summary>
		/// The text that is displayed on the gizmo (line1).
		/// </summary>
		public ZString Line1Text {
			get {
				return line1.Text;
			}
			set {
				line1.Text = value;
			}
		}

		/// <summary>
		/// The bounds (line1).
		/// </summary>
		public ZRectangle Line1Bounds {
			get {
				return line1.Bounds;
			}
			set {
				line1.Bounds = value;
			}
		}

		/// <summary>
		/// The name of the gizmo.
		/// </summary>
		public ZString Line1Name {
			get {
				return line1.Name;
			}
			set {
				line1.Name = value;
			}
		}

		/// <summary>
		/// The alignment of the text in gizmo.
		/// </summary>
		public ZAlign Line1Align {
			get {
				return line1.Align;
			}
			set {
				line1.Align = value;
			}
		}

		/// <summary>
		/// The font size.
		/// </summary>
		public int Line1Size {
			get {
				return line1.Size;
			}

			set {
				line1.Size = value;
			}
		}

		/// <summary>
		/// The effects you want to encorporate into the text.
		/// </summary>
		public TextStyle.Effect Line1TextEffect {
			get {
				return line1.TextEffect;
			}
			set {
				line1.TextEffect = value;
			}
		}

		/// <summary>
		/// The color of the text in the gizmo.
		/// </summary>
		public uint Line1Color {
			get {
				return line1.Color;
			}
			set {
				line1.Color = value;
			}
		}

		/// <summary>
		/// The style of the text in the gizmo.
		/// </summary>
		public TextStyle Line1Style {
			set {
				line1.Style = value;
			}
		}

		public int Line1MaxHeight {
			get {
				return line1MaxHeight;
			}
			set {
				line1MaxHeight = value;
			}
		}
		#endregion

		#region Line 2
		/// <summary>
		/// The text that is displayed on the gizmo.
		/// </summary>
		public ZString Line2Text {
			get {
				return line2.Text;
			}
			set {
				line2.Text = value;
				UpdateTextLayout();
			}
		}

		/// <summary>
		/// The bounds.
		/// </summary>
		public ZRectangle Line2Bounds {
			get {
				return line2.Bounds;
			}
			set {
				line2.Bounds = value;
			}
		}

		/// <summary>
		/// The name of the gizmo.
		/// </summary>
		public ZString Line2Name {
			get {
				return line2.Name;
			}
			set {
				line2.Name = value;
			}
		}

		/// <summary>
		/// The alignment of the text in gizmo.
		/// </summary>
		public ZAlign Line2Align {
			get {
				return line2.Align;
			}
			set {
				line2.Align = value;
			}
		}

		/// <summary>
		/// The font size.
		/// </summary>
		public int Line2Size {
			get {
				return line2.Size;
			}

			set {
				line2.Size = value;
			}
		}

		/// <summary>
		/// The effects you want to encorporate into the text.
		/// </summary>
		public TextStyle.Effect Line2TextEffect {
			get {
				return line2.TextEffect;
			}
			set {
				line2.TextEffect = value;
			}
		}

		/// <summary>
		/// The color of the text in the gizmo.
		/// </summary>
		public uint Line2Color {
			get {
				return line2.Color;
			}
			set {
				line2.Color = value;
			}
		}

		/// <summary>
		/// The style of the text in the gizmo.
		/// </summary>
		public TextStyle Line2Style {
			set {
				line2.Style = value;
			}
		}
		#endregion

		/// <summary>
		/// The style of the line spacing.
		/// </summary>
		public int LineSpacing {
			get {
				return lineSpacing;
			}
			set {
				lineSpacing = value;
			}
		}

		/// <summary>
		/// Apparates both lines and updates the text layout.
		/// </summary>
		public override void Apparate() {
			this.line1.Apparate();
			this.line2.Apparate();
			UpdateTextLayout();
		}

		/// <summary>
		/// Set the strings 1 and 2.
		/// </summary>
		/// <param name="s1">The first string.</param>
		/// <param name="s2">The second string.</param>
		public void SetStrings(ZString s1, ZString s2) {
			this.line1.Text = s1;
			this.line2.Text = s2;
			UpdateTextLayout();
		}

		/// <summary>
		/// Updates text layout for vertical centering.
		/// </summary>
		private void UpdateTextLayout() {
			if (!this.Apparated) {
				return;
			}
			// Uses the measured text height when line 1 has rendered text, otherwise its current
			// bounds.
			ZRectangle textBounds = this.line1.Bounds;
			if (this.line1.ZText != null) {
				textBounds = this.line1.ZText.GetBounds(this.line1.Bounds.Width);
			}
			// A nonpositive max height is taken from line 1's bounds once and kept from then on.
			if (this.line1MaxHeight <= 0) {
				this.line1MaxHeight = this.line1.Bounds.Height;
			}
			
			// don't let the Height of line 1 be larger than line1's max Height
			int heightConstrainedLine1Height = 0;
			// Example: measured 40, max 30, so line 1 gets height 30.
			if (textBounds.Height > this.line1MaxHeight) {
				heightConstrainedLine1Height = this.line1MaxHeight;
			} else {
				heightConstrainedLine1Height = textBounds.Height;
			}

			if (this.verticallyCentered) {
				int textHeight = heightConstrainedLine1Height;
				// An empty line 2 takes no space and adds no spacing when centering.
				if (!ZString.IsNullOrEmpty(this.line2.Text)) {
					ZRectangle textBounds2 = this.line2.Bounds;

					if (this.line2.ZText != null) {
						textBounds2 = this.line2.ZText.GetBounds(this.line2.Bounds.Width);
					}
					textHeight += textBounds2.Height + this.lineSpacing;
				}
				// Example: Height 100, lines 30 and 20, spacing 4: text height 54, top 23.
				int textTop = (this.Height - textHeight) / 2;

				this.line1.Bounds = new ZRectangle(
					this.line1.Bounds.X,
					textTop,
					this.line1.Bounds.Width,
					heightConstrainedLine1Height);

				// Line 2 always sits LineSpacing below line 1's new bottom; its height is
				// unchanged.
				this.line2.Bounds = new ZRectangle(
					this.line2.Bounds.X,
					this.line1.Bounds.Y + this.line1.Bounds.Height + lineSpacing,
					this.line2.Bounds.Width,
					this.line2.Bounds.Height);
			} else {
				// Without centering, line 1 keeps its top and only its height is constrained.
				this.line1.Bounds = new ZRectangle(
					this.line1.Bounds.X,
					this.line1.Bounds.Y,
					this.line1.Bounds.Width,
					heightConstrainedLine1Height);

				this.line2.Bounds = new ZRectangle(
					this.line2.Bounds.X,
					this.line1.Bounds.Y + this.line1.Bounds.Height + lineSpacing,
					this.line2.Bounds.Width,
					this.line2.Bounds.Height);
			}
		}
	}
}
