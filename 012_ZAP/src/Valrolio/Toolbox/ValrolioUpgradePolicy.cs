/*
 * Sends the device into a power-down at the next sleep after a successful upgrade. The constructor
 * subscribes this handler to upgrade events on the root context. HandleEvent checks for a
 * Successful state whose Type has any of six component bits. When it matches, it sets a flag and
 * attaches SleepHandler to the power manager's sleep notification. SleepHandler calls Coma on a
 * Sleep notification and acknowledges every notification it gets through the supplied delegate.
 * GoingToRebootOnNextSleep exposes the flag; nothing here resets it or detaches the handler.
 */
using System;
using ZAP;
using ZAP.Core;
using ZAP.Device;
using ZAP.Network;
using ZAP.Upgrade;

namespace Valrolio.Toolbox {
  /// <summary>
	/// Listens for upgrade notifications and powers down on the next sleep when they are successful
  /// </summary>
  public class ValrolioUpgradePolicy : IZEventHandler {
    internal ZString name = new ZString("ValrolioUpgradePolicy");

    public ZString Name { get { return name; } }

    static ValrolioUpgradePolicy instance;
		bool bGoingToRebootOnNextSleep;
    public static ValrolioUpgradePolicy Instance { get { return instance; } }

    public class Component : ZComponent {
      static readonly Type[] dependencies = new Type[] {
        typeof(ZAPManager.Component)
      };
              
      public override Type[] Dependencies { get { return dependencies; } }

      public override void Init() { ValrolioUpgradePolicy.Init(); }
      public override void Shutdown() { ValrolioUpgradePolicy.Shutdown(); }
    }

    #region Singleton management
    public static void Init() {
      if (instance == null) { 
        instance = new ValrolioUpgradePolicy();
      }
    }

    public static void Shutdown() { 
      if (instance != null) { 
        instance = null;
      }
    }

    internal ValrolioUpgradePolicy() {
			ZEventDistributor.Instance.RequestEvent(typeof(ZUpgradeEvent),ZAPManager.Instance.RootContext);
      ZAPManager.Instance.RootContext.RegisterEventHandler(this, typeof(ZUpgradeEvent));
    }
                 
    public void Dispose() { 
			ZAPManager.Instance.RootContext.UnregisterEventHandler(this, typeof(ZUpgradeEvent));
			ZEventDistributor.Instance.UnrequestEvent(typeof(ZUpgradeEvent),ZAPManager.Instance.RootContext);
    }

		public bool GoingToRebootOnNextSleep() {
			return bGoingToRebootOnNextSleep;
		}

    #endregion

    #region IZEventHander Methods

    public virtual bool HandleEvent(ZEvent evt) {
			ZUpgradeEvent upgradeEvent = evt as ZUpgradeEvent; 
			// The mask test passes if any listed bit is set. For example, a Type with only the
			// Asset bit gives a non-zero result and matches, while a Type with none of the six
			// bits gives 0 and is ignored.
			if (upgradeEvent != null &&
					upgradeEvent.State == ZUpgradeEvent.UpgradeState.Successful 
					&&  (upgradeEvent.Type&(ZUpgradeEvent.OS|
				  													ZUpgradeEvent.RootFS|
				 														ZUpgradeEvent.ZAP|
		 																ZUpgradeEvent.BBFW|
		 																ZUpgradeEvent.DockFW|
								 										ZUpgradeEvent.Asset)) != 0 ) {
				this.bGoingToRebootOnNextSleep = true;
			  // The handler is attached on each matching event, not when the policy is
			  // constructed, so sleep goes on normally until an upgrade succeeds.
			  ZPowerManager.OnSleep += SleepHandler;		
			}

			return false;
    }

		public void SleepHandler(ZPowerManager.SleepNotificationType type, ZPowerManager.AcknowledgeSleepDelegate responseDelegate){ 
      // Only the Sleep notification type triggers Coma; other types are only acknowledged.
      if (type == ZPowerManager.SleepNotificationType.Sleep) {
				ZPowerManager.Instance.Coma();
      } 
      // The acknowledgement comes after Coma returns, and is skipped when no delegate is supplied.
      if (responseDelegate != null) { 
        responseDelegate();
      }
		}

    #endregion 
  }
}
