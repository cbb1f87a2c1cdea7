using ZAP.Dictionary;
using ZAP.Gizmos;
using ZAP.Graphics;


namespace Products.Gizmos
{
	/// <summary>
	/// Text label that draws the matched part of a dictionary entry in MatchColor over the normal
	/// text.
	/// </summary>
	public class TextMatchGizmo : TextGizmo
	{
		private uint matchColor = 0;
		private ZDictionaryEntry entry;
		private ZView matchView;

		public TextMatchGizmo()
		{
		}

		public uint MatchColor
		{
			set
			{
				this.matchColor = value;
			}
			get
			{
				return this.matchColor;
			}
		}

		public ZDictionaryEntry Entry
		{
			set
			{
				this.entry = value;
				// Entry must not be null; its label becomes the displayed text.
				this.Text = entry.Label;
			}
			get
			{
				return this.entry;
			}
		}

		protected override void Update()
		{
			// default behavior for updating a gizmo
			if (this.matchView != null)
			{
				// Clears the old highlight before the base update so it never shows over a changed
				// label.
				this.matchView.Resource = null;
			}
			base.Update();

			// update the details gizmo with new label, start and end indices
			if ((this.entry != null) && (this.Resource != null))
			{
				// create a new details gizmo if we haven't already
				if (this.matchView == null)
				{
					this.matchView = new ZView();
					this.matchView.AttachTo(this);
				}

				if (this.matchView != null)
				{
					ZText textLabel = (ZText) this.Resource;

					// Pixel width of the text before the match, where the highlight starts.
					int offset = (int) textLabel.GetWidth(0, entry.StartIndex);

					// The second argument is passed as a length if Substring is the usual (start,
					// length) form, so EndIndex is used as a length here.
					ZText matchText = new ZText(entry.Label.Substring(entry.StartIndex, entry.EndIndex),
													this.style.FontName,
													this.style.Size,
													this.matchColor);
					// place the match view at the start of the match

					this.matchView.Bounds = new ZRectangle(offset, 0, this.Width, this.Height);

					this.matchView.SetResource(matchText, this.style.Align);
				}
			}
		}
	}
}
