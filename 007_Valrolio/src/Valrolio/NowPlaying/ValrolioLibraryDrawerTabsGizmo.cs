/*
 * Drawer tabs for library audio: only the left tab is shown. Its drawer offers rating, a nested
 * shuffle and repeat submenu, removal of the current item and a back action.
 */
using Valrolio.Gizmos;
using Products.NowPlaying;
using ZAP.Gizmos;
using ZAP.MediaUtils;
using ZAP.MediaLibrary;
using ZAP.Core;
using ZAP.Sounds;


namespace Valrolio.NowPlaying
{
	public class ValrolioLibraryDrawerTabsGizmo : ValrolioNowPlayingDrawerTabsGizmo
	{
		public ValrolioLibraryDrawerTabsGizmo()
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
				
				// The submenu holds the two toggle entries, each reading its current state from
				// the shared conductor when it is built.
				DrawerOption shuffleRepeatOption = new DrawerOption(ValrolioNowPlayingStrings.ChangeShuffleRepeat, ValrolioNowPlayingStrings.ShuffleRepeatDrawerLabel);
				shuffleRepeatOption.AddOption( new ShuffleDrawerOption() );
				shuffleRepeatOption.AddOption( new RepeatDrawerOption() );
				args.AddOption(shuffleRepeatOption);
				
				args.AddOption(new DrawerOption(ValrolioNowPlayingStrings.RemoveSong, HandleRemoveAction, null));
				args.AddOption(new DrawerOption(ValrolioNowPlayingStrings.BackSong, HandleGoBackAction, null));
			}
		}
		
		public void HandleRemoveAction( object ignore )
		{
			ZMediaObject mediaObject;
			// Deletes the root media object asynchronously; when there is none, a bonk sound
			// plays.
			if (GetRootMediaObject(out mediaObject))
				ZMediaLibrary.Instance.DeleteMediaObjectAsync(mediaObject);
			else 
				ZSystemSounds.Play(ZSounds.bonk);
		}
	}
}
