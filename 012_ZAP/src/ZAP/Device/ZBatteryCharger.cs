/*
 * Wraps a native battery charger object, reading its mode and status as integer fields cast to the
 * two enums and writing the mode back through SetMode.
 */
using System;
using ZAP;
using ZAP.Core;

namespace ZAP.Device
{
	public sealed class ZBatteryCharger : ZObject
	{
		#region static data

		private static readonly ZString modeField = "mode";
		private static readonly ZString statusField = "status";
		#endregion

		#region constructor/destructor

		public ZBatteryCharger(IntPtr obj) : base(obj)
		{
		}

		#endregion

		#region public properties
	
		public enum ChargerMode
		{
			Disabled = 1,
			Unknown = 0,
			Enabled = 2
		}
		
		public enum ChargerStatus
		{
			Unknown = 0,
			Suspended = 4,
			Precharging = 1,
			Charging = 2,
			Charged = 3
		}
		
		public ChargerMode Mode {
			get {
				// Any integer outside the listed values casts to an unnamed ChargerMode rather
				// than failing.
				return (ChargerMode)GetIntField(modeField);
			}
			set {
				SetMode (value);
			}
		}

		public ChargerStatus Status {
			get {
				return (ChargerStatus)GetIntField(statusField);
			}
		}

		#endregion
	
		#region public instance methods

		public void SetMode (ChargerMode value)
		{	
			SetIntField(modeField, (int)value);
		}

		#endregion
	}
}
