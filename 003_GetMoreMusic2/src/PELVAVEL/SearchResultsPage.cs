/*
 * Builds a search-results page that shows matches as a scrolling list, with a text gizmo for
 * status and another for an empty list. The constructor creates the list, scrollbar and both text
 * gizmos, hands the list and status text to the base page, and links the scrollbar and empty text
 * to the list. Each result row is built on demand by CreateMatchItem: albums get an AlbumItemGizmo
 * and every other item gets a MediaItemGizmo. Choosing a row sends the album or media object back
 * to GetMoreMusicApp.Instance.
 */
namespace GetMoreMusic2
{
  namespace PELVAVEL {
    /**
     * Gizmo wrapper for container
     */
    internal class SearchResultsPage : global::Valrolio.Gizmos.ValrolioDataListPageGizmo {
      /// <summary>
      /// The list whose OnCreateItem factory builds one row gizmo per data item.
      /// </summary>
      internal readonly global::Valrolio.Gizmos.ValrolioDataListGizmo MatchList;
      internal readonly global::Valrolio.Gizmos.ValrolioScrollbarGizmo Scroller;
      internal readonly global::Valrolio.Gizmos.ValrolioDataStatusTextGizmo EmptyText;
      internal readonly global::ZAP.Gizmos.TextGizmo StatusText;
  
      /**
       * Constructor
       */
      internal SearchResultsPage () {
        MatchList = new global::Valrolio.Gizmos.ValrolioDataListGizmo ();
        // Hooks the row factory before any other setup, so every row the list later creates goes
        // through CreateMatchItem.
        MatchList.OnCreateItem += CreateMatchItem;
        Scroller = new global::Valrolio.Gizmos.ValrolioScrollbarGizmo ();
        EmptyText = new global::Valrolio.Gizmos.ValrolioDataStatusTextGizmo ();
        StatusText = new global::ZAP.Gizmos.TextGizmo ();
        Bounds = new global::ZAP.Graphics.ZRectangle (Left, Top, Width, Height);
        // Passes the list and status text to the base page, which uses them through its List and
        // Status properties.
        List = MatchList;
        Status = StatusText;
        MatchList.Scrollbar = Scroller;
        // The list gets its own empty-state gizmo, separate from StatusText, and it shows
        // NoResultsMessage.
        MatchList.StatusGizmo = EmptyText;
        EmptyText.EmptyText = global::GetMoreMusic2.GetMoreMusicStrings.NoResultsMessage;
        // EmptyText and StatusText use the same 8,8,304,104 rectangle, so both draw in the same
        // area.
        EmptyText.Bounds = new global::ZAP.Graphics.ZRectangle (8, 8, 304, 104);
        EmptyText.Style = global::Valrolio.Gizmos.ValrolioStyles.ListItemTitle;
        StatusText.Bounds = new global::ZAP.Graphics.ZRectangle (8, 8, 304, 104);
        StatusText.Style = global::Valrolio.Gizmos.ValrolioStyles.ListItemTitle;
        MatchList.AttachTo (this);
        Scroller.AttachTo (this);
        EmptyText.AttachTo (this);
        StatusText.AttachTo (this);
      }

      /**
       * Gizmo factory for MatchList
       */
      private global::ZAP.Gizmos.DataItemGizmo CreateMatchItem (global::ZAP.Core.IZDataItem item) {
        if (item is global::ZAP.MediaUtils.ZAlbumMediaObject) return new AlbumItemGizmo();
        return new MediaItemGizmo();
      }
  
      /**
       * Gizmo wrapper for container
       */
      internal sealed class AlbumItemGizmo : global::ZAP.Gizmos.DataItemGizmo {
        private readonly global::ZAP.Gizmos.ImageCacheGizmo albumArt;
        private readonly global::ZAP.Gizmos.TwoStringGizmo albumText;

        /**
         * Constructor
         */
        internal AlbumItemGizmo() {
          global::ZAP.Gizmos.ColorGizmo highlight = new global::ZAP.Gizmos.ColorGizmo ();
          albumArt = new global::ZAP.Gizmos.ImageCacheGizmo ();
          albumText = new global::ZAP.Gizmos.TwoStringGizmo ();
          highlight.Color = global::Valrolio.Gizmos.ValrolioStyles.White;
          highlight.Bounds = new global::ZAP.Graphics.ZRectangle (2, 4, 300, 96);
          albumArt.Align = global::ZAP.Graphics.ZAlign.Left | global::ZAP.Graphics.ZAlign.Center;
          albumArt.Bounds = new global::ZAP.Graphics.ZRectangle (8, 16, 80, 80);
          albumArt.AssetName = @"Resources/default-album";
          albumText.Bounds = new global::ZAP.Graphics.ZRectangle (96, 16, 8, 80);
          albumText.Line1Bounds = new global::ZAP.Graphics.ZRectangle (16, 10, 8, 60);
          albumText.Line1Style = global::Valrolio.Gizmos.ValrolioStyles.ListItemTitle;
          albumText.Line2Bounds = new global::ZAP.Graphics.ZRectangle (16, 10, 8, 60);
          albumText.Line2Style = global::Valrolio.Gizmos.ValrolioStyles.ListItemStatus;
          highlight.AttachTo (this);
          albumArt.AttachTo (this);
          albumText.AttachTo (this);
        }

        /// <summary>
        /// Looks up the shared "albumart" image cache on every model update and sets it before the
        /// URL. The direct cast throws if the model is not an album.
        /// </summary>
        public override void HandleModelUpdate() {
          global::ZAP.MediaUtils.ZAlbumMediaObject album = (global::ZAP.MediaUtils.ZAlbumMediaObject)model;
          albumArt.Cache = global::ZAP.ImageCache.ZImageCache.GetByName ("albumart");
          albumArt.URL = album.MetaData.AlbumArtURI;
          albumText.Line1Text = album.MetaData.Title;
          // The second line shows the year as plain text, so a year of 1999 shows as "1999".
          albumText.Line2Text = album.MetaData.Year.ToString ();
        }

        /// <summary>
        /// Selecting an album opens its tracks by passing the album object to ShowTracks.
        /// </summary>
        public override void HandleSelect() {
          GetMoreMusicApp.Instance.ShowTracks((global::ZAP.MediaUtils.ZAlbumMediaObject)Model);
        }
      }
  
      /**
       * Gizmo wrapper for container
       */
      internal sealed class MediaItemGizmo : global::ZAP.Gizmos.DataItemGizmo {
        private readonly global::ZAP.Gizmos.ImageCacheGizmo mediaArt;
        private readonly global::ZAP.Gizmos.TwoStringGizmo mediaText;

        /**
         * Constructor
         */
        internal MediaItemGizmo() {
          global::ZAP.Gizmos.ColorGizmo highlight = new global::ZAP.Gizmos.ColorGizmo ();
          mediaArt = new global::ZAP.Gizmos.ImageCacheGizmo ();
          mediaText = new global::ZAP.Gizmos.TwoStringGizmo ();
          highlight.Color = global::Valrolio.Gizmos.ValrolioStyles.White;
          highlight.Bounds = new global::ZAP.Graphics.ZRectangle (2, 4, 300, 96);
          // Unlike the album row, the image cache is set once here rather than on each model
          // update.
          mediaArt.Cache = global::ZAP.ImageCache.ZImageCache.GetByName ("albumart");
          mediaArt.Align = global::ZAP.Graphics.ZAlign.Left | global::ZAP.Graphics.ZAlign.Center;
          mediaArt.Bounds = new global::ZAP.Graphics.ZRectangle (8, 16, 80, 80);
          mediaArt.AssetName = @"Resources/default-album";
          mediaText.Bounds = new global::ZAP.Graphics.ZRectangle (96, 16, 8, 80);
          mediaText.Line1Bounds = new global::ZAP.Graphics.ZRectangle (16, 10, 8, 60);
          mediaText.Line1Style = global::Valrolio.Gizmos.ValrolioStyles.ListItemTitle;
          mediaText.Line2Bounds = new global::ZAP.Graphics.ZRectangle (16, 10, 8, 60);
          mediaText.Line2Style = global::Valrolio.Gizmos.ValrolioStyles.ListItemStatus;
          highlight.AttachTo (this);
          mediaArt.AttachTo (this);
          mediaText.AttachTo (this);
        }

        public override void HandleModelUpdate() {
          // Any item that is not a ZMediaObject makes this cast throw, because the factory sends
          // every non-album item to this row type.
          global::ZAP.MediaUtils.ZMediaObject mediaObject = (global::ZAP.MediaUtils.ZMediaObject)model;
          mediaArt.URL = mediaObject.MetaData.AlbumArtURI;
          mediaText.Line1Text = mediaObject.MetaData.Title;
          mediaText.Line2Text = mediaObject.MetaData.Artist;
        }

        public override void HandleSelect() {
          // Passes the selected media object to the app so it can act on it.
          global::ZAP.MediaUtils.ZMediaObject mediaObject = (global::ZAP.MediaUtils.ZMediaObject)model;
          GetMoreMusicApp.Instance.SelectMediaObject(mediaObject);
        }
      }
    }
  }
}
