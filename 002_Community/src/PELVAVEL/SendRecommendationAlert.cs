/*
 * Shows a full-screen alert that asks the user to confirm sending a song recommendation to a
 * buddy. It lists the choices, and the user's pick is forwarded. The constructor builds a
 * translucent background, an icon, a fixed title, three label-and-value rows for recipient, song
 * and artist, and a list of options, then attaches them to the alert. HandleModelUpdate reads a
 * SendRecommendationAlertArgs model, fills the three value texts and gives its DataList to the
 * list. The list creates one nested ItemGizmo per row through CreateListItem. Selecting a row
 * passes its SendRecommendationAlertItem to Community.Instance.HandleSendRecommendation.
 */
using Valrolio.Gizmos;
using System.Collections.Generic;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;

namespace Community.PELVAVEL
{
    public class SendRecommendationAlert : AlertGizmo
    {
        /// <summary>
        /// The three value texts are fields because each model update rewrites them, while their
        /// matching labels are fixed and stay local to the constructor.
        /// </summary>
        private readonly TextGizmo _buddyText;
        private readonly TextGizmo _songText;
        private readonly TextGizmo _artistText;
        internal readonly DataListGizmo List;

        private static readonly ZString _iconName = "icon";
        private static readonly ZString _iconAssetName = "Social/Recommendations_20x16.png";
        private static readonly ZString _titleName = "title";
        private static readonly ZString _toLabelName = "toLabel";
        private static readonly ZString _buddyTextName = "buddyText";
        private static readonly ZString _songLabelName = "songLabel";
        private static readonly ZString _songTextName = "songText";
        private static readonly ZString _artistLabelName = "artistLabel";
        private static readonly ZString _artistTextName = "artistText";
        private static readonly ZString _listSelection = "highlight.png";
        private static readonly ZRectangle _iconBounds = new ZRectangle(10, 40, 30, 30);
        private static readonly ZRectangle _titleBounds = new ZRectangle(50, 40, 180, 30);
        /// <summary>
        /// The labels and values form three 20-pixel rows at y 80, 100 and 120: labels span x 10 to
        /// 70 and values x 70 to 230, so each value starts where its label ends.
        /// </summary>
        private static readonly ZRectangle _toLabelBounds = new ZRectangle(10, 80, 60, 20);
        private static readonly ZRectangle _buddyTextBounds = new ZRectangle(70, 80, 160, 20);
        private static readonly ZRectangle _songLabelBounds = new ZRectangle(10, 100, 60, 20);
        private static readonly ZRectangle _songTextBounds = new ZRectangle(70, 100, 160, 20);
        private static readonly ZRectangle _artistLabelBounds = new ZRectangle(10, 120, 60, 20);
        private static readonly ZRectangle _artistTextBounds = new ZRectangle(70, 120, 160, 20);
        /// <summary>
        /// The list starts at y 150, below the last row, which ends at 140. Its height of 160 holds
        /// 6 full 23-pixel lines (6 × 23 = 138), because 7 would need 161.
        /// </summary>
        private static readonly ZRectangle _listBounds = new ZRectangle(10, 150, 220, 160);
        /// <summary>
        /// A 210-wide label at x 5 ends at 215 inside the 220-wide list, and its height equals the
        /// list's line height.
        /// </summary>
        private static readonly ZRectangle _itemLabelBounds = new ZRectangle(5, 0, 210, 23);

        public SendRecommendationAlert()
        {
            ColorGizmo background;
            background = new ColorGizmo();
            ImageGizmo icon;
            icon = new ImageGizmo();
            TextGizmo title;
            title = new TextGizmo();
            TextGizmo toLabel;
            toLabel = new TextGizmo();
            _buddyText = new TextGizmo();
            TextGizmo songLabel;
            songLabel = new TextGizmo();
            _songText = new TextGizmo();
            TextGizmo artistLabel;
            artistLabel = new TextGizmo();
            _artistText = new TextGizmo();
            List = new DataListGizmo();
            // Wired before any model exists, so the list can build rows once List.Model is
            // assigned in HandleModelUpdate.
            List.OnCreateItem += CreateListItem;
            Bounds = ValrolioStyles.FullScreen;
            background.Color = 4280887647u;
            // The background uses the same full-screen rectangle as the alert itself, so the
            // overlay covers the whole alert area.
            background.Bounds = ValrolioStyles.FullScreen;
            background.Transparency = 168;
            icon.Name = _iconName;
            icon.AssetName = _iconAssetName;
            icon.Bounds = _iconBounds;
            title.Name = _titleName;
            title.Align = (ZAlign)65;
            title.Size = 16;
            title.Color = 4278190180u;
            title.Bounds = _titleBounds;
            title.Text = CommunityStrings.SendRecommendationQuestion;
            toLabel.Name = _toLabelName;
            toLabel.Align = (ZAlign)65;
            toLabel.Size = 12;
            toLabel.Color = 4278190180u;
            toLabel.Bounds = _toLabelBounds;
            toLabel.Text = CommunityStrings.To;
            // The label and value texts get the same effect value, so the three rows render alike.
            toLabel.TextEffect = (TextStyle.Effect)0;
            _buddyText.Name = _buddyTextName;
            _buddyText.Align = (ZAlign)65;
            _buddyText.Size = 12;
            _buddyText.Color = 4278190180u;
            _buddyText.Bounds = _buddyTextBounds;
            _buddyText.TextEffect = (TextStyle.Effect)0;
            songLabel.Name = _songLabelName;
            songLabel.Align = (ZAlign)65;
            songLabel.Size = 12;
            songLabel.Color = 4278190180u;
            songLabel.Bounds = _songLabelBounds;
            songLabel.Text = CommunityStrings.SongName;
            songLabel.TextEffect = (TextStyle.Effect)0;
            _songText.Name = _songTextName;
            _songText.Align = (ZAlign)65;
            _songText.Size = 12;
            _songText.Color = 4278190180u;
            _songText.Bounds = _songTextBounds;
            _songText.TextEffect = (TextStyle.Effect)0;
            artistLabel.Name = _artistLabelName;
            artistLabel.Align = (ZAlign)65;
            artistLabel.Size = 12;
            artistLabel.Color = 4278190180u;
            artistLabel.Bounds = _artistLabelBounds;
            artistLabel.Text = CommunityStrings.Artist;
            artistLabel.TextEffect = (TextStyle.Effect)0;
            _artistText.Name = _artistTextName;
            _artistText.Align = (ZAlign)65;
            _artistText.Size = 12;
            _artistText.Color = 4278190180u;
            _artistText.Bounds = _artistTextBounds;
            _artistText.TextEffect = (TextStyle.Effect)0;
            List.Bounds = _listBounds;
            List.LineHeight = 23;
            List.Selection = _listSelection;
            background.AttachTo(this);
            icon.AttachTo(this);
            title.AttachTo(this);
            toLabel.AttachTo(this);
            _buddyText.AttachTo(this);
            songLabel.AttachTo(this);
            _songText.AttachTo(this);
            artistLabel.AttachTo(this);
            _artistText.AttachTo(this);
            List.AttachTo(this);
        }

        public override void HandleModelUpdate()
        {
            SendRecommendationAlertArgs sendRecommendationAlertArgs;
            // A model of any other type makes this cast throw; a null model passes the cast and
            // then fails on the next property read.
            sendRecommendationAlertArgs = (SendRecommendationAlertArgs)model;
            _buddyText.Text = sendRecommendationAlertArgs.BuddyName;
            _songText.Text = sendRecommendationAlertArgs.SongName;
            // Each value is written as it comes from the args, and no prefix is added, because the
            // labels carry the captions.
            _artistText.Text = sendRecommendationAlertArgs.ArtistName;
            // Assigning the new DataList is what makes the list build rows through CreateListItem.
            List.Model = sendRecommendationAlertArgs.DataList;
            // The base update runs last, after every text and the list model are filled in.
            base.HandleModelUpdate();
        }

        private DataItemGizmo CreateListItem(IZDataItem item)
        {
            // The item argument is not read; each row starts empty and is filled when the list
            // gives it its model.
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
                SendRecommendationAlertItem sendRecommendationAlertItem;
                sendRecommendationAlertItem = (SendRecommendationAlertItem)model;
                // The row shows only the item's Label text.
                _label.Text = sendRecommendationAlertItem.Label;
            }

            public override void HandleSelect()
            {
                SendRecommendationAlertItem sendRecommendationAlertItem;
                sendRecommendationAlertItem = (SendRecommendationAlertItem)model;
                // The whole item is passed on, so the handler on the shared Community instance
                // receives everything the row carried.
                Community.Instance.HandleSendRecommendation(sendRecommendationAlertItem);
            }
        }
    }
}
