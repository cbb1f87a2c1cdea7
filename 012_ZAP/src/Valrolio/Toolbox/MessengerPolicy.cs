/*
 * Owns the messenger's two community networks and the non-friend visibility setting. The
 * constructor reads the setting from the registry and then creates a global network and a nearby
 * network. The setting is stored under one registry key as "y", "n" or "anon". InitObject maps the
 * stored text to the enum. The LocalVisibility setter writes the matching text back and broadcasts
 * a NonFriendVisibilityChangeEvent, but only when the value actually changes. SetDefaults resets
 * the key and rereads it. Shutdown deletes both networks and clears the singleton.
 */
using ZAP;
using ZAP.Core;
using ZAP.Community;
using ZAP.Network;

namespace Valrolio.Toolbox {

	/// <summary>
	/// Carries the new visibility, and is distributed by the LocalVisibility setter after it writes
	/// the registry.
	/// </summary>
	public class NonFriendVisibilityChangeEvent : ZEvent {

		private MessengerPolicy.NonFriendVisibility visibility;

		public NonFriendVisibilityChangeEvent(MessengerPolicy.NonFriendVisibility visibility) {
			this.visibility = visibility;
		}

		public MessengerPolicy.NonFriendVisibility Setting { get { return visibility; } }
	}

  public class MessengerPolicy {

    #region Constants
    static readonly ZString sGlobal = "Messenger";
    static readonly ZString sLocal = "Nearby";

    static readonly ZString sYahoo = "yahoo";
    static readonly ZString sMdns = "mdns";

    /// <summary>
    /// Registry text for each enum value: visibleOn for On, visibleAnon for Anonymous and
    /// visibleOff for Off.
    /// </summary>
    static readonly ZString visibleKey = "OBLAVAN.VisibleToNonFriends";
    static readonly ZString visibleOn = "y";
    static readonly ZString visibleOff = "n";
    static readonly ZString visibleAnon = "anon";

    #region Enumerators
    public enum NonFriendVisibility {On, Anonymous, Off};

    #endregion Enumerators
    #endregion Constants

    static MessengerPolicy instance;

    public static MessengerPolicy Instance { get { return instance; } }

    ZCommunityNetwork globalNetwork;
    ZCommunityNetwork localNetwork;

		NonFriendVisibility visibility;
    ZRegistry reg;

    /// <summary>
    /// InitObject runs first, so reg and visibility are set before either network is created.
    /// </summary>
    MessengerPolicy() {
			InitObject();

			// Set up the primary networks
      globalNetwork = ZCommunity.Instance.CreateNetwork(sGlobal, sYahoo, true);
      localNetwork = ZCommunity.Instance.CreateNetwork(sLocal, sMdns, false);
    }

		// Initialize the object
		void InitObject() {
      reg = ZRegistry.Instance; 

      // Any stored value other than "anon" or "n" maps to On. For example, "x" or a missing key
      // gives On. A null result is also forced to "y".
      ZString visibleVal = reg.Get(visibleKey, visibleOn);
			if (null == visibleVal) {
				visibleVal = visibleOn;
			}

			// Initialize the visibility value
			if (visibleVal.Equals(visibleAnon)) {
				visibility = NonFriendVisibility.Anonymous;
			} else if (visibleVal.Equals(visibleOff)) {
				visibility = NonFriendVisibility.Off;
			} else {
				visibility = NonFriendVisibility.On;				
			}			
		}

    public ZCommunityNetwork GlobalNetwork { get { return globalNetwork; } }
    public ZCommunityNetwork LocalNetwork  { get { return localNetwork; } }

    /// <summary>
    /// Gets/Sets the local visibility to non-friends
    /// </summary>
    public NonFriendVisibility LocalVisibility {
      get {
				return visibility;
      } 
      set {
				NonFriendVisibility newVis = value;

				// Assigning the current value writes nothing and raises no event.
				if (visibility != newVis) {
					visibility = newVis;

					switch (visibility) {
						case NonFriendVisibility.On:
							reg.Set(visibleKey, visibleOn);
							break;
						case NonFriendVisibility.Anonymous:
							reg.Set(visibleKey, visibleAnon);
							break;
						case NonFriendVisibility.Off:
							reg.Set(visibleKey, visibleOff);
							break;
					}

					// The event carries the new value in Setting, so handlers need not read the
					// registry.
					ZEventDistributor.Instance.DistributeEvent(new NonFriendVisibilityChangeEvent(visibility));
				}

      }
    }

    private void Dispose() { 
      if (globalNetwork != null) { 
        ZCommunity.Instance.DeleteNetwork(globalNetwork);
      }

      if (localNetwork != null) {
        ZCommunity.Instance.DeleteNetwork(localNetwork);
      }

    }

    public void SetDefaults() {
      // Visibility reread this way is assigned directly, so no change event is raised even if the
      // value differs.
      reg.SetInitial(visibleKey);
			InitObject();
    }

    #region Singleton Management
    public static void Init() {
      instance = new MessengerPolicy();
    }

    public static void Shutdown() {
      // Init must have run first, because instance is dereferenced; Dispose deletes each network
      // that was created.
      instance.Dispose();
      instance = null;
    }

    #endregion

    public class Component : ZComponent {
      /// <summary>
      /// The registry and the ZAP manager are used during construction, so those components are
      /// listed here.
      /// </summary>
      static readonly System.Type[] dependencies = new System.Type[] {
        typeof(ZRegistry.Component),
        typeof(ZAPManager.Component)
      };
              
      public override System.Type[] Dependencies { get { return dependencies; } }

      public override void Init() { MessengerPolicy.Init(); }
      public override void Shutdown() { MessengerPolicy.Shutdown(); }
    }


  }
}
