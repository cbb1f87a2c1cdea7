/*
 * Runs a PIN alert whose Model is PasswordChallengeAlertArgs. Apparate builds a page stack over
 * the password page, and HandleUIEvent routes each button by the page on top. In challenge mode, a
 * PIN entered on the password page is checked with ZParentalControl.Unlock: success dismisses with
 * OK, and failure shows the failed alert. Without challenge, the PIN is copied into the confirm
 * page, which is pushed, and Select there enables parental control and dismisses. PasswordPage,
 * ConfirmPage and FailedAlertArgs must be set before Apparate runs and before any failure.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.MediaPlayer;
using ZAP.Utils;

namespace Products.Gizmos
{
	public class PasswordChallengeAlertGizmo : AlertGizmo
	{
		private PasswordChallengeAlertArgs passwordAlertArgs;
		private PageStackGizmo         pageStack;
		private PasswordChallengePageGizmo  passwordPage;
		private PageGizmo              confirmPage;
		private MessageAlertArgs       failedAlertArgs;
		
		public PasswordChallengeAlertGizmo ()
		{
		}

		public PasswordChallengePageGizmo PasswordPage
		{
			get { return this.passwordPage; }
			set { this.passwordPage = value; }
		}

		public PageGizmo ConfirmPage
		{
			get { return this.confirmPage; }
			set { this.confirmPage = value; }
		}

		public MessageAlertArgs FailedAlertArgs
		{
			get { return this.failedAlertArgs; }
			set { this.failedAlertArgs = value; }
		}

		public override void Apparate ()
		{
			// If Model is not PasswordChallengeAlertArgs this yields null, and HandleSelectButton
			// would then throw when it reads Challenge.
			passwordAlertArgs = this.Model as PasswordChallengeAlertArgs;
			pageStack = new PageStackGizmo (this.passwordPage);
			pageStack.Bounds = Bounds;
			pageStack.AttachTo (this);
			passwordPage.ResetDigits ();
			this.CancelButton = ZButton.Home;
			this.Visible = true;
		}

		public override bool HandleUIEvent (ZUIEvent evt)
		{
			bool handled = false;

			// With the confirm page on top, only Select and Back are handled, and the base alert
			// never sees the event.
			if (pageStack.Peek() == this.confirmPage)
			{
				ZButtonEvent bEvent;
				
				if ((bEvent = evt as ZButtonEvent) != null)
				{
					switch (bEvent.Button)
					{
						case ZButton.Select:
							// Enables with the PIN typed on the password page, not with the
							// confirm page's copy.
							ZParentalControl.Instance.Enable(passwordPage.Pin);
							ZAlertManager.Instance.DismissAlert(passwordAlertArgs,
								                                ZAlertResult.OK);
							handled = true;
							break;
						
						case ZButton.Back:
							pageStack.Pop ();
							handled = true;
							break;
					}
				}
			}
			else
			{
				handled = base.HandleUIEvent(evt);
				
				if (!handled)
				{
					ZButtonEvent bEvent;
					
					if ((bEvent = evt as ZButtonEvent) != null)
					{
						switch (bEvent.Button)
						{
							case ZButton.Back:
								// Back on any other page only refocuses the first digit and leaves
								// handled false.
								if (pageStack.Peek() is PasswordChallengePageGizmo)
								{
									// User hit 'Back' button on first page.  They
									//  are canceling out of the parental control alert.
									ZAlertManager.Instance.DismissAlert (passwordAlertArgs,
									                                     ZAlertResult.Cancel);
									handled = true;
								}
								else
								{
									passwordPage.FocusFirstDigit ();
								}
								
								break;
							
							case ZButton.Select:
							// Digit buttons the base left unhandled submit the PIN the same way
							// Select does.
							case ZButton.Num0:
							case ZButton.Num1:
							case ZButton.Num2:
							case ZButton.Num3:
							case ZButton.Num4:
							case ZButton.Num5:
							case ZButton.Num6:
							case ZButton.Num7:
							case ZButton.Num8:
							case ZButton.Num9:
								HandleSelectButton ();
								handled = true;
								break;
						}
					}
				}
			}
			
			return handled;
		}

		private void HandleSelectButton ()
		{
			if (passwordAlertArgs.Challenge)
			{
				// Validate password.
				
				if (ZParentalControl.Instance.Unlock(passwordPage.Pin))
				{
					// Success!
					
					ZAlertManager.Instance.DismissAlert(passwordAlertArgs,
					                                    ZAlertResult.OK);
				}
				else
				{
					ShowPasswordFailedAlert ();
				}
			}
			else
			{
				// Ask for the same PIN again.
		
				PushPasswordConfirmationPage();
			}
		}

		private void ShowPasswordFailedAlert ()
		{
			failedAlertArgs.OnResponse += new ZAlertArgs.ResponseDelegate(HandlePasswordFailedResponse);
			ZAlertManager.Instance.ShowAlert(this.failedAlertArgs);
		}
		
		/// <summary>
		/// OK returns focus to the first digit for another try; any other result cancels the whole
		/// challenge.
		/// </summary>
		public void HandlePasswordFailedResponse (ZAlertArgs args, ZAlertResult result)
		{
			if (result == ZAlertResult.OK)
			{
				passwordPage.FocusFirstDigit ();
			}
			else
			{
				ZAlertManager.Instance.DismissAlert(passwordAlertArgs, 
				                                    ZAlertResult.Cancel);
			}
		}
		
		private void PushPasswordConfirmationPage ()
		{
			// The PIN is copied only when the confirm page is an IPinProvider with a non-null Pin;
			// the page is pushed either way.
			IPinProvider pp = confirmPage as IPinProvider;
			
			if (pp != null && pp.Pin != null)
			{
				pp.Pin.Text = this.passwordPage.Pin;
			}
			
			pageStack.Push(confirmPage);
		}	
	}
}
