/*
 * Draws one category row and opens that category when the row is selected. Each model update
 * points a cached image slot at the category's small logo and shows the category's long name and
 * description. Selecting the row passes the same ECategory to SelectCategory on the app instance.
 */
using Editorial.MediaProvider;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using Valrolio.Gizmos;

namespace GetMoreMusic2.PELVAVEL {
	internal class CategoryItem : DataItemGizmo {
		private static readonly ZString _k0 = "asset:/ValrolioCommon/CategoryListItem_IndicatorHS.png";

		private static readonly ZRectangle _r1 = new ZRectangle(0, 0, 584, 100);

		/// <summary>
		/// The 60-pixel logo starts 20 pixels down the 100-pixel row, which leaves 20 below it (20
		/// + 60 + 20 = 100). The text spans x 100 to 568, a 16-pixel right margin that matches the
		/// logo's 16-pixel left inset.
		/// </summary>
		private static readonly ZRectangle _r2 = new ZRectangle(16, 20, 60, 60);

		private static readonly ZRectangle _r3 = new ZRectangle(100, 14, 468, 40);

		private static readonly ZRectangle _r4 = new ZRectangle(100, 54, 468, 30);

		private static readonly ZRectangle _r5 = new ZRectangle(9, 11, 34, 42);

		private readonly ImageCacheGizmo _g0 = new ImageCacheGizmo();

		private readonly TwoStringGizmo _g1 = new TwoStringGizmo();

		internal CategoryItem() {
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
			// The model must be an ECategory. SmallLogoURI becomes the image URL, with _k0 set as
			// the asset name in the constructor.
			ECategory c = (ECategory) model;

			_g0.URL = c.SmallLogoURI;
			_g1.Line1Text = c.LongName;
			_g1.Line2Text = c.Description;
		}

		public override void HandleSelect() {
			ECategory c = (ECategory) model;
			GetMoreMusicApp.Instance.SelectCategory(c);
		}
	}
}
