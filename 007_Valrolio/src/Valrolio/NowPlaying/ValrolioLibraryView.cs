/*
 * Now-playing view for library audio that relays playback status to a progress gizmo, shows the
 * playlist name from the conductor options, and converts errors into a progress message.
 */
using System;
using System.Collections;
using Valrolio.Gizmos;
using Products.Gizmos;
using Products.NowPlaying;
using NowPlaying;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.MediaConductor;
using ZAP.MediaProvider;
using ZAP.MediaUtils;
using ZAP.Sounds;
using ZAP.Utils;
using ZAP.Core;
using ZAP.Device;

namespace Valrolio.NowPlaying
{
	public class ValrolioLibraryView : LibraryView
	{
		protected ProgressGizmo	Progress;

		public ValrolioLibraryView()
		{
			// The view and its controller share the single conductor model instance.
			conductorModel = ZMediaConductorModel.Instance;
			
			Controller = new PlayerController();
			Controller.ConductorModel = conductorModel;
		}
		
		public override void DisplayMediaListStatusInfo( ZMediaConductorState state, UpdateType update)
		{
			Progress.DisplayMediaListStatusInfo(state, update);
		}
			
		public override void UpdatePlaymode(ZAP.MediaPlayer.ZMediaPlayer.PlayMode mode, int playSpeed, DateTime time)
		{
			Progress.UpdatePlaymode(mode, playSpeed, time,PlayModeDisplayPlayLater);
		}
		
		public bool DisplayPlaybackStats(ArrayList stats)
		{
			base.DisplayPlaybackStats(stats);
			return true;
		}
		
		public override void DisplayTuneStatus ( ZMediaConductorState state )
		{
			Progress.DisplayTuneStatus(state);
			// A channel failure or any playback error triggers the error display; unlike the
			// streaming view, a lost connection alone does not.
			if (SPTuneStatus.Failed == state.ChannelStatus ||
				ZResultCode.Success != state.PlayerState.PlaybackError)
			{
				DisplayMediaError( state );
			}
		}
		
		public override void DisplayMediaInfo( ZMediaConductorState state )
		{
			base.DisplayMediaInfo(state);
			
			// Set the playlist name for library views.
			var conductorOptions = state.Options as INowPlayingConductorOptions;
			// Only options that implement the now-playing interface carry a playlist name; other
			// options leave the label untouched.
			if(conductorOptions != null)
			{
				Playlist.Text = conductorOptions.PlaylistName;
			}
		}
		
		public override void DisplayMediaError( ZMediaConductorState state )
		{
			base.DisplayMediaError( state );
			
			if (ZResultCode.Success != state.PlayerState.PlaybackError)
			{
				SeekPastErrorTimerReset (5 * 1000);
			}
			
			ZString errorString;
			// Playback errors use the player's code and play a bonk; otherwise the channel error
			// code picks the text and no sound plays.
			if( ZResultCode.Success != state.PlayerState.PlaybackError )
			{
				errorString = GetMediaErrorString(state.PlayerState.PlaybackError);
				SeekPastErrorTimerReset (5 * 1000);
				ZSystemSounds.Play(ValrolioStyles.BonkSound);
			}
			else
			{
				errorString = GetMediaErrorString(state.ChannelErrorCode);
			}
			
			Progress.DisplayMediaError(state, errorString);
		}
	}
}
