using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.MediaUtils;
using ZAP.MixMaster;
using Valrolio.Gizmos;

namespace Community.PELVAVEL
{
	internal class RecommendationsPage : DataListPageGizmo
	{
		internal readonly ValrolioDataListGizmo myList;

		internal readonly ValrolioDataStatusTextGizmo EmptyText;

		internal readonly ValrolioScrollbarGizmo Scroller;

		internal RecommendationsPage()
		{
			this.myList = new ValrolioDataListGizmo();
			this.myList.OnCreateItem += this.CreateItem;
			this.EmptyText = new ValrolioDataStatusTextGizmo();
			this.Scroller = new ValrolioScrollbarGizmo();
			base.Bounds = ValrolioStyles.FullScreen;
			this.Title = CommunityStrings.FriendRecommendations;
			this.List = this.myList;
			this.myList.Bounds = _listBounds;
			this.myList.Scrollbar = this.Scroller;
			this.myList.ScrollingItem = ScrollingItems.Selection;
			this.myList.StatusGizmo = this.EmptyText;
			IZDataList dataList = ZData.Resolve(_listModel);
			this.myList.Model = dataList;
			this.EmptyText.Bounds = _emptyTextBounds;
			this.EmptyText.Size = 15;
			this.EmptyText.Align = ZAlign.Center;
			this.EmptyText.Ellipsis = ZAlign.Right;
			this.EmptyText.EmptyText = CommunityStrings.RecommendationsEmptyText;
			this.Scroller.BackgroundName = _scrollbarBackground;
			this.Scroller.Bounds = _scrollbarBounds;
			this.Scroller.CarName = _scrollbarCar;
			this.myList.AttachTo(this);
			this.EmptyText.AttachTo(this);
			this.Scroller.AttachTo(this);
		}

		private DataItemGizmo CreateItem(IZDataItem item)
		{
			DataItemGizmo gizmo = new RecommendationItem();
			return gizmo;
		}

		private static readonly ZString _listModel = "Library/Music/Recommendations";
		private static readonly ZString _scrollbarBackground = "browse/scrollbg.png";
		private static readonly ZString _scrollbarCar = "browse/scroll_car.png";
		private static readonly ZString _artAsset = "music.png";
		private static readonly ZString _mixlistAsset = "Social/Recommendations_20x16.png";
		private static readonly ZString _newAsset = "Social/new_recommendation.png";
		private static readonly ZString _separatorAsset = "browse/nrowbg.png";
		private static readonly ZRectangle _listBounds = new ZRectangle(0, 25, 240, 270);
		private static readonly ZRectangle _emptyTextBounds = new ZRectangle(20, 110, 200, 15);
		private static readonly ZRectangle _scrollbarBounds = new ZRectangle(233, 23, 7, 270);
		private static readonly ZRectangle _artBounds = new ZRectangle(0, 0, 43, 43);
		private static readonly ZRectangle _titleBounds = new ZRectangle(45, 0, 168, 20);
		private static readonly ZRectangle _artistBounds = new ZRectangle(45, 20, 168, 12);
		private static readonly ZRectangle _recommenderBounds = new ZRectangle(45, 32, 168, 12);
		private static readonly ZRectangle _separatorBounds = new ZRectangle(0, 45, 240, 1);

		internal sealed class RecommendationItem : DataItemGizmo
		{
			private readonly ImageCacheGizmo _art;
			private readonly TextGizmo _title;
			private readonly TextGizmo _artist;
			private readonly TextGizmo _recommender;
			private readonly ImageGizmo _mixlistIcon;
			private readonly ImageGizmo _newIcon;

			internal RecommendationItem()
			{
				this._art = new ImageCacheGizmo();
				this._title = new TextGizmo();
				this._artist = new TextGizmo();
				this._recommender = new TextGizmo();
				this._mixlistIcon = new ImageGizmo();
				this._newIcon = new ImageGizmo();
				ImageGizmo separator = new ImageGizmo();
				this._art.Bounds = _artBounds;
				this._art.Cache = ValrolioStyles.AlbumArt;
				this._art.AssetName = _artAsset;
				this._title.Bounds = _titleBounds;
				this._title.Align = ZAlign.Left;
				this._title.Size = 15;
				this._artist.Bounds = _artistBounds;
				this._artist.Size = 12;
				this._recommender.Bounds = _recommenderBounds;
				this._recommender.Size = 12;
				this._mixlistIcon.AssetName = _mixlistAsset;
				this._newIcon.AssetName = _newAsset;
				this._newIcon.Bounds = _artBounds;
				separator.AssetName = _separatorAsset;
				separator.Bounds = _separatorBounds;
				this._art.AttachTo(this);
				this._title.AttachTo(this);
				this._artist.AttachTo(this);
				this._recommender.AttachTo(this);
				this._mixlistIcon.AttachTo(this);
				this._newIcon.AttachTo(this);
				separator.AttachTo(this);
			}

			public override void HandleModelUpdate()
			{
				ZMixMediaObject m = (ZMixMediaObject)this.model;
				this._art.URL = m.MetaData.AlbumArtURI;
				this._title.Text = m.MetaData.Title;
				this._artist.Text = m.MetaData.Artist;
				ZMixMetaData mixMetaData = (ZMixMetaData)m.MetaData;
				this._recommender.Text = CommunityStrings.From + ZStrings.Space + (mixMetaData.Recommender == null ? ZStrings.Space : mixMetaData.Recommender);
				this._mixlistIcon.Visible = m.ImplementationName == Community.sMixlist;
				this._newIcon.Visible = m.PlayCount == 0;
			}

			public override void HandleSelect()
			{
				ZMixMediaObject m = (ZMixMediaObject)this.model;
				Community.Instance.PlaySong(m);
			}
		}

	}
}

namespace Community
{
	internal class RemoteLibraryPage : DataListPageGizmo
	{
		internal readonly ValrolioDataListGizmo MyList;
		internal readonly ValrolioDataStatusTextGizmo EmptyText;

		internal readonly ScrollbarGizmo scrollbar;

		internal RemoteLibraryPage()
		{
			this.MyList = new ValrolioDataListGizmo();
			this.MyList.OnCreateItem += this.CreateItem;
			this.EmptyText = new ValrolioDataStatusTextGizmo();
			this.scrollbar = new ScrollbarGizmo();
			base.Bounds = ValrolioStyles.FullScreen;
			this.Title = _pageTitle;
			this.List = this.MyList;
			this.MyList.Bounds = _listBounds;
			this.MyList.Scroller = _scroller;
			this.MyList.Scrollbar = this.scrollbar;
			this.MyList.StatusGizmo = this.EmptyText;
			this.EmptyText.Bounds = _emptyTextBounds;
			this.EmptyText.Size = 15;
			this.EmptyText.Align = ZAlign.Center;
			this.EmptyText.Ellipsis = ZAlign.Right;
			this.EmptyText.EmptyText = _emptyText;
			this.scrollbar.BackgroundName = _scrollbarBackground;
			this.scrollbar.Bounds = _scrollbarBounds;
			this.scrollbar.CarName = _scrollbarCar;
			this.MyList.AttachTo(this);
			this.EmptyText.AttachTo(this);
			this.scrollbar.AttachTo(this);
		}


		private DataItemGizmo CreateItem(IZDataItem item)
		{
			if (item is ZArtistMediaObject)
			{
				DataItemGizmo artistGizmo = new ArtistItem();
				return artistGizmo;
			}

			if (item is ZAlbumMediaObject)
			{
				DataItemGizmo albumGizmo = new AlbumItem();
				return albumGizmo;
			}

			if (item is ZGenreMediaObject)
			{
				DataItemGizmo genreGizmo = new GenreItem();
				return genreGizmo;
			}

			if (item is ZRemotePlaylistMediaObject)
			{
				DataItemGizmo playlistGizmo = new PlaylistItem();
				return playlistGizmo;
			}

			if (item is ZMediaObject)
			{
				DataItemGizmo trackGizmo = new TrackItem();
				return trackGizmo;
			}

			if (item is ZRemoteLibrary)
			{
				DataItemGizmo libraryGizmo = new LibraryItem();
				return libraryGizmo;
			}

			if (item is ZRemoteDataItem)
			{
				DataItemGizmo remoteGizmo = new RemoteItem();
				return remoteGizmo;
			}

			DataItemGizmo defaultGizmo = new DefaultItem();
			return defaultGizmo;
		}

		private static readonly ZString _pageTitle;
		private static readonly ZString _scroller;
		private static readonly ZString _emptyText;
		private static readonly ZString _scrollbarBackground;
		private static readonly ZString _scrollbarCar;
		private static readonly ZString _artistAsset;
		private static readonly ZString _albumAsset;
		private static readonly ZString _genreAsset;
		private static readonly ZString _playlistAsset;
		private static readonly ZString _trackAsset;
		private static readonly ZString _libraryAsset;
		private static readonly ZString _itemAsset;
		private static readonly ZRectangle _listBounds;
		private static readonly ZRectangle _emptyTextBounds;
		private static readonly ZRectangle _scrollbarBounds;
		private static readonly ZRectangle _iconBounds;
		private static readonly ZRectangle _titleBounds;
		private static readonly ZRectangle _dividerBounds;
		private static readonly ZRectangle _subtitleBounds;
		private static readonly ZRectangle _labelBounds;

		internal sealed class ArtistItem : DataItemGizmo
		{
			private readonly ImageCacheGizmo _art;
			private readonly TextGizmo _title;

			internal ArtistItem()
			{
				this._art = new ImageCacheGizmo();
				this._title = new TextGizmo();
				ColorGizmo divider = new ColorGizmo();
				this._art.Bounds = _iconBounds;
				this._art.Cache = ValrolioStyles.AlbumArt;
				this._art.AssetName = _artistAsset;
				this._title.Bounds = _titleBounds;
				this._title.Size = 15;
				divider.Color = 0xFFC6DFF7;
				divider.Bounds = _dividerBounds;
				this._art.AttachTo(this);
				this._title.AttachTo(this);
				divider.AttachTo(this);
			}

			public override void HandleModelUpdate()
			{
				ZArtistMediaObject m = (ZArtistMediaObject)this.model;
				this._art.URL = m.MetaData.ArtistArtURI;
				this._title.Text = m.MetaData.Title;
			}
		}

		internal sealed class AlbumItem : DataItemGizmo
		{
			private readonly ImageCacheGizmo _art;
			private readonly TextGizmo _title;

			internal AlbumItem()
			{
				this._art = new ImageCacheGizmo();
				this._title = new TextGizmo();
				ColorGizmo divider = new ColorGizmo();
				this._art.Bounds = _iconBounds;
				this._art.Cache = ValrolioStyles.AlbumArt;
				this._art.AssetName = _albumAsset;
				this._title.Bounds = _titleBounds;
				this._title.Size = 15;
				divider.Color = 0xFFC6DFF7;
				divider.Bounds = _dividerBounds;
				this._art.AttachTo(this);
				this._title.AttachTo(this);
				divider.AttachTo(this);
			}

			public override void HandleModelUpdate()
			{
				ZAlbumMediaObject m = (ZAlbumMediaObject)this.model;
				this._art.URL = m.MetaData.AlbumArtURI;
				this._title.Text = m.MetaData.Title;
			}
		}

		internal sealed class GenreItem : DataItemGizmo
		{
			private readonly ImageCacheGizmo _art;
			private readonly TextGizmo _title;

			internal GenreItem()
			{
				this._art = new ImageCacheGizmo();
				this._title = new TextGizmo();
				ColorGizmo divider = new ColorGizmo();
				this._art.Bounds = _iconBounds;
				this._art.Cache = ValrolioStyles.AlbumArt;
				this._art.AssetName = _genreAsset;
				this._title.Bounds = _titleBounds;
				this._title.Size = 15;
				divider.Color = 0xFFC6DFF7;
				divider.Bounds = _dividerBounds;
				this._art.AttachTo(this);
				this._title.AttachTo(this);
				divider.AttachTo(this);
			}

			public override void HandleModelUpdate()
			{
				ZGenreMediaObject m = (ZGenreMediaObject)this.model;
				this._art.URL = m.MetaData.AlbumArtURI;
				this._title.Text = m.MetaData.Title;
			}
		}

		internal sealed class PlaylistItem : DataItemGizmo
		{
			private readonly ImageCacheGizmo _art;
			private readonly TextGizmo _title;

			internal PlaylistItem()
			{
				this._art = new ImageCacheGizmo();
				this._title = new TextGizmo();
				ColorGizmo divider = new ColorGizmo();
				this._art.Bounds = _iconBounds;
				this._art.Cache = ValrolioStyles.AlbumArt;
				this._art.AssetName = _playlistAsset;
				this._title.Bounds = _titleBounds;
				this._title.Size = 15;
				divider.Color = 0xFFC6DFF7;
				divider.Bounds = _dividerBounds;
				this._art.AttachTo(this);
				this._title.AttachTo(this);
				divider.AttachTo(this);
			}

			public override void HandleModelUpdate()
			{
				ZRemotePlaylistMediaObject m = (ZRemotePlaylistMediaObject)this.model;
				this._art.URL = m.MetaData.AlbumArtURI;
				this._title.Text = m.MetaData.Title;
			}
		}

		internal sealed class TrackItem : DataItemGizmo
		{
			private readonly ImageCacheGizmo _art;
			private readonly TextGizmo _title;
			private readonly TextGizmo _subtitle;

			internal TrackItem()
			{
				this._art = new ImageCacheGizmo();
				this._title = new TextGizmo();
				this._subtitle = new TextGizmo();
				ColorGizmo divider = new ColorGizmo();
				this._art.Bounds = _iconBounds;
				this._art.Cache = ValrolioStyles.AlbumArt;
				this._art.AssetName = _trackAsset;
				this._title.Bounds = _titleBounds;
				this._title.Size = 15;
				this._subtitle.Bounds = _subtitleBounds;
				this._subtitle.Size = 10;
				divider.Color = 0xFFC6DFF7;
				divider.Bounds = _dividerBounds;
				this._art.AttachTo(this);
				this._title.AttachTo(this);
				this._subtitle.AttachTo(this);
				divider.AttachTo(this);
			}

			public override void HandleModelUpdate()
			{
				ZMediaObject m = (ZMediaObject)this.model;
				this._art.URL = m.MetaData.TrackArtURI;
				this._title.Text = m.MetaData.Title;
				this._subtitle.Text = m.MetaData.Artist;
			}
		}

		internal sealed class LibraryItem : DataItemGizmo
		{
			private readonly TextGizmo _label;

			internal LibraryItem()
			{
				ImageGizmo icon = new ImageGizmo();
				this._label = new TextGizmo();
				ColorGizmo divider = new ColorGizmo();
				icon.Bounds = _iconBounds;
				icon.AssetName = _libraryAsset;
				this._label.Bounds = _labelBounds;
				this._label.Size = 15;
				divider.Color = 0xFFC6DFF7;
				divider.Bounds = _dividerBounds;
				icon.AttachTo(this);
				this._label.AttachTo(this);
				divider.AttachTo(this);
			}

			public override void HandleModelUpdate()
			{
				ZRemoteLibrary m = (ZRemoteLibrary)this.model;
				this._label.Text = m.Label;
			}
		}

		internal sealed class RemoteItem : DataItemGizmo
		{
			private readonly ImageCacheGizmo _art;
			private readonly TextGizmo _label;

			internal RemoteItem()
			{
				this._art = new ImageCacheGizmo();
				this._label = new TextGizmo();
				ColorGizmo divider = new ColorGizmo();
				this._art.Bounds = _iconBounds;
				this._art.Cache = ValrolioStyles.AlbumArt;
				this._art.AssetName = _trackAsset;
				this._label.Bounds = _labelBounds;
				this._label.Size = 15;
				divider.Color = 0xFFC6DFF7;
				divider.Bounds = _dividerBounds;
				this._art.AttachTo(this);
				this._label.AttachTo(this);
				divider.AttachTo(this);
			}

			public override void HandleModelUpdate()
			{
				ZRemoteDataItem m = (ZRemoteDataItem)this.model;
				this._art.URL = m.Image;
				this._label.Text = m.Label;
			}
		}

		internal sealed class DefaultItem : DataItemGizmo
		{
			private readonly TextGizmo _label;

			internal DefaultItem()
			{
				ImageGizmo icon = new ImageGizmo();
				this._label = new TextGizmo();
				ColorGizmo divider = new ColorGizmo();
				icon.Bounds = _iconBounds;
				icon.AssetName = _itemAsset;
				this._label.Bounds = _labelBounds;
				this._label.Size = 15;
				divider.Color = 0xFFC6DFF7;
				divider.Bounds = _dividerBounds;
				icon.AttachTo(this);
				this._label.AttachTo(this);
				divider.AttachTo(this);
			}

			public override void HandleModelUpdate()
			{
				IZDataItem m = this.model;
				this._label.Text = m.Label;
			}
		}

	}
}
