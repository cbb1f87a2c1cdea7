/*
 * Draws one media row with album art and three text lines taken from the object's metadata: title,
 * artist and album. CategoryPage creates it for ZMediaObject items. Selecting the row passes the
 * object to SelectMediaObject on the app instance.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaUtils;
using Valrolio.Gizmos;

namespace GetMoreMusic2.PELVAVEL {
	internal class LeafItem : DataItemGizmo {
		private static readonly ZString _k0 = "asset:/ValrolioCommon/CategoryListItem_IndicatorHS.png";

		private static readonly ZRectangle _r1 = new ZRectangle(0, 0, 584, 100);

		private static readonly ZRectangle _r2 = new ZRectangle(16, 20, 60, 60);

		private static readonly ZRectangle _r3 = new ZRectangle(100, 14, 468, 40);

		private static readonly ZRectangle _r4 = new ZRectangle(100, 54, 468, 30);

		private static readonly ZRectangle _r5 = new ZRectangle(9, 11, 34, 42);

		private readonly ImageCacheGizmo _g0 = new ImageCacheGizmo();

		private readonly ThreeStringGizmo _g1 = new ThreeStringGizmo();

		/// <summary>
		/// Bounds for the third text line. The other five rectangles match the CategoryItem row
		/// layout.
		/// </summary>
		private static readonly ZRectangle _r7 = new ZRectangle(100, 49, 468, 22);

		internal LeafItem() {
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
			_g1.Line3Bounds = _r7;
			_g1.Line3Style = ValrolioStyles.ListItemStatus;
			_g1.AttachTo(this);
		}

		/// <summary>
		/// All four values come from c.MetaData. AlbumArtURI becomes the image URL, with _k0 set as
		/// the asset name in the constructor.
		/// </summary>
		public override void HandleModelUpdate() {
			ZMediaObject c = (ZMediaObject) model;

			_g0.URL = c.MetaData.AlbumArtURI;
			_g1.Line1Text = c.MetaData.Title;
			_g1.Line2Text = c.MetaData.Artist;
			_g1.Line3Text = c.MetaData.Album;
		}

		public override void HandleSelect() {
			ZMediaObject c = (ZMediaObject) model;
			GetMoreMusicApp.Instance.SelectMediaObject(c);
		}
	}
}
