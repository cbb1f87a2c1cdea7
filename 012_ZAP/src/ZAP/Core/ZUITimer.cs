/*
 * An inactivity timer: every non-idle ZUIEvent seen while it runs restarts the countdown, so it
 * expires only after a full delay without such events. It also follows suspension events for its
 * own context. On suspend it records whether it was running and stops. While suspended, Reset and
 * Cancel only record the wanted state in wasActive. On resume it restarts with the stored delay if
 * it should be running.
 */
namespace ZAP.Core
{
    public class ZUITimer : ZTimer
    {
        private bool suspended;
        private bool wasActive;

        public ZUITimer() : this((ZString) null, 0)
        {
            // empty
        }

        public ZUITimer(int delay) : this((ZString) null, delay)
        {
            // empty
        }

        public ZUITimer(ZString name) : this(name, 0)
        {
            // empty
        }

        public ZUITimer(ZString name, int delay) : base(name, delay)
        {
            // The base constructor has already run. With a positive delay it has called the
            // overridden RegisterEvents, so UI and suspension events are registered as well.
            suspended = context.Suspended;
            wasActive = false;
        }

        protected override void RegisterEvents()
        {
            // Checked before the base call sets registered, so the extra event types are added
            // only together with DelayEvent.
            if (!registered) {
                context.RegisterEventHandler(this, typeof(ZUIEvent));
                context.RegisterEventHandler(this, typeof(ZAppletSuspensionEvent));
            }
            base.RegisterEvents();
        }

        protected override void UnregisterEvents()
        {
            if (registered) {
                context.UnregisterEventHandler(this, typeof(ZUIEvent));
                context.UnregisterEventHandler(this, typeof(ZAppletSuspensionEvent));
            }
            base.UnregisterEvents();
        }

        public override void Reset(int delay)
        {
            if (suspended)
                wasActive = (delay > 0);
            else
                base.Reset(delay);
        }

        public override void Cancel()
        {
            if (suspended)
                wasActive = false;
            else
                base.Cancel();
        }

        public override bool HandleEvent(ZEvent evt)
        {
            // Idle events do not restart the countdown. Returning false does not claim the UI
            // event.
            if (evt is ZUIEvent) {
                if (!(evt is ZIdleEvent)
                    && delayEvent != null)
                    Reset();
                return false;
            }

            ZAppletSuspensionEvent suspensionEvent = evt as ZAppletSuspensionEvent;
            if (suspensionEvent != null
                && suspensionEvent.Context == context) {
                // wasActive is taken before Cancel, and Cancel runs while suspended is still
                // false, so it really stops the timer instead of only recording state.
                if (suspensionEvent.Suspended) {
                    wasActive = (delayEvent != null);
                    Cancel();
                    suspended = true;
                } else {
                    suspended = false;
                    if (wasActive) {
                        Reset();
                        wasActive = false;
                    }
                }
            }
            // DelayEvents, and suspension events after the bookkeeping above, go to the base
            // handler for expiry handling.
            return base.HandleEvent(evt);
        }
    }
}
