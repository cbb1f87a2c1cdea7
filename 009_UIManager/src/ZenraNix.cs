/*
 * Runs as the top-level applet that owns the screen and decides which sublaunched applet is shown.
 * Start builds the stacked views, subscribes to system events, sets up audio routing, then starts
 * either the launcher or the configured start applet. After that, most work is driven by
 * HandleEvent, which routes applet lifecycle events, button and wheel input, and device or service
 * notifications to the private handlers. Those handlers share the running table of sublaunched
 * apps, the active app, the request history used by back navigation and the preload queue.
 * Pressing Hold sets holdWatcher, which blocks other input and shows a hold overlay until Hold is
 * released.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using ZAP.Core;
using ZAP.Device;
using ZAP.Graphics;
using ZAP.MediaUtils;
using ZAP.MixMaster;
using ZAP.Network;
using ZAP.Service;
using ZAP.Sounds;
using ZAP.Utils;
using Products.Gizmos;
using NowPlaying;
using Valrolio.Toolbox;
using Valrolio.Gizmos;
using Valrolio.DeviceTour;

namespace UIManager
{
    public class ZenraNix : ZApplet, IZEventHandler
    {
        /// <summary>
        /// Name that request, preload and back events use for the home screen; a request for it
        /// shows the launcher instead of starting an applet.
        /// </summary>
        private static readonly ZString sHome = "HOME";
        /// <summary>
        /// Registry key and value read in StartFirstApplets: any stored value other than "0", on a
        /// device in dev mode, suppresses the welcome tour.
        /// </summary>
        private static readonly ZString sSystemWelcomeEnableKey = "system.parameters.disablewelcome";
        private static readonly ZString sWelcomeEnableValue = "0";
        /// <summary>
        /// Applet name of the launcher; it is sublaunched when hasLauncher is set, is never posted
        /// as the configured start applet, and the startup gizmo is given it as IgnoreApp.
        /// </summary>
        private static readonly ZString sLauncher = "Zwitcher";

        private SystemAlerts systemAlerts = new SystemAlerts();

        /// <summary>
        /// Sublaunched apps keyed by applet name. An entry is added when an app is requested or
        /// preloaded and removed when it reports Stopping, so a present entry means the app is
        /// resumed rather than started again.
        /// </summary>
        private Hashtable running;
        /// <summary>
        /// App the user is meant to see; null when none is selected, as after the active app stops.
        /// </summary>
        private ZSublaunch active;
        /// <summary>
        /// Queue of applet names waiting to be preloaded; StartNextPreloadApp takes them from the
        /// front one at a time.
        /// </summary>
        private ArrayList appDefered = new ArrayList();
        private ZSublaunch launcherApp;
        private ZTimer soundTimer;
        /// <summary>
        /// Read from ZAP.Config.hasLauncher in Start; when false there is no launcher sublaunch,
        /// and showing the menu posts a back event to the start applet instead.
        /// </summary>
        private bool hasLauncher;
        private ZView content;
        private ZView launcher;
        private SysAlertsView sysAlerts;
        private AppAlertsView appAlerts;
        private ZTransition enterTransition;
        private ZTransition leaveTransition;
        /// <summary>
        /// Time the current app or the launcher came to the front; only used to log how long each
        /// stayed there.
        /// </summary>
        private DateTime appStartTime;
        /// <summary>
        /// ZAppletRequestEvents in the order they were accepted; HandleZAppletBackEvent pops it to
        /// find where to go back to, and a home request clears it.
        /// </summary>
        private ArrayList appsRequested = new ArrayList();
        /// <summary>
        /// Hides the launcher when it expires; reset each time the launcher is shown and cancelled
        /// when it is hidden.
        /// </summary>
        private ZUITimer inactivityTimer;
        /// <summary>
        /// Passed to ZIdleEvent.SetDelay on back navigation; read from ZAP.Config.appshorttimeout
        /// with a default of 10000.
        /// </summary>
        private int inactivityDelay;
        private ValrolioDefaultUIHandler defaultUIHandler;
        private ZMixMaster.MixMasterUserRequestAcknowledgeDelegate mixMasterUserRequestAcknowledgeDelegate;
        /// <summary>
        /// True while the device tour alert is up; it makes Home unhandled and keeps
        /// HandleZAppletRequestEvent from switching to the user backlight settings.
        /// </summary>
        private bool WelcomeGizmoPresent = false;

        /// <summary>
        /// Volume to restore on undocking; saved each time a dock is detected, before the level is
        /// forced to maximum.
        /// </summary>
        private int undockedVol = ZVolume.Level;

        /// <summary>
        /// Start arguments kept from StartFirstApplets so that LaunchAppInArgs can use them once
        /// the launcher has started.
        /// </summary>
        private object[] appArgs;
        /// <summary>
        /// Hold overlay alert, built on first use and reused for every later show.
        /// </summary>
        private TimeoutAlertArgs holdOverlay = null;
        /// <summary>
        /// Set by the first Running status from an app other than the launcher; guards
        /// StartPostAppsTasks so it runs once.
        /// </summary>
        internal bool firstAppRunning = false;
        /// <summary>
        /// Name of the most recent non-launcher app to report Running; sent to the launcher as
        /// --lastAppName whenever it is shown.
        /// </summary>
        internal string lastAppRunningName = null;
        /// <summary>
        /// Name of the app being preloaded, or null; while set, new preload requests wait in
        /// appDefered.
        /// </summary>
        private ZString preloadingAppName = null;
        /// <summary>
        /// Non-null while the Hold button is pressed; while set, wheel and other buttons only show
        /// the hold overlay, and the screen is turned off when that overlay responds.
        /// </summary>
        private ZButtonWatcher holdWatcher = null;
        [DllImport ("__Internal", CharSet=CharSet.Ansi) ]
        public static extern void NZEventQueue_ResetKeyDownEvents ();
        /// <summary>
        /// Context name of the active app, or null when no app is active.
        /// </summary>
        public ZString ActiveName
        {
            get
            {
                if (active != null)
                    return (active.Context.Name);
                return (null);
            }
        }
        private bool LauncherVisible
        {
            set
            {
                if (launcherApp != null)
                {
                    if (value == true)
                    {
                        launcherApp.Resume();
                    }
                    else
                    {
                        launcherApp.Suspend();
                    }
                }

            }
            get
            {
                // The launcher counts as visible while it exists and its context is not suspended;
                // ShowMenu shows and hides it by resuming and suspending it.
                return (launcherApp != null && !launcherApp.Context.Suspended);
            }
        }

        public override void Start(params object[] args)
        {
            // The views must exist before StartFirstApplets sublaunches the launcher into its
            // view, and running is created before any applet is started because the status and
            // request handlers index it.
            InitUI();
            RegisterEventHandlers();
            ZAlertManager.Instance.RegisterPresentation(typeof(MessageAlertArgs), typeof(ValrolioMessageAlert), ValrolioStyles.OverlayTransition);
            StartPreAppsTasks();
            running = new Hashtable();
            enterTransition = new ZTransition(255, 300, ZMotion.LINEAR);
            leaveTransition = new ZTransition(255, 300, ZMotion.LINEAR);

            ZRegistry reg = ZRegistry.Instance;
            inactivityDelay = reg.GetInt("ZAP.Config.appshorttimeout", 10000);
            hasLauncher = reg.GetBoolean("ZAP.Config.hasLauncher", true);

            soundTimer = new ZTimer("Sound Timer");
            soundTimer.OnTimerExpire += new ZTimer.TimerFiredDelegate(OnSoundTimer);
            // Created and then cancelled at once, so it only runs after ShowMenu(true) resets it.
            inactivityTimer = new ZUITimer(1 * 60 * 1000);
            inactivityTimer.OnTimerExpire += new ZTimer.TimerFiredDelegate(HideMenuOnTimeout);
            inactivityTimer.Cancel();

            StartVisualizer();
            StartFirstApplets(args);
        }

        /// <summary>
        /// The applet always receives every ZEvent routed to its context. System-wide events, the
        /// MixMaster acknowledgement and screen power changes are requested only when this applet
        /// runs in the root context, and defaultUIHandler is created only then too.
        /// </summary>
        private void RegisterEventHandlers()
        {
            Context.RegisterEventHandler(this, typeof(ZEvent));

            if (ZAPManager.Instance.RootContext == ZContext.Context)
            {
                defaultUIHandler = new ValrolioDefaultUIHandler();
                ZEventDistributor.Instance.RequestEvent(typeof(ZNetworkSetupEvent));
                ZEventDistributor.Instance.RequestEvent(typeof(ZMaxDevicesEvent));
                ZEventDistributor.Instance.RequestEvent(typeof(ZServiceVersionNotSupportedEvent));
                ZEventDistributor.Instance.RequestEvent(typeof(ZHeadphoneEvent));
                ZEventDistributor.Instance.RequestEvent(typeof(ZDockDetectEvent));
                ZEventDistributor.Instance.RequestEvent(typeof(ReviewWelcomeEvent));
                mixMasterUserRequestAcknowledgeDelegate =
                    new ZMixMaster.MixMasterUserRequestAcknowledgeDelegate(
                                                        OnMixMasterUserRequestAcknowledge);
                ZMixMaster.OnMixMasterUserRequestAcknowledge
                                      += mixMasterUserRequestAcknowledgeDelegate;
                ZPowerManager.OnScreenPowerChange +=
                                               ScreenPowerHandler;
            }

        }

        /// <summary>
        /// Sets audio routing before any app starts: when docked, the current volume is saved, the
        /// level goes to maximum and only the line-out is powered; otherwise speaker and headphone
        /// are reset and the line-out is off. HandleEvent repeats this routing on each
        /// ZDockDetectEvent.
        /// </summary>
        private void StartPreAppsTasks()
        {
            if (ZDevice.Device.Lineout.DockDetect == true)
            {
                undockedVol = ZVolume.Level;
                ZVolume.SetLevel(ZVolume.MaxLevel, false, false);
                ZDevice.Device.Lineout.Power = true;
                ZDevice.Device.Headphone.Power = false;
                ZDevice.Device.Speaker.Power = false;
            }
            else
            {
                ZDevice.Device.Speaker.Reset();
                ZDevice.Device.Headphone.Reset();
                ZDevice.Device.Lineout.Power = false;
            }

            PowerManagement.Start();
            systemAlerts.StartEarly();
        }

        /// <summary>
        /// Called once, when the first non-launcher app reports Running, so these policies start
        /// only after an app is up; it ends with ZComponent.NotifyRunning.
        /// </summary>
        private void StartPostAppsTasks()
        {
            systemAlerts.StartLate();
            Valrolio.Toolbox.OppConnectionManager.Start();
            Valrolio.Toolbox.MTPPolicy.Start();
            NowPlaying.NowPlayingPolicy.Start();
            Valrolio.Toolbox.ValrolioMixMasterPolicy.Start();
            ZComponent.NotifyRunning();
        }
        private void StartVisualizer()
        {
            ZView.RootView.Resource = ZView.RootView.GetResource("Background.png");
        }

        private void InitUI()
        {
            // Full-screen child views are attached to the root view in this order: content for
            // sublaunched apps, app alerts, launcher, a startup image gizmo, system alerts, and a
            // Demo view handed to DemonstrationManager.
            content = new ZView();
            content.Bounds = ZView.RootView.Bounds;
            content.Name = new ZString("Content");
            content.AttachTo(ZView.RootView);

            appAlerts = new AppAlertsView();
            appAlerts.Bounds = ZView.RootView.Bounds;
            appAlerts.AttachTo(ZView.RootView);

            launcher = new ZView();
            launcher.Bounds = ZView.RootView.Bounds;
            launcher.Name = new ZString("Launcher");
            launcher.AttachTo(ZView.RootView);

            StartupGizmo gizmo = new StartupGizmo();
            ZImage image = new ZImage("asset:/System/Startup/boot-5.png", false);
            // The boot image is loaded before it becomes the gizmo's resource.
            image.Load();
            gizmo.Resource = image;
            gizmo.IgnoreApp = sLauncher;
            gizmo.AttachTo(ZView.RootView);

            ZView.RootView.Visible = true;

            sysAlerts = new SysAlertsView();
            sysAlerts.Bounds = ZView.RootView.Bounds;
            sysAlerts.AttachTo(ZView.RootView);

            ZView demoParent = new ZView();
            demoParent.Bounds = ZView.RootView.Bounds;
            demoParent.AttachTo(ZView.RootView);
            demoParent.Name = new ZString("Demo");

            DemonstrationManager.Start(demoParent);
        }

        /// <summary>
        /// Stops the MixMaster, MTP and NowPlaying policies, removes the MixMaster delegate,
        /// releases the requested system events when in the root context, and stops the system
        /// alerts and the message alert presentation.
        /// </summary>
        public override void Stop()
        {
            ValrolioMixMasterPolicy.Stop();
            Valrolio.Toolbox.MTPPolicy.Stop();
            NowPlaying.NowPlayingPolicy.Stop();

            if (mixMasterUserRequestAcknowledgeDelegate != null)
            {
                ZMixMaster.OnMixMasterUserRequestAcknowledge
                                      -= mixMasterUserRequestAcknowledgeDelegate;
            }

            if (ZAPManager.Instance.RootContext == ZContext.Context)
            {
                ZEventDistributor.Instance.UnrequestEvent(typeof(ReviewWelcomeEvent));
                ZEventDistributor.Instance.UnrequestEvent(typeof(ZNetworkSetupEvent));
                ZEventDistributor.Instance.UnrequestEvent(typeof(ZMaxDevicesEvent));
                ZEventDistributor.Instance.UnrequestEvent(typeof(ZServiceVersionNotSupportedEvent));

                defaultUIHandler = null;
            }

            systemAlerts.Stop();
            systemAlerts = null;

            ZAlertManager.Instance.UnregisterPresentation(typeof(MessageAlertArgs));
        }

        public void StartFirstApplets(params object[] args)
        {
            appArgs = args;

            ZRegistry reg = ZRegistry.Instance;
            // playLoop is true only when the welcome key holds something other than "0" and the
            // device is in dev mode; then the tour is skipped. Otherwise the tour shows until
            // OBLAVAN.WelcomeShown is set, which happens when the tour is dismissed.
            bool playLoop = reg.Get(sSystemWelcomeEnableKey,
                                    sWelcomeEnableValue) != sWelcomeEnableValue &&
                         ZDevice.Device.InDevMode;

            if (!playLoop && !reg.GetBoolean("OBLAVAN.WelcomeShown", false))
            {
                ShowWelcomeScreens();
            }

            if (hasLauncher)
            {
                // The start applet is asked for once the launcher has started (its status), so
                // that it comes after the launcher's first applet.
                launcherApp = new ZSublaunch(Context, launcher, sLauncher);
            }
            else
            {
                // Without a launcher there is no launcher status to wait for, so the start applet
                // is asked for at once.
                LaunchAppInArgs(appArgs);
            }
        }

        /// <summary>
        /// Turns the start arguments into a ZAppletRequestEvent. With two or more arguments,
        /// args[0] is skipped, args[1] is the applet name and the applet receives args[1] onward,
        /// name included: {x, Music, --a} requests Music with {Music, --a}. Otherwise the applet
        /// and its arguments come from ZAP.Config.startzapplet and startzappletargs, and nothing is
        /// posted when no start applet is set or it names the launcher.
        /// </summary>
        private void LaunchAppInArgs(params object[] args)
        {
            string name = null;
            // This local hides the field of the same name.
            object[] appArgs = null;

            if (args != null && args.Length > 1)
            {
                int startPte = args.Length;
                name = (string)args[1];
                appArgs = new object[startPte - 1];
                for (int i = 1; i < startPte; ++i)
                    appArgs[i - 1] = args[i];

                ZContext.Context.PostEvent(new ZAppletRequestEvent(name, appArgs));
            }
            else
            {
                ZRegistry reg = ZRegistry.Instance;
                ZString startApp = reg.Get("ZAP.Config.startzapplet");
                ZString startArgs = reg.Get("ZAP.Config.startzappletargs");
                if (startApp != null && startApp != sLauncher)
                {
                    ZContext.Context.PostEvent(new ZAppletRequestEvent(startApp, startArgs));
                }
            }
        }

        /// <summary>
        /// Inactivity timer callback: hides the launcher after it was left open.
        /// </summary>
        private void HideMenuOnTimeout(ZTimer timer, long time)
        {
            ShowMenu(false);
        }

        public virtual void ShowMenu(bool visible)
        {
            ShowMenu(visible, false);
        }

        /// <summary>
        /// Acts only when the launcher's state differs from the one asked for, which keeps each
        /// PushBacklightDimTimeout paired with one PopBacklightDimTimeout. Showing also sends the
        /// launcher the last app name and restarts the inactivity timer; hiding cancels it. Without
        /// a launcher, showing posts a back event to the configured start applet and hiding does
        /// nothing.
        /// </summary>
        public virtual void ShowMenu(bool visible, bool defaultSelection)
        {
            if (hasLauncher)
            {
                if (LauncherVisible != visible)
                {

                    if (visible)
                    {
                        PowerManagement.Instance.PushBacklightDimTimeout(
                            PowerManagement.Instance.BacklightDimTimeoutUserSelected);
                        // The name is quoted so it stays one argument; before any app has run the
                        // null name formats as an empty string.
                        string args = string.Format("--lastAppName=\"{0}\"",
                                                    lastAppRunningName);
                        launcherApp.Context.PostEvent(new ZAppletArgsEvent(
                                                              launcherApp.Context,
                                                              args));
                        launcherApp.Resume();
                        inactivityTimer.Reset();
                    }
                    else
                    {
                        inactivityTimer.Cancel();
                        launcherApp.Suspend();
                        PowerManagement.Instance.PopBacklightDimTimeout();
                    }
                }
            }
            else
            {
                if (visible)
                {
                    Context.PostEvent(new ZAppletBackEvent(ZRegistry.Instance.Get("ZAP.Config.startzapplet")));
                }
            }
        }


        /// <summary>
        /// Both options call AllowAutoDelete, with false for Continue and true for Enable;
        /// cancelling or letting the 30000 timeout pass counts as Continue. Either answer then
        /// leads to the request confirmation through ShowRequestAddedOverlayEvent.
        /// </summary>
        private void ShowNotEnoughDiskSpaceAutoDelete()
        {
            MessageAlertArgs args = new MessageAlertArgs();
            args.Title = UIManagerStrings.NoSpaceAlertTitle;
            args.Message = UIManagerStrings.NoSpaceAlertMessage;
            AlertOption option =  new AlertOption(UIManagerStrings.NoSpaceAlertContinueOption,
                    new AlertOption.ActionDelegate(AllowAutoDelete), false);
            args.AddOption(option);
            AlertOption enableOption = new AlertOption(UIManagerStrings.NoSpaceAlertEnableOption,
                    new AlertOption.ActionDelegate(AllowAutoDelete), true);
            args.AddOption(enableOption);
            args.CancelOption = option;
            args.TimeoutOption = option;
            args.Timeout = 30000;
            args.System = true;
            ZAlertManager.Instance.ShowAlert(args);
        }

        private void AllowAutoDelete(object data)
        {
            // data is the bool given to the chosen option. Posting ShowRequestAddedOverlayEvent
            // makes HandleEvent show the confirmation that OnMixMasterUserRequestAcknowledge held
            // back while the disk alert was up.
            bool setAutoDelete = (bool)data;
            if (setAutoDelete)
            {
                ValrolioStoragePolicy.Instance.UserPartitionAutoDelete = true;
            }
            ZContext.Context.PostEvent(new ShowRequestAddedOverlayEvent());
        }

        private void ShowRequestDenied()
        {
            MessageAlertArgs args = new MessageAlertArgs();
            args.Title = UIManagerStrings.RequestDeniedTitle;
            args.Message = UIManagerStrings.RequestDeniedMessage;
            args.AddOption(new AlertOption(ValrolioGizmoStrings.OK));
            args.System = true;
            ZAlertManager.Instance.ShowAlert(args);
        }

        /// <summary>
        /// Shown after a MixMaster request goes through, either directly or after the disk space
        /// alert; it is a system alert at priority 50 on the overlay layer.
        /// </summary>
        public void ShowRequestConfirmation()
        {
            TimeoutAlertArgs args = new TimeoutAlertArgs(
                                typeof(Valrolio.Gizmos.PELVAVEL.RequestConfirmation),
                                ValrolioStyles.OverlayTransition);
            args.System = true;
            args.Priority = 50;
            args.Layer = ValrolioStyles.OverlayLayer;
            ZAlertManager.Instance.ShowAlert(args);
        }

        /// <summary>
        /// Each call resets the timeout to 1500 before showing, so repeated input while Hold is on
        /// shows the same modal overlay with a fresh timeout. The response handler is attached only
        /// once, when the args are built.
        /// </summary>
        private void ShowHoldOnOverlay()
        {
            if (holdOverlay == null)
            {
                holdOverlay = new TimeoutAlertArgs(
                                    typeof(Valrolio.Gizmos.PELVAVEL.HoldOnOverlay),
                                    ValrolioStyles.OverlayTransition);
                holdOverlay.OnResponse += HandleHoldOnOverlayResponse;
                holdOverlay.System = true;
                holdOverlay.Modal = true;
                holdOverlay.Priority = 50;
                holdOverlay.Layer = ValrolioStyles.HoldLayer;
            }
            holdOverlay.Timeout = 1500;
            ZAlertManager.Instance.ShowAlert(holdOverlay);
        }

        /// <summary>
        /// Called when the hold overlay responds; if Hold is still engaged and no video is playing,
        /// the screen is turned off.
        /// </summary>
        private void HandleHoldOnOverlayResponse(ZAlertArgs args,
                                                 ZAlertResult result)
        {
            if (holdWatcher != null &&
                !PowerManagement.Instance.VideoPlaying())
            {
                PowerManagement.Instance.TurnOffScreen();
            }
        }

        /// <summary>
        /// Shows the device tour alert; WelcomeGizmoPresent stays true until HandleEvent gets
        /// ValrolioDeviceTourDismissedEvent.
        /// </summary>
        private void ShowWelcomeScreens()
        {
            ZAlertManager.Instance.ShowAlert(new ValrolioDeviceTourAlertArgs());
            WelcomeGizmoPresent = true;
        }

        //Turn off software sounds module to re-enable speakers, if disabled
        private void OnSoundTimer(ZTimer timer, long tm)
        {
            ZSound.SoundFactor = 0;
        }

        /// <summary>
        /// Registered on OnScreenPowerChange in the root context; when the screen comes on with
        /// Hold engaged, the hold overlay is shown.
        /// </summary>
        public void ScreenPowerHandler(bool poweredOn)
        {
            if (poweredOn == true && holdWatcher != null)
            {
                ShowHoldOnOverlay();
            }
        }

        /// <summary>
        /// Decides what follows a MixMaster user request. With auto-delete off, an AddMedia,
        /// DiskMode or KillShow request not refused for InsufficientCapabilities, with under 100 MB
        /// free, shows the disk space alert and returns, leaving the confirmation to
        /// AllowAutoDelete. Otherwise a refused request shows the denied alert and any other shows
        /// the confirmation. Example: AddMedia with 80 MB free and auto-delete off gives the disk
        /// alert; with 150 MB free, the confirmation.
        /// </summary>
        private void OnMixMasterUserRequestAcknowledge(ZMetaData metaData,
                                                     ZMixMaster.UserRequestStatus status,
                                                     ZMixMaster.UserRequestType requestType,
                                                     ZString appName)
        {
            if (!ValrolioStoragePolicy.Instance.UserPartitionAutoDelete)
            {
                if (status != ZMixMaster.UserRequestStatus.InsufficientCapabilities &&
                    requestType
                    != ZMixMaster.UserRequestType.Remove)
                {
                    UserMemoryStats stats = new UserMemoryStats();
                    bool showAlert = false;
                    // Request types not listed here never set showAlert.
                    switch (requestType)
                    {
                        case ZMixMaster.UserRequestType.AddMedia :
                            if (stats.AvailableMb < 100)
                            {
                                showAlert = true;
                            }
                            break;
                        case ZMixMaster.UserRequestType.DiskMode :
                        case ZMixMaster.UserRequestType.KillShow :
                            if (stats.AvailableMb < 100)
                            {
                                showAlert = true;
                            }
                            break;
                    }

                    if (showAlert == true)
                    {
                        ShowNotEnoughDiskSpaceAutoDelete();
                        return;
                    }
                }
            }

            if (status == ZMixMaster.UserRequestStatus.InsufficientCapabilities)
            {
                ShowRequestDenied();
            }
            else
            {
                ShowRequestConfirmation();
            }
        }

        /// <summary>
        /// Keeps the running table, the views and the preload chain in step with applet lifecycle.
        /// Every status returns false.
        /// </summary>
        private bool HandleZAppletStatusEvent(ZAppletStatusEvent status)
        {
            switch (status.Status)
            {
                case ZAppletStatus.Loading:
                    break;
                case ZAppletStatus.Disposed:
                    break;
                case ZAppletStatus.Started:
                    if (launcherApp != null && launcherApp.Name == status.Context.Name)
                    {
                        LaunchAppInArgs(appArgs);
                    }
                    break;
                case ZAppletStatus.Running:
                    // The first Running status from anything other than the launcher starts the
                    // post-app tasks, once.
                    if (firstAppRunning == false)
                    {
                        if (launcherApp == null || launcherApp.Name != status.Context.Name)
                        {
                            firstAppRunning = true;
                            StartPostAppsTasks();
                        }
                    }
                    // Any Running or Suspended status while preloadingAppName is set ends that
                    // preload and starts the next deferred name, so preloads run one after
                    // another.
                    if (preloadingAppName != null)
                    {
                        StartNextPreloadApp();
                    }
                    if (launcherApp == null ||
                        launcherApp.Name != status.Context.Name)
                    {
                        lastAppRunningName = (string) status.Context.Name;
                    }
                    if (active != null && status.Context == active.Context)
                    {
                        // Hide any other visible sublaunched apps
                        long when = ZTime.Now;
                        foreach (ZSublaunch app in running.Values)
                        {
                            if (app != active && app.Visible)
                            {
                                when = ZTime.Now + leaveTransition.Duration;
                                app.Hide(leaveTransition);
                                appAlerts.SetAppLayersVisible(app.Context, false);
                            }
                        }
                        // Hiding the launcher through ShowMenu also cancels its timer and pops the
                        // backlight timeout.
                        if (launcherApp != active && LauncherVisible)
                        {
                            ShowMenu(false, false);
                        }
                        active.Show(when, enterTransition);
                        appAlerts.SetAppLayersVisible(active.Context, true);
                    }
                    else if (launcherApp != null && status.Context == launcherApp.Context)
                    {
                        // When the launcher itself reports Running, it is shown at once.
                        launcherApp.Show(ZTime.Now, enterTransition);
                    }
                    break;
                case ZAppletStatus.Suspended:
                {
                    // The entry can be null for a name not in running, and the active app is not
                    // hidden here.
                    ZSublaunch app = (ZSublaunch) running[status.Context.Name];
                    if (app != null && app != active)
                    {
                        app.Hide(status.Time, leaveTransition);
                        appAlerts.SetAppLayersVisible(app.Context, false);
                    }
                    if (preloadingAppName != null)
                    {
                        StartNextPreloadApp();
                    }
                    break;
                }
                case ZAppletStatus.Stopping:
                    // Removing the entry first means a later request for this name starts a fresh
                    // sublaunch. If it was the active app, it is closed and the launcher shown.
                    running.Remove(status.Context.Name);
                    if (active != null && status.Context == active.Context)
                    {
                        active.Close(null);
                        active = null;
                        ShowMenu(true, false);
                    }
                    break;
                case ZAppletStatus.Stopped:
                    System.GC.Collect();
                    break;
                case ZAppletStatus.Invalid:
                    // Invalid statuses are passed on to this context's listener.
                    ZContext.Context.Listener.PostEvent(status);
                    break;
            }
            return false;
        }

        /// <summary>
        /// Takes deferred names from the front, skipping those already in running, and preloads the
        /// first that is not. preloadingAppName is cleared first, so it stays null when nothing
        /// starts. Example: queue {A, B} with A running removes A, then B, and preloads B; with
        /// both running the queue empties and nothing starts. The new sublaunch goes into running
        /// at once, so a later request resumes it.
        /// </summary>
        private void StartNextPreloadApp()
        {
            preloadingAppName = null;
            if (appDefered.Count > 0)
            {
                ZString name;
                do
                {
                    name = (ZString) appDefered[0];
                    appDefered.RemoveAt(0);
                } while (running[name] != null && appDefered.Count > 0);
                // if we hit the end of the list and it was already running, dump it
                if (running[name] == null)
                {
                    preloadingAppName = name;
                    running[name] = new ZSublaunch(Context, content, name, true);
                }
            }
        }

        /// <summary>
        /// Queues a preload for any applet other than this one, home or the launcher, unless it is
        /// already in running, and starts it at once when no preload is in progress. A name queued
        /// twice is skipped at dequeue time once the first preload is in running. Home and launcher
        /// names return false; the rest return true.
        /// </summary>
        private bool HandleZAppletPreloadEvent(ZAppletPreloadEvent preload)
        {
            if (preload.Name == Name)
            {
                return true;
            }
            else if (preload.Name == ZStrings.Empty || preload.Name == sHome ||
                     (launcherApp != null && preload.Name == launcherApp.Name))
            {
                return false;
            }
            if (running[preload.Name] == null)
            {
                appDefered.Add(preload.Name);
                if (preloadingAppName == null)
                {
                    StartNextPreloadApp();
                }
            }
            return true;
        }

        /// <summary>
        /// Brings the requested applet to the front. Home, an empty name or the launcher name
        /// clears the history and shows the launcher. Other names need an assembly in the assets,
        /// else an error alert is shown and nothing changes. The request is then added to the
        /// history, the previous app suspended, and the target resumed from running or started as a
        /// new sublaunch in the content view.
        /// </summary>
        private bool HandleZAppletRequestEvent(ZAppletRequestEvent request)
        {
            if (request.Name == Name)
            {
                return true;
            }
            else if (request.Name == ZStrings.Empty || request.Name == sHome ||
                     (launcherApp != null && request.Name == launcherApp.Name))
            {
                appsRequested.Clear();
                ShowMenu(true, false);
                return false;
            }

            // Example: a request for Music checks asset:/Music/Music.dll.
            ZString filename = "asset:/" + request.Name +
                               "/" + request.Name + ".dll";
            if (!ZUri.Exists(filename))
            {
                MessageAlertArgs args = new MessageAlertArgs();
                args.Title = new ZString("Error");
                args.Message = new ZString("ZAPlet not found: ") + request.Name;
                args.AddOption(new AlertOption(ValrolioGizmoStrings.OK));
                args.System = true;
                ZAlertManager.Instance.ShowAlert(args);
                return false;
            }
            appsRequested.Add(request);
            ZSublaunch prevApp = active;
            // Time since appStartTime is logged against the launcher if it was showing, otherwise
            // against the previous app, before the clock restarts.
            if (LauncherVisible)
            {
                ShowMenu(false);
                if (ZLog.LogPreflight(ZLog.ID.Preload))
                {
                    ZString log = ZString.Format("Launcher={0}",
                                               DateTime.Now - appStartTime);
                    ZLog.Log(ZLog.ID.Preload, log);
                }
                appStartTime = DateTime.Now;
            }
            else
            {
                if (prevApp != null && ZLog.LogPreflight(ZLog.ID.Preload))
                {
                    ZString log = ZString.Format("{0}={1}",
                                               prevApp.Name,
                                               DateTime.Now - appStartTime);
                    ZLog.Log(ZLog.ID.Preload, log);
                }
                appStartTime = DateTime.Now;
            }
            // The lookup happens only when the target is not already active; asking again for the
            // active app keeps it and does not suspend it. The user backlight settings are applied
            // unless the tour is up.
            if (active == null || active.Context == null || !active.Context.Name.Equals(request.Name))
            {
                active = (ZSublaunch) running[request.Name];
                if (WelcomeGizmoPresent == false)
                {
                    PowerManagement.Instance.UseUserBacklightDimTimeout();
                    PowerManagement.Instance.UseUserBacklightLevel();
                }
            }
            if (active != prevApp && prevApp != null)
            {
                prevApp.Suspend();
            }

            if ((active != null) && (active.Context != null))
            {
                // An existing sublaunch is resumed here only when the request carries arguments.
                if (request.Args != null) active.Resume(request.Args);
            }
            else
            {
                // Otherwise a new sublaunch is created in the content view and stored under the
                // requested name.
                active = new ZSublaunch(Context, content, request.Name, request.Args);
                running[request.Name] = active;
            }
            return false;
        }

        /// <summary>
        /// Walks back through the request history. If the launcher is showing or the target is
        /// HOME, a HOME request is posted, which clears the history. Otherwise, with more than one
        /// entry, the active app is suspended and entries are popped: an empty name pops one, a
        /// named target pops until the last entry has that name or the history is empty. The last
        /// remaining entry's app is resumed if running, else back.Name is requested. With one entry
        /// or none, a named target is requested and an empty one shows the launcher.
        /// </summary>
        private bool HandleZAppletBackEvent(ZAppletBackEvent back)
        {
            if (LauncherVisible || back.Name == sHome)
            {
                Context.PostEvent(new ZAppletRequestEvent(sHome));
                return true;
            }

            // Every back that is not sent home resets the idle delay to the configured short
            // timeout.
            ZIdleEvent.SetDelay(inactivityDelay);

            if (appsRequested.Count > 1)
            {
                if (active != null)
                {
                    active.Suspend();
                    active = null;
                }
                ZAppletRequestEvent request = null;
                do
                {
                    appsRequested.RemoveAt(appsRequested.Count - 1);
                    if (appsRequested.Count > 0)
                    {
                        request = (ZAppletRequestEvent)appsRequested[appsRequested.Count - 1];
                    }
                } while (appsRequested.Count > 0 && (back.Name != ZStrings.Empty && request != null && back.Name != request.Name));
                if (appsRequested.Count > 0)
                {
                    active = (ZSublaunch)running[request.Name];
                    if (active != null)
                    {
                        active.Resume();
                    }
                    else
                    {
                        // As with any request, this posted request adds a fresh history entry when
                        // it is handled.
                        ZContext.Context.PostEvent(new ZAppletRequestEvent(back.Name));
                    }
                }
                else
                {
                    ZContext.Context.PostEvent(new ZAppletRequestEvent(back.Name));
                }
            }
            else if (back.Name != ZStrings.Empty)
            {
                ZContext.Context.PostEvent(new ZAppletRequestEvent(back.Name));
            }
            else
            {
                ShowMenu(true);
            }
            return true;
        }

        /// <summary>
        /// While Hold is engaged, wheel input only shows the hold overlay and is consumed.
        /// </summary>
        private bool HandleZWheelEvent(ZWheelEvent w)
        {
            if (holdWatcher != null)
            {
                ShowHoldOnOverlay();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Checks buttons in order: Hold, then the hold lock, Home, volume and Mute; anything else
        /// returns false.
        /// </summary>
        private bool HandleZButtonEvent(ZButtonEvent b)
        {

            // Hold events are always consumed; pressing creates the watcher that marks Hold as
            // engaged and shows the overlay, and releasing clears it.
            if (b.Button == ZButton.Hold)
            {
                switch (b.State)
                {
                    case ZButtonState.Pressed:
                        holdWatcher = new ZButtonWatcher(b, this, 0, 0);
                        ShowHoldOnOverlay();
                        break;
                    case ZButtonState.Released:
                        holdWatcher = null;
                        break;
                    default:
                        break;
                }
                return true;
            }

            // With Hold engaged, every other button is consumed and only shows the overlay again.
            if (holdWatcher != null)
            {
                ShowHoldOnOverlay();
                return true;
            }

            if (b.Button == ZButton.Home)
            {
                // While the tour is up, Home is left unhandled. System alerts get first claim;
                // otherwise a press toggles the launcher. Home returns false even after toggling
                // it.
                if (WelcomeGizmoPresent) return false;

                if (sysAlerts.HandleUIEvent(b))
                {
                    return true;
                }

                if (hasLauncher && b.State == ZButtonState.Pressed)
                {
                    ShowMenu(!LauncherVisible);
                }

                return false;
            }

            if (b.Button == ZButton.Louder || b.Button == ZButton.Quieter)
            {
                VolumeButtonHandler(b);
                return true;
            }

            // Mute toggles on press only; other states are consumed with no effect.
            if (b.Button == ZButton.Mute)
            {
                if (b.State == ZButtonState.Pressed)
                {
                    ZVolume.Muted = !ZVolume.Muted;
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Docked, the level is pinned at maximum and the button does nothing else. Otherwise each
        /// step is 2: a press creates a ZButtonWatcher for this button and moves once, and each
        /// Held or Repeat event moves again, so from level 10 a press and two repeats give 16.
        /// Release sets the current level again with both flags true, where the steps pass false.
        /// </summary>
        private void VolumeButtonHandler(ZButtonEvent b)
        {
            if (ZDevice.Device.Lineout.DockDetect == true)
            {
                ZVolume.SetLevel(ZVolume.MaxLevel, false, false);
                return;
            }

            int dir = b.Button == ZButton.Louder ? 2 : -2;

            switch (b.State)
            {
                case ZButtonState.Pressed:
                    new ZButtonWatcher(b, this, 400, 50);
                    ZVolume.SetLevel(ZVolume.Level + dir, false, false);
                    break;
                case ZButtonState.Held:
                case (ZButtonState.Repeat):
                    ZVolume.SetLevel(ZVolume.Level + dir, false, false);
                    break;
                case ZButtonState.Released:
                    ZVolume.SetLevel(ZVolume.Level, true, true);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Entry point for every event this applet receives. Applet events go to the four lifecycle
        /// handlers by concrete type, and other applet events return false; buttons and wheel go to
        /// their handlers; unhandled UI events go to the default handler, which exists only in the
        /// root context. The checks after that cover system notifications.
        /// </summary>
        public virtual bool HandleEvent(ZEvent evt)
        {
            if (evt is ZAppletEvent)
            {
                ZAppletStatusEvent status = evt as ZAppletStatusEvent;
                if (status != null)
                {
                    return HandleZAppletStatusEvent(status);
                }

                ZAppletRequestEvent request = evt as ZAppletRequestEvent;
                if (request != null)
                {
                    return HandleZAppletRequestEvent(request);
                }

                ZAppletPreloadEvent preload = evt as ZAppletPreloadEvent;
                if (preload != null)
                {
                    return HandleZAppletPreloadEvent(preload);
                }

                ZAppletBackEvent back = evt as ZAppletBackEvent;
                if (back != null)
                {
                    return HandleZAppletBackEvent(back);
                }
                return false;
            }

            ZButtonEvent b = evt as ZButtonEvent;
            if (b != null)
            {
                return HandleZButtonEvent(b);
            }

            ZWheelEvent w = evt as ZWheelEvent;
            if (w != null)
            {
                return HandleZWheelEvent(w);
            }

            ZUnhandledUIEvent unhandled = evt as ZUnhandledUIEvent;
            if (unhandled != null && defaultUIHandler != null)
            {
                return defaultUIHandler.HandleEvent(unhandled.Event);
            }

            // Device limit and unsupported service version only raise a system alert and return
            // false.
            if (evt is ZMaxDevicesEvent)
            {
                MessageAlertArgs args = new MessageAlertArgs();
                args.Title = UIManagerStrings.DeviceLimitAlertTitle;
                args.Message = UIManagerStrings.DeviceLimitAlertMessage;

                args.AddOption(new AlertOption(ValrolioGizmoStrings.OK));
                args.System = true;
                ZAlertManager.Instance.ShowAlert(args);
                return false;
            }

            if (evt is ZServiceVersionNotSupportedEvent)
            {
                MessageAlertArgs args = new MessageAlertArgs();
                args.Title = UIManagerStrings.ServiceVersionNotSupportedAlertTitle;
                args.Message = UIManagerStrings.ServiceVersionNotSupportedAlertMessage;
                args.AddOption(new AlertOption(ValrolioGizmoStrings.OK));
                args.System = true;
                ZAlertManager.Instance.ShowAlert(args);
                return false;
            }

            // Dismissing the tour stores OBLAVAN.WelcomeShown so StartFirstApplets skips it next
            // time, then clears the flag that blocks Home and shows the launcher.
            if (evt is ValrolioDeviceTourDismissedEvent)
            {
              ZRegistry reg = ZRegistry.Instance;
              reg.SetBoolean("OBLAVAN.WelcomeShown", true);
              WelcomeGizmoPresent = false;
              ShowMenu(true);
              return true;
            }

            if (evt is ZHeadphoneEvent)
            {
                // A headphone change resets both the speaker and the headphone outputs.
                ZDevice.Device.Speaker.Reset();
                ZDevice.Device.Headphone.Reset();

                return true;
            }

            // Docking saves the volume, powers off speaker and headphone, sets maximum volume and
            // powers the line-out; undocking powers the line-out off, restores the saved volume
            // and resets the other outputs.
            if (evt is ZDockDetectEvent)
            {
                if (ZDevice.Device.Lineout.DockDetect == true)
                {
                    undockedVol = ZVolume.Level;
                    ZDevice.Device.Headphone.Power = false;
                    ZDevice.Device.Speaker.Power = false;
                    ZVolume.SetLevel(ZVolume.MaxLevel, false, false);
                    ZDevice.Device.Lineout.Power = true;
                }
                else
                {
                    ZDevice.Device.Lineout.Power = false;
                    ZVolume.Level = undockedVol;
                    ZDevice.Device.Speaker.Reset();
                    ZDevice.Device.Headphone.Reset();
                }
                ZContext.Context.WriteLine("DockDetectEvent dock=" +
                                           ZDevice.Device.Lineout.DockDetect);
                return true;
            }

            if (evt is ZAPExceptionEvent)
            {
                return (true);
            }

            // This case does not return, so the tour is shown and the method ends by returning
            // false.
            if (evt is ReviewWelcomeEvent)
            {
                ShowWelcomeScreens();
            }

            // Posted by AllowAutoDelete after the disk space alert is answered.
            if (evt is ShowRequestAddedOverlayEvent)
            {
                this.ShowRequestConfirmation();
                return(true);
            }

            return false;
        }

        /// <summary>
        /// Explicit IZEventHandler.Name, answering with the applet's own Name.
        /// </summary>
        ZString IZEventHandler.Name
        {
            get
            {
                return Name;
            }

        }
    }
}
