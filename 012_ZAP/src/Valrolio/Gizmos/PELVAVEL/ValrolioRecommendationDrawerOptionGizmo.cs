/*
 * Renders a recommended-buddy row: an image from the "avatars" image cache near the right edge and
 * a 12-point display name on the left. HandleModelUpdate points the cached image at the buddy's
 * Photo URL and copies DisplayName from the RecommendBuddyDrawerOption model.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.ImageCache;
namespace Valrolio.Gizmos.PELVAVEL
{
    public class ValrolioRecommendationDrawerOptionGizmo : DrawerItemGizmo
    {
        private readonly ImageCacheGizmo _g00;
        private readonly TextGizmo _g01;

        private static readonly ZString _z03 = "img";
        private static readonly ZRectangle _z02 = new ZRectangle(1839, 12, 47, 44);
        private static readonly ZRectangle _z04 = new ZRectangle(6, 16, 135, 30);

        public ValrolioRecommendationDrawerOptionGizmo()
        {
            _g00 = new ImageCacheGizmo();
            _g01 = new TextGizmo();
            _g00.Bounds = _z02;
            _g00.Cache = ZImageCache.GetByName("avatars");
            _g00.AssetName = _z03;
            _g01.Bounds = _z04;
            _g01.Size = 12;
            _g00.AttachTo(this);
            _g01.AttachTo(this);
        }
        public override void HandleModelUpdate()
        {
            // The model must be a RecommendBuddyDrawerOption with a non-null Buddy;
            // ValrolioDrawerPageRight creates this gizmo only for items of that type.
            var drawerOption = (RecommendBuddyDrawerOption)model;
            _g00.URL = drawerOption.Buddy.Photo;
            _g01.Text = drawerOption.Buddy.DisplayName;
            base.HandleModelUpdate();
        }
    }
}
