/*
 * Confirmation node that restores settings to their defaults. Choosing Yes raises the dim timeout
 * and shows a modal overlay. Unless the UI monkey is live, it resets tone controls, notifications,
 * speaker, messenger, community and storage policies, media playback, Wi-Fi, power and volume. The
 * overlay is dismissed and the timeout popped in either case; choosing No pops the page.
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
	public class ValrolioSetResetSettings : SettingsNodeBoolCautiousWS
	{
		public ValrolioSetResetSettings()
		{
			
			Choices.Bracket( IndexTrueOnYes ).Label = "Yes, reset settings";
			Choices.Bracket( IndexFalseOffNo ).Label = "No, don’t reset settings";
		}
		
		public override bool Enabled
		{
			// Always reads false, so the node never shows as chosen and every Yes runs the reset
			// again.
			get{ return false; }
			set{

				if( value ) {
					PowerManagement.Instance.PushBacklightDimTimeout( 1000*60*60 );
					
					ValrolioPleaseWaitOverlayArgs args = new ValrolioPleaseWaitOverlayArgs();
					args.Message = "Resetting...";
					args.System = true;
					args.Modal = true;
					ZAlertManager.Instance.ShowAlert( args );
					
					// While the monkey is live, only the overlay and timeout steps run and no
					// setting changes.
					if( ! ZUIMonkey.Instance.Live )
					{
						ZRegistry zr = ZRegistry.Instance;
						
						// Reset Tone Controls
						ZLogicalAudioOutput o = ZAudioIO.Instance.DefaultLogicalAudioOutput;
						// Takes the first preset as the default, so AllEqualizerPresets must not
						// be empty; the registry mode is zeroed alongside it.
						o.EqualizerPreset = o.AllEqualizerPresets[ 0 ];
						zr.SetInt( "OBLAVAN.EqualizerMode",0 );
						

						// Reset Notifications
						ZSystemSounds.RestoreDefaults();

						
						// Reset Speaker
						ZSpeaker speaker = ZDevice.Device.Speaker;
						speaker.SetDefaults();
							
						// Reset Messenger
						zr.SetInitial( "OBLAVAN.MsgAutoSignIn" );
						
						// Reset Community
						MessengerPolicy.Instance.SetDefaults();
						
						// Reset Storage
						ValrolioStoragePolicy.Instance.SetDefaults();

						// Reset Media Playback
						ZMediaConductorModel.Instance.SetDefaults();
						
						// Reset WiFi
						ZWiFi.Instance.FlightMode = false;
						// Flight mode is switched off first, then the registry entries matched by
						// "wifi.*" are deleted.
						zr.Delete( "wifi.*" );
						
						// Reset Power
						PowerManagement.Instance.SetDefaults();
						
						// Reset Volume 
                        ZVolume.SetInitial();

					}

					// Dismissed on the same call that showed it, after every reset step has
					// returned.
					ZAlertManager.Instance.DismissAlert( args, ZAlertResult.Cancel );

					// Balances the push above whether or not the reset steps ran.
					PowerManagement.Instance.PopBacklightDimTimeout();
					
				}
				else {
					ValrolioSettingsNavigation.Instance.PageStack.Pop();
				}
			}
		}
		
		public override ZString Status
		{
			get{ return ValrolioSettingsStrings.ResetSettingsStatus; }
		}
		
	}
}
