/*
 * Builds a full-screen page that lists nearby contacts. Unlike the other pages, its list model is
 * a collection of three resolved data lists. CreateItemHandler picks a row type for each item: a
 * ZBuddy gets a BuddyItemGizmo that shows photo, name, title and artist, and anything else gets a
 * ListItemGizmo that shows only its label. The header here is built on MessengerPolicy's local
 * network instead of the global one. It is created in Apparate and released in Disapparate.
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
	internal class LocalFriendsPage : DataListPageGizmo
	{
		/// <summary>
		/// Constructs a <see cref="LocalFriendsPage"/> instance.
		/// </summary>
		internal LocalFriendsPage()
		{
			#region Children

			PageUserInfo myUserInfo = new PageUserInfo();

			myList = new ValrolioDataListGizmo();

			#endregion

			#region Anchors

			// The list calls this handler for each item, and the handler chooses the row type.
			myList.OnCreateItem += new BaseDataListGizmo.CreateItemDelegate( CreateItemHandler );

			#endregion

			EmptyText = new ValrolioDataStatusTextGizmo();
			Scroller = new ValrolioScrollbarGizmo();

			Bounds = Valrolio.Gizmos.ValrolioStyles.FullScreen;

			#region Launch Data

			this.Title = CommunityStrings.OthersNearbyTitle;

			#endregion

			List = myList;

			// The list covers y 25 to 295; at 67 pixels per row about four rows fit (270 / 67 ≈
			// 4.03).
			myList.Bounds = new ZRectangle( 0, 25, 240, 270 );
			myList.LineHeight = 67;
			myList.Selection = "highlight.png";

			myList.Scrollbar = Scroller;
			myList.ScrollingItem = ScrollingItems.Selection;

			myList.StatusGizmo = EmptyText;

			// Three resolved lists are added in this order: conference, group chat, all friends.
			// The combined collection is then set as the list model, so one list can hold both
			// buddies and other items.
			ZDataListCollection list = new ZDataListCollection();

			list.Add( ZData.Resolve( "Community/Messengers/YahooMessenger/Buddies/ConferenceList" ) );
			list.Add( ZData.Resolve( "Community/Messengers/YahooMessenger/Buddies/GroupChatList" ) );
			list.Add( ZData.Resolve( "Community/Messengers/YahooMessenger/Buddies/AllFriendsList" ) );

			myList.Model = list;

			EmptyText.Bounds = new ZRectangle( 20, 110, 200, 15 );
			EmptyText.Size = 15;
			EmptyText.Align = ZAlign.Left | ZAlign.Bottom;
			EmptyText.Ellipsis = ZAlign.Right;
			// The page reuses the friends-empty string rather than a string of its own.
			EmptyText.EmptyText = CommunityStrings.FriendsEmptyText;

			Scroller.BackgroundName = "browse/scrollbg.png";
			// The bar spans x 233 to 240, on top of the list's right edge.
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

		private DataItemGizmo CreateItemHandler( IZDataItem item )
		{
			// Buddies get the richer row. Any other item, for example a non-buddy entry of the
			// combined lists, falls back to a label-only row, so no item goes unrendered.
			if ( item is ZBuddy )
			{
				DataItemGizmo hdlr = new BuddyItemGizmo();
				return hdlr;
			}
			else
			{
				DataItemGizmo hdlr = new ListItemGizmo();
				return hdlr;
			}
		}

		#endregion

		#endregion

		#region Fields

		#region Children

		internal readonly ValrolioDataListGizmo myList;

		internal readonly ValrolioDataStatusTextGizmo EmptyText;
		internal readonly ValrolioScrollbarGizmo Scroller;

		#endregion

		#endregion

		#region Nested Classes

		/// <summary>
		/// Header like the one on the other pages, but its item uses the local network.
		/// </summary>
		internal sealed class PageUserInfo : UserInfo
		{
			internal PageUserInfo() :
				base()
			{
				Bounds = new ZRectangle( 0, 55, 240, 240 );
			}

			/// <summary>
			/// Registers the new item's delegates and sets Model before base.Apparate, so the base
			/// works with a live item.
			/// </summary>
			public override void Apparate()
			{
				UserInfoItem item = new UserInfoItem( MessengerPolicy.Instance.LocalNetwork );
				item.RegisterDelegates();
				Model = item;
				base.Apparate();
			}

			/// <summary>
			/// Needs the item set in Apparate; if Model is null, UnregisterDelegates throws. Model
			/// is cleared only after base.Disapparate.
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
		/// Buddy row without availability handling: the avatar asset is fixed in the constructor,
		/// and no colours are set.
		/// </summary>
		internal sealed class BuddyItemGizmo : DataItemGizmo
		{
			private readonly ImageCacheGizmo avatarImage;
			private readonly TextGizmo nameText;
			private readonly TextGizmo titleText;
			private readonly TextGizmo artistText;

			internal BuddyItemGizmo() :
				base()
			{
				avatarImage = new ImageCacheGizmo();
				nameText = new TextGizmo();
				titleText = new TextGizmo();
				artistText = new TextGizmo();
				ImageGizmo arrow = new ImageGizmo();

				avatarImage.Bounds = new ZRectangle( 0, 0, 53, 43 );
				avatarImage.Cache = ValrolioStyles.Avatars;
				// The asset is set once here and never changed, unlike the friends page row, which
				// swaps it on availability.
				avatarImage.AssetName = "online.png";
				avatarImage.Align = ZAlign.Top | ZAlign.Left;

				nameText.Bounds = new ZRectangle( 45, 0, 168, 43 );
				nameText.Align = ZAlign.Left | ZAlign.Center;
				nameText.Size = 15;

				titleText.Bounds = new ZRectangle( 45, 45, 168, 12 );
				titleText.Size = 12;

				artistText.Bounds = new ZRectangle( 45, 57, 168, 12 );
				artistText.Size = 12;

				arrow.AssetName = "browse/arw.png";
				arrow.Bounds = new ZRectangle( 228, 15, 7, 24 );


				avatarImage.AttachTo( this );
				nameText.AttachTo( this );
				titleText.AttachTo( this );
				artistText.AttachTo( this );
				arrow.AttachTo( this );
			}


			public override void HandleModelUpdate()
			{
				// CreateItemHandler gives this row only to ZBuddy items, so the cast always
				// succeeds there.
				ZBuddy buddy = (ZBuddy)model;
				// The photo URL is used as it is, with no availability check, so each buddy shows
				// its Photo.
				avatarImage.URL = buddy.Photo;
				nameText.Text = buddy.DisplayName;
				titleText.Text = buddy.Title;
				artistText.Text = buddy.Artist;
			}
		}

		/// <summary>
		/// Fallback row for non-buddy items: a single label 190 wide and 43 high, with default text
		/// size and alignment.
		/// </summary>
		internal sealed class ListItemGizmo : DataItemGizmo
		{
			private readonly TextGizmo labelText;

			internal ListItemGizmo() :
				base()
			{
				labelText = new TextGizmo();


				labelText.Bounds = new ZRectangle( 5, 0, 190, 43 );


				labelText.AttachTo( this );
			}


			public override void HandleModelUpdate()
			{
				// Only the IZDataItem Label is read, so this row works for any item type.
				IZDataItem item = model;
				labelText.Text = item.Label;
			}
		}

		#endregion
	}
}
