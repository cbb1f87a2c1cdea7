/*
 * Builds a full-screen page that lists buddies. The constructor creates a user-info header, a data
 * list, a status text and a scrollbar, links them to each other and attaches them to the page. The
 * list calls CreateItemHandler for each data item, and every row it gets back is a BuddyItemGizmo.
 * That row reads a ZBuddy in HandleModelUpdate and chooses its avatar, colours and status line
 * from the buddy's availability. The header's model is created in Apparate and released in
 * Disapparate, so it exists only between those two calls.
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
	internal class FriendsPage : DataListPageGizmo
	{
		/// <summary>
		/// Constructs a <see cref="FriendsPage"/> instance.
		/// </summary>
		internal FriendsPage() :
			base()
		{
			#region Children

			// The header is kept in a local, not a field, so the page code never refers to it
			// after attaching it.
			PageUserInfo myUserInfo = new PageUserInfo();

			myList = new ValrolioDataListGizmo();

			#endregion

			#region Anchors

			// The list calls this handler each time it needs a gizmo for a data item.
			myList.OnCreateItem += new BaseDataListGizmo.CreateItemDelegate( CreateItemHandler );

			#endregion

			EmptyText = new ValrolioDataStatusTextGizmo();
			Scroller = new ValrolioScrollbarGizmo();

			Bounds = Valrolio.Gizmos.ValrolioStyles.FullScreen;

			List = myList;

			// The list runs from y 25 to 295 across the 240-wide screen. With a 67-pixel line
			// height that is about four rows (270 / 67 ≈ 4.03).
			myList.Bounds = new ZRectangle( 0, 25, 240, 270 );
			myList.LineHeight = 67;
			myList.Selection = "highlight.png";

			myList.Scrollbar = Scroller;
			myList.ScrollingItem = ScrollingItems.Selection;

			// EmptyText becomes the list's status gizmo. It sits at y 110, inside the list area,
			// and takes the friends-empty string set below.
			myList.StatusGizmo = EmptyText;

			EmptyText.Bounds = new ZRectangle( 20, 110, 200, 15 );
			EmptyText.Size = 15;
			EmptyText.Align = ZAlign.Left | ZAlign.Bottom;
			EmptyText.Ellipsis = ZAlign.Right;
			EmptyText.EmptyText = CommunityStrings.FriendsEmptyText;

			Scroller.BackgroundName = "browse/scrollbg.png";
			// The bar starts at x 233 and is 7 wide, so it covers the list's rightmost 7 pixels
			// (233 + 7 = 240).
			Scroller.Bounds = new ZRectangle( 233, 23, 7, 270 );
			Scroller.CarName = "browse/scroll_car.png";

			// Children are attached in this order: header, list, status text, scrollbar.
			myUserInfo.AttachTo( this );
			myList.AttachTo( this );
			EmptyText.AttachTo( this );
			Scroller.AttachTo( this );
		}

		#region Nested Types

		/// <summary>
		/// Header whose UserInfoItem model exists only while the header is shown, from Apparate to
		/// Disapparate.
		/// </summary>
		internal sealed class PageUserInfo : UserInfo
		{
			internal PageUserInfo() :
				base()
			{
				Bounds = new ZRectangle( 0, 55, 240, 240 );
			}

			/// <summary>
			/// The item is built on MessengerPolicy's global network and its delegates are
			/// registered first. Model is set before base.Apparate runs, so the base sees the new
			/// item.
			/// </summary>
			public override void Apparate()
			{
				UserInfoItem item = new UserInfoItem( MessengerPolicy.Instance.GlobalNetwork );
				item.RegisterDelegates();
				Model = item;
				base.Apparate();
			}

			public override void Disapparate()
			{
				// Model must still hold the item set in Apparate. Without an earlier Apparate the
				// cast gives null and UnregisterDelegates throws. Model is cleared only after
				// base.Disapparate has run.
				UserInfoItem item = (UserInfoItem)Model;
				item.UnregisterDelegates();
				base.Disapparate();
				Model = null;
			}
		}

		internal sealed class BuddyItemGizmo : DataItemGizmo
		{
			private readonly ImageCacheGizmo avatarImage;
			private readonly TextGizmo nameText;
			private readonly TextGizmo statusText;
			private readonly TextGizmo artistText;

			internal BuddyItemGizmo() :
				base()
			{
				avatarImage = new ImageCacheGizmo();
				nameText = new TextGizmo();
				statusText = new TextGizmo();
				artistText = new TextGizmo();
				ImageGizmo arrow = new ImageGizmo();


				avatarImage.Bounds = new ZRectangle( 0, 0, 53, 43 );
				avatarImage.Cache = ValrolioStyles.Avatars;
				avatarImage.Align = ZAlign.Top | ZAlign.Left;

				nameText.Bounds = new ZRectangle( 45, 0, 168, 43 );
				nameText.Align = ZAlign.Left | ZAlign.Center;
				nameText.Size = 15;

				statusText.Bounds = new ZRectangle( 45, 45, 168, 12 );
				statusText.Size = 12;

				artistText.Bounds = new ZRectangle( 45, 57, 168, 12 );
				artistText.Size = 12;

				arrow.AssetName = "browse/arw.png";
				arrow.Bounds = new ZRectangle( 228, 15, 7, 24 );


				avatarImage.AttachTo( this );
				nameText.AttachTo( this );
				statusText.AttachTo( this );
				artistText.AttachTo( this );
				arrow.AttachTo( this );
			}


			public override void HandleModelUpdate()
			{
				// The cast needs every row model to be a ZBuddy; any other type throws
				// InvalidCastException.
				ZBuddy buddy = (ZBuddy)model;

				// Example: an unavailable buddy gets offline.png, a null URL, gray name and
				// status, and the Offline string in place of its Title. An available buddy gets
				// online.png, its Photo URL, dark blue text and its Title.
				avatarImage.AssetName = buddy.Available ? ZString.Create( "online.png" ) : ZString.Create( "offline.png" );
				avatarImage.URL = !buddy.Available ? null : buddy.Photo;
				nameText.Text = buddy.DisplayName;
				nameText.Color = !buddy.Available ? ValrolioStyles.Gray : ValrolioStyles.DarkBlue;
				statusText.Text = !buddy.Available ? CommunityStrings.Offline : buddy.Title;
				statusText.Color = !buddy.Available ? ValrolioStyles.Gray : ValrolioStyles.DarkBlue;
				// Artist text is set whether or not the buddy is available.
				artistText.Text = buddy.Artist;
			}
		}

		#endregion

		#region Private Members

		#region Anchor Callbacks

		/// <summary>
		/// The item argument is not inspected, so every row gets a new BuddyItemGizmo.
		/// </summary>
		private DataItemGizmo CreateItemHandler( IZDataItem item )
		{
			DataItemGizmo hdlr = new BuddyItemGizmo();
			return hdlr;
		}

		#endregion

		#endregion

		#region Fields

		#region Children

		/// <summary>
		/// Assigned once in the constructor; after that only their settings can change.
		/// </summary>
		internal readonly ValrolioDataListGizmo myList;

		internal readonly ValrolioDataStatusTextGizmo EmptyText;
		internal readonly ValrolioScrollbarGizmo Scroller;

		#endregion

		#endregion
	}
}
