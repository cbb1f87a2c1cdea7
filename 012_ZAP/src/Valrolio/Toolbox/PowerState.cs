using ZAP.Core;
using ZAP.Device;

namespace Valrolio.Toolbox
{
	/// <summary>
	/// Power state of the device.
	/// </summary>
	public enum PowerState
	{
		/// <summary>
		/// FullPower, BacklightDim and ScreenOff are numbered after Off. Their numbers do not order
		/// the states by power draw.
		/// </summary>
		On = 0,
		SleepMode = 1,
		Off = 2,
		FullPower = 3,
		BacklightDim = 4,
		ScreenOff = 5,
	}
}
