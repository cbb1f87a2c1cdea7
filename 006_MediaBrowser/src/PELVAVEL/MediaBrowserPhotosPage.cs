/*
 * Lists the contents of a photo location as a full-screen scrolling list, with a status text that
 * shows NoPhotos when the list is empty. CreateItemHandler picks a row class per item type: a
 * folder row for ZPhotoAlbum, a thumbnail row for ZPhoto, and a fallback row that reads any other
 * item as a ZMediaObject. The thumbnail rows set their text in HandleModelUpdate, where they also
 * blank the thumbnail URL. They set the real URL in HandleIdle, so a row never shows an earlier
 * item's picture. Every row uses the same 178x118 backdrop cell.
 */
using System;
using ZAP.Gizmos;
using ZAP.MediaUtils;
using ZAP.Graphics;
using ZAP.Core;
using ZAP.ImageCache;
using Valrolio.Gizmos;

namespace MediaBrowser.PELVAVEL {

internal class MediaBrowserPhotosPage : MediaBrowserPhotosPageGizmo {

	internal readonly ValrolioDataListGizmo DataList;
	internal readonly ValrolioScrollbarGizmo Scroller;
	internal readonly ValrolioDataStatusTextGizmo EmptyText;

	internal MediaBrowserPhotosPage() {
		this.Bounds = ValrolioStyles.FullScreen;
		this.Title = MediaBrowserStrings.PhotoLibrary;

		this.DataList = new ValrolioDataListGizmo();
		this.DataList.OnCreateItem += this.CreateItemHandler;
		this.List = this.DataList;

		this.Scroller = new ValrolioScrollbarGizmo();
		this.DataList.Scrollbar = this.Scroller;

		this.EmptyText = new ValrolioDataStatusTextGizmo();
		this.DataList.StatusGizmo = this.EmptyText;
		// Of these three pages, this is the only one that sets CacheRadius, here to 50.
		this.DataList.CacheRadius = 50;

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
	/// The type tests run in order: ZPhotoAlbum, then ZPhoto, then the fallback. The fallback row
	/// casts its model to ZMediaObject, so any other item type reaching it fails at that cast.
	/// </summary>
	private DataItemGizmo CreateItemHandler(IZDataItem item) {
		DataItemGizmo dataItem;

		if (item is ZPhotoAlbum) {
			dataItem = new DataItemIdleGizmo_0();
		}
		else if (item is ZPhoto) {
			dataItem = new DataItemIdleGizmo_1();
		}
		else {
			dataItem = new DataItemIdleGizmo_2();
		}

		return dataItem;
	}

	/// <summary>
	/// A folder row: the icon is a fixed "folder" asset and the second line stays empty. Only the
	/// label changes per model.
	/// </summary>
	internal sealed class DataItemIdleGizmo_0 : DataItemIdleGizmo {

		private readonly TwoStringGizmo _g07;	// Text

		internal DataItemIdleGizmo_0() {
			ColorGizmo _g00 = new ColorGizmo();	// Backdrop
			ColorGizmo _g01 = new ColorGizmo();	// Progress
			// The image gizmo is a local because its fixed "folder" asset never changes after
			// construction.
			ThumbnailCacheGizmo _g02 = new ThumbnailCacheGizmo();	// Image
			_g07 = new TwoStringGizmo();

			_g00.Color = ValrolioStyles.White;
			_g00.Bounds = new ZRectangle(1, 1, 178, 118);
			_g01.Name = "Progress";
			_g01.Color = (uint)ZColors.White;
			_g01.Bounds = new ZRectangle(1, 1, 60, 93);
			_g01.Transparency = 0;
			_g02.Name = "Image";
			_g02.Cache = ValrolioStyles.AlbumArt;
			_g02.Align = ZAlign.Center;
			_g02.AssetName = "folder";
			_g02.Bounds = new ZRectangle(1, 1, 60, 93);
			_g07.Bounds = new ZRectangle(67, 33, 112, 57);
			_g07.Line1Bounds = new ZRectangle(0, 5, 112, 26);
			_g07.Line1Style = ValrolioStyles.ListItemTitle;
			_g07.Line2Bounds = new ZRectangle(0, 25, 112, 30);
			_g07.Line2Text = ZStrings.Empty;
			_g07.Line2Style = ValrolioStyles.ListItemStatus;

			_g00.AttachTo(this);
			_g01.AttachTo(this);
			_g02.AttachTo(this);
			_g07.AttachTo(this);
		}

		public override void HandleModelUpdate() {
			ZPhotoAlbum item = (ZPhotoAlbum)model;

			// The label is the only per-model value, so HandleIdle has nothing to add.
			_g07.Line1Text = item.Label;

			base.HandleModelUpdate();
		}

		protected override bool HandleIdle() {
			return base.HandleIdle();
		}

	} // DataItemIdleGizmo_0

	/// <summary>
	/// A photo row: the thumbnail sits on the left, with title, contributor and date stacked in a
	/// text column on the right.
	/// </summary>
	internal sealed class DataItemIdleGizmo_1 : DataItemIdleGizmo {

		/// <summary>
		/// The thumbnail is internal, while the text fields are private.
		/// </summary>
		internal readonly ThumbnailCacheGizmo Thumbnail;

		private readonly TextGizmo _g20;	// Title
		private readonly TextGizmo _g21;	// Artist
		private readonly TextGizmo _g22;	// Date

		internal DataItemIdleGizmo_1() {
			ColorGizmo _g00 = new ColorGizmo();	// Backdrop

			Thumbnail = new ThumbnailCacheGizmo();
			_g20 = new TextGizmo();
			_g21 = new TextGizmo();
			_g22 = new TextGizmo();

			// The thumbnail is 114x80. The text column starts at x 117 with width 62, ending at
			// 179 like the backdrop. The three lines run at y 1, 32 and 63, and the last, 36 px
			// tall, ends at 99.
			this.Thumbnail.Bounds = new ZRectangle(1, 1, 114, 80);
			this.Thumbnail.Foreground = false;
			this.Thumbnail.Cache = ZImageCache.GetByName("thumbnails");
			// The "blank-photo" asset is set here, before any URL.
			this.Thumbnail.AssetName = "blank-photo";
			// Only this row sets SetupNetwork on its thumbnail. The fallback row leaves it unset.
			this.Thumbnail.SetupNetwork = true;
			this._g20.Bounds = new ZRectangle(117, 1, 62, 30);
			this._g20.Align = ZAlign.Left | ZAlign.Top;
			this._g20.Size = 15;
			this._g21.Bounds = new ZRectangle(117, 32, 62, 30);
			this._g21.Align = ZAlign.Left | ZAlign.Top;
			this._g21.Size = 10;
			this._g22.Bounds = new ZRectangle(117, 63, 62, 36);
			this._g22.Align = ZAlign.Left | ZAlign.Center;
			this._g22.LineGap = -2;
			this._g22.Size = 10;

			_g00.Color = ValrolioStyles.White;
			_g00.Bounds = new ZRectangle(1, 1, 178, 118);

			_g00.AttachTo(this);
			Thumbnail.AttachTo(this);
			_g20.AttachTo(this);
			_g21.AttachTo(this);
			_g22.AttachTo(this);
		}

		public override void HandleModelUpdate() {
			ZPhoto item = (ZPhoto)model;

			// The URL is cleared so no earlier item's thumbnail stays visible until HandleIdle
			// sets this photo's.
			Thumbnail.URL = (ZString)"";
			_g20.Text = item.Title;
			_g21.Text = item.Contributor;
			// DateTime.MinValue marks a photo with no capture date, which leaves the date line
			// empty rather than formatting that minimum value.
			_g22.Text =
				(item.Taken != DateTime.MinValue)
				? ZI18N.FormatDateTime((ZString)"%n/%d/%y %i:%M%p", item.Taken)
				: ZStrings.Empty;

			base.HandleModelUpdate();
		}

		protected override bool HandleIdle() {
			ZPhoto item = (ZPhoto)model;

			// The thumbnail comes from the photo's Thumbnail field.
			Thumbnail.URL = item.Thumbnail;

			return base.HandleIdle();
		}

	} // DataItemIdleGizmo_1

	/// <summary>
	/// The fallback row for items that are neither albums nor ZPhoto. It reads its title, caption
	/// and date from MetaData and loads the thumbnail from the item's URI.
	/// </summary>
	internal sealed class DataItemIdleGizmo_2 : DataItemIdleGizmo {

		internal readonly ThumbnailCacheGizmo Thumbnail;

		private readonly TextGizmo _g30;	// Title
		private readonly TextGizmo _g31;	// Caption
		private readonly TextGizmo _g32;	// Date

		internal DataItemIdleGizmo_2() {
			ColorGizmo _g00 = new ColorGizmo();	// Backdrop

			Thumbnail = new ThumbnailCacheGizmo();
			_g30 = new TextGizmo();
			_g31 = new TextGizmo();
			_g32 = new TextGizmo();

			this.Thumbnail.Bounds = new ZRectangle(1, 1, 114, 80);
			this.Thumbnail.Foreground = false;
			this.Thumbnail.Cache = ZImageCache.GetByName("thumbnails");
			this.Thumbnail.AssetName = "blank-photo";
			this._g30.Bounds = new ZRectangle(117, 1, 62, 30);
			this._g30.Align = ZAlign.Left | ZAlign.Top;
			this._g30.Size = 15;
			this._g31.Bounds = new ZRectangle(117, 32, 62, 30);
			this._g31.Align = ZAlign.Left | ZAlign.Top;
			this._g31.Size = 10;
			this._g32.Bounds = new ZRectangle(117, 63, 62, 36);
			this._g32.Align = ZAlign.Left | ZAlign.Center;
			this._g32.LineGap = -2;
			this._g32.Size = 10;

			_g00.Color = ValrolioStyles.White;
			_g00.Bounds = new ZRectangle(1, 1, 178, 118);

			_g00.AttachTo(this);
			Thumbnail.AttachTo(this);
			_g30.AttachTo(this);
			_g31.AttachTo(this);
			_g32.AttachTo(this);
		}

		/// <summary>
		/// This cast is where any item type other than ZMediaObject fails.
		/// </summary>
		public override void HandleModelUpdate() {
			ZMediaObject item = (ZMediaObject)model;

			Thumbnail.URL = (ZString)"";
			_g30.Text = item.MetaData.Title;
			_g31.Text = item.MetaData.Caption;
			// The same DateTime.MinValue check as the photo row applies here, using
			// MetaData.Taken.
			_g32.Text =
				(item.MetaData.Taken != DateTime.MinValue)
				? ZI18N.FormatDateTime((ZString)"%n/%d/%y %i:%M%p", item.MetaData.Taken)
				: ZStrings.Empty;

			base.HandleModelUpdate();
		}

		protected override bool HandleIdle() {
			ZMediaObject item = (ZMediaObject)model;

			// The thumbnail is loaded from the object's own URI, not from a separate thumbnail
			// field.
			Thumbnail.URL = item.URI;

			return base.HandleIdle();
		}

	} // DataItemIdleGizmo_2
} // MediaBrowserPhotosPage class

} // MediaBrowser.PELVAVEL namespace
