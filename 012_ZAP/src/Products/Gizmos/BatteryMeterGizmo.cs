/*
 * Shows the device battery on a slider with optional charging, not-charging and low indicators.
 * Apparate refreshes the display and subscribes to battery changes, and Disapparate unsubscribes.
 * Each change of a threshold or child gizmo triggers a refresh. A refresh reads the battery and
 * maps its percentage onto the slider's range. The indicators fade in or out only when the battery
 * status differs from the last status seen.
 */
using System;
using ZAP.Device;
using ZAP.Core;
using ZAP.Network;
using ZAP.Graphics;
using ZAP.Gizmos;

namespace Products.Gizmos
{
	public class BatteryMeterGizmo : Gizmo
	{
		public BatteryMeterGizmo()
		{
			myBatteryHandler = new ZBattery.BatteryChangeDelegate(Update);
		}

		ZBattery.BatteryChangeDelegate myBatteryHandler;
		/// <summary>
		/// This starts at the enum's default value. A first status equal to that value leaves the
		/// indicators untouched.
		/// </summary>
		ZBattery.BatteryStatus lastStatus;
		SliderGizmo level;
		Gizmo chargingIndicator;
		Gizmo notChargingIndicator;
		Gizmo lowIndicator;
		/// <summary>
		/// The defaults of -1 and 101 turn off the empty and full thresholds.
		/// </summary>
		int thresholdEmpty = -1;
		int thresholdFull = 101;

		public int ThresholdEmpty
		{
			get
			{
				return thresholdEmpty;
			}
			set
			{
				if (thresholdEmpty != value)
				{
					thresholdEmpty = value;
					Update();
				}
			}
		}

		public int ThresholdFull
		{
			get
			{
				return thresholdFull;
			}
			set
			{
				if (thresholdFull != value)
				{
					thresholdFull = value;
					Update();
				}
			}
		}

		public SliderGizmo Level
		{
			get
			{
				return level;
			}
			set
			{
				if (level != value)
				{
					level = value;
					Update();
				}
			}
		}

		public Gizmo ChargingIndicator
		{
			get
			{
				return chargingIndicator;
			}
			set
			{
				if (chargingIndicator != value)
				{
					chargingIndicator = value;
					Update();
				}
			}
		}

		public Gizmo NotChargingIndicator
		{
			get
			{
				return notChargingIndicator;
			}
			set
			{
				if (notChargingIndicator != value)
				{
					notChargingIndicator = value;
					Update();
				}
			}
		}

		public Gizmo LowIndicator
		{
			get
			{
				return lowIndicator;
			}
			set
			{
				if (lowIndicator != value)
				{
					lowIndicator = value;
					Update();
				}
			}
		}

		void Update()
		{
			ZBattery battery = ZDevice.Device.Battery;
			if (battery != null)
			{
				Update(battery.PercentFull, battery.TimeRemaining, battery.Status, battery.Temperature, battery.OverTemperature);
			}
			else if (level != null)
			{
				SetTransparency((byte) 0);
				level.Number = level.NumberMin;
			}
		}

		void Update(int percent, TimeSpan timeRemaining,
			ZBattery.BatteryStatus newStatus, int temperature, bool overTemperature)
		{
			// Nothing is drawn unless the gizmo is both visible and apparated.
			if (Visible && Apparated)
			{
				if (ZDevice.Device.Battery != null)
				{
					long intervalCount = 0L;
					// Below 5 percent, any status other than Charging is treated as Low.
					if (percent < 5)
					{
						if (newStatus != ZBattery.BatteryStatus.Charging)
						{
							newStatus = ZBattery.BatteryStatus.Low;
						}
					}

					if (thresholdEmpty >= 0 && percent <= thresholdEmpty)
					{
						intervalCount = level.NumberMin;
					}
					else if (thresholdFull <= 100 && percent >= thresholdFull)
					{
						intervalCount = level.NumberMax;
					}
					else if (level.NumberMax > level.NumberMin)
					{
						int thePercent = percent;
						int theTotalPercent = 100;
						if (thresholdEmpty >= 0)
						{
							theTotalPercent -= thresholdEmpty + 1;
							thePercent -= thresholdEmpty;
						}

						int theMaximum = (int) (level.NumberMax - level.NumberMin);
						if (thresholdFull <= 100)
						{
							// With a full threshold, the top step is reserved for readings at or
							// above it. So both the percent span and the number of steps shrink.
							theTotalPercent -= (100 - thresholdFull + 1);
							theMaximum -= 1;
						}

						// delta rounds the result up, so any nonzero charge fills at least one
						// step. Take a range of 0 to 5 with no thresholds: delta is 100/5 - 1 =
						// 19. Then 1 percent gives (1+19)*5/100 = 1, 0 percent gives 0, 80 percent
						// gives 4, and only 81 percent or more gives 5.
						int delta = theMaximum > 0 ? theTotalPercent / theMaximum - 1 : 0;
						intervalCount = ((thePercent + delta) * theMaximum)
							/ theTotalPercent + level.NumberMin;
					}

					level.Number = intervalCount;

					if (newStatus != lastStatus)
					{
						if (chargingIndicator != null && notChargingIndicator != null)
						{
							if (newStatus == ZBattery.BatteryStatus.Charging)
							{
								// When the battery reports Charging, the not-charging indicator is
								// shown instead if there is no external power and USB power is
								// nonzero.
								if( !ZDevice.Device.ExternalPower && ZNetworkManager.Instance.USBPower != 0 )
								{
									HideIndicator(chargingIndicator);
									ShowIndicator(notChargingIndicator);
								}
								else {
									ShowIndicator(chargingIndicator);
									HideIndicator(notChargingIndicator);
								}
							}
							else
							{
								HideIndicator(chargingIndicator);
								HideIndicator(notChargingIndicator);
							}
						}
						else if (chargingIndicator != null)
						{
							if (ZDevice.Device.ExternalPower)
							{
								ShowIndicator(chargingIndicator);
							}
							else 
							{
								HideIndicator(chargingIndicator);
							}
						}

						if (lowIndicator != null)
						{
							if (newStatus == ZBattery.BatteryStatus.Low)
							{
								ShowIndicator(lowIndicator);
							}
							else
							{
								HideIndicator(lowIndicator);
							}
						}
					}
					lastStatus = newStatus;

					SetTransparency((byte) 0xff);
				}
				else
				{
					SetTransparency((byte) 0);
					level.Number = level.NumberMin;
				}
			}
		}

		/// <summary>
		/// Both indicator helpers fade with the same 500 linear animation.
		/// </summary>
		void ShowIndicator(Gizmo g)
		{
			g.SetTransparency(0xff, new ZAnimation(500, ZMotion.LINEAR));
		}

		void HideIndicator(Gizmo g)
		{
			g.SetTransparency(0x00, new ZAnimation(500, ZMotion.LINEAR));
		}

		public override void Apparate()
		{
			Update();
			ZBattery.OnBatteryChange += myBatteryHandler;
			base.Apparate();
		}

		public override void Disapparate()
		{
			ZBattery.OnBatteryChange -= myBatteryHandler;
			base.Disapparate();
		}
	}
}
