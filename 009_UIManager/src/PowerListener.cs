using System;

using ZAP.Core;
using ZAP.Device;
using ZAP.Utils;
using ZAP.Gizmos;

using Valrolio.Toolbox;
using Valrolio.Gizmos;
using Products.Gizmos;

namespace UIManager
{
	using ZString = ZAP.Core.ZString;

	/// <summary>
	/// Shows the sleep, goodbye or shutdown overlay and gates sleep acknowledgement behind a timer
	/// so that the overlay has time to show.
	/// </summary>
	public class PowerListener : IZEventHandler, IDisposable
	{
		private ZPowerManager.SleepDelegate sleepDelegate = null;
		private ZPowerManager.WakeDelegate wakeDelegate = null;
		private ZPowerManager.ScreenPowerChangeDelegate screenPowerDelegate = null;
		private ZTimer ackSleepTimer = null;
		private ZPowerManager.AcknowledgeSleepDelegate ackSleepDelegate = null;
		private SleepOverlayArgs sleepOverlayArgs = null;

		/// <summary>
		/// Starts as true, so a sleep before any screen power change still shows the overlay.
		/// </summary>
		private bool mScreenOn = true;

		bool stopped = true;

		public PowerListener()
		{
			Start();
		}

		public ZString Name 
		{ 
			get { return null; }
		}

		~PowerListener()
		{
			Dispose();
		}

		public void Start()
		{
			if ( stopped ) 
			{
				stopped = false;

				// set up listener for sleep transitions
				sleepDelegate = new ZPowerManager.SleepDelegate(SleepHandler);
				ZPowerManager.OnSleep += sleepDelegate;

				// set up listener for wake transitions
				wakeDelegate = new ZPowerManager.WakeDelegate(WakeHandler);
				ZPowerManager.OnWake += wakeDelegate;

				// set up listener for backlight changes
				screenPowerDelegate = new ZPowerManager.ScreenPowerChangeDelegate( ScreenPowerHandler );
				ZPowerManager.OnScreenPowerChange += screenPowerDelegate;

				// create a timer for sleep delegate timeouts
				ackSleepTimer = new ZTimer((ZString) "Sleep Delegate Timer");
				ackSleepTimer.OnTimerExpire += new ZTimer.TimerFiredDelegate(OnSleepDelegateTimer);

				ZContext.Context.RegisterEventHandler( this, typeof(PowerManagementEvent) );
				ZEventDistributor.Instance.RequestEvent( typeof(PowerManagementEvent) );
				ZContext.Context.RegisterEventHandler( this, typeof(ZUIEvent) );
				ZEventDistributor.Instance.RequestEvent( typeof(ZUIEvent) );
			}
		}

		public void Stop()
		{
			if ( !stopped ) 
			{
				stopped = true;

				// unregister the sleep event notification delegate
				ZPowerManager.OnSleep -= sleepDelegate;
				sleepDelegate = null;

				// unregister the wake event notification delegate
				ZPowerManager.OnWake -= wakeDelegate;
				wakeDelegate = null;

				// unregister the screen power event notification delegate
				ZPowerManager.OnScreenPowerChange -= screenPowerDelegate;
				screenPowerDelegate = null;

				// tear down the timer used for gating the response to the sleep notification
				if ( ackSleepTimer != null )
				{
					ackSleepTimer.Dispose();
					ackSleepTimer = null;
				}

				ZContext.Context.UnregisterEventHandler( this, typeof(PowerManagementEvent) );
				ZEventDistributor.Instance.UnrequestEvent( typeof(PowerManagementEvent) );
				ZContext.Context.UnregisterEventHandler( this, typeof(ZUIEvent) );
				ZEventDistributor.Instance.UnrequestEvent( typeof(ZUIEvent) );
			}
		}

		/// <summary>
		/// This method is called when the device has been informed that the main CPU is about to enter a non-instantaneous
		///		sleep state and it is appropriate for any application to do whatever it wants to do before the machine goes to
		///		sleep.  This callback should return as quickly as possible, as the amount of time that the device will hold off
		///		before entering sleep is limited.
		/// </summary>
		/// <param name="type">
		/// The type of notification that is being sent.
		/// </param>
		/// <param name="responseDelegate">
		/// The delegate that receives this notification must respond to it when it is ready to have the machine continue
		///		to go to sleep.  This is done by calling the method delegated to by responseDelegate.
		/// </param>
		public void SleepHandler( ZPowerManager.SleepNotificationType type,
								  ZPowerManager.AcknowledgeSleepDelegate responseDelegate )
		{
			// On Begin the acknowledgement is held back, and OnSleepDelegateTimer releases it 1 s
			// later. If Begin comes again before that, only the latest responseDelegate is kept.
			if ( type == ZPowerManager.SleepNotificationType.Sleep )
			{
				//	this machine is going to sleep

				// check for whether we are shutting down and cue the appropriate gizmos
				//	show the sleep screen

				int status;
				// Shows the shutdown status rather than goodbye when the upgrade policy reports a
				// reboot on the next sleep.
				if ( ValrolioUpgradePolicy.Instance.GoingToRebootOnNextSleep() )
				{
					status = SleepOverlayGizmo.StatusShutdown;
				}
				else
				{
					status = SleepOverlayGizmo.StatusGoodbye;
				}

				// Our FadeOut is done in software, so we take care of it here. 
				if ( mScreenOn )
				{
					ShowSleepOverlay( status );
				}

				ackSleepDelegate = responseDelegate;
				// Sleep continues only after this 1 s delay, when the stored delegate is called.
				ackSleepTimer.Reset( 1000 ); // 1 second
			}
			else if ( type == ZPowerManager.SleepNotificationType.PreSleep )
			{
				//	this is just a courtesy declaration, do nothing, acknowledge immediately
				if ( responseDelegate != null )
				{
					responseDelegate();
				}
			}
		}

		private void OnSleepDelegateTimer( ZTimer timer, long tm )
		{
			if ( ackSleepDelegate != null )
			{
				// Calls the stored delegate once, then clears it, so a later timer expiry cannot
				// acknowledge the same sleep again.
				ackSleepDelegate();
				ackSleepDelegate = null;
			}
		}

		/// <summary>
		/// This method is called when the device has been informed that the main CPU is waking from a non-instantaneous sleep.
		///		It resets the pending key down events.
		/// </summary>
		/// <param name="reason">
		/// The reason the machine woke up.
		/// </param>
		public void WakeHandler( ZAP.Device.WakeReason reason )
		{
			// Clears key downs that were pending before sleep so they do not show up as held
			// buttons after wake.
			ZEventQueue.ResetKeyDownEvents();
		}

		/// <summary>
		/// This method is called when the device has been informed that the backlight or screen power state has changed.  It
		/// records the new state and dismisses the sleep overlay when the screen goes off.
		/// </summary>
		/// <param name="poweredOn">
		/// This parameter is set to true if the backlight has just taken on a non-zero intensity, and it is set to false if the
		/// backlight has just gone to an off state.
		/// </param>
		public void ScreenPowerHandler( bool poweredOn )
		{
			mScreenOn = poweredOn;
			// Once the backlight is off the overlay serves no purpose. Clearing it lets the next
			// ShowSleepOverlay build a fresh one.
			if ( poweredOn == false && sleepOverlayArgs != null )
			{
				// This should put us back to the main screen
				ZAlertManager.Instance.DismissAlert( sleepOverlayArgs, ZAlertResult.Timeout );
				sleepOverlayArgs = null;
			}
		}

		/// <returns>
		/// this method presently always returns false.
		/// </returns>
		public virtual bool HandleEvent( ZEvent evt )
		{
			// Shown only while the screen is on, which matches the check in SleepHandler.
			if ( evt is Valrolio.Toolbox.PowerManagement.EnteringShutdownEvent && mScreenOn )
			{
				ShowSleepOverlay( SleepOverlayGizmo.StatusShutdown );
			}

			ZButtonEvent button = evt as ZButtonEvent;
			if ( button != null )
			{
				if ( button.Button == ZButton.Power )
				{
					if ( button.State == ZButtonState.Pressed )
					{
						// Watches the power button with the values 750 and 0, so that its later Up
						// state comes back to this handler.
						new ZButtonWatcher( button, this, 750, 0 );
					}
					else if ( button.State == ZButtonState.Released )
					{
						// The overlay shows on release, not on press.
						ShowSleepOverlay( SleepOverlayGizmo.StatusSleep );
					}
				}
			}

			// Always false, so the events this handler observes still reach other handlers.
			return false;
		}

		public void ShowSleepOverlay( int status )
		{
			// The overlay args are reused while shown. Later calls only change Status and show the
			// same alert again.
			if( sleepOverlayArgs == null )
			{
				sleepOverlayArgs = new SleepOverlayArgs();
                sleepOverlayArgs.Presentation = typeof( Valrolio.Gizmos.PELVAVEL.SleepOverlay );
				sleepOverlayArgs.Transition = ValrolioStyles.OverlayTransition;
				sleepOverlayArgs.Layer = ValrolioStyles.HoldLayer;
				sleepOverlayArgs.System = true;
				sleepOverlayArgs.Modal = true;
			}

			sleepOverlayArgs.Status = status;
			ZAlertManager.Instance.ShowAlert( sleepOverlayArgs );
		}

		public void Dispose()
		{
			Stop();
		}
	}
}
