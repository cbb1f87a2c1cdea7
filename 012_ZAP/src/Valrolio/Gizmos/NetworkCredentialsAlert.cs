using System;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Network;
using Products.Gizmos;
using ZAP.Utils;

namespace Valrolio.Gizmos
{
	/// <summary>
	/// This alert implements the password input box, known widely within the building as a "WEP Key". Its a multi-page entry
	/// box (through the wonder of PageStackGizmo).
	/// </summary>
	public class NetworkCredentialsAlert : AlertGizmo
	{
        private PageStackGizmo pageStack;

		public NetworkCredentialsAlert() : base()
		{
			Bounds = ValrolioStyles.FullScreen;
			
			// Home, not Back, cancels the alert, because Back moves between pages.
			CancelButton = ZButton.Home;
		}
		

        public override void HandleModelUpdate()
        {
			NetworkCredentialsAlertArgs args = (NetworkCredentialsAlertArgs) model;

			// Remove the old function because we've been told of an updated one
			if(pageStack != null)
			{
				// The old page stack is hidden and detached before it is dropped, so a new model
				// starts again from page one.
				pageStack.Visible = false;
				pageStack.Detach();
				pageStack = null;
			}

            // Pushes the first page and builds the stack again.
            PushNextPage();

            base.HandleModelUpdate();
        }


        public override bool HandleUIEvent(ZUIEvent evt)
        {
			ZButtonEvent button = evt as ZButtonEvent;
			if(button != null)
			{
				switch(button.Button)
				{
					// Backtrack on a back key
					case ZButton.Back:
						// On the first page Back cancels; on a later page it saves the entry, then
						// goes back one page.
						if (pageStack.Count > 1)
						{
							NetworkCredentialsAlertArgs args = (NetworkCredentialsAlertArgs) model;
							// Page n (1-based) edits AuthObjectList[n - 1], so the stack depth
							// gives the index of the input being edited.
							ZNetworkCredentialInput credential = (ZNetworkCredentialInput) args.AuthObjectList[pageStack.Count - 1];
							Valrolio.Gizmos.PELVAVEL.NetworkCredentialPage currentPage = (Valrolio.Gizmos.PELVAVEL.NetworkCredentialPage) pageStack.Peek();
							credential.Value = currentPage.Entry.Text;
							
							pageStack.Pop();
						}
						else
						{
							ZAlertManager.Instance.DismissAlert(model, ZAlertResult.Cancel);
						}

						return true;

					// Previous &  blank produces a pageStack pop
					case ZButton.Previous:
                    {
						Valrolio.Gizmos.PELVAVEL.NetworkCredentialPage page = (Valrolio.Gizmos.PELVAVEL.NetworkCredentialPage) pageStack.Peek();

                        // since ESSID and network key are saved on OK button from yes/no alert, don't save on cancel
                        if (page.Entry.Text == ZStrings.Empty)
                        {
                            // Unlike Back, this pop does not save the entry.
                            if (pageStack.Count > 1)
                            {
                                pageStack.Pop();
                            }
                            else
                            {
                                ZAlertManager.Instance.DismissAlert(model, ZAlertResult.Cancel);
                            }

							return true;
						}
                    
						break;
					}

					// Right commits the current value and proceeds to the next page
					case ZButton.Right:
					{
						NetworkCredentialsAlertArgs args = (NetworkCredentialsAlertArgs) model;
						ZNetworkCredentialInput credential = (ZNetworkCredentialInput) args.AuthObjectList[pageStack.Count - 1];
						Valrolio.Gizmos.PELVAVEL.NetworkCredentialPage currentPage = (Valrolio.Gizmos.PELVAVEL.NetworkCredentialPage) pageStack.Peek();
						credential.Value = currentPage.Entry.Text;
							
						// When no page is left the credentials are complete and the alert ends
						// with OK.
						if (!PushNextPage())
						{
							ZAlertManager.Instance.DismissAlert(model, ZAlertResult.OK);
						}

						return true;
					}
				}
			}
			return base.HandleUIEvent(evt);
        }
        
		// Returns true if a page was pushed
        private bool PushNextPage()
        {
			bool result = false;

			NetworkCredentialsAlertArgs model = (NetworkCredentialsAlertArgs) this.model;
			// With no stack yet the first input, index 0, is used.
			int count = pageStack == null ? 0 : pageStack.Count;
			if (count < model.AuthObjectList.Count)
			{
				Valrolio.Gizmos.PELVAVEL.NetworkCredentialPage page = new Valrolio.Gizmos.PELVAVEL.NetworkCredentialPage();
				ZNetworkCredentialInput input = (ZNetworkCredentialInput) model.AuthObjectList[count];
				page.PageTitle.Text  = ZString.Format(ValrolioGizmoStrings.NetworkCredentialTitleFmt, input.Key);
				page.Explanation.Text = input.Prompt;
				page.Entry.Secret    = input.Obscured;
				// Pre-filled with any value saved earlier, so returning to a page keeps what was
				// typed.
				page.Entry.Text      = input.Value;

				if (pageStack == null)
				{
					// The first page creates the stack; later pages are added onto it.
					pageStack          = new PageStackGizmo(page);
					pageStack.Bounds   = ValrolioStyles.FullScreen;

					pageStack.AttachTo(this);
				}
				else
				{
					pageStack.Add(page);
				}
				
				result = true;
			}
			return result;
        }
    }
}
