/*
 * Shows the progress of a media conductor state: connecting, buffering, playing and error panels
 * that fade in and out, plus elapsed and expected times and two sliders. Callers push state
 * through DisplayMediaListStatusInfo, DisplayTuneStatus, DisplayBufferingPercent and
 * DisplayMediaError, and each records it in LastState. While apparated, the gizmo handles
 * UpdateTuneStatusEvent, which DisplayTuneStatus posts once buffering reaches 100%, and replays
 * DisplayTuneStatus with LastState to finish the change from buffering to playing. The child
 * fields are used without null checks except PlayPoint, so they must be set before these methods
 * run.
 */
using ZAP;
using ZAP.Core;
using ZAP.Graphics;
using ZAP.MediaConductor;
using ZAP.MediaPlayer;
using ZAP.MediaProvider;
using ZAP.Gizmos;
using NowPlaying;

namespace Valrolio.NowPlaying
{
	/// <summary>
	/// A gizmo for displaying media progress information
	/// </summary>
	public class ProgressGizmo : Gizmo, IZEventHandler
	{
		//Text and styles for various final states of mediaconductor
		protected Gizmo PlayInfo;
		protected Gizmo PlaySimpleInfo;
		protected Gizmo ConnectInfo;
		protected Gizmo BufferInfo;
		protected Gizmo ErrorInfo;
		protected AnimatingImageGizmo ConnectAnimation;
		protected AnimatingImageGizmo BufferAnimation;

		protected DisplayTimeGizmo LeftSongTime;
		protected DisplayTimeGizmo RightSongTime;
		protected DisplayTimeGizmo SimpleTime;
		
		protected SliderGizmo MediaProgress;
		protected SliderGizmo PlayPoint;
		protected TextGizmo SimplePlayText;
		protected ImageGizmo SimplePlayMeter;
		protected TextGizmo BufferText;
		protected TextGizmo ErrorText;
		
		//Should we show buffering statuses or connecting statuses?
		public bool DisplayBuffering = false;
		/// <summary>
		/// Records whether the 100% buffering step has been shown and its ending scheduled; it is
		/// cleared whenever buffering drops below 100.
		/// </summary>
		private bool buffering100Displayed = true;

		public ProgressGizmo()
		{}

		public override void Apparate()
		{
			base.Apparate();
			// Registration is paired with removal in Disapparate, so delayed tune-status events
			// reach this gizmo only while it is apparated.
			ZContext.Context.RegisterEventHandler((IZEventHandler)this, typeof(UpdateTuneStatusEvent));
		}
		
		public override void Disapparate()
		{
			ZContext.Context.UnregisterEventHandler((IZEventHandler)this, typeof(UpdateTuneStatusEvent));
			base.Disapparate();
		}

		/// <summary>
		/// Updates the read-only display of the current media state 
		/// </summary>
		public void DisplayMediaListStatusInfo(ZMediaConductorState state, UpdateType update)
		{
			// Reacts only to changes in position, duration or expected duration, or to a full
			// refresh.
			if ((state.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.MediaPosition) == ZMediaPlayerState.ChangedFlags.MediaPosition 
				|| (state.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.MediaDuration) == ZMediaPlayerState.ChangedFlags.MediaDuration 
				|| (state.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.ExpectedMediaDuration) == ZMediaPlayerState.ChangedFlags.ExpectedMediaDuration
				|| update == UpdateType.UpdateAll)
			{
				// An expected duration of 0 means the length is unknown, so only the simple
				// elapsed-time panel is shown.
				if (state.PlayerState.ExpectedMediaDurationInMs == 0)
				{
					PlayInfo.Visible = false;
					PlaySimpleInfo.Visible = true;

					//Show simple time display.
					int timeInSeconds = state.PlayerState.MediaPositionInMs / 1000;
					SimpleTime.SetTime(timeInSeconds);
				}
				else
				{
					PlaySimpleInfo.Visible = false;
					PlayInfo.Visible = true;

					//Track the elapsed time.
					if ((state.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.MediaPosition) == ZMediaPlayerState.ChangedFlags.MediaPosition || update == UpdateType.UpdateAll)
					{
						int elapsed = state.PlayerState.MediaPositionInMs / 1000;
						LeftSongTime.SetTime(elapsed);

						ZAnimation anim = ZAnimation.NONE;
						// The sliders glide for one second, matching a one-second position step.
						// They jump instantly at 0 s, on a full refresh and after a backward seek.
						if (elapsed > 0 && update != UpdateType.UpdateAll && (state.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.BackwardSeek) != ZMediaPlayerState.ChangedFlags.BackwardSeek)
							anim = new ZAnimation(1000, ZMotion.LINEAR);

						PlayPoint.SetNumber(elapsed, anim);
						MediaProgress.SetNumber(elapsed, anim);
					}

					//Couldn't get a reliable ExpectedMediaDuration - expand the actual duration
					if ((state.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.MediaDuration) == ZMediaPlayerState.ChangedFlags.MediaDuration || update == UpdateType.UpdateAll)
					{
						// Example: expected 180 s and actual 200 s raise NumberMax to 200. When
						// the expected duration also changed in the same update, the block below
						// runs afterwards and sets NumberMax back to 180.
						int duration = state.PlayerState.MediaDurationInMs / 1000;
						int expected = state.PlayerState.ExpectedMediaDurationInMs / 1000;
						if (duration > expected)
							MediaProgress.NumberMax = duration;
					}

					//Apply the expected duration
					if ((state.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.ExpectedMediaDuration) == ZMediaPlayerState.ChangedFlags.ExpectedMediaDuration || update == UpdateType.UpdateAll)
					{
						int expected = state.PlayerState.ExpectedMediaDurationInMs / 1000;
						RightSongTime.SetTime(expected);
						RightSongTime.Visible = true;
						MediaProgress.NumberMax = expected;
						PlayPoint.NumberMax = expected;
					}
				}
			}
			
			LastState = state;
		}
		
		public void UpdatePlaymode(ZMediaPlayer.PlayMode mode, int playSpeed, System.DateTime time, bool playModeDisplayPlayLater) 
		{
			// Only PlayPoint is null-checked; modes not listed, and Play with
			// playModeDisplayPlayLater set, leave the display unchanged.
			if (PlayPoint != null)
			{
				switch (mode)
				{
					case ZMediaPlayer.PlayMode.Play:
						if (!playModeDisplayPlayLater)
						{
							PlayPoint.TickImage = ValrolioNowPlayingStyles.PlayPointPlay;
							SimplePlayMeter.Image = ValrolioNowPlayingStyles.PlayPointPlay;
							SimplePlayText.Text = new ZString("Playing");   
						}
						break;
					case ZMediaPlayer.PlayMode.Pause:
					case ZMediaPlayer.PlayMode.Stop:
						PlayPoint.TickImage = ValrolioNowPlayingStyles.PlayPointPause;
						SimplePlayMeter.Image = ValrolioNowPlayingStyles.PlayPointPause;
						SimplePlayText.Text = new ZString("Paused");
						break;
					case ZMediaPlayer.PlayMode.FastForward:
						PlayPoint.TickImage = ValrolioNowPlayingStyles.PlayPointFF;
						SimplePlayMeter.Image = ValrolioNowPlayingStyles.PlayPointFF;
						SimplePlayText.Text = new ZString("Playing");
						break;
					case ZMediaPlayer.PlayMode.Reverse:
						PlayPoint.TickImage = ValrolioNowPlayingStyles.PlayPointRW;
						SimplePlayMeter.Image = ValrolioNowPlayingStyles.PlayPointRW;
						SimplePlayText.Text = new ZString("Playing");
						break;
				}
			}
		}

		#region Tune Status (display state of conductor status)
		/// <summary>
		/// Delay in milliseconds before the tune status is shown again once buffering has reached 100%.
		/// </summary>
		private int UpdateTuneStatusDelay = 500;

		/// <summary>
		/// Sets transparency and final animation status from connecting to buffering to playing
		/// </summary>
		public void DisplayTuneStatus(ZMediaConductorState state)
		{
			// Every fade in this method takes 333 ms.
			ZAnimation fadeIn = new ZAnimation(333, ZMotion.EASE_IN);
			ZAnimation fadeOut = new ZAnimation(333, ZMotion.EASE_OUT);
			
			// Statuses other than Connecting, or Successful with no playback error, change no
			// panel; only LastState is recorded.
			if (state.ChannelStatus == SPTuneStatus.Connecting)
			{
				ConnectInfo.SetTransparency(255, fadeIn);
				ConnectAnimation.Start();
				
				BufferInfo.SetTransparency(0, fadeOut);
				ErrorInfo.SetTransparency(0, fadeOut);
				PlayInfo.SetTransparency(0, fadeOut);
				PlaySimpleInfo.SetTransparency(0, fadeOut);
			}
			else if (state.ChannelStatus == SPTuneStatus.Successful && state.PlayerState.PlaybackError == ZResultCode.OK)
			{
				ConnectInfo.SetTransparency(0, fadeOut);
				ConnectAnimation.Stop();
				ErrorInfo.SetTransparency(0, fadeOut);
				
				if (DisplayBuffering)
				{
					// Example: 40% clears the flag and shows the buffer panel. At 100% the flag is
					// still clear, so the panel stays, an event is posted 500 ms ahead, the flag
					// is set and both animations stop. When the event replays this method at 100%,
					// the else branch fades the play panels in.
					if (state.PlayerState.BufferingPercent < 100 || !buffering100Displayed)
					{
						//buffer up to 100%
						BufferInfo.SetTransparency(255, fadeIn);
						PlayInfo.SetTransparency(0, fadeOut);
						PlaySimpleInfo.SetTransparency(0, fadeOut);
						
						// A running animation is left running rather than restarted.
						if (!BufferAnimation.Animating)
							BufferAnimation.Start();

						if (state.PlayerState.BufferingPercent < 100)
						{
							buffering100Displayed = false;
						}
						else 
						{
							//schedule the ending
							ZContext.Context.PostEvent(new UpdateTuneStatusEvent(UpdateTuneStatusDelay));
							buffering100Displayed = true;
							ConnectAnimation.Stop();
							BufferAnimation.Stop();
						}
						
						// Refreshes the percentage text when this update did not change the
						// percentage; DisplayBufferingPercent may call back into this method.
						if ((state.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.BufferingPercent) != ZMediaPlayerState.ChangedFlags.BufferingPercent)
							DisplayBufferingPercent(state);
					}
					else
					{
						BufferInfo.SetTransparency(0, fadeOut);
						PlayInfo.SetTransparency(255, fadeIn);
						PlaySimpleInfo.SetTransparency(255, fadeIn);
					}
				}
				else
				{
					BufferInfo.SetTransparency(0, fadeOut);
					PlayInfo.SetTransparency(255, fadeIn);
					PlaySimpleInfo.SetTransparency(255, fadeIn);
				}
			}
			
			LastState = state;
		}
		
		public class UpdateTuneStatusEvent : ZUniqueEvent
		{
			/// <summary>
			/// The event is due at the current animation clock plus the delay in milliseconds.
			/// </summary>
			public UpdateTuneStatusEvent(int delay) : base(ZAnimation.Now + delay) {}
		}

		/// <summary>
		/// Points the buffer to the latest buffering percentage indicated.
		/// </summary>
		public void DisplayBufferingPercent(ZMediaConductorState state)
		{
			// The first call keeps BufferText's initial text as the format template, so later
			// calls format from the template rather than from already-formatted text.
			if (bufferFormat == null)
			{
				bufferFormat = BufferText.Text;
			}
			BufferText.Text = ZI18N.FormatPosition(bufferFormat, new ZString(state.PlayerState.BufferingPercent));
			// The panels are re-evaluated when the buffer panel is fully transparent or buffering
			// has finished.
			if (BufferInfo.Transparency == 0 || state.PlayerState.BufferingPercent == 100)
				DisplayTuneStatus(state);
			
			LastState = state;
		}

		public void DisplayMediaError(ZMediaConductorState state, ZString errorMessage)
		{
			ZAnimation fadeIn = new ZAnimation(333, ZMotion.EASE_IN);
			ZAnimation fadeOut = new ZAnimation(333, ZMotion.EASE_OUT);
			
			// An error hides every other panel before the error text is shown.
			ConnectInfo.SetTransparency(0, fadeOut);
			BufferInfo.SetTransparency(0, fadeOut);
			PlayInfo.SetTransparency(0, fadeOut);
			PlaySimpleInfo.SetTransparency(0, fadeOut);

			ErrorInfo.SetTransparency(255, fadeIn);
			ErrorText.Text = errorMessage;

			LastState = state;
		}
		#endregion

		#region IZEventHandler members
		public bool HandleEvent(ZEvent evt)
		{
			if (evt is UpdateTuneStatusEvent)
			{
				// Replays the tune status with the most recent state from any Display method;
				// returning true marks the event as handled.
				DisplayTuneStatus(LastState);
				return true;
			}
			return false;
		}

		ZString IZEventHandler.Name
		{
			get { return base.Name; }
		}
		#endregion

		#region private stuff:
		/// <summary>
		/// Shared by every Display method and read by HandleEvent.
		/// </summary>
		private ZMediaConductorState LastState;
		
		private ZString bufferFormat;
		#endregion
	}
}
