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
            this.MainList.Bounds = _z01;
            // Rows are 69 pixels high, and every row gizmo below places its parts inside that
            // height.
            this.MainList.LineHeight = 69;
            this.MainList.Scrollbar = Scroller;
            // Only the selected row scrolls its contents.
            this.MainList.ScrollingItem = ScrollingItems.Selection;
            // The three menu rows are fixed, and they show in the order they are added here.
            ZDataListArray c1 = new ZDataListArray();
            YahooMessengerItem_3 c2 = new YahooMessengerItem_3();
            c1.Add(c2);
            OthersNearbyItem_4 c3 = new OthersNearbyItem_4();
            c1.Add(c3);
            RecommendationsItem_5 c4 = new RecommendationsItem_5();
            c1.Add(c4);
            this.MainList.Model = c1;
            Scroller.BackgroundName = _z07;
            Scroller.Bounds = _z08;
            Scroller.CarName = _z09;
            this.MainList.AttachTo(this);
            Scroller.AttachTo(this);
        }
        /// <summary>
        /// Picks a row layout by item type. Any item that is neither messenger nor nearby gets the
        /// recommendations layout.
        /// </summary>
        private DataItemGizmo CreateItemHandler_0(IZDataItem item)
        {
            if ((item is YahooMessengerItem))
            {
                DataItemGizmo_0 v = new DataItemGizmo_0();
                return v;
            }
            if ((item is OthersNearbyItem))
            {
                DataItemGizmo_1 v2 = new DataItemGizmo_1();
                return v2;
            }
            DataItemGizmo_2 v4 = new DataItemGizmo_2();
            return v4;
        }
        internal sealed class DataItemGizmo_0 : DataItemGizmo
        {
            private readonly TextGizmo _g13;
            private readonly TextGizmo _g14;
            internal DataItemGizmo_0()
            {
                ImageGizmo g1 = new ImageGizmo();
                TextGizmo g2 = new TextGizmo();
                _g13 = new TextGizmo();
                _g14 = new TextGizmo();
                ImageGizmo g3 = new ImageGizmo();
                g1.Bounds = MainPage._z18;
                g1.AssetName = MainPage._z19;
                g1.Align = ZAlign.Left;
                g2.Bounds = MainPage._z20;
                g2.Text = CommunityStrings.YahooMessengerTitle;
                g2.Align = ZAlign.Left | ZAlign.Bottom;
                g2.Size = 15;
                _g13.Bounds = MainPage._z21;
                _g13.Size = 12;
                _g14.Bounds = MainPage._z22;
                _g14.Size = 12;
                g3.AssetName = MainPage._z23;
                g3.Bounds = MainPage._z24;
                g1.AttachTo(this);
                g2.AttachTo(this);
                _g13.AttachTo(this);
                _g14.AttachTo(this);
                g3.AttachTo(this);
            }
            /// <summary>
            /// Refreshes both status lines from the model each time it changes.
            /// </summary>
            public override void HandleModelUpdate()
            {
                YahooMessengerItem c1 = (YahooMessengerItem) model;
                _g13.Text = c1.Status;
                _g14.Text = c1.SubStatus;
            }
            /// <summary>
            /// The model subscribes only while the row is on screen. Disapparate undoes this, so
            /// the two must stay paired.
            /// </summary>
            public override void Apparate()
            {
                YahooMessengerItem c1 = (YahooMessengerItem) model;
                c1.RegisterDelegates();
                base.Apparate();
            }
            public override void Disapparate()
            {
                YahooMessengerItem c1 = (YahooMessengerItem) model;
                c1.UnregisterDelegates();
                base.Disapparate();
            }
        }
        internal sealed class DataItemGizmo_1 : DataItemGizmo
        {
            private readonly TextGizmo _g25;
            internal DataItemGizmo_1()
            {
                ImageGizmo g1 = new ImageGizmo();
                TextGizmo g2 = new TextGizmo();
                _g25 = new TextGizmo();
                ImageGizmo g3 = new ImageGizmo();
                g1.Bounds = MainPage._z18;
                g1.AssetName = MainPage._z29;
                g1.Align = ZAlign.Left;
                g2.Bounds = MainPage._z20;
                g2.Text = CommunityStrings.OthersNearbyTitle;
                g2.Align = ZAlign.Left | ZAlign.Bottom;
                g2.Size = 15;
                _g25.Bounds = MainPage._z21;
                _g25.Size = 12;
                g3.AssetName = MainPage._z23;
                g3.Bounds = MainPage._z24;
                g1.AttachTo(this);
                g2.AttachTo(this);
                _g25.AttachTo(this);
                g3.AttachTo(this);
            }
            public override void HandleModelUpdate()
            {
                OthersNearbyItem c1 = (OthersNearbyItem) model;
                // Status is a method call here, unlike the Status property used on the other
                // items.
                _g25.Text = c1.Status();
            }
            public override void Apparate()
            {
                OthersNearbyItem c1 = (OthersNearbyItem) model;
                c1.RegisterDelegates();
                base.Apparate();
            }
            public override void Disapparate()
            {
                OthersNearbyItem c1 = (OthersNearbyItem) model;
                c1.UnregisterDelegates();
                base.Disapparate();
            }
        }
        internal sealed class DataItemGizmo_2 : DataItemGizmo
        {
            private readonly TextGizmo _g30;
            private readonly ImageGizmo _g31;
            internal DataItemGizmo_2()
            {
                ImageGizmo g1 = new ImageGizmo();
                TextGizmo g2 = new TextGizmo();
                _g30 = new TextGizmo();
                _g31 = new ImageGizmo();
                ImageGizmo g3 = new ImageGizmo();
                g1.Bounds = MainPage._z18;
                g1.AssetName = MainPage._z35;
                g1.Align = ZAlign.Left;
                g2.Bounds = MainPage._z36;
                g2.Text = CommunityStrings.RecommendationsTitle;
                g2.Align = ZAlign.Center|ZAlign.Left | ZAlign.Bottom;
                g2.Size = 15;
                _g30.Bounds = MainPage._z22;
                _g30.Size = 12;
                _g31.AssetName = MainPage._z37;
                _g31.Bounds = MainPage._z38;
                g3.AssetName = MainPage._z23;
                g3.Bounds = MainPage._z24;
                g1.AttachTo(this);
                g2.AttachTo(this);
                _g30.AttachTo(this);
                _g31.AttachTo(this);
                g3.AttachTo(this);
            }
            public override void HandleModelUpdate()
            {
                RecommendationsItem c1 = (RecommendationsItem) model;
                _g30.Text = c1.Status;
                // The new-recommendation badge shows only while the model reports new items.
                _g31.Visible = c1.HasNewItems;
            }
            public override void Apparate()
            {
                RecommendationsItem c1 = (RecommendationsItem) model;
                c1.RegisterDelegates();
                base.Apparate();
            }
            public override void Disapparate()
            {
                RecommendationsItem c1 = (RecommendationsItem) model;
                c1.UnregisterDelegates();
                base.Disapparate();
            }
        }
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
        static readonly ZString _z07 = "Controls/Scrollbar Back.png";
        static readonly ZString _z09 = "Controls/Controls - Roller Car.png";
        static readonly ZString _z19 = "Messenger/Yahoo Icon30.jpg";
        static readonly ZString _z23 = "List/List - Chevron.png";
        static readonly ZString _z29 = "Messenger/Devices.png";
        static readonly ZString _z35 = "Social/Recommendations_20x16.png";
        static readonly ZString _z37 = "Social/new_recommendation.png";
        /// <summary>
        /// The list and the scrollbar start 85 pixels down and are 413 pixels tall. The 13-pixel
        /// scrollbar sits at x 527, so it ends at the 540-pixel list width.
        /// </summary>
        static readonly ZRectangle _z01 = new ZRectangle(0, 85, 540, 413);
        static readonly ZRectangle _z08 = new ZRectangle(527, 85, 13, 413);
        /// <summary>
        /// Row layout: the icon sits at 15,15 and the text column starts at x 55, clear of the
        /// 30-pixel icon. The chevron sits at x 500.
        /// </summary>
        static readonly ZRectangle _z18 = new ZRectangle(15, 15, 30, 30);
        static readonly ZRectangle _z20 = new ZRectangle(55, 15, 430, 25);
        static readonly ZRectangle _z21 = new ZRectangle(55, 40, 430, 20);
        /// <summary>
        /// This second line starts at x 15, under the icon rather than beside it, and is used by
        /// the messenger and recommendations rows.
        /// </summary>
        static readonly ZRectangle _z22 = new ZRectangle(15, 40, 370, 20);
        static readonly ZRectangle _z24 = new ZRectangle(500, 19, 27, 24);
        static readonly ZRectangle _z36 = new ZRectangle(55, 15, 400, 25);
        static readonly ZRectangle _z38 = new ZRectangle(270, 23, 12, 12);
    }
}
#endregion
