/*
 * Alert arguments for an invitation concerning the named buddy, presented by
 * PELVAVEL.InvitationAlert.
 */
using ZAP.Core;
using ZAP.Community;
using ZAP.Utils;
using ZAP.Gizmos;
using ZAP.Graphics;

namespace Community
{
    public class InvitationAlertArgs : CommunityAlertArgs
    {
        public InvitationAlertArgs(ZString buddyName)
            : base(buddyName)
        {
            Presentation = typeof(global::Community.PELVAVEL.InvitationAlert);
        }

    }
}
