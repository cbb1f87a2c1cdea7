/*
 * Runs an alert as a stack of drawer pages whose lists offer nested options. The alert args supply
 * the page type, the root option and a timeout. Selecting an option runs its action, then either
 * pushes a further drawer built from the option's children or dismisses the alert with OK. Pages
 * are built by reflection from the args' page type, and pushing or popping them keeps the args'
 * transition in step with the top page. A timer, restarted by button and wheel input, cancels the
 * alert when it runs out; Apparate starts it and Disapparate stops it.
 */
using System;
using System.Reflection;
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Utils;

namespace ZAP.Gizmos
{
    // Provide common functionality for Alerts that use a drawer to communicate with the user
    // This "abstract" version doesn't take a transition strategy as an argument, but instead
    // derives it from the derived drawer page.  The derived classes are required to return a
    // exit transition for each drawer page.

    public class DrawerAlertArgs : ZAlertArgs
    {
        /// <summary>
        /// Page type built for every drawer; it needs a public parameterless constructor declared
        /// on the type itself, because the lookup uses DeclaredOnly.
        /// </summary>
        public Type DrawerPage;
        /// <summary>
        /// Passed to ButtonCanCloseDrawer and ButtonCanOpenDrawerAfterClose so subclasses can
        /// decide per drawer.
        /// </summary>
        public int WhichDrawer;
        /// <summary>
        /// Root of the option tree; its child options fill the first drawer page when these args
        /// are assigned as the gizmo's Model.
        /// </summary>
        public DrawerOption FirstDrawerOption = new DrawerOption(null);
        public DrawerOption SelectedOption;
        /// <summary>
        /// Copied to the gizmo's Timeout on assignment; a value of zero stops the timer.
        /// </summary>
        public int Timeout = 10000;

        /// <summary>
        /// Protected, so args are only built through subclasses, which fix the drawer number.
        /// </summary>
        protected DrawerAlertArgs(int which)
        {
            WhichDrawer = which;
        }

        public void AddOption(DrawerOption option)
        {
            FirstDrawerOption.AddOption(option);
        }
    }

    /// <summary>
    /// Subclasses supply the closing buttons, the hide transition and the page layout; the gizmo
    /// serves as its own alert view.
    /// </summary>
    public abstract class DrawerAlertGizmo : PageStackGizmo, ZAlertManager.IAlert
    {
        public DrawerAlertGizmo()
        {
            minPopDepth = 0;    // allow stack to drop below 1
            updateDelegate = HandleUpdate;
        }

        protected ZString drawerLabel;
        protected DrawerAlertArgs drawerAlertArgs;
        private ConstructorInfo drawerPageConstructor;
        private ZDataListDelegate updateDelegate;
        protected ZUITimer timeoutTimer;

        public ZAlertArgs Model
        {
            get
            {
                return drawerAlertArgs;
            }
            set
            {
                // The cast throws if the args are of any other type, so only DrawerAlertArgs can
                // drive this gizmo.
                drawerAlertArgs = (DrawerAlertArgs)value;
                // Looked up once here and reused by CreateDrawerPage for every nested drawer.
                drawerPageConstructor = drawerAlertArgs.DrawerPage.GetConstructor(
                    BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public, null,
                    System.Type.EmptyTypes, null);
                FillDrawerWithOptions(drawerAlertArgs.FirstDrawerOption);
                // Runs after the fill, so the args' timeout replaces the root option's timeout
                // that FillDrawerWithOptions just applied.
                Timeout = drawerAlertArgs.Timeout;
            }
        }

        public ZView View
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Kept apart from the timer so Apparate can restart the countdown with the last value.
        /// </summary>
        private int timeout = 10000;

        public int Timeout
        {
            get
            {
                return timeout;
            }
            set
            {
                timeout = value;
                UpdateTimer(timeout);
            }
        }

        public void HandleModelUpdate()
        {
        }

        abstract protected bool ButtonCanCloseDrawer(ZButton b, int d);

        public override bool HandleUIEvent(ZUIEvent evt)
        {
            // Any button or wheel input restarts the countdown, so the alert only times out while
            // the user is idle.
            if (evt is ZButtonEvent || evt is ZWheelEvent)
            {
                UpdateTimer(timeout);
            }

            ZButtonEvent b = evt as ZButtonEvent;
            if (b != null && b.State == ZButtonState.Pressed && ButtonCanCloseDrawer(b.Button, drawerAlertArgs.WhichDrawer))
            {
                // After the cancel, a button the subclass says may also open a drawer returns
                // false, leaving the event unhandled for the caller. Otherwise control falls
                // through and the event is consumed.
                ZAlertManager.Instance.DismissAlert(drawerAlertArgs, ZAlertResult.Cancel);
                if (ButtonCanOpenDrawerAfterClose(b.Button, drawerAlertArgs.WhichDrawer))
                {
                    return false;
                }
            }

            // The stack's result is ignored, so every event that reaches this line is reported as
            // handled.
            base.HandleUIEvent(evt);
            return true;
        }

        protected virtual bool ButtonCanOpenDrawerAfterClose(ZButton b, int d)
        {
            return false;
        }

        abstract protected void CalculateHideTransition(DrawerPageGizmo page);

        /// <summary>
        /// Performs the chosen option. An option with children pushes a new drawer and keeps the
        /// alert open, and so does a multi-select option. Anything else, including an item that
        /// isn't a DrawerOption, dismisses the alert with OK.
        /// </summary>
        public void HandleListSelection(BaseDataListGizmo list, IZDataItem item)
        {
            {
                DrawerOption drawerOption = item as DrawerOption;
                if (drawerOption != null)
                {
                    drawerOption.Perform();
                    if (FillDrawerWithOptions(drawerOption) || drawerOption.MultiSelect)
                    {
                        return;
                    }
                }
            }
            ZAlertManager.Instance.DismissAlert(drawerAlertArgs, ZAlertResult.OK);
        }

        public override void Add(PageGizmo p)
        {
            // The cast throws for pages that aren't DrawerPageGizmo. Each pushed page routes its
            // list selections to HandleListSelection, and the args' transition follows the new top
            // page.
            DrawerPageGizmo page = (DrawerPageGizmo)p;
            CalculateHideTransition(page);
            base.Add(page);
            page.List.OnSelect += HandleListSelection;
            drawerAlertArgs.Transition = page.NormalTransition;
        }

        public override PageGizmo Remove()
        {
            // The top page is unsubscribed in both branches, so a popped page, or the last page on
            // dismissal, stops reporting selections.
            DrawerPageGizmo page = (DrawerPageGizmo)base.Peek();
            page.List.OnSelect -= HandleListSelection;
            // With minPopDepth 0, this pops while more than one page remains. For example, with
            // two pages the top one goes and the args take the new top's transition. With one
            // page, that page stays on the stack and the whole alert is cancelled instead.
            if (Count > minPopDepth + 1)
            {
                base.Remove();
                drawerAlertArgs.Transition = ((DrawerPageGizmo)Peek()).NormalTransition;
            }
            else
            {
                drawerAlertArgs.Transition = page.NormalTransition;
                ZAlertManager.Instance.DismissAlert(drawerAlertArgs, ZAlertResult.Cancel);
            }
            return page;
        }

        /// <summary>
        /// Returns true only when the option has children and a page was built and pushed; a leaf
        /// returns false, which HandleListSelection takes as the cue to dismiss. The option's own
        /// timeout replaces the current one and restarts the timer, and the list index is set after
        /// the push.
        /// </summary>
        private bool FillDrawerWithOptions(DrawerOption option)
        {
            DrawerPageGizmo drawerPage = null;
            if (option.DrawerOptions != null && option.DrawerOptions.Count > 0)
            {
                drawerLabel = option.DrawerLabel;
                drawerPage = CreateDrawerPage(option.DrawerOptions);
                timeout = option.Timeout;
                UpdateTimer(timeout);
                if (drawerPage != null)
                {
                    Add(drawerPage);
                    drawerPage.List.Index = option.DrawerOptionSelectionIndex;
                    return true;
                }
            }
            return false;
        }

        private DrawerPageGizmo CreateDrawerPage(IZDataList options)
        {
            // Invokes the cached constructor with no arguments; the model is set before layout so
            // LayoutDrawerPage sees the options.
            DrawerPageGizmo page = (DrawerPageGizmo)drawerPageConstructor.Invoke(null);
            if (page != null)
            {
                page.List.Model = options;
                LayoutDrawerPage(page);
            }
            return page;
        }

        /// <summary>
        /// Lays out again whichever page is on top when list data changes.
        /// </summary>
        protected virtual void HandleUpdate(IZDataList list, ZDataListUpdate update, int pos, int nitems)
        {
            DrawerPageGizmo curPage = (DrawerPageGizmo)base.Peek();
            LayoutDrawerPage(curPage);
        }

        abstract protected void LayoutDrawerPage(DrawerPageGizmo page);

        /// <summary>
        /// The check reads the value passed, not the timeout field, so Disapparate's zero
        /// always stops the timer.
        /// </summary>
        private void UpdateTimer(int value)
        {
            // Zero cancels and drops the timer. Otherwise the first call creates a timer wired to
            // HideOnTimeout and later calls only reset it, so the handler is attached once.
            if (value == 0)
            {
                if (timeoutTimer != null)
                {
                    timeoutTimer.Cancel();
                    timeoutTimer = null;
                }
            }
            else if (timeoutTimer == null)
            {
                timeoutTimer = new ZUITimer(value);
                timeoutTimer.OnTimerExpire += HideOnTimeout;
            }
            else
            {
                timeoutTimer.Reset(value);
            }
        }

        public override void Apparate()
        {
            base.Apparate();
            // Restarts the countdown with the stored timeout each time the alert appears.
            UpdateTimer(timeout);
        }

        public override void Disapparate()
        {
            base.Disapparate();
            UpdateTimer(0);
        }

        private void HideOnTimeout(ZTimer timer, long time)
        {
            // Runs on expiry and cancels the alert using the current args.
            ZAlertManager.Instance.DismissAlert(Model, ZAlertResult.Cancel);
        }
    }
}
