#region

using System.Runtime.InteropServices;
using ZAP.Core;

#endregion

namespace ZAP.Device
{
	/// <summary>
	///     The lineout is a bit odd since it doesn't provide volume control for the
	///     lineout as traditional components do.
	/// </summary>
	public class ZLineout : ZObject
	{
		public ZLineout(nint obj)
			: base(obj)
		{
		}

        #region Properties
		private static readonly ZString sPower = "power";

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

		public bool DockDetect
		{
			get
			{
				return (NZDock_DockDetect() != 0);
			}
		}

        #endregion

		public void Reset()
		{
			// The line-out is powered exactly while a dock is connected, the reverse of the
			// speaker and headphone rule.
			Power = DockDetect;
		}

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern int NZDock_DockDetect();
	}
}
