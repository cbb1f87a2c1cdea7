using ZAP.AssetManager;
using ZAP.Network;
using ZAP.Gizmos;
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Utils;


using Products.Gizmos;

namespace Valrolio.Gizmos
{
	/// <summary>
	/// NetworkListingAlertBase is an alert gizmo which handles displaying a list of
	/// available networks (typically).  It displays the networks in a smart list and allows
	/// the user to access network info, change networks or scan for networks.
	/// </summary>
	public class NetworkListingAlertBase : AlertGizmo
    {
		/// <summary>
		/// Calls the base class' constructor.
		/// </summary>
		public NetworkListingAlertBase() : base()
		{

		}

		/// <summary>
		/// We have a simple requirement - dismiss the window on previous.
		/// </summary>
		/// <param name="evt">The ZUIEvent object we are being supplied.</param>
		/// <returns>True if we handled the event, false otherwise.</returns>
        public override bool HandleUIEvent(ZUIEvent evt)
        {
            ZButtonEvent button = evt as ZButtonEvent;
            if(button != null)
            {
                switch(button.Button)
                {
                    // Previous always dismisses as Cancel; every other button goes to the base
                    // class.
                    case ZButton.Previous:
                        ZAlertManager.Instance.DismissAlert(model, ZAlertResult.Cancel);
                        return true;
                }
            }

            return base.HandleUIEvent(evt);
        }
	}
}
