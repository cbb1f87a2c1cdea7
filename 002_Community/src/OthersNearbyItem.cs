/*
 * Data item summarizing people discovered on the local network. It takes that network from
 * MessengerPolicy when constructed. Between RegisterDelegates and UnregisterDelegates it watches
 * the connection, the online buddy list and NonFriendVisibilityChangeEvent. Any of these calls
 * DataChanged so Status is read again.
 */
using ZAP.Core;
using ZAP.Community;
using Valrolio.Toolbox;

namespace Community {
    public class OthersNearbyItem : DelegateDataItem, IZEventHandler {
        //models
        private ZCommunityNetwork network;
        private ZCommunityConnection connection;
        private IZDataList onlineBuddies;

        //delegates
        private IZDataItemDelegate updateDelegate;
        private ZDataListDelegate listUpdateDelegate;

        private ZString sName = ZString.Create("Others nearby item");

	public OthersNearbyItem() : base()
        {
            network = MessengerPolicy.Instance.LocalNetwork;
            connection = network.Connection;
            // Online buddies of the roster; Count feeds Status and list updates call DataChanged.
            onlineBuddies = network.Roster.AllBuddies.GetBuddies(ZBuddyCategory.Online);

            //delegates
            updateDelegate = new IZDataItemDelegate(Update);
            listUpdateDelegate = new ZDataListDelegate(ListUpdate);
	}

        public ZString Name
        {
            get
            {
                return sName;
            }
        }

        public override void RegisterDelegates() {
            connection.OnUpdate += updateDelegate;
            onlineBuddies.OnListUpdate += listUpdateDelegate;
            ZContext.Context.RegisterEventHandler(this, typeof(Valrolio.Toolbox.NonFriendVisibilityChangeEvent));
            ZEventDistributor.Instance.RequestEvent(typeof(Valrolio.Toolbox.NonFriendVisibilityChangeEvent));
        }

        /// <summary>
        /// Removes in the reverse order of RegisterDelegates.
        /// </summary>
        public override void UnregisterDelegates() {
            ZContext.Context.UnregisterEventHandler(this, typeof(Valrolio.Toolbox.NonFriendVisibilityChangeEvent));
            ZEventDistributor.Instance.UnrequestEvent(typeof(Valrolio.Toolbox.NonFriendVisibilityChangeEvent));
            onlineBuddies.OnListUpdate -= listUpdateDelegate;
            connection.OnUpdate -= updateDelegate;
        }

        public void Update(IZDataItem item) {
            DataChanged();
        }

        public void ListUpdate(IZDataList list, ZDataListUpdate update, int pos, int nitems) {
            DataChanged();
        }

        /// <summary>
        /// Returns true only for visibility change events, false for all others.
        /// </summary>
        public bool HandleEvent(ZEvent evt) {
            if (evt is NonFriendVisibilityChangeEvent) {
                DataChanged();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Visibility Off overrides the connection state and shows NotAllowed. Otherwise only an
        /// authenticated connection shows a count: 3 online buddies give "3 " followed by
        /// CommunityStrings.Discovered. Every other state gives an empty string.
        /// </summary>
        public ZString Status() {
            ZString result = ZStrings.Empty;
            if(MessengerPolicy.Instance.LocalVisibility == MessengerPolicy.NonFriendVisibility.Off) {
                result = CommunityStrings.NotAllowed;
            }
            else {
                switch (connection.Status())
                {
                case CommunityState.Authenticated:
                    result = onlineBuddies.Count + " " + CommunityStrings.Discovered;
                    break;
                default:
                    result = ZStrings.Empty;
                    break;
                }
            }
            return result;
        }
    }
}
