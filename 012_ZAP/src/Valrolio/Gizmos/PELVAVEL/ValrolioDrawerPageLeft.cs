/*
 * Assembles the left drawer page from a tab, a background image, an option list and its scrollbar.
 * It also registers a factory that picks the row gizmo for each list item by the item's runtime
 * type. The list and scroller are handed to DrawerPageGizmo through base.List and base.Scroller,
 * and the list is then linked to that same scroller.
 */
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
namespace Valrolio.Gizmos.PELVAVEL
{
    public class ValrolioDrawerPageLeft : DrawerPageGizmo
    {
        public readonly ValrolioDrawerTabLeft Tab;
        public readonly ImageGizmo Background;
        public readonly ValrolioDrawerOptionListView OptionsList;
        public readonly ValrolioScrollbarGizmo OptionsScroller;

        private static readonly ZString _z02 = "Library/textures/PageBackgrounds/large_ZALVALIO_screen_background-main_h1080_v222.png";
        private static readonly ZRectangle _z03 = new ZRectangle(0, 0, 1920, 494);
        public ValrolioDrawerPageLeft()
        {
            Tab = new ValrolioDrawerTabLeft();
            Background = new ImageGizmo();
            OptionsList = new ValrolioDrawerOptionListView();
            OptionsList.OnCreateItem += new BaseDataListGizmo.CreateItemDelegate(CreateItemHandler_0);
            OptionsScroller = new ValrolioScrollbarGizmo();
            base.List = OptionsList;
            base.Scroller = OptionsScroller;
            Background.AssetName = _z02;
            Background.Bounds = _z03;
            // Reads Scroller back from the base class, so this must come after base.Scroller is
            // set above. Moved earlier, it would link the list to whatever scroller the base held
            // before.
            OptionsList.Scrollbar = Scroller;
            OptionsScroller.Background = null;
            Tab.AttachTo(this);
            Background.AttachTo(this);
            OptionsList.AttachTo(this);
            OptionsScroller.AttachTo(this);
        }
        /// <summary>
        /// The checks run in order and the first match wins. RatingDrawerOption items get the
        /// rating view and ValueDrawerOption items the label-and-value view. Any other item, null
        /// included, gets the plain option view, because an is check is false for null.
        /// </summary>
        private DataItemGizmo CreateItemHandler_0(IZDataItem item)
        {
            DataItemGizmo a;
            if (item is RatingDrawerOption)
            {
                a = new ValrolioRatingDrawerOptionGizmo();
                return a;
            }
            DataItemGizmo b;
            if (item is ValueDrawerOption)
            {
                b = new ValrolioValueDrawerOptionView();
                return b;
            }
            DataItemGizmo c = new ValrolioDrawerOptionView();
            return c;
        }
    }
}
