/*
 * Data item summarizing the global network connection as a sign-in status line and an
 * online-friends line. Both texts are computed from the connection state on every read. Between
 * RegisterDelegates and UnregisterDelegates, connection updates and online buddy list changes call
 * DataChanged so the texts are read again.
 */
using ZAP.Core;
using ZAP.Community;
using ZAP.Gizmos;
using ZAP.Graphics;
using Valrolio.Toolbox;

namespace Community {
    public class YahooMessengerItem : DelegateDataItem {
        //models
        private ZCommunityNetwork network;
        private ZCommunityConnection connection;
        private IZDataList onlineBuddies;

        //delegates
        private IZDataItemDelegate updateDelegate;
        private ZDataListDelegate listUpdateDelegate;

	public YahooMessengerItem() : base()
        {
            // The network is taken from MessengerPolicy once, at construction.
            network = MessengerPolicy.Instance.GlobalNetwork;
            connection = network.Connection;
            onlineBuddies = network.Roster.AllBuddies.GetBuddies(ZBuddyCategory.Online);

            //delegates
            updateDelegate = new IZDataItemDelegate(Update);
            listUpdateDelegate = new ZDataListDelegate(ListUpdate);
	}

	/// <summary>
	/// When authenticated, an ID longer than 8 characters is cut to its first 8 plus two dots, so
	/// "abcdefghij" becomes "abcdefgh..", and an 8-character ID stays whole. A null ID shows
	/// SignedIn alone. Disconnected and Connected both read as not signed in, Disconnecting has its
	/// own text, and every other state reads as connecting.
	/// </summary>
	public ZString Status
	{
            get {
                ZString result = null;
                switch (connection.Status())
                {
                case CommunityState.Authenticated:
                    ZString userID = connection.UserID;
                    if (userID != null)
                    {
                        if(userID.Length > 8) {
                            userID = ZString.Format("{0}..", userID.Substring(0, 8));
                        }
                        result = CommunityStrings.SignedInAs + " " + userID;
                    }
                    else
                    {
                        result = CommunityStrings.SignedIn;
                    }
                    break;

                case CommunityState.Disconnected:
                case CommunityState.Connected:
                    result = CommunityStrings.NotSignedIn;
                    break;

                case CommunityState.Disconnecting:
                    result = CommunityStrings.Disconnecting;
                    break;

                default:
                    result = CommunityStrings.Connecting;
                    break;
                }
                return result;
	    }
	}

        /// <summary>
        /// Counts only when authenticated. The singular label is used for exactly one friend, so 0
        /// online takes the plural label. Every other state gives an empty string.
        /// </summary>
        public ZString SubStatus
        {
            get {
                ZString result = null;
                switch (connection.Status())
                {
                case CommunityState.Authenticated:
                    int buddiesOnline = onlineBuddies.Count;
                    if (buddiesOnline != 1)
                    {
                        result = buddiesOnline + " " + CommunityStrings.FriendsOnline;
                    }
                    else
                    {
                        result = buddiesOnline + " " + CommunityStrings.FriendOnline;
                    }
                    break;
                default:
                    result = ZStrings.Empty;
                    break;
                }
                return result;
            }
        }

        public override void RegisterDelegates() {
            connection.OnUpdate += updateDelegate;
            onlineBuddies.OnListUpdate += listUpdateDelegate;
        }

        public override void UnregisterDelegates() {
            connection.OnUpdate -= updateDelegate;
            onlineBuddies.OnListUpdate -= listUpdateDelegate;
        }

        public void Update(IZDataItem item) {
            DataChanged();
        }

        public void ListUpdate(IZDataList list, ZDataListUpdate update, int pos, int nitems) {
            DataChanged();
        }

    }
}
