using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Network;
using Products.Gizmos;
using ZAP.Utils;

namespace Valrolio.Gizmos
{
	/// <summary>
	/// This subclass configures the essidentry alert.
	/// </summary>
	public class ValrolioEssidEntryAlertArgs : EssidEntryAlertArgs
	{
		/// <summary>
		/// Ties the ESSID entry arguments to the Valrolio ESSID entry alert for presentation.
		/// </summary>
		public ValrolioEssidEntryAlertArgs() : base(typeof(Valrolio.Gizmos.PELVAVEL.EssidEntryAlert))
		{
		}
	}
}
