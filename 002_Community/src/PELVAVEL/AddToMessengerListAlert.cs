/*
 * Shows a full-screen alert that asks which messenger list a buddy should be added to, fills it
 * from an AddToMessengerListAlertArgs model, and forwards the row the user picks. The constructor
 * builds a translucent background, an icon, a fixed question title, a buddy line and a
 * DataListGizmo, styles them from the static layout fields, and attaches them to the alert. When
 * the model changes, HandleModelUpdate puts the buddy name into the prompt and gives the args'
 * DataList to the list. The list then builds one nested ItemGizmo per row through CreateListItem,
 * and selecting a row passes its item to Community.Instance.HandleAddToMessengerList.
 */
using Valrolio.Gizmos;
using System.Collections.Generic;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;

namespace Community.PELVAVEL
{
    public class AddToMessengerListAlert : AlertGizmo
    {
        /// <summary>
        /// Kept as a field because HandleModelUpdate rewrites it on every model change; the other
        /// children are set once in the constructor and stay local.
        /// </summary>
        private readonly TextGizmo _buddyText;
        internal readonly DataListGizmo List;

        private static readonly ZString _iconName = "icon";
        private static readonly ZString _iconAssetName = "online.png";
        private static readonly ZString _listSelection = "highlight.png";
        private static readonly ZRectangle _alertBounds = ValrolioStyles.FullScreen;
        private static readonly ZRectangle _iconBounds = new ZRectangle(10, 40, 30, 30);
        private static readonly ZRectangle _titleBounds = new ZRectangle(50, 40, 180, 30);
        private static readonly ZRectangle _buddyTextBounds = new ZRectangle(10, 80, 220, 20);
        private static readonly ZRectangle _listBounds = new ZRectangle(10, 110, 220, 200);
        /// <summary>
        /// Row labels start 5 pixels into the row and are 210 wide, so they end at x 215 inside the
        /// 220-wide list; their 23-pixel height matches List.LineHeight.
        /// </summary>
        private static readonly ZRectangle _itemLabelBounds = new ZRectangle(5, 0, 210, 23);

        public AddToMessengerListAlert()
        {
            ColorGizmo background;
            background = new ColorGizmo();
            ImageGizmo icon;
            icon = new ImageGizmo();
            TextGizmo title;
            title = new TextGizmo();
            _buddyText = new TextGizmo();
            List = new DataListGizmo();
            // The row factory is wired before any model arrives, so the list can build rows as
            // soon as HandleModelUpdate assigns List.Model.
            List.OnCreateItem += CreateListItem;
            Bounds = _alertBounds;
            background.Color = 4280887647u;
            background.Bounds = _alertBounds;
            background.Transparency = 168;
            icon.Name = _iconName;
            icon.AssetName = _iconAssetName;
            icon.Bounds = _iconBounds;
            title.Align = (ZAlign)65;
            title.Size = 16;
            title.Color = 4278190180u;
            title.Bounds = _titleBounds;
            title.Text = CommunityStrings.AddToMessengerListQuestion;
            _buddyText.Align = (ZAlign)65;
            _buddyText.Size = 12;
            _buddyText.Color = 4278190180u;
            _buddyText.Bounds = _buddyTextBounds;
            _buddyText.TextEffect = (TextStyle.Effect)0;
            List.Bounds = _listBounds;
            List.LineHeight = 23;
            List.Selection = _listSelection;
            background.AttachTo(this);
            icon.AttachTo(this);
            title.AttachTo(this);
            _buddyText.AttachTo(this);
            List.AttachTo(this);
        }

        public override void HandleModelUpdate()
        {
            AddToMessengerListAlertArgs addToMessengerListAlertArgs;
            // A model of any other type makes this cast throw, and a null model passes the cast
            // but fails on the first property read.
            addToMessengerListAlertArgs = (AddToMessengerListAlertArgs)model;
            // The buddy name is appended straight after the prompt string, and no separator is
            // added here.
            _buddyText.Text = CommunityStrings.ChooseMessengerList + addToMessengerListAlertArgs.BuddyName;
            List.Model = addToMessengerListAlertArgs.DataList;
            // The base call comes last, so the base class's update sees the prompt and list
            // already filled.
            base.HandleModelUpdate();
        }

        private DataItemGizmo CreateListItem(IZDataItem item)
        {
            // Every row gets the same kind of gizmo whatever the item is, and the item's data
            // reaches it later through its own HandleModelUpdate.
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
                _label.Text = invitationAlertItem.Label;
            }

            public override void HandleSelect()
            {
                InvitationAlertItem invitationAlertItem;
                invitationAlertItem = (InvitationAlertItem)model;
                // The row hands its whole item model to the shared Community instance, which acts
                // on the choice.
                Community.Instance.HandleAddToMessengerList(invitationAlertItem);
            }
        }
    }
}
