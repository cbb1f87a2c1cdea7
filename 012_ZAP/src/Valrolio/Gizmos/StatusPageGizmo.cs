/*
 * A data list page that follows its list model's updates, its data state and network connection,
 * and turns them into a modal please-wait overlay and the title bar's loading icon. Activate and
 * SetModel subscribe and keep the model and state in fields; SetModel and Deactivate unsubscribe
 * them again. HandleStatus maps each status: Expired refreshes when the network can be set up,
 * Loading shows the overlay only for an empty list, and Ready, Error and other states hide it.
 * loadingVisible and the lazily made loadingArgs keep show and dismiss calls paired.
 */
using ZAP;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Utils;
using Products.Gizmos;
using ZAP.Network;


namespace Valrolio.Gizmos {
	/// <summary>
	/// This class is used notify the data list when we don't have a network connection. This class
	/// can also be used to update the status line.
	/// </summary>
	public class StatusPageGizmo : DataListPageGizmo {
		public TextGizmo Status;
	    /// <summary>
	    /// Passed to SetStatusText when the state reports Error.
	    /// </summary>
	    public ZString ErrorText = ValrolioGizmoStrings.Error;

		/// <summary>
		/// When true, a deeper Activate refreshes a state that is in Error.
		/// </summary>
		public bool RefreshOnError;

		private ZDataListDelegate updateDelegate;
		private ZDataStateDelegate stateDelegate;
		ZNetworkManager.NetworkConnectedDelegate netDelegate;
		private ZString loadingMessage;
		/// <summary>
		/// Records whether the overlay was last shown, so repeated show or hide requests do
		/// nothing.
		/// </summary>
		private bool loadingVisible;
		private int timeout;
		private IZDataList model;
		private IZDataState state;
        /// <summary>
        /// Built once, on the first ShowLoadingOverlay after LoadingMessage is set, then reused;
        /// Timeout and the message are read only at that point.
        /// </summary>
        private ValrolioPleaseWaitOverlayArgs loadingArgs = null;

		public StatusPageGizmo() {
			updateDelegate = new ZDataListDelegate(HandleUpdate);
			stateDelegate = new ZDataStateDelegate(HandleStatus);
			netDelegate = new ZNetworkManager.NetworkConnectedDelegate(HandleNetwork);
			// Default value copied into the overlay args' Timeout.
			timeout = 30000;
		}

		public ZString LoadingMessage {
			get { return loadingMessage; }
			set { loadingMessage = value; }
		}

		public IZDataState State {
			get {
				return state;
			}
		}

		public int Timeout {
			get { return timeout; }
			set { timeout = value; }
		}

		public override void Activate(bool deeper) {
			base.Activate(deeper);

			if (deeper && RefreshOnError && state != null && state.Status == ZDataStatus.Error) {
				state.Refresh();
			}
		}

		/// <summary>
		/// HandleStatus is called right away so the overlay and icon match the current status
		/// before any change event arrives.
		/// </summary>
		public override void Activate() {
			ZNetworkManager.OnNetworkConnected += netDelegate;
			if (List != null) {
				if (List.Model != null) {
					model = List.Model;
					model.OnListUpdate += updateDelegate;
				}
				state = List.Model as IZDataState;
				if (state != null) {
					state.OnStateChange += stateDelegate;
					HandleStatus(state, state.Status);
				}
			}

			base.Activate();
		}

		/// <summary>
		/// Every subscription made in Activate or SetModel is removed here.
		/// </summary>
		public override void Deactivate() {
			if (model != null) {
				model.OnListUpdate -= updateDelegate;
			}

			ZNetworkManager.OnNetworkConnected -= netDelegate;

			if (state != null) {
				state.OnStateChange -= stateDelegate;
			}

            // The cast throws if the page stack is not an ValrolioPageStackGizmo; the loading icon
            // is cleared on the way out.
            ValrolioPageStackGizmo pageStack = (ValrolioPageStackGizmo)PageStack;
            if (pageStack != null)
            {
                ValrolioTitleBarGizmo titleBar = (ValrolioTitleBarGizmo)pageStack.TitleBar;
                titleBar.ShowLoadingIcon(false);
            }
			base.Deactivate();
		}

		/// <summary>
		/// The old model and state are unsubscribed before the new ones are wired; a null dataList
		/// leaves both fields null and subscribes nothing.
		/// </summary>
		public override void SetModel(IZDataList dataList, int index) {
			if (model != null) {
				model.OnListUpdate -= updateDelegate;
			}

			if (state != null) {
				state.OnStateChange -= stateDelegate;
			}

			base.SetModel(dataList, index);

			model = dataList;
			if (dataList != null) {
				model.OnListUpdate += updateDelegate;
			}

			// The as cast gives null when the list has no IZDataState, and then no status is
			// tracked.
			state = dataList as IZDataState;
			if (state != null) {
				state.OnStateChange += stateDelegate;
				HandleStatus(state, state.Status);
			}
		}

		protected virtual void HandleNetwork(bool connected) {
			// Only an Expired state is refreshed on reconnect.
			if (connected && state != null && state.Status == ZDataStatus.Expired) {
				state.Refresh();
			}
		}

		protected virtual void HandleUpdate(IZDataList list, ZDataListUpdate update, int pos, int nitems) {
			// A Delete update hides the overlay.
			if (update == ZDataListUpdate.Delete) {
				ShowLoadingOverlay(false);
			}
		}

		protected virtual void HandleStatus(IZDataState state, ZDataStatus status) {
			switch (status) {
				case ZDataStatus.Expired:
					// If Setup returns false the Expired state is left alone and nothing changes
					// on screen.
					if (ZNetworkManager.Instance.Setup()) {
						state.Refresh();
						SetStatusText(ZStrings.Empty);
						ShowLoadingOverlay(true);
						ShowLoadingIcon(true);
					}
					break;
				
				case ZDataStatus.Loading:
					SetStatusText(ZStrings.Empty);
					// With items already in the list only the icon shows; e.g. Count 0 shows the
					// overlay too, Count 3 does not.
					if (model.Count == 0) {
						ShowLoadingOverlay(true);
					}
					ShowLoadingIcon(true);
					break;

				case ZDataStatus.Ready:
					SetStatusText(ZStrings.Empty);
					ShowLoadingOverlay(false);
					ShowLoadingIcon(false);
					break;

				case ZDataStatus.Error:
					SetStatusText(ErrorText);
					ShowLoadingOverlay(false);
					ShowLoadingIcon(false);
					break;

				default:
					SetStatusText(ZStrings.Empty);
					ShowLoadingIcon(false);
					ShowLoadingOverlay(false);
					break;
			}
		}

		private void SetStatusText(ZString statusMsg) {
		}

		public void ShowLoadingOverlay(bool show) {
			// Nothing changes when the request matches the current state.
			if (show == loadingVisible) {
				return;
			}

			if (loadingArgs == null && loadingMessage != null) {
                loadingArgs = new ValrolioPleaseWaitOverlayArgs();
				loadingArgs.System = false;
				loadingArgs.Timeout = Timeout;
				loadingArgs.Modal = true;
				loadingArgs.Message = loadingMessage;
			}

			// With LoadingMessage never set, loadingArgs stays null, no overlay appears and
			// loadingVisible keeps its value.
			if (loadingArgs != null) {
				if (show) {
					ZAlertManager.Instance.ShowAlert(loadingArgs);
					loadingVisible = true;
				} else {
					ZAlertManager.Instance.DismissAlert(loadingArgs, ZAlertResult.Cancel);
					loadingVisible = false;
				}
			}
		}

		private void ShowLoadingIcon(bool show) {
            // Same title bar lookup as Deactivate; a null PageStack skips the icon.
            ValrolioPageStackGizmo pageStack = (ValrolioPageStackGizmo)PageStack;
            if (pageStack != null)
            {
                ValrolioTitleBarGizmo titleBar = (ValrolioTitleBarGizmo)pageStack.TitleBar;
                titleBar.ShowLoadingIcon(show);
            }
		}
	}
}
