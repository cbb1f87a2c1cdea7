/*
 * Option item for an invitation alert that carries the buddy and group concerned, besides the
 * label and accept flag.
 */
using ZAP.Core;
using ZAP.Community;
using ZAP.Utils;
using ZAP.Gizmos;
using ZAP.Graphics;

namespace Community
{
    public class InvitationAlertItem : CommunityAlertItem
    {
        public ZString Buddy;
        public ZGroup Group;

        public InvitationAlertItem(CommunityAlertArgs alert, ZString label, ZString buddy, ZGroup group, bool accept)
            : base(alert, label, accept)
        {
            this.Buddy = buddy;
            this.Group = group;
        }
    }
}
