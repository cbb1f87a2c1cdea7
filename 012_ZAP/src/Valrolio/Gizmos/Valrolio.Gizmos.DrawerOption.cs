/*
 * Defines drawer menu options that act on a media category or a media object. Each option has a
 * static CanPresentOption test that callers can use before building it, and Perform repeats the
 * same test before it acts. The get options pass the item and sourceAppCode to ZMixMaster. The
 * rating group adds one child RatingDrawerOption for each requested flag, and each child cycles
 * through rating values on every press. The recommend option builds a submenu with one entry per
 * online friend, merged from two roster lists. It shows a single placeholder entry whenever no
 * friend entry exists. It refreshes an expired roster when the option is selected or when the
 * network connects. Init subscribes to network events and Destroy unsubscribes.
 */
using System;
using System.Collections;

using ZAP.Community;
using ZAP.Core;
using ZAP.Device;
using ZAP.Gizmos;
using ZAP.MediaProvider;
using ZAP.MediaUtils;
using ZAP.MixMaster;
using ZAP.Network;
using ZAP.Ratings;
using ZAP.Utils;

namespace Valrolio.Gizmos
{
	public class GetPlaylistDrawerOption : DrawerOption
	{
		private ZCategory category;

		private ZString sourceAppCode = ZStrings.Empty;

		public GetPlaylistDrawerOption(ZCategory category, ZString sourceAppCode) : base(DrawerOptionStrings.GetPlaylist)
		{
			this.category = category;
			this.sourceAppCode = sourceAppCode;
		}

		public override void Perform()
		{
			// Perform repeats the presentation test, so a category that no longer qualifies does
			// nothing.
			if (CanPresentOption(category))
			{
				// The model is refreshed first because it is passed as the data list for the new
				// playlist.
				DrawerOptionHelper.Instance.ConditionallyRefreshCategoryModel(category);
				ZMixMaster.Instance.CreatePlaylistFromDataList(category.Label, category.ID, category.Model, sourceAppCode, null);
			}
		}

		/// <summary>
		/// ECategory flags are checked first. An album is always rejected, and a playlist is
		/// accepted without checking its model, label or ID. Any other category, including a null
		/// one (the cast then yields null), must pass the final test, which requires a non-empty
		/// model, a label and an ID.
		/// </summary>
		public static bool CanPresentOption(ZCategory category)
		{
			Editorial.MediaProvider.ECategory eCategory = category as Editorial.MediaProvider.ECategory;
			if (eCategory != null)
			{
				if (eCategory.IsAlbum)
				{
					return false;
				}
				if (eCategory.IsPlaylist)
				{
					return true;
				}
			}
			return category != null && category.Model != null && category.Model.Count > 0 && ZString.NotNullAndNotEmpty(category.Label) && ZString.NotNullAndNotEmpty(category.ID);
		}
	}

	public class GetPlaylistAsAlbumDrawerOption : DrawerOption
	{
		private Editorial.MediaProvider.ECategory category;

		private ZString sourceAppCode = ZStrings.Empty;

		public GetPlaylistAsAlbumDrawerOption(Editorial.MediaProvider.ECategory category, ZString sourceAppCode) : base(DrawerOptionStrings.GetAlbum)
		{
			this.category = category;
			this.sourceAppCode = sourceAppCode;
		}

		public override void Perform()
		{
			if (CanPresentOption(category))
			{
				DrawerOptionHelper.Instance.ConditionallyRefreshCategoryModel(category);
				ZMixMaster.Instance.DownloadDataList(category.Model, sourceAppCode, null);
			}
		}

		public static bool CanPresentOption(Editorial.MediaProvider.ECategory category)
		{
			// Unlike the playlist test, this one accepts a model with zero items, as long as the
			// model is not null.
			return category != null && category.IsAlbum && category.Model != null && ZString.NotNullAndNotEmpty(category.Label) && ZString.NotNullAndNotEmpty(category.ID);
		}
	}

	public class GetTrackDrawerOption : DrawerOption
	{
		private ZMediaObject mediaObject;

		private ZString sourceAppCode = ZStrings.Empty;

		/// <summary>
		/// The label is chosen by a static helper because instance fields are not yet set when the
		/// base constructor runs. The label is fixed at construction.
		/// </summary>
		public GetTrackDrawerOption(ZMediaObject mediaObject, ZString sourceAppCode) : base(GetOptionLabel(mediaObject))
		{
			this.mediaObject = mediaObject;
			this.sourceAppCode = sourceAppCode;
		}

		public override void Perform()
		{
			if (CanPresentOption(mediaObject))
			{
				// Service metadata requests by LicenseID when one exists, otherwise by TrackID,
				// and passes its ProviderID. Plain metadata always requests by TrackID and passes
				// no provider.
				ZServiceMetaData zServiceMetaData = mediaObject.MetaData as ZServiceMetaData;
				if (zServiceMetaData != null)
				{
					if (ZString.NotNullAndNotEmpty(zServiceMetaData.LicenseID))
					{
						ZMixMaster.Instance.RequestTrack(zServiceMetaData.LicenseID, zServiceMetaData, sourceAppCode, zServiceMetaData.ProviderID);
					}
					else
					{
						ZMixMaster.Instance.RequestTrack(zServiceMetaData.TrackID, zServiceMetaData, sourceAppCode, zServiceMetaData.ProviderID);
					}
				}
				else
				{
					ZMixMaster.Instance.RequestTrack(mediaObject.MetaData.TrackID, mediaObject.MetaData, sourceAppCode, null);
				}
			}
		}

		private static ZString GetOptionLabel(ZMediaObject mediaObject)
		{
			if (mediaObject != null && mediaObject.MetaData != null && DrawerOptionHelper.Instance.MetaDataHasGetableLicense(mediaObject.MetaData) )
			{
				return DrawerOptionStrings.GetTrack;
			}
			return DrawerOptionStrings.GetTrackIfAvailable;
		}

		public static bool CanPresentOption(ZMediaObject mediaObject)
		{
			// A persistent media object never gets this option, even when it has a track ID.
			return mediaObject != null && !mediaObject.IsPersistent && mediaObject.MetaData != null && ZString.NotNullAndNotEmpty(mediaObject.MetaData.TrackID);
		}
	}

	public class RatingGroupDrawerOption : DrawerOption
	{
		/// <summary>
		/// whichItem is a flag mask, and one child rating option is added for each of Track, Album
		/// and Artist that it contains. For example, Album|Artist adds Album and Artist children
		/// under the RateAlbumArtist label.
		/// </summary>
		public RatingGroupDrawerOption(ZMetaData metaData, ZRatingManager.RatingType whichItem) : base(GetOptionText(whichItem), DrawerOptionStrings.Options)
		{
			if (HasRatingItem(whichItem, ZRatingManager.RatingType.Track))
			{
				base.AddOption(new RatingDrawerOption(DrawerOptionStrings.Track, metaData, ZRatingManager.RatingType.Track));
			}
			if (HasRatingItem(whichItem, ZRatingManager.RatingType.Album))
			{
				base.AddOption(new RatingDrawerOption(DrawerOptionStrings.Album, metaData, ZRatingManager.RatingType.Album));
			}
			if (HasRatingItem(whichItem, ZRatingManager.RatingType.Artist))
			{
				base.AddOption(new RatingDrawerOption(DrawerOptionStrings.Artist, metaData, ZRatingManager.RatingType.Artist));
			}
		}

		private static ZString GetOptionText(ZRatingManager.RatingType whichItem)
		{
			// Masks not listed here, such as Track alone or Track|Album, get an empty label, but
			// their children are still added.
			if (whichItem == ZRatingManager.RatingType.All)
			{
				return DrawerOptionStrings.RateTrackAlbumArtist;
			}
			if (whichItem == (ZRatingManager.RatingType.Album | ZRatingManager.RatingType.Artist))
			{
				return DrawerOptionStrings.RateAlbumArtist;
			}
			if (whichItem == (ZRatingManager.RatingType.Track | ZRatingManager.RatingType.Artist))
			{
				return DrawerOptionStrings.RateTrackArtist;
			}
			if (whichItem == ZRatingManager.RatingType.Artist)
			{
				return DrawerOptionStrings.RateArtist;
			}
			return ZStrings.Empty;
		}

		private bool HasRatingItem(ZRatingManager.RatingType i, ZRatingManager.RatingType f)
		{
			// Returns true only when every bit of f is also set in i.
			return (i & f) == f;
		}
	}

	public class RatingDrawerOption : DrawerOption
	{
		private const int kMinRating = -1;

		private const int kNeutralRating = 0;

		private const int kMaxRating = 4;

		private ZMetaData metaData;

		private ZRatingManager.RatingType ratingType;

		private int rating;

		public int Rating
		{
			get
			{
				return rating;
			}
		}

		public RatingDrawerOption(ZString label, ZMetaData metaData, ZRatingManager.RatingType ratingType) : base(label)
		{
			this.metaData = metaData;
			this.ratingType = ratingType;
			rating = 0;
			MultiSelect = true;
		}

		/// <summary>
		/// Each press raises the rating by one and wraps from 4 back to -1, giving the order -1, 0,
		/// 1, 2, 3, 4, -1. The new value is saved and the display is refreshed at once.
		/// </summary>
		public override void Perform()
		{
			if (rating == 4)
			{
				rating = -1;
			}
			else
			{
				rating++;
			}
			ZRatingManager.Instance.SetRating(metaData, ratingType, rating);
			DataChanged();
		}

		public override void Init()
		{
			// Loads the stored rating, so the cycle continues from it rather than from the 0 set
			// in the constructor.
			rating = ZRatingManager.Instance.GetRating(metaData, ratingType);
			DataChanged();
		}
	}

	public class RecommendTrackDrawerOption : DrawerOption
	{
		private static readonly ZString sRecommendTrackDrawerOption = new ZString("RecommendTrackDrawerOption");

		/// <summary>
		/// The number of WiFi seconds requested each time an expired roster is refreshed.
		/// </summary>
		private static readonly uint kWiFiBallPeriodSeconds = 120u;

		private ZMediaObject mediaObject;

		private ZDataListCollection list;

		private ZDataListDelegate updateDelegate;

		private ZNetworkManager.NetworkConnectedDelegate networkConnectedDelegate;

		public RecommendTrackDrawerOption(ZMediaObject mediaObject) : base(DrawerOptionStrings.RecommendToFriend)
		{
			this.mediaObject = mediaObject;
			// When no network is present, the Timeout is set longer.
			if (ZNetworkManager.Instance.IsNetworkPresent(true))
			{
				base.Timeout = 45000;
			}
			else
			{
				base.Timeout = 85000;
			}
			// The delegates are kept in fields, and the same instances are used to subscribe and
			// unsubscribe.
			updateDelegate = HandleUpdate;
			networkConnectedDelegate = NetworkHandler;
			// The placeholder keeps the submenu from being empty until friend entries arrive.
			AddOption(new RecommendNoBuddiesOption());
		}

		public override void Init()
		{
			base.Init();
			// Filling the list is deferred to the base Action. The network subscription made here
			// is removed in Destroy.
			base.Action = FillList;
			ZNetworkManager.OnNetworkConnected += networkConnectedDelegate;
		}

		private void FillList(object data)
		{
			// On a repeated fill, the old collection is unhooked and its friend entries are
			// removed, because the new collection inserts them again. They are gathered first so
			// that Model is not changed while it is being indexed.
			if (list != null)
			{
				list.OnListUpdate -= updateDelegate;
				// Drop the friends listed from the previous collection, since the new one appends
				// them again.
				ArrayList staleList = new ArrayList();
				for (int j = 0; j < Model.Count; j++)
				{
					if (Model[j] is RecommendBuddyDrawerOption)
					{
						staleList.Add(Model[j]);
					}
				}
				foreach (RecommendBuddyDrawerOption option in staleList)
				{
					RemoveOption(option);
				}
				if (Model.Count == 0)
				{
					AddOption(new RecommendNoBuddiesOption());
				}
			}
			list = new ZDataListCollection();
			IZDataList msnRoster = ZData.Resolve("Community/Networks/Messenger/Connection/Roster/All/Online");
			IZDataList beamRoster = ZData.Resolve("Community/Networks/Nearby/Connection/Roster/All/Online");
			// The handler is subscribed before the two rosters are added, so any updates raised
			// while adding them reach HandleUpdate.
			list.OnListUpdate += updateDelegate;
			list.Add(msnRoster);
			list.Add(beamRoster);
		}

		public override void Destroy()
		{
			ZNetworkManager.OnNetworkConnected -= networkConnectedDelegate;
			if (list != null)
			{
				list.OnListUpdate -= updateDelegate;
				list = null;
			}
			base.Destroy();
		}

		public override void HandleSelect()
		{
			IZDataState iZDataState = list;
			// The roster is refreshed only when it has expired and the network setup succeeds.
			// WiFi time is requested before the refresh starts.
			if (iZDataState != null && iZDataState.Status == ZDataStatus.Expired && ZNetworkManager.Instance.Setup())
			{
				ZNetworkManager.Instance.RequestMoreSecondsOfWifi(sRecommendTrackDrawerOption, kWiFiBallPeriodSeconds);
				iZDataState.Refresh();
			}
		}

		protected virtual void HandleUpdate(IZDataList changeList, ZDataListUpdate update, int pos, int nitems)
		{
			// For an insert, the placeholder is removed only when it is the sole entry. Then one
			// friend entry is added for each new item, read from pos up to pos+nitems-1. For
			// example, pos 2 with nitems 3 reads items 2, 3 and 4.
			if (update == ZDataListUpdate.Insert)
			{
				if (Model != null && Model.Count == 1 && Model[0] is RecommendNoBuddiesOption)
				{
					RemoveOption((RecommendNoBuddiesOption)Model[0]);
				}
				for (int i = 0; i < nitems; i++)
				{
					ZBuddy zBuddy = changeList[i+pos] as ZBuddy;
					AddOption(new RecommendBuddyDrawerOption(zBuddy, mediaObject));
				}
				return;
			}
			// A delete does not use pos. Instead, every friend entry is checked, by reference,
			// against the current list, and entries whose friend is gone are removed. The
			// placeholder returns if nothing is left. Other update kinds are ignored.
			if (update == ZDataListUpdate.Delete)
			{
				ArrayList removeList = new ArrayList();
				for (int j = 0; j < Model.Count; j++)
				{
					RecommendBuddyDrawerOption recommendBuddyDrawerOption = Model[j] as RecommendBuddyDrawerOption;
					if (recommendBuddyDrawerOption != null)
					{
						bool flag = false;
						for (int k = 0; k < list.Count; k++)
						{
							ZBuddy zBuddy = (ZBuddy)list[k];
							if (zBuddy == recommendBuddyDrawerOption.Buddy)
							{
								flag = true;
							}
						}
						if (!flag)
						{
							removeList.Add(recommendBuddyDrawerOption);
						}
					}
				}
				foreach(RecommendBuddyDrawerOption option in removeList)
				{
					RemoveOption(option);
				}
				if (Model.Count == 0)
				{
					AddOption(new RecommendNoBuddiesOption());
				}
			}
		}

		private void NetworkHandler(bool connected)
		{
			// This does the same refresh as HandleSelect, but it is triggered by a connect event
			// and does not call Setup first.
			IZDataState iZDataState = list;
			if (connected && iZDataState != null && iZDataState.Status == ZDataStatus.Expired)
			{
				ZNetworkManager.Instance.RequestMoreSecondsOfWifi(sRecommendTrackDrawerOption, kWiFiBallPeriodSeconds);
				iZDataState.Refresh();
			}
		}

		public static bool CanPresentOption(ZMediaObject mediaObject)
		{
			return mediaObject != null && mediaObject.MetaData != null && ZString.NotNullAndNotEmpty(mediaObject.MetaData.TrackID);
		}
	}

	public class RecommendBuddyDrawerOption : DrawerOption
	{
		private ZBuddy buddy;

		private ZMediaObject media;

		public ZBuddy Buddy
		{
			get
			{
				return buddy;
			}
		}

		/// <summary>
		/// The buddy is read in the base constructor call to get the label, so it must not be null.
		/// </summary>
		public RecommendBuddyDrawerOption(ZBuddy buddy, ZMediaObject media) : base(buddy.DisplayName)
		{
			this.buddy = buddy;
			this.media = media;
		}

		public override void Perform()
		{
			buddy.SendRecommendation(media);
			MessageSentArgs alert = new MessageSentArgs(RecommendationStrings.RecommendationSent);
			ZAlertManager.Instance.ShowAlert(alert);
		}
	}

	public class RecommendNoBuddiesOption : DrawerOption
	{
		public RecommendNoBuddiesOption() : base(RecommendationStrings.NoFriends)
		{
		}

		/// <summary>
		/// The placeholder entry does nothing when chosen.
		/// </summary>
		public override void Perform()
		{
		}
	}
}
