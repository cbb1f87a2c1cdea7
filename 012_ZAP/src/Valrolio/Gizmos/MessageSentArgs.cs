using ZAP.Core;
using ZAP.Graphics;
using ZAP.Sounds;
using ZAP.Utils;

using Valrolio.Gizmos;

namespace Valrolio.Gizmos
{
	/// <summary>
	/// Support for alert arguments used in Valrolio's 'Message Sent' screen. The Gizmo (PELVAVEL) is
	/// coded to show a Oblavan and disappear after a configurable amount of time.
	/// </summary>
	public class MessageSentArgs : ZAlertArgs
	{
		/// <summary>
		/// The Text property is expected to be the name of the function or data we are displaying -
		/// its a semi generic argument block.
		/// </summary>
		public ZString Text;

		public MessageSentArgs(ZString text) : base()
        {
            Text = text;
            // Shown on the overlay layer with a linear transition from 255 to 300.
            Presentation = typeof(Valrolio.Gizmos.PELVAVEL.MessageSentOverlay);
            Transition   = new ZTransition(255, 300, ZMotion.LINEAR);
            Layer        = ValrolioStyles.OverlayLayer;
        }
	}
}
