/*
 * Presents settings as a stack of pages built from SettingsNode trees, and ties each node's
 * lifecycle to the page stack's activate and deactivate events. A push goes through a gateway that
 * stores the node and page type in the queued fields. If the node needs a password and parental
 * control is locked, it shows the password alert, and the push resumes from the response handler.
 * Otherwise it pushes at once. The push swaps in the real node type by reflection, builds a list
 * page, a leaf page or an applet request, inflates the page's child nodes and pushes the page. On
 * activation the page's node is notified, a sync timer may start and the idle delay may be
 * overridden. On deactivation these are undone, and for leaf pages the registry is committed.
 */
using System;
using System.Reflection;

using ZAP.Device;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaPlayer;
using ZAP.Utils;
using ZAPlet.Utils;

namespace Products.Settings {

	/// <summary>
	/// Subclasses supply NavModel and may override SetAppTitle; the static instance field is left
	/// for subclasses to fill and is only cleared here.
	/// </summary>
	public abstract class SettingsNavigation {
		/// <summary>
		/// Holds the node between PushSettingsNodeGateway and the push, which can be delayed until
		/// the password alert answers; it is cleared after each push.
		/// </summary>
		private SettingsNode queuedNode = null;
		private System.Type queuedPageType = null;
		
		protected static SettingsNavigation instance = null;

		private PageStackGizmo pageStack = null;
		private ZAPletCommon settingsZAPlet = null;
		/// <summary>
		/// Idle delay read from the ZAPlet when a node with a nonzero AppIdleTimeout is activated,
		/// written back when that node is deactivated.
		/// </summary>
		private int savedAppIdleTimeout = 0;

		/// <summary>
		/// Last settings page seen in HandlePageActivated; the sync timer handler works on this
		/// page.
		/// </summary>
		private ISettingsPage activePage = null;
		private ZTimer activePageSyncTimer = null;

		private Products.Gizmos.PasswordChallengeAlertArgs passwordAlertArgs = null;

		/// <summary>
		/// Kept as fields so the PageStack setter can unsubscribe the same delegate instances it
		/// subscribed.
		/// </summary>
		private PageStackGizmo.OnPageActivatedDelegate onPageActivatedDelegate;
		private PageStackGizmo.OnPageDeactivatedDelegate onPageDeactivatedDelegate;

		protected SettingsNavigation() {
			this.onPageActivatedDelegate   = new PageStackGizmo.OnPageActivatedDelegate(this.HandlePageActivated);
			this.onPageDeactivatedDelegate = new PageStackGizmo.OnPageDeactivatedDelegate(this.HandlePageDeactivated);
		}

		public PageStackGizmo PageStack {
			get { return this.pageStack; }
			set {
				// Unhooks the old stack first, so a replaced stack no longer drives this
				// navigation; setting the same stack again unhooks and rehooks it, leaving one
				// subscription.
				if (this.pageStack != null) {
					this.pageStack.OnPageActivated   -= this.onPageActivatedDelegate;
					this.pageStack.OnPageDeactivated -= this.onPageDeactivatedDelegate;
				}

				this.pageStack = value;

				if (this.pageStack != null) {
					this.pageStack.OnPageActivated   += this.onPageActivatedDelegate;
					this.pageStack.OnPageDeactivated += this.onPageDeactivatedDelegate;
				}
			}
		}

		public ZAPletCommon SettingsZAPlet {
			get { return this.settingsZAPlet; }
			set { this.settingsZAPlet = value; }
		}

		public Products.Gizmos.PasswordChallengeAlertArgs PasswordAlertArgs {
			get { return this.passwordAlertArgs; }
			set {
				this.passwordAlertArgs = value;
				// Each assignment subscribes the new args' OnResponse to the password handler;
				// args assigned earlier keep their subscription.
				this.passwordAlertArgs.OnResponse += new ZAlertArgs.ResponseDelegate(this.HandlePasswordChallengeResponse);
			}
		}

		private bool IsSimulator {
			// The simulator is recognised by the device platform string being "win32".
			get { return (ZDevice.Device.Platform == new ZString("win32")); }
		}

		public static void ReleaseInstance() {
			instance = null;
		}

		public void ReleaseSyncTimer() {
			// Cancels and disposes the timer and clears the field, so a later call with no timer
			// does nothing.
			if (this.activePageSyncTimer != null) {
				this.activePageSyncTimer.Cancel();
				this.activePageSyncTimer.Dispose();
				this.activePageSyncTimer = null;
			}
		}


		public abstract ZDataListArray NavModel { get; set; }
		public void SetModelForTopPage() {
			// The top page gets NavModel both as its list model and inside a fresh SettingsNode,
			// so the activation and sync code that reads page.Node sees the same model; pageStack
			// must already be set.
			ISettingsPage p = this.pageStack.Peek() as ISettingsPage;

			if (p != null) {
				p.List.Model = this.NavModel;

				p.Node = new SettingsNode();
				p.Node.Model = this.NavModel;
			}
		}


		//
		// events from the page stack
		//
		private void HandlePageActivated(PageStackGizmo stack, PageGizmo page) {
			// Pages that are not ISettingsPage are ignored here and in deactivation.
			ISettingsPage p = page as ISettingsPage;

			if (p != null) {
				this.activePage = p;

				if (p.Title2 != null) {
					this.SetAppTitle(p.Title2.Text);
				}

				SettingsNode n = p.Node;

				if (n != null) {
					n.NodeActivated();

					// Only a positive interval starts a timer, and any previous timer is released
					// first so only one sync timer exists; the handler resets it after each expiry
					// to keep it running.
					if (n.SyncTimerInterval > 0) {
						this.ReleaseSyncTimer();
						this.activePageSyncTimer = new ZTimer(n.SyncTimerInterval);
						this.activePageSyncTimer.OnTimerExpire += new ZTimer.TimerFiredDelegate(this.ActivePageSyncHandler);
					}

					if (n.AppIdleTimeout != 0 && this.settingsZAPlet != null) {
						// The current delay is saved before the node's own timeout is applied, so
						// deactivation can put it back.
						this.savedAppIdleTimeout = this.settingsZAPlet.AppIdleDelay;

						ZIdleEvent.SetDelay(n.AppIdleTimeout);
					}
				}

				// Runs on every activation, including when a page becomes top again after the page
				// above it is popped.
				this.RelockAndUpdateStatusForNodes(p);
			}
		}
		private void HandlePageDeactivated(PageStackGizmo stack, PageGizmo page) {
			ISettingsPage p = page as ISettingsPage;

			if (p != null) {
				SettingsNode n = p.Node;

				if (n != null) {
					n.NodeDeactivated();

					// Leaving a leaf page refreshes its node's status and commits the registry, so
					// values changed on the leaf are stored and the parent list shows them.
					if (p.IsLeafPage) {
						ISettingsStatusProvider s = n as ISettingsStatusProvider;

						if (s != null) {
							long st = ZAnimation.Now;
							s.UpdateStatus();
						}

						ZRegistry.Instance.Commit();
					}

					if (n.AppIdleTimeout != 0) {
						ZIdleEvent.SetDelay(this.savedAppIdleTimeout);
					}
				}

				// Released for every settings page that is deactivated, even one without a node.
				this.ReleaseSyncTimer();
			}
		}

		protected virtual void SetAppTitle(ZString title) {
		}


		//
		// timers
		//
		private void ActivePageSyncHandler(ZTimer timer, long time) {
			// On each expiry, list entries are relocked and refreshed first, then a leaf page's
			// own node is synced, then the timer is reset to fire again.
			this.RelockAndUpdateStatusForNodes(this.activePage);

			this.SyncActivePageNode(this.activePage);

			this.activePageSyncTimer.Reset();
		}


		private void RelockAndUpdateStatusForNodes(ISettingsPage page) {
			// Applies only to non-leaf pages with a model; every item is cast to SettingsNode, so
			// a model item of another type throws InvalidCastException.
			if (!page.IsLeafPage && page.List != null && page.List.Model != null) {
				long t = ZAnimation.Now;
				IZDataList m = page.List.Model;

				for (int i = 0; i < m.Count; i++) {
					SettingsNode n = (SettingsNode)m[i];

					// Any password-protected entry in the visible list relocks parental controls,
					// so an earlier unlock does not carry over to this list.
					if (n.NeedsPassword) {
						this.RelockParentalControls();
					}

					// Refreshes entries flagged for status sync, and entries with a sync interval
					// but no child model, whose status is shown in the list row itself.
					if (n.NeedsStatusSync || (n.SyncTimerInterval > 0 && n.Model == null)) {
						ISettingsChoiceProvider  c = n as ISettingsChoiceProvider;    if (c != null) { c.SyncChoices(); }
						ISettingsStatusProvider  s = n as ISettingsStatusProvider;    if (s != null) { s.UpdateStatus(); }
					}
				}
			}
		}


		public void DeactivateActiveNode() {
			// Runs the deactivation handling for the top page without popping it.
			if (this.pageStack != null && this.pageStack.Peek() != null) {
				this.HandlePageDeactivated(this.pageStack, this.pageStack.Peek());
			}
		}


		public void RelockParentalControls() {
			// Locks only when parental control is enabled and currently unlocked.
			if (ZParentalControl.Instance.Enabled && !ZParentalControl.Instance.Locked) {
				ZParentalControl.Instance.Lock();
			}
		}

		private void SyncActivePageNode(ISettingsPage page) {
			// Leaf pages only; choices are synced before info is updated.
			if (page.IsLeafPage && page.Node != null) {
				ISettingsChoiceProvider   c = page.Node as ISettingsChoiceProvider;   if (c != null) { c.SyncChoices(); }

				// sync the info here for Variable, Setting, SimpleChoice nodes
				ISettingsInfoProvider     i = page.Node as ISettingsInfoProvider;     if (i != null) { i.UpdateInfo(); }
			}
		}

		private void RequestPassword() {
			ZAlertManager.Instance.ShowAlert(this.passwordAlertArgs);
		}

		public void HandlePasswordChallengeResponse(ZAlertArgs args, ZAlertResult result) {
			// Any result but OK leaves the queued node in place until the next gateway call
			// overwrites it.
			if (result == ZAlertResult.OK) {
				this.PushQueuedSettingsNode();
			}
		}

		public void PushSettingsNodeGateway(SettingsNode node, System.Type pageType) {
			// Queues first so both paths, the immediate push and the push after the password
			// alert, read the same queued node and page type.
			this.QueuePushSettingsNode(node, pageType);

			if (node.NeedsPassword && ZParentalControl.Instance.Locked) {
				this.RequestPassword();
			} else {
				this.PushQueuedSettingsNode();
			}
		}
		public void ExternalPushSettingsNodeGateway(PageStackGizmo pageStack, SettingsNode node, System.Type pageType) {
			// Marks the node UnhookAfterPop so the page's own Deactivate finishes the node when it
			// is popped, and takes over the given stack's events through the PageStack setter.
			if (pageStack == null || node == null) { return; }

			node.UnhookAfterPop = true;
			this.PageStack = pageStack;
			this.PushSettingsNodeGateway(node, pageType);
		}

		private void QueuePushSettingsNode(SettingsNode node, System.Type pageType) {
			this.queuedNode     = node;
			this.queuedPageType = pageType;
		}
		private void PushQueuedSettingsNode() {
			// The alternate node is chosen before inflation, so the alternate's own NodeType is
			// the one inflated.
			if (this.queuedNode.UseAltNodeIfSimulator && this.IsSimulator) {
				this.queuedNode = this.queuedNode.AltNode;
			}

			this.InflateNode(ref this.queuedNode);

			PageGizmo newPage = this.PageFromSettingsNode(this.queuedNode, this.queuedPageType);

			this.InflatePageNodes(newPage as ISettingsPage);

			this.PushSettingsPage(newPage);

			this.queuedNode = null;
			this.queuedPageType = null;
		}


		//
		// nodes: inflate, create, and set stuff for them
		//
		private bool InflateNode(ref SettingsNode n) {
			// Replaces a placeholder node that names a NodeType with a new instance of that type
			// built from it, then clears NodeType so a second inflation of the result does
			// nothing; returns true only when a replacement happened.
			if (n != null && n.NodeType != null) { // must use "null" to compare Type's! doh!
				SettingsNode c = this.CreateNode(n.NodeType, n);

				if (c != null) {
					n = c;
					n.NodeType = null;

					return true;
				}
			}

			return false;
		}
		public ZDataListArray InflateNodes(IZDataList model) {
			// Builds a new list from the model's SettingsNode items, each inflated where possible,
			// keeping only nodes that are not conditionally visible or report NodeCanBeShown.
			// Items of other types are dropped.
			long     starttime      = 0L;
			long     accumtime      = 0L;
			int      inflatedcount  = 0;
			ZDataListArray armodel = new ZDataListArray();

			for (int i = 0; i < model.Count; i++) {
				SettingsNode n = model[i] as SettingsNode;

				if (n != null) {
					starttime = ZAnimation.Now;

					if (this.InflateNode(ref n)) {
						accumtime += ZAnimation.Now - starttime;
						inflatedcount++;
					}

					ISettingsConditionallyVisible cn = n as ISettingsConditionallyVisible;

					// include the node in the output array if it 
					// doesn't support the conditionally visible interface...
					// or if it does, and it sets the return bool true
					if (cn == null || cn.NodeCanBeShown) {
						armodel.Add(n);
					}
				}
			}

			// only return the array if we've actually inflated anything, so consumer knows whether or not to handle this return correctly.
			if (inflatedcount > 0) { return armodel; }

			// With nothing inflated, the result is null and callers keep the old model, so
			// visibility filtering is not applied: three plain nodes with one hidden return null
			// and all three stay shown.
			return null;
		}
		private void InflatePageNodes(ISettingsPage p) {
			// Only the page node's direct children are inflated; deeper levels are inflated when
			// their own page is pushed.
			if (p == null) { return; }

			SettingsNode n = p.Node;

			if (n != null && n.Model != null) {
				ZDataListArray armodel = this.InflateNodes(n.Model);

				// only set the new model if something actually has been inflated.
				if (armodel != null) {
					// Node and list end up sharing the same new array.
					n.Model     = armodel;	
					p.List.Model = n.Model;	
				}
			}
		}

		private void PushSettingsPage(PageGizmo page) {
			this.pageStack.Push(page);
		}

		private PageGizmo PageFromSettingsNode(SettingsNode node, System.Type pageType) {
			// Cases in order: a non-empty child model gives a list page of pageType, otherwise a
			// PageType gives a leaf page, otherwise an AppName posts an applet request and returns
			// null; a node with none of these returns null.
			if (node != null) {

				if (node.Model != null && node.Model.Count > 0) {
					PageGizmo p = this.CreatePage(pageType);
					ISettingsPage sp = p as ISettingsPage;

					sp.List.Model = node.Model;

					this.SetSettingsPageStuff(sp, node);

					return p;
				} else
				if (node.PageType != null) {
					return this.LeafPageFromSettingsNode(node);
				} else
				if (node.AppName != null) {
					ZContext.Context.Listener.PostEvent(new ZAppletRequestEvent(node.AppName));
				}
				// else nothing to do if we didn't get a model or a pagetype
			}

			return null;
		}

		private PageGizmo LeafPageFromSettingsNode(SettingsNode node) {
			// Each setter gets the node cast to its own subtype, which is null for other kinds and
			// then ignored, so only the matching setters act; later setters overwrite List.Model
			// set by earlier ones.
			PageGizmo p = this.CreatePage(node.PageType);
			ISettingsPage sp = p as ISettingsPage;

			if (sp != null) {
				sp.IsLeafPage = true;

				this.SetSettingsPageStuff(sp, node);
				this. SetSettingsPageChoices(sp, node    as SettingsNodeChoice);
				this. SetSettingsPageDataList(sp, node   as SettingsNodeDataList);
				this. SetSettingsPageRange(sp, node      as SettingsNodeRange);
				this. SetSettingsPageInfo(sp, node       as SettingsNodeInfo);

				// The list and the slider are linked back to the node only when both sides
				// implement the needed interfaces.
				SetReferringNode(sp.List    as ISettingsReferringNodeProvider, node as ISettingsActionProvider);
				SetReferringNode(sp.Slider  as ISettingsReferringNodeProvider, node as ISettingsActionProvider);
			}

			return p;
		}

		//
		// this probably belongs in some Valrolio-specific class :/ 
		//
		public PageGizmo ExternalLeafPageFromSettingsNode(SettingsNode node) {
			// Inflation changes only the local parameter; the caller's variable still refers to
			// the placeholder node.
			this.InflateNode(ref node);

			return this.LeafPageFromSettingsNode(node);
		}
		public void ExternalPushSettingsLeafPage(PageStackGizmo pageStack, SettingsNode node) {
			// Bypasses the queue, the password challenge and the alternate-node choice used by the
			// gateway.
			node.UnhookAfterPop = true;
			this.PageStack = pageStack;
			this.InflateNode(ref node);
			pageStack.Push(this.LeafPageFromSettingsNode(node));
		}


		//
		// special text pages
		//
		public void PushSettingsTextPage(System.Type pageType) {
			// The page's content comes from the AltNode of the node on the page currently on top,
			// so the top is read before this page is pushed; without an alternate node the page is
			// pushed with no node data.
			PageGizmo p = this.CreatePage(pageType);
			ISettingsPage sp = p as ISettingsPage;

			// get that altnode and shove it in, rudimentary, yet gets the job done! :)

			ISettingsPage topPage = this.pageStack.Peek() as ISettingsPage;

			if (sp != null && topPage != null && topPage.Node != null && topPage.Node.AltNode != null) {
				SettingsNode n = topPage.Node.AltNode;

				this.SetSettingsPageStuff(sp, n);
			}
		
			if (p != null) {
				this.pageStack.Push(p);
			}
		}


		//
		// get stuff from settings nodes, update it on the pages
		//
		private void SetSettingsPageStuff(ISettingsPage page, SettingsNode node) {
			// Links page and node both ways; the page's node is what activation, deactivation and
			// syncing read.
			page.Node = node;

			node.Page = page;

			if (page.Title2 != null) {
				ZString nodelabel    = node.Label;
				ZString nodepagetext = node.PageTitle;

				// PageTitle wins over Label; when both are null or empty the title text is left as
				// it was.
				if (nodepagetext != (ZString)null && nodepagetext != ZStrings.Empty) {
					page.Title2.Text = nodepagetext;
				} else
				if (nodelabel != (ZString)null && nodelabel != ZStrings.Empty) {
					page.Title2.Text = nodelabel;
				}
			}

			if (page.Detail != null && node.Detail != (ZString)null && node.Detail != ZStrings.Empty) {
				page.Detail.Text = node.Detail;
			}

			if (page.Icon != null && node.Icon != null) {
				page.Icon.Image = node.Icon;
			}
		}

		private void SetSettingsPageChoices(ISettingsPage page, SettingsNodeChoice node) {
			if (node != null && page.List != null) {
				page.List.Model = node.Choices;
				// Choices are synced after becoming the list model and before SelectedIndex is
				// read, so the selection shown is current.
				node.SyncChoices();

				if (node.Choices.SingleSelect) {
					// In single-select lists the cursor starts on the selected choice, or on the
					// first one when none is selected.
					page.List.Index = (!node.Choices.NoneSelected) ? node.Choices.SelectedIndex : 0;
				}

				SettingsChoicesGizmo schoices = page.List as SettingsChoicesGizmo;

				if (schoices != null) {
					schoices.PageStack = this.pageStack;

					// NOTE: A dock that is not found is not set up yet, assume that
					//  its parent will call SetSettingsPageChoices again later when it is ready
					if (node.NeedsDockAndDockNotFound) {
						schoices.Visible = false;
					}

					// Whenever the choices gizmo is hidden, the footer is shown.
					if (!schoices.Visible && page.Footer2 != null) {
						page.Footer2.Visible = true;
					}

					if (node.AutoSizeChoices) {
						ZRectangle r = schoices.Bounds;

						// make the choices grow up as needed
						r.Y -= r.Height * (node.Choices.Count - 1);

						r.Height *= node.Choices.Count;

						schoices.Bounds = r;
					}
				}
			}
		}
		private void SetSettingsPageDataList(ISettingsPage page, SettingsNodeDataList node) {
			if (node != null) {
				// The data list is resolved before it is read, and is shown starting at the node's
				// initial index.
				node.ResolveDataList();

				if (page.List != null && node.DataList != null) {
					page.List.SetModel(node.DataList, node.InitialIndex);
				}
			}
		}
		private void SetSettingsPageRange(ISettingsPage page, SettingsNodeRange node) {
			if (node != null && page.Slider != null) {
				// Slider and its text display share the same Range object.
				page.Slider.Range      = node.Range;
				page.SliderText.Model  = node.Range;
				page.Slider.PageStack  = this.pageStack;
			}
		}
		private void SetSettingsPageInfo(ISettingsPage page, SettingsNodeInfo node) {
			if (node != null) {
				// Info is refreshed before becoming the list model; a line height is applied only
				// when positive.
				node.UpdateInfo();

				if (page.List != null) {
					page.List.Model = node.Info;

					if (node.LineHeight > 0) {
						page.List.LineHeight = node.LineHeight;
					}
				}
			}
		}
		private void SetReferringNode(ISettingsReferringNodeProvider r, ISettingsActionProvider s) {
			if (r != null && s != null) {
				r.ReferringNode = s;
			}
		}


		//
		// create stuff
		//
		private PageGizmo CreatePage(System.Type pageType) {
			// Needs a public parameterless constructor declared on the type itself; without one
			// GetConstructor returns null and the Invoke call throws NullReferenceException.
			ConstructorInfo c = pageType.GetConstructor(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance, null, System.Type.EmptyTypes, null);
			return (PageGizmo)c.Invoke(null);
		}
		private SettingsNode CreateNode(System.Type nodeType, SettingsNode node) {
			ConstructorInfo c = nodeType.GetConstructor(BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Instance, null, System.Type.EmptyTypes, null);
			// The new node gets the placeholder's data through CloneSome; Model, DataList and Icon
			// are copied only when the new type did not set them, so the new type's own values
			// win.
			SettingsNode n = (SettingsNode)c.Invoke(null);

			n.CloneSome(node);

			if (n.Model == null)        { n.Model    = node.Model;    }
			if (n.DataList == null)     { n.DataList = node.DataList; }
			if (n.Icon == null)         { n.Icon     = node.Icon;     }

			return n;
		}

		/// <summary>
		/// This is used for gesture drawer support.
		/// </summary>
		/// <returns>
		/// A <see cref="IDrawerProvider"/>
		/// </returns>
		public IDrawerProvider CurrentNodeAsDrawerProvider()
		{
			// Returns the top page's node only when it implements IDrawerProvider; otherwise, or
			// with no stack or node, returns null.
			if (this.pageStack != null)
			{
				ISettingsPage rootPage = this.pageStack.Peek() as ISettingsPage;
				if (rootPage != null && rootPage.Node != null)
				{
					IDrawerProvider drawerProvider = rootPage.Node as IDrawerProvider;
					if (drawerProvider != null) return drawerProvider;
				}
			}
			return null;
		}
	}

}
