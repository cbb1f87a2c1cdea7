using System;
using System.Threading;

namespace ZAP.Core
{
    /// <summary>
    /// A named monitor: a lock with one condition, as the event queues and contexts use it.
    /// Enter may be nested by the owning thread.
    /// </summary>
    public class ZMonitor
    {
        private readonly ZString name;

        public ZMonitor(ZString name)
        {
            this.name = name;
        }

        public void Enter()
        {
            Monitor.Enter(this);
        }

        public void Exit()
        {
            Monitor.Exit(this);
        }

        /// <summary>
        /// Wakes one waiter. Callers need not hold the monitor (ZAPManager.Quit,
        /// ZContext.Exterminate do not); the pulse takes it for its own duration.
        /// </summary>
        public void Pulse()
        {
            Monitor.Enter(this);
            try
            {
                Monitor.Pulse(this);
            }
            finally
            {
                Monitor.Exit(this);
            }
        }

        /// <summary>
        /// Releases the monitor until pulsed, then takes it again.
        /// </summary>
        public bool Wait()
        {
            return Monitor.Wait(this);
        }

        /// <summary>
        /// As Wait, but gives up after wait milliseconds; returns false on time-out.
        /// </summary>
        public bool Wait(int wait)
        {
            return Monitor.Wait(this, wait);
        }
    }
}
