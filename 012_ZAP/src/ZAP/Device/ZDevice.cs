/*
 * Presents the native device as a process-wide ZDevice. The Component's Init fills the static
 * Device from the native handle and Shutdown clears it, so Device is null outside that window.
 * Version strings, power state and uptime are read from named native fields on each access.
 * Sub-devices such as the battery, charger and audio outputs come from object fields cast to their
 * wrapper types. Storage cards are fetched by slot through a native call, and Sync and InDevMode
 * call straight into the native layer.
 */
using System;
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.Device
{
	public sealed class ZDevice : ZObject
	{
		#region pinvokes
		
		[DllImport("__Internal")]
		private extern static IntPtr NZDevice_GetDevice ();

		[DllImport("__Internal")]
		private extern static void NZAP_Sync ();
		
		[DllImport("__Internal")]
		private extern static IntPtr NZDevice_GetStorageCard (IntPtr device, int slot);

		[DllImport("__Internal")]
		private extern static int NZAP_DeviceInDevMode ();
		#endregion

		#region static data

		private static readonly ZString idField = new ZString ("id");
		private static readonly ZString nameField = new ZString ("name");
		private static readonly ZString zapField = new ZString ("zap");
		private static readonly ZString osField = new ZString ("os");					// custom firmware version
		private static readonly ZString bootLoaderField = new ZString ("bootLoader");	// bootloader firmware version
		private static readonly ZString fileSystemField = new ZString ("fileSystem");	// filesystem version
		private static readonly ZString platformField = new ZString ("platform");		// hardware version
		private static readonly ZString externalPowerField = new ZString ("externalPower");
		private static readonly ZString uptimeField = new ZString ("uptime");
		
		private static readonly ZString batteryField = new ZString ("battery");
		private static readonly ZString batteryChargerField = new ZString ("charger");
		private static readonly ZString fmTransmitterField = new ZString ("fmTransmitter");
		private static readonly ZString lightLevelSensorField = new ZString ("lightLevelSensor");
		private static readonly ZString ledSetField = new ZString ("ledSet");
		private static readonly ZString speakerField = new ZString ("speaker");
		private static readonly ZString headphoneField = new ZString ("headphone");
		private static readonly ZString lineoutField = new ZString ("lineout");
		private static readonly ZString microphoneField = new ZString ("microphone");
		#endregion

		#region static methods

		public class Component : ZComponent
		{
			/// <summary>
			/// An empty dependency list, so this component needs no other component initialized
			/// before it.
			/// </summary>
			private static readonly Type[] dependencies = new Type[]{};
			
			public Component () {
			}

			public override void Init ()
			{
				ZDevice.Init();
			}
			
			public override Type[] Dependencies {
				get {
					return dependencies;
				}
			}
			
			public override void Shutdown ()
			{
				ZDevice.Shutdown ();
			}
		}

		#endregion

		#region constructor/destructor

		public ZDevice (IntPtr obj) : base(obj)
		{
		}

		#endregion

		#region public properties

		public ZString ID {
			get {
				return GetStringField (idField);
			}
		}		
		public ZString Name {
			get {
				return GetStringField (nameField);
			}
		}
		public ZString ZAPVersion {
			get {
				return GetStringField (zapField);
			}
		}
		public ZString OSVersion {
			get {
				return GetStringField (osField);
			}
		}
		public ZString BootLoaderVersion {
			get {
				return GetStringField (bootLoaderField);
			}
		}
		public ZString FileSystemVersion {
			get {
				return GetStringField (fileSystemField);
			}
		}
		public ZString Platform {
			get {
				return GetStringField (platformField);
			}
		}
		/// <summary>
		/// Any nonzero field value counts as external power.
		/// </summary>
		public bool ExternalPower {
			get {
				return (GetIntField (externalPowerField) != 0);
			}
		}
		/// <summary>
		/// The signed 64-bit field is reinterpreted as unsigned.
		/// </summary>
		public ulong Uptime {
			get {
				return (ulong) GetLongField (uptimeField);
			}
		}
		/// <summary>
		/// Each read fetches the field anew; unlike Speaker, nothing is cached here or in the other
		/// sub-device getters.
		/// </summary>
		public ZBattery Battery {
			get {
				return (ZBattery) GetZObjectField (batteryField);
			}
		}
		public ZBatteryCharger BatteryCharger {
			get {
				return (ZBatteryCharger) GetZObjectField (batteryChargerField);
			}
		}
		public ZFMTransmitter FMTransmitter {
			get {
				return (ZFMTransmitter) GetZObjectField (fmTransmitterField);
			}
		}
		public ZLightLevelSensor LightLevelSensor {
			get {
				return (ZLightLevelSensor) GetZObjectField (lightLevelSensorField);
			}
		}
		public ZLEDSet LEDSet {
			get {
				return (ZLEDSet) GetZObjectField (ledSetField);
			}
		}
		
		private ZSpeaker speaker;

		/// <summary>
		/// The first non-null result is kept for the life of this ZDevice; a null result is not
		/// stored, so the next access fetches again.
		/// </summary>
		public ZSpeaker Speaker {
			get {
				// cache because of degen
				if (speaker == null) {
	                speaker = (ZSpeaker)GetZObjectField (speakerField);
				}
                return speaker;
			}
		}
		public ZHeadphone Headphone {
			get {
                return (ZHeadphone)GetZObjectField (headphoneField);
			}
		}
		public ZLineout Lineout {
			get {
                return (ZLineout)GetZObjectField (lineoutField);
			}
		}
		public ZMicrophone Microphone {
			get {
                return (ZMicrophone)GetZObjectField (microphoneField);
			}
		}
		/// <summary>
		/// Asks the native layer directly rather than reading a field; any nonzero result means dev
		/// mode.
		/// </summary>
		public bool InDevMode {
			get {
				return NZAP_DeviceInDevMode() != 0;
			}
		}
        #endregion
		
		#region public static members
		
		/// <summary>
		/// Set by Init and reset to null by Shutdown; readers before Init or after Shutdown get
		/// null.
		/// </summary>
		public static ZDevice Device = null;
		
		#endregion

		#region private/internal instance methods

		/// <summary>
		/// Each call wraps the native device handle in a new ZDevice, replacing any earlier one.
		/// </summary>
		private static void Init() {	
			Device = new ZDevice(NZDevice_GetDevice());	// glue class for the actual singleton.
		}
		
		private static void Shutdown() {
			Device = null;
		}
		
		#endregion

		#region public instance methods

		public ZStorageCard GetStorageCard() {
			// Slot 0 is the default card.
			return GetStorageCard (0);
		}

		public ZStorageCard GetStorageCard(int slot) {
			// Passes this object's native handle and the slot number; Inflate turns the returned
			// handle into a wrapper, which is then cast to ZStorageCard.
			return (ZStorageCard)Inflate (NZDevice_GetStorageCard (_obj, slot));
		}

		public void Sync() {
			NZAP_Sync();
		}

		#endregion
	}
}
