/*
 * Now-playing view for library video that sends playback status to a progress gizmo, hides the top
 * and bottom skins while playing, shows them otherwise, and reports errors. An unsupported video
 * format gets a single alert whose response leaves now playing. Other errors show a progress
 * message, and playback errors also play a sound and reset the seek-past-error timer.
 */
using System;
using System.Collections;
using Valrolio.Gizmos;
using Products.Gizmos;
using Products.NowPlaying;
using ZAP.Graphics;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.MediaConductor;
using ZAP.MediaPlayer;
using ZAP.MediaProvider;
using ZAP.MediaUtils;
using ZAP.Sounds;
using ZAP.Utils;
using NowPlaying;

namespace Valrolio.NowPlaying
{
	public class ValrolioLibraryVideoView : LibraryVideoView
	{
		protected ProgressGizmo	Progress;
		
		protected Gizmo		SkinTop;
		protected Gizmo		SkinBottom;
		
		protected MessageAlertArgs	videoFormatErrorArgs;
		
		/// <summary>
		/// Duration of each skin transition, in the units ZTransition takes.
		/// </summary>
		public static readonly int transitionDuration = 300;
		
		public ValrolioLibraryVideoView()
			: base()
		{
			conductorModel = ZMediaConductorModel.Instance;
			
			Controller = new PlayerController();
			Controller.ConductorModel = conductorModel;
		}
		
		public override bool IsDrawerOpen()
		{
			return (false);
		}
		
		public override void DisplayMediaListStatusInfo(ZMediaConductorState state, UpdateType update)
		{
			Progress.DisplayMediaListStatusInfo(state, update);
		}
		
		public override void UpdatePlaymode(ZMediaPlayer.PlayMode mode, int playSpeed, DateTime time)
		{
			Progress.UpdatePlaymode(mode, playSpeed, time,PlayModeDisplayPlayLater);
			
			// The top skin moves by its own height and the bottom by the negative of its height,
			// so the two move in opposite directions; for example, a 40-high bottom skin moves by
			// -40.
			ZTransition transTop = new ZTransition (0, SkinTop.Height, transitionDuration, ZMotion.LINEAR);
			ZTransition transBottom = new ZTransition (0, -1 * SkinBottom.Height, transitionDuration, ZMotion.LINEAR);
			
			if (ZMediaPlayer.PlayMode.Play == mode)
			{
				transTop.Hide(SkinTop);
				transBottom.Hide(SkinBottom);
			}
			else
			{
				transTop.Show(SkinTop);
				transBottom.Show(SkinBottom);
			}
		}
		
		public bool DisplayPlaybackStats(ArrayList stats)
		{
			base.DisplayPlaybackStats(stats);
			return true;
		}
		
		public override void DisplayTuneStatus ( ZMediaConductorState state )
		{
			Progress.DisplayTuneStatus(state);
			if (SPTuneStatus.Failed == state.ChannelStatus ||
				ZResultCode.Success != state.PlayerState.PlaybackError)
			{
				DisplayMediaError( state );
			}
		}

		public override void DisplayMediaInfo( ZMediaConductorState state )
		{
			// The title is copied only when the playlist label and every link down to the title
			// exist; otherwise the label keeps its text.
			if (null != Playlist && 
				null != state.PlayerState.MediaObject &&
				null != state.PlayerState.MediaObject.MetaData &&
				null != state.PlayerState.MediaObject.MetaData.Title)
			{
				Playlist.Text = state.PlayerState.MediaObject.MetaData.Title;
			}
		}
		
		public override void DisplayMediaError( ZMediaConductorState state )
		{
			base.DisplayMediaError( state );
			
			// Special handling for weird error.
			if (ZResultCode.UNSUPPORTED_VIDEO_FORMAT == state.PlayerState.PlaybackError)
			{
				// A non-null args means the alert is already up, so repeated errors do not stack
				// alerts until the response clears it.
				if (null == videoFormatErrorArgs)
				{
					videoFormatErrorArgs = new MessageAlertArgs();
					videoFormatErrorArgs.Title = ValrolioNowPlayingStrings.UnsupportedVideoTitle;
					videoFormatErrorArgs.Message = ValrolioNowPlayingStrings.UnsupportedVideoMessage;
					videoFormatErrorArgs.AddOption(new AlertOption(ValrolioGizmoStrings.OK));
					videoFormatErrorArgs.OnResponse += HandleResponse;
					videoFormatErrorArgs.System = false;
	
					ZAlertManager.Instance.ShowAlert(videoFormatErrorArgs);
				}
				// Returns early, so this error shows no progress message and plays no sound.
				return;
			}
			
			ZString errorString;
			if( ZResultCode.Success != state.PlayerState.PlaybackError )
			{
				errorString = GetMediaErrorString(state.PlayerState.PlaybackError);
				// Only playback errors reset the timer with 5 * 1000 and play a bonk; channel
				// errors do neither.
				SeekPastErrorTimerReset (5 * 1000);
				ZSystemSounds.Play(ValrolioStyles.BonkSound);
			}
			else
			{
				errorString = GetMediaErrorString(state.ChannelErrorCode);
			}
			
			Progress.DisplayMediaError(state, errorString);
		}
		
		public void HandleResponse( ZAlertArgs args, ZAlertResult result )
		{
			// Only responses to this view's format alert go back; clearing the field allows a
			// later alert.
			if (args == videoFormatErrorArgs)
			{
				NowPlayingUtils.Instance.GoBack ();
				videoFormatErrorArgs = null;
			}
		}
	}
}
