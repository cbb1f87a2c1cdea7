/*
 * Shows a full-screen alert for a received invitation: it names the sender and lists possible
 * responses in a scrollable list. The constructor creates the background, an icon taken from
 * Community.InvitationImage, a fixed title, a "From" label, the sender text, the list and a
 * scrollbar. It lays these out from the static bounds, links the scrollbar to the list and
 * attaches them all. HandleModelUpdate reads an InvitationAlertArgs model, writes the sender name
 * and hands its DataList to the list. The list builds a nested ItemGizmo for each row, and
 * selecting a row passes that row's InvitationAlertItem to the static Community.HandleInvitation.
 */
using Valrolio.Gizmos;
using System.Collections.Generic;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;

namespace Community.PELVAVEL
{
    public class InvitationAlert : AlertGizmo
    {
        private readonly TextGizmo _buddyText;
        internal readonly DataListGizmo List;
        /// <summary>
        /// Kept as a field so it can be linked to the list as its scrollbar; the list and the bar
        /// are sized to the same 200-pixel height.
        /// </summary>
        internal readonly ValrolioScrollbarGizmo Scroller;

        private static readonly ZString _iconName = "icon";
        private static readonly ZString _titleName = "title";
        private static readonly ZString _fromLabelName = "fromLabel";
        private static readonly ZString _buddyTextName = "buddyText";
        private static readonly ZString _listSelection = "valrolio/highlight_alert.png";
        private static readonly ZString _scrollerBackgroundName = "Community/scrollbg.png";
        private static readonly ZString _scrollerCarName = "Community/scroll_car.png";
        private static readonly ZRectangle _backgroundBounds = ValrolioStyles.FullScreen;
        private static readonly ZRectangle _iconBounds = new ZRectangle(10, 40, 30, 30);
        private static readonly ZRectangle _titleBounds = new ZRectangle(50, 40, 180, 30);
        private static readonly ZRectangle _fromLabelBounds = new ZRectangle(10, 80, 60, 20);
        private static readonly ZRectangle _buddyTextBounds = new ZRectangle(70, 80, 160, 20);
        private static readonly ZRectangle _listBounds = new ZRectangle(10, 110, 215, 200);
        /// <summary>
        /// The bar sits to the right of the list: the list spans x 10 to 225 and the bar x 228 to
        /// 235, leaving a 3-pixel gap.
        /// </summary>
        private static readonly ZRectangle _scrollerBounds = new ZRectangle(228, 110, 7, 200);
        /// <summary>
        /// Labels are 205 wide, 5 narrower than in the other alerts, so a label starting at x 5
        /// ends at 210 inside the list's 215 width.
        /// </summary>
        private static readonly ZRectangle _itemLabelBounds = new ZRectangle(5, 0, 205, 23);

        public InvitationAlert()
        {
            ColorGizmo background;
            background = new ColorGizmo();
            ImageGizmo icon;
            icon = new ImageGizmo();
            TextGizmo title;
            title = new TextGizmo();
            TextGizmo fromLabel;
            fromLabel = new TextGizmo();
            _buddyText = new TextGizmo();
            List = new DataListGizmo();
            // Subscribed before any model is set, so rows can be created as soon as
            // HandleModelUpdate assigns List.Model.
            List.OnCreateItem += CreateListItem;
            Scroller = new ValrolioScrollbarGizmo();
            Bounds = ValrolioStyles.FullScreen;
            background.Color = 4280887647u;
            background.Bounds = _backgroundBounds;
            background.Transparency = 168;
            icon.Name = _iconName;
            // The icon uses an image object shared through Community rather than an asset name,
            // unlike the other alerts.
            icon.Image = Community.InvitationImage;
            icon.Bounds = _iconBounds;
            title.Name = _titleName;
            title.Align = (ZAlign)65;
            title.Size = 16;
            title.Color = 4278190180u;
            title.Bounds = _titleBounds;
            title.Text = CommunityStrings.InvitationReceived;
            fromLabel.Name = _fromLabelName;
            fromLabel.Align = (ZAlign)65;
            fromLabel.Size = 12;
            fromLabel.Color = 4278190180u;
            fromLabel.Bounds = _fromLabelBounds;
            fromLabel.Text = CommunityStrings.From;
            _buddyText.Name = _buddyTextName;
            _buddyText.Align = (ZAlign)65;
            _buddyText.Size = 12;
            _buddyText.Color = 4278190180u;
            _buddyText.Bounds = _buddyTextBounds;
            List.Bounds = _listBounds;
            // With a 200-pixel list and 23-pixel lines, 8 full rows fit (8 × 23 = 184), and a
            // ninth shows only partly, so longer lists rely on the scrollbar.
            List.LineHeight = 23;
            List.Selection = _listSelection;
            // Linking the bar here lets the list drive it, and the bar still has to be attached as
            // its own child below.
            List.Scrollbar = (IScrollable)Scroller;
            List.ScrollingItem = (ScrollingItems)1;
            Scroller.BackgroundName = _scrollerBackgroundName;
            Scroller.Bounds = _scrollerBounds;
            Scroller.CarName = _scrollerCarName;
            background.AttachTo(this);
            icon.AttachTo(this);
            title.AttachTo(this);
            fromLabel.AttachTo(this);
            _buddyText.AttachTo(this);
            List.AttachTo(this);
            Scroller.AttachTo(this);
        }

        public override void HandleModelUpdate()
        {
            InvitationAlertArgs invitationAlertArgs;
            // Any other model type makes this cast throw, and a null model fails on the following
            // property read.
            invitationAlertArgs = (InvitationAlertArgs)model;
            // Only the name is written here, because the "From" prefix is a separate label set
            // once in the constructor.
            _buddyText.Text = invitationAlertArgs.BuddyName;
            List.Model = invitationAlertArgs.DataList;
            // The base update runs after the sender text and list model are in place.
            base.HandleModelUpdate();
        }

        private DataItemGizmo CreateListItem(IZDataItem item)
        {
            DataItemGizmo itemGizmo = new ItemGizmo();
            return itemGizmo;
        }

        internal sealed class ItemGizmo : DataItemGizmo
        {
            private readonly TextGizmo _label;

            internal ItemGizmo()
            {
                _label = new TextGizmo();
                _label.Bounds = _itemLabelBounds;
                _label.Align = (ZAlign)3;
                _label.Size = 12;
                _label.AttachTo(this);
            }

            public override void HandleModelUpdate()
            {
                InvitationAlertItem invitationAlertItem;
                invitationAlertItem = (InvitationAlertItem)model;
                // The row shows only the item's Label; the item's other data is left for the
                // handler when the row is selected.
                _label.Text = invitationAlertItem.Label;
            }

            public override void HandleSelect()
            {
                InvitationAlertItem invitationAlertItem;
                invitationAlertItem = (InvitationAlertItem)model;
                // Unlike the other alerts, this goes through a static Community member rather than
                // Community.Instance.
                Community.HandleInvitation(invitationAlertItem);
            }
        }
    }
}
