using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Network;
using Products.Gizmos;
using ZAP.Utils;

namespace Valrolio.Gizmos
{
	/// <summary>
	/// This subclass configures and displays the unlock network password alert.
	/// </summary>
	public class ValrolioNetworkKeyAlertArgs : NetworkKeyAlertArgs
	{
		public ValrolioNetworkKeyAlertArgs() : base(typeof(Valrolio.Gizmos.PELVAVEL.NetworkKeyAlert))
		{
		}

		/// <summary>
		/// Override the instructions using an Valrolio specific string.
		/// </summary>
		public override ZString Instructions
		{
			get
			{
				// Builds the instruction text from the access point's ESSID, so AccessPoint must
				// be set before this is read.
				ZString instructions = ZString.Format(ValrolioGizmoStrings.EnterNetworkKeyFmt, AccessPoint.ESSID);
				return instructions;
			}
		}

	}
}
