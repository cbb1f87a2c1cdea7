/*
 * Pauses or resumes every download when the network connection changes. The nested Component calls
 * the static Init and Shutdown, which create and clear one shared instance. The constructor has
 * network-connected events delivered to the root context and registers the instance as their
 * handler. HandleEvent passes the event's Connected flag to NetworkConnectionChanged. That method
 * resumes downloads only when the event says connected and the network manager also reports a
 * network present; in every other case it pauses them. Dispose undoes the subscription in reverse
 * order.
 */
using System;
using ZAP;
using ZAP.Core;
using ZAP.Download;
using ZAP.Network;

namespace Valrolio.Toolbox {
  public class DownloadPolicy : IZEventHandler {
    internal static readonly ZString sDownloadPolicy = "DownloadPolicy";
    public ZString Name { get { return sDownloadPolicy; } }

    public class Component : ZComponent {
      /// <summary>
      /// The constructor and handler use the download, network and ZAP manager singletons, so those
      /// three components are listed here.
      /// </summary>
      static readonly Type[] dependencies = new Type[] {
        typeof(ZDownloadManager.Component),
        typeof(ZNetworkManager.Component),
        typeof(ZAPManager.Component)
      };
              
      public override Type[] Dependencies { get { return dependencies; } }

      public override void Init() { DownloadPolicy.Init(); }
      public override void Shutdown() { DownloadPolicy.Shutdown(); }
    }


    #region Singleton Instance
    #region Private Data
    static DownloadPolicy instance;
    #endregion 

    internal DownloadPolicy() { 
      // The event is requested from the distributor for the root context before the handler is
      // registered there, so those events reach this instance.
      ZEventDistributor.Instance.RequestEvent(typeof(ZNetworkConnectedEvent), 
                                              ZAPManager.Instance.RootContext);
      ZAPManager.Instance.RootContext.RegisterEventHandler(this,
                                                           typeof(ZNetworkConnectedEvent));
    }

    public void Dispose() { 
      ZAPManager.Instance.RootContext.UnregisterEventHandler(this,
                                                             typeof(ZNetworkConnectedEvent));
      ZEventDistributor.Instance.UnrequestEvent(typeof(ZNetworkConnectedEvent), 
                                                ZAPManager.Instance.RootContext);
    }

    public static void Init() {
      // A second Init keeps the existing instance, so a second handler is never registered.
      if (instance == null) { 
        instance = new DownloadPolicy();
      }
    }
                 
    public static void Shutdown() { instance = null; } 
    #endregion

    #region Event Handling
    public bool HandleEvent(ZEvent evt) {
      ZNetworkConnectedEvent ccEvt = evt as ZNetworkConnectedEvent;
      if (ccEvt != null) {
        NetworkConnectionChanged(ccEvt.Connected);
        return false;
      }
      return false;
    }
    #endregion 
    #region Local Methods
    private void NetworkConnectionChanged(bool connected) {
      // Both tests must pass to resume. For example, Connected true while IsNetworkPresent(true)
      // returns false falls to PauseAll.
      if (connected &&
          ZNetworkManager.Instance.IsNetworkPresent(true)) { 
        ZDownloadManager.Instance.ResumeAll();
      } else {
        ZDownloadManager.Instance.PauseAll();
      }
    }
    #endregion
  }

}
