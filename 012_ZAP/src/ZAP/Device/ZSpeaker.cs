#region

using System.Runtime.InteropServices;
using ZAP.Core;

#endregion

namespace ZAP.Device
{
	/// <summary>
	/// The per-platform speaker control interface.  The platform implementer fills in the appropriate \see
	/// _ZDSpeaker_SetPower and \see _ZDSpeaker_SetVolume hooks in order to enact the setting.
	/// </summary>
	public class ZSpeaker : ZObject
	{
		public ZSpeaker(nint obj) : base(obj)
		{
		}

		private static readonly ZString sPower = "power";
		private static readonly ZString sVolume = "volume";
		private static readonly ZString sMaxVolume = "maxvolume";

		/// <summary>
		/// The registry setting for the speakers.
		/// </summary>
		private static readonly ZString settingKey = "ZAP.Device.Speaker.Setting";

		/// <summary>
		/// Sets the speaker state.
		/// </summary>
		/// <value>
		/// Possible settings are "On" and "Auto" which are available as static helpers.
		/// "Auto" connects to the built-in speaker or headphone if one is plugged in or emits no sound at all if neither are plugged in.
		/// Passing an explicit setting changes the configuration and emits sound appropriately.
		/// Setting the Setting may change the Power of the unit regardless of whether or not
		/// it is in the proper mode.
		/// </value>
		public ZString Setting
		{
			set
			{
				// The setting is saved before it is applied, so a later Reset() reads the new
				// value.
				ZRegistry.Instance.Set(settingKey, value);
				Reset(value);
			}

			get
			{
				// If nothing is stored, the setting is "Auto".
				return ZRegistry.Instance.Get(settingKey, sAuto);
			}
		}

		/// <summary>
		/// The current Power. If true, volume is set to MaxVolume and DigitalVolume to 100%.
		/// Setting the power to false 
		/// </summary>
		public bool Power
		{
			set
			{
				ZResultCode result = NZSpeaker_SetPower(_obj, (value == false) ? 0 : 1);
				if (result != ZResultCode.OK)
				{
					throw new ZException(result, "ZSpeaker.Power={0}, Result={1}", value, result);
				}
			}

			get
			{
				return GetIntField(sPower) != 0;
			}
		}

		/// <summary>
		/// The current volume setting for the romote speakers.
		/// </summary>
		public int Volume
		{
			set
			{
				ZResultCode result = NZSpeaker_SetVolume(_obj, value);
				if (result != ZResultCode.OK)
				{
					throw new ZException(result, "ZSpeaker.Volume={0}, Result={1}", value, result);
				}
			}
			get
			{
				return GetIntField(sVolume);
			}
		}

		public int MaxVolume
		{
			get
			{
				return GetIntField(sMaxVolume);
			}
		}

		public bool HeadphoneDetect
		{
			get
			{
				return (NZHeadphone_HeadphoneDetect() != 0);
			}
		}

		#region Ordinary Methods

		public void SetDefaults()
		{
			Setting = sAuto; 
		}

		/// <summary>
		/// Resets the Power to the Speaker setting in the Registry. 
		/// </summary>
		public void Reset()
		{
			Reset(ZRegistry.Instance.Get(settingKey, sAuto));
		}
		#endregion


		private void Reset(ZString setting)
		{
			// A connected dock always mutes the speaker, whatever the setting.
			if (ZDevice.Device.Lineout.DockDetect)
			{
				Power = false;
			}
         else if (setting == sOn)
			{
				Power = true;
			}
         else if (setting == sAuto)
			{
				// In "Auto" the speaker plays only while no headphones are plugged in.
				Power = !HeadphoneDetect;
			}
         else
			{
				// Any value other than "On" or "Auto" turns the speaker off.
				Power = false;
			}
		}

		#region Interfop Definitions
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZSpeaker_SetPower(nint nzspeaker, int power);

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZSpeaker_SetVolume(nint nzspeaker, int volume);

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern int NZHeadphone_HeadphoneDetect();
		#endregion
		private static readonly ZString sOn = "On";
		private static readonly ZString sAuto = "Auto";
	}
}
