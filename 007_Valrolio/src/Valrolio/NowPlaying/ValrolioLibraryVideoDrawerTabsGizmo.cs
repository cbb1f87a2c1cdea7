/*
 * Drawer tabs for library video: only the left tab is shown, and it holds a remove-video entry and
 * a back entry.
 */
using Valrolio.Gizmos;
using ZAP.Gizmos;
using ZAP.MediaUtils;
using ZAP.MediaLibrary;
using ZAP.Core;
using ZAP.Sounds;

namespace Valrolio.NowPlaying
{
	public class ValrolioLibraryVideoDrawerTabsGizmo : ValrolioNowPlayingDrawerTabsGizmo
	{
		public ValrolioLibraryVideoDrawerTabsGizmo()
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
				args.AddOption(new DrawerOption(ValrolioNowPlayingStrings.RemoveVideo, HandleRemoveVideo, null));
				args.AddOption(new DrawerOption(ValrolioNowPlayingStrings.BackVideo, HandleGoBackAction, null));
			}
		}
		
		public void HandleRemoveVideo( object ignore )
		{
			ZMediaObject mediaObject;
			// Deletes the current media object directly rather than its root; when there is none,
			// a bonk sound plays.
			if (GetMediaObject(out mediaObject))
				mediaObject.Delete();
			else 
				ZSystemSounds.Play(ZSounds.bonk);
		}
	}
}
