/*
 * Base for now-playing drawer tabs: it becomes the drawer provider when apparated, rechecks tab
 * visibility on each sync or update, and builds drawer args through the subclass hook. While a
 * drawer's args are out, auto-advance at media-object boundaries is off, and any response to the
 * drawer turns it back on.
 */
using Valrolio.Gizmos;
using Products.NowPlaying;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.MediaConductor;
using ZAP.MediaPlayer;
using ZAP.MediaUtils;
using ZAP.Utils;

namespace Valrolio.NowPlaying
{
	public abstract class ValrolioNowPlayingDrawerTabsGizmo : NowPlayingGizmo, IDrawerProvider
	{	
		public abstract bool ShouldShowDrawerTab(int i);
		protected abstract void ConfigureArgsForDrawer( DrawerAlertArgs args );
		
		private DrawerTabsGizmo drawerTabs;
		
		public ValrolioNowPlayingDrawerTabsGizmo() : base(ZMediaConductorModel.Instance)
		{
					this.PlayerStateChangedFlags = ZMediaPlayerState.ChangedFlags.MediaObject;
		}
		
		public DrawerTabsGizmo DrawerTabs
		{
			get { return drawerTabs; }
			set { drawerTabs = value; }
		}

		public override void Apparate()
		{
			base.Apparate();
			// DrawerTabs must be assigned before Apparate, or this line throws a null reference.
			DrawerTabs.DrawerProvider = this;
		}

		public override void SyncToState()
		{
			DrawerTabsGizmo.CheckVisibilityOfOptionDrawerTabs(this, drawerTabs);
		}
		
		public override void UpdateToState()
		{
			DrawerTabsGizmo.CheckVisibilityOfOptionDrawerTabs(this, drawerTabs);
		}
		
		public DrawerAlertArgs GetDrawerAlertArgs( int i )
		{
			ValrolioDrawerAlertArgs args = new ValrolioDrawerAlertArgs( i );
			
			ConfigureArgsForDrawer(args);

			// This runs after the subclass has filled the options and before the args are handed
			// out; auto-advance stays off until HandleDrawerResponse runs.
			ZMediaConductorModel.Instance.AutoAdvanceOnZMediaObjectBoundary = false;
			
			args.OnResponse += HandleDrawerResponse;
			return args;
		}
		
		protected void AddRatingDrawerOption(DrawerAlertArgs args)
		{
			ZMetaData metaData;
			// A rating entry is added only when metadata is available.
			if (GetMetaData(out metaData))
				DrawerOptionHelper.Instance.AddRatingDrawerOption(args, metaData);
		}
		
		protected void FillOptionsForOBLAVANDrawer(DrawerAlertArgs args, ZString sourceCodePrefix)
		{
			ZMediaObject mediaObject;
			if (GetMediaObject(out mediaObject))
				DrawerOptionHelper.Instance.FillOptionsForOBLAVANDrawer(args, mediaObject, sourceCodePrefix);
		}
				
		public void HandleDrawerResponse( ZAlertArgs args, ZAlertResult result )
		{
			ZMediaConductorModel.Instance.AutoAdvanceOnZMediaObjectBoundary = true;
		}

		public void HandleGoBackAction( object ignore )
		{
			NowPlayingUtils.Instance.GoBack();
		}
	}
}
