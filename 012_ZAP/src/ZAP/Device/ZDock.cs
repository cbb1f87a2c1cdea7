/*
 * Exposes the docking station to managed code. The static Dock and Docked members ask native code
 * for the current dock handle and inflate it into a ZDock. That object's properties read named
 * fields of the native dock: kind, ID, model, version parts and status, plus attached FM
 * transmitter, light sensor, LED set, charger and external amp objects. Dock change and antenna
 * change notifications reach subscribers through a per-thread DockProxy, which registers with
 * ZContext.Context for both event types and forwards each event to the delegate list it holds.
 * Adding the first handler on a thread requests the event type from ZEventDistributor, and
 * removing the last one releases it.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

using ZAP.Core;

namespace ZAP.Device
{
    /// <summary>
    /// An instance of this class will only exist while the device is docked.
    /// The static properties of the class are for retreiving information
    /// about the device.
    /// </summary>
    public class ZDock : ZObject
    {
        /// <summary>
        /// Unexpected return value from ZDock.
        /// </summary>
        public sealed class ZDockException : Exception
        {
            /// <summary>
            /// The constructor is internal, so only this assembly raises it; UpdateFirmware throws
            /// it with the native result code in the message.
            /// </summary>
            internal ZDockException(string msg) : base(msg) { }
        };

        public delegate void DockAntennaChangeDelegate(bool antennaConnected);
        public delegate void DockChangeDelegate(ZDock dock);

        /// <summary>
        /// Values mirror the integer in the native kind field. Kind casts without checking, so an
        /// unlisted number such as 9 yields an unnamed DockKind value rather than an error.
        /// </summary>
        public enum DockKind
        {
            UnknownDock    =  0,
            UnpoweredDock  =  1,
            CableDock      =  2,
            HomeDock       =  3,
            CarDock        =  4,
            PortableDock   =  5,
            UniversalDock  =  6
        }

        public enum DockStatus
        {
            Application = 0,   // Normal state.
            Bootcode    = 1,   // Downloading firmware via USB (firmware read only mode)
            Upgrade     = 2,   // General upgrade mode (some parts writeable, some read only)
            CRC_Failed  = 3    // Firmware corrupted.  Flashing is necessary
        }

        #region P/Invoke
        /// <summary>
        /// Entry points are resolved from the host process itself ("__Internal"). GetDock returns
        /// the native dock handle, and Docked treats IntPtr.Zero as no dock.
        /// </summary>
        [DllImport("__Internal", EntryPoint = "NZDock_GetDock", CharSet = CharSet.Ansi)]
        private static extern IntPtr NZDock_GetDock();

        [DllImport("__Internal", EntryPoint = "NZDock_UpdateFirmware", CharSet = CharSet.Ansi)]
        private static extern ZResultCode NZDock_UpdateFirmware(IntPtr dock, IntPtr firmwareURI);

        [DllImport("__Internal", EntryPoint = "NZDock_Probe_HasExtAmp", CharSet = CharSet.Ansi)]
        private static extern int NZDock_Probe_HasExtAmp();
        #endregion P/Invoke

        #region Constructor
        /// <summary>
        /// Dock and Docked obtain instances through ZObject.Inflate on the handle from
        /// NZDock_GetDock.
        /// </summary>
        public ZDock(IntPtr obj) : base(obj)
        {
        }
        #endregion Constructor

        /// <summary>
        /// Each thread that touches OnDockChange or OnAntennaDockChange gets one instance, kept in
        /// a thread data slot so later accesses on that thread reuse it instead of registering
        /// again.
        /// </summary>
        internal sealed class DockProxy : IZEventHandler
        {
            internal ZString name;
            internal DockChangeDelegate dockChangeDelegates;
            internal DockAntennaChangeDelegate dockAntennaChangeDelegates;

            /// <summary>
            /// Registration for both event types happens before the slot is filled, so MyProxy only
            /// ever finds an instance that is already registered.
            /// </summary>
            internal DockProxy()
            {
                name = ZString.Concat((ZString)"ZDock.DockProxy.", ZContext.Context.Name);
                ZContext.Context.RegisterEventHandler(this, typeof(ZDockChangeEvent));
                ZContext.Context.RegisterEventHandler(this, typeof(ZDockAntennaChangeEvent));
                Thread.SetData(proxySlot, this);
            }

            /// <summary>
            /// Allocated once when the class initializes; each thread sees its own value in it,
            /// which stays null until that thread first calls MyProxy.
            /// </summary>
            private static LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot();
            /// <summary>
            /// Lazily creates the calling thread's proxy; the constructor itself writes the slot,
            /// so the new instance is not stored again here.
            /// </summary>
            internal static DockProxy MyProxy
            {
                get
                {
                    DockProxy proxy = Thread.GetData(proxySlot) as DockProxy;
                    if (proxy == null)
                    {
                        proxy = new DockProxy();
                    }
                    return proxy;
                }
            }

            //event handling interface
            public ZString Name
            {
                get
                {
                    return name;
                }
            }

            /// <summary>
            /// Tests the event against both types, so one handler serves either kind. A dock change
            /// passes the event's Dock, and an antenna change passes its Connected flag. An antenna
            /// event is logged even when nobody has subscribed, and the method always returns
            /// false.
            /// </summary>
            public bool HandleEvent(ZEvent evt)
            {
                ZDockChangeEvent de = evt as ZDockChangeEvent;
                if (de != null && dockChangeDelegates != null)
                {
                    dockChangeDelegates(de.Dock);
                }
                ZDockAntennaChangeEvent dace = evt as ZDockAntennaChangeEvent;
                if (dace != null)
                {
                    ZLog.Log(ZLog.ID.DockVerbose, ZString.Format("ZDock.HandleEvent caught ZDockAntennaChangeEvent event"));
                    if (dockAntennaChangeDelegates != null)
                    {
                        dockAntennaChangeDelegates(dace.Connected);
                    }
                }
                return false;
            }
        }


        ///
        /// Device Information Values
        ///

        private static readonly ZString kindField = new ZString("kind");
        /// <summary>
        /// These are keys passed to GetIntField, GetStringField and GetZObjectField to name fields
        /// of the native dock. GetVersion reads version, minor and revision as integers, while
        /// Version reads the version key as a string.
        /// </summary>
        private static readonly ZString dockIDField = new ZString("id");
        private static readonly ZString dockModelField = new ZString("model");
        private static readonly ZString dockVersionField = new ZString("version");
        private static readonly ZString dockMinorField = new ZString("minor");
        private static readonly ZString dockRevisionField = new ZString("revision");
        private static readonly ZString fmTransmitterField = new ZString("fmTransmitter");
        private static readonly ZString lightLevelSensorField = new ZString("lightLevelSensor");
        private static readonly ZString ledSetField = new ZString("ledSet");
        private static readonly ZString batteryChargerField = new ZString("batteryCharger");
        private static readonly ZString antennaField = new ZString("antenna");
        private static readonly ZString statusField = new ZString("status");
        private static readonly ZString extneralAmpField = new ZString("externalAmp");

        /// <summary>
        /// Masks for the antenna field: bit value 2 marks antenna power and bit value 1 marks
        /// sensing.
        /// </summary>
        private static readonly byte kAntennaPoweredBit = 2;
        private static readonly byte kAntennaSensedBit = 1;

        /// <summary>
        /// Queries native code and inflates the returned handle on every access; unlike Docked, it
        /// does not test for IntPtr.Zero first.
        /// </summary>
        public static ZDock Dock
        {
            get
            {
                return (ZDock)ZObject.Inflate(NZDock_GetDock());
            }
        }

        public DockKind Kind
        {
            get
            {
                return (DockKind)GetIntField(kindField);
            }
        }

        public ZString ID
        {
            get
            {
                return GetStringField(dockIDField);
            }
        }

        public ZString Version
        {
            get
            {
                return GetStringField(dockVersionField);
            }
        }

        public ZString Model
        {
            get
            {
                return GetStringField(dockModelField);
            }
        }

        public ZFMTransmitter FMTransmitter
        {
            get
            {
                return (ZFMTransmitter)GetZObjectField(fmTransmitterField);
            }
        }

        public ZLightLevelSensor LightLevelSensor
        {
            get
            {
                return (ZLightLevelSensor)GetZObjectField(lightLevelSensorField);
            }
        }

        public ZLEDSet LEDSet
        {
            get
            {
                return (ZLEDSet)GetZObjectField(ledSetField);
            }
        }

        public ZBatteryCharger BatteryCharger
        {
            get
            {
                return (ZBatteryCharger)GetZObjectField(batteryChargerField);
            }   
        }

        public ZExternalAmp ExternalAmp
        {
            get
            {
                return (ZExternalAmp)GetZObjectField(extneralAmpField);
            }
        }

        ///
        // DeviceSense and DevicePower flags are examined to determine if a Dalrilin device is
        // seated in the dock.  Method arguments are tested to determine if they match the the power
        // bit and the sense bit respectively
        // The antenna value retreived should be (binary) xx00 when not docked and x110 when docked.
        // xx corresponds to the dock state (0 or 1) but not currently examined, probably (unsure)
        // it represents the dock ID value.
        // To simplify the dock API,  we hide the above nightmare of conditional values by reporting
        // a Antenna state of false when neither bit is set,  and true when both bits are set.  
        // A call of Antenna with the value of result (false,  false) indicates that antenna was
        // not properly initialized and the return value is ambiguous,  we return false in this case.
        public bool AntennaSensed
        {
            // True only when the field read succeeds and both mask bits are set. A value of 3
            // (binary 11) gives true; 2 gives false because the sensed bit is clear; 1 gives false
            // because the powered bit is clear; a failed read keeps the default false.
            get
            {
                bool antennaSensed = false;
                int value = 0;
                if (GetIntField( antennaField, out value) )
                {
                    if((value & kAntennaPoweredBit) == kAntennaPoweredBit)
                    {
                        antennaSensed = ( (value & kAntennaSensedBit) == kAntennaSensedBit);
                    }
                }
                // The message is only formatted when LogPreflight returns true for DockVerbose.
                if( ZLog.LogPreflight(ZLog.ID.DockVerbose))
                {
                    ZLog.Log(ZLog.ID.DockVerbose, ZString.Format("ZDock.AntennaSensed returning {0}",
                                                antennaSensed));
                }
                return antennaSensed;
            }
        }

        /// <summary>
        /// Uses the same unchecked cast as Kind; only 0 to 3 have names.
        /// </summary>
        public DockStatus Status
        {
            get
            {
                return (DockStatus)GetIntField(statusField);
            }
        }
        // Shutoff the FM transmitter when the dock is removed.
        private static bool autoShutdown = ZRegistry.Instance.GetBoolean( new ZString("Dock.AutoShutdown"), true);  // Force this to be enabled, by default.
        /// <summary>
        /// The backing field is read once from the Dock.AutoShutdown registry key, with true as the
        /// default argument. The setter updates that cached field and then writes the key, so reads
        /// always come from the cache.
        /// </summary>
        public static bool AutoShutdown 
        { 
            get
            {
                return autoShutdown;
            } 
            set
            {
                autoShutdown = value;
                ZRegistry.Instance.SetBoolean(new ZString("Dock.AutoShutdown"), value);
            }
        }

        /// <summary>
        /// Both accessors use the calling thread's proxy, so a handler must be removed on the
        /// thread that added it. ZDockChangeEvent is requested only when this thread's list goes
        /// from empty to non-empty, and released when a removal empties it.
        /// </summary>
        public static event DockChangeDelegate OnDockChange
        {
            add
            {
                DockProxy eventProxy = DockProxy.MyProxy;
                if (eventProxy.dockChangeDelegates == null)
                {
                    ZEventDistributor.Instance.RequestEvent(typeof(ZDockChangeEvent));
                }
                eventProxy.dockChangeDelegates += value;
            }
            remove
            {
                DockProxy eventProxy = DockProxy.MyProxy;
                eventProxy.dockChangeDelegates -= value;
                if (eventProxy.dockChangeDelegates == null)
                {
                    ZEventDistributor.Instance.UnrequestEvent(typeof(ZDockChangeEvent));
                }
            }
        }

        /// <summary>
        /// Follows the OnDockChange pattern for ZDockAntennaChangeEvent, using the proxy's separate
        /// antenna list, so the two event types are requested and released independently.
        /// </summary>
        public static event DockAntennaChangeDelegate OnAntennaDockChange
        {
            add
            {
                DockProxy eventProxy = DockProxy.MyProxy;
                if (eventProxy.dockAntennaChangeDelegates == null)
                {
                    ZEventDistributor.Instance.RequestEvent(typeof(ZDockAntennaChangeEvent));
                }
                eventProxy.dockAntennaChangeDelegates += value;
            }
            remove
            {
                DockProxy eventProxy = DockProxy.MyProxy;
                eventProxy.dockAntennaChangeDelegates -= value;
                if (eventProxy.dockAntennaChangeDelegates == null)
                {
                    ZEventDistributor.Instance.UnrequestEvent(typeof(ZDockAntennaChangeEvent));
                }
            }
        }

        /// <summary>
        /// Tests the native handle for IntPtr.Zero before inflating it. No dock gives false and a
        /// null out value; otherwise it gives the inflated dock and true. Every call logs its
        /// result.
        /// </summary>
        public static bool Docked(out ZDock dock)
        {
            bool returnVal = false;
            dock = null;
            IntPtr ptr = NZDock_GetDock();
            if (ptr != IntPtr.Zero)
            {
                dock = (ZDock)ZObject.Inflate(ptr);
                returnVal = true;
            }
            ZLog.Log(ZLog.ID.DockVerbose, ZString.Format("ZDock.Docked returning {0}", returnVal));
            return returnVal;
        }

        /// <summary>
        /// test to see if a connected Dalrilin dock has an external amp
        /// </summary>
        /// <returns>true when an external amp is present</returns>
		public static bool Probe_HasExtAmp()
		{
			// Only an exact 1 counts as present; 0, 2 and negative values all give false.
			return( NZDock_Probe_HasExtAmp() == 1);
		}

        #region Methods
        /// <summary>
        /// Reads the three parts in order and stops at the first one that comes back as -1,
        /// returning FAIL. For example, version 4 with minor -1 returns FAIL with version 4, minor
        /// -1 and revision 0, because revision is never read. Only when all three differ from -1
        /// does it log the triple and return OK.
        /// </summary>
        public ZResultCode GetVersion(out int version, out int minor, out int revision)
        {
            ZResultCode returnVal = ZResultCode.FAIL; // set code to something other than OK so we can detect
            version = 0;
            minor = 0;
            revision = 0;
            version = GetIntField(dockVersionField);
            if (version != -1)
            {
                minor = GetIntField(dockMinorField);
                if (minor != -1)
                {
                    revision = GetIntField(dockRevisionField);
                    if (revision != -1)
                    {
                        ZLog.Log(ZLog.ID.DockVerbose, ZString.Format("ZDock.GetVersion called returning {0}.{1}.{2}",
                                     version, minor, revision));
                        returnVal = ZResultCode.OK;
                    }
                }
            }
            if (returnVal != ZResultCode.OK)
            {
                ZLog.Log(ZLog.ID.DockVerbose, "Had failure retreiving the dock version");
            }
            return returnVal;
        }

        /// <summary>
        /// Produce a registry name specific to the presense absense of a Docked unit.
        /// </summary>
        public static ZString DockSpecificRegistryName(ZString baseName, bool dockTypeSpecific)
        {
            // Each ZDock.Dock access is a fresh native lookup, so this method looks up the dock up
            // to twice. With baseName Audio: no dock gives Audio.Undocked, a dock with
            // dockTypeSpecific false gives Audio.Docked, and a CarDock with it true gives
            // Audio.Docked.CarDock, since the enum's ToString yields the member name.
            if (ZDock.Dock != null)
            {
                if (dockTypeSpecific)
                {
                    return baseName + ".Docked." + ZDock.Dock.Kind.ToString();
                }
                else
                {
                    return baseName + ".Docked";
                }
            }
            return baseName + ".Undocked";
        }

        #region Firmware Upgrade

        /// <summary>
        /// Passes both native handles straight through. A null firmwarePath throws
        /// NullReferenceException before the native call, and any non-OK result becomes a
        /// ZDockException naming the code.
        /// </summary>
        public void UpdateFirmware(ZString firmwarePath)
        {
            ZResultCode res = NZDock_UpdateFirmware(_obj, firmwarePath._obj);
            if (res != ZResultCode.OK)
            {
                throw new ZDockException(String.Format("Error {0} updating firmware.", res));
            }
        }

		#endregion Firmware Upgrade
		#region Test Methods

		/// <summary>
		/// Queries the current dock's ID, version, external amp levels, LED count and FM
		/// transmitter through the public properties, and does nothing more when no dock is
		/// present.
		/// </summary>
		public static void DumpDockStats()
		{
			ZDock dock = Dock;
			 if ( ( dock != null ) && ( dock.LightLevelSensor != null ) )
			 {
			 }

			 if ( dock != null )
			 {
				 ZString dockID = dock.ID;
				 ZString version = dock.Version;
				int ver, m, r;
				ZResultCode rc = dock.GetVersion( out ver, out m, out r );
				if( rc == ZResultCode.OK ) 
				{
				}
				ZExternalAmp eAmp = dock.ExternalAmp;
				if( eAmp == null )
				{
				}
				else
				{
					int eAmpMaxLevel = eAmp.AmpMaxLevel;
					int eAmpMinLevel = eAmp.AmpMinLevel;
					int curampLevel = eAmp.AmpLevel;
					bool ampInuse = eAmp.IsAmpInUse; 
				}

				ZLEDSet lSet = dock.LEDSet;
				if( lSet != null ) 
				{
					int s = lSet.Count; 
					for( int x = 0; x < s; x++ )
					{
					}
				}

				ZFMTransmitter fmt = dock.FMTransmitter;
				if( fmt != null ) 
				{
				}

			}
		}
		#endregion Test Methods
        #endregion Methods
    }
}
