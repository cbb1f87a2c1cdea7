#region

using System.Runtime.InteropServices;
using ZAP.Core;

#endregion

namespace ZAP.Device
{
	/// <summary>
	/// The per-platform headphone control interface.  The platform implementer fills in the appropriate \see
	/// _ZDHeadphone_SetPower and \see _ZDHeadphone_SetVolume hooks in order to enact the setting.
	/// </summary>
	public class ZHeadphone : ZObject
	{
		public ZHeadphone(nint obj)
			: base(obj)
		{
		}

        #region Properties
		private static readonly ZString sPower = "power";
		private static readonly ZString sVolume = "volume";
		private static readonly ZString sMaxVolume = "maxvolume";

		/// <summary>
		/// The current headphone state. If true, volume is set to MaxVolume and DigitalVolume to 100%
		/// when inserted. Setting it to false shuts off the headphones.  If the headphones are detected, the 
		/// power cannot be enabled. 
		/// </summary>
		public bool Power
		{
			set
			{
				SetIntField(sPower, (value == false) ? 0 : 1);
			}

			get
			{
                return GetIntField(sPower) != 0;
			}
		}

		/// <summary>
		/// The current volume setting for the romote headphones.
		/// </summary>
		public int Volume
		{
			set
			{
				SetIntField(sVolume, value);
			}
			get
			{
				return GetIntField(sVolume);
			}
		}

		/// <summary>
		/// The maximum volume for the headphones.
		/// </summary>
		public int MaxVolume
		{
			get
			{
				return GetIntField(sMaxVolume);
			}
		}

		/// <summary>
		/// Is the headphone currently plugged in?
		/// </summary>
		public bool HeadphoneDetect
		{
			get
			{
				return (NZHeadphone_HeadphoneDetect() != 0);
			}
		}
        #endregion

		public void Reset()
		{
			// A connected dock takes precedence and turns headphone output off.
			if (ZDevice.Device.Lineout.DockDetect)
			{
				Power = false;
			}
			else
			{
				// on insert, the headphones are always enabled.
				Power = HeadphoneDetect;
			}
		}

		#region Interfop
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern int NZHeadphone_HeadphoneDetect();
		#endregion
	}

	/// <summary>
	/// Event that gets sent when the headphones get plugged in or unplugged.
	/// </summary>
	public sealed class ZHeadphoneEvent : ZEvent 
	{
		private static ZString unpluggedField = new ZString("unplugged");

		public readonly bool Unplugged;

		public ZHeadphoneEvent(nint obj)
			: base(obj)
		{
			// The field is copied before Dispose, because the native object cannot be read after
			// that.
			Unplugged = GetIntField(unpluggedField) != 0;
			Dispose(); 
		}
	}
}
