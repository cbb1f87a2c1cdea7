/*
 * A one-shot timer built on the event queue of the ZContext it captures at construction. Starting
 * it posts a DelayEvent stamped ZTime.Now plus the delay, and when that same event object reaches
 * HandleEvent the OnTimerExpire subscribers are called with the event's time. The timer is
 * registered as a DelayEvent handler only while an event is pending, and the registered flag keeps
 * registration from being repeated. Reset, Cancel and Fire all cancel the pending event first.
 * Because a subscriber may call Reset inside its callback, the pending event is checked again
 * after subscribers run.
 */
using System;
using System.Runtime.CompilerServices;

namespace ZAP.Core
{
    public class ZTimer : IZEventHandler, IDisposable
    {
        public delegate void TimerFiredDelegate(ZTimer timer, long time);

        /// <summary>
        /// The posted event still waiting to fire, or null when none is pending. Running reports
        /// exactly this, and HandleEvent matches by reference against it so that stale or foreign
        /// DelayEvents are ignored.
        /// </summary>
        protected DelayEvent delayEvent;
        protected int delay;
        protected ZString name;
        protected ZContext context;
        /// <summary>
        /// Tracks whether this instance is registered with the context, so Register and Unregister
        /// run at most once per state change.
        /// </summary>
        protected bool registered = false;

        private event TimerFiredDelegate onTimerExpire;
        public event TimerFiredDelegate OnTimerExpire
        {
            add { onTimerExpire += value; }
            remove { onTimerExpire -= value; }
        }

        /// <summary>
        /// Its time is fixed at construction. For example, delay 500 created when ZTime.Now is 1000
        /// gets time 1500. It keeps the owning timer so its parameter string names it.
        /// </summary>
        protected sealed class DelayEvent : ZEvent
        {
            public readonly ZTimer Timer;

            public DelayEvent(int delay, ZTimer timer)
                : base(ZTime.Now + delay)
            {
                Timer = timer;
            }

            public override string ToParamString()
            {
                return String.Format("{0},{1}",
                                     base.ToParamString(),
                                     Timer.ToParamString());
            }
        }

        public ZTimer() : this((ZString) null, 0)
        {
            // empty
        }

        public ZTimer(int delay) : this((ZString) null, delay)
        {
            // empty
        }

        public ZTimer(ZString name) : this(name, 0)
        {
            // empty
        }

        /// <summary>
        /// A delay of zero or less leaves the timer idle and unregistered. A positive delay
        /// registers the handler before posting the event.
        /// </summary>
        public ZTimer(ZString name, int delay)
        {
            this.name = name;
            context = ZContext.Context;
            registered = false;

            this.delay = delay;
            if (delay > 0) {
                RegisterEvents();
                delayEvent = new DelayEvent(delay, this);
                context.PostEvent(delayEvent);
            }
        }

        public int Delay
        {
            get { return delay; }
        }

        public bool Running
        {
            get { return (delayEvent != null); }
        }

        public ZString Name
        {
            get { return name; }
        }

        public void Reset()
        {
            Reset(delay);
        }

        /// <summary>
        /// Any pending event is cancelled before a new one is posted, so a restart times from now
        /// rather than from the earlier start. The delay is stored so the parameterless Reset
        /// reuses it. A delay of zero or less leaves the timer stopped and unregistered.
        /// </summary>
        public virtual void Reset(int delay)
        {
            this.delay = delay;
            if (delayEvent != null) {
                context.CancelEvent(delayEvent);
                delayEvent = null;
            }
            if (delay > 0) {
                delayEvent = new DelayEvent(delay, this);
                context.PostEvent(delayEvent);
            }
            if (delayEvent != null)
                RegisterEvents();
            else
                UnregisterEvents();
        }

        public virtual void Cancel()
        {
            if (delayEvent != null) {
                context.CancelEvent(delayEvent);
                delayEvent = null;
            }
            UnregisterEvents();
        }

        /// <summary>
        /// Runs subscribers at once with the current time after dropping any pending event. If a
        /// subscriber restarted the timer, the registration stays in place.
        /// </summary>
        public void Fire()
        {
            if (delayEvent != null) {
                context.CancelEvent(delayEvent);
                delayEvent = null;
            }
            if (onTimerExpire != null)
                onTimerExpire(this, ZTime.Now);
            if (delayEvent == null)
                UnregisterEvents();
            else
                RegisterEvents();
        }

        /// <summary>
        /// The field is cleared before subscribers run, so a Reset from within a callback posts a
        /// new event that is kept. The handler is unregistered only when no new event was posted.
        /// Returns true only for this timer's own pending event.
        /// </summary>
        public virtual bool HandleEvent(ZEvent evt)
        {
            DelayEvent delayEvent = evt as DelayEvent;
            if (delayEvent != null && delayEvent == this.delayEvent) {
                this.delayEvent = null;
                if (onTimerExpire != null)
                    onTimerExpire(this, evt.Time);
                if (this.delayEvent == null)
                    UnregisterEvents();
                return true;
            }
            return false;
        }

        public string ToParamString()
        {
            return String.Format("ZTimer({0})", Name);
        }

        /// <summary>
        /// Cancels the pending event, unregisters and drops all subscribers.
        /// </summary>
        public virtual void Dispose()
        {
            if (delayEvent != null)
                context.CancelEvent(delayEvent);
            UnregisterEvents();
            onTimerExpire = null;
        }

        protected virtual void RegisterEvents()
        {
            if (!registered) {
                context.RegisterEventHandler(this, typeof(DelayEvent));
                registered = true;
            }
        }

        protected virtual void UnregisterEvents()
        {
            if (registered) {
                context.UnregisterEventHandler(this, typeof(DelayEvent));
                registered = false;
            }
        }
    }
}
