/*
 * Shows the Flickr photo albums as a full-screen scrolling list, with a status text that shows
 * NoPhotos when the list is empty. The constructor wires a data list to a scrollbar and to that
 * status text, binds the list to the album store resolved from a zone URI, and attaches all three
 * to the page. CreateItemHandler builds one DataItemIdleGizmo_0 row per album. Each row fills in
 * the label as soon as its model is set, and fills in the image and caption later, when HandleIdle
 * runs.
 */
using System;
using ZAP.Gizmos;
using ZAP.MediaUtils;
using ZAP.Graphics;
using ZAP.Core;
using ZAP.ImageCache;
using Valrolio.Gizmos;

namespace MediaBrowser.PELVAVEL {

internal class MediaBrowserFlickrAlbumsPage : MediaBrowserPhotoAlbumsPageGizmo {

	internal readonly ValrolioDataListGizmo DataList;
	internal readonly ValrolioScrollbarGizmo Scroller;
	internal readonly ValrolioDataStatusTextGizmo EmptyText;

	internal MediaBrowserFlickrAlbumsPage() {
		this.Bounds = ValrolioStyles.FullScreen;
		this.Title = MediaBrowserStrings.FlickrPhotos;

		this.DataList = new ValrolioDataListGizmo();
		// The factory is hooked up before the model is assigned, so any rows the list builds from
		// that model go through CreateItemHandler.
		this.DataList.OnCreateItem += this.CreateItemHandler;
		// The same list is also exposed through the base page's List property.
		this.List = this.DataList;

		this.Scroller = new ValrolioScrollbarGizmo();
		this.DataList.Scrollbar = this.Scroller;

		this.EmptyText = new ValrolioDataStatusTextGizmo();
		this.DataList.StatusGizmo = this.EmptyText;

		// The rows depend entirely on what this store entry holds. When it yields no items,
		// EmptyText shows NoPhotos.
		IZDataList model = ZData.Resolve("zone://store/flickr_albums.xml");

		this.DataList.Model = model;

		// The status text spans a 420x228 area starting 30 px in, and long messages are cut off
		// with an ellipsis on the right.
		this.EmptyText.Bounds = new ZRectangle(30, 0, 420, 228);
		this.EmptyText.Size = 15;
		this.EmptyText.Align = ZAlign.Left | ZAlign.Center;
		this.EmptyText.Ellipsis = ZAlign.Right;
		this.EmptyText.EmptyText = MediaBrowserStrings.NoPhotos;

		this.DataList.AttachTo(this);
		this.Scroller.AttachTo(this);
		this.EmptyText.AttachTo(this);
	}

	/// <summary>
	/// The item argument is not inspected, so every row gets the same layout. HandleModelUpdate
	/// then casts each model to ZPhotoAlbum.
	/// </summary>
	private DataItemGizmo CreateItemHandler(IZDataItem item) {
		DataItemGizmo dataItem = new DataItemIdleGizmo_0();

		return dataItem;
	}

	internal sealed class DataItemIdleGizmo_0 : DataItemIdleGizmo {

		/// <summary>
		/// Only these two children are kept as fields because they change per album. The backdrop
		/// and progress gizmos stay fixed after construction.
		/// </summary>
		private readonly ImageCacheGizmo _g07;	// Image
		private readonly TwoStringGizmo _g08;	// Text

		internal DataItemIdleGizmo_0() {
			ColorGizmo _g00 = new ColorGizmo();	// Backdrop
			ColorGizmo _g01 = new ColorGizmo();	// Progress
			_g07 = new ImageCacheGizmo();
			_g08 = new TwoStringGizmo();

			_g00.Color = ValrolioStyles.White;
			// The backdrop fills a 178x118 cell inset by 1. The image takes 60x93 at the left, and
			// the text starts at x 67 (1 + 60 + 6 gap) with width 112, so it ends at 179, the
			// backdrop's right edge.
			_g00.Bounds = new ZRectangle(1, 1, 178, 118);
			_g01.Name = "Progress";
			_g01.Color = (uint)ZColors.White;
			_g01.Bounds = new ZRectangle(1, 1, 60, 93);
			_g01.Transparency = 0;
			_g07.Name = "Image";
			_g07.Cache = ValrolioStyles.AlbumArt;
			_g07.Align = ZAlign.Center;
			_g07.Bounds = new ZRectangle(1, 1, 60, 93);
			_g08.Bounds = new ZRectangle(67, 33, 112, 57);
			_g08.Line1Bounds = new ZRectangle(0, 5, 112, 26);
			_g08.Line1Style = ValrolioStyles.ListItemTitle;
			_g08.Line2Bounds = new ZRectangle(0, 25, 112, 30);
			_g08.Line2Style = ValrolioStyles.ListItemStatus;

			_g00.AttachTo(this);
			_g01.AttachTo(this);
			_g07.AttachTo(this);
			_g08.AttachTo(this);
		}

		public override void HandleModelUpdate() {
			// The image and second line are blanked here, so a row never shows an earlier model's
			// image or caption before HandleIdle supplies the new ones.
			ZPhotoAlbum item = (ZPhotoAlbum)model;

			_g07.AssetName = (ZString)"";
			_g08.Line1Text = item.Label;
			_g08.Line2Text = (ZString)"";

			base.HandleModelUpdate();
		}

		protected override bool HandleIdle() {
			ZPhotoAlbum item = (ZPhotoAlbum)model;

			// The image is looked up by the album's label, not by any URL on the album.
			_g07.AssetName = GetAssetName(item.Label);
			_g08.Line2Text = item.Caption;

			return base.HandleIdle();
		}

	} // DataItemIdleGizmo_0
} // MediaBrowserFlickrAlbumsPage class

} // MediaBrowser.PELVAVEL namespace
