/*
 * Chooses the row gizmo for each item of a page's list: source entries get IRDynaItem, categories
 * get IRCategoryItem, and anything else becomes an IRChannelItem showing DefaultImage as its
 * placeholder logo. The app sets Favorites and DefaultImage on the page.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.Network;
using ZAP.MediaProvider;
using ZAP.MediaConductor;
using Valrolio.Gizmos;

namespace Valrolio.InternetRadio
{
	public class IRPageGizmo : ValrolioDataListPageGizmo
	{
		private readonly ZString favoriteStations = "favorite_stations";

		public BaseDataListGizmo.CreateItemDelegate ItemCreator;
		public IZDataList Favorites; 
		public ZString DefaultImage;

		public IRPageGizmo()
		{
			ItemCreator = new BaseDataListGizmo.CreateItemDelegate(CreateItemHandler);
		}

		public DataItemGizmo CreateItemHandler(IZDataItem item)
		{
			DataItemGizmo newItem;

			// Create custom item for specified data sources and their contents, overwise use default item gizmos
			if (item is DynamicDataItem)
			{
				newItem = new IRDynaItem();
				return newItem;
			}

			ZCategory cat = item as ZCategory;
			if (cat != null)
			{
				IRCategoryItem catItem = new IRCategoryItem();
				if (cat.ID == favoriteStations)
				{
					// Only the favorites category row watches Favorites, so its row refreshes when
					// that list changes; a null Favorites is ignored by WatchModel.
					catItem.WatchModel = this.Favorites;
				}
				return catItem;
			}

			// default channel item
			newItem = new IRChannelItem();

			if (newItem != null)
			{
				((IRChannelItem)newItem).ChannelImage.AssetName = DefaultImage;
			}

			return newItem;
		}
	}
}
