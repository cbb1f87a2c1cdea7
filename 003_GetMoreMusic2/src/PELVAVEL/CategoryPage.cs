/*
 * Builds the full-screen browsing page, whose single list can mix categories, media objects, the
 * artist-search entry and sources, with a row gizmo chosen for each item. The list, scrollbar,
 * empty message and status text are created here. The list is registered with the
 * ValrolioDataListPageGizmo base as List and the status text as Status.
 */
using ZAP.Core;
using ZAP.Gizmos;
using Editorial.MediaProvider;
using ZAP.MediaUtils;
using Valrolio.Gizmos;

namespace GetMoreMusic2.PELVAVEL {
	public class CategoryPage : ValrolioDataListPageGizmo {
		public readonly ValrolioDataListGizmo ItemList = new ValrolioDataListGizmo();

		public readonly ValrolioScrollbarGizmo Scroller = new ValrolioScrollbarGizmo();

		public readonly ValrolioDataStatusTextGizmo EmptyText = new ValrolioDataStatusTextGizmo();

		public readonly TextGizmo StatusText = new TextGizmo();

		public CategoryPage() {
			Bounds = ValrolioStyles.FullScreen;
			List = ItemList;
			Status = StatusText; 
		
			Title = GetMoreMusicStrings.ApplicationTitle;

			ItemList.OnCreateItem += new BaseDataListGizmo.CreateItemDelegate(CreateItemHandler);
			ItemList.StatusGizmo = EmptyText;
			ItemList.Scrollbar = Scroller;
		
			EmptyText.Bounds = PELVAVEL.GetMoreMusicStyles.EmptyPosition;
			EmptyText.Style = ValrolioStyles.ListItemTitle;
			StatusText.Bounds = PELVAVEL.GetMoreMusicStyles.EmptyPosition;
			StatusText.Style = ValrolioStyles.ListItemTitle;

			ItemList.AttachTo(this);
			Scroller.AttachTo(this);
			EmptyText.AttachTo(this);
			StatusText.AttachTo(this);
		}

		/// <summary>
		/// The tests run in order and the first match wins. Any item not caught earlier becomes a
		/// GMMSourceItem, which casts its model to GMMSourceDataItem, so the list must hold only
		/// these four item kinds.
		/// </summary>
		private DataItemGizmo CreateItemHandler(IZDataItem item) {
			if(item is ECategory) return new CategoryItem();
			if(item is ZMediaObject) return new LeafItem();
			if(item is ArtistSearchDataItem) return new PELVAVEL.ArtistSearchItem();
			return new GMMSourceItem();
		}
	}
}
