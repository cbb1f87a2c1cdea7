using System;

using ZAP.Core;

namespace ZAP.Device
{
	public class ZPowerManagerEvent : ZResponseEvent
	{
		public ZPowerManagerEvent()
		{
		}

		public ZPowerManagerEvent(IntPtr obj) 
            : base(obj)
        {
        }
	}

    public class ZWakeEvent : ZPowerManagerEvent
    {
        public ZWakeEvent(WakeReason reason)
        {
            Reason = reason;
        }

        public WakeReason Reason;
    }

    public class ZSleepEvent : ZPowerManagerEvent
    {
        public ZSleepEvent(ZPowerManager.SleepNotificationType type)
        {
            NotificationType = type;
        }

        public ZPowerManager.SleepNotificationType NotificationType;
    }

    /// <summary>
    /// Posts an event to the zap server which starts and/or stops the screen 
    /// brightness adjustment timer (used for dimming of the screen after
    /// periods of inactivity).
    /// </summary>
    public class StartSleepTimerEvent : ZPowerManagerEvent
    {
       /// <summary>
       /// Built in managed code with no native object, carrying only the start flag.
       /// </summary>
       public StartSleepTimerEvent(bool startTimer)
        {
            Start = startTimer;
        }

        /// <summary>
        /// Start or stops the screen brightness adjustment timer. 
        /// </summary>
        /// <value> true starts the sleep timer, false stops it.</value>
        public bool Start = false;
    }

	public class ZPowerResetEvent : ZPowerManagerEvent
	{
		private static readonly ZString zap = (ZString) "zap";
		public readonly bool ZapOnly;

		public ZPowerResetEvent(IntPtr obj) : base(obj)
		{
			// Only a positive value sets ZapOnly; zero or a negative value gives false.
			int zapOnly = GetIntField ( zap );
			ZapOnly = ( zapOnly > 0 ? true : false );
			Dispose();
		}
	}

    /// <summary>
    /// Fired when the radio state changes and sleep timers are either enabled or disabled
    /// depending on the context.   Timers should be disabled under the following scenarios:
    /// OFF State / Zap manager state is no AppRunning  (not raised from GUI code)
    /// OFF State / Launching Characterizer  (not raised from GUI code)
    /// OFF State / Characterizer Running (raised from GUI code)
    /// Sleeping during standardby for battery longevity.
    /// </summary>
    public class ZPowerManagementFeatureEvent : ZPowerManagerEvent
    {
        // private enum defines flag bits;
        enum PowerMgmtFeatures
        {
            ScreenDimmingFlag = 2,
            DeviceSleepFlag = 1,
            All = 255
        };

        private static readonly ZString feature = (ZString)"feature";
        private static readonly ZString enable = (ZString)"enable";
        public readonly bool Enable;
		public readonly int FeatureFlags;
		public readonly bool DeviceSleep;
		public readonly bool ScreenDiming;

		public ZPowerManagementFeatureEvent(IntPtr obj ): base (obj)
		{
			int enabledField = GetIntField ( enable );// get int value
			// convert to bool
			Enable = ( enabledField > 0 ? true : false );

			FeatureFlags = GetIntField ( feature );// get int value

			// Bits are tested independently: feature 3 sets both flags, 2 only ScreenDiming, 0
			// neither.
			if ( ( FeatureFlags & (int)PowerMgmtFeatures.DeviceSleepFlag ) == (int)PowerMgmtFeatures.DeviceSleepFlag )
				DeviceSleep = true;

			if ( ( FeatureFlags & (int) PowerMgmtFeatures.ScreenDimmingFlag ) == (int)PowerMgmtFeatures.ScreenDimmingFlag )
				ScreenDiming = true;
		}

        /// <summary>
        /// This managed constructor leaves FeatureFlags at 0, even when the bools say sleep or
        /// dimming.
        /// </summary>
        public ZPowerManagementFeatureEvent(bool enable, bool deviceSleep, bool screenDiming)
        {
            this.Enable = enable;
            this.DeviceSleep = deviceSleep;
            this.ScreenDiming = screenDiming;
        }
    }

	public class ZGraphicsPowerStateChangeCompleteEvent : ZEvent
	{
		public readonly bool PoweringUp;
	
		public static readonly ZString zPoweringUp = "poweringUp";

		public ZGraphicsPowerStateChangeCompleteEvent(IntPtr obj) : base (obj)
		{
			int poweringUpVal = GetIntField ( zPoweringUp );
			// Any nonzero value means powering up; the object is disposed after the field is read.
			PoweringUp = ( poweringUpVal != 0 ? true : false);
			Dispose();
		}
	}
}
