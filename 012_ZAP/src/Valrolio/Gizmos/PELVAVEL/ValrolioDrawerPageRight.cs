/*
 * Builds the right drawer page the same way as the left one, but with a right-hand tab and its own
 * item factory; only RecommendBuddyDrawerOption items get a distinct row gizmo. The list is
 * registered with DrawerPageGizmo through base.List and linked to the scroller read back from
 * base.Scroller.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
namespace Valrolio.Gizmos.PELVAVEL
{
    public class ValrolioDrawerPageRight : DrawerPageGizmo
    {
        public readonly ValrolioDrawerTabRight Tab;
        public readonly ImageGizmo Background;
        public readonly ValrolioDrawerOptionListView OptionsList;
        public readonly ValrolioScrollbarGizmo OptionsScroller;

        private static readonly ZString _z02 = "Library/textures/PageBackgrounds/large_ZALVALIO_screen_background-main_h1080_v222.png";
        private static readonly ZRectangle _z03 = new ZRectangle(0, 0, 1920, 494);
        public ValrolioDrawerPageRight()
        {
            Tab = new ValrolioDrawerTabRight();
            Background = new ImageGizmo();
            OptionsList = new ValrolioDrawerOptionListView();
            OptionsList.OnCreateItem += new BaseDataListGizmo.CreateItemDelegate(CreateItemHandler_0);
            OptionsScroller = new ValrolioScrollbarGizmo();
            base.List = OptionsList;
            base.Scroller = OptionsScroller;
            Background.AssetName = _z02;
            Background.Bounds = _z03;
            // Depends on base.Scroller having been set above; reading it earlier would give the
            // list a different scroller.
            OptionsList.Scrollbar = Scroller;
            OptionsScroller.Background = null;
            Tab.AttachTo(this);
            Background.AttachTo(this);
            OptionsList.AttachTo(this);
            OptionsScroller.AttachTo(this);
        }
        /// <summary>
        /// A RecommendBuddyDrawerOption becomes a recommendation row. Every other item, null
        /// included, falls back to ValrolioDrawerOptionView.
        /// </summary>
        private DataItemGizmo CreateItemHandler_0(IZDataItem item)
        {
            DataItemGizmo a;
            if (item is RecommendBuddyDrawerOption)
            {
                a = new ValrolioRecommendationDrawerOptionGizmo();
                return a;
            }
            DataItemGizmo b = new ValrolioDrawerOptionView();
            return b;
        }
    }
}
