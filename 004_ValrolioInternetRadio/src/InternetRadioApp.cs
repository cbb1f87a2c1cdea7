/*
 * Runs the internet radio applet: it loads the visible sources, fills the first page, and pushes a
 * new IRMainPage for each source or category the user opens, while a selected channel goes to the
 * shared media conductor to play. With two or more sources the first page lists them; otherwise it
 * shows the first source's content directly. Favorites lists are resolved once per path and cached
 * in favoritesModel. Wi-Fi time is renewed when a source's content is shown, on resume, on each
 * button or wheel event and on refreshes, and a left drawer offers favorite, hide-source and
 * refresh-all actions.
 */
using System;
using System.Collections;
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.Network;
using ZAP.MediaProvider;
using WELROFEN.MediaProvider;

using Valrolio.Toolbox;
using Valrolio.ZAPlet.Utils;
using Valrolio.Gizmos;


namespace Valrolio.InternetRadio
{

	public class InternetRadioApp : ValrolioZAPlet, IDrawerProvider
	{
		/// <summary>
		/// Seconds of Wi-Fi asked for on each GetMoreWifi call, requested under this applet's
		/// context name.
		/// </summary>
		private const uint wifiSeconds = 300;

		private ArrayList irSources;
		private Valrolio.MediaConductor.ValrolioMediaConductor conductorModel;

		/// <summary>
		/// Set in Start and cleared in Stop, so Instance is null outside that window.
		/// </summary>
		private static InternetRadioApp instance;
		public static InternetRadioApp Instance { get { return instance; } }

		private ZNetworkManager.NetworkConnectedDelegate irNetworkDelegate;
		private ZApplet.SuspendDelegate irSuspendDelegate;
		/// <summary>
		/// Favorites list of the source last opened; GetChannelCountSummary uses its count for the
		/// favorites category.
		/// </summary>
		private static IZDataList currentFaves;
		private static readonly int LeftDrawer;

		/// <summary>
		/// Keyed by a source's FavoritesPath, so each favorites list is resolved once and the same
		/// object is shared by every page that shows it.
		/// </summary>
		private Hashtable favoritesModel = new Hashtable();
		private ZString defaultImage;

		// Keep as two exclusive lists of summaries. If for some reason we need a summary not in either list,
		// we can just create a third list and add logic to GetCategorySummary(). 
		private readonly ZString descSummaryMoods = "my_station_and_moods";
		/// <summary>
		/// Tested by substring in GetCategorySummary: any category ID appearing in this string,
		/// such as top_genres, gets the child-name summary.
		/// </summary>
		private readonly ZString descSummaryChannels = "top_genres|top_themes";
		
		private readonly ZString favoriteStations = "favorite_stations";
		private readonly ZString myStation = "my_station_and_moods";

		private readonly ZString regPrefix = "Valrolio.InternetRadio.";

		public InternetRadioApp() : base(new IRMainPage())
		{
			irSources = IRSources.Get();
		}

		public override void Start(params object[] args)
		{
			base.Start(args);
			ZView.RootView.Resource = null;
			ZView.RootView.Visible = true;

			instance = this;
			CreateInitialMultiSourcePage();

			irNetworkDelegate = new ZNetworkManager.NetworkConnectedDelegate(NetworkConnectedHandler);
			ZNetworkManager.OnNetworkConnected += irNetworkDelegate;

			irSuspendDelegate = new ZApplet.SuspendDelegate(SuspendStateChangeHandler);
			OnSuspend += irSuspendDelegate;

			// These registrations route button and wheel input to HandleEvent, which renews Wi-Fi
			// on each one.
			Context.RegisterEventHandler(this, typeof(ZButtonEvent));
			Context.RegisterEventHandler(this, typeof(ZWheelEvent));

			// Tune uses conductorModel, so channels can only be played once Start has run.
			conductorModel = Valrolio.MediaConductor.ValrolioMediaConductor.ValrolioInstance;
		}

		/// <summary>
		/// Also called after a source is hidden, so it rebuilds the first page from the current
		/// registry flags. With two or more sources the page lists them and returns early, skipping
		/// Wi-Fi setup; otherwise the first source's content fills the page directly.
		/// </summary>
		private void CreateInitialMultiSourcePage()
		{
			irSources = IRSources.Get();
			if (irSources.Count > 1)
			{
				ZDataListArray dList = new ZDataListArray();
				foreach (DynamicDataItem ddi in irSources)
					dList.Add(ddi);

				IRMainPage mainPage = (IRMainPage)pageStack.Peek();
				mainPage.WifiList.Model = dList;
				return;
			}

			DynamicDataItem di = ((DynamicDataItem)irSources[0]);
			defaultImage = di.Image;

			// The single source's favorites list is cached under its path so SelectCategory can
			// find it when the favorites category is opened.
			currentFaves = ZData.Resolve(di.FavoritesPath);
			favoritesModel[di.FavoritesPath] = currentFaves;

			IRMainPage page = (IRMainPage)pageStack.Peek();
			page.Favorites = currentFaves;
			page.WifiList.Model = ZData.Resolve(di.ContentPath);

			InitializeWifi(page.WifiList.Model as IZDataState);
		}

		public override void Stop()
		{
			ZNetworkManager.OnNetworkConnected -= irNetworkDelegate;
			OnSuspend -= irSuspendDelegate;
			Context.UnregisterEventHandler(this, typeof(ZButtonEvent));
			Context.UnregisterEventHandler(this, typeof(ZWheelEvent));

			instance = null;
			base.Stop();
		}

		/// <summary>
		/// An expired model triggers the full network Setup; any other state, including a null or
		/// non-IZDataState model, uses SetupQuietly. Either way more Wi-Fi time is then requested.
		/// </summary>
		private void InitializeWifi(IZDataState state)
		{
			if (state != null && state.Status == ZDataStatus.Expired)
			{
				ZNetworkManager.Instance.Setup();
			}
			else
			{
				ZNetworkManager.Instance.SetupQuietly();
			}
			GetMoreWifi();
		}

		/// <summary>
		/// Opens a source on a new page. If its content holds the favorites category, the source's
		/// favorites list is resolved on first use, cached, made current and given to the page so
		/// the favorites row can watch it. The source's image becomes the default logo for channel
		/// pages opened below it.
		/// </summary>
		public void SelectDynamic(DynamicDataItem dynaItem)
		{
			IRMainPage newPage = new IRMainPage();
			newPage.Title = dynaItem.Text;
			newPage.WifiList.Model = ZData.Resolve(dynaItem.ContentPath);
			newPage.ParentDataItem = dynaItem;
			defaultImage = dynaItem.Image;

			// create favorite stations list for this dynamic source
			for (int i = 0; i < newPage.WifiList.Model.Count; i++)
			{
				ZCategory cat = newPage.WifiList.Model[i] as ZCategory;
				if (cat != null && cat.ID == favoriteStations)
				{
					if (favoritesModel[dynaItem.FavoritesPath] == null)
						favoritesModel[dynaItem.FavoritesPath] = ZData.Resolve(dynaItem.FavoritesPath);
					currentFaves = (IZDataList)favoritesModel[dynaItem.FavoritesPath];
					newPage.Favorites = currentFaves;
					break;
				}
			}

			InitializeWifi(newPage.WifiList.Model as IZDataState);
			this.Push(newPage);
		}

		/// <summary>
		/// For the favorites category the list comes from favoritesModel: with several sources it
		/// is keyed by the FavoritesPath of the source that opened the current page, with one
		/// source by that source's path. Any other category shows its own child model.
		/// </summary>
		public void SelectCategory(ZCategory category)
		{
			IRMainPage newPage = new IRMainPage();
			newPage.Title = category.LongName;
			newPage.EmptyInfo.EmptyText = category.EmptyText;
			newPage.ParentDataItem = category;
			newPage.DefaultImage = defaultImage;

			if (category.ID == favoriteStations)
			{
				if (irSources.Count > 1)
				{
					DataListPageGizmo page = pageStack.Peek() as DataListPageGizmo;
					if (page != null && page.ParentDataItem != null)
					{
						// The cast relies on the current page having been opened by SelectDynamic,
						// which sets ParentDataItem to the source.
						DynamicDataItem ddi = (DynamicDataItem)page.ParentDataItem;
						newPage.WifiList.Model = (IZDataList)favoritesModel[ddi.FavoritesPath];
					}
				}
				else if (irSources.Count == 1)
				{
					DynamicDataItem ddi = irSources[0] as DynamicDataItem;
					newPage.WifiList.Model = (IZDataList)favoritesModel[ddi.FavoritesPath];
				}
			}
			else
			{
				newPage.WifiList.Model = category.Model;
			}

			this.Push(newPage);
		}

		public void SelectChannel(ZChannel channel)
		{
			Tune(channel);
		}

		private void Tune(ZChannel channel)
		{
			if (channel == null)
				return;

			// Channels from LCMediaProvider get the internet player skin; any other provider gets
			// the generic one.
			ValrolioMediaConductorOptions options =
				new ValrolioMediaConductorOptions(channel.MediaProvider == LCMediaProvider.Instance ?
				ValrolioMediaConductorOptions.InternetSkin : ValrolioMediaConductorOptions.GenericSkin);
			options.PlaylistName = channel.LongName;
			conductorModel.PlayChannel(channel, options);
		}

		// Presents a summary for each Featured option
		public ZString GetCategorySummary(ZCategory cat)
		{
			ZString summary = "";
			if (cat.ID == descSummaryMoods)
			{
				summary = GetChannelMoodCountSummary(cat);
			}
			else if (descSummaryChannels.IndexOf(cat.ID) >= 0)
			{
				summary = GetChannelDescriptionSummary(cat);
			}
			else
			{
				summary = GetChannelCountSummary(cat);
			}
			return summary;
		}

		private ZString GetChannelMoodCountSummary(ZCategory cat)
		{
			// A count of 4 gives "+ 3 Moods", 2 gives "+ 1 Mood", and 0 or 1 keeps the category's
			// EmptyText.
			ZString summary = cat.EmptyText;	// for Moods 'Off'
			int moodsCount = cat.ChannelCount(true, 0);
			if (moodsCount > 1)
			{
				int moodsAndChannelsCount = moodsCount - 1;
				summary = "+ " + moodsAndChannelsCount + " " +
					(moodsAndChannelsCount <= 1 ? InternetRadioStrings.Mood : InternetRadioStrings.Moods);
			}
			return summary;
		}

		private ZString GetChannelCountSummary(ZCategory cat)
		{
			int channelCount = 0;
			// The favorites category counts currentFaves when it exists, so the summary follows
			// adds and removes; 12 gives "12 Stations", 1 gives "1 Station" and 0 gives "0
			// Stations".
			if (cat.ID == favoriteStations && currentFaves!=null)
			{
				channelCount = currentFaves.Count;
			}
			else
			{	
				channelCount = cat.ChannelCount(true, 1);
			}
			
			ZString summary = "";
			if (cat.ID == myStation)
			{
				// There will always at least be 1 channel in My Station. Therefore, add 1 to channel count. 
				channelCount += 1;
				summary = "+" + (channelCount-1) + " " +
					(channelCount-1 != 1 ? InternetRadioStrings.Moods : InternetRadioStrings.Mood);
			}
			else
			{
				summary = channelCount + " " + (channelCount != 1 ? InternetRadioStrings.Stations : InternetRadioStrings.Station);
			}
			return summary;
		}

		private ZString GetChannelDescriptionSummary(ZCategory cat)
		{
			ZString summary = "";
			// Joins at most the first six child names with commas, so children A, B, C give "A, B,
			// C"; a null child list leaves the summary empty.
			IZDataList l = cat.Children(false, 0);
			if (l != null)
			{
				int max = l.Count > 6 ? 6 : l.Count;
				for (int i = 0; i < max; i++)
				{
					ZCategory child = (ZCategory)l[i];
					summary = summary + child.LongName;
					if (i < max - 1) summary = summary + ", ";
				}
			};
			return summary;
		}

		private void GetMoreWifi()
		{
			ZNetworkManager.Instance.RequestMoreSecondsOfWifi(ZContext.Context.Name, wifiSeconds);
		}

		/// <summary>
		/// Only resume is handled: the network is set up quietly and Wi-Fi time renewed; suspending
		/// does nothing here.
		/// </summary>
		private void SuspendStateChangeHandler(bool suspended)
		{
			if (suspended == false)
			{
				ZNetworkManager.Instance.SetupQuietly();
				GetMoreWifi();
			}
		}

		public override bool HandleEvent(ZEvent evt)
		{
			ZButtonEvent buttonEvent = evt as ZButtonEvent;
			ZWheelEvent wheelEvent = evt as ZWheelEvent;
			// Button and wheel events only renew Wi-Fi and return false without reaching
			// base.HandleEvent.
			if (buttonEvent != null || wheelEvent != null)
			{
				GetMoreWifi();
				return false;
			}
			bool retval = base.HandleEvent(evt);
			return retval;
		}

		#region Wifi Connected // and auto-request
		/// <summary>
		/// When the network comes up, an expired model on the current IRMainPage gets more Wi-Fi
		/// time and is refreshed; other pages and models not expired are left alone.
		/// </summary>
		private void NetworkConnectedHandler(bool connected)
		{
			if (connected)
			{
				IZDataState dataState = null;

				PageGizmo curPage = pageStack.Peek();
				if (curPage is IRMainPage)
				{
					IRMainPage page = (IRMainPage)curPage;
					dataState = page.WifiList.Model as IZDataState;
				}

				if (dataState != null && dataState.Status == ZDataStatus.Expired)
				{
					GetMoreWifi();
					dataState.Refresh();
				}
			}
		}
		#endregion

		#region Drawer Stuff

		/// <summary>
		/// get the current item, and also return the parent DataItem when item is a children
		/// </summary>
		private bool GetMeAndParentItem(out IZDataItem parent, out IZDataItem child)
		{
			DataListGizmo dlg = null;
			DataListPageGizmo datapage = null;

			parent = null;
			child = null;
			// Both outs stay null when there is no page stack or the top page is not a data list
			// page; on the first page parent is null while child can still be set.
			if (pageStack == null)
				return false;

			datapage = pageStack.Peek() as DataListPageGizmo;
			if (datapage == null)
				return false;

			dlg = datapage.List;
			parent = datapage.ParentDataItem;
			child = dlg.Current;
			if (child == null)
				return false;

			return true;
		}

		public bool ShouldShowDrawerTab(int whichDrawer)
		{
			if (whichDrawer == LeftDrawer)
				return true;

			return false;
		}

		private DataListGizmo GetPageList()
		{
			// The cast holds for every page this class pushes, since each is an IRMainPage.
			IRMainPage irap = (IRMainPage)pageStack.Peek();
			return irap.WifiList;
		}

		private ZDataListArray GetLeftDrawerArgs(ZDataListArray drawerArgs)
		{
			IZDataItem child;
			IZDataItem parent;

			if (GetMeAndParentItem(out parent, out child) == false)
				return drawerArgs;

			// Favorite options appear only for a channel inside a category page: Preferred 0 or -1
			// offers Add, any other value offers Remove. A source row on the first page, which has
			// no parent item, offers Hide instead.
			if (child is ZChannel && parent is ZCategory)
			{
				if (((ZChannel)child).Preferred == 0 || ((ZChannel)child).Preferred == -1)
				{
					DrawerOption option = null;
					option = new DrawerOption(
						InternetRadioStrings.AddToFavorites,
						new DrawerOption.ActionDelegate(HandleOptionAddToFavorites),
						child);
					drawerArgs.Add(option);
				}
				else
				{
					DrawerOption option = null;
					option = new DrawerOption(
						InternetRadioStrings.RemoveFromFavorites,
						new DrawerOption.ActionDelegate(HandleOptionRemoveFromFavorites),
						child);
					drawerArgs.Add(option);
				}
			}
			else if (child is DynamicDataItem && parent == null)
			{
				DrawerOption option = null;
				option = new DrawerOption(
					InternetRadioStrings.HideSource,
					new DrawerOption.ActionDelegate(HandleOptionHideSource),
					child);
				drawerArgs.Add(option);
			}
			return drawerArgs;
		}

		public DrawerAlertArgs GetDrawerAlertArgs(int whichDrawer)
		{
			DrawerAlertArgs args = null;
			ZDataListArray drawerArgs = new ZDataListArray();

			drawerArgs = GetLeftDrawerArgs(drawerArgs);

			args = new ValrolioDrawerAlertArgs(whichDrawer);
			// The same list object is given to the drawer before Refresh All is appended, so that
			// entry still shows, and shows last.
			args.FirstDrawerOption.DrawerOptions = drawerArgs;

			DrawerOption option = null;
			option = new DrawerOption(
				InternetRadioStrings.RefreshAll,
				new DrawerOption.ActionDelegate(HandleOptionRefreshAll),
				GetPageList());

			drawerArgs.Add(option);

			return args;
		}

		private void HandleOptionAddToFavorites(object arg)
		{
			// Only the channel's Preferred flag changes here, 1 to mark a favorite; no list is
			// edited directly.
			ZChannel channel = (ZChannel)arg;
			if (channel != null)
				channel.Preferred = 1;
		}

		private void HandleOptionHideSource(object arg)
		{
			DynamicDataItem source = (DynamicDataItem)arg;
			if (source != null)
			{
				// Writes false under the key IRSources checks, then rebuilds the first page; if
				// one source remains, that page switches to its content.
				ZRegistry.Instance.SetBoolean(regPrefix + source.Text, false);
				CreateInitialMultiSourcePage();
			}
		}

		private void HandleOptionRemoveFromFavorites(object arg)
		{
			ZChannel channel = (ZChannel)arg;
			if (channel != null)
				channel.Preferred = 0;
		}

		private void HandleOptionRefreshAll(object arg)
		{
			DataListGizmo gizmo = (DataListGizmo)arg;
			if (gizmo != null)
			{
				// A quiet setup runs only when no network is present; Wi-Fi time is renewed and
				// the list refreshed if its model is an IZDataState.
				if (ZNetworkManager.Instance.IsNetworkPresent(true) == false)
					ZNetworkManager.Instance.SetupQuietly();
				GetMoreWifi();
				IZDataState ds = gizmo.Model as IZDataState;
				if (ds != null)
					ds.Refresh();
			}
		}

		#endregion

	}

}
