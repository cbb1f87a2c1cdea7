/*
 * Drives the device's screen backlight, graphics power and system sleep from inactivity timers, as
 * a singleton created by Start. UI events go through ResetStateToActive, which restores full
 * brightness and rearms the dim timer. Each expiry of that timer steps the screen from FullPower
 * to BacklightDim to ScreenOff, after which the sleep timer asks ZPowerManager to sleep unless an
 * MTP transfer, a user download, audio playback or a disable counter holds it off. Dock and
 * battery changes pick between a battery profile and an external-power profile. A sleep
 * notification powers down graphics, USB and WiFi before acknowledging, and a wake powers USB and
 * WiFi back on.
 */
using System;
using System.Runtime.InteropServices;
using ZAP.Core;
using ZAP.Device;
using ZAP.Graphics;
using ZAP.MediaConductor;
using ZAP.MediaPlayer;
using ZAP.MediaTransfer;
using ZAP.Network;
using ZAP.Download;


namespace Valrolio.Toolbox {

	/// <summary>
	/// Acts both as an event handler in the context that constructs it and as a resource handler
	/// that grants or releases WiFi and USB. The constructor is private, so the only instance is
	/// the one Start builds.
	/// </summary>
	public class PowerManagement : IZEventHandler, IZResourceHandler {

		private const int kMaxBatteryChargeTemp				= 45;	// Degrees Celsuis
		private const int kMinBatteryChargeTemp				= 0;	// Degrees Celsuis

		// We want the system to go to sleep at a specific time after the
		// last UI event, regardless of timer adjustments due to videos.
		//
		// For example, let's say we want the unplugged system to sleep after
		// five minutes with no UI events.  Let's say we decide that the backlight
		// should turn off after one minute with no UI events.
		//
		// Well, if the user plays a video that was off by 60 seconds from
		// being a multiple of ten, then we'll reset the backlight timer
		// to 30 seconds.  This means that the overall system goes to sleep
		// after 4 minutes and 30 seconds with no UI events.  To compensate,
		// we want to reset the sleep off timer to 5 minutes and 30 seconds.
		//
		// If the use plays a video that was 5 seconds off from being a
		// multiple of ten, than we'll reset the backlight timer to 55 seconds.
		// We want the sleep off time to then be 5 minutes and 55 seconds.
		private const int UNPOWERED_MINUTES_AFTER_NO_UIEVENTS_TO_BLANK = 1;
		private const int POWERED_MINUTES_AFTER_NO_UIEVENTS_TO_BLANK = 60;

		/// <summary>
		/// Default backlight percentage for the user setting, and the brightness ceiling until a
		/// level is applied.
		/// </summary>
		private const int BACKLIGHT_LEVEL = 80;

		/// <summary>
		/// All timeouts here are in milliseconds.
		/// </summary>
		private const int UNPOWERED_DIM_TIMEOUT_DEFAULT = 10000;
		private const int UNPOWERED_SLEEP_TIMEOUT_DEFAULT = 60000;
		private const int POWERED_DIM_TIMEOUT_DEFAULT = 10000;
		/// <summary>
		/// Worked numbers: 3,590,000 plus the 10,000 ms dim delay is 3,600,000 ms, so on external
		/// power the screen goes dark one hour after the last UI event.
		/// </summary>
		private const int POWERED_SCREENOFF_TIMEOUT_DEFAULT = 3590000;	// Note that the differnece between these two must equal defaultBacklightDimTimeout
		private const int POWERED_SLEEP_TIMEOUT_DEFAULT = 60000;

		/// <summary>
		/// A power press within this many milliseconds of a wake is not taken as a request to turn
		/// the device off.
		/// </summary>
		private const int kMillisecondsToIgnorePowerButton = 1000;
		/// <summary>
		/// Delay from a power press with the screen on until ComaModeTimeout fires, unless the
		/// button's release cancels it first.
		/// </summary>
		private const int kScreenTurnOffWhenPowerButtonPressedTimeout = 5000;
		/// <summary>
		/// Delay between distributing EnteringShutdownEvent and ShutdownTimer putting the device
		/// into coma.
		/// </summary>
		private const int kWhenComaTimerHitsHowLongToWaitBeforeEnteringComaMode = 1000;

		/// <summary>
		/// Null until Start runs; Instance returns this field.
		/// </summary>
		private static PowerManagement instance;
		private DockSettings dockSettings;
		private ZTimer gcRunner;
		private ZTimer timer;
		private ZTimer sleepTimer;
		private ZTimer comaModeTimer;
		private ZTimer mtpTransfersDoneTimer;
		private ZTimer shutdownTimer;
		/// <summary>
		/// Tracked screen stage: FullPower, BacklightDim or ScreenOff drive Timeout and
		/// ResetStateToActive.
		/// </summary>
		private PowerState gfxstate;
		/// <summary>
		/// Last level written through SetBacklightLevel, or read from the driver at construction;
		/// DimScreen fades from it.
		/// </summary>
		private uint currentBackLightLevel;
		/// <summary>
		/// Brightness ceiling in percent; the on and dim percentages of the active profile are
		/// scaled against it.
		/// </summary>
		private uint maxBrightness;
		/// <summary>
		/// Set by a WiFi wake; while set, OnZUIEvent swallows non-power buttons and wheel events.
		/// </summary>
		private bool mInFakeSleepMode;
		private bool audioMuted;
		private bool fUserWokeFromSleep;
		/// <summary>
		/// Set when a sleep turns the screen off and cleared when the screen powers back on; makes
		/// OnZUIEvent swallow the first waking input.
		/// </summary>
		private bool fScreenOffForSleep;
		/// <summary>
		/// These two flags hold back the sleep acknowledgement until both the graphics and WiFi
		/// power-down completion events have arrived.
		/// </summary>
		private bool waitingForGfxShutdown;
		private bool waitingForWifiShutdown;
		private ZDock currentDock;
		private ZBattery.BatteryStatus batteryStatus;
		private ZMediaPlayer.PlayMode currentPlaymode;
		private bool disablePowerManagement;
		/// <summary>
		/// Timestamp in ZAnimation.Now units, compared against kMillisecondsToIgnorePowerButton.
		/// </summary>
		private long tickWokeUp;
		/// <summary>
		/// Lets BatteryChange react only when external power actually appears or disappears.
		/// </summary>
		private bool lastCheckTheDeviceHadPower;
		/// <summary>
		/// Set once sleep has been asked for (by SleepTimeout or a power press) and cleared only by
		/// Instance_OnWake; while set, resources are refused and ResetStateToActive does nothing.
		/// </summary>
		private bool sleepRequested;
		private ZButtonWatcher m_holdWatcher;
		/// <summary>
		/// Guards the two disable counters below; each disable request adds one and each enable
		/// removes one.
		/// </summary>
		internal readonly object disableSleepLock;
		private int numDisabledScreenDimming;
		private int numDisabledSleep;
		/// <summary>
		/// Sleep acknowledgement held while graphics or WiFi power down asynchronously; HandleEvent
		/// calls it once and then clears it.
		/// </summary>
		private ZPowerManager.AcknowledgeSleepDelegate onSleepPowerDownDelegate;
		/// <summary>
		/// True from the start of an MTP transfer until the done timer expires with no transfer in
		/// progress; blocks sleep.
		/// </summary>
		private bool mtpIsTransfering;
		/// <summary>
		/// True only between an MTP start event and its completion event.
		/// </summary>
		private bool mCurrentlyInsideAMTPTransfer;
		private int mtpTransferCompleteTimeoutInSeconds;
		/// <summary>
		/// Any code may set this; FAllowedToSleep refuses sleep while it is true.
		/// </summary>
		public bool DisableSleep;
		/// <summary>
		/// With logPowerInterval and logPowerLast, controls the temperature line GCRunner writes at
		/// most once per interval.
		/// </summary>
		private bool logPowerData;
		private TimeSpan logPowerInterval;
		private DateTime logPowerLast;
		/// <summary>
		/// Active profile, either dockSettings.battery or dockSettings.externalPower, reselected on
		/// dock and battery changes.
		/// </summary>
		private PowerSettings settings;
		/// <summary>
		/// Context captured at construction; PMTimerResetEvent and the other posted events are
		/// handled there.
		/// </summary>
		private ZContext myContext;
		private object registeredForConductorStateLock;
		private bool registeredForConductorState;
		private readonly int defaultBacklightDimTimeout;
		/// <summary>
		/// Delay used to rearm the dim timer on activity, set only by SetBacklightDimTimeout; zero
		/// stops the FullPower stage from dimming.
		/// </summary>
		private int ApplicationDesiredScreenDimTimeout;
		/// <summary>
		/// Sleep timeouts saved by RespectWiFiCertificationMode so leaving certification mode can
		/// restore them.
		/// </summary>
		private static int OrigBatterySleepTime;
		private static int OrigPoweredSleepTime;
		/// <summary>
		/// Registry keys for the persisted backlight level and the three stored dim timeouts.
		/// </summary>
		private ZString zBacklightLevelUserSelectedReg;
		private ZString zSavedStateReg;
		private ZString zUserSelectedReg;
		private ZString zAppSelectedReg;

		/// <summary>
		/// Names for the timers created in the constructor.
		/// </summary>
		private static readonly ZString name = new ZString("PowerManagement");
		private static readonly ZString sGCRunnerTimer = new ZString("GCRunner");
		private static readonly ZString sSleepCheckerTimer = new ZString("SleepChecker");
		private static readonly ZString sComaModeTimer = new ZString("ComaModeTimer");
		private static readonly ZString sMTPDoneTimer = new ZString("MTPDoneTimer");
		private static readonly ZString sShutdownTimer = new ZString("ShutdownTimer");

		/// <summary>
		/// Created on the first entry into WiFi certification mode and reused afterwards.
		/// </summary>
		private static ZWiFiCertServer wifiCertServer = null;

		/// <summary>
		/// Turns on the periodic temperature log that GCRunner writes.
		/// </summary>
		public bool LogPowerData
		{
			get
			{
				return logPowerData;
			}

			set
			{
				logPowerData = value;
			}
		}

		public ZString Name
		{
			get
			{
				return name;
			}
		}

		public static PowerManagement Instance
		{
			get{ return instance;}
		}

		/// <summary>
		/// Read under disableSleepLock because OnPowerMgmtFeatureEvent changes the counter under
		/// the same lock.
		/// </summary>
		public bool SleepDisabled
		{
			get
			{
				bool val = false;
				lock(disableSleepLock)
					val = numDisabledSleep > 0;
				return val;
			}
		}

		private bool ScreenDimmingDisabled
		{
			get{ return numDisabledScreenDimming > 0;}
		}

		/// <summary>
		/// Posting PMTimerResetEvent makes the change take effect through ResetStateToActive on the
		/// handler context, bringing the screen back to full brightness.
		/// </summary>
		public bool DisablePowerManagement
		{
			get{ return disablePowerManagement;}
			set
			{
				disablePowerManagement = value;
				myContext.PostEvent(new PMTimerResetEvent());
			}
		}

		/// <summary>
		/// The resource manager sees this handler as unavailable once sleep has been requested.
		/// </summary>
		public bool ResourceHandlerAvailable
		{
			get{ return !sleepRequested;}
		}

		public uint CurrentBacklight
		{ 
			get{return currentBackLightLevel;}
		}

		/// <summary>
		/// Setting the level applies it at once through SetBacklightLevel at the full value, not
		/// scaled by BacklightOnPercent.
		/// </summary>
		public uint BacklightLevel
		{
			get
			{
				return maxBrightness;
			}

			set
			{
				if(value<0 || value>100)
					throw new ArgumentException("PowerManagement.BacklightLevel = "+value+", out of range [0..100]");

				maxBrightness = value;
				SetBacklightLevel(maxBrightness);
			}

		}

		/// <summary>
		/// Getter returns the persisted level or 80 when none is stored; the setter persists first
		/// and then applies.
		/// </summary>
		public uint BacklightLevelUserSelected
		{
			get
			{
				return (uint) ZRegistry.Instance.GetInt(zBacklightLevelUserSelectedReg, PowerManagement.BACKLIGHT_LEVEL);
			}

			set
			{
				ZRegistry.Instance.SetInt(zBacklightLevelUserSelectedReg,(int) value, true);
				BacklightLevel = value;
			}
		}

		/// <summary>
		/// Fallback chain: saved state falls back to the app value, which falls back to the user
		/// value, which falls back to 10,000 ms, so with nothing stored every getter returns
		/// 10,000.
		/// </summary>
		private int BacklightDimTimeoutSavedState
		{
			get{return ZRegistry.Instance.GetInt(zSavedStateReg, BacklightDimTimeoutAppSelected);}
			set{ZRegistry.Instance.SetInt(zSavedStateReg, (int)value);}
		}

		/// <summary>
		/// Setting this also records the value as the saved state that PopBacklightDimTimeout
		/// returns to.
		/// </summary>
		public int BacklightDimTimeout
		{
			get{return settings.BacklightDimTimeout;}
			set{SetBacklightDimTimeout(value, true);}
		}

		public int BacklightDimTimeoutUserSelected
		{
			get{return ZRegistry.Instance.GetInt(zUserSelectedReg, defaultBacklightDimTimeout);}
			set
			{
				ZRegistry.Instance.SetInt(zUserSelectedReg, (int)value);
				BacklightDimTimeout = value;
			}
		}

		public int BacklightDimTimeoutAppSelected
		{
			get{return ZRegistry.Instance.GetInt(zAppSelectedReg, BacklightDimTimeoutUserSelected);}
			set
			{
				ZRegistry.Instance.SetInt(zAppSelectedReg, (int) value);
				BacklightDimTimeout = value;
			}
		}

		/// <summary>
		/// Reads the screen-off delay that SetBacklightDimTimeout persists, falling back to the
		/// active profile's value.
		/// </summary>
		public int ScreenOffTimeout
		{
			get
			{
				return ZRegistry.Instance.GetInt((ZString) "Timeout.UnknownDock.ScreenOff",
					settings.ScreenOffTimeout);
			}
			set
			{
			}
		}

		// Calculate the inactivity timeout as if the user cared what it is.
		private uint GetInactivityTimeoutToUseInMilliSeconds(uint backlightTimeoutMilliSeconds, bool externalPower)
		{
			uint inactivityTimeoutMilliSeconds;

			// On external power the result is a fixed hour, whatever the backlight delay.
			if(externalPower)
			{
				inactivityTimeoutMilliSeconds = 60 * 60 * 1000;		// 1 Hour
			}
			else
			{
				// On battery the result is a total budget minus the backlight delay, so dim plus
				// screen-off adds up to 30 s, 1 min, 2 min or 5 min. Example: 10,000 gives 60,000
				// − 10,000 = 50,000; 20,000 gives 120,000 − 20,000 = 100,000.
				if(backlightTimeoutMilliSeconds <= 5000)
				{
					inactivityTimeoutMilliSeconds = (uint) ((30 * 1000) - backlightTimeoutMilliSeconds);
				}
				else if(backlightTimeoutMilliSeconds <= 10000)
				{
					inactivityTimeoutMilliSeconds = (uint) ((60 * 1000) - backlightTimeoutMilliSeconds);
				}
				else if(backlightTimeoutMilliSeconds <= 30000)
				{
					inactivityTimeoutMilliSeconds = (uint) ((2 * 60 * 1000) - backlightTimeoutMilliSeconds);
				}
				else if(backlightTimeoutMilliSeconds <= 60000)
				{
					inactivityTimeoutMilliSeconds = (uint) ((5 * 60 * 1000) - backlightTimeoutMilliSeconds);
				}
				else
				{
					// Delays above one minute use the same five-minute total as the branch before.
					inactivityTimeoutMilliSeconds = (uint) ((5 * 60 * 1000) - backlightTimeoutMilliSeconds);
				}
			}

			return inactivityTimeoutMilliSeconds;
		}

		/// <summary>
		/// Subscribes to conductor state changes once the model exists, then drops the ready event.
		/// It is called from the constructor and again on each ready event, so the lock and flag
		/// keep it to a single subscription.
		/// </summary>
		private void AttemptToRegisterForConductorStates()
		{
			lock (registeredForConductorStateLock)
			{
				if (!registeredForConductorState && ZMediaConductorModel.Instance != null)
				{
					ZMediaConductorModel.Instance.OnStateChange += OnMediaConductorStateChange;
					ZEventDistributor.Instance.UnrequestEvent(typeof(Valrolio.MediaConductor.ValrolioConductorReadyEvent));
					ZContext.Context.UnregisterEventHandler(this, typeof(Valrolio.MediaConductor.ValrolioConductorReadyEvent));
					registeredForConductorState = true;
				}
			}
		}

		/// <summary>
		/// Rebuilds a battery change event from the live readings and distributes it, so listeners
		/// refresh after a dock change or a wake.
		/// </summary>
		private void TriggerBatteryStatusEvent()
		{
			ZBattery battery = ZDevice.Device.Battery;
			ZBatteryChangeEvent e = new ZBatteryChangeEvent(battery.PercentFull,battery.TimeRemaining,
				battery.Status,battery.Temperature,battery.OverTemperature);
			ZEventDistributor.Instance.DistributeEvent(e);
		}

		private PowerManagement()
		{
			disableSleepLock = new object();
			registeredForConductorStateLock = new object();
			zBacklightLevelUserSelectedReg = new ZString("Backlight.Level.UserSelected");
			zSavedStateReg = new ZString("Timeout.Backlight.SavedState");
			zUserSelectedReg = new ZString("Timeout.Backlight.UserSelected");
			zAppSelectedReg = new ZString("Timeout.Backlight.AppSelected");
			defaultBacklightDimTimeout = UNPOWERED_DIM_TIMEOUT_DEFAULT;
			mtpTransferCompleteTimeoutInSeconds = 30;

			// Both profiles must be filled in before CurrentSetting picks one below.
			dockSettings = new DockSettings();
			dockSettings.battery = new PowerSettings();
			dockSettings.battery.BacklightDimTimeout = UNPOWERED_DIM_TIMEOUT_DEFAULT;
			// 1 × 60 × 1000 − 10,000 = 50,000 ms, so on battery dim plus screen-off totals one
			// minute.
			dockSettings.battery.ScreenOffTimeout = UNPOWERED_MINUTES_AFTER_NO_UIEVENTS_TO_BLANK * 60 * 1000 - UNPOWERED_DIM_TIMEOUT_DEFAULT;
			dockSettings.battery.SleepTimeout = UNPOWERED_SLEEP_TIMEOUT_DEFAULT;
			dockSettings.battery.BacklightOnPercent = 100;
			dockSettings.battery.BacklightDimPercent = 10;
			dockSettings.externalPower = new PowerSettings();
			dockSettings.externalPower.BacklightDimTimeout = POWERED_DIM_TIMEOUT_DEFAULT;
			dockSettings.externalPower.ScreenOffTimeout = POWERED_SCREENOFF_TIMEOUT_DEFAULT;
			dockSettings.externalPower.SleepTimeout = POWERED_SLEEP_TIMEOUT_DEFAULT;
			dockSettings.externalPower.BacklightOnPercent = 100;
			dockSettings.externalPower.BacklightDimPercent = 10;
			settings = CurrentSetting();
			lastCheckTheDeviceHadPower = ZDevice.Device.ExternalPower;

			// The screen is on at boot; the user's level is applied later by UseUserBacklightLevel.
			gfxstate = PowerState.FullPower;
			maxBrightness = BACKLIGHT_LEVEL;
			NZGraphics_GetBacklightLevel(out currentBackLightLevel);

			// The timers post to this context, the one the event handlers below are registered in.
			myContext = ZContext.Context;
			timer = new ZTimer(name);
			timer.OnTimerExpire += Timeout;
			sleepTimer = new ZTimer(sSleepCheckerTimer);
			sleepTimer.OnTimerExpire += SleepTimeout;
			comaModeTimer = new ZTimer(sComaModeTimer);
			comaModeTimer.OnTimerExpire += ComaModeTimeout;
			shutdownTimer = new ZTimer(sShutdownTimer);
			shutdownTimer.OnTimerExpire += ShutdownTimer;
			mtpTransfersDoneTimer = new ZTimer(sMTPDoneTimer);
			mtpTransfersDoneTimer.OnTimerExpire += MTPTransfersDoneTimer;
			gcRunner = new ZTimer(sGCRunnerTimer, 60 * 1000);	// GCRunner rearms it with this delay
			gcRunner.OnTimerExpire += GCRunner;

			// The timers above must exist before these callbacks can arrive, since the handlers
			// rearm and cancel them.
			ZPowerManager.OnSleep += Instance_OnSleep;
			ZPowerManager.OnWake += Instance_OnWake;
			ZPowerManager.OnScreenPowerChange += Instance_OnScreenPowerChange;
			ZDock.OnDockChange += DockChange;
			ZBattery.OnBatteryChange += BatteryChange;
			ZResourceManager.Instance.InstallHandler(this);

			ZContext.Context.RegisterEventHandler(this, typeof(ZUIEvent));
			ZContext.Context.RegisterEventHandler(this, typeof(PowerManagementEvent));
			ZEventDistributor.Instance.RequestEvent(typeof(ZPowerManagementFeatureEvent));
			ZContext.Context.RegisterEventHandler(this, typeof(ZPowerManagementFeatureEvent));
			ZEventDistributor.Instance.RequestEvent(typeof(ZWiFiStatusEvent));
			ZContext.Context.RegisterEventHandler(this, typeof(ZWiFiStatusEvent));
			ZEventDistributor.Instance.RequestEvent(typeof(ZMtpTransferEvent));
			ZContext.Context.RegisterEventHandler(this, typeof(ZMtpTransferEvent));
			ZEventDistributor.Instance.RequestEvent(typeof(ZGraphicsPowerStateChangeCompleteEvent));
			ZContext.Context.RegisterEventHandler(this, typeof(ZGraphicsPowerStateChangeCompleteEvent));
			ZEventDistributor.Instance.RequestEvent(typeof(WiFiCertModeEvent));
			ZContext.Context.RegisterEventHandler(this, typeof(WiFiCertModeEvent));
			// The ready event is requested first; if the conductor model already exists, the call
			// below unregisters it straight away.
			ZEventDistributor.Instance.RequestEvent(typeof(Valrolio.MediaConductor.ValrolioConductorReadyEvent));
			ZContext.Context.RegisterEventHandler(this, typeof(Valrolio.MediaConductor.ValrolioConductorReadyEvent));
			AttemptToRegisterForConductorStates();

			// At boot, outside certification mode, this only records the profiles' sleep timeouts
			// as the originals.
			RespectWiFiCertificationMode(true);
		}

		/// <summary>
		/// Creates the singleton on the first call; later calls do nothing.
		/// </summary>
		public static void Start()
		{
			if (instance == null)
			{
				instance = new PowerManagement();
			}
		}

		/// <summary>
		/// Maps a state to a level without changing gfxstate. Example with maxBrightness 80: on is
		/// 100 × 80 / 100 = 80, dim is 10 × 80 / 100 = 8.
		/// </summary>
		public void SetBacklightState(PowerState state)
		{

			switch (state)
			{
                case PowerState.FullPower:
                case PowerState.On:
					SetBacklightLevel((uint) (settings.BacklightOnPercent*maxBrightness/100));
					break;
                case PowerState.BacklightDim:
                case PowerState.SleepMode:
					DimScreen((uint) (settings.BacklightDimPercent*maxBrightness/100));
					break;
                case PowerState.ScreenOff:
                case PowerState.Off:
					DimScreen(0);
					break;
			}
		}

		// May block for a second or so to dim the screen out.
		private void DimScreen(uint finalValue)
		{
			uint initBrightness = currentBackLightLevel;
			uint millisecondsToFade = 250;
			uint fadeSteps = 10;
			// Expects finalValue at or below currentBackLightLevel, since the step is an unsigned
			// difference. Example fading 80 to 8: delta = 72 / 10 = 7, giving 73, 66 … 17 over
			// nine 25 ms steps, then the final write of 8 absorbs the remainder.
			uint delta = (initBrightness-finalValue) / fadeSteps;
			for (uint i=1; i<fadeSteps; i++)
			{
				SetBacklightLevel(initBrightness - i * delta);
				System.Threading.Thread.Sleep((int)millisecondsToFade / (int)fadeSteps);
			}

			SetBacklightLevel(finalValue);
		}

		/// <summary>
		/// Dim timer handler that advances the screen one stage per expiry. When no further screen
		/// stage is pending, it arms the sleep timer instead.
		/// </summary>
		private void Timeout(ZTimer timer, long time)
		{
			ZLog.Log(ZLog.ID.PowerManagement,"PowerManagement Timeout");

			bool timerRunning = false;

			switch (gfxstate)
			{
                case PowerState.FullPower:
					
					if (ApplicationDesiredScreenDimTimeout != 0 && !DisablePowerManagement)
					{
						// A playing video keeps the screen bright by rearming the same dim delay;
						// timerRunning stays true, so the sleep timer is not armed.
						if (VideoPlaying()) 
						{
							timerRunning = true;
							timer.Reset(settings.BacklightDimTimeout);		// Backlight up a little longer
						}
						else
						{
							gfxstate = PowerState.BacklightDim;
							DimScreen((uint) (settings.BacklightDimPercent*maxBrightness/100));
							// After dimming, the same timer is rearmed for the screen-off stage,
							// or the sleep timer takes over when that delay is zero.
							timerRunning = SetupTimerCoundownToBlank();
						}
					}
					else
						timer.Cancel();
					break;
                case PowerState.BacklightDim:
					// Stays dimmed when screen-off is zero or dimming is disabled; the timer is
					// cancelled in either case, so the sleep timer starts next.
					if (settings.ScreenOffTimeout != 0 && !DisablePowerManagement && !ScreenDimmingDisabled)
					{
						SetBacklightLevel(0);
						gfxstate = PowerState.ScreenOff;
						NZGraphics_SetGraphicsPowerState(PowerState.Off);
					}
					timer.Cancel();
					break;
			}
			// Sleep is counted only from the point where the screen has nothing further to do.
			if (!timerRunning)
			{
				ZLog.Log(ZLog.ID.PowerManagement, "PowerManagement Timeout  !timerRunning");
				if (settings.SleepTimeout != 0 && !DisablePowerManagement)
				{
					ZLog.Log(ZLog.ID.PowerManagement, "PowerManagement resetting sleep timer");
					sleepTimer.Reset(settings.SleepTimeout);
				}
			}
			LogPowerState("Timeout");
		}

		/// <summary>
		/// Returns whether the dim timer is running again, which Timeout uses to decide about the
		/// sleep timer.
		/// </summary>
		private bool SetupTimerCoundownToBlank()
		{
			if (settings.ScreenOffTimeout != 0)
			{
				timer.Reset(settings.ScreenOffTimeout);
				return true;
			}
			else
			{
				timer.Cancel();
				return false;
			}
		}

		/// <summary>
		/// Runs every 60 s. The finally block rearms the timer with its construction delay even
		/// when an exception is caught.
		/// </summary>
		public void GCRunner(ZTimer timer, long time)
		{
			try
			{
			    GC.Collect();
				// A log line is written only when LogPowerData is set, the log ID is enabled and
				// the interval since the last line has passed.
				if (logPowerData
					&& ZLog.LogPreflight(ZLog.ID.PowerManagement) 
					&& (DateTime.Now - logPowerLast) > logPowerInterval)
				{
					logPowerLast = DateTime.Now;
					int temp = 0;
					if (ZDevice.Device.Battery != null)
					{
						temp = ZDevice.Device.Battery.Temperature;
					}
				    // Writes the time and battery temperature, with 0 for the temperature when
				    // there is no battery.
				    string powerLog = String.Format("{0},{1}", DateTime.Now, temp);
					ZLog.Log(ZLog.ID.PowerManagement, powerLog);
                }
			}
			catch (ZException)
			{
				; // ignore exceptions, the timer is getting cancelled
			}
			finally
			{
				gcRunner.Reset();
			}
		}

		/// <summary>
		/// These return the profile objects that RespectWiFiCertificationMode reads and changes.
		/// </summary>
		public PowerSettings GetPoweredSettings()
		{
			return dockSettings.externalPower;
		}

		public PowerSettings GetUnPoweredSettings()
		{
			return dockSettings.battery;
		}

		/// <summary>
		/// Fires when the power button stays down for kScreenTurnOffWhenPowerButtonPressedTimeout
		/// after a press with the screen on. It announces the shutdown, then leaves one second
		/// before ShutdownTimer.
		/// </summary>
		private void ComaModeTimeout(ZTimer timer, long time)
		{
			string message = "PowerManagement::ComaModeTimeout: DateTime={0}, WiFiPower={1}, Why={2}";
			string complete = string.Format(message, DateTime.Now, 0, "ComaModeTimeout");
			ZLog.Log(ZLog.ID.PowerManagement, complete);

			ZEventDistributor.Instance.DistributeEvent(new EnteringShutdownEvent());

			shutdownTimer.Reset(kWhenComaTimerHitsHowLongToWaitBeforeEnteringComaMode);
		}

		/// <summary>
		/// Blanks the backlight, waits 250 ms, powers graphics off and then enters coma.
		/// </summary>
		private void ShutdownTimer(ZTimer timer, long time)
		{
			SetBacklightLevel(0);
			System.Threading.Thread.Sleep(250);
			NZGraphics_SetGraphicsPowerState(PowerState.Off);
			ZPowerManager.Instance.Coma();
		}

		/// <summary>
		/// Jumps straight to ScreenOff without the dim stage, then counts toward sleep if a sleep
		/// timeout is set.
		/// </summary>
		public void TurnOffScreen()
		{
			if (DisablePowerManagement || ScreenDimmingDisabled)
				return;

			SetBacklightLevel(0);
			gfxstate = PowerState.ScreenOff;
			NZGraphics_SetGraphicsPowerState(PowerState.Off);

			timer.Cancel();
			if (settings.SleepTimeout != 0)
			{
				ZLog.Log(ZLog.ID.PowerManagement, "PowerManagement resetting sleep timer");
				sleepTimer.Reset(settings.SleepTimeout);
			}
		}

		/// <summary>
		/// Checks the reasons in order and refuses on the first that applies. Audio blocks sleep in
		/// any play mode other than Stop or Pause unless the profile allows sleep during audio.
		/// </summary>
		private bool FAllowedToSleep() {
			if (mtpIsTransfering)
				return false;

			if (ZDownloadManager.GetInstance().DownloadManagerDoingTheUsersBidding())
			{
				if (ZLog.LogPreflight(ZLog.ID.OppConnection))
				{
					ZLog.Log(ZLog.ID.OppConnection, String.Format("POWER MANAGER: NOT SLEEPING because Download Manager is doing User Demanded Tasks (UDT)"));
				}
				return false;
			}

		    if (!settings.SleepWhenAudioPlaying &&
			    currentPlaymode != ZMediaPlayer.PlayMode.Stop &&
			    currentPlaymode != ZMediaPlayer.PlayMode.Pause) 
			{
					return false;
			}

			if (DisableSleep)
				return false;

			if (SleepDisabled)
				return false;

			return true;
		}

		/// <summary>
		/// When sleep is refused, Reset with no delay rearms the timer so it checks again later.
		/// Setting sleepRequested before the call makes the rest of the class refuse resources and
		/// ignore resets until the wake.
		/// </summary>
		private void SleepTimeout(ZTimer unused, long time)
		{
		    ZLog.Log(ZLog.ID.PowerManagement, "PowerManagement SleepTimeout!");
			if (!FAllowedToSleep())
			{
				sleepTimer.Reset();
				return;
			}

			sleepTimer.Cancel();

			ZLog.Log(ZLog.ID.PowerManagement, "PowerManagement calling ZPowerManager.Instance.Sleep()");

			sleepRequested = true;

			LogPowerState("SleepTimeout");
			ZPowerManager.Instance.Sleep();
		}

		/// <summary>
		/// Reselects the profile using the last known battery status, re-enables the charger,
		/// brings the screen back to active and republishes battery state.
		/// </summary>
		public void DockChange(ZDock dock)
		{
			currentDock = dock;
			settings = CurrentSetting(currentDock, batteryStatus);
			lastCheckTheDeviceHadPower = ZDevice.Device.ExternalPower;
			EnableCharger();

			bool dummy;
			ResetStateToActive(out dummy);

			TriggerBatteryStatusEvent();
		}

		public void BatteryChange(int percent, TimeSpan timeRemaining, ZBattery.BatteryStatus status, int temperature, bool overTemperature)
		{
			batteryStatus = status;
			bool currentHasPower = ZDevice.Device.ExternalPower;
			// The profile is reselected on every battery report, even without a power change.
			settings = CurrentSetting(currentDock, status);
			bool timerRunning = false;

			if (currentHasPower != lastCheckTheDeviceHadPower)
			{
				lastCheckTheDeviceHadPower = currentHasPower;
				if (!sleepRequested)
				{
					bool dummy;
					ResetStateToActive(out dummy);
					int timeout;
					// ResetStateToActive leaves ScreenOff unchanged, so that state falls to the
					// default case: the dim timer is cancelled and only the sleep timer runs.
					switch (gfxstate)
					{
                        case PowerState.FullPower:
							timeout = ApplicationDesiredScreenDimTimeout;
							break;
                        case PowerState.BacklightDim:
							timeout = settings.ScreenOffTimeout;
							break;
						default:
							timeout = 0;
							break;
					}

					if (timeout != 0)
					{
						timer.Reset(timeout);
						timerRunning = true;
					}
					else
						timer.Cancel();

					// The sleep timer runs only when no screen stage is pending.
					if (!timerRunning && settings.SleepTimeout != 0)
					{
						sleepTimer.Reset(settings.SleepTimeout);
					}
					else
						sleepTimer.Cancel();
				}
			}

			if (ZDevice.Device.Battery != null)
			{
				ZBattery battery = ZDevice.Device.Battery;
				if (battery.Status == ZBattery.BatteryStatus.Critical)
				{
					// Posted on every report while the status stays Critical.
					myContext.PostEvent(new BatteryTooLowEvent());
				}
				EnableCharger();
			}

			LogPowerState("BatteryChange");
		}

		private void EnableCharger()
		{
			if (ZDevice.Device.BatteryCharger != null)
				ZDevice.Device.BatteryCharger.Mode = ZBatteryCharger.ChargerMode.Enabled;
		}

		/// <summary>
		/// Brings the screen back toward full power. The out value is true only when the screen was
		/// off and graphics were told to power on. Nothing changes while sleep is requested or
		/// before both timers exist.
		/// </summary>
		private void ResetStateToActive(out bool screenWillTurnOn)
		{
			LogPowerState("ResetStateToActive");
			mInFakeSleepMode = false;
			screenWillTurnOn = false;

			if (timer == null || sleepTimer == null)
				return;

			if (sleepRequested)
				return;

			// Restarts the dim countdown and stops any pending sleep countdown.
			timer.Reset(ApplicationDesiredScreenDimTimeout);
			sleepTimer.Cancel();

			if (gfxstate != PowerState.FullPower)
			{
                // The root visualizer is resumed only when coming back from a state other than
                // dim.
                if (gfxstate != PowerState.BacklightDim && ZView.RootView != null)
				{
					ZVisualizer visualizer = ZView.RootView.Resource as ZVisualizer;
					if (visualizer != null)
					{
						visualizer.Suspend = false;
					}
				}

				if (gfxstate == PowerState.ScreenOff)
				{
					screenWillTurnOn = true;
					NZGraphics_SetGraphicsPowerState(PowerState.On);
				}

				// gfxstate stays ScreenOff here until Instance_OnScreenPowerChange reports the
				// screen powered on and sets FullPower.
				SetBacklightLevel((uint) (settings.BacklightOnPercent*maxBrightness/100));
				if (gfxstate != PowerState.ScreenOff)		// GFX shutting down, don't want to turn backlight on
					gfxstate = PowerState.FullPower;
			}
		}

		/// <summary>
		/// Arms the sleep timer only when neither timer runs, so a pending dim or screen-off stage
		/// is not cut short.
		/// </summary>
		private void RestartSleepTimer()
		{
			ZLog.Log(ZLog.ID.PowerManagement, "PowerManagement attempting to restart sleep timer");
			if (!timer.Running && !sleepTimer.Running)
			{
				ZLog.Log(ZLog.ID.PowerManagement, "PowerManagement restart sleep timer");
				sleepTimer.Reset(settings.SleepTimeout);
			}
		}

		/// <summary>
		/// Filters every UI event. Returning true consumes it, and wheel events that are swallowed
		/// are also disposed. The stages run in order: power-press sync, Hold tracking, pending
		/// sleep, fake sleep, held Hold, then the reset to active.
		/// </summary>
		private bool OnZUIEvent(ZUIEvent evt)
		{
			bool eatIt = false;

			// If the event is an idle event, there's no need to do any special processing
			if ((evt as ZIdleEvent) != null)
			{
				return false;
			}

			// The sync and Hold tracking below run on every button event, before any stage can
			// swallow it.
			if (evt as ZButtonEvent != null)
			{
				ZButtonEvent ev = evt as ZButtonEvent;
				if (ev.Button == ZButton.Power && ev.State == ZButtonState.Pressed && !sleepRequested)
				{
					// We may be about to turn the power off without calling Sleep() if the user holds the
					// power button down long enough.  Since we want to make sure the file system is synced
					// properly, we'll run sync here, just to cover that case.
					ZLog.Log(ZLog.ID.PowerManagement, "PM, power button, syncing file system");
					NZAP_Sync();
				}

				if (ev.Button == ZButton.Hold)
				{
					// Ensure that the watcher for the Hold button is instantiated first.
					// That way it will create an Idle event that we can watch for while the
					// screen is off but we want to ignore the Wheel events when the hold
					// button is on.
					if (ev.State == ZButtonState.Pressed)
					{
						m_holdWatcher = new ZButtonWatcher(ev, this, 0, 0);
					}
					else if (ev.State == ZButtonState.Released)
					{
						m_holdWatcher = null;
					}
				}
			}

			// While sleep is pending, no input wakes the screen. Only a power release, when sleep
			// is not disabled, cancels the coma timer and asks for sleep again.
			if (sleepRequested)
			{
				// nothing should wake us up except the power button.
				if (evt as ZButtonEvent != null)
				{
					ZButtonEvent ev = evt as ZButtonEvent;
					if (ev.Button == ZButton.Power && ev.State == ZButtonState.Released && !SleepDisabled)
					{
						comaModeTimer.Cancel();
						ZLog.Log(ZLog.ID.PowerManagement, "PowerManagement calling ZPowerManager.Instance.Sleep from UI thread.  We think the power button has been released while awake");
						ZPowerManager.Instance.Sleep();
					}
				}
				return false;
			}

			// In fake sleep, non-power buttons and wheel events are swallowed. Any other event
			// ends fake sleep and turns USB back on before the normal path runs.
			if (mInFakeSleepMode)
			{
				if (evt as ZButtonEvent != null)
				{
					ZButtonEvent ev = evt as ZButtonEvent;
					if (ev.Button != ZButton.Power)
					{
						eatIt = true;
						return true;
					}
				}
				else if (evt as ZWheelEvent != null)
				{
					evt.Dispose();
					return true;
				}

				mInFakeSleepMode = false;
				NZNetworkManager_USBPowerSet(ZNetworkManager.USBPowerState.On);
			}

			// With Hold engaged and the screen off, wheel events are discarded rather than waking
			// the screen.
			if (m_holdWatcher != null && (gfxstate == PowerState.ScreenOff) && evt as ZWheelEvent != null)
			{
				evt.Dispose();
				return true;
			}

			bool wasAwake;
			// wasAwake receives screenWillTurnOn, so it is true when this event is turning a dark
			// screen back on.
			ResetStateToActive(out wasAwake);

			// The screen went dark for sleep, so the waking input is swallowed and no UI acts on
			// it; Hold still passes through.
			if (wasAwake && gfxstate == PowerState.ScreenOff && fScreenOffForSleep)
			{
				if (evt as ZButtonEvent != null)
				{
					ZButtonEvent ev = evt as ZButtonEvent;
					if (ev.Button != ZButton.Hold)
					{
						return true;
					}
				}
				else if (evt as ZWheelEvent != null)
				{
					evt.Dispose();
					return true;
				}
			}
			else if (wasAwake)
			{
				if (evt as ZButtonEvent != null)
				{
					ZButtonEvent ev = evt as ZButtonEvent;
					if (ev.Button == ZButton.Power)
					{
						ZLog.Log(ZLog.ID.PowerManagement, "Screen activated.  eating pwr button");
						eatIt = true;
					}
				}
				else if (evt as ZWheelEvent != null)
				{
					eatIt = true;			// wake up from sleep is eaten
					evt.Dispose();
				}

				TriggerBatteryStatusEvent();
			}
			else if (evt as ZButtonEvent != null)
			{
				ZButtonEvent ev = evt as ZButtonEvent;
				if (ev.Button == ZButton.Power)
				{
					// if it's a power button press to active the screen, eat the button so
					// we don't start thinking we should turn off the screen.

					ZLog.Log(ZLog.ID.PowerManagement, "PowerManagement UIHandler: Screen already on and we ahve a power button event");
					// Screen already on: the press counts only when nothing is disabled, Hold is
					// off, and more than 1,000 ms have passed since the wake. Example: a wake at
					// tick 10,000 and a press at 10,500 gives 500, so the press is ignored.
					if (ev.State == ZButtonState.Pressed
						&& !DisablePowerManagement
						&& !ScreenDimmingDisabled
						&& !SleepDisabled
						&& m_holdWatcher == null)
					{
						ZLog.Log(ZLog.ID.PowerManagement, "PowerManagement UIHandler: button pressed and conditions met");
						long timeSinceWokenUp = (ZAnimation.Now - tickWokeUp);
						if (timeSinceWokenUp > kMillisecondsToIgnorePowerButton)
						{
							// The release that follows reaches the sleepRequested branch above and
							// asks for sleep. Holding the button for 5,000 ms instead lets the
							// coma timer fire. This press itself is not consumed.
							sleepRequested = true;
							string message = string.Format("PowerManagement UIHandler: Enabling coma mode timer!  Screen was already on when power button was pressed" 
                                + "  {0}  {1}  {2}  {3} {4}", DisablePowerManagement,ScreenDimmingDisabled,SleepDisabled,timeSinceWokenUp,kMillisecondsToIgnorePowerButton);
							ZLog.Log(ZLog.ID.PowerManagement, message);
							comaModeTimer.Reset(kScreenTurnOffWhenPowerButtonPressedTimeout);
							myContext.PostEvent(new PoweringOffDeviceEvent());
							new ZButtonWatcher(ev, this, 0, 0);		// wait for button release to cancel the coma mode thing.
						}
					}
				}
			}

			return eatIt;
		}

		/// <summary>
		/// Records the play mode only when both the conductor and the player flag a play-mode
		/// change; FAllowedToSleep reads it.
		/// </summary>
		private void OnMediaConductorStateChange(ZMediaConductorState state)
		{
			if((state.WhatChanged & ZMediaConductorState.ChangedFlags.PlayerState) == ZMediaConductorState.ChangedFlags.PlayerState)
			{
				if((state.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.PlayMode) == ZMediaPlayerState.ChangedFlags.PlayMode)
				{
					currentPlaymode = state.PlayerState.PlayMode;
				}
			}
		}

		/// <summary>
		/// Distributed by ComaModeTimeout just before the device goes into coma.
		/// </summary>
		public class EnteringShutdownEvent : PowerManagementEvent
		{
			public EnteringShutdownEvent()
				: base()
			{
			}
		}

		/// <summary>
		/// PMTimerResetEvent is consumed and resets to active except in fake sleep.
		/// PMSleepTimerResetEvent and other PowerManagementEvents pass on.
		/// </summary>
		private bool OnPowerManagementEvent(PowerManagementEvent evt)
		{
			if (evt as PMTimerResetEvent != null)
			{
				if (!mInFakeSleepMode)
				{
					bool dummy;
					ResetStateToActive(out dummy);
				}
				return  true;
			}
			else if (evt as PMSleepTimerResetEvent != null)
			{
				RestartSleepTimer();
			}

			return false;
		}

		/// <summary>
		/// Each disable request adds one to its counter and each enable request removes one, never
		/// below zero. Example: two disables then one enable leaves the count at 1, so the feature
		/// stays disabled. Disabling first resets to active, so the screen is bright while the hold
		/// lasts.
		/// </summary>
		private bool OnPowerMgmtFeatureEvent(ZPowerManagementFeatureEvent evt)
		{
			lock(disableSleepLock)
			{
				if (evt.Enable)
				{
					if (evt.DeviceSleep && numDisabledSleep > 0)
					{
						numDisabledSleep--;
					}

					if (evt.ScreenDiming && numDisabledScreenDimming > 0)
					{
						numDisabledScreenDimming--;
					}
				}
				else
				{
					bool dummy;
					ResetStateToActive(out dummy);

					if (evt.DeviceSleep)
					{
						numDisabledSleep++;
					}

					if (evt.ScreenDiming)
					{
						numDisabledScreenDimming++;
					}
				}
			}

			evt.Complete();

			return false;
		}

		/// <summary>
		/// Refuses every resource while sleep is requested. Otherwise WiFi or USB is powered on if
		/// it is off, whether or not DisablePowerManagement is set. Other resource names are
		/// granted with no action.
		/// </summary>
		public void RequestResource(ZResourceRequestEvent evt)
		{
			LogPowerState(String.Format("RequestResource {0}", evt.requestedDeviceM));

			if (sleepRequested)
			{
				LogPowerState("RequestResource: sleepRequested");
				ZResourceManager.Instance.SendRequestResponse(evt, false);
				return;
			}

			if (DisablePowerManagement)
			{
				if (evt.requestedDeviceM.Equals(ZResourceManager.WiFi))
				{
					if (!ZWiFi.Instance.Power)
					{
						ZWiFi.Instance.Power = true;
					}
				}
				else if (evt.requestedDeviceM.Equals(ZResourceManager.USB))
				{
					ZNetworkManager.USBPowerState state;
					NZNetworkManager_USBPowerGet(out state);
					if (state != ZNetworkManager.USBPowerState.On)
					{
						NZNetworkManager_USBPowerSet(ZNetworkManager.USBPowerState.On);
					}
				}
			}
			else
			{
				if (evt.requestedDeviceM.Equals(ZResourceManager.WiFi))
				{
					if (!ZWiFi.Instance.Power)
					{
						ZWiFi.Instance.Power = true;
					}
				}
				else if (evt.requestedDeviceM.Equals(ZResourceManager.USB))
				{
					ZNetworkManager.USBPowerState state;
					NZNetworkManager_USBPowerGet(out state);
					if (state != ZNetworkManager.USBPowerState.On)
					{
						NZNetworkManager_USBPowerSet(ZNetworkManager.USBPowerState.On);
					}
				}
			}

			ZResourceManager.Instance.SendRequestResponse(evt, true);
		}

		/// <summary>
		/// Library release has no effect, and unknown names are ignored.
		/// </summary>
		public void ReleaseResource(ZString resource)
		{
			if (resource.Equals(ZResourceManager.WiFi))
			{
				ReleaseWiFi();
			}
			else if (resource.Equals(ZResourceManager.USB))
			{
				ReleaseUSB();
			}
			else if (resource.Equals(ZResourceManager.Library))
			{
				ReleaseLibraryPlayback();
			}
		}
		/// <summary>
		/// Dispatches on the event's type. Returns false except where the UI and
		/// PowerManagementEvent handlers consume the event.
		/// </summary>
		public bool HandleEvent(ZEvent evt)
		{
			if (evt as ZUIEvent != null)
			{
				return OnZUIEvent(evt as ZUIEvent);
			}
			else if (evt as PowerManagementEvent != null)
			{
				return OnPowerManagementEvent(evt as PowerManagementEvent);
			}
			else if (evt as ZPowerManagementFeatureEvent != null)
			{
				return OnPowerMgmtFeatureEvent(evt as ZPowerManagementFeatureEvent);
			}
			else if (evt as ZWiFiStatusEvent != null)
			{
				ZWiFiStatusEvent wifiEvent = evt as ZWiFiStatusEvent;
				// WiFi shutdown matters only while a sleep acknowledgement is held. The delegate
				// is called once graphics are also down, then cleared so it cannot run twice.
				if (wifiEvent.Status == ZWiFiStatus.Disabled && onSleepPowerDownDelegate != null)
				{
					waitingForWifiShutdown = false;
					if (!waitingForGfxShutdown)
					{
						ZLog.Log(ZLog.ID.PowerManagement, "PowerManagement WiFi shutdown.  GFX down already, calling response delegate");
						LogPowerState("Wifi Shutdown");
						onSleepPowerDownDelegate();
						onSleepPowerDownDelegate = null;
					}
				}
			}
			else if (evt as ZMtpTransferEvent != null)
			{
				ZMtpTransferEvent mtpEvent = evt as ZMtpTransferEvent;
				// A completion starts the 30 s done timer, and a new transfer cancels it, so sleep
				// stays blocked until 30 s after the last transfer ends.
				if (mtpEvent.Complete)
				{
					mCurrentlyInsideAMTPTransfer = false;
					StartMTPTransfersDoneTimer();
				}
				else
				{
					mtpTransfersDoneTimer.Cancel();
					mtpIsTransfering = true;
					mCurrentlyInsideAMTPTransfer = true;
				}
			}
			else if (evt as ZGraphicsPowerStateChangeCompleteEvent != null)
			{
				ZGraphicsPowerStateChangeCompleteEvent gpse = evt as ZGraphicsPowerStateChangeCompleteEvent;
				// Mirrors the WiFi branch: graphics power-down completes its half, and the
				// delegate fires only if WiFi is already down.
				if (!gpse.PoweringUp && onSleepPowerDownDelegate != null)
				{
					waitingForGfxShutdown = false;
					if (!waitingForWifiShutdown)
					{
						ZLog.Log(ZLog.ID.PowerManagement, "PowerManagement GFX shutdown.  Wifi down already, calling response delegate");
						LogPowerState("Graphics Shutdown");
						onSleepPowerDownDelegate();
						onSleepPowerDownDelegate = null;
					}
				}
			}
			else if (evt as Valrolio.MediaConductor.ValrolioConductorReadyEvent != null)
			{
				AttemptToRegisterForConductorStates();
			}
			else if (evt as WiFiCertModeEvent != null)
			{
				// Applies the mode to the network manager first, so RespectWiFiCertificationMode
				// reads the new state.
				WiFiCertModeEvent cme = evt as WiFiCertModeEvent;
				ZNetworkManager.Instance.EnableWiFiCertificationMode(cme.Enable);
				PowerManagement.Instance.RespectWiFiCertificationMode();
			}
			return false;
		}

		/// <summary>
		/// 30 × 1000 = 30,000 ms.
		/// </summary>
		private void StartMTPTransfersDoneTimer()
		{
			mtpTransfersDoneTimer.Reset(mtpTransferCompleteTimeoutInSeconds * 1000);
		}

		public void RespectWiFiCertificationMode()
		{
			RespectWiFiCertificationMode(false);
		}

		/// <summary>
		/// In certification mode the saved sleep timeouts are replaced by zero, which Timeout,
		/// TurnOffScreen and BatteryChange treat as "do not arm sleep". WiFi power save is turned
		/// off and the certification server is started. Leaving the mode restores the saved values
		/// and power save, except at boot, where the current values are only recorded.
		/// </summary>
		public void RespectWiFiCertificationMode(bool onBoot)
		{
			if (ZNetworkManager.Instance.IsWifiCertificationModeEnabled())
			{
				PowerSettings battery = GetUnPoweredSettings();
				PowerSettings power = GetPoweredSettings();
				OrigBatterySleepTime = battery.SleepTimeout;
				OrigPoweredSleepTime = power.SleepTimeout;
				battery.SleepTimeout = 0;
				power.SleepTimeout = 0;
				ZWiFi.Instance.PowerSave = false;
				if (wifiCertServer == null)
				{
					wifiCertServer = new ZWiFiCertServer();
				}
				wifiCertServer.Init();
			}
			else
			{
				if (onBoot)
				{
					PowerSettings battery = GetUnPoweredSettings();
					PowerSettings power = GetPoweredSettings();
					OrigBatterySleepTime = battery.SleepTimeout;
					OrigPoweredSleepTime = power.SleepTimeout;
				}
				else
				{
					PowerSettings battery = GetUnPoweredSettings();
					PowerSettings power = GetPoweredSettings();
					battery.SleepTimeout = OrigBatterySleepTime;
					power.SleepTimeout = OrigPoweredSleepTime;
					ZWiFi.Instance.PowerSave = true;
					if (wifiCertServer != null)
					{
						wifiCertServer.Shutdown();
					}
				}
			}
		}

		/// <summary>
		/// Clears the transfer flag only if no new transfer began while the timer ran.
		/// </summary>
		private void MTPTransfersDoneTimer(ZTimer timer, long time)
		{
			if (!mCurrentlyInsideAMTPTransfer)
			{
				mtpIsTransfering = false;
			}
		}

		/// <summary>
		/// Posts PMSleepTimerResetEvent so RestartSleepTimer runs on the handler context.
		/// </summary>
		public void StartSleepTimer()
		{
			myContext.PostEvent(new PMSleepTimerResetEvent());
		}

		/// <summary>
		/// Does nothing while power management or dimming is disabled, leaving
		/// currentBackLightLevel untouched. Otherwise it records the level, drives the backlight
		/// and scales the LEDs to match.
		/// </summary>
		private void SetBacklightLevel(uint level)
		{
			if (DisablePowerManagement)
				return;

			if (ScreenDimmingDisabled)
				return;

			currentBackLightLevel = level;

			NZGraphics_SetBacklightLevel(level);

			// Set LED status for unpowered configuration
			if(ZDevice.Device.LEDSet != null)
			{
				ZLEDSet uldSet = ZDevice.Device.LEDSet;
				// Scales percent to LED range. Example: MaxLevel 255 and level 80 give 255 × 80 /
				// 100 = 204.
				int ldLevel = (int) (uldSet.MaxLevel * level / 100);
            for(int n1=0; n1<uldSet.Count; n1++)
            {
					// A failure on one LED is caught so the remaining LEDs are still set.
					try
					{
                  uldSet.SetLEDStatus(n1, ldLevel);
					}
					catch (Exception e)
					{
						Console.Write("Error setting LED Status");
					}
            }
			}

			// Set LED status for docked configuration
			ZDock dock;
			// On a dock, only LED 0 of the dock's set follows the level.
			if(ZDock.Docked(out dock) && ZDock.Dock.LEDSet != null)
			{
				ZLEDSet docdSet = ZDock.Dock.LEDSet;
				int doLevel = (int)(docdSet.MaxLevel * level / 100);
				docdSet.SetLEDStatus(0, doLevel);
			}

		}

		public void UseUserBacklightLevel()
		{
			BacklightLevel = BacklightLevelUserSelected;
		}

		/// <summary>
		/// Updates the active profile's dim delay and the delay used to rearm on activity.
		/// saveState records it for PopBacklightDimTimeout. The battery screen-off delay is always
		/// recomputed with the battery rule and persisted. Example: 30,000 gives 120,000 − 30,000 =
		/// 90,000. The posted reset applies the new delay.
		/// </summary>
		private void SetBacklightDimTimeout(int timeoutValue, bool saveState)
		{
			settings.BacklightDimTimeout = timeoutValue;
			ApplicationDesiredScreenDimTimeout = timeoutValue;
			if (saveState)
			{
				BacklightDimTimeoutSavedState = timeoutValue;
			}

			// Now let's recalculate the inactivity timeout based on the new backlight dim timeout value
			// The battery or external power values are ignored here.
			uint inactivityTimeout = GetInactivityTimeoutToUseInMilliSeconds((uint)timeoutValue, false);
			PowerSettings timeoutSettings = dockSettings.battery;
			timeoutSettings.ScreenOffTimeout = (int) inactivityTimeout;
			ZRegistry.Instance.SetInt((ZString)"Timeout.UnknownDock.ScreenOff", timeoutSettings.ScreenOffTimeout);

			myContext.PostEvent(new PMTimerResetEvent());
		}

		public void UseUserBacklightDimTimeout()
		{
			BacklightDimTimeout = BacklightDimTimeoutUserSelected;
		}

		public void UseAppBacklightDimTimeout()
		{
			BacklightDimTimeout = BacklightDimTimeoutAppSelected;
		}

		/// <summary>
		/// Unlike the property setter, this does not touch the saved state. Example: set 20,000,
		/// push 5,000, pop returns 20,000.
		/// </summary>
		public void PushBacklightDimTimeout(int value)
		{
			SetBacklightDimTimeout(value, false);
		}

		public void PopBacklightDimTimeout()
		{
			BacklightDimTimeout = BacklightDimTimeoutSavedState;
		}

		/// <summary>
		/// Writes the user and app dim timeouts back to 10,000 ms and the user backlight level back
		/// to 80, each persisted and applied in turn.
		/// </summary>
		public void SetDefaults()
		{
			BacklightDimTimeoutUserSelected = defaultBacklightDimTimeout;
			BacklightDimTimeoutAppSelected = defaultBacklightDimTimeout;
			ScreenOffTimeout = ZRegistry.Instance.GetInt(
				(ZString)"ZAP.Config.screenOffTimeout", 
				(int)GetInactivityTimeoutToUseInMilliSeconds(UNPOWERED_DIM_TIMEOUT_DEFAULT, false));
			BacklightLevelUserSelected = PowerManagement.BACKLIGHT_LEVEL;
		}

		/// <summary>
		/// Powers WiFi down if it is on; the change is logged either way.
		/// </summary>
		private void ReleaseWiFi()
		{
			if (ZWiFi.Instance.Power)
			{
				ZWiFi.Instance.Power = false;
			}
			LogPowerState("ReleaseWiFi");
		}

		private void ReleaseLibraryPlayback()
		{
		}

		/// <summary>
		/// Powers USB down if it is on.
		/// </summary>
		private void ReleaseUSB()
		{
			ZNetworkManager.USBPowerState state;
			NZNetworkManager_USBPowerGet(out state);
			if (state == ZNetworkManager.USBPowerState.On)
			{
				NZNetworkManager_USBPowerSet(ZNetworkManager.USBPowerState.Off);
			}
			LogPowerState("ReleaseUSB");
		}

		// Called as system is sleeping.  Cancel our timers (screen dims, sleep timer) if there are any outstanding timers
		// that could run after we're in a fake sleep state.  Prevents a race condition where a device could wake up just as we're going to sleep.
		private void Instance_OnSleep(ZPowerManager.SleepNotificationType type, ZPowerManager.AcknowledgeSleepDelegate responseDelegate)
		{
			LogPowerState("BeforeSleep");
			timer.Cancel();
			sleepTimer.Cancel();
			comaModeTimer.Cancel();

			ZLog.Log(ZLog.ID.PowerManagement, "PowerManagement onSleep enter");
			if (type == ZPowerManager.SleepNotificationType.Sleep)
			{
				// With power management or dimming disabled, sleep is acknowledged at once and
				// nothing is powered down.
				if (DisablePowerManagement || ScreenDimmingDisabled)
				{
					ZLog.Log(ZLog.ID.PowerManagement, "PowerManagement onSleep calling responsedelegate a");
					responseDelegate();
					return;
				}

				SetBacklightLevel(0);

				gfxstate = PowerState.ScreenOff;
				fScreenOffForSleep = true;

				PowerState powerState;
				NZGraphics_GetGraphicsPowerState(out powerState);
				// Waits only when graphics are not already off; the completion event then calls
				// the held delegate.
				if (powerState != PowerState.Off)
				{
					onSleepPowerDownDelegate = responseDelegate;
					waitingForGfxShutdown = true;
					NZGraphics_SetGraphicsPowerState(PowerState.Off);
				}

				ZNetworkManager.USBPowerState usbstate;
				NZNetworkManager_USBPowerGet(out usbstate);
				if (usbstate == ZNetworkManager.USBPowerState.On)
				{
					NZNetworkManager_USBPowerSet(ZNetworkManager.USBPowerState.Off);
				}

				// Cleared before the check so a stale flag from an earlier sleep cannot hold the
				// acknowledgement.
				waitingForWifiShutdown = false;
				if (ZWiFi.Instance.Power)
				{
					onSleepPowerDownDelegate = responseDelegate;
					ZWiFi.Instance.Power = false;
					waitingForWifiShutdown = true;
				}

				// Acknowledges here only when nothing asynchronous is pending; otherwise
				// HandleEvent does it.
				if (!waitingForWifiShutdown && !waitingForGfxShutdown)
				{
					responseDelegate();
				}
			}
			else
			{
				// Sleep notifications of any other type are acknowledged at once.
				ZLog.Log(ZLog.ID.PowerManagement, "PowerManagement onSleep calling responsedelegate b");
				responseDelegate();
			}
			ZLog.Log(ZLog.ID.PowerManagement, "PowerManagement onSleep exit");

			LogPowerState("AfterSleep");
		}

		// Wake events can occur if a wifi/usb event wakes us up from timeout-sleep or
		// when the charger is plugged and we're booting up.

		public void Instance_OnWake(WakeReason reason)
		{
			LogPowerState("Wake");
			sleepRequested = false;
			m_holdWatcher = null;

			tickWokeUp = ZAnimation.Now;

			if (reason == WakeReason.AlarmWokeFromSleep)
			{
				fUserWokeFromSleep = false;
				sleepTimer.Reset(300000);
				mInFakeSleepMode = false;
				fUserWokeFromSleep = false;
			}
			else if (reason == WakeReason.WiFiWake)
			{
				ZLog.Log(ZLog.ID.PowerManagement, "PowerManagement: Enabling fake sleep mode");
				mInFakeSleepMode = true;
				fUserWokeFromSleep = false;
			}
			else
			{
				mInFakeSleepMode = false;
				fUserWokeFromSleep = true;
			}

			bool screenWillTurnOn = false;

			if (fUserWokeFromSleep)
			{
				if (audioMuted)
					audioMuted = false;

				ResetStateToActive(out screenWillTurnOn);

				TriggerBatteryStatusEvent();
            }

            NZNetworkManager_USBPowerSet(ZNetworkManager.USBPowerState.On);

			if (!ZWiFi.Instance.Power)
			{
				ZWiFi.Instance.Power = true;
			}

			LogPowerState("End Wake");
		}

		/// <summary>
		/// Only a power-on is acted on; screen power-off is tracked elsewhere through gfxstate.
		/// </summary>
		private void Instance_OnScreenPowerChange(bool poweredOn)
		{
			if (poweredOn)
			{
				gfxstate = PowerState.FullPower;
				fScreenOffForSleep = false;
			}
		}

		/// <summary>
		/// Uses the current dock and the live battery status, or Unknown when there is no battery.
		/// </summary>
		private PowerSettings CurrentSetting()
		{
			ZBattery.BatteryStatus status = ZBattery.BatteryStatus.Unknown;
			if (ZDevice.Device.Battery != null)
				status = ZDevice.Device.Battery.Status;

			return CurrentSetting(ZDock.Dock, status);
		}

		private PowerSettings CurrentSetting(ZDock dock, ZBattery.BatteryStatus status)
		{
			// Charging or conditioning chooses the powered settings even when ExternalPower reads
			// false. Charging (20) shares its bit 4 with Normal, so all of its bits must be set.
			bool batteryCharging = ((status & ZBattery.BatteryStatus.Charging) == ZBattery.BatteryStatus.Charging) || ((status & ZBattery.BatteryStatus.Conditioning) != 0);
			bool currentHasPower = ZDevice.Device.ExternalPower;
			PowerSettings result;
			if (batteryCharging || currentHasPower)
			{
				result = dockSettings.externalPower;
			}
			else
			{
				result = dockSettings.battery;
			}
			
			return result;
		}

		/// <summary>
		/// Builds the snapshot only when verbose power logging is enabled. Missing battery readings
		/// appear as −99 and Unknown.
		/// </summary>
		private void LogPowerState(string why)
		{
			if (ZLog.LogPreflight(ZLog.ID.PowerManagerVerbose))
			{
				string powerData;
				bool wifiPower = ZWiFi.Instance.Power;
				ZNetworkManager.USBPowerState usbPower = ZNetworkManager.Instance.USBPower;
				uint backlightLevel;
				NZGraphics_GetBacklightLevel(out backlightLevel);
				PowerState gfxPower;
				NZGraphics_GetGraphicsPowerState(out gfxPower);
				ZBattery battery = ZDevice.Device.Battery;
				ZBattery.BatteryStatus batteryStatus;
				int batteryTemp;
				int batteryLevel;
				if (battery != null)
				{
					batteryStatus = battery.Status;
					batteryTemp = battery.Temperature;
					batteryLevel = battery.PercentFull;
				}
				else
				{
					batteryStatus = ZBattery.BatteryStatus.Unknown;
					batteryTemp = -99;
					batteryLevel = -99;
				}

				ZBatteryCharger charger = ZDevice.Device.BatteryCharger;
				ZBatteryCharger.ChargerStatus chargerStatus;
				ZBatteryCharger.ChargerMode chargerMode;
				if (charger != null)
				{
					chargerStatus = charger.Status;
					chargerMode = charger.Mode;
				}
				else
				{
					chargerStatus = ZBatteryCharger.ChargerStatus.Unknown;
					chargerMode = ZBatteryCharger.ChargerMode.Unknown;
				}

				string message = "DateTime={0}, WiFiPower={1}, UsbPower={2}, BacklightLevel={3}, GraphicsPower={4}, BatteryStatus={5}, ChargerMode={6}, ChargerStatus={7}, BatteryLevel={8}, BatteryTemperature={9}, ExternalPower={10}, Why={11}";
				powerData = string.Format(message, DateTime.Now, wifiPower, usbPower, backlightLevel, gfxPower, batteryStatus, chargerMode, chargerStatus, batteryLevel, batteryTemp, 
                    ZDevice.Device.ExternalPower, why);
				ZLog.Log(ZLog.ID.PowerManagerVerbose, powerData);
			}
		}

		/// <summary>
		/// True only when the player has a video MIME type, is neither stopped nor paused, and has
		/// not reached the end.
		/// </summary>
		public bool VideoPlaying()
		{
			bool result = false;
			ZMediaConductorState conductorState = ZMediaConductorModel.Instance.State;
			
			if (conductorState != null)
			{
				ZMediaPlayerState playerState = conductorState.PlayerState;

				if (playerState != null && playerState.VideoMimeType != null && playerState.PlayMode != ZMediaPlayer.PlayMode.Stop && playerState.PlayMode != ZMediaPlayer.PlayMode.Pause && !playerState.AtEnd)
				{
					result = true;
				}
			}

			return result;
		}

		#region Calls to the native drivers
		/// <summary>
		/// "__Internal" binds these to native functions linked into the host process rather than a
		/// separate library.
		/// </summary>
		[DllImport("__Internal", EntryPoint="NZGraphics_GetBacklightLevel", CharSet=CharSet.Ansi)]
		private static extern ZResultCode NZGraphics_GetBacklightLevel(out uint percent);

		[DllImport("__Internal", EntryPoint="NZGraphics_SetBacklightLevel", CharSet=CharSet.Ansi)]
		private static extern ZResultCode NZGraphics_SetBacklightLevel(uint percent);

		[DllImport("__Internal", EntryPoint="NZGraphics_GetGraphicsPowerState", CharSet=CharSet.Ansi)]
		private static extern ZResultCode NZGraphics_GetGraphicsPowerState(out PowerState state);

		[DllImport("__Internal", EntryPoint="NZGraphics_SetGraphicsPowerState", CharSet=CharSet.Ansi)]
		private static extern ZResultCode NZGraphics_SetGraphicsPowerState(PowerState state);

		[DllImport("__Internal", EntryPoint="NZNetworkManager_USBPowerGet", CharSet=CharSet.Ansi)]
		private static extern void NZNetworkManager_USBPowerGet(out ZNetworkManager.USBPowerState state);

		[DllImport("__Internal", EntryPoint="NZNetworkManager_USBPowerSet", CharSet=CharSet.Ansi)]
		private static extern void NZNetworkManager_USBPowerSet(ZNetworkManager.USBPowerState state);

		[DllImport("__Internal", EntryPoint="NZAP_Sync", CharSet=CharSet.Ansi)]
		private static extern void NZAP_Sync();
		#endregion
	}
}
