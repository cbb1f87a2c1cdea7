/*
 * Builds a full-screen download list page. The constructor links a Valrolio data list to a
 * scrollbar and to a status-text gizmo that shows a message when the list is empty, then attaches
 * all three to the page. The data list asks CreateItemHandler_0 for a row gizmo for each item, and
 * the handler picks one of five nested row classes by the item's runtime type. Each row class
 * builds its child gizmos once in its constructor and keeps the ones it later changes. Its
 * HandleModelUpdate casts this.model to the type the factory matched and copies text and images
 * from it. All rows share the static rectangles and layer name below, so a change to one of them
 * moves every row type that uses it.
 */
namespace LibraryBrowser2.PELVAVEL
{
	using ZAP;
	using ZAP.Core;
	using ZAP.Graphics;
	using ZAP.Gizmos;
	using Valrolio.Gizmos;

	/// <summary>
	/// This Design differs from the BaseDownloadManagerPage Design because it uses 
	/// Valrolio's data list gizmo and scroll gizmo, rather than using the Pandora equivalents 
	/// (and also because this contains the Pending download item gizmos, rather than 
	/// separate sublayouts for each).
	/// </summary>
	class DownloadManagerPage : DataListPageGizmo
	{
		/// <summary>
		/// Page-level gizmos created in the constructor; readonly, so each page keeps the same
		/// three for its lifetime.
		/// </summary>
		internal readonly ValrolioDataListGizmo DataList;
		internal readonly ValrolioScrollbarGizmo Scroller;
		internal readonly ValrolioDataStatusTextGizmo EmptyText;
		/// <summary>
		/// Name given to the second colour layer of every row.
		/// </summary>
		private static readonly ZString _z13 = new ZString("HighlightBackground");
		private static readonly ZString _z16 = new ZString("asset:/Valrolio.LibraryBrowser/unable_to_download.png");
		/// <summary>
		/// _z12 and _z14 are the same 390 by 70 rectangle at the origin, so both colour layers of a
		/// row cover the same area.
		/// </summary>
		private static readonly ZRectangle _z12 = new ZRectangle(0, 0, 390, 70);
		private static readonly ZRectangle _z14 = new ZRectangle(0, 0, 390, 70);
		private static readonly ZRectangle _z15 = new ZRectangle(14, 18, 40, 35);
		private static readonly ZRectangle _z17 = new ZRectangle(71, 8, 212, 57);
		private static readonly ZRectangle _z18 = new ZRectangle(0, 0, 212, 22);
		private static readonly ZRectangle _z19 = new ZRectangle(0, 24, 212, 15);
		/// <summary>
		/// _z38 and _z39 equal _z17's origin (71, 8) offset by _z18 (0, 0) and _z19 (0, 24). _z40
		/// ends at y 49 + 16 = 65, the same bottom as _z17 (8 + 57).
		/// </summary>
		private static readonly ZRectangle _z38 = new ZRectangle(71, 8, 212, 22);
		private static readonly ZRectangle _z39 = new ZRectangle(71, 32, 212, 15);
		private static readonly ZRectangle _z40 = new ZRectangle(71, 49, 212, 16);
		internal DownloadManagerPage()
		{
			this.DataList = new ValrolioDataListGizmo();
			// The item factory is subscribed before anything else is set up, so it is in place
			// before the list is attached or filled.
			this.DataList.OnCreateItem += new BaseDataListGizmo.CreateItemDelegate(this.CreateItemHandler_0);
			this.Scroller = new ValrolioScrollbarGizmo();
			this.EmptyText = new ValrolioDataStatusTextGizmo();
			this.Bounds = ValrolioStyles.FullScreen;
			// Handing the data list to the base page's List property is what HasDownloadsPending
			// in the subclass later reads its model from.
			this.List = this.DataList;
			this.DataList.Scrollbar = this.Scroller;
			// The scrollbar and the status gizmo are linked to the data list before all three are
			// attached to the page.
			this.DataList.StatusGizmo = this.EmptyText;
			this.EmptyText.Bounds = LibraryStyles.EmptyTextBounds;
			this.EmptyText.EmptyText = LibraryBrowserStrings.DownloadManagerEmptyText;
			// The empty-list message is drawn at size 15, centred, and shortened with an ellipsis
			// on the right when it does not fit.
			this.EmptyText.Size = 15;
			this.EmptyText.Align = ZAlign.Center;
			this.EmptyText.Ellipsis = ZAlign.Right;
			this.DataList.AttachTo(this);
			this.Scroller.AttachTo(this);
			this.EmptyText.AttachTo(this);
		}

		/// <summary>
		/// The first matching type check wins. Anything unmatched, including null (since "is" is
		/// false for null), gets DataItemGizmo_4, whose update casts to ZMixMasterDownload. The
		/// list model is therefore expected to hold only the four checked types plus downloads.
		/// </summary>
		private DataItemGizmo CreateItemHandler_0(IZDataItem item)
		{
			if (item is ValrolioAllUnableToDownloadsLibraryDataItem)
			{
				DataItemGizmo_0 dataItemGizmo1 = new DataItemGizmo_0();
				return dataItemGizmo1;
			}
			if (item is ZAP.MixMaster.ZMixMasterPendingTrackItem)
			{
				DataItemGizmo_1 dataItemGizmo2 = new DataItemGizmo_1();
				return dataItemGizmo2;
			}
			if (item is ZAP.MixMaster.ZMixMasterPendingAlbumItem)
			{
				DataItemGizmo_2 dataItemGizmo3 = new DataItemGizmo_2();
				return dataItemGizmo3;
			}
			if (item is ZAP.MixMaster.ZMixMasterPendingMixListItem)
			{
				DataItemGizmo_3 dataItemGizmo4 = new DataItemGizmo_3();
				return dataItemGizmo4;
			}
			DataItemGizmo_4 dataItemGizmo = new DataItemGizmo_4();
			return dataItemGizmo;
		}

		/// <summary>
		/// Summary row for items that could not be downloaded. It has a fixed icon and title, and
		/// only its second line depends on the model. It is the only row class here that overrides
		/// HandleSelect.
		/// </summary>
		internal sealed class DataItemGizmo_0 : DataItemGizmo
		{
			private readonly TwoStringGizmo _g08;
			internal DataItemGizmo_0()
			{
				ColorGizmo colorGizmo1 = new ColorGizmo();
				ColorGizmo colorGizmo2 = new ColorGizmo();
				ImageGizmo imageGizmo1 = new ImageGizmo();
				TwoStringGizmo twoStringGizmo1 = new TwoStringGizmo();
				colorGizmo1.Color = ValrolioStyles.White;
				colorGizmo1.Bounds = DownloadManagerPage._z12;
				colorGizmo2.Name = DownloadManagerPage._z13;
				colorGizmo2.Color = (uint)ZColors.White;
				colorGizmo2.Bounds = DownloadManagerPage._z14;
				colorGizmo2.Transparency = 0;
				imageGizmo1.Bounds = DownloadManagerPage._z15;
				imageGizmo1.AssetName = DownloadManagerPage._z16;
				imageGizmo1.Align = ZAlign.Left;
				twoStringGizmo1.Bounds = DownloadManagerPage._z17;
				twoStringGizmo1.Line1Bounds = DownloadManagerPage._z18;
				twoStringGizmo1.Line1Text = LibraryBrowserStrings.UnableToDownload;
				twoStringGizmo1.Line1Style = ValrolioStyles.ListItemTitle;
				twoStringGizmo1.Line2Bounds = DownloadManagerPage._z19;
				twoStringGizmo1.Line2Style = ValrolioStyles.ListItemStatus;
				colorGizmo1.AttachTo(this);
				colorGizmo2.AttachTo(this);
				imageGizmo1.AttachTo(this);
				twoStringGizmo1.AttachTo(this);
				// Only the two-line text is kept, because the icon and title never change after
				// construction.
				this._g08 = twoStringGizmo1;
			}

			public override void HandleModelUpdate()
			{
				// The cast matches the factory, which creates this class only for
				// ValrolioAllUnableToDownloadsLibraryDataItem. The second line is the
				// ContentSummary text for the item's Count.
				ValrolioAllUnableToDownloadsLibraryDataItem _cast = (ValrolioAllUnableToDownloadsLibraryDataItem)this.model;
				this._g08.Line2Text = ContentSummary.GetSummaryForUnavailableItems(_cast.Count);
			}

			public override void HandleSelect()
			{
				ValrolioAllUnableToDownloadsLibraryDataItem _cast = (ValrolioAllUnableToDownloadsLibraryDataItem)this.model;
				// Selecting the row passes the item to the application's policy object. The other
				// row classes keep the base selection behaviour.
				LibraryBrowserApp.Instance.Policy.HandleSelectDataItem(_cast);
			}
		}

		/// <summary>
		/// Row for a pending track. Its layout matches DataItemGizmo_0, but the icon and both text
		/// lines are left blank until the model is set.
		/// </summary>
		internal sealed class DataItemGizmo_1 : DataItemGizmo
		{
			private readonly ImageGizmo _g20;
			private readonly TwoStringGizmo _g21;
			internal DataItemGizmo_1()
			{
				ColorGizmo colorGizmo1 = new ColorGizmo();
				ColorGizmo colorGizmo2 = new ColorGizmo();
				ImageGizmo imageGizmo1 = new ImageGizmo();
				TwoStringGizmo twoStringGizmo1 = new TwoStringGizmo();
				colorGizmo1.Color = ValrolioStyles.White;
				colorGizmo1.Bounds = DownloadManagerPage._z12;
				colorGizmo2.Name = DownloadManagerPage._z13;
				colorGizmo2.Color = (uint)ZColors.White;
				colorGizmo2.Bounds = DownloadManagerPage._z14;
				colorGizmo2.Transparency = 0;
				imageGizmo1.Bounds = DownloadManagerPage._z15;
				imageGizmo1.Align = ZAlign.Left;
				twoStringGizmo1.Bounds = DownloadManagerPage._z17;
				twoStringGizmo1.Line1Bounds = DownloadManagerPage._z18;
				twoStringGizmo1.Line1Style = ValrolioStyles.ListItemTitle;
				twoStringGizmo1.Line2Bounds = DownloadManagerPage._z19;
				twoStringGizmo1.Line2Style = ValrolioStyles.ListItemStatus;
				colorGizmo1.AttachTo(this);
				colorGizmo2.AttachTo(this);
				imageGizmo1.AttachTo(this);
				twoStringGizmo1.AttachTo(this);
				this._g20 = imageGizmo1;
				this._g21 = twoStringGizmo1;
			}

			public override void HandleModelUpdate()
			{
				ZAP.MixMaster.ZMixMasterPendingTrackItem _cast = (ZAP.MixMaster.ZMixMasterPendingTrackItem)this.model;
				// The icon comes from the shared pending-item image helper. The title and artist
				// come from the pending request's metadata, not from a media object.
				this._g20.Image = ValrolioPendingDownloadLibraryDataItem.GetImage(_cast);
				this._g21.Line1Text = _cast.PendingRequest.MetaData.Title;
				this._g21.Line2Text = _cast.PendingRequest.MetaData.Artist;
			}
		}

		/// <summary>
		/// Row for a pending album. It is built and updated exactly like DataItemGizmo_1; only the
		/// model type cast in HandleModelUpdate differs.
		/// </summary>
		internal sealed class DataItemGizmo_2 : DataItemGizmo
		{
			private readonly ImageGizmo _g24;
			private readonly TwoStringGizmo _g25;
			internal DataItemGizmo_2()
			{
				ColorGizmo colorGizmo1 = new ColorGizmo();
				ColorGizmo colorGizmo2 = new ColorGizmo();
				ImageGizmo imageGizmo1 = new ImageGizmo();
				TwoStringGizmo twoStringGizmo1 = new TwoStringGizmo();
				colorGizmo1.Color = ValrolioStyles.White;
				colorGizmo1.Bounds = DownloadManagerPage._z12;
				colorGizmo2.Name = DownloadManagerPage._z13;
				colorGizmo2.Color = (uint)ZColors.White;
				colorGizmo2.Bounds = DownloadManagerPage._z14;
				colorGizmo2.Transparency = 0;
				imageGizmo1.Bounds = DownloadManagerPage._z15;
				imageGizmo1.Align = ZAlign.Left;
				twoStringGizmo1.Bounds = DownloadManagerPage._z17;
				twoStringGizmo1.Line1Bounds = DownloadManagerPage._z18;
				twoStringGizmo1.Line1Style = ValrolioStyles.ListItemTitle;
				twoStringGizmo1.Line2Bounds = DownloadManagerPage._z19;
				twoStringGizmo1.Line2Style = ValrolioStyles.ListItemStatus;
				colorGizmo1.AttachTo(this);
				colorGizmo2.AttachTo(this);
				imageGizmo1.AttachTo(this);
				twoStringGizmo1.AttachTo(this);
				this._g24 = imageGizmo1;
				this._g25 = twoStringGizmo1;
			}

			public override void HandleModelUpdate()
			{
				ZAP.MixMaster.ZMixMasterPendingAlbumItem _cast = (ZAP.MixMaster.ZMixMasterPendingAlbumItem)this.model;
				this._g24.Image = ValrolioPendingDownloadLibraryDataItem.GetImage(_cast);
				this._g25.Line1Text = _cast.PendingRequest.MetaData.Title;
				this._g25.Line2Text = _cast.PendingRequest.MetaData.Artist;
			}
		}

		/// <summary>
		/// Row for a pending mix list. Its second line is set to empty once in the constructor and
		/// is never updated.
		/// </summary>
		internal sealed class DataItemGizmo_3 : DataItemGizmo
		{
			private readonly ImageGizmo _g28;
			private readonly TwoStringGizmo _g29;
			internal DataItemGizmo_3()
			{
				ColorGizmo colorGizmo1 = new ColorGizmo();
				ColorGizmo colorGizmo2 = new ColorGizmo();
				ImageGizmo imageGizmo1 = new ImageGizmo();
				TwoStringGizmo twoStringGizmo1 = new TwoStringGizmo();
				colorGizmo1.Color = ValrolioStyles.White;
				colorGizmo1.Bounds = DownloadManagerPage._z12;
				colorGizmo2.Name = DownloadManagerPage._z13;
				colorGizmo2.Color = (uint)ZColors.White;
				colorGizmo2.Bounds = DownloadManagerPage._z14;
				colorGizmo2.Transparency = 0;
				imageGizmo1.Bounds = DownloadManagerPage._z15;
				imageGizmo1.Align = ZAlign.Left;
				twoStringGizmo1.Bounds = DownloadManagerPage._z17;
				twoStringGizmo1.Line1Bounds = DownloadManagerPage._z18;
				twoStringGizmo1.Line1Style = ValrolioStyles.ListItemTitle;
				twoStringGizmo1.Line2Bounds = DownloadManagerPage._z19;
				twoStringGizmo1.Line2Text = ZStrings.Empty;
				twoStringGizmo1.Line2Style = ValrolioStyles.ListItemStatus;
				colorGizmo1.AttachTo(this);
				colorGizmo2.AttachTo(this);
				imageGizmo1.AttachTo(this);
				twoStringGizmo1.AttachTo(this);
				this._g28 = imageGizmo1;
				this._g29 = twoStringGizmo1;
			}

			public override void HandleModelUpdate()
			{
				ZAP.MixMaster.ZMixMasterPendingMixListItem _cast = (ZAP.MixMaster.ZMixMasterPendingMixListItem)this.model;
				this._g28.Image = ValrolioPendingDownloadLibraryDataItem.GetImage(_cast);
				// The first line is built by concatenating, in order, Like, LikeSep, LikePrefix,
				// the request title and LikeSuffix. Unlike the track and album rows, no artist is
				// shown.
				this._g29.Line1Text = LibraryBrowserStrings.Like + LibraryBrowserStrings.LikeSep + LibraryBrowserStrings.LikePrefix + _cast.PendingRequest.MetaData.Title + LibraryBrowserStrings.LikeSuffix;
			}
		}

		/// <summary>
		/// Row for an active download. It uses an ImageCacheGizmo and three separate TextGizmos
		/// placed with absolute rectangles instead of a TwoStringGizmo. The third line holds the
		/// download status.
		/// </summary>
		internal sealed class DataItemGizmo_4 : DataItemGizmo
		{
			internal readonly ImageCacheGizmo ImageGizmo;
			private readonly TextGizmo _g32;
			private readonly TextGizmo _g33;
			private readonly TextGizmo _g34;
			internal DataItemGizmo_4()
			{
				ColorGizmo colorGizmo1 = new ColorGizmo();
				ColorGizmo colorGizmo2 = new ColorGizmo();
				ImageCacheGizmo imageCacheGizmo1 = new ImageCacheGizmo();
				TextGizmo textGizmo1 = new TextGizmo();
				TextGizmo textGizmo2 = new TextGizmo();
				TextGizmo textGizmo3 = new TextGizmo();
				colorGizmo1.Color = ValrolioStyles.White;
				colorGizmo1.Bounds = DownloadManagerPage._z12;
				colorGizmo2.Name = DownloadManagerPage._z13;
				colorGizmo2.Color = (uint)ZColors.White;
				colorGizmo2.Bounds = DownloadManagerPage._z14;
				colorGizmo2.Transparency = 0;
				imageCacheGizmo1.Bounds = DownloadManagerPage._z15;
				imageCacheGizmo1.Align = ZAlign.Left;
				textGizmo1.Bounds = DownloadManagerPage._z38;
				textGizmo1.Style = ValrolioStyles.ListItemTitle;
				textGizmo2.Bounds = DownloadManagerPage._z39;
				// The second and third lines are sized 12 and 10. The third line is given no
				// style, so it keeps the TextGizmo default.
				textGizmo2.Size = 12;
				textGizmo2.Style = ValrolioStyles.ListItemStatus;
				textGizmo3.Bounds = DownloadManagerPage._z40;
				textGizmo3.Size = 10;
				colorGizmo1.AttachTo(this);
				colorGizmo2.AttachTo(this);
				imageCacheGizmo1.AttachTo(this);
				textGizmo1.AttachTo(this);
				textGizmo2.AttachTo(this);
				textGizmo3.AttachTo(this);
				this.ImageGizmo = imageCacheGizmo1;
				this._g32 = textGizmo1;
				this._g33 = textGizmo2;
				this._g34 = textGizmo3;
			}

			public override void HandleModelUpdate()
			{
				// Reached for every item the factory did not match. The text comes from the
				// download's MediaObject metadata, while the status line comes from the
				// pending-download helper.
				ZAP.MixMaster.ZMixMasterDownload _cast = (ZAP.MixMaster.ZMixMasterDownload)this.model;
				this.ImageGizmo.Image = ValrolioActiveDownloadLibraryDataItem.GetActiveImage(_cast);
				this._g32.Text = _cast.MediaObject.MetaData.Title;
				this._g33.Text = _cast.MediaObject.MetaData.Artist;
				this._g34.Text = ValrolioPendingDownloadLibraryDataItem.GetDownloadStatus(_cast);
			}
		}
	}
}
