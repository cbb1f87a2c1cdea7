/*
 * Shows the photo library's top-level album menu as a full-screen scrolling list. The constructor
 * builds an in-memory ZDataListArray with two fixed entries: all photos and SD card photos. Both
 * entries lead to MediaBrowserPhotosPage and differ in their ContentPath and art. The list and
 * scrollbar are attached to the page, and CreateItemHandler gives each entry a DataItemGizmo_0
 * row. That row fills the image, name and count line directly in HandleModelUpdate, with no idle
 * step. There is no empty-status text, since the model starts with two entries.
 */
using System;
using ZAP.Gizmos;
using ZAP.MediaUtils;
using ZAP.Graphics;
using ZAP.Core;
using Valrolio.Gizmos;

namespace MediaBrowser.PELVAVEL {

internal class MediaBrowserPhotoAlbumsPage : MediaBrowserPhotoAlbumsPageGizmo {

	internal readonly ValrolioDataListGizmo DataList;
	internal readonly ValrolioScrollbarGizmo Scroller;

	internal MediaBrowserPhotoAlbumsPage() {
		this.Bounds = ValrolioStyles.FullScreen;
		this.Title = MediaBrowserStrings.PhotoLibrary;

		this.DataList = new ValrolioDataListGizmo();
		this.DataList.OnCreateItem += this.CreateItemHandler;
		this.List = this.DataList;

		this.Scroller = new ValrolioScrollbarGizmo();
		this.DataList.Scrollbar = this.Scroller;

		// The model is built locally and filled before it is assigned to the list at the end of
		// the constructor.
		ZDataListArray model = new ZDataListArray();

		AllPhotosAlbumMenuItem all;
		all = new AllPhotosAlbumMenuItem();
		// The image is an album-art asset name, which the row later passes straight to its
		// ImageCacheGizmo.
		all.Image = MediaBrowserApp.AlbumArt("allphotos");
		all.Name = MediaBrowserStrings.AllPhotos;
		// The singular and plural words are stored together so the row can word the photo count
		// for this entry.
		all.Description = MediaBrowserStrings.Photo;
		all.PluralDescription = MediaBrowserStrings.Photos;
		// ContentPath is the only field that separates this entry's content from the SD card
		// entry, since both use the same NextPage.
		all.ContentPath = "Photos/All";
		// NextPage stores a page type rather than an instance.
		all.NextPage = typeof(MediaBrowserPhotosPage);
		model.Add(all);

		SDCardPhotoAlbumMenuItem sd;
		sd = new SDCardPhotoAlbumMenuItem();
		sd.Image = MediaBrowserApp.AlbumArt("sdcardphotos");
		sd.Name = MediaBrowserStrings.SDCardPhotos;
		sd.Description = MediaBrowserStrings.Photo;
		sd.PluralDescription = MediaBrowserStrings.Photos;
		sd.ContentPath = "Photos/SDCard";
		sd.NextPage = typeof(MediaBrowserPhotosPage);
		// Added second, after the all-photos entry, in the array's add order.
		model.Add(sd);

		this.DataList.Model = model;

		this.DataList.AttachTo(this);
		this.Scroller.AttachTo(this);
	}

	/// <summary>
	/// Every entry gets the same row type, whatever the item is.
	/// </summary>
	private DataItemGizmo CreateItemHandler(IZDataItem item) {
		DataItemGizmo dataItem = new DataItemGizmo_0();

		return dataItem;
	}

	internal sealed class DataItemGizmo_0 : DataItemGizmo {

		/// <summary>
		/// The image and text are kept as fields because HandleModelUpdate rewrites them. The
		/// backdrop and progress gizmos are set once.
		/// </summary>
		private readonly ImageCacheGizmo _g10;	// Image
		private readonly TwoStringGizmo _g11;	// Text

		internal DataItemGizmo_0() {
			ColorGizmo _g00 = new ColorGizmo();	// Backdrop
			ColorGizmo _g01 = new ColorGizmo();	// Progress
			_g10 = new ImageCacheGizmo();
			_g11 = new TwoStringGizmo();

			_g00.Color = ValrolioStyles.White;
			_g00.Bounds = new ZRectangle(1, 1, 178, 118);
			_g01.Name = "Progress";
			_g01.Color = (uint)ZColors.White;
			_g01.Bounds = new ZRectangle(1, 1, 60, 93);
			_g01.Transparency = 0;
			_g10.Name = "Image";
			_g10.Cache = ValrolioStyles.AlbumArt;
			_g10.Align = ZAlign.Center;
			_g10.Bounds = new ZRectangle(1, 1, 60, 93);
			// The text sits at x 67 with width 112, ending at 179 to match the backdrop's right
			// edge (1 + 178).
			_g11.Bounds = new ZRectangle(67, 33, 112, 57);
			_g11.Line1Bounds = new ZRectangle(0, 5, 112, 26);
			_g11.Line1Style = ValrolioStyles.ListItemTitle;
			_g11.Line2Bounds = new ZRectangle(0, 25, 112, 30);
			_g11.Line2Style = ValrolioStyles.ListItemStatus;

			_g00.AttachTo(this);
			_g01.AttachTo(this);
			_g10.AttachTo(this);
			_g11.AttachTo(this);
		}

		public override void HandleModelUpdate() {
			// Each entry added in the constructor is read here as a MediaBrowserPlaylistItem.
			MediaBrowserPlaylistItem item = (MediaBrowserPlaylistItem)model;

			_g10.AssetName = item.Image;
			_g11.Line1Text = item.Name;
			// item.Count is passed with the entry's singular and plural words, here Photo and
			// Photos, to GetCountBasedString, which builds the second line.
			_g11.Line2Text = MediaBrowserApp.GetCountBasedString(item.Count, item.Description, item.PluralDescription);
		}

	} // DataItemGizmo_0
} // MediaBrowserPhotoAlbumsPage class

} // MediaBrowser.PELVAVEL namespace
