/*
 * Drawer tabs for streamed media: only the left tab is shown. Its drawer offers rating, a favorite
 * toggle for buffered media, and a back action whose label depends on the media type.
 */
using Valrolio.Gizmos;
using ZAP.BufferedMedia;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.MediaProvider;
using ZAP.MediaUtils;
using ZAP.Sounds;

namespace Valrolio.NowPlaying
{
	public class ValrolioLaunchCastDrawerTabsGizmo : ValrolioNowPlayingDrawerTabsGizmo
	{
		public ValrolioLaunchCastDrawerTabsGizmo()
			: base ()
		{
		}
		
		public override bool ShouldShowDrawerTab(int i)
		{
			return (DrawerTabsGizmo.TAB_LEFT == i);
		}
		
		protected override void ConfigureArgsForDrawer( DrawerAlertArgs args )
		{
			if (DrawerTabsGizmo.TAB_LEFT == args.WhichDrawer)
			{
				AddRatingDrawerOption(args);
				
				ZString backLabel;
				ZMediaObject mediaObject;
				// Buffered media gets the go-back label and a favorite toggle; anything else,
				// including having no media object, gets the song-back label.
				if (GetMediaObject(out mediaObject) && mediaObject is ZBufferedMediaObject)
				{
					backLabel = ValrolioNowPlayingStrings.GoBack;
					AddFavoriteChannelDrawerOption(args);
				}
				else
				{
					backLabel = ValrolioNowPlayingStrings.BackSong;
				}
				
				args.AddOption(new DrawerOption(backLabel, HandleGoBackAction, null));
			}
		}
		
		private void AddFavoriteChannelDrawerOption( DrawerAlertArgs args )
		{
			ZString favoriteLabel = ValrolioNowPlayingStrings.AddFavorite;
			ZChannel channel;
			// The label reads remove only when a channel exists and Preferred is exactly 1; any
			// other value shows add.
			if (GetChannel(out channel) && 1 == channel.Preferred)
			{
				favoriteLabel = ValrolioNowPlayingStrings.RemoveFavorite;
			}
			
			args.AddOption(new DrawerOption(favoriteLabel, HandleToggleFavoriteAction, null));
		}
		
		public void HandleToggleFavoriteAction( object ignore )
		{
			ZChannel channel;
			if (GetChannel(out channel))
			{
				// Any nonzero Preferred becomes 0 and 0 becomes 1, so a value of 2 toggles to 0;
				// with no channel a bonk sound plays instead.
				if (0 != channel.Preferred)
					channel.Preferred = 0;
				else
					channel.Preferred = 1;
			}
			else
			{
				ZSystemSounds.Play(ValrolioStyles.BonkSound);
			}
		}
	}
}
