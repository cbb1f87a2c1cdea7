/*
 * Draws one content-source row with the same layout as CategoryItem: a white 584 by 100 backdrop,
 * a 60-pixel cached image and two text lines. Updates read the image URL, text and description
 * from a GMMSources.GMMSourceDataItem. Selecting the row passes that item to SelectSource on the
 * app instance.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using Valrolio.Gizmos;

namespace GetMoreMusic2.PELVAVEL {
	internal class GMMSourceItem : DataItemGizmo {
		private static readonly ZString _k0 = "asset:/ValrolioCommon/CategoryListItem_IndicatorHS.png";

		private static readonly ZRectangle _r1 = new ZRectangle(0, 0, 584, 100);

		/// <summary>
		/// The logo box sits at y 20 with height 60, which centers it in the 100-pixel row (20 + 60
		/// + 20 = 100).
		/// </summary>
		private static readonly ZRectangle _r2 = new ZRectangle(16, 20, 60, 60);

		private static readonly ZRectangle _r3 = new ZRectangle(100, 14, 468, 40);

		private static readonly ZRectangle _r4 = new ZRectangle(100, 54, 468, 30);

		private static readonly ZRectangle _r5 = new ZRectangle(9, 11, 34, 42);

		private readonly ImageCacheGizmo _g0 = new ImageCacheGizmo();

		private readonly TwoStringGizmo _g1 = new TwoStringGizmo();

		internal GMMSourceItem() {
			ColorGizmo gizmo0 = new ColorGizmo();
			gizmo0.Color = ValrolioStyles.White;
			gizmo0.Bounds = _r1;
			gizmo0.AttachTo(this);

			_g0.Cache = ValrolioStyles.AlbumArt;
			_g0.Align = ZAlign.Center;
			_g0.AssetName = _k0;
			_g0.Bounds = _r2;
			_g0.AttachTo(this);

			_g1.Bounds = _r3;
			_g1.Line1Bounds = _r4;
			_g1.Line1Style = ValrolioStyles.ListItemTitle;
			_g1.Line2Bounds = _r5;
			_g1.Line2Style = ValrolioStyles.ListItemStatus;
			_g1.AttachTo(this);
		}

		public override void HandleModelUpdate() {
			// CategoryPage creates this row for any item that is not a category, a media object or
			// an artist-search item, so the cast relies on every such item being a
			// GMMSourceDataItem.
			GMMSources.GMMSourceDataItem item = (GMMSources.GMMSourceDataItem) base.model;

			_g0.URL = item.Image;
			_g1.Line1Text = item.Text;
			_g1.Line2Text = item.Description;
		}

		public override void HandleSelect() {
			GMMSources.GMMSourceDataItem item = (GMMSources.GMMSourceDataItem) base.model;
			GetMoreMusicApp.Instance.SelectSource(item);
		}
	}
}
