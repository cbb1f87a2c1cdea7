using ZAP.Core;

namespace Valrolio.Gizmos
{
	/// <summary>
	/// BronxStyles names the device's hardware volume controls by the buttons they send.
	/// </summary>
	public static class BronxStyles
	{
		public static readonly ZButton VolUp   = ZButton.Louder;
		public static readonly ZButton VolDown = ZButton.Quieter;
		public static readonly ZButton Mute    = ZButton.Mute;
	}
}
