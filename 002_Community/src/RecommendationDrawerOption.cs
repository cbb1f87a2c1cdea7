/*
 * Drawer option that, when performed, asks Community.Instance to recommend the media to the buddy,
 * both captured at construction.
 */
using ZAP.Gizmos;
using ZAP.Core;
using ZAP.Community;
using ZAP.MediaUtils;

namespace Community
{
    public class RecommendationDrawerOption : DrawerOption
    {
        private ZBuddy buddy;
        private ZMediaObject media;

        public RecommendationDrawerOption(ZString label, ZBuddy buddy, ZMediaObject media)
            : base(label)
        {
            Label = label;
            this.buddy = buddy;
            this.media = media;
        }

        public override void Perform()
        {
            Community.Instance.RecommendPlayingMedia(buddy, media);
        }
    }
}
