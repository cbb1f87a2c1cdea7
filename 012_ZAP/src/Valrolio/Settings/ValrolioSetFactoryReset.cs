/*
 * Confirmation node for a full reset through the native NZAP_ResetAllDefaults call. The call runs
 * under a raised dim timeout and a modal please-wait overlay. Choosing No, or choosing Yes while
 * the UI monkey is live, only pops the page.
 */
using System.Runtime.InteropServices;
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
using ZAP.Location;

namespace Valrolio.Settings
{
	public class ValrolioSetFactoryReset : SettingsNodeBoolCautiousWS
	{
	    /// <summary>
	    /// "__Internal" binds the entry point to a symbol linked into the app's own binary, not to
	    /// a separate library.
	    /// </summary>
	    [DllImport("__Internal", EntryPoint="NZAP_ResetAllDefaults",CharSet=System.Runtime.InteropServices.CharSet.Ansi)]
	    private static extern void NZAP_ResetAllDefaults();
	
		public ValrolioSetFactoryReset()
		{
			Choices.Bracket( IndexTrueOnYes ).Label = "Yes, reset & erase";
			Choices.Bracket( IndexFalseOffNo ).Label = "No, don’t reset";
		}
		
		public override bool Enabled
		{
			get{ return false; }
			set{
				
				// With the monkey live, a true value falls through to the else branch and pops the
				// page.
				if( value && ! ZUIMonkey.Instance.Live) {
					PowerManagement.Instance.PushBacklightDimTimeout( 1000*60*60 );
					
					ValrolioPleaseWaitOverlayArgs args = new ValrolioPleaseWaitOverlayArgs();
					args.Message = "Erasing...";
					args.System = true;
					args.Modal = true;
					ZAlertManager.Instance.ShowAlert( args );
					
					// Runs synchronously, so the overlay is dismissed as soon as the native call
					// returns.
					NZAP_ResetAllDefaults();

					ZAlertManager.Instance.DismissAlert( args, ZAlertResult.Cancel );

					PowerManagement.Instance.PopBacklightDimTimeout();
				}
				else {
					ValrolioSettingsNavigation.Instance.PageStack.Pop();
				}
			}
		}
		
		public override ZString Status
		{
			get{ return ValrolioSettingsStrings.FactoryResetStatus; }
		}
		
	}
}
