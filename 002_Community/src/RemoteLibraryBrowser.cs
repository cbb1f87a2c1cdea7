/*
 * Shows a remote library as a stack of list pages walked with buttons. Apparate pushes the root
 * list, Select or Right pushes the current item's child list, and Left or Back pops. Each pushed
 * page's data state feeds StateHandler, which shows a modal wait overlay while loading and unwinds
 * pages on error. The top field holds the newest library page, whose list every handler reads.
 */
using ZAP.Network;
using ZAP.Core;
using Valrolio.Gizmos;
using ZAP.Utils;

namespace Community
{
	/// <summary>
	/// A remote library browser.
	/// </summary>
	public class RemoteLibraryBrowser : ZAP.Gizmos.PageGizmo, IZEventHandler
	{
		private static readonly ZString sRemoteLibraryBrowser = "RemoteLibraryBrowser";
		
		private RemoteLibraryPage top;
		
		private ZNetworkManager.NetworkConnectedDelegate networkConnectedDelegate;
		private ZDataStateDelegate myStateDelegate;
		private ValrolioPleaseWaitOverlayArgs pleaseWait;
		
		/// <summary>
		/// Both delegates are created once and stored so that the same instances are added in
		/// Apparate and removed in Disapparate.
		/// </summary>
		public RemoteLibraryBrowser()
		{
			networkConnectedDelegate = OnNetworkConnected;
			myStateDelegate = StateHandler;
		}
		
		internal RemoteLibraryPage LibraryPage {
			get { return top; }
			set { top = value; }
		}
		
		public override void Apparate()
		{
			Push(ZData.Resolve("/DAAP"));
			
			ZContext.Context.RegisterEventHandler(this, typeof(ZButtonEvent));
			ZNetworkManager.OnNetworkConnected += networkConnectedDelegate;
		}
		
		public override void Disapparate()
		{
			ZContext.Context.UnregisterEventHandler(this, typeof(ZButtonEvent));
			ZNetworkManager.OnNetworkConnected -= networkConnectedDelegate;
		}
		
		/// <summary>
		/// Subscribes to the new list's state changes; if the list is already in Error and the
		/// network manager's Setup returns true, it asks for a refresh at once instead of waiting
		/// for a reconnect.
		/// </summary>
		private void Push(IZDataList list)
		{
			RemoteLibraryPage page = new RemoteLibraryPage();
			page.List.Model = list;
			LibraryPage = page;
			PageStack.Push(page);
			
			IZDataState state = this.top.List.Model as IZDataState;
			if(state != null) {
				state.OnStateChange += myStateDelegate;
				if(state.Status == ZDataStatus.Error && ZNetworkManager.Instance.Setup()) {
					state.Refresh();
				}
			}
		}
		
		public void PopPage()
		{
			int count = PageStack.Count;
			// A stack of three or fewer means no library page is left above the base pages.
			// Popping then leaves the browser without touching LibraryPage, but still detaches the
			// state handler from the last list.
			if(count > 3) {
				IZDataState state = this.top.List.Model as IZDataState;
				if(state != null) {
					state.OnStateChange -= myStateDelegate;
				}
				LibraryPage = null;
				PageStack.Pop();
				LibraryPage = (RemoteLibraryPage) PageStack.Peek();
			} else {
				if(this.top != null) {
					IZDataState state = this.top.List.Model as IZDataState;
					if(state != null) {
						state.OnStateChange -= myStateDelegate;
					}
				}
				PageStack.Pop();
			}
		}
		
		private void StateHandler(IZDataState data, ZDataStatus state)
		{
			if(state == ZDataStatus.Loading) {
				pleaseWait = new ValrolioPleaseWaitOverlayArgs();
				pleaseWait.Message = "Loading...";
				pleaseWait.Modal = true;
				ZAlertManager.Instance.ShowAlert(pleaseWait);
			} else if(state == ZDataStatus.Expired || state == ZDataStatus.Ready) {
				if(pleaseWait != null) {
					ZAlertManager.Instance.DismissAlert(pleaseWait, ZAlertResult.OK);
					pleaseWait = null;
				}
			} else if(state == ZDataStatus.Error) {
				if(pleaseWait != null) {
					ZAlertManager.Instance.DismissAlert(pleaseWait, ZAlertResult.OK);
					pleaseWait = null;
				}
				
				// Pops pages above the failing list until its page is on top or only three pages
				// remain, then pops once more to remove it; for example, with five pages and the
				// failing list on the fourth, the loop pops to four and the final pop leaves
				// three.
				while(PageStack.Count > 3 && (this.top.List.Model as IZDataState) != data) {
					PopPage();
				}
				PopPage();
			}
		}
		
		private void OnNetworkConnected(bool connected)
		{
			IZDataState data = this.top.List.Model as IZDataState;
			if(connected && data != null && data.Status == ZDataStatus.Error) {
				// A reconnect while the top list is in Error extends the network manager's wifi
				// time by 300 seconds under this browser's name, then retries the load.
				ZNetworkManager.Instance.RequestMoreSecondsOfWifi(sRemoteLibraryBrowser, 300);
				data.Refresh();
			}
		}
		
		public bool HandleEvent(ZEvent evt)
		{
			if(evt is ZButtonEvent) {
				// Any button press also extends the wifi time by 300 seconds, so browsing keeps
				// the connection up.
				ZNetworkManager.Instance.RequestMoreSecondsOfWifi(sRemoteLibraryBrowser, 300);
				ZButtonEvent buttonEvent = evt as ZButtonEvent;
				switch(buttonEvent.Button) {
				// Descends only when a current item exists and has a child list; otherwise it
				// breaks out and returns false, as it does for any other button.
				case ZButton.Right:
				case ZButton.Select:
					IZDataItem item = this.top.List.Current;
					if(item != null) {
						IZDataList list = item.Model;
						if(list != null) {
							Push(list);
							return true;
						}
					}
					break;
				case ZButton.Left:
				case ZButton.Back:
					PopPage();
					return true;
				}
			}
			return false;
		}
		
		ZString IZEventHandler.Name {
			get { return base.Name; }
		}
	}
}
