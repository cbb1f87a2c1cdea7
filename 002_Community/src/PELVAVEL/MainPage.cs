/*
 * Builds the main full-screen list page with three fixed rows: messenger, others nearby and
 * recommendations. The constructor creates the list and scrollbar, fills the model with one
 * instance of each item subclass, and hooks CreateItemHandler_0 so the list gets a row gizmo per
 * item. Each row gizmo lays out icon, title, status text and chevron from the shared fields at the
 * end of the class, refreshes its text in HandleModelUpdate, and registers its item's delegates in
 * Apparate, removing them in Disapparate. Selecting an item runs its subclass's HandleSelect,
 * which pushes the next page.
 */
#region generated code
namespace Community.PELVAVEL
{
    using ZAP.Core;
    using ZAP.Graphics;
    using ZAP.Gizmos;
    using Valrolio.Gizmos;
    class MainPage : ValrolioDataListPageGizmo
    {
        internal readonly ValrolioDataListGizmo MainList;
        internal readonly ValrolioScrollbarGizmo Scroller;
        internal MainPage()
        {
            MainList = new ValrolioDataListGizmo();
            this.MainList.OnCreateItem += new BaseDataListGizmo.CreateItemDelegate(CreateItemHandler_0);
            Scroller = new ValrolioScrollbarGizmo();
            this.Bounds = Valrolio.Gizmos.ValrolioStyles.FullScreen;
            this.Title = CommunityStrings.ApplicationTitle;
            this.List = this.MainList;
            // The list covers y 85 to 498, 413 high; with LineHeight 69 that holds 5 full rows
            // (413 / 69 is just under 6), so all three rows fit in the visible area.
            this.MainList.Bounds = ListBounds;
            this.MainList.LineHeight = 69;
            this.MainList.Scrollbar = Scroller;
            this.MainList.ScrollingItem = ScrollingItems.Selection;
            // The model is a fixed array of exactly three items in display order; each is this
            // page's own subclass so that selecting it runs the HandleSelect defined below.
            ZDataListArray items = new ZDataListArray();
            YahooMessengerItem_3 messengerItem = new YahooMessengerItem_3();
            items.Add(messengerItem);
            OthersNearbyItem_4 nearbyItem = new OthersNearbyItem_4();
            items.Add(nearbyItem);
            RecommendationsItem_5 recommendationsItem = new RecommendationsItem_5();
            items.Add(recommendationsItem);
            this.MainList.Model = items;
            Scroller.BackgroundName = ScrollbarBackAsset;
            // The scrollbar sits at x 527 and is 13 wide, so it ends at 540, the list's right
            // edge, and covers the last 13 pixels of the list; row chevrons end at x 527 (500 +
            // 27), just where it begins.
            Scroller.Bounds = ScrollbarBounds;
            Scroller.CarName = ScrollbarCarAsset;
            this.MainList.AttachTo(this);
            Scroller.AttachTo(this);
        }
        /// <summary>
        /// Chooses the row gizmo by item type: a YahooMessengerItem gets a MessengerRowGizmo, an
        /// OthersNearbyItem gets a NearbyRowGizmo, and every other item falls through to a
        /// RecommendationsRowGizmo. The tests use the base types, so the page's subclasses match.
        /// Each row casts its model to the type it expects, so an item of any fourth type would
        /// fail the cast in the recommendations row's HandleModelUpdate; the model can hold only
        /// these three kinds.
        /// </summary>
        private DataItemGizmo CreateItemHandler_0(IZDataItem item)
        {
            if ((item is YahooMessengerItem))
            {
                MessengerRowGizmo v = new MessengerRowGizmo();
                return v;
            }
            if ((item is OthersNearbyItem))
            {
                NearbyRowGizmo v2 = new NearbyRowGizmo();
                return v2;
            }
            RecommendationsRowGizmo v4 = new RecommendationsRowGizmo();
            return v4;
        }
        /// <summary>
        /// The status line is split between two text gizmos, status on the left and sub-status
        /// right-aligned; only these two are kept as fields because HandleModelUpdate rewrites
        /// them, while icon, title and chevron are set once here and need no reference afterwards.
        /// </summary>
        internal sealed class MessengerRowGizmo : DataItemGizmo
        {
            private readonly TextGizmo statusText;
            private readonly TextGizmo subStatusText;
            internal MessengerRowGizmo()
            {
                ImageGizmo icon = new ImageGizmo();
                TextGizmo title = new TextGizmo();
                statusText = new TextGizmo();
                subStatusText = new TextGizmo();
                ImageGizmo chevron = new ImageGizmo();
                icon.Bounds = MainPage.IconBounds;
                icon.AssetName = MainPage.MessengerIconAsset;
                icon.Align = ZAlign.Left;
                title.Bounds = MainPage.TitleBounds;
                title.Text = CommunityStrings.YahooMessengerTitle;
                title.Align = ZAlign.Left | ZAlign.Bottom;
                title.Size = 15;
                statusText.Bounds = MainPage.MessengerStatusBounds;
                statusText.Size = 12;
                subStatusText.Bounds = MainPage.SubStatusBounds;
                subStatusText.Align = ZAlign.Right;
                subStatusText.Size = 12;
                chevron.AssetName = MainPage.ChevronAsset;
                chevron.Bounds = MainPage.ChevronBounds;
                icon.AttachTo(this);
                title.AttachTo(this);
                statusText.AttachTo(this);
                subStatusText.AttachTo(this);
                chevron.AttachTo(this);
            }
            /// <summary>
            /// Copies the item's Status and SubStatus into the two status texts; the title and icon
            /// are never changed after construction.
            /// </summary>
            public override void HandleModelUpdate()
            {
                YahooMessengerItem item = (YahooMessengerItem) model;
                statusText.Text = item.Status;
                subStatusText.Text = item.SubStatus;
            }
            /// <summary>
            /// Registering here and unregistering in Disapparate ties the item's delegates to the
            /// time the row is shown; the two calls come in pairs in every row class, so a change
            /// to one needs the same change to the other.
            /// </summary>
            public override void Apparate()
            {
                YahooMessengerItem item = (YahooMessengerItem) model;
                item.RegisterDelegates();
                base.Apparate();
            }
            public override void Disapparate()
            {
                YahooMessengerItem item = (YahooMessengerItem) model;
                item.UnregisterDelegates();
                base.Disapparate();
            }
        }
        /// <summary>
        /// Same layout as the messenger row but with one full-width status line (StatusBounds, 430
        /// wide), filled from the item's Status method rather than a property.
        /// </summary>
        internal sealed class NearbyRowGizmo : DataItemGizmo
        {
            private readonly TextGizmo statusText;
            internal NearbyRowGizmo()
            {
                ImageGizmo icon = new ImageGizmo();
                TextGizmo title = new TextGizmo();
                statusText = new TextGizmo();
                ImageGizmo chevron = new ImageGizmo();
                icon.Bounds = MainPage.IconBounds;
                icon.AssetName = MainPage.NearbyIconAsset;
                icon.Align = ZAlign.Left;
                title.Bounds = MainPage.TitleBounds;
                title.Text = CommunityStrings.OthersNearbyTitle;
                title.Align = ZAlign.Left | ZAlign.Bottom;
                title.Size = 15;
                statusText.Bounds = MainPage.StatusBounds;
                statusText.Size = 12;
                chevron.AssetName = MainPage.ChevronAsset;
                chevron.Bounds = MainPage.ChevronBounds;
                icon.AttachTo(this);
                title.AttachTo(this);
                statusText.AttachTo(this);
                chevron.AttachTo(this);
            }
            public override void HandleModelUpdate()
            {
                OthersNearbyItem item = (OthersNearbyItem) model;
                statusText.Text = item.Status();
            }
            public override void Apparate()
            {
                OthersNearbyItem item = (OthersNearbyItem) model;
                item.RegisterDelegates();
                base.Apparate();
            }
            public override void Disapparate()
            {
                OthersNearbyItem item = (OthersNearbyItem) model;
                item.UnregisterDelegates();
                base.Disapparate();
            }
        }
        /// <summary>
        /// The title box is narrowed to 400 and the status line sits under the icon from x 15
        /// instead of beside it; a small new badge, placed inside the title box, is shown only
        /// while the item reports HasNewItems.
        /// </summary>
        internal sealed class RecommendationsRowGizmo : DataItemGizmo
        {
            private readonly TextGizmo statusText;
            private readonly ImageGizmo newBadge;
            internal RecommendationsRowGizmo()
            {
                ImageGizmo icon = new ImageGizmo();
                TextGizmo title = new TextGizmo();
                statusText = new TextGizmo();
                newBadge = new ImageGizmo();
                ImageGizmo chevron = new ImageGizmo();
                icon.Bounds = MainPage.IconBounds;
                icon.AssetName = MainPage.RecommendationsIconAsset;
                icon.Align = ZAlign.Left;
                title.Bounds = MainPage.RecommendationsTitleBounds;
                title.Text = CommunityStrings.RecommendationsTitle;
                title.Align = ZAlign.Center|ZAlign.Left | ZAlign.Bottom;
                title.Size = 15;
                statusText.Bounds = MainPage.UnderIconLineBounds;
                statusText.Size = 12;
                newBadge.AssetName = MainPage.NewBadgeAsset;
                newBadge.Bounds = MainPage.NewBadgeBounds;
                chevron.AssetName = MainPage.ChevronAsset;
                chevron.Bounds = MainPage.ChevronBounds;
                icon.AttachTo(this);
                title.AttachTo(this);
                statusText.AttachTo(this);
                newBadge.AttachTo(this);
                chevron.AttachTo(this);
            }
            public override void HandleModelUpdate()
            {
                RecommendationsItem item = (RecommendationsItem) model;
                statusText.Text = item.Status;
                // Visibility is set from the item on every update, so the badge is hidden again
                // once HasNewItems becomes false.
                newBadge.Visible = item.HasNewItems;
            }
            public override void Apparate()
            {
                RecommendationsItem item = (RecommendationsItem) model;
                item.RegisterDelegates();
                base.Apparate();
            }
            public override void Disapparate()
            {
                RecommendationsItem item = (RecommendationsItem) model;
                item.UnregisterDelegates();
                base.Disapparate();
            }
        }
        /// <summary>
        /// These three subclasses add only the navigation for each row: this one asks
        /// Community.Instance to push the messenger page, the other two push a new LocalFriendsPage
        /// or RecommendationsPage.
        /// </summary>
        internal sealed class YahooMessengerItem_3 : YahooMessengerItem
        {
            internal YahooMessengerItem_3()
            {
            }
            public override void HandleSelect()
            {
                Community.Instance.PushMessengerPage();
            }
        }
        internal sealed class OthersNearbyItem_4 : OthersNearbyItem
        {
            internal OthersNearbyItem_4()
            {
            }
            public override void HandleSelect()
            {
                // A new page object is created on every selection.
                Community.Instance.Push(new LocalFriendsPage());
            }
        }
        internal sealed class RecommendationsItem_5 : RecommendationsItem
        {
            internal RecommendationsItem_5()
            {
            }
            public override void HandleSelect()
            {
                Community.Instance.Push(new RecommendationsPage());
            }
        }
        /// <summary>
        /// Shared asset names and rectangles used by the page and by the three row gizmos, so
        /// changing one moves or changes that element in every row that uses it.
        /// </summary>
        static readonly ZString ScrollbarBackAsset = "Controls/Scrollbar Back.png";
        static readonly ZString ScrollbarCarAsset = "Controls/Controls - Roller Car.png";
        static readonly ZString MessengerIconAsset = "Messenger/Yahoo Icon30.jpg";
        static readonly ZString ChevronAsset = "List/List - Chevron.png";
        static readonly ZString NearbyIconAsset = "Messenger/Devices.png";
        static readonly ZString RecommendationsIconAsset = "Social/Recommendations_20x16.png";
        static readonly ZString NewBadgeAsset = "Social/new_recommendation.png";
        static readonly ZRectangle ListBounds = new ZRectangle(0, 85, 540, 413);
        static readonly ZRectangle ScrollbarBounds = new ZRectangle(527, 85, 13, 413);
        /// <summary>
        /// Row layout along x: icon from 15 to 45, text from 55, title and status ending at 485 (55
        /// + 430), chevron from 500 to 527.
        /// </summary>
        static readonly ZRectangle IconBounds = new ZRectangle(15, 15, 30, 30);
        static readonly ZRectangle TitleBounds = new ZRectangle(55, 15, 430, 25);
        static readonly ZRectangle StatusBounds = new ZRectangle(55, 40, 430, 20);
        /// <summary>
        /// The messenger row splits its status line: the status on the left, the sub-status
        /// right-aligned beside it.
        /// </summary>
        static readonly ZRectangle MessengerStatusBounds = new ZRectangle(55, 40, 230, 20);
        /// <summary>
        /// Starts at 285, where MessengerStatusBounds ends (55 + 230), and ends at 485 like the
        /// title.
        /// </summary>
        static readonly ZRectangle SubStatusBounds = new ZRectangle(285, 40, 200, 20);
        /// <summary>
        /// This second line starts at x 15, under the icon rather than beside it, and is used by
        /// the recommendations row.
        /// </summary>
        static readonly ZRectangle UnderIconLineBounds = new ZRectangle(15, 40, 370, 20);
        static readonly ZRectangle ChevronBounds = new ZRectangle(500, 19, 27, 24);
        static readonly ZRectangle RecommendationsTitleBounds = new ZRectangle(55, 15, 400, 25);
        /// <summary>
        /// The badge spans x 270 to 282 and y 23 to 35, inside the recommendations title box (x 55
        /// to 455, y 15 to 40); only its Visible flag changes at run time.
        /// </summary>
        static readonly ZRectangle NewBadgeBounds = new ZRectangle(270, 23, 12, 12);
    }
}
#endregion
