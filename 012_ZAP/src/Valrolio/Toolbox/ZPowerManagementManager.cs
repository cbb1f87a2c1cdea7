using System;
using System.Runtime.InteropServices;

using ZAP.Core;
using ZAP.Device;

namespace Valrolio.Toolbox
{
    /// <summary>
    /// Summary description for PowerManagementEvent.
    /// </summary>
    public class PowerManagementEvent : ZAP.Core.ZEvent
    {
        public PowerManagementEvent()
        {
        }
    }

    internal sealed class PMTimerResetEvent : PowerManagementEvent 
    {
        public PMTimerResetEvent()
        {
        }
    }

    internal sealed class PMSleepTimerResetEvent : PowerManagementEvent 
    {
        public PMSleepTimerResetEvent()
        {
        }
    }

    /// <summary>
    /// This will get fires when the device battery charge gets really low.  The Media
    /// Player will listen for this event and bring up the Jetpack low battery hard
    /// alert.
    /// </summary>
    public class BatteryTooLowEvent : PowerManagementEvent 
    {
        public BatteryTooLowEvent()
        {
        }
    }

    /// <summary>
    /// Fires when the device is about to power itself off due to low battery
    /// </summary>
    public class PoweringOffDeviceEvent : ZAP.Core.ZEvent
    {
        public PoweringOffDeviceEvent()
        {
        }
    }

    /// <summary>
    /// Fires when a request for a shared resource made through ZResourceManager must be
    /// refused due to a conflict (for example when one service wants to play audio but
    /// another service is already playing audio)
    /// </summary>
    public class ZResourceConflictEvent : PowerManagementEvent
    {
        /// <summary>
        /// Identifies the request so the resolution posted by PostResponse can be matched to it.
        /// </summary>
        internal ZString requestIdM;
        public ZString requestedDeviceM;
        public ZString conflictDevicM;
        public ZResourceManager.RequestReason reasonM;

        public ZResourceConflictEvent(
            ZString requestId,
            ZString requestedDevice,
            ZString conflictDevice,
            ZResourceManager.RequestReason reason
            )
        {
            requestIdM = requestId;
            requestedDeviceM = requestedDevice;
            conflictDevicM = conflictDevice;
            reasonM = reason;
        }

        /// <summary>
        /// Posts a resolution event carrying this request id and conflicting device, with the given
        /// grant decision.
        /// </summary>
        public void PostResponse(bool granted)
        {
            ZContext.Context.PostEvent(new ZResourceConflictResolutionEvent(requestIdM, granted, conflictDevicM));
        }
    }

    /// <summary>
    /// Internal response event which is posted after the user responds to a conflict proposal.
    /// </summary>
    public class ZResourceConflictResolutionEvent : PowerManagementEvent
    {
        public ZString                  requestIdM;
        public bool                     grantedM;
        public ZString                  conflictDeviceM;

        /// <summary>
        /// Created only within this assembly, through ZResourceConflictEvent.PostResponse.
        /// </summary>
        internal ZResourceConflictResolutionEvent(
            ZString requestId,
            bool granted,
            ZString conflictDevice
            )
        {
            requestIdM = requestId;
            grantedM = granted;
            conflictDeviceM = conflictDevice;
        }
    }

    /// <summary>
    /// Separate power settings for running on external power and on battery.
    /// </summary>
    public class DockSettings
    {
        public PowerSettings                   externalPower;
        public PowerSettings                   battery;
    }

    public class PowerSettings
    {
        /// <summary>
        /// Units differ between fields: the two screen timeouts are in seconds and SleepTimeout is
        /// in minutes, and 0 disables each of them.
        /// </summary>
        public int                      BacklightDimTimeout;        // Device will auto-dim if inactive. In Seconds - 0 = Off
        public int                      ScreenOffTimeout;           // deviceshuts down screen after inactivity. In Seconds - 0 = Off
        public int                      SleepTimeout;               // Device goes into low power sleep state.  In Minutes - 0 = Off
        /// <summary>
        /// Backlight level given as a percentage.
        /// </summary>
        public int                      BacklightOnPercent;         // What % of backlight should we turn on
        public int                      BacklightDimPercent;        // How dim do we get when the system is dimmed?
        public bool                     UseExternalCharger;         // Use auxilary charger to charge battery (where available)

        public bool                     SleepWhenAudioPlaying;      // Allow device to go to sleep while audio is playing
    }

    /// <summary>
    /// The ZPowerManagement Component
    /// The component manages power saving and system health related issues
    /// </summary>
    public class Component : ZComponent
    {
        /// <summary>
        /// These components are listed so the component framework can order this component after
        /// power and resource management.
        /// </summary>
        static readonly System.Type[] dependencies = new System.Type[]{typeof(ZPowerManager.Component), typeof(ZResourceManager.Component)};
        public override System.Type[] Dependencies { get { return dependencies; } }

        public Component()
        {
        }

        public override void Init() 
        {
        }

        /// <summary>
        /// Shutdown only logs; Init does nothing.
        /// </summary>
        public override void Shutdown()
        {            
            ZLog.Log(ZLog.ID.PowerManagement, "PowerManagement Module Shutdown!!");
        }
    }
}
