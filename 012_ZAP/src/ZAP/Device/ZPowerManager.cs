/*
 * Runs the two-phase sleep handshake, wake and screen-power notifications, and the coma and reboot
 * paths. Subscribers to the static events are stored in a proxy for each thread, and that proxy
 * turns distributed events into delegate calls. Sleep() broadcasts a PreSleep notice and then
 * waits for every registered sleep delegate to acknowledge. The acknowledgement that completes the
 * count runs SleepWorker. SleepWorker then broadcasts Sleep, and after the next full round of
 * acknowledgements it calls the native sleep. A timer that starts with each round falls back to
 * Coma if the acknowledgements don't all arrive before it expires.
 */
#region

using System;
using System.Runtime.InteropServices;
using System.Threading;
using ZAP.Core;

#endregion

namespace ZAP.Device
{
	/// <summary>
	///     The power manager is a statically accessed class which provides access
	///     to its currently running instance.
	/// </summary>
	public class ZPowerManager : ZFacelessApplet, IZEventHandler
	{
        /// <summary>
        /// Passed to ZTimer.Reset each time a PreSleep or Sleep round begins.
        /// </summary>
        private const int kSleepDelegateTimeout = 15000;

        private ZTimer sleepDelegateTimer;
        private static readonly ZString sSleepDelegateTimer = "ZPowerManager.SleepDelegateTimer";

        /// <summary>
        /// Grows with each OnSleep add and shrinks with each remove, across all threads, and never
        /// goes below zero. Sleep and SleepWorker copy it into numSleepDelegatesInvoked at the
        /// start of each round.
        /// </summary>
        private int numRegisteredSleepDelegates;
        private int numSleepDelegatesInvoked;
        /// <summary>
        /// Guards the registration count and the response count. SleepWorker runs while this lock
        /// is held, so Increment and Decrement calls on other threads wait until it returns.
        /// </summary>
        private readonly object sleepDelegateCountLock;
        private int numSleepDelegateResponses;

		// static reference to self
		private static ZPowerManager instance;

        public static ZPowerManager Instance
        {
            get { return instance; }
        }

        #region Interfop
		// NZAP_Sleep() - DLLImports the MCA sleep interface
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern void NZAP_Sleep(out int wakeReason);

        // NZAP_EnterComaMode() - DLLImports the MCA sleep interface
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern void NZAP_EnterComaMode();

        // NZAP_Reboot() - DLLImports the MCA sleep interface
        [DllImport("__Internal", CharSet = CharSet.Ansi)]
        private static extern void NZAP_Reboot();
        #endregion

		/// <summary>
		/// Moves from PreSleep to Sleep to Unknown. SleepWorker reads it to decide which phase the
		/// finished round belonged to.
		/// </summary>
		private SleepNotificationType currentSleepNotifState = SleepNotificationType.Unknown;

        private readonly ZEventDistributor distributor = ZEventDistributor.Instance;

        public ZPowerManager()
		{
            sleepDelegateCountLock = new object();
			// The power manager has its own context, with below-normal priority. Posted timer
			// events are therefore handled on that context's thread, not on the caller's.
			ZContext context = new ZContext(ZAPManager.Instance.RootContext, "ZPowerManager", this, ThreadPriority.BelowNormal, null);
			context.WaitForRunning = true;
			context.Start();
		}

        public override void Start(params object[] args)
        {
            // Registering for the base ZEvent type makes this instance's HandleEvent see every
            // event posted to its context, and HandleEvent filters for StartSleepTimerEvent.
            ZContext.Context.RegisterEventHandler(this, typeof(ZEvent));
            ZEventDistributor.Instance.RequestEvent(typeof(StartSleepTimerEvent));
            
            sleepDelegateTimer = new ZTimer(sSleepDelegateTimer);
            sleepDelegateTimer.OnTimerExpire += SleepDelegateTimer;
        }

        #region Global Power Management

        //These delegates MUST be fast!!!
        public delegate void ScreenPowerChangeDelegate(bool poweredOn);

        public delegate void WakeDelegate(WakeReason reason); // Inform of arrival of Sleep/Wake notice
        public delegate void AcknowledgeSleepDelegate(); // Inform the power manager that routines for Sleep have completed
        public enum SleepNotificationType { PreSleep = 0, Sleep = 1, Unknown = -1 };
        public delegate void SleepDelegate(SleepNotificationType type, AcknowledgeSleepDelegate responseDelegate);

        #region ZPowerManagerProxy
        internal sealed class ZPowerManagerProxy : IZEventHandler
        {
            /// <summary>
            /// Each thread gets its own data slot value, so each thread that subscribes holds its
            /// own delegate lists and its own registration with its current ZContext.
            /// </summary>
            private static readonly LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot();
            internal ZPowerManagerProxy()
            {
                // Built from the name of the current context, so each context gets a distinct
                // proxy name.
                name = ZString.Concat("ZPowerManagerProxy.Proxy.", ZContext.Context.Name);
                ZContext.Context.RegisterEventHandler(this, typeof (ZPowerManagerEvent));
                ZContext.Context.RegisterEventHandler(this, typeof (ZGraphicsPowerStateChangeCompleteEvent));
                // Storing the proxy in the slot makes later MyPowerManagerProxy calls on this
                // thread return it, so a thread creates and registers at most one proxy.
                Thread.SetData(proxySlot, this);
            }

            internal static ZPowerManagerProxy MyPowerManagerProxy
            {
                get
                {
                    ZPowerManagerProxy proxy = (ZPowerManagerProxy) Thread.GetData(proxySlot);
                    if (proxy == null)
                    {
                        proxy = new ZPowerManagerProxy();
                    }
                    return proxy;
                }
            }

            internal ZString name;
            public ZString Name
            {
                get { return name; }
            }

            internal ScreenPowerChangeDelegate screenPowerChangeDelegates;
            internal WakeDelegate wakeDelegates;
            internal SleepDelegate sleepDelegates;
            /// <summary>
            /// Set once, on the first OnSleep add on this thread. It always points at the static
            /// SleepDelegateResponse.
            /// </summary>
            internal AcknowledgeSleepDelegate acknowledgeDelegate;
			
			#region IZEventHandler Implementation

            public bool HandleEvent(ZEvent evt)
            {
                ZGraphicsPowerStateChangeCompleteEvent screenEvent;
                screenEvent = evt as ZGraphicsPowerStateChangeCompleteEvent;
                // The three checks are independent, so an event that matches none of the types
                // calls no delegate.
                if (screenEvent != null)
                {
                    if (screenPowerChangeDelegates != null)
                    {
                        screenPowerChangeDelegates(screenEvent.PoweringUp);
                    }
                }

                ZWakeEvent wakeEvent;
                wakeEvent = evt as ZWakeEvent;
                if (wakeEvent != null)
                {
                    if (wakeDelegates != null)
                    {
                        wakeDelegates(wakeEvent.Reason);
                    }
                }

                ZSleepEvent sleepEvent;
                sleepEvent = evt as ZSleepEvent;
                if (sleepEvent != null)
                {
                    if (sleepDelegates != null)
                    {
                        // Each subscriber gets the same acknowledge callback and must call it once
                        // for each notice. Each call counts as one response toward the current
                        // round.
                        sleepDelegates(sleepEvent.NotificationType, acknowledgeDelegate);
                    }
                }
                return false;
            }

			#endregion
        }
        #endregion

        public static event ScreenPowerChangeDelegate OnScreenPowerChange
		{
			add
			{
                ZPowerManagerProxy proxy = ZPowerManagerProxy.MyPowerManagerProxy;
                // When this thread's list is still empty, the distributor is asked for the event
                // type before the first handler is added. Instance must already be set by Init, or
                // this line throws.
                if (proxy.screenPowerChangeDelegates == null)
                {
                    Instance.distributor.RequestEvent(typeof(ZGraphicsPowerStateChangeCompleteEvent));
                }
                proxy.screenPowerChangeDelegates += value;
			}
			remove
			{
                ZPowerManagerProxy proxy = ZPowerManagerProxy.MyPowerManagerProxy;
                proxy.screenPowerChangeDelegates -= value;
                // The event is unrequested only when this thread's list has become empty. If
                // Shutdown already cleared the instance, the unrequest step is skipped.
                if (proxy.screenPowerChangeDelegates == null)
                {
                    ZPowerManager pm = ZPowerManager.Instance;
                    if (pm != null)
                    {
                        pm.distributor.UnrequestEvent(typeof(ZGraphicsPowerStateChangeCompleteEvent));
                    }
                }
			}
		}

        public static event WakeDelegate OnWake
		{
			add
			{
                ZPowerManagerProxy proxy = ZPowerManagerProxy.MyPowerManagerProxy;
                if (proxy.wakeDelegates == null)
                {
                    Instance.distributor.RequestEvent(typeof(ZWakeEvent));
                }
                proxy.wakeDelegates += value;
			}
			remove
			{
                ZPowerManagerProxy proxy = ZPowerManagerProxy.MyPowerManagerProxy;
                proxy.wakeDelegates -= value;
                if (proxy.wakeDelegates == null)
                {
                    ZPowerManager pm = ZPowerManager.Instance;
                    if (pm != null)
                    {
                        pm.distributor.UnrequestEvent(typeof (ZWakeEvent));
                    }
                }
			}
		}

        public static event SleepDelegate OnSleep
		{
			add
			{
                ZPowerManagerProxy proxy = ZPowerManagerProxy.MyPowerManagerProxy;
                if (proxy.sleepDelegates == null)
                {
                    Instance.distributor.RequestEvent(typeof(ZSleepEvent));
                }
                proxy.sleepDelegates += value;
                if (proxy.acknowledgeDelegate == null)
				{
                    proxy.acknowledgeDelegate = new AcknowledgeSleepDelegate(ZPowerManager.SleepDelegateResponse);
                }
                // Counted for every add, including repeats of the same handler, so a handler added
                // twice must acknowledge twice.
                Instance.IncrementSleepDelegateCount();
			}
			remove
			{
                ZPowerManagerProxy proxy = ZPowerManagerProxy.MyPowerManagerProxy;
                proxy.sleepDelegates -= value;
                ZPowerManager pm = ZPowerManager.Instance;
                if (pm != null)
                {
                    if (proxy.sleepDelegates == null)
                    {
                        pm.distributor.UnrequestEvent(typeof (ZSleepEvent));
                    }
                    // Decremented even when the removed handler was never added. The clamp in
                    // DecrementSleepDelegateCount keeps the count from going negative.
                    pm.DecrementSleepDelegateCount();
                }
            }
        }

        public static void Init()
        {
            ZLog.Log(ZLog.ID.PowerManagement, "PowerManagement init");
            ZPowerManager.instance = new ZPowerManager();
        }

        public static void Shutdown()
        {
            // Only the static reference is cleared. The context started by the constructor is not
            // stopped here.
            ZPowerManager.instance = null;
        }

        public void NotifyWakeFromFakeSleep()
        {
            // Sends subscribers a wake notice without calling the native sleep or waking the
            // components.
            Instance.distributor.DistributeEvent(new ZWakeEvent(WakeReason.WakeFromFakeSleep));
        }

        #endregion

        #region Scheduled Sleep/Wake

        #region Coma Mode
        /// <summary>
        /// Release our hold on resources and try to turn things off.  This is the case where we don't
        /// have possession of the XPT.
        /// </summary>
        public void Coma()
        {
            string message = "Entering Coma Mode";
            ZLog.Log(ZLog.ID.PowerManagement, message);

            // Because we're not in control of the "Sleep" call... via this direct technique, 
            // let's make an attempt to shut down things that are 
            ZComponent.SleepAll(ZSleepMode.Coma);

            NZAP_EnterComaMode();
        }
        #endregion

        #region Reboot

        /// <summary>
        /// Release our hold on resources and try to turn things off.  This is the case where we don't
        /// have possession of the XPT.
        /// </summary>
        public void Reboot()
        {
            string message = "Entering Reboot Mode";
            ZLog.Log(ZLog.ID.PowerManagement, message);

            // Because we're not in control of the "Sleep" call... via this direct technique, 
            // let's make an attempt to shut down things that are 
            ZComponent.SleepAll(ZSleepMode.Coma);

            NZAP_Reboot();
        }

        #endregion

        /// <summary>
        /// Runs when a round of acknowledgements has not completed within kSleepDelegateTimeout,
        /// and it forces coma mode.
        /// </summary>
        private void SleepDelegateTimer(ZTimer timer, long time)
        {
            string msg = "DateTime={0}, WiFiPower={1}, Why={2}";
            string str = string.Format(msg, DateTime.Now, 0, "Sleep delegate didn't respond in time.  Entering Coma mode.");
            ZLog.Log(ZLog.ID.PowerManagement, str);
            Coma();
        }

        #region Normal Sleep
        private void SleepWorker()
        {
            // Reached from Instance_SleepDelegateResponse while sleepDelegateCountLock is held,
            // after the last expected acknowledgement of a round.
            if (currentSleepNotifState == SleepNotificationType.PreSleep)
            {
                numSleepDelegateResponses = 0;
                // Takes a fresh copy of the registration count for the Sleep round, and the
                // responses restart at zero. For example, with 3 subscribers the Sleep phase
                // begins only after 3 more acknowledgements.
                numSleepDelegatesInvoked = numRegisteredSleepDelegates;

                // Posting a start request again calls ZTimer.Reset, so the Sleep round gets a full
                // timeout of its own.
                Context.PostEvent(new StartSleepTimerEvent(true));

                currentSleepNotifState = SleepNotificationType.Sleep;
                Instance.distributor.DistributeEvent(new ZSleepEvent(currentSleepNotifState));
            }
            else if (currentSleepNotifState == SleepNotificationType.Sleep)
            {
                // Cancels the timeout before the native sleep call, so a long sleep does not
                // trigger Coma.
                Context.PostEvent(new StartSleepTimerEvent(false));

                // Set back to Unknown before sleeping, so further acknowledgements after the wake
                // match neither branch.
                currentSleepNotifState = SleepNotificationType.Unknown;
                ZComponent.SleepAll(ZSleepMode.Obligatory);

                WakeReason reason;
                ZLog.Log(ZLog.ID.PowerManagement, "ZPowerManagement Entering sleep");
                // The wake reason comes back as a raw integer and is cast to WakeReason.
                // Components are woken before the ZWakeEvent is distributed.
                NZAP_Sleep(out int rawReason);
                reason = (WakeReason) rawReason;
                ZComponent.SleepAll(ZSleepMode.Wake);
                Instance.distributor.DistributeEvent(new ZWakeEvent(reason));
            }
        }

        public void Sleep()
        {
            // Starts the first round. The response count is reset and the registration count is
            // copied without taking the lock.
            currentSleepNotifState = SleepNotificationType.PreSleep;
            numSleepDelegateResponses = 0;
            numSleepDelegatesInvoked = numRegisteredSleepDelegates;

            // The timer is started through the power manager's own context, not from the caller's
            // thread.
            Context.PostEvent(new StartSleepTimerEvent(true));

            Instance.distributor.DistributeEvent(new ZSleepEvent(currentSleepNotifState));
        }

        #region Sleep Response Logic

        private void IncrementSleepDelegateCount()
		{
            lock (this.sleepDelegateCountLock)
			{
                this.numRegisteredSleepDelegates++;
			}
		}

        private void DecrementSleepDelegateCount()
		{
            lock (this.sleepDelegateCountLock)
			{
                this.numRegisteredSleepDelegates--;
                if (numRegisteredSleepDelegates < 0)
				{
                    this.numRegisteredSleepDelegates = 0; 
				}
			}
		}

        private static void SleepDelegateResponse()
        {
            ZPowerManager.Instance.Instance_SleepDelegateResponse(); 
        }

        private void Instance_SleepDelegateResponse()
		{
            lock (sleepDelegateCountLock)
            {
                numSleepDelegateResponses++;
                // Compares with >= so that extra acknowledgements beyond the copied count still
                // trigger the phase change without being lost. For example, invoked = 2 and
                // responses 1, 2 means the phase changes on the second response.
                if (numSleepDelegateResponses >= numSleepDelegatesInvoked)
                {
                    SleepWorker();
                }
            }
        }
        #endregion

        #endregion
        #endregion

        private bool OnSleepTimerEvent(StartSleepTimerEvent evt)
        {
            if (evt.Start)
            {
                ZLog.Log(ZLog.ID.PowerManagement, "ZPowerManagement starting coma mode timeout since OnSleepTimerEvent called with start= true");
                // Reset restarts the countdown, so when the Sleep round begins the PreSleep
                // timeout is replaced.
                sleepDelegateTimer.Reset(kSleepDelegateTimeout);
            }
            else
            {
                sleepDelegateTimer.Cancel();
            }
            
            return true;
        }

        public bool HandleEvent(ZEvent evt)
        {
            if (evt is StartSleepTimerEvent)
            {
                ZLog.Log(ZLog.ID.PowerManagement, "ZPowerManagement Handle Event: StartSleepTimerEvent");
                return this.OnSleepTimerEvent(evt as StartSleepTimerEvent);
            }
            return false;
        }

        ZString IZEventHandler.Name
        {
            get { return this.Name; }
        }

        #region PowerManager.Component
        /// <summary>
        ///     Component descriptor for the power manager.
        /// </summary>
        public class Component : ZComponent
        {
            /// <summary>
            /// Init builds the power manager, and its constructor uses
            /// ZAPManager.Instance.RootContext, so the ZAPManager component must be initialized
            /// first.
            /// </summary>
            private static readonly Type[] dependencies = new[] { typeof(ZAPManager.Component) };
            public override Type[] Dependencies
            {
                get { return dependencies; }
            }

            public override void Init()
            {
                ZPowerManager.Init();
            }

            public override void Shutdown()
            {
                ZPowerManager.Shutdown();
            }
        }
        #endregion
    }
}
