/*
 * Builds a full-screen page that lists messenger groups. It has the same header, list, status text
 * and scrollbar as the friends page, and it also sets a title. The list model is resolved from a
 * fixed data path. The list calls CreateItemHandler for each item, and every item becomes a
 * GroupItemGizmo. That row shows the group's name and its online and total buddy counts, and when
 * it is selected it pushes a new FriendsPage labelled with the group. The header model follows the
 * same Apparate/Disapparate lifecycle as on the other pages.
 */
#region Using Directives


using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;

using ZAP.Community;

using Valrolio.Gizmos;
using Valrolio.Toolbox;

#endregion

namespace Community.PELVAVEL
{
	internal class GroupsPage : DataListPageGizmo
	{
		/// <summary>
		/// Constructs a <see cref="GroupsPage"/> instance.
		/// </summary>
		internal GroupsPage()
		{
			#region Children

			PageUserInfo myUserInfo = new PageUserInfo();

			myList = new ValrolioDataListGizmo();

			#endregion

			#region Anchors

			// The list calls this handler for a row gizmo per data item.
			myList.OnCreateItem += new BaseDataListGizmo.CreateItemDelegate( CreateItemHandler );

			#endregion

			EmptyText = new ValrolioDataStatusTextGizmo();
			Scroller = new ValrolioScrollbarGizmo();

			Bounds = Valrolio.Gizmos.ValrolioStyles.FullScreen;

			#region Launch Data

			this.Title = CommunityStrings.YahooMessengerTitle;

			#endregion

			List = myList;

			// The list covers y 25 to 295. At 67 pixels per row about four groups are visible at
			// once (270 / 67 ≈ 4.03).
			myList.Bounds = new ZRectangle( 0, 25, 240, 270 );
			myList.LineHeight = 67;
			myList.Selection = "highlight.png";

			myList.Scrollbar = Scroller;
			myList.ScrollingItem = ScrollingItems.Selection;

			myList.StatusGizmo = EmptyText;

			// The model is resolved once, here in the constructor. The rows then bind to whatever
			// items that resolved list holds, and the status text covers the case where it has
			// none.
			myList.Model = ZData.Resolve( "Community/Messengers/YahooMessenger/Buddies/GroupList" );

			EmptyText.Bounds = new ZRectangle( 20, 110, 200, 15 );
			EmptyText.Size = 15;
			EmptyText.Align = ZAlign.Left | ZAlign.Bottom;
			EmptyText.Ellipsis = ZAlign.Right;
			EmptyText.EmptyText = CommunityStrings.GroupsEmptyText;

			Scroller.BackgroundName = "browse/scrollbg.png";
			// The bar spans x 233 to 240 and overlaps the list's right edge.
			Scroller.Bounds = new ZRectangle( 233, 23, 7, 270 );
			Scroller.CarName = "browse/scroll_car.png";

			// The header is attached first and the scrollbar last.
			myUserInfo.AttachTo( this );
			myList.AttachTo( this );
			EmptyText.AttachTo( this );
			Scroller.AttachTo( this );
		}

		#region Private Members

		#region Anchor Callbacks

		/// <summary>
		/// The item argument is not inspected, so every row gets a new GroupItemGizmo.
		/// </summary>
		private DataItemGizmo CreateItemHandler( IZDataItem item )
		{
			DataItemGizmo hdlr = new GroupItemGizmo();
			return hdlr;
		}

		#endregion

		#endregion

		#region Fields

		#region Children

		/// <summary>
		/// Readonly fields, set only in the constructor above.
		/// </summary>
		internal readonly ValrolioDataListGizmo myList;

		internal readonly ValrolioDataStatusTextGizmo EmptyText;
		internal readonly ValrolioScrollbarGizmo Scroller;

		#endregion

		#endregion

		#region Nested Classes

		internal sealed class PageUserInfo : UserInfo
		{
			internal PageUserInfo() :
				base()
			{
				Bounds = new ZRectangle( 0, 55, 240, 240 );
			}

			/// <summary>
			/// Builds a UserInfoItem on the global network and registers its delegates. It sets
			/// Model before base.Apparate so the base sees the item.
			/// </summary>
			public override void Apparate()
			{
				UserInfoItem item = new UserInfoItem( MessengerPolicy.Instance.GlobalNetwork );
				item.RegisterDelegates();
				Model = item;
				base.Apparate();
			}

			/// <summary>
			/// Needs Model to be the item set in Apparate; if it is null, UnregisterDelegates
			/// throws. Model is cleared after base.Disapparate.
			/// </summary>
			public override void Disapparate()
			{
				UserInfoItem item = (UserInfoItem)Model;
				item.UnregisterDelegates();
				base.Disapparate();
				Model = null;
			}
		}

		/// <summary>
		/// Row with a background strip 43 high and the group name on it, two count lines at y 45
		/// and y 57, and an arrow at the right.
		/// </summary>
		internal sealed class GroupItemGizmo : DataItemGizmo
		{
			private readonly TextGizmo nameText;
			private readonly TextGizmo onlineText;
			private readonly TextGizmo totalText;

			internal GroupItemGizmo() :
				base()
			{
				ImageGizmo background = new ImageGizmo();
				nameText = new TextGizmo();
				onlineText = new TextGizmo();
				totalText = new TextGizmo();
				ImageGizmo arrow = new ImageGizmo();

				background.Bounds = new ZRectangle( 0, 0, 240, 43 );
				background.AssetName = "browse/nrowbg.png";
				background.Align = ZAlign.Top;

				nameText.Bounds = new ZRectangle( 10, 0, 220, 43 );
				nameText.Align = ZAlign.Left | ZAlign.Center;
				nameText.Size = 15;

				onlineText.Bounds = new ZRectangle( 10, 45, 220, 12 );
				onlineText.Size = 12;

				totalText.Bounds = new ZRectangle( 10, 57, 220, 12 );
				totalText.Size = 12;

				arrow.Bounds = new ZRectangle( 228, 15, 7, 24 );
				arrow.AssetName = "browse/arw.png";


				background.AttachTo( this );
				nameText.AttachTo( this );
				onlineText.AttachTo( this );
				totalText.AttachTo( this );
				arrow.AttachTo( this );
			}


			public override void HandleModelUpdate()
			{
				// The cast needs every row model to be a ZGroup; any other type throws
				// InvalidCastException.
				ZGroup group = (ZGroup)model;
				nameText.Text = group.Name;
				// The same group method gives both lines. The category picks which buddies are
				// counted, online or all, and the string is passed as the label for that count.
				onlineText.Text = group.GetBuddiesCountString( ZBuddyCategory.Online, CommunityStrings.Online );
				totalText.Text = group.GetBuddiesCountString( ZBuddyCategory.All, CommunityStrings.Total );
			}

			public override void HandleSelect()
			{
				// Selection builds a new FriendsPage and passes the group's data label. The cast
				// to ZDataItem is what reaches that Label.
				ZGroup group = (ZGroup)model;
				Community.Instance.PushFriendsPage( new FriendsPage(), ((ZDataItem)group).Label );
			}
		}

		#endregion
	}
}
