/*
 * Now-playing view that adds a service logo to the inherited display, loading its image from the
 * current media provider's logo address.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.MediaConductor;

namespace Valrolio.NowPlaying
{
	public class ValrolioGenericView : ValrolioLaunchCastView
	{
		protected ImageCacheGizmo ServiceLogoImage;

		public ValrolioGenericView()
		{
		}

		public override void DisplayMediaInfo( ZMediaConductorState state )
		{
			base.DisplayMediaInfo(state);
			ServiceLogoImage.URL = (ZString)state.MediaProvider.NowPlayingLogoURI();
		}
	}
}
