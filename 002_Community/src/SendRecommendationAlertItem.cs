/*
 * Option item for a send-recommendation alert that carries the buddy and media object concerned,
 * besides the label and accept flag.
 */
using ZAP.Core;
using ZAP.Community;
using ZAP.MediaUtils;
using ZAP.Utils;
using ZAP.Gizmos;
using ZAP.Graphics;

namespace Community
{
    public class SendRecommendationAlertItem : CommunityAlertItem
    {
        public ZBuddy Buddy;
        public ZMediaObject Media;

        public SendRecommendationAlertItem(SendRecommendationAlertArgs alert, ZString label,
            ZBuddy buddy, ZMediaObject media, bool accept)
            : base(alert, label, accept)
        {
            this.Buddy = buddy;
            this.Media = media;
        }
    }
}
