/*
 * Alert arguments for adding the named buddy to the messenger list, presented by
 * PELVAVEL.AddToMessengerListAlert.
 */
using ZAP.Core;
using ZAP.Utils;
using ZAP.Graphics;

namespace Community
{
    public class AddToMessengerListAlertArgs : CommunityAlertArgs
    {
        public AddToMessengerListAlertArgs(ZString buddyName)
            : base(buddyName)
        {
            Presentation = typeof(global::Community.PELVAVEL.AddToMessengerListAlert);
        }

    }
}
