/*
 * Now-playing entry point that maps each conductor skin key to its view object on the player and
 * hands out the shared conductor model instead of a new one.
 */
using Valrolio.Toolbox;
using NowPlaying;
using Products.NowPlaying;
using ZAP.MediaConductor;

namespace Valrolio.NowPlaying
{
	public class ValrolioNowPlaying : NowPlayingBase
	{	
		public ValrolioNowPlaying()
		{
		}
		
		public override void AddPlayerViews(PlayerGizmo player)
		{
			// Each assignment replaces whatever the table held for that key.
			player.viewTable[ValrolioMediaConductorOptions.LibrarySkin] = new PELVAVEL.ValrolioLibrarySkin();
			player.viewTable[ValrolioMediaConductorOptions.InternetSkin] = new PELVAVEL.ValrolioLaunchCastSkin();
			player.viewTable[ValrolioMediaConductorOptions.VideoSkin] = new PELVAVEL.ValrolioLibraryVideoSkin();
			player.viewTable[ValrolioMediaConductorOptions.GenericSkin] = new PELVAVEL.ValrolioGenericSkin();
		}

		public override ZMediaConductorModel NewConductorModel()
		{
			return ZMediaConductorModel.Instance;
		}
	}
}
