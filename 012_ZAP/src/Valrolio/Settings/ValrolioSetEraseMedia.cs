/*
 * Confirmation node for erasing media. Choosing Yes raises the backlight dim timeout, resets
 * library playback, shows a modal system please-wait overlay and deletes all media. It then
 * cancels downloads, dismisses the overlay and restores the timeout. Choosing No pops the settings
 * page.
 */
using Valrolio.Toolbox;
using Valrolio.Gizmos;
using Products.Settings;
using ZAP.AudioIOManager;
using ZAP.Core;
using ZAP.Device;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Network;
using ZAP.Sounds;
using ZAP.Utils;
using ZAP.MediaUtils;
using ZAP.MediaConductor;
using Valrolio.MediaConductor;
using ZAP.Download;


namespace Valrolio.Settings
{
	public class ValrolioSetEraseMedia : SettingsNodeBoolCautiousWS
	{
		public ValrolioSetEraseMedia()
		{
			Choices.Bracket( IndexTrueOnYes ).Label = "Yes, erase media";
			Choices.Bracket( IndexFalseOffNo ).Label = "No, don’t erase media";
		}
		
		public override bool Enabled
		{
			// Always reads false, so the node never shows as chosen and every Yes runs the erase
			// again.
			get{ return false; }
			set{
				
				if( value ){
					PowerManagement.Instance.PushBacklightDimTimeout( 1000*60*60 );

					// The conductor is reset only when it is playing the library, and before any
					// media is deleted.
					if( ValrolioMediaConductor.ValrolioInstance.PlayingLibrary() ) {
						ValrolioMediaConductor.ValrolioInstance.Reset();
					}
					
					// Reset Media 
					ValrolioPleaseWaitOverlayArgs args = new ValrolioPleaseWaitOverlayArgs();
					args.Message = "Erasing...";
					args.System = true;
					args.Modal = true;
					ZAlertManager.Instance.ShowAlert( args );

					// Deletion is skipped while the UI monkey is live, but downloads are still
					// cancelled and the overlay still shown.
					if( ! ZUIMonkey.Instance.Live ) {
						ZMediaManager.Instance.DeleteAllMedia();
					}
					
					// Reset Downloads
					ZDownloadManager.Instance.CancelAll();
					
					ZAlertManager.Instance.DismissAlert( args, ZAlertResult.Cancel );
					
					// Balances the push above, and must stay paired with it.
					PowerManagement.Instance.PopBacklightDimTimeout();
				}
				else {
					ValrolioSettingsNavigation.Instance.PageStack.Pop();
				}
			}
		}

		public override ZString Status
		{
			get{ return ValrolioSettingsStrings.EraseMediaStatus; }
		}

	}
}
