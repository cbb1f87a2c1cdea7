/*
 * Defines the data browser's page: a fixed 640 by 432 layout with a background, a header, a
 * scrolling list and a footer of four text fields, plus one row gizmo type per kind of list item.
 * The list picks each row type by testing the item's runtime type in turn, and each row fills its
 * image URL and text from its item in HandleModelUpdate. Selecting a row hands the list's current
 * item to DataBrowserApp.Instance.HandleSelect. The page constructor creates the status text and
 * scrollbar before Init_DataListGizmo_0 wires them into the list.
 */
using System;
using System.IO;

using ZAP;
using ZAP.Core;
using ZAP.Utils;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaUtils;
using ZAP.MediaProvider;

using DataBrowser;

namespace PELVAVEL
{
	internal class BrowserPage : ZAP.Gizmos.PageGizmo
	{
	/// <summary>
	/// List whose rows vary by item type; its empty-list message and scrollbar come from the owning
	/// page through Init_DataListGizmo_0 and are not created here.
	/// </summary>
	internal sealed class DataListGizmo_0 : ZAP.Gizmos.DataListGizmo
	{
		private ZAP.Gizmos.DataStatusTextGizmo EmptyText;
		private ZAP.Gizmos.ScrollbarGizmo ScrollerBar;

		internal DataListGizmo_0()
		{
			// The row factory is hooked up at construction, before the page calls
			// Init_DataListGizmo_0 or gives the list a model.
			OnCreateItem += new CreateItemDelegate(this.CreateItemHandler_0);
		}

		/// <summary>
		/// Both arguments are stored and assigned to Scrollbar and StatusGizmo as given, so they
		/// must already exist. The bounds match EmptyText's, and the scrollbar's x of 632 is
		/// exactly 8 + 624, the list's right edge.
		/// </summary>
		internal void Init_DataListGizmo_0(ZAP.Gizmos.DataStatusTextGizmo EmptyText, ZAP.Gizmos.ScrollbarGizmo ScrollerBar)
		{
			this.EmptyText = EmptyText;
			this.ScrollerBar = ScrollerBar;

			Bounds = new ZRectangle(8, 64, 624, 361);
			LineHeight = 30;
			Selection = "Black.png";
			Scrollbar = ScrollerBar;
			StatusGizmo = EmptyText;
		}

		public override void HandleSelect()
		{
			// Only forwards the list's current item; what a selection does is decided by
			// DataBrowserApp.
			DataBrowserApp.Instance.HandleSelect(Current);
		}

		/// <summary>
		/// The tests run in order and the first match decides; for example, a ZCategory gets
		/// DataItemGizmo_2. An item matching none of the five types falls through to
		/// DataItemGizmo_6, which shows only its Label.
		/// </summary>
		private DataItemGizmo CreateItemHandler_0(IZDataItem item)
		{
			if ((item is ZChannel))
			{
				return new DataItemGizmo_1();
			}
			if ((item is ZCategory))
			{
				return new DataItemGizmo_2();
			}
			if ((item is ZMediaObject))
			{
				return new DataItemGizmo_3();
			}
			if ((item is ZPhoto))
			{
				return new DataItemGizmo_4();
			}
			if ((item is ZPreset))
			{
				return new DataItemGizmo_5();
			}
			return new DataItemGizmo_6();
		}
	}  // end of DataListGizmo_0

	/// <summary>
	/// Channel row: a logo from the "logos" cache in the left 48 columns, and the name from x 60 to
	/// 624, the list's width.
	/// </summary>
	internal sealed class DataItemGizmo_1 : ZAP.Gizmos.DataItemGizmo
	{
		private readonly ZAP.Gizmos.ImageCacheGizmo _logoImage;
		private readonly ZAP.Gizmos.TextGizmo _nameText;

		internal DataItemGizmo_1()
		{
			_logoImage = new ZAP.Gizmos.ImageCacheGizmo();
			_nameText = new ZAP.Gizmos.TextGizmo();


			// Create all of the child gizmos
			_logoImage.Bounds = new ZRectangle(0, 0, 48, 30);
			_logoImage.Cache = ZAP.ImageCache.ZImageCache.GetByName("logos");
			// Reads the page's private static name, which the static constructor has already set
			// by the time this runs.
			_logoImage.AssetName = BrowserPage.LogoAssetName;
			_nameText.Bounds = new ZRectangle(60, 0, 564, 30);
			_nameText.Style = DataBrowserStyles.ItemTextStyle;


			// Attach child gizmos to their parents
			_logoImage.AttachTo(this);
			_nameText.AttachTo(this);
		}

		public override void HandleModelUpdate()
		{
			ZChannel channel = (ZChannel)model;
			_logoImage.URL = channel.SmallLogoURI;
			// The shown name comes from DataBrowserApp.GetChannelName, not directly from a field
			// of the channel.
			_nameText.Text = DataBrowserApp.GetChannelName(channel);
		}
	}  // end of DataItemGizmo_1

	/// <summary>
	/// Category row, laid out like the channel row but with its own asset name.
	/// </summary>
	internal sealed class DataItemGizmo_2 : ZAP.Gizmos.DataItemGizmo
	{
		private readonly ZAP.Gizmos.ImageCacheGizmo _logoImage;
		private readonly ZAP.Gizmos.TextGizmo _nameText;

		internal DataItemGizmo_2()
		{
			_logoImage = new ZAP.Gizmos.ImageCacheGizmo();
			_nameText = new ZAP.Gizmos.TextGizmo();

			// Create all of the child gizmos
			_logoImage.Bounds = new ZRectangle(0, 0, 48, 30);
			_logoImage.Cache = ZAP.ImageCache.ZImageCache.GetByName("logos");
			_logoImage.AssetName = BrowserPage.CategoryLogoAssetName;
			_nameText.Bounds = new ZRectangle(60, 0, 564, 30);
			_nameText.Style = DataBrowserStyles.ItemTextStyle;

			// Attach child gizmos to their parents
			_logoImage.AttachTo(this);
			_nameText.AttachTo(this);
		}

		public override void HandleModelUpdate()
		{
			ZCategory category = (ZCategory)model;
			_logoImage.URL = category.SmallLogoURI;
			_nameText.Text = DataBrowserApp.GetCategoryName(category);
		}
	}  // end of DataItemGizmo_2

	/// <summary>
	/// Media row: art from the "albumart" cache and the title, both taken from the item's MetaData.
	/// </summary>
	internal sealed class DataItemGizmo_3 : ZAP.Gizmos.DataItemGizmo
	{
		private readonly ZAP.Gizmos.ImageCacheGizmo _albumArtImage;
		private readonly ZAP.Gizmos.TextGizmo _titleText;

		internal DataItemGizmo_3()
		{
			_albumArtImage = new ZAP.Gizmos.ImageCacheGizmo();
			_titleText = new ZAP.Gizmos.TextGizmo();

			// Create all of the child gizmos
			_albumArtImage.Bounds = new ZRectangle(0, 0, 48, 30);
			_albumArtImage.Cache = ZAP.ImageCache.ZImageCache.GetByName("albumart");
			_albumArtImage.AssetName = BrowserPage.LogoAssetName;
			_titleText.Bounds = new ZRectangle(60, 0, 564, 30);
			_titleText.Style = DataBrowserStyles.ItemTextStyle;

			// Attach child gizmos to their parents
			_albumArtImage.AttachTo(this);
			_titleText.AttachTo(this);
		}

		public override void HandleModelUpdate()
		{
			ZMediaObject mediaObject = (ZMediaObject)model;
			// If MetaData is null, this line throws NullReferenceException.
			_albumArtImage.URL = mediaObject.MetaData.AlbumArtURI;
			_titleText.Text = mediaObject.MetaData.Title;
		}
	}  // end of DataItemGizmo_3

	/// <summary>
	/// Photo row using the "thumbnails" cache, with "checkerboard.png" as its asset name instead of
	/// a page constant.
	/// </summary>
	internal sealed class DataItemGizmo_4 : ZAP.Gizmos.DataItemGizmo
	{
		private readonly ZAP.Gizmos.ImageCacheGizmo _thumbnailImage;
		private readonly ZAP.Gizmos.TextGizmo _captionText;

		internal DataItemGizmo_4()
		{
			_thumbnailImage = new ZAP.Gizmos.ImageCacheGizmo();
			_captionText = new ZAP.Gizmos.TextGizmo();


			// Create all of the child gizmos
			_thumbnailImage.Bounds = new ZRectangle(0, 0, 48, 30);
			_thumbnailImage.Cache = ZAP.ImageCache.ZImageCache.GetByName("thumbnails");
			_thumbnailImage.AssetName = "checkerboard.png";
			_captionText.Bounds = new ZRectangle(60, 0, 564, 30);
			_captionText.Style = DataBrowserStyles.ItemTextStyle;


			// Attach child gizmos to their parents
			_thumbnailImage.AttachTo(this);
			_captionText.AttachTo(this);
		}

		public override void HandleModelUpdate()
		{
			ZPhoto photo = (ZPhoto)model;
			_thumbnailImage.URL = photo.Image;
			_captionText.Text = photo.Caption;
		}
	}  // end of DataItemGizmo_4

	/// <summary>
	/// Preset row with two text fields and no image; the label takes the 48-wide left slot.
	/// </summary>
	internal sealed class DataItemGizmo_5 : ZAP.Gizmos.DataItemGizmo
	{
		private readonly ZAP.Gizmos.TextGizmo _labelText;
		private readonly ZAP.Gizmos.TextGizmo _providerText;

		internal DataItemGizmo_5()
		{
			_labelText = new ZAP.Gizmos.TextGizmo();
			_providerText = new ZAP.Gizmos.TextGizmo();


			// Create all of the child gizmos
			_labelText.Bounds = new ZRectangle(0, 0, 48, 30);
			_labelText.Style = DataBrowserStyles.ItemTextStyle;
			_providerText.Bounds = new ZRectangle(60, 0, 564, 30);
			_providerText.Style = DataBrowserStyles.ItemTextStyle;


			// Attach child gizmos to their parents
			_labelText.AttachTo(this);
			_providerText.AttachTo(this);
		}

		public override void HandleModelUpdate()
		{
			ZPreset preset = (ZPreset)model;
			_labelText.Text = preset.Label;
			// When MediaProviderName is null, the field shows ServiceURI prefixed by ", ";
			// otherwise it shows the provider name alone.
			_providerText.Text = preset.MediaProviderName == null ? (ZString)", " + preset.ServiceURI : preset.MediaProviderName;
		}
	}  // end of DataItemGizmo_5

	/// <summary>
	/// Fallback row for any other item type; it reads only IZDataItem.Label, so any item can use
	/// it, and its text spans the full 628 width.
	/// </summary>
	internal sealed class DataItemGizmo_6 : ZAP.Gizmos.DataItemGizmo
	{
		private readonly ZAP.Gizmos.TextGizmo _labelText;

		internal DataItemGizmo_6()
		{
			_labelText = new ZAP.Gizmos.TextGizmo();


			// Create all of the child gizmos
			_labelText.Bounds = new ZRectangle(0, 0, 628, 30);
			_labelText.Style = DataBrowserStyles.ItemTextStyle;


			// Attach child gizmos to their parents
			_labelText.AttachTo(this);
		}

		public override void HandleModelUpdate()
		{
			IZDataItem preset = model;
			_labelText.Text = preset.Label;
		}
	}  // end of DataItemGizmo_6


	internal readonly ZAP.Gizmos.ImageCacheGizmo Background;
	internal readonly ZAP.Gizmos.TextGizmo Header;
	internal readonly DataListGizmo_0 List;
	internal readonly ZAP.Gizmos.DataStatusTextGizmo EmptyText;
	internal readonly ZAP.Gizmos.ScrollbarGizmo ScrollerBar;
	/// <summary>
	/// Footer text fields; the constructor sets only their layout and style, never their text.
	/// </summary>
	internal readonly ZAP.Gizmos.TextGizmo Type;
	internal readonly ZAP.Gizmos.TextGizmo Status;
	internal readonly ZAP.Gizmos.TextGizmo Total;
	internal readonly ZAP.Gizmos.TextGizmo Path;

	private static readonly ZAP.Core.ZString LogoAssetName;
	private static readonly ZAP.Core.ZString CategoryLogoAssetName;

	/// <summary>
	/// The static constructor runs before the first use of either name, so the row gizmos that read
	/// them see the assigned values.
	/// </summary>
	static BrowserPage()
	{
		LogoAssetName = "logo.png";
		CategoryLogoAssetName = "categorylogo.png";
	}

	internal BrowserPage()
	{
		// Create all of the child gizmos
		ZAP.Gizmos.ColorGizmo backgroundColor = new ZAP.Gizmos.ColorGizmo();
		Background = new ZAP.Gizmos.ImageCacheGizmo();
		Header = new ZAP.Gizmos.TextGizmo();
		List = new DataListGizmo_0();
		EmptyText = new ZAP.Gizmos.DataStatusTextGizmo();
		ScrollerBar = new ZAP.Gizmos.ScrollbarGizmo();
		Type = new ZAP.Gizmos.TextGizmo();
		Status = new ZAP.Gizmos.TextGizmo();
		Total = new ZAP.Gizmos.TextGizmo();
		Path = new ZAP.Gizmos.TextGizmo();

		Bounds = new ZRectangle(0, 0, 640, 432);
		backgroundColor.Bounds = new ZRectangle(0, 0, 640, 432);
		backgroundColor.Color = 4286019583U;
		Background.Bounds = new ZRectangle(0, 0, 640, 432);
		Background.Cache = ZAP.ImageCache.ZImageCache.GetByName("logos");
		Header.Bounds = new ZRectangle(0, 8, 640, 19);
		Header.Size = 10;
		Header.Style = DataBrowserStyles.HeaderStyle;
		// This call comes after EmptyText and ScrollerBar are constructed above; placed earlier,
		// it would pass null fields into the list.
		List.Init_DataListGizmo_0(EmptyText, ScrollerBar);
		EmptyText.EmptyText = DataBrowserStrings.EmptyListMessage;
		// Same rectangle as the list, so the empty-list message occupies the list area.
		EmptyText.Bounds = new ZRectangle(8, 64, 624, 361);
		EmptyText.Style = DataBrowserStyles.EmptyTextStyle;
		ScrollerBar.BackgroundName = "Black.png";
		ScrollerBar.Bounds = new ZRectangle(632, 64, 8, 361);
		ScrollerBar.CarName = "White.png";
		// Footer row at y 414, left to right: Type 8 to 80, Status 80 to 430, Total 432 to 532,
		// Path 534 to 632.
		Type.Bounds = new ZRectangle(8, 414, 72, 18);
		Type.Style = DataBrowserStyles.TypeTextStyle;
		Status.Bounds = new ZRectangle(80, 414, 350, 18);
		Status.Size = 8;
		Status.Style = DataBrowserStyles.StatusTextStyle;
		Total.Bounds = new ZRectangle(432, 414, 100, 18);
		Total.Size = 8;
		Total.Style = DataBrowserStyles.TotalTextStyle;
		Path.Bounds = new ZRectangle(534, 414, 98, 18);
		Path.Size = 8;
		Path.Style = DataBrowserStyles.PathTextStyle;


		// Attach child gizmos to their parents
		backgroundColor.AttachTo(this);
		Background.AttachTo(this);
		Header.AttachTo(this);
		List.AttachTo(this);
		EmptyText.AttachTo(this);
		ScrollerBar.AttachTo(this);
		Type.AttachTo(this);
		Status.AttachTo(this);
		Total.AttachTo(this);
		Path.AttachTo(this);
	}
	}
}
