/*
 * Listens for partner-service-unavailable and login events and turns each into a system alert
 * whose buttons complete or cancel that event. The constructor calls Start, which registers this
 * handler and requests both event types; Stop undoes that, and Dispose and the finalizer both
 * route to Stop. For a login event, choosing to sign in opens a second credentials alert, and the
 * pending event and that alert's args are kept in fields until its response arrives. The response
 * copies the typed values into the event by list position before completing it.
 */
using System;
using Gizmo = ZAP.Gizmos.Gizmo;
using ZString = ZAP.Core.ZString;
using ZStrings = ZAP.Core.ZStrings;
using ZAlertArgs = ZAP.Utils.ZAlertArgs;
using ZAlertResult = ZAP.Utils.ZAlertResult;
using IZEventHandler = ZAP.Core.IZEventHandler;
using ZEvent = ZAP.Core.ZEvent;
using ZEventDistributor = ZAP.Core.ZEventDistributor;
using ZContext = ZAP.Core.ZContext;
using ZUIEvent = ZAP.Core.ZUIEvent;
using ZResponseEvent = ZAP.Core.ZResponseEvent;
using ZPartnerServiceUnavailableEvent = ZAP.Service.ZPartnerServiceUnavailableEvent;
using ZLoginEvent = ZAP.Service.ZLoginEvent;
using MessageAlertArgs = Products.Gizmos.MessageAlertArgs;
using NetworkCredentialsAlertArgs = Products.Gizmos.NetworkCredentialsAlertArgs;
using ZView = ZAP.Graphics.ZView;
using ZAlertOption = Products.Gizmos.AlertOption;
using ZAlertManager = ZAP.Utils.ZAlertManager;
using ZNetworkCredentialInput = ZAP.Network.ZNetworkCredentialInput;
using ZNetworkManager = ZAP.Network.ZNetworkManager;

namespace UIManager
{
	public class ServiceLoginListener : IZEventHandler, IDisposable
	{
		#region Globals & Constants
		/// <summary>
		/// The login event whose credentials prompt is open; set in PromptForServiceCredentials and
		/// cleared in HandleAlertResponse.
		/// </summary>
		private ZLoginEvent pendingLoginEvent = null;
		/// <summary>
		/// Non-null while a credentials prompt is showing, which blocks further prompts;
		/// HandleAlertResponse also compares against it by reference to recognise its own alert.
		/// </summary>
		private NetworkCredentialsAlertArgs networkCredentialsArgs = null;
		#endregion

		/// <summary>
		/// Starts true so that the Start call in the constructor registers; the flag lets Start and
		/// Stop run repeatedly with only the first call of each taking effect.
		/// </summary>
		private bool stopped = true;

		public ServiceLoginListener() : base()
		{
			Start();
		}

		public ZString Name
		{
			get 
			{
				return null;
			}
		}

		/// <summary>
		/// Compared with the login realm to choose which sign-up URL goes into the first-time
		/// sign-in message.
		/// </summary>
		private readonly static ZString sYahoo = (ZString)"Yahoo";

		/// <summary>
		/// Runs Stop through Dispose, which does nothing if the listener is already stopped.
		/// </summary>
		~ServiceLoginListener()
		{
			Dispose();
		}

		public void Start()
		{
			if ( stopped )
			{
				stopped = false;

				ZContext.Context.RegisterEventHandler(this, typeof(ZPartnerServiceUnavailableEvent));
				ZEventDistributor.Instance.RequestEvent(typeof(ZPartnerServiceUnavailableEvent));

				ZContext.Context.RegisterEventHandler(this, typeof(ZLoginEvent));
				ZEventDistributor.Instance.RequestEvent(typeof(ZLoginEvent));
			}
		}

		public void Stop()
		{
			if ( !stopped )
			{
				stopped = true;

				ZContext.Context.UnregisterEventHandler(this, typeof(ZPartnerServiceUnavailableEvent));
				ZEventDistributor.Instance.UnrequestEvent(typeof(ZPartnerServiceUnavailableEvent));
				
				ZContext.Context.UnregisterEventHandler(this, typeof(ZLoginEvent));
				ZEventDistributor.Instance.UnrequestEvent(typeof(ZLoginEvent));
			}
		}

		/// <summary>
		/// Returns true only for a login event; the unavailable event and any other type return
		/// false.
		/// </summary>
		public virtual bool HandleEvent(ZEvent evt)
		{
			ZPartnerServiceUnavailableEvent psue = evt as ZPartnerServiceUnavailableEvent;
			if ( psue != null )
			{
				ShowServiceUnavailableAlert(psue);
				return false;
			}

			ZLoginEvent le = evt as ZLoginEvent;
			if ( le != null )
			{
				ShowServiceCredentialsAlert(le);
				return true;
			}

			return false;
		}

		private void ShowServiceUnavailableAlert(ZPartnerServiceUnavailableEvent psue)
		{
			MessageAlertArgs args = new MessageAlertArgs();
			args.Title = ZString.Format(ServiceRequestStrings.ServiceUnavailableTitleFormat, psue.Realm);
			args.Message = ZString.Format(ServiceRequestStrings.ServiceUnavailableMessageFormat, psue.Realm);

			// Go Back cancels the event, while Try Again completes it; Try Again is also set as
			// the alert's cancel option.
			args.AddOption(new ZAlertOption(ServiceRequestStrings.GoBack, new ZAlertOption.ActionDelegate(CancelServiceUnavailableAlert), psue));

			args.CancelOption = new ZAlertOption(ServiceRequestStrings.TryAgain, new ZAlertOption.ActionDelegate(RetryServiceUnavailableAlert), psue);
			args.AddOption(args.CancelOption);
			args.System = true;

			ZAlertManager.Instance.ShowAlert(args);
		}

		private static void CancelServiceUnavailableAlert(object data)
		{
			((ZPartnerServiceUnavailableEvent)data).Cancel();
		}

		private static void RetryServiceUnavailableAlert(object data)
		{
			((ZPartnerServiceUnavailableEvent)data).Complete();
		}

		/// <summary>
		/// The failed flag picks the title, message and first button label, so a retry after a
		/// rejected sign-in reads differently from the first request.
		/// </summary>
		public void ShowServiceCredentialsAlert(ZLoginEvent le)
		{
			bool failed = le.Failed;

			// This dialog needs to stay on screen for a considerable amount of time, so secure a
			// wifi connection for an extra 5 minutes.
			ZNetworkManager.Instance.RequestMoreSecondsOfWifi((ZString)"service login listener", 300u);

			MessageAlertArgs args = new MessageAlertArgs();
			args.Title = failed ? ServiceRequestStrings.SignInFailed : ServiceRequestStrings.PleaseSignInTitle;
			
			// Only the first-time message gets a URL: the Yahoo one if the realm equals sYahoo,
			// otherwise the other one.
			if (failed)
				args.Message = ZString.Format(ServiceRequestStrings.SignInFailedMessageFormat, le.Realm);
			else
				args.Message = ZString.Format(ServiceRequestStrings.PleaseSignInMessageFormat, le.Realm, le.Realm == sYahoo ? ServiceRequestStrings.YahooSansaURL : ServiceRequestStrings.RhapsodySansaURL);

			// Both options carry the login event as their data, so the handlers know which event
			// to fill in or cancel.
			args.AddOption(new ZAlertOption( failed ? ServiceRequestStrings.TryToSignInAgain : ServiceRequestStrings.SignInNow,
			                                 new ZAlertOption.ActionDelegate(PromptForServiceCredentials), le ));
			args.CancelOption = new ZAlertOption( ServiceRequestStrings.CancelSignIn,
			                                      new ZAlertOption.ActionDelegate(CancelServiceCredentialsRequest), le );
			args.AddOption( args.CancelOption );
			args.System = true;

			ZAlertManager.Instance.ShowAlert(args);
		}

		/// <summary>
		/// While a prompt is already open, a second request is dropped here, and its event is
		/// neither completed nor cancelled by this method.
		/// </summary>
		private void PromptForServiceCredentials(object data)
		{
			if (networkCredentialsArgs == null)
			{
				pendingLoginEvent = (ZLoginEvent)data;
				networkCredentialsArgs = new NetworkCredentialsAlertArgs(typeof(Valrolio.Gizmos.NetworkCredentialsAlert));

				networkCredentialsArgs.AuthObjectList = GetCredentialUIInputs();

				// Hook into response.
				networkCredentialsArgs.OnResponse += new ZAlertArgs.ResponseDelegate(HandleAlertResponse);

				ZAlertManager.Instance.ShowAlert(networkCredentialsArgs);
			}
		}

		/// <summary>
		/// Unverified events get two inputs, username then password, with the username prefilled if
		/// the event has one; verified events get only the password input, whose explanation names
		/// the known username. HandleAlertResponse reads these by index.
		/// </summary>
		private System.Collections.ArrayList GetCredentialUIInputs()
		{
			System.Collections.ArrayList objectList = new System.Collections.ArrayList();

			// Username Input
			if (!pendingLoginEvent.Verified)
			{
				ZNetworkCredentialInput objectInput = new ZNetworkCredentialInput(
					ServiceRequestStrings.UserID,
					ZString.NotNullAndNotEmpty(pendingLoginEvent.Username) ? pendingLoginEvent.Username : ZStrings.Empty,
					ZString.Format(ServiceRequestStrings.UserIDExplanationFormat, pendingLoginEvent.Realm),
					false);
				objectList.Add(objectInput);
				// Password Input
				objectInput = new ZNetworkCredentialInput(
					ServiceRequestStrings.Password,
					ZStrings.Empty,
					ZString.Format(ServiceRequestStrings.PasswordExplanationFormat1, pendingLoginEvent.Realm),
					true);
				objectList.Add(objectInput);
			}
			else
			{
				// Password input with username
				ZNetworkCredentialInput objectInput = new ZNetworkCredentialInput(
					ServiceRequestStrings.Password,
					ZStrings.Empty,
					ZString.Format(ServiceRequestStrings.PasswordExplanationFormat2, pendingLoginEvent.Realm, pendingLoginEvent.Username ),
					true);
				objectList.Add(objectInput);
			}
			return objectList;
		}

		private void CancelServiceCredentialsRequest(object data)
		{
			ZLoginEvent le = (ZLoginEvent)data;
			le.Cancel();
		}

		/// <summary>
		/// Responses from any other alert are ignored. OK copies the values and completes the
		/// event, and any other result cancels it; both fields are then cleared so the next prompt
		/// can open.
		/// </summary>
		private void HandleAlertResponse(ZAlertArgs args, ZAlertResult result)
		{
			// Are we handling the results of our request?
			if (args == networkCredentialsArgs)
			{
				if ( result == ZAlertResult.OK)
				{
					// Passback the values
					if (!pendingLoginEvent.Verified)
					{
						ZNetworkCredentialInput username = (ZNetworkCredentialInput)networkCredentialsArgs.AuthObjectList[0];
						pendingLoginEvent.Username = username.Value;
					}

					// A verified event has only the password input, at index 0; an unverified one
					// has it at index 1, after the username.
					ZNetworkCredentialInput password = (ZNetworkCredentialInput)networkCredentialsArgs.AuthObjectList[pendingLoginEvent.Verified ? 0 : 1];
					pendingLoginEvent.Password = password.Value;
					pendingLoginEvent.Complete();
				}
				else
				{
					pendingLoginEvent.Cancel();
				}

				pendingLoginEvent = null;

				// Stop listening for this response
				networkCredentialsArgs = null;

			}
		}
		#region IDisposable Members

		public void Dispose()
		{
			Stop();
		}

		#endregion
	} // class ServiceLoginListener
} // namespace UIManager
