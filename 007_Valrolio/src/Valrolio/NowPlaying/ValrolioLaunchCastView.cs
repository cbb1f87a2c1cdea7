/*
 * Now-playing view for streamed content that routes playback status to a progress gizmo and turns
 * tune and playback errors into messages. Activate and Deactivate pair up the tune-status event
 * handler and the sleep listener, with activated guarding both sides. A network-connected listener
 * is attached only while a Wi-Fi error waits for a connection, and it is detached on the first
 * callback or on deactivation.
 */
using System;
using System.Collections;
using Valrolio.Gizmos;
using NowPlaying;
using Products.NowPlaying;
using ZAP.Core;
using ZAP.Device;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.MediaConductor;
using ZAP.MediaPlayer;
using ZAP.MediaProvider;
using ZAP.Network;
using ZAP.MediaUtils;
using ZAP.Sounds;


namespace Valrolio.NowPlaying
{
	public class ValrolioLaunchCastView : LaunchCastView
	{
		protected ProgressGizmo	Progress;
		
		private	ZPowerManager.SleepDelegate		sleepDelegate;
		private	ZNetworkManager.NetworkConnectedDelegate	networkConnectedDelegate;
		
		public ValrolioLaunchCastView()
			: base()
		{
			conductorModel = ZMediaConductorModel.Instance;
			
			Controller = new PlayerController();
			Controller.ConductorModel = conductorModel;
		}

		public override void Activate()
		{
			// Captured before base.Activate runs, so the handlers are registered only when the
			// view was not already active.
			bool wasActive = activated;
			
			base.Activate();
			
			if (!wasActive)
			{
				ZContext.Context.RegisterEventHandler(this,typeof(UpdateTuneStatusEvent));
				// The delegate is kept in a field so Deactivate can remove the same instance from
				// OnSleep.
				sleepDelegate	=	new ZPowerManager.SleepDelegate(OnSleepHandler);
				
				ZPowerManager.OnSleep	+=	sleepDelegate;
			}
		}

		
		public override void Deactivate()
		{
			if (activated)
			{
				ZContext.Context.UnregisterEventHandler(this,typeof(UpdateTuneStatusEvent));
				ZPowerManager.OnSleep	-=	sleepDelegate;
			}
			
			// Runs whether or not the view was active, so any pending network listener is cleared.
			DisconnectNetworkDelegate();
			base.Deactivate();
		}
		
		public void OnSleepHandler( ZPowerManager.SleepNotificationType type, ZPowerManager.AcknowledgeSleepDelegate responseDelegate )
		{
			// The acknowledgement below is given for every notification type; only the Sleep type
			// also leaves now playing first.
			if (ZPowerManager.SleepNotificationType.Sleep == type)
			{
				// For Forced sleep we will keep the current state but we need exit back from the now playing
				NowPlayingUtils.Instance.GoBack();
			}
			
			responseDelegate();
		}
		
		public override void DisplayMediaListStatusInfo(ZMediaConductorState state, UpdateType update)
		{
			Progress.DisplayMediaListStatusInfo(state, update);
		}
		
		public override void UpdatePlaymode(ZAP.MediaPlayer.ZMediaPlayer.PlayMode mode, int playSpeed, DateTime time)
		{
			Progress.UpdatePlaymode(mode, playSpeed, time, PlayModeDisplayPlayLater);
		}
		
		public bool DisplayPlaybackStats(ArrayList stats)
		{
			base.DisplayPlaybackStats(stats);
			return true;
		}
		
		public override void DisplayTuneStatus ( ZMediaConductorState state )
		{
			Progress.DisplayTuneStatus(state);
			// A failed tune, a lost connection or any playback error other than Success each route
			// into the error display.
			if (SPTuneStatus.Failed == state.ChannelStatus ||
				SPTuneStatus.ConnectionLost == state.ChannelStatus ||
				ZResultCode.Success != state.PlayerState.PlaybackError)
			{
				DisplayMediaError( state );
			}
		}
		
		public override void DisplayBufferingPercent( ZMediaConductorState state )
		{
			Progress.DisplayBufferingPercent(state);
		}
		
		public override void DisplayMediaInfo( ZMediaConductorState state )
		{
			base.DisplayMediaInfo(state);
			
			if (null != Content)
			{
				Content.DisplayMediaInfo(state);
			}
			if (null != state.Channel)
			{
				DisplayChannelInfo(state.Channel);
			}
		}
		
		public override void DisplayMediaError( ZMediaConductorState state )
		{
			base.DisplayMediaError( state );
			ZString errorString;
			// Access denied on media that needs Wi-Fi splits on network presence: with no network,
			// quiet setup starts and the view waits for a connection; with a network present, a
			// service error is shown.
			if (null != state.PlayerState.MediaObject
				&& ZResultCode.EACCES == state.PlayerState.PlaybackError 
				&& state.PlayerState.MediaObject.NeedWiFi)
			{
				if (!ZNetworkManager.Instance.IsNetworkPresent(true))
				{
					errorString = NowPlayingStrings.NoWifiError;
					ZNetworkManager.Instance.SetupQuietly();
					// The null check keeps a single listener subscribed even if the error repeats
					// before a connection arrives.
					if (null == networkConnectedDelegate)
					{
						networkConnectedDelegate = new ZNetworkManager.NetworkConnectedDelegate(HandleNetworkConnected);
						ZNetworkManager.OnNetworkConnected += networkConnectedDelegate;
					}
				}
				else
				{
					errorString = NowPlayingStrings.ServiceError;
					ZSystemSounds.Play(ValrolioStyles.BonkSound);
				}
			}
			else if( ZResultCode.Success != state.PlayerState.PlaybackError)
			{
				errorString = GetMediaErrorString(state.PlayerState.PlaybackError);
				ZSystemSounds.Play(ValrolioStyles.BonkSound);
			}
			else
			{
				// With no playback error, the channel's error code picks the message and no sound
				// plays.
				errorString = GetMediaErrorString(state.ChannelErrorCode);
			}
			
			Progress.DisplayMediaError(state, errorString);
		}
		
		public override ZString GetMediaErrorString(ZResultCode error)
		{
			// DeviceDisabled gets this product's own message; every other code falls back to the
			// base text.
			if (ZResultCode.DeviceDisabled == error)
			{
				return ValrolioNowPlayingStrings.DeviceDisabled;
			}
			return base.GetMediaErrorString(error);
		}
		
		public void HandleNetworkConnected(bool connected)
		{
			if(connected)
			{

			}
			// Unsubscribes after the first callback, whether or not it reported a connection.
			DisconnectNetworkDelegate();
		}
		
		private void DisconnectNetworkDelegate()
		{
			// Does nothing when no listener is pending; clearing the field lets DisplayMediaError
			// subscribe again later.
			if (null != networkConnectedDelegate)
			{
				ZNetworkManager.OnNetworkConnected -= networkConnectedDelegate;
				networkConnectedDelegate = null;
			}
		}

		#region EVENTS
		public class UpdateTuneStatusEvent : ZUniqueEvent
		{
			/// <summary>
			/// The event is due delay after the current animation time; for example, a delay of 500
			/// is due at Now + 500.
			/// </summary>
			public UpdateTuneStatusEvent( int delay )
				: base( ZAnimation.Now + delay )
			{
			}
		}
		#endregion
	}
}
