/*
 * Runs a music-browsing applet built on a stack of list pages. Start builds the home page from
 * GMMSources, registers for button, wheel and applet events, and hooks the network and suspend
 * callbacks that Stop later removes. Selecting a source, category, album or media object either
 * pushes a new page or starts playback. Network-dependent actions record a PendingRequest first,
 * and NetworkHandler replays it once a connection arrives. User input and refreshes extend the
 * Wi-Fi hold, and the drawer methods build left and right drawer options from the item selected on
 * the top page.
 */
namespace GetMoreMusic2
{
	using System;

	using ZAP.Core;
	using Valrolio.ZAPlet.Utils;
	using ZAP.Gizmos;
	using ZAP.Network;
	using ZAP.Graphics;
	using ZAP.MediaProvider;
	using ZAP.MediaUtils;
	using ZAP.MixMaster;
	using ZAP.Sounds;
	using ZAP.MediaConductor;
	using ZAP.MediaPlayer;
	using ZAP.Dictionary;
	using ZAP.MediaSearch;
	using Products.Gizmos;
	using Products.Settings;
	using Editorial.MediaProvider;
	using Valrolio.Toolbox;
	using Valrolio.MediaConductor;
	using Valrolio.Gizmos;
	using GetMoreMusic2.PELVAVEL;

	public class GetMoreMusicApp : ValrolioZAPlet, IDrawerProvider
	{
		/// <summary>
		/// Records which network-dependent action NetworkHandler should resume; None means a
		/// connection only refreshes the top page's list if it has expired.
		/// </summary>
		private enum PendingRequest
		{
			ArtistSearch = 1,
			PlayMedia = 0,
			None = 2
		};

		private static readonly ZString kFindArtistCategory = new ZString("find_artist");
		/// <summary>
		/// Seconds of Wi-Fi requested by each PushWiFiBallForward call.
		/// </summary>
		private const uint kWiFiBallPeriodSeconds = 300;

		/// <summary>
		/// Set in Start and cleared in Stop; ShowTracks and PlayMedia read Instance.Name through
		/// it.
		/// </summary>
		private static GetMoreMusicApp instance;
		public static GetMoreMusicApp Instance { get { return instance; } }

		public GetMoreMusicApp() : base( new CategoryPage() )
		{
		}

		public override void Start(params object[] args)
		{
			base.Start(args);

			instance = this;
			ZNetworkManager.Instance.SetupQuietly();
			ConfigureInitialPage();

			search = new ZMediaSearch( "Yahoo" );
		
			ZContext.Context.RegisterEventHandler(this, typeof(ZButtonEvent));
			ZContext.Context.RegisterEventHandler(this, typeof(ZWheelEvent));
			ZContext.Context.RegisterEventHandler(this, typeof(ZAppletEvent));

			// The delegates are kept in fields so Stop can unsubscribe the same instances.
			MyNetworkDelegate = new ZNetworkManager.NetworkConnectedDelegate( NetworkHandler );
			ZNetworkManager.OnNetworkConnected += MyNetworkDelegate;
			MySuspendDelegate = new ZApplet.SuspendDelegate( HandleSuspendStateChange );
			OnSuspend += MySuspendDelegate;

			// The idle delay falls back to 30000 when the registry holds no value for the key.
			IdleDelay = ZRegistry.Instance.GetInt( "ZAP.Config.applongtimeout", 30000 );
		}

		public override void Stop()
		{
			ZContext.Context.UnregisterEventHandler(this, typeof(ZButtonEvent));
			ZContext.Context.UnregisterEventHandler(this, typeof(ZWheelEvent));
			ZContext.Context.UnregisterEventHandler(this, typeof(ZAppletEvent));

			if ( null != MyNetworkDelegate )
			{
				ZNetworkManager.OnNetworkConnected -= MyNetworkDelegate;
				MyNetworkDelegate = null;
			}

			if ( null != MySuspendDelegate )
			{
				OnSuspend -= MySuspendDelegate;
				MySuspendDelegate = null;
			}

			instance = null;

			base.Stop();
		}

		public override void Resumed(params object[] args)
		{
			base.Resumed(args);

			// Arguments delivered on resume go through the same handling as those from an applet
			// args event.
			HandleAppArgs( args );
		}

		private void HandleAppArgs( params object[] args )
		{
			if (args != null)
			{
				// The foreach casts each element to string. Only a pair of the form
				// '--ArtistSearch=term' is acted on: for example, '--ArtistSearch=Beck' returns
				// home and opens the artist search page prefilled with 'Beck'. A term that itself
				// contains '=' splits into more than two parts and is skipped.
				foreach (string arg in args)
				{
					string[] pair = arg.Split('=');
					if (pair.Length == 2 && pair[0] == "--ArtistSearch" )
					{
						Home();
						pendingArtistSearch = pair[1];
						SearchArtists();
					}
				}
			}
		}

		// configure the initial page of the GetMoreMusic applet and populate with GMM content 
		// depending on if there are many content pages or only one content page
		private void ConfigureInitialPage()
		{
			CategoryPage home = (CategoryPage)pageStack.Peek();
			ZDataListArray model = GMMSources.Model();

			if ( model.Count > 1 )
			{
				home.Title = GetMoreMusicStrings.ApplicationTitle;
				home.List.Model = model;
			}
			else
			{
				// Any model with one source or fewer lands here, so model[0] requires the config
				// to yield at least one node. The page is titled by that source's description and
				// lists its resolved content path directly.
				GMMSources.GMMSourceDataItem homeSource = (GMMSources.GMMSourceDataItem)model[0];
				
				home.Title = homeSource.Description;
				
				ZDataListCollection dlc  = new ZDataListCollection();
				dlc.Add(ZData.Resolve(homeSource.ContentPath));
				
				home.List.Model = dlc;
			}
		}

		private ZNetworkManager.NetworkConnectedDelegate MyNetworkDelegate = null;
		private ZApplet.SuspendDelegate MySuspendDelegate = null;

		/// <summary>
		/// On connect, replays the pending request or, if there is none, refreshes the top list
		/// when it has expired. pendingReq is left unchanged after a replay, so it stays set until
		/// a selection method or a disconnect changes it.
		/// </summary>
		private void NetworkHandler( bool connected )
		{
			if ( connected )
			{
				if ( pendingReq == PendingRequest.PlayMedia )
				{
					PlayMedia();
				}
				else if ( pendingReq == PendingRequest.ArtistSearch )
				{
					ShowSearchResults();
				}
				else
				{
					DataListPageGizmo list = pageStack.Peek() as DataListPageGizmo;
					RefreshListIfExpired( list.List.Model );
				}
			}
			else
			{
				pendingReq = PendingRequest.None;
			}
		}

		private void HandleSuspendStateChange( bool suspended )
		{
			// Resuming from suspend re-runs the quiet network setup that Start performs.
			if ( !suspended )
			{
				ZNetworkManager.Instance.SetupQuietly();
			}
		}

		public void SelectSource( GMMSources.GMMSourceDataItem source )
		{
			// Browsing clears any pending request, so a later connect only refreshes the list.
			pendingReq = PendingRequest.None;

			CategoryPage sourcepage = new CategoryPage();

			sourcepage.Title = source.Description;

			ZDataListCollection dlc = new ZDataListCollection();
			dlc.Add(ZData.Resolve(source.ContentPath));

			sourcepage.List.Model = dlc;

			RefreshListIfExpired( sourcepage.List.Model );
			pageStack.Push( sourcepage );
		}

		public void SelectCategory( ECategory category )
		{
			pendingReq = PendingRequest.None;

			// The find-artist category opens an empty search page instead of a list page.
			if ( category.ID == kFindArtistCategory )
			{
				pendingArtistSearch = ZStrings.Empty;
				SearchArtists();
			}
			else
			{
				CategoryPage catpage = new CategoryPage();

				catpage.Title = category.LongName;
				catpage.List.Model = category.Model;
				catpage.ParentDataItem = category;
				
				// The page's empty text is overridden only when the category supplies one.
				if ( category.EmptyText != null )
				{
					catpage.EmptyText.EmptyText = category.EmptyText;
				}

				RefreshListIfExpired( catpage.List.Model );
				pageStack.Push( catpage );
			}
		}

		public void SelectMediaObject( ZMediaObject mobj )
		{
			// PlayMedia works from the top page's current selection. If Setup returns false, the
			// request stays pending until NetworkHandler sees a connection.
			pendingReq = PendingRequest.PlayMedia;
			if (ZNetworkManager.Instance.Setup())
			{
				PlayMedia();
			}
		}

		public void SearchArtists()
		{
			ArtistSearchPage search = new ArtistSearchPage();

			// A prefilled term is primed at once, but results are shown only from two characters
			// on. A one-letter term fills the box and keeps the help text visible.
			if ( !ZString.IsNullOrEmpty( pendingArtistSearch ) )
			{
				search.Input.SearchTerm.Text = pendingArtistSearch;
				search.PrimeResults();
				search.ShowResults( pendingArtistSearch.Length >= 2 );
			}

			pageStack.Push( search );
		}

		public void SearchArtist( ZString artist, bool exact )
		{
			// ShowSearchResults reads the term and exact flag from these fields rather than from
			// parameters, so a replay after reconnecting uses the latest request.
			pendingReq = PendingRequest.ArtistSearch;
			pendingArtistSearch = artist;
			pendingArtistExactFlag = exact;
			if (ZNetworkManager.Instance.Setup())
			{
				ShowSearchResults();
			}
		}

		private ZMediaSearch search;
		private ZString pendingArtistSearch;
		private bool pendingArtistExactFlag;
		private PendingRequest pendingReq = PendingRequest.None;

		private void ShowSearchResults()
		{
			SearchResultsPage matches = new SearchResultsPage();

			matches.Title = pendingArtistSearch;
			matches.MatchList.Model = search.AlbumsByArtist( pendingArtistSearch, pendingArtistExactFlag );

			// The exact flag picks the empty message: a non-exact search shows NoResultsMessage
			// and an exact one shows NoAlbumsMessage.
			matches.EmptyText.EmptyText = !pendingArtistExactFlag
					? GetMoreMusicStrings.NoResultsMessage
					: GetMoreMusicStrings.NoAlbumsMessage;
			RefreshListIfExpired( matches.MatchList.Model );

			pageStack.Push( matches );
		}

		private void RefreshListIfExpired( IZDataList list )
		{
			IZDataState stateful = list as IZDataState;
			// Refreshes only lists that implement IZDataState and are Expired. Setup is evaluated
			// last, so no connection is attempted for lists that need no refresh.
			if ( null != stateful && stateful.Status == ZDataStatus.Expired && ZNetworkManager.Instance.Setup())
			{
				PushWiFiBallForward();
				stateful.Refresh();
			}
		}
		public void ShowTracks( ZAlbumMediaObject album )
		{
			// The track page is pushed, and pendingReq cleared, only when the download status
			// check succeeds.
			if ( ZMixMaster.Instance.VerifyDownloadStatus( null, Instance.Name ) ==  ZMixMaster.UserRequestStatus.Successful )
			{
				pendingReq = PendingRequest.None;
				SearchResultsPage matches = new SearchResultsPage();

				matches.Title = album.MetaData.Title;
				matches.MatchList.Model = album.Model;

				matches.ParentDataItem = album;

				pageStack.Push( matches );
			}
		}

		public override bool HandleEvent(ZEvent evt)
		{
			ZButtonEvent btnevt = evt as ZButtonEvent;
			ZWheelEvent wheelevt = evt as ZWheelEvent;

			// Any button or wheel input extends Wi-Fi. Only a released PlayPause is consumed;
			// every other button or wheel event returns false.
			if ( btnevt != null || wheelevt != null )
			{
				PushWiFiBallForward();

				if ( btnevt != null )
				{
					ZButton btn = btnevt.Button;
	
					if ( btn == ZButton.PlayPause && btnevt.State == ZButtonState.Released )
					{
						PlayPauseMediaOrBonk();
						return true;
					}
				}
				return false;
			}
			else
			{
				// Non-input events go to the base class, after any applet arguments they carry
				// have been handled.
				ZAppletArgsEvent appargs = evt as ZAppletArgsEvent;
				if ( appargs != null )
				{
					PushWiFiBallForward();
					HandleAppArgs( appargs.Args );
				}
				return base.HandleEvent( evt );
				
			}
		}

		public static void PushWiFiBallForward()
		{
			ZNetworkManager.Instance.RequestMoreSecondsOfWifi( ZContext.Context.Name, 
															   kWiFiBallPeriodSeconds );
		}

		/// <summary>
		/// Plays when paused or stopped and pauses otherwise. The bonk sound plays when there is no
		/// player state or PlayMedia finds nothing playable.
		/// </summary>
		private void PlayPauseMediaOrBonk()
		{
			bool played = false;
			ZMediaPlayerState state = ZMediaConductorModel.Instance.State.PlayerState;
			if ( state != null )
			{
				if ( state.PlayMode == ZMediaPlayer.PlayMode.Pause 
					|| state.PlayMode == ZMediaPlayer.PlayMode.Stop )
				{
					played = PlayMedia();
				}
				else
				{
					played = PauseMedia();
				}
			}
			if ( !played )
			{
				ZSystemSounds.Play( ZSounds.bonk );
			}
		}

		private bool PlayMedia()
		{
			IZDataList modelSource = null;
			int firstSlot = 0;
			DataListPageGizmo list = (DataListPageGizmo)pageStack.Peek();
			IZDataItem sel = list.List.Current;
			ZMediaObject selmobj = sel as ZMediaObject;
			// An album selection plays its own model from slot 0, and any other media object plays
			// the page's list from the current Index. Any other selection leaves modelSource null,
			// and the method returns false.
			if ( sel is ZAlbumMediaObject )
			{
				modelSource = sel.Model;
			}
			else if ( selmobj != null )
			{
				modelSource = list.List.Model;
				firstSlot = list.List.Index;
			}
			if ( modelSource != null )
			{
				ZMediaListIterator mi = ZMediaList.IteratorFor( modelSource, firstSlot );
				if ( mi != null )
				{
					ZMediaObject first = mi.Current as ZMediaObject;
					// A new list is built from the iterator's list and named for the content
					// partner, and its iterator is moved to the item the first iterator pointed
					// at, so playback starts on the chosen entry.
					ZMediaList list2 = new ZMediaList( mi.List );
					ZMediaListIterator it2 = list2.NewIterator();
					list2.Name = GetMoreMusicStrings.ContentPartner;
					if ( first != null )
					{
						it2.SeekTo( first );
					}
					if ( ZMixMaster.Instance.VerifyDownloadStatus( null, Instance.Name ) ==  ZMixMaster.UserRequestStatus.Successful )
					{
						ValrolioMediaConductorOptions opts = new ValrolioMediaConductorOptions( ValrolioMediaConductorOptions.InternetSkin );
						opts.PlaylistName = GetMoreMusicStrings.ContentPartner;
						ValrolioMediaConductor.ValrolioInstance.PlayMedia( it2, opts );
					}
					// Returns true once an iterator exists, even when the download check blocks
					// playback, so PlayPauseMediaOrBonk does not bonk in that case.
					return true;
				}
			}
			// the current item is not playable or there are no playable items
			return false;
		}

		private bool PauseMedia()
		{
			// Toggles only when media is loaded but reports success either way, so a pause request
			// never bonks.
			if ( ZMediaConductorModel.Instance.State.PlayerState.MediaIter != null )
			{
				ZMediaConductorModel.Instance.PauseToggle();
			}
			return true;
		}

		public ZAP.Gizmos.DrawerAlertArgs GetDrawerAlertArgs(int i)
		{
			ValrolioDrawerAlertArgs args = new ValrolioDrawerAlertArgs( i );
			
			// Index 0 is the left drawer and 1 the right; any other index returns args with no
			// options added here.
			if ( i == 0 )
			{
				ConfigureLeftDrawerOptions( args );
			}
			else if ( i == 1 )
			{
				ConfigureRightDrawerOptions( args );
			}
			
			return args;
		}

		private void ConfigureLeftDrawerOptions( DrawerAlertArgs args )
		{
			DataListPageGizmo list = (DataListPageGizmo)pageStack.Peek();
			ZMediaObject mobj = list.List.Current as ZMediaObject;
			// The rating option appears only for a media object with metadata, while the refresh
			// option is added every time.
			if ( ( mobj != null ) && ( mobj.MetaData != null ) )
				DrawerOptionHelper.Instance.AddRatingDrawerOption( args, mobj.MetaData );
			args.AddOption( new DrawerOption( GetMoreMusicStrings.RefreshOption, 
				new DrawerOption.ActionDelegate( RefreshListAction ), null ) );
		}

		private void ConfigureRightDrawerOptions( DrawerAlertArgs args )
		{
			DataListPageGizmo list = (DataListPageGizmo)pageStack.Peek();
			
			ZMediaObject currentPlayable = list.List.Current as ZMediaObject;
			ECategory selectedCategory = list.List.Current as ECategory;
			
			// The page's parent item supplies the category context for the media-object options.
			ZCategory currentCategory = list.ParentDataItem as ZCategory;
				
			// A media object gets the standard option set. An album category gets the get-as-album
			// option when allowed, plus an artist-search option named by its description when that
			// is non-empty. A playlist gets its option only when CanPresentOption allows it.
			if ( currentPlayable != null )
			{
				DrawerOptionHelper.Instance.FillOptionsForOBLAVANDrawer( args, currentPlayable, currentCategory, 
																	 (ZString)"gm", pageStack );
			}
			else if ( selectedCategory != null )
			{
				if (selectedCategory.IsAlbum)
				{
					if (GetPlaylistAsAlbumDrawerOption.CanPresentOption(selectedCategory))
					{
						args.AddOption(new GetPlaylistAsAlbumDrawerOption(selectedCategory, (ZString)"gmd"));
					}
					
					ZString artistname = selectedCategory.Description;
					if (ZString.NotNullAndNotEmpty(artistname))
					{
						args.AddOption(new ArtistSearchDrawerOption(artistname));
					}
				}
				else if ( selectedCategory.IsPlaylist && GetPlaylistDrawerOption.CanPresentOption( selectedCategory ) )
				{
					args.AddOption( new GetPlaylistDrawerOption( selectedCategory, (ZString)"gmp" ) );
				}
			}
		}

		public bool ShouldShowDrawerTab( int tabIndex )
		{
			bool shouldShow = false;
			DataListPageGizmo list = (DataListPageGizmo)pageStack.Peek();
			// never show drawers on Settings or Search apps
			if ( list is SearchPageGizmo || list is ISettingsPage )
			{
				return false;
			}
			
			// The left tab shows on every page that is neither search nor settings. The right tab
			// shows only for a media object or an album or playlist category, which are the cases
			// ConfigureRightDrawerOptions fills.
			if ( tabIndex == 0 )
			{
				shouldShow = true;
			}
			else if ( tabIndex == 1 )
			{
				if ( list.List.Current is ZMediaObject )
				{
					shouldShow = true;
				}
				else
				{
					ECategory selectedCategory = list.List.Current as ECategory;
					if ( selectedCategory != null )
					{
						if ( selectedCategory.IsAlbum || selectedCategory.IsPlaylist )
						{
							shouldShow = true;
						}
					}
				}
			}
			
			return shouldShow;
		}

		private void RefreshListAction( object data )
		{
			DataListPageGizmo list = (DataListPageGizmo)pageStack.Peek();
			// Unlike RefreshListIfExpired, this refreshes whenever the model implements
			// IZDataState, whatever its status.
			IZDataState state = list.List.Model as IZDataState;
			if ( null != state && ZNetworkManager.Instance.Setup() )
			{
				PushWiFiBallForward();
				state.Refresh();
			}

		}
	}
}
