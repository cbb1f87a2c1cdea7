/*
 * Draws the list row that leads to artist search: a white backdrop with a title line and a
 * description line, and no logo. Selecting the row calls SearchArtists on the shared app instance.
 */
using ZAP.Gizmos;
using ZAP.Graphics;
using Valrolio.Gizmos;

namespace GetMoreMusic2.PELVAVEL {
	internal class ArtistSearchItem : DataItemGizmo {
		private readonly TwoStringGizmo _g0 = new TwoStringGizmo();

		/// <summary>
		/// The backdrop and text rectangles of CategoryItem's layout; this row has no logo.
		/// </summary>
		private static readonly ZRectangle _r2 = new ZRectangle(0, 0, 584, 100);

		private static readonly ZRectangle _r3 = new ZRectangle(100, 14, 468, 40);

		private static readonly ZRectangle _r4 = new ZRectangle(100, 54, 468, 30);

		private static readonly ZRectangle _r5 = new ZRectangle(9, 11, 34, 42);

		internal ArtistSearchItem() {
			ColorGizmo gizmo0 = new ColorGizmo();
			gizmo0.Color = ValrolioStyles.White;
			gizmo0.Bounds = _r2;
			gizmo0.AttachTo(this);

			_g0.Bounds = _r3;
			_g0.Line1Bounds = _r4;
			_g0.Line1Style = ValrolioStyles.ListItemTitle;
			_g0.Line2Bounds = _r5;
			_g0.Line2Style = ValrolioStyles.ListItemStatus;
			_g0.AttachTo(this);
		}

		/// <summary>
		/// The model must be an ArtistSearchDataItem. Its Title and Description fill the two lines
		/// each time the model changes.
		/// </summary>
		public override void HandleModelUpdate() {
			ArtistSearchDataItem item = (ArtistSearchDataItem) model;

			_g0.Line1Text = item.Title;
			_g0.Line2Text = item.Description;
		}

		/// <summary>
		/// No data from the row is passed, so every artist-search row leads to the same call.
		/// </summary>
		public override void HandleSelect() {
			GetMoreMusicApp.Instance.SearchArtists();
		}
	}
}
