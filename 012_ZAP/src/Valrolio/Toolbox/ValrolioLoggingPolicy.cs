/*
 * Reports successful license fetches to the matching media provider's partner log. The constructor
 * subscribes two handlers to static license manager events. A per-track fetch logs "track" when
 * the license usage is Download and "stream" for any other usage, passing the track ID. A root
 * license fetch logs "root" with no ID. Nothing is logged if the fetch did not complete, the
 * provider name is null, or no media provider is found for it.
 */
using ZAP;
using ZAP.Core;
using ZAP.LicenseManager;
using ZAP.MediaProvider;
using ZAP.MediaUtils;


namespace Valrolio.Toolbox {
  public class ValrolioLoggingPolicy { 

    #region Singleton Management
    static ValrolioLoggingPolicy instance;
    public static ValrolioLoggingPolicy Instance { get { return instance; } }
    public static void Init() {
      if (instance == null) { 
        instance = new ValrolioLoggingPolicy();
      }
    }

    public static void Shutdown() { 
      instance = null;
    }

    #endregion
    
    /// <summary>
    /// Hook into the licensing hooks that can optionally provide stats to the partner web site
    /// </summary>
    ValrolioLoggingPolicy() {
      // These are static events, so the handlers receive fetches for every provider, and the
      // filtering happens inside them.
      ZLicenseManager.OnLicenseFetch += LicenseFetchChanged;
      ZLicenseManager.OnRootLicenseFetch += RootLicenseFetchComplete;
    }
    
    #region public event handlers 
    private void LicenseFetchChanged(ZString trackID, 
                                     ZString provider, 
                                     ZLicenseManager.LicenseUsage usage, 
                                     LicenseFetchStatus status) {
      bool success = status == LicenseFetchStatus.Complete;
      // ONLY for integration service providers
      if (success && provider != null) { 
        ZMediaProvider mp = ZMediaProviderManager.GetMediaProvider(provider);

        if (mp != null) { 
          // For example, usage Download with status Complete logs ("track", trackID), while a
          // streaming usage logs ("stream", trackID).
          if (usage == ZLicenseManager.LicenseUsage.Download) {
            mp.PartnerLogEntry("track", trackID);
          } else {
            mp.PartnerLogEntry("stream", trackID);
          }
        }
      }
    }
    
    private void RootLicenseFetchComplete(LicenseFetchStatus status,
                                          ZString provider) { 
      bool success = status == LicenseFetchStatus.Complete;
      if (success && provider != null) { 
        ZMediaProvider mp = ZMediaProviderManager.GetMediaProvider(provider);
        if (mp != null) { 
          // A root license belongs to no single track, so no track ID is passed.
          mp.PartnerLogEntry("root", null);
        }
      }
    }
    #endregion
    public class Component : ZComponent {
      /// <summary>
      /// The handlers call only ZAP-level services, so only the ZAP manager component is listed.
      /// </summary>
      static readonly System.Type[] dependencies = { 
        typeof(ZAPManager.Component)
      };
              
      public override System.Type[] Dependencies { get { return dependencies; } }

      public override void Init() { ValrolioLoggingPolicy.Init(); }
      public override void Shutdown() { ValrolioLoggingPolicy.Shutdown(); }
    }
  }
}
