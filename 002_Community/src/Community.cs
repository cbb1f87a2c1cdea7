/*
 * Runs the community applet that holds two community network connections, a global one and a local
 * one, and moves the user through their friend pages. Start caches both networks from
 * MessengerPolicy, starts the identity and media controllers and subscribes to connection, power,
 * suspend, network and WiFi events; Stop removes those subscriptions and disconnects both
 * networks. Push and PushMessengerPage hold back a page while its network is not Authenticated and
 * set connectingGlobal or connectingLocal, so the status callbacks push the page once the
 * connection comes up. Button and wheel events keep the WiFi radio requested. The drawers are
 * rebuilt from the top page and its focused item each time they are asked for, and alerts handle
 * invitations and recommendations.
 */
using System;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Community;
using ZAP.MediaConductor;
using ZAP.MediaLibrary;
using ZAP.MediaUtils;
using ZAP.Network;
using ZAP.MixMaster;
using ZAP.Ratings;
using ZAP.Sounds;
using ZAP.Device;
using ZAP.Utils;

using Products.Settings;
using Valrolio.Gizmos;
using Valrolio.MediaConductor;
using Valrolio.Settings;
using Valrolio.Toolbox;

namespace Community {
 /// <summary>
 /// Also acts as the drawer provider: ShouldShowDrawerTab and GetDrawerAlertArgs both answer from
 /// whichever page is currently on top of pageStack.
 /// </summary>
 public class Community : Valrolio.ZAPlet.Utils.ValrolioZAPlet, IDrawerProvider {
    /// <summary>
    /// Passed as the requester key each time PushWiFiBallForward asks the network manager for more
    /// WiFi time.
    /// </summary>
    private static readonly ZString communityName = new ZString("Community");
    /// <summary>
    /// Both default images are handed to LocalIdentityController when Start creates it.
    /// </summary>
    private static readonly ZString sDefaultDisplayImage = ZString.Create("asset:/Valrolio.Community/device.png");
    private static readonly ZString sDefaultYahooImage = ZString.Create("asset:/Valrolio.Community/online.png");
    public static readonly ZImage InvitationImage = new ZImage("asset:/Valrolio.Community/invitation.png");

    // How long to keep our WiFi ball forward. We request more time
    // whenever the user interacts with us.
    private static readonly uint kWiFiBallPeriodSeconds = 300;

    /// <summary>
    /// Set in Start and cleared in Stop, so Instance returns null before Start and after Stop.
    /// </summary>
    private static Community instance;
    /// <summary>
    /// Cached from MessengerPolicy in Start; every connect, disconnect and roster lookup in this
    /// class goes through these two fields.
    /// </summary>
    private ZCommunityNetwork globalNetwork;
    private ZCommunityNetwork localNetwork;
    private LocalIdentityController identityController;
    private MediaController globalMediaController;
    private MediaController localMediaController;
    /// <summary>
    /// The delegates are kept in fields so that Stop can remove the same instances it added;
    /// recommendationDelegate is subscribed to both networks.
    /// </summary>
    private ZCommunityConnection.CommunityStatusUpdateDelegate globalConnectionStatusDelegate;
    private ZCommunityConnection.CommunityStatusUpdateDelegate localConnectionStatusDelegate;
    private ZCommunityConnection.BuddyRequestDelegate buddyRequestDelegate;
    private ZCommunityConnection.RecommendationDelegate recommendationDelegate;
    private ZDataStateDelegate stateDelegate;
    /// <summary>
    /// The data list page whose model has stateDelegate attached; Push sets it and Pop detaches the
    /// handler and recomputes it from the new stack head.
    /// </summary>
    private DataListPageGizmo top;

    private ZPowerManager.ScreenPowerChangeDelegate screenPowerChangeDelegate;
    /// <summary>
    /// Set true in Start and updated by OnScreenPowerChange; OnNetworkConnected only tries auto
    /// sign-in while it is true.
    /// </summary>
    private bool screenOn;

    private ZApplet.SuspendDelegate suspendDelegate;
    private ZNetworkManager.NetworkConnectedDelegate networkConnectedDelegate;
    private ZWiFiSetup.StatusChangeDelegate wifiSetupDelegate;

    // Needed so that we know what to do if we're connecting to the
    // network because we want to transition to the MEE pages.
    private bool connectingGlobal;
    /// <summary>
    /// Set by Push when a LocalFriendsPage is asked for before the local connection is
    /// Authenticated; cleared on Authenticated or Disconnected, on WiFi setup cancel and on
    /// suspend.
    /// </summary>
    private bool connectingLocal;

    // Magic numbers for the index of the Community Settings node.
    private readonly int FriendsSettingNumber = 2;

    /// <summary>
    /// Default constructor
    /// </summary>
    public Community()
      : base(new global::Community.PELVAVEL.MainPage()) {}

    /// <summary>
    /// Singleton accessor
    /// </summary>
    public static Community Instance {
      // Returns null whenever the applet is not between Start and Stop.
      get {
        return instance;
      }
    }

    // The data list gizmo on top of the stack
    public DataListPageGizmo Top {
      get {
        return top;
      }

      // Assigning here does not attach stateDelegate the way Push does, yet Pop will still try to
      // detach it from whatever page this holds.
      set {
        top = value;
      }
    }

    /// <summary>
    /// Built anew on every read from the runtime type of the stack head: MainPage gets only the
    /// friend settings option, the other known page types hand their focused item to a helper, and
    /// any other page yields an empty list, which hides the left tab.
    /// </summary>
    private ZDataListArray LeftDrawerItems {
      get {
        ZDataListArray arr = new ZDataListArray();
        // The casts in the branches below are explicit, so each listed page type must derive from
        // DataListPageGizmo or the cast throws.
        PageGizmo top = pageStack.Peek();
        if (top is global::Community.PELVAVEL.MainPage) {
          arr.Add(new DrawerOption(CommunityStrings.ChangeFriendSettings,
                                   new DrawerOption.ActionDelegate(ShowFriendSettings),
                                   null));
        } else if (top is global::Community.PELVAVEL.GroupsPage) {
          DataListPageGizmo page = (DataListPageGizmo)top;
          // List.Current is the focused row and may be null; each helper checks for that before
          // using it.
          GetGroupsPageLeftDrawerItems(page.List.Current, arr);
        } else if (top is global::Community.PELVAVEL.FriendsPage) {
          DataListPageGizmo page = (DataListPageGizmo)top;
          GetFriendsPageLeftDrawerItems(page.List.Current, arr);
        } else if (top is global::Community.PELVAVEL.LocalFriendsPage) {
          DataListPageGizmo page = (DataListPageGizmo)top;
          GetLocalFriendsPageLeftDrawerItems(page.List.Current, arr);
        } else if (top is global::Community.PELVAVEL.RecommendationsPage) {
          DataListPageGizmo page = (DataListPageGizmo)top;
          GetRecommendationsPageLeftDrawerItems(page.List.Current, arr);
        }
        return arr;
      }
    }

    /// <summary>
    /// MainPage and GroupsPage have no branch here, so they always produce an empty list and never
    /// show a right drawer tab.
    /// </summary>
    private ZDataListArray RightDrawerItems {
      get {
        ZDataListArray arr = new ZDataListArray();
        PageGizmo top = pageStack.Peek();
        if (top is global::Community.PELVAVEL.FriendsPage) {
          DataListPageGizmo page = (DataListPageGizmo)top;
          GetFriendsPageRightDrawerItems(page.List.Current, arr);
        } else if (top is global::Community.PELVAVEL.LocalFriendsPage) {
          DataListPageGizmo page = (DataListPageGizmo)top;
          GetLocalFriendsPageRightDrawerItems(page.List.Current, arr);
        } else if (top is global::Community.PELVAVEL.RecommendationsPage) {
          DataListPageGizmo page = (DataListPageGizmo)top;
          GetRecommendationsPageRightDrawerItems(page.List.Current, arr);
        }
        return arr;
      }
    }

    /// <summary>
    /// The base start runs first, then the singleton is set, so the handlers attached below can
    /// reach Instance as soon as they fire.
    /// </summary>
    public override void Start(params object[] args) {
      base.Start(args);

      instance = this;

      // These three event types are the ones HandleEvent acts on; Stop unregisters the same three.
      this.Context.RegisterEventHandler(this, typeof(ZButtonEvent));
      this.Context.RegisterEventHandler(this, typeof(ZWheelEvent));
      this.Context.RegisterEventHandler(this, typeof(Valrolio.Toolbox.NonFriendVisibilityChangeEvent));

      // Cache our networks
      globalNetwork = MessengerPolicy.Instance.GlobalNetwork;
      localNetwork = MessengerPolicy.Instance.LocalNetwork;

      identityController = new LocalIdentityController(globalNetwork, localNetwork,
                                                       sDefaultDisplayImage,
                                                       sDefaultYahooImage);
      // The controller is started before UseGlobalIdentity is set: true only when LocalVisibility
      // is On. HandleEvent sets the same flag again whenever the visibility setting changes.
      identityController.Start();

      // Correct our setting of the identity in this case.
      identityController.UseGlobalIdentity =
        MessengerPolicy.Instance.LocalVisibility ==
        MessengerPolicy.NonFriendVisibility.On;

      // These will start watching for track changes and update the
      // appropriate media.
      globalMediaController = new MediaController(globalNetwork);
      // One media controller per network, each started here and stopped in Stop.
      globalMediaController.Start();
      localMediaController = new MediaController(localNetwork);
      localMediaController.Start();

      globalConnectionStatusDelegate = new ZCommunityConnection.CommunityStatusUpdateDelegate(OnGlobalConnectionStatus);
      localConnectionStatusDelegate = new ZCommunityConnection.CommunityStatusUpdateDelegate(OnLocalConnectionStatus);
      buddyRequestDelegate = new ZCommunityConnection.BuddyRequestDelegate(OnBuddyRequest);
      recommendationDelegate = new ZCommunityConnection.RecommendationDelegate(OnRecommendation);
      // Buddy requests are taken only from the global network, while recommendations from either
      // network reach OnRecommendation.
      globalNetwork.Connection.OnCommunityStatusUpdate += globalConnectionStatusDelegate;
      globalNetwork.Connection.OnBuddyRequest += buddyRequestDelegate;
      globalNetwork.Connection.OnRecommendation += recommendationDelegate;
      localNetwork.Connection.OnCommunityStatusUpdate += localConnectionStatusDelegate;
      localNetwork.Connection.OnRecommendation += recommendationDelegate;

      // Created once here but only attached to a page's model in Push, when a data list page is
      // actually pushed.
      stateDelegate = new ZDataStateDelegate(OnDataStateChange);

      // Need this to figure out if the WiFi radio can be turned off
      screenPowerChangeDelegate = new ZPowerManager.ScreenPowerChangeDelegate(OnScreenPowerChange);
      ZPowerManager.OnScreenPowerChange += screenPowerChangeDelegate;
      // Treated as on at start, so auto sign-in in OnNetworkConnected is allowed until a
      // screen-off event arrives.
      screenOn = true;

      suspendDelegate = new ZApplet.SuspendDelegate(OnZAPletSuspend);
      this.OnSuspend += suspendDelegate;

      networkConnectedDelegate = new ZNetworkManager.NetworkConnectedDelegate(OnNetworkConnected);
      ZNetworkManager.OnNetworkConnected += networkConnectedDelegate;
      wifiSetupDelegate = new ZWiFiSetup.StatusChangeDelegate(OnWiFiStatusChange);
      ZWiFiSetup.Instance.OnStatusChange += wifiSetupDelegate;

      // Both flags start false, so no deferred push is pending until Push or PushMessengerPage
      // asks for one.
      connectingGlobal = false;
      connectingLocal = false;
    }

    /// <summary>
    /// Connection handlers are removed before Disconnect runs at the end, so any status update
    /// caused by the disconnect no longer reaches OnGlobalConnectionStatus or
    /// OnLocalConnectionStatus.
    /// </summary>
    public override void Stop() {
      // Kill our handlers
      globalNetwork.Connection.OnCommunityStatusUpdate -= globalConnectionStatusDelegate;
      globalNetwork.Connection.OnBuddyRequest -= buddyRequestDelegate;
      globalNetwork.Connection.OnRecommendation -= recommendationDelegate;
      localNetwork.Connection.OnCommunityStatusUpdate -= localConnectionStatusDelegate;
      localNetwork.Connection.OnRecommendation -= recommendationDelegate;

      // Since we're now going to hide, set the stack back to 0 and
      // take us home. This means that when we get focus back, the
      // Community will be on top and they won't have to go to some
      // sub-page of the Community to see the Community. :-)
      pageStack.MinPopDepth = 0;
      pageStack.Home();

      this.Context.UnregisterEventHandler(this, typeof(ZButtonEvent));
      this.Context.UnregisterEventHandler(this, typeof(ZWheelEvent));
      this.Context.UnregisterEventHandler(this, typeof(Valrolio.Toolbox.NonFriendVisibilityChangeEvent));

      // The null checks followed by clearing each field make a second pass through this code skip
      // these four unsubscribes.
      if (screenPowerChangeDelegate != null) {
        ZPowerManager.OnScreenPowerChange -= screenPowerChangeDelegate;
        screenPowerChangeDelegate = null;
      }

      if (suspendDelegate != null) {
        this.OnSuspend -= suspendDelegate;
        suspendDelegate = null;
      }

      if (networkConnectedDelegate != null) {
        ZNetworkManager.OnNetworkConnected -= networkConnectedDelegate;
        networkConnectedDelegate = null;
      }

      if (wifiSetupDelegate != null) {
        ZWiFiSetup.Instance.OnStatusChange -= wifiSetupDelegate;
        wifiSetupDelegate = null;
      }

      // Controllers are stopped and both networks disconnected before instance is cleared and the
      // base stop runs.
      identityController.Stop();
      globalMediaController.Stop();
      localMediaController.Stop();
      Disconnect();
      instance = null;

      base.Stop();
    }

    /// <summary>
    /// Used by Stop and by OnNetworkConnected when the network goes away; it always drops both
    /// connections.
    /// </summary>
    private void Disconnect() {
      globalNetwork.Connection.Disconnect();
      localNetwork.Connection.Disconnect();
    }

    // PERIODIC CARD/DRAWER ACTIONS

    private void SignOut(object data) {
      // Drawer action: only the global connection is dropped, the local one stays up, and the data
      // argument is not read.
      globalNetwork.Connection.Disconnect();
    }

    // LOCAL NAVIGATION

    public override void Push(PageGizmo page) {
      // A GroupsPage asked for while the global connection is not Authenticated is never pushed
      // itself: a connect starts, or more WiFi time is requested, and connectingGlobal lets
      // OnGlobalConnectionStatus call PushMessengerPage later, which builds its own GroupsPage or
      // FriendsPage.
      global::Community.PELVAVEL.GroupsPage groupsPage = page as global::Community.PELVAVEL.GroupsPage;
      if (groupsPage != null && globalNetwork.Connection.Status() != CommunityState.Authenticated) {
        // When Setup does not return true, only WiFi time is requested; OnNetworkConnected then
        // calls Connect because connectingGlobal is set.
        if (ZNetworkManager.Instance.Setup()) {
          globalNetwork.Connection.Connect(false);
        } else {
          PushWiFiBallForward();
        }
        connectingGlobal = true;
      } else {
        global::Community.PELVAVEL.LocalFriendsPage localPage = page as global::Community.PELVAVEL.LocalFriendsPage;
        if (localPage != null) {
          // Anonymous visibility refuses the local page with a sound and leaves the stack as it
          // is; every other setting goes on to the connection check.
          switch (MessengerPolicy.Instance.LocalVisibility) {
          case MessengerPolicy.NonFriendVisibility.Anonymous:
            ZSystemSounds.Play(ZSounds.bonk);
            return;
          default:
            // An offline local network defers the push: connectingLocal makes
            // OnLocalConnectionStatus push the page on Online. Connect starts here when the
            // network is up, else OnNetworkConnected starts it when the network arrives.
            if (localNetwork.Connection.Status() != CommunityState.Authenticated) {
              // Unlike the global path, WiFi time is requested even after a connect has started.
              if (ZNetworkManager.Instance.Setup()) {
                localNetwork.Connection.Connect(false);
              }
              PushWiFiBallForward();
              connectingLocal = true;
              return;
            }
            break;
          }
        }

        // Pages that are not DataListPageGizmo are pushed as well, and top then becomes null for
        // them.
        top = page as DataListPageGizmo;
        pageStack.Push(page);

        if (top != null) {
          // Each data list page pushed here needs a model that implements IZDataState, or iState
          // is null and the subscription on the next line throws.
          IZDataState iState = top.List.Model as IZDataState;
          iState.OnStateChange += stateDelegate;
        }
      }
    }

    // LOCAL NAVIGATION

    public void PushMessengerPage () {
      // Sign in to all your friends
      if (globalNetwork.Connection.Status() != CommunityState.Authenticated) {
        // Same connect-or-request-WiFi step as for a GroupsPage in Push; nothing is pushed now,
        // and OnGlobalConnectionStatus calls this method again once Authenticated, when the else
        // branch runs.
        if (ZNetworkManager.Instance.Setup()) {
          globalNetwork.Connection.Connect(false);
        } else {
          PushWiFiBallForward();
        }
        connectingGlobal = true;
        return;
      } else {
        // Acts only when the root page is the only page on the stack, so a call from deeper in the
        // stack pushes nothing.
        if (pageStack.Count == 1) {
          IZDataList groups = globalNetwork.Connection.Roster.Groups;
          // With exactly one group the group list is skipped and that group's friends open
          // directly; with, say, three groups the GroupsPage is pushed instead.
          if (groups.Count == 1) {
            ZGroup group = groups[0] as ZGroup;
            PushFriendsPage(new global::Community.PELVAVEL.FriendsPage(), group.Label);
          } else {
            Push(new global::Community.PELVAVEL.GroupsPage());
          }
        }
      }
    }

    // LOCAL NAVIGATION

    internal void PushFriendsPage(global::Community.PELVAVEL.FriendsPage page, ZString group) {
      // Joins three lists resolved by path under the group; the order added is the display order:
      // online with media, online without media, then offline. For a group labelled Work the first
      // path ends in Groups/Work/WithMedia.
      ZDataListCollection list = new ZDataListCollection();
      IZDataList onlineWithMedia = ZData.Resolve((ZString)"Community/Networks/Messenger/Connection/Roster/Groups/" + group + (ZString)"/WithMedia");
      IZDataList onlineWithoutMedia = ZData.Resolve((ZString)"Community/Networks/Messenger/Connection/Roster/Groups/" + group + (ZString)"/WithoutMedia");
      IZDataList offline = ZData.Resolve((ZString)"Community/Networks/Messenger/Connection/Roster/Groups/" + group + (ZString)"/Offline");
      list.Add(onlineWithMedia);
      list.Add(onlineWithoutMedia);
      list.Add(offline);
      // The model must be in place before Push, since Push attaches stateDelegate to
      // page.List.Model.
      page.List.Model = list;
      page.Title = group;
      Push(page);
    }

    /// <summary>
    /// Plays the Recommendations playlist from one past the focused row of top, so a focused index
    /// of 4 seeks to 5; top must be non-null when this runs.
    /// </summary>
    public void PlaySong(ZMediaObject song) {
      ZPlaylistMediaObject playlist = ZData.GetItem((ZString)"Library/Music/Recommendations") as ZPlaylistMediaObject;
      ZMediaList list = playlist.List;
      ZMediaListIterator mediaIter = list.NewIterator();
      mediaIter.Seek(top.List.Index+1);
      ValrolioMediaConductorOptions vizlistOptions = new ValrolioMediaConductorOptions(ValrolioMediaConductorOptions.LibrarySkin);
      ValrolioMediaConductor.ValrolioInstance.PlayMedia(mediaIter, vizlistOptions);
    }

    // LOCAL NAVIGATION

    public override PageGizmo Pop() {
      // The handler is detached before popping so the page leaving the stack no longer feeds
      // OnDataStateChange.
      if (top != null) {
        IZDataState state = top.List.Model as IZDataState;
        state.OnStateChange -= stateDelegate;
        top = null;
      }
      PageGizmo page = pageStack.Pop();
      // Top is recomputed from the new stack head; it stays null when that page is not a data list
      // page, and OnDataStateChange then skips its loop or pops on past that page.
      top = pageStack.Peek() as DataListPageGizmo;
      return page;
    }

    /// <summary>
    /// Reacts only to Error. Pages pushed earlier keep their handlers, so the reporting model may
    /// lie below the top: with Main, Groups and Friends stacked and the Groups model failing, the
    /// loop pops Friends, finds Groups' model matches, stops, and the final Pop removes Groups,
    /// leaving Main.
    /// </summary>
    private void OnDataStateChange(IZDataState data, ZDataStatus status) {
      if (status == ZDataStatus.Error) {
        if (top != null) {
          IZDataState state = top.List.Model as IZDataState;
          // Count > 1 keeps the loop from popping the root page; the Pop after the loop still runs
          // once regardless.
          while (pageStack.Count > 1 && state != data) {
            Pop();
            state = top != null ? top.List.Model as IZDataState : null;
          }
        }
        Pop();
      }
    }

    private void OnGlobalConnectionStatus(CommunityState state) {
      if (connectingGlobal) {
        // Only Authenticated and Disconnected end the wait; any other state leaves
        // connectingGlobal set.
        switch (state) {
        case CommunityState.Authenticated:
          // The flag is cleared before PushMessengerPage, whose connected branch then pushes a
          // page without setting the flag again.
          connectingGlobal = false;
          PushMessengerPage();
          break;
        case CommunityState.Disconnected:
          connectingGlobal = false;
          break;
        }
      }
    }

    private void OnLocalConnectionStatus(CommunityState state) {
      if (connectingLocal) {
        switch (state) {
        case CommunityState.Authenticated:
          connectingLocal = false;
          // Push checks the local status again; since it is Authenticated now, the page is pushed
          // and its model is subscribed.
          Push(new global::Community.PELVAVEL.LocalFriendsPage());
          break;
        case CommunityState.Disconnected:
          // If we failed to ever get online, we should stop
          // caring.
          connectingLocal = false;
          break;
        }
      }
    }

    /// <summary>
    /// Requests with a null or empty name are ignored. A buddy already in the roster gets one
    /// accept option with no group; otherwise one add-to option per group is built, so two groups
    /// give three options counting the decline added last.
    /// </summary>
    private void OnBuddyRequest(ZString buddy) {
      if (!ZString.IsNullOrEmpty(buddy)) {
        InvitationAlertArgs invitation = new InvitationAlertArgs(buddy);
        if (globalNetwork.Roster.AllBuddies.HasBuddy(buddy)) {
          invitation.DataList.Add(new InvitationAlertItem(invitation, CommunityStrings.AcceptInvitation, buddy, null, true));
        } else {
          IZDataList groups = globalNetwork.Roster.Groups;
          for(int i = 0; i < groups.Count; i++) {
            ZGroup group = (ZGroup)groups[i];
            invitation.DataList.Add(new InvitationAlertItem(invitation, CommunityStrings.AddTo + " " + group.Name, buddy, group, true));
          }
        }
        invitation.DataList.Add(new InvitationAlertItem(invitation, CommunityStrings.DeclineInvitation, buddy, null, false));
        invitation.System = true;
        ZAlertManager.Instance.ShowAlert(invitation);
      }
    }

    /// <summary>
    /// Uses the global network from MessengerPolicy rather than an instance field. An accept passes
    /// the group name, or null when the item has no group; both outcomes dismiss the alert with OK.
    /// </summary>
    public static void HandleInvitation(InvitationAlertItem item) {
      ZCommunityNetwork network = MessengerPolicy.Instance.GlobalNetwork;
      if (item.AcceptOption) {
        if (item.Group != null) {
          network.Connection.AcceptBuddy(item.Buddy, item.Group.Name);
        } else {
          network.Connection.AcceptBuddy(item.Buddy, null);
        }
      } else {
        network.Connection.DeclineBuddy(item.Buddy);
      }
      ZAlertManager.Instance.DismissAlert(item.Alert, ZAlertResult.OK);
    }

    /// <summary>
    /// Shows nothing unless buddy, media and its metadata are all present; the two items differ
    /// only in the AcceptOption flag that HandleSendRecommendation branches on.
    /// </summary>
    public void RecommendPlayingMedia(ZBuddy buddy, ZMediaObject media) {
      if (buddy != null && media != null && media.MetaData != null) {
        SendRecommendationAlertArgs account = new SendRecommendationAlertArgs(buddy.DisplayName,
                                                                              media.MetaData.Title,
                                                                              media.MetaData.Artist);
        account.DataList.Add(new SendRecommendationAlertItem(account, CommunityStrings.Send,
                                                             buddy, media, true));
        account.DataList.Add(new SendRecommendationAlertItem(account, CommunityStrings.Cancel,
                                                             buddy, media, false));

        ZAlertManager.Instance.ShowAlert(account);
      }
    }

    /// <summary>
    /// Sending happens before the alert is dismissed, and a confirmation alert follows; the cancel
    /// path only dismisses with Cancel.
    /// </summary>
    public void HandleSendRecommendation(SendRecommendationAlertItem item) {
      if (item.AcceptOption) {
        item.Buddy.SendRecommendation(item.Media);
        ZAlertManager.Instance.DismissAlert(item.Alert, ZAlertResult.OK);
        MessageSentArgs confirm = new MessageSentArgs(RecommendationStrings.RecommendationSent);
        ZAlertManager.Instance.ShowAlert(confirm);
      } else {
        ZAlertManager.Instance.DismissAlert(item.Alert, ZAlertResult.Cancel);
      }
    }

    /// <summary>
    /// The accept path reads item.Group.Label, so accept items need a non-null group; the DontAdd
    /// item built by AddToMessengerList has a null group but false, so it takes the cancel path.
    /// </summary>
    public void HandleAddToMessengerList(InvitationAlertItem item) {
      if (item.AcceptOption) {
        globalNetwork.Connection.AddBuddy(item.Buddy, item.Group.Label);
        ZAlertManager.Instance.DismissAlert(item.Alert, ZAlertResult.OK);
        MessageSentArgs account = new MessageSentArgs(CommunityStrings.InvitationSent);
        ZAlertManager.Instance.ShowAlert(account);
      } else {
        ZAlertManager.Instance.DismissAlert(item.Alert, ZAlertResult.Cancel);
      }
    }

    /// <summary>
    /// Compared with ImplementationName in the recommendations left drawer to decide whether
    /// KeepThisSong is offered.
    /// </summary>
    public static readonly ZString sMixlist = new ZString("mixlist");

    /// <summary>
    /// A recommendation without a TrackID is dropped; otherwise the track is downloaded as a friend
    /// recommendation carrying the sender's display name.
    /// </summary>
    private void OnRecommendation(ZBuddy sender, ZMetaData metaData) {
      ZString id = null;
      if (metaData.TrackID != null) {
        id = metaData.TrackID;
      }

      if (id != null) {
        ZMixMaster.Instance.DownloadRecommendedTrack(id, metaData,
                                                     ZMixMetaData.RecommendType.Friend,
                                                     sender.DisplayName,
                                                     (ZString)"frps",
                                                     null);
      }
    }

    // PERIODIC NETWORK MANAGEMENT

    /// <summary>
    /// Suspend for the screen defers to networking, so be sure the
    /// WiFi radio comes back on if need be.
    /// </summary>
    /// <param name="on"></param>
    public void OnScreenPowerChange(bool on) {
      // screenOn is updated on every change, but sign-in is tried only when the screen comes on
      // and a network is present.
      screenOn = on;
      if (on && ZNetworkManager.Instance.IsNetworkPresent(true)) {
        TryGlobalNetworkAutoSignIn();
        TryLocalNetworkAutoSignIn();
      }
    }

    /// <summary>
    /// Conditionally signs in when the network becomes available
    /// and not otherwise. This handles the case where the screen
    /// is on and the user sits in an area where connectivity is
    /// poor. When coverage improves and the network is reconnected,
    /// we want to bring back our Community Messenger connection. The
    /// network auto sign in preference controls whether this method
    /// will actually do anything.
    /// </summary>
    /// <param name="connected"></param>
    private void OnNetworkConnected(bool connected) {
      // While a page waits on a connection the connect is forced regardless of the auto sign-in
      // setting; otherwise auto sign-in runs only if a network is present and the screen is on.
      // Losing the network drops both connections.
      if (connected) {
        if (connectingGlobal) {
          globalNetwork.Connection.Connect(false);
        } else if (!connectingGlobal
                   && ZNetworkManager.Instance.IsNetworkPresent(true)
                   && screenOn) {
          TryGlobalNetworkAutoSignIn();
        }

        if (connectingLocal) {
          localNetwork.Connection.Connect(false);
        } else if (!connectingLocal
                   && ZNetworkManager.Instance.IsNetworkPresent(true)
                   && screenOn) {
          TryLocalNetworkAutoSignIn();
        }
      } else {
        // Turn off the Community Messenger network too, if we were on.
        Disconnect();
      }
    }

    /// <summary>
    /// Monitors the coming and going of WiFi. We respond by resetting
    /// our network connection state. Otherwise we get wedged when
    /// trying to connect while trying to connect.
    /// </summary>
    /// <param name="status"></param>
    private void OnWiFiStatusChange(ZWiFiSetupStatus status) {
      // Only Cancelled is handled: both flags are cleared so a later Authenticated status does not
      // push a page the user stopped waiting for; other statuses are ignored.
      switch(status) {
      case ZWiFiSetupStatus.Cancelled:
        connectingGlobal = false;
        connectingLocal = false;
        return;
      }
    }

    private void TryLocalNetworkAutoSignIn() {
      // Don't log in to the local network if we're not sharing in it
      bool shareInit = false;
      // Every visibility setting other than Anonymous counts as sharing and leads to a local
      // connect.
      shareInit = (MessengerPolicy.Instance.LocalVisibility !=
                   MessengerPolicy.NonFriendVisibility.Anonymous);

      if (shareInit) {
        LocalAutoSignIn(true);
      }
    }

    private void TryGlobalNetworkAutoSignIn() {
      // Reads the registry flag with false as default, so a missing key means no global auto
      // sign-in.
      bool signIn = ZRegistry.Instance.GetBoolean(new ZString("OBLAVAN.MsgAutoSignIn"), false);
      if (signIn) {
        globalNetwork.Connection.Connect(true);
      }
    }

    /// <summary>
    /// True connects and false disconnects the local network; HandleEvent calls it with false when
    /// visibility becomes Anonymous.
    /// </summary>
    private void LocalAutoSignIn(bool signIn) {
      if (signIn) {
        localNetwork.Connection.Connect(false);
      } else {
        localNetwork.Connection.Disconnect();
      }
    }

    // OTHER EXTERNAL EVENTS

    private void OnZAPletSuspend(bool suspended) {
      // Suspending clears both flags so no deferred page push survives it. Resuming sets the
      // network up quietly, reloads IdleDelay from the registry with a default of 30*1000 = 30000,
      // and requests WiFi time.
      if(suspended) {
	connectingGlobal = false;
        connectingLocal = false;
      } else {
        ZNetworkManager.Instance.SetupQuietly();

        ZRegistry registry = ZRegistry.Instance;
        IdleDelay = registry.GetInt("ZAP.Config.applongtimeout", 30*1000);

        PushWiFiBallForward();
      }
    }

    /// <summary>
    /// Every event is passed on to the base handler after the local handling, whatever its type.
    /// </summary>
    public override bool HandleEvent(ZEvent evt) {
      // any button or wheel event pushes the WiFi ball forward
      if (evt is ZWheelEvent || evt is ZButtonEvent) {
        PushWiFiBallForward();
      } else if (evt is Valrolio.Toolbox.NonFriendVisibilityChangeEvent) {
        Valrolio.Toolbox.NonFriendVisibilityChangeEvent settingEvent =
          (Valrolio.Toolbox.NonFriendVisibilityChangeEvent)evt;
        // Setting and the policy enum are compared as int values; the global identity is used only
        // when the new setting equals On.
        identityController.UseGlobalIdentity =
          (int)settingEvent.Setting ==
          (int)MessengerPolicy.NonFriendVisibility.On;

        // Sign in to the local network only if the user requested it
        // in settings and the network is up. If the network is not up
        // with conductivity, then we'll take a look later.
        if ((int) settingEvent.Setting ==
            (int) MessengerPolicy.NonFriendVisibility.Anonymous) {
          // Anonymous disconnects the local network at once; any other setting connects only when
          // a network is present, leaving later sign-in to OnNetworkConnected or
          // OnScreenPowerChange.
          LocalAutoSignIn(false);
        } else {
          if (ZNetworkManager.Instance.IsNetworkPresent(true)) {
            LocalAutoSignIn(true);
          }
        }
      }
      return base.HandleEvent(evt);
    }

    private void PushWiFiBallForward() {
      // Each call asks for kWiFiBallPeriodSeconds, 300 seconds, under communityName; button and
      // wheel events repeat the request, keeping the radio up while the user is active.
      ZNetworkManager.Instance.RequestMoreSecondsOfWifi(communityName, kWiFiBallPeriodSeconds);
    }

    // Drawers
    public DrawerAlertArgs GetDrawerAlertArgs(int i) {
      // Index 0 builds the left drawer and every other index builds the right one.
      ValrolioDrawerAlertArgs args = new ValrolioDrawerAlertArgs(i);
      if (i == 0) {
        GetLeftDrawerItems(args);
      } else {
        GetRightDrawerItems(args);
      }
      args.OnResponse += new ZAlertArgs.ResponseDelegate(this.HandleDrawerResponse);
      return args;
    }

    /// <summary>
    /// Generate a set of drawer items for the top of the page stack.
    /// </summary>
    /// <param name="args"></param>
    private void GetLeftDrawerItems(DrawerAlertArgs args) {
      // Replaces the first drawer option's list with a freshly built LeftDrawerItems for the
      // current top page.
      args.FirstDrawerOption.DrawerOptions = LeftDrawerItems;
    }

    private void GetGroupsPageLeftDrawerItems(IZDataItem item, ZDataListArray opts) {
      opts.Add(new DrawerOption(CommunityStrings.ChangeFriendSettings,
                                new DrawerOption.ActionDelegate(ShowFriendSettings),
                                null));
      opts.Add(new DrawerOption(CommunityStrings.SignOut,
                                new DrawerOption.ActionDelegate(SignOut),
                                null));
    }

    private void GetFriendsPageLeftDrawerItems(IZDataItem item, ZDataListArray opts) {
      // The explicit cast lets a null item through, giving only SignOut, but throws on a non-null
      // item that is not a ZBuddy.
      ZBuddy buddy = (ZBuddy) item;
      if (buddy != null && buddy.HasMedia) {
        opts.Add(new RatingGroupDrawerOption(buddy.Media, ZRatingManager.RatingType.All));
      }
      opts.Add(new DrawerOption(CommunityStrings.SignOut,
                                new DrawerOption.ActionDelegate(SignOut),
                                null));
    }

    /// <summary>
    /// No SignOut here, so a local friend without media yields an empty list and no left tab.
    /// </summary>
    private void GetLocalFriendsPageLeftDrawerItems(IZDataItem item, ZDataListArray opts) {
      ZBuddy buddy = (ZBuddy) item;
      if (buddy != null && buddy.HasMedia) {
        opts.Add(new RatingGroupDrawerOption(buddy.Media, ZRatingManager.RatingType.All));
      }
    }

    private void GetRecommendationsPageLeftDrawerItems(IZDataItem item, ZDataListArray opts) {
      // Rating and RemoveSong are always offered for a non-null song; KeepThisSong is added only
      // when its ImplementationName equals sMixlist.
      ZMixMediaObject song = (ZMixMediaObject) item;
      if (song != null) {
        opts.Add(new RatingGroupDrawerOption(song.MetaData, ZRatingManager.RatingType.All));
        if (song.ImplementationName == sMixlist) {
          opts.Add(new DrawerOption(CommunityStrings.KeepThisSong,
                                    new DrawerOption.ActionDelegate(KeepThisSong),
                                    song));
        }
        opts.Add(new DrawerOption(CommunityStrings.RemoveSong,
                                  new DrawerOption.ActionDelegate(RemoveSong),
                                  song));
      }
    }

    private void GetRightDrawerItems(DrawerAlertArgs args) {
      args.FirstDrawerOption.DrawerOptions = RightDrawerItems;
    }

    private void GetFriendsPageRightDrawerItems(IZDataItem item, ZDataListArray opts) {
      // With `as`, a null item or one that is not a ZBuddy yields no options at all.
      ZBuddy buddy = item as ZBuddy;
      if (buddy != null) {
        if (buddy.HasMedia) {
          GetMusicItems(buddy.Media, opts);
        }

        // Sending a recommendation needs the buddy to be Available and the player's current media
        // to have metadata with a non-empty TrackID.
        ZMediaObject currentMedia = ZMediaConductorModel.Instance.State.PlayerState.MediaObject;
        if (buddy.Available && currentMedia != null
            && currentMedia.MetaData != null
            && !ZString.IsNullOrEmpty(currentMedia.MetaData.TrackID)) {
          opts.Add(new RecommendationDrawerOption(CommunityStrings.SendRecommendation,
                                                  buddy, currentMedia));
        }
      }
    }

    private void GetLocalFriendsPageRightDrawerItems(IZDataItem item, ZDataListArray opts) {
      ZBuddy buddy = item as ZBuddy;
      if (buddy != null) {
        if (buddy.HasMedia) {
          GetMusicItems(buddy.Media, opts);
        }

        ZString sipNumber;
        // Offered only while the global connection is Authenticated and the buddy's foreign id is
        // set and not yet in the global roster; AddToMessengerList checks the same conditions
        // again when chosen.
        if (globalNetwork.Connection.Status() == CommunityState.Authenticated) {
          sipNumber = buddy.GetForeignId(globalNetwork.Protocol);
          if (sipNumber != null && globalNetwork.Roster.AllBuddies.HasBuddy(sipNumber) == false) {
            opts.Add(new DrawerOption(CommunityStrings.AddToMessengerList,
                                      new DrawerOption.ActionDelegate(AddToMessengerList),
                                      buddy));
          }
        }

        ZMediaObject currentMedia = ZMediaConductorModel.Instance.State.PlayerState.MediaObject;
        if (buddy.Available && currentMedia != null
            && currentMedia.MetaData != null
            && !ZString.IsNullOrEmpty(currentMedia.MetaData.TrackID)) {
          opts.Add(new RecommendationDrawerOption(CommunityStrings.SendRecommendation,
                                                  buddy, currentMedia));
        }
      }
    }

    private void GetRecommendationsPageRightDrawerItems(IZDataItem item, ZDataListArray opts) {
      ZMixMediaObject song = item as ZMixMediaObject;
      // Both options pass the song's metadata, not the song itself, to their actions.
      if (song != null) {
        opts.Add(new DrawerOption(CommunityStrings.GetAlbum,
                                  new DrawerOption.ActionDelegate(GetAlbum),
                                  song.MetaData));
        opts.Add(new DrawerOption(CommunityStrings.GetMixList,
                                  new DrawerOption.ActionDelegate(GetMixList),
                                  song.MetaData));
      }
    }

    /// <summary>
    /// Needs non-null metaData. For TrackID set with AlbumID and LicenseID empty, this adds
    /// GetSongIfAvailable, GetAlbumIfAvailable and GetMixList; with all three IDs set it adds
    /// GetSong, GetAlbum and GetMixList.
    /// </summary>
    private void GetMusicItems(ZMetaData metaData, ZDataListArray opts) {
      if (!ZString.IsNullOrEmpty(metaData.TrackID)) {
        if (!ZString.IsNullOrEmpty(metaData.LicenseID)) {
          opts.Add(new DrawerOption(CommunityStrings.GetSong,
                                    new DrawerOption.ActionDelegate(GetSong),
                                    metaData));
        } else {
          opts.Add(new DrawerOption(CommunityStrings.GetSongIfAvailable,
                                    new DrawerOption.ActionDelegate(GetSong),
                                    metaData));
        }
      }

      // The plain album option needs both AlbumID and LicenseID; otherwise either ID alone is
      // enough for the if-available variant, and with neither no album option is added.
      if (!ZString.IsNullOrEmpty(metaData.AlbumID) && !ZString.IsNullOrEmpty(metaData.LicenseID)) {
        opts.Add(new DrawerOption(CommunityStrings.GetAlbum,
                                  new DrawerOption.ActionDelegate(GetAlbum),
                                  metaData));
      } else if (!ZString.IsNullOrEmpty(metaData.AlbumID) || !ZString.IsNullOrEmpty(metaData.TrackID)) {
        opts.Add(new DrawerOption(CommunityStrings.GetAlbumIfAvailable,
                                  new DrawerOption.ActionDelegate(GetAlbum),
                                  metaData));
      }

      if (!ZString.IsNullOrEmpty(metaData.TrackID)) {
        opts.Add(new DrawerOption(CommunityStrings.GetMixList,
                                  new DrawerOption.ActionDelegate(GetMixList),
                                  metaData));
      }
    }

    /// <summary>
    /// Determines if there's a left drawer to show for the current page.
    /// </summary>
    /// <param name="i"></param>
    /// <returns></returns>
    public bool ShouldShowDrawerTab(int i) {
      // Builds the full option list just to test whether it is empty, so the tab shows exactly
      // when a drawer would have at least one option.
      if (i == 0) {
        if (LeftDrawerItems.Count > 0) {
          return true;
        }
        return false;
      } else {
        if (RightDrawerItems.Count > 0) {
          return true;
        }
        return false;
      }
    }

    public void HandleDrawerResponse(ZAlertArgs args, ZAlertResult result) {
    }

    private void RemoveSong(object data) {
      ZMixMediaObject song = (ZMixMediaObject) data;
      try {
        // A ZException raised while starting the delete is caught and ignored, so the action
        // returns without feedback.
        ZMediaLibrary.Instance.DeleteMediaObjectAsync(song);
      } catch (ZException) {}
    }

    private void KeepThisSong(object data) {
      ZMixMediaObject song = (ZMixMediaObject) data;
      song.Promote();
    }

    private void GetSong(object data) {
      // MetaData to request that the APD seed the Mixmaster.
      ZMetaData metaData = (ZMetaData) data;
      // A null metadata or a null TrackID makes the request a no-op.
      if (metaData != null && metaData.TrackID != null) {
        ZMixMaster.Instance.RequestTrack(metaData.TrackID, metaData, (ZString)"frs", null);
      }
    }

    private void GetAlbum(object data) {
      // MetaData to request that the APD seed the Mixmaster.
      ZMetaData metaData = (ZMetaData) data;
      if (metaData != null) {
        // Either an album ID or a track ID is enough; both are passed along, and either may be
        // null.
        if (metaData.AlbumID != null || metaData.TrackID != null) {
          ZMixMaster.Instance.RequestAlbum(metaData.AlbumID, metaData.TrackID, metaData, (ZString)"fra", null);
        }
      }
    }

    private void GetMixList(object data) {
      // MetaData to request that the APD seed the Mixmaster.      
      ZMetaData metaData = (ZMetaData) data;
      if (metaData != null && metaData.TrackID != null) {
        ZMixMaster.Instance.RequestSimilarTracksFromTrack(metaData.TrackID, metaData, true, (ZString)"frm", null);
      }
    }

    // Jump to the community settings page
    private void ShowFriendSettings(object o) {
      // FriendsSettingNumber indexes the settings navigation model, and that entry must be a
      // SettingsNode or the cast throws; the node's page is pushed onto this applet's own stack.
      SettingsNode node = (SettingsNode) Valrolio.Settings.ValrolioSettingsNavigation.Instance.NavModel[FriendsSettingNumber];
      Valrolio.Settings.ValrolioSettingsNavigation.Instance.ExternalPushSettingsNodeGateway(pageStack, node, typeof(Valrolio.Settings.ValrolioSettingsNavPage));
    }

    // Add the local friend to your global list
    private void AddToMessengerList(object data) {
      // Checks connection and roster again, since either may have changed since the drawer was
      // built; the alert items carry sipNumber rather than the buddy, one add-to option per group
      // plus a final DontAdd.
      ZBuddy buddy = (ZBuddy) data;
      if (globalNetwork.Connection.Status() == CommunityState.Authenticated && buddy != null) {
        ZString sipNumber = buddy.GetForeignId(globalNetwork.Protocol);
        if (sipNumber != null && globalNetwork.Roster.AllBuddies.HasBuddy(sipNumber) == false) {
          AddToMessengerListAlertArgs account = new AddToMessengerListAlertArgs(buddy.DisplayName);
          IZDataList groups = globalNetwork.Roster.Groups;
          for(int i = 0; i < groups.Count; i++) {
            ZGroup group = (ZGroup)groups[i];
            account.DataList.Add(new InvitationAlertItem(account, CommunityStrings.AddTo + " " + group.Name, sipNumber, group, true));
          }
          account.DataList.Add(new InvitationAlertItem(account, CommunityStrings.DontAdd, sipNumber, null, false));
          ZAlertManager.Instance.ShowAlert(account);
        }
      }
    }
 }
}
