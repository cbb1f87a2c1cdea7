/*
 * Wraps a native FM transmitter object. Simple properties read or write named native fields, while
 * indexed frequency and preset lookups use dedicated native calls that turn any non-OK result into
 * a ZException. Setting Enabled to a different value starts a polling timer that rereads the
 * enabled field each tick for up to ten ticks, and distributes a ZDockFMXmitStatusChangeEvent when
 * it sees the change. Subscribers receive that event through a per-thread FMXmitProxy registered
 * with ZContext.Context. The first subscription on a thread requests the event type from
 * ZEventDistributor, and removing the last one releases it.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

using ZAP.Core;

namespace ZAP.Device
{
    /// <summary>
    /// Interface to FM transmitter, if present
    /// </summary>
    public sealed class ZFMTransmitter : ZObject
    {

        public delegate void FMStatusChangeDelegate(bool fmTransmitterOn);

        #region Constructors
        public ZFMTransmitter(IntPtr obj) : base(obj)
        {
        }
        #endregion Constructors

        /// <summary>
        /// Keys naming fields of the native transmitter, read through GetIntField and written
        /// through SetIntField.
        /// </summary>
        private static readonly ZString EnabledField = "enabled";
        private static readonly ZString NumAvailableFrequenciesField = "numAavailableFrequencies";
        private static readonly ZString BroadcastFrequencyField = "broadcastFrequency";
        private static readonly ZString NumPresetsField = "numPresets";
        private static readonly ZString BroadcastPresetField = "broadcastPreset";
        
        /// <summary>
        /// startValue holds the enabled state read just before the last Enabled assignment. Both
        /// fields live on the instance, so a second assignment during a watch resets the countdown
        /// to 10 and replaces the value any running timer compares against.
        /// </summary>
        private bool startValue;
        private int fmStateChangeWatcherCountdown;

        #region P/Invoke
        [DllImport("__Internal", EntryPoint = "NZFMTransmitter_GetAvailableFrequency", CharSet=CharSet.Ansi)]
        private static extern ZResultCode NZFMTransmitter_GetAvailableFrequency(IntPtr obj, int index, out int frequency);

        [DllImport("__Internal", EntryPoint = "NZFMTransmitter_GetPresetFrequency", CharSet=CharSet.Ansi)]
        private static extern ZResultCode NZFMTransmitter_GetPresetFrequency(IntPtr obj, int preset, out int frequency);

        [DllImport("__Internal", EntryPoint = "NZFMTransmitter_SetPresetFrequency", CharSet=CharSet.Ansi)]
        private static extern ZResultCode NZFMTransmitter_SetPresetFrequency(IntPtr obj, int preset, int frequency);
        #endregion P/Invoke

        #region Fields
        public bool Enabled
        {
            get
            {
                // Any nonzero field value counts as enabled.
                return (GetIntField(EnabledField) != 0);
            }
            set
            {
                // The current state is captured before the write, so the watcher compares against
                // the pre-change value. Assigning the value already in effect still writes it but
                // starts no watcher, so no event follows.
                startValue = (GetIntField(EnabledField) != 0);
                if (startValue != value)
                {
                    StartStateChangeWatcher();
                }
                SetEnabled(value);
            }
        }

        public int NumAvailableFrequencies
        {
            get
            {
                return GetIntField(NumAvailableFrequenciesField);
            }
        }

        /// <summary>
        /// Reads the count once and fills each slot with a separate native call. A count of 0 gives
        /// an empty array; a negative count makes the allocation throw OverflowException; a failing
        /// index throws ZException and discards the partial array.
        /// </summary>
        public int[] AvailableFrequencies
        {
            get
            {
                int[] freqAray = new int[NumAvailableFrequencies];
                for (int i = 0; i < freqAray.Length; i++)
                {
                    freqAray[i] = GetAvailableFrequency(i);
                }
                return freqAray;
            }
        }

        /// <summary>
        /// Frequency and preset setters write their fields directly; unlike Enabled, no watcher or
        /// event follows them.
        /// </summary>
        public int BroadcastFrequency
        {
            get
            {
                return GetIntField(BroadcastFrequencyField);
            }
            set
            {
                SetBroadcastFrequency(value);
            }
        }

        public int NumPresets
        {
            get
            {
                return GetIntField(NumPresetsField);
            }
        }

        public int BroadcastPreset
        {
            get
            {
                return GetIntField(BroadcastPresetField);
            }
            set
            {
                SetBroadcastPreset(value);
            }
        }
        #endregion Fields

        #region Methods
        /// <summary>
        /// Each thread gets one instance, kept in a thread data slot and registered with
        /// ZContext.Context only for ZDockFMXmitStatusChangeEvent when it is first built through
        /// MyProxy.
        /// </summary>
        internal sealed class FMXmitProxy : IZEventHandler
        {
            internal ZString name;
            internal FMStatusChangeDelegate dockFMXmitChangeDelegates;

            internal FMXmitProxy()
            {
                name = ZString.Concat((ZString)"ZDock.FMXMitProxy.", ZContext.Context.Name);
                ZContext.Context.RegisterEventHandler(this, typeof(ZDockFMXmitStatusChangeEvent));
                Thread.SetData(proxySlot, this);
            }

            private static LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot();
            internal static FMXmitProxy MyProxy
            {
                get
                {
                    FMXmitProxy proxy = Thread.GetData(proxySlot) as FMXmitProxy;
                    if (proxy == null)
                    {
                        proxy = new FMXmitProxy();
                    }
                    return proxy;
                }
            }

            // event handling interface
            public ZString Name
            {
                get
                {
                    return name;
                }
            }

            /// <summary>
            /// Forwards the event's FMStatus when this thread has subscribers, and always returns
            /// false.
            /// </summary>
            public bool HandleEvent(ZEvent evt)
            {
                ZDockFMXmitStatusChangeEvent fe = evt as ZDockFMXmitStatusChangeEvent;
                if (fe != null && dockFMXmitChangeDelegates != null)
                {
                    dockFMXmitChangeDelegates(fe.FMStatus);
                }
                return false;
            }
        } // end of class FMXmitProxy

        /// <summary>
        /// Add and remove must run on the same thread because both use the calling thread's proxy.
        /// The event type is requested when this thread's list stops being empty and released when
        /// a removal empties it.
        /// </summary>
        public static event FMStatusChangeDelegate OnFMTransmitterStateChange
        {
            add
            {
                FMXmitProxy eventProxy = FMXmitProxy.MyProxy;
                if (eventProxy.dockFMXmitChangeDelegates == null)
                {
                    ZEventDistributor.Instance.RequestEvent(typeof(ZDockFMXmitStatusChangeEvent));
                }
                eventProxy.dockFMXmitChangeDelegates += value;
            }
            remove
            {
                FMXmitProxy eventProxy = FMXmitProxy.MyProxy;
                eventProxy.dockFMXmitChangeDelegates -= value;
                if (eventProxy.dockFMXmitChangeDelegates == null)
                {
                    ZEventDistributor.Instance.UnrequestEvent(typeof(ZDockFMXmitStatusChangeEvent));
                }
            }
        }

        // For the moment, we haven't support for registering a callback within native land, and so
        // we just cycle a timer to check for the result, which is java speak for a cheesy hack.
        private void StartStateChangeWatcher()
        {
            // Resets the countdown before building the timer, so each new watch gets all ten
            // ticks.
            fmStateChangeWatcherCountdown = 10; // 1 second timeout
            // Each watch builds its own ZTimer. The timer is passed back into StateChangeWatcher,
            // so the handler can cancel or reset that same timer.
            ZTimer stateChangeWatcher = new ZTimer(100);  // check every .1 seconds for a status change
            stateChangeWatcher.OnTimerExpire += new ZTimer.TimerFiredDelegate(StateChangeWatcher);
        }

        /// <summary>
        /// Each tick decrements the countdown and rereads the native enabled field. A differing
        /// value distributes one event and cancels the timer; an unchanged value rearms it while
        /// the countdown is still above zero. If the change appears on the third tick, the
        /// countdown is 7 when the event goes out. If it never appears, the tenth tick drops the
        /// countdown to 0 and the timer is cancelled with no event.
        /// </summary>
        private void StateChangeWatcher(ZTimer timer, long time)
        {
            fmStateChangeWatcherCountdown--;
            bool finished = true;

            bool endValue = (GetIntField(EnabledField) != 0);
            if (startValue != endValue)
            {  // the value changed, we need to send an event
                ZEventDistributor.Instance.DistributeEvent(new ZDockFMXmitStatusChangeEvent(endValue));

            }
            else if (fmStateChangeWatcherCountdown > 0)
            { // value didn't change but we still have time left
                finished = false;
            }

            if (finished)
            {  // we can quit monitoring
                timer.Cancel();
            }
            else
            {  // start the timer again
                timer.Reset();
            }
        }

        /// <summary>
        /// Writes 1 or 0 directly and bypasses the watcher, so calling it instead of the Enabled
        /// setter distributes no state change event.
        /// </summary>
        public void SetEnabled(bool value)
        {
            SetIntField(EnabledField, (value == true) ? 1 : 0);
        }

        /// <summary>
        /// AvailableFrequencies calls this for each index from 0 to NumAvailableFrequencies - 1.
        /// Any non-OK native result throws ZException naming this object and the index.
        /// </summary>
        public int GetAvailableFrequency(int index)
        {
            int answer;
            ZResultCode result = NZFMTransmitter_GetAvailableFrequency(_obj, index, out answer);
            if (result != ZResultCode.OK)
            {
                throw new ZException(result, "{0}.GetAvailableFrequency({1})", this, index);
            }
            return answer;
        }

        public void SetBroadcastFrequency(int frequency)
        {
            SetIntField(BroadcastFrequencyField, frequency);
        }

        /// <summary>
        /// Preset frequencies go through native calls that return a result code, unlike
        /// BroadcastPreset, which is a plain field. A non-OK code throws ZException naming the
        /// preset and, for the setter, the frequency.
        /// </summary>
        public int GetPresetFrequency(int preset)
        {
            int answer;
            ZResultCode result = NZFMTransmitter_GetPresetFrequency(_obj, preset, out answer);
            if (result != ZResultCode.OK)
            {
                throw new ZException(result, "{0}.GetPresetFrequency({1})", this, preset);
            }
            return answer;
        }

        public void SetPresetFrequency(int preset, int frequency)
        {
            ZResultCode result = NZFMTransmitter_SetPresetFrequency(_obj, preset, frequency);
            if (result != ZResultCode.OK)
            {
                throw new ZException(result, "{0}.SetPresetFrequency({1}, {2})",
                        this, preset, frequency);
            }
        }

        public void SetBroadcastPreset(int preset)
        {
            SetIntField(BroadcastPresetField, preset);
        }
        #endregion Methods
    }
}
