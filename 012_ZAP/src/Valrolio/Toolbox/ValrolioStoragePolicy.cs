/*
 * Schedules rebuilds of an auto-delete list that is held by a native object. The constructor wraps
 * the native instance through the ZObject base, whose _obj handle every native call receives. The
 * two properties read and write integer fields on it. Rating changes, media changes and repair
 * completion either start one of two timers (5 or 20 minutes) or rebuild at once. Either timer's
 * expiry calls RebuildList, which cancels both timers and then asks the native code to rebuild. In
 * that way one rebuild covers all changes pending on either timer.
 */
using ZAP;
using ZAP.Core;
using ZAP.MediaUtils;
using ZAP.Ratings;
using ZAP.Device;
using System.Runtime.InteropServices;

namespace Valrolio.Toolbox {
  public class ValrolioStoragePolicy : ZObject{ 

    /// <summary>
    /// "__Internal" binds to symbols linked into the running executable rather than to a separate
    /// library.
    /// </summary>
    [DllImport("__Internal",CharSet=CharSet.Ansi)]
    private static extern System.IntPtr ValrolioAutoDelete_Instance();

    [DllImport("__Internal",CharSet=CharSet.Ansi)]
    private static extern ZResultCode 
      ValrolioAutoDelete_RebuildDeletionList(System.IntPtr autoDelete);

    [DllImport("__Internal",CharSet=CharSet.Ansi)]
    private static extern 
      ZResultCode ValrolioAutoDelete_SetDefaults(System.IntPtr autoDelete);
       
    private static readonly ZString shortTimerName  = 
      new ZString("AutoDeleteRebuildShortTimer");
    private static readonly ZString longTimerName =     
      new ZString("AutoDeleteRebuildLongTimer");
    /// <summary>
    /// Both timeouts are in milliseconds: 5*60*1000 = 300000 and 20*60*1000 = 1200000.
    /// </summary>
    const int kShortTableRebuildTimeout = 5 * 60 * 1000; // 5 minutes
    const int kLongTableRebuildTimeout = 20 * 60  * 1000; // 20 minutes

    protected static readonly ZString UserAutoDeleteField = 
      "UserAutoDelete"; 
    protected static readonly ZString MixListStoragePercentField = 
      "MixListStoragePercent";

    static ValrolioStoragePolicy instance;
    #region Timers 
    private ZTimer shortListRebuildTimer;
    private ZTimer longListRebuildTimer;
    #endregion 

    public static ValrolioStoragePolicy Instance { get { return instance; } }

    /// <summary>
    /// Stored as 1 or 0, and any non-zero stored value reads as true.
    /// </summary>
    public bool UserPartitionAutoDelete { 
      get { return GetIntField(UserAutoDeleteField) != 0; } 
      set { SetIntField(UserAutoDeleteField, (value ? 1 : 0)); }
    }

    /// <summary>
    /// The value is passed through unchanged, with no range check here.
    /// </summary>
    public int MixListStoragePercent { 
      get { return GetIntField(MixListStoragePercentField); } 
      set { SetIntField(MixListStoragePercentField, value); }
    }

    #region Singleton Management
    public static void Init() { 
      if (instance == null) { 
        instance = new ValrolioStoragePolicy();
      }
    }

    public static void Shutdown() { 
      instance = null;
    }

    #endregion


    /// <summary>
    /// The native instance pointer goes to the base class and becomes _obj for SetDefaults and the
    /// rebuild call.
    /// </summary>
    ValrolioStoragePolicy() : base (ValrolioAutoDelete_Instance()) {
      ZRatingManager.OnSetRating += SetRating; 
      ZMediaManager.OnMediaChange += MediaChange;
      ZMediaManager.OnNeedsRepairChange +=  NeedsRepairChange; 

      // Hardcoded short list rebuild timer.
      shortListRebuildTimer = new ZTimer(shortTimerName);
      shortListRebuildTimer.OnTimerExpire += RebuildListTimeout;
     
      // Hardcoded long list rebuild timer.
      longListRebuildTimer = new ZTimer(longTimerName);
      // Both timers share one expiry handler, since either expiring leads to the same full
      // rebuild.
      longListRebuildTimer.OnTimerExpire += RebuildListTimeout;
    }
             
    public void SetDefaults() {
      // A result other than OK is turned into a ZException naming this method.
      ZResultCode err = ValrolioAutoDelete_SetDefaults(_obj); 
      if (err != ZResultCode.OK) { 
        throw new ZException(err, "ValrolioStoragePolicy.SetDefaults()");
      }
    }
    #region public event handlers 

    public void SetRating(ZMetaData metaData, 
                          ZMediaObject mediaObject, 
                          int trackRating, 
                          int artistRating, 
                          int albumRating) {
      // ZRatingManager.kUnsetRatingValue marks an unchanged track rating, so it schedules no rebuild.
      if (trackRating == ZRatingManager.kUnsetRatingValue) { // rating left unchanged
        return;
      }

      // A track rating of -1 or 4 uses the short timer, and any other set rating uses the long
      // one. For example, a rating of 4 with the short timer idle gives Reset(300000). If the
      // timer is already running, its earlier deadline is kept.
      if (trackRating == -1 || // no rating
          trackRating == 4) {
        if (!shortListRebuildTimer.Running) {
          shortListRebuildTimer.Reset(kShortTableRebuildTimeout);
        } 
      } else { // (trackRating is a rating 1-3 or rating 5).
        if (!longListRebuildTimer.Running) { 
          longListRebuildTimer.Reset(kLongTableRebuildTimeout);
        }
      }
    }

    // If a media was changed, use long timer to rebuild list.  
    private void MediaChange(ZMediaManager.ChangeType changeType,
                             ZMediaObject mobj,
                             ZString field) { 
      // Media objects with a null ImplementationName schedule nothing.
      if (mobj.ImplementationName == null) { return; } 

      // Updated starts the long timer only when it is idle. Added and Deleted call Reset whether
      // it is running or not.
      if (changeType == ZMediaManager.ChangeType.Updated) {
        if (!longListRebuildTimer.Running) {
          longListRebuildTimer.Reset(kLongTableRebuildTimeout);
        }
      } else if (changeType == ZMediaManager.ChangeType.Added) {
        longListRebuildTimer.Reset(kLongTableRebuildTimeout);
      } else if (changeType == ZMediaManager.ChangeType.Deleted) {
        longListRebuildTimer.Reset(kLongTableRebuildTimeout);
      }
    } 
    
    private void NeedsRepairChange(bool needsRepair) {
      if (!needsRepair) { // repair done.  
        // A finished repair rebuilds at once instead of waiting for a timer.
        RebuildList();
      } 
    }

    private void RebuildListTimeout(ZTimer timer, long time) {
			RebuildList();	
    } 
    #endregion 

    #region local methods 
    private void RebuildList() {
      // Both timers are cancelled first, so a pending timer does not cause a second rebuild for
      // changes that this rebuild already covers.
      longListRebuildTimer.Cancel();
      shortListRebuildTimer.Cancel(); 
      RebuildDeletionList();
    } 

    private void RebuildDeletionList() {
      ValrolioAutoDelete_RebuildDeletionList(_obj);
    }
    #endregion 

    public class Component : ZComponent {
      /// <summary>
      /// The rating and media managers supply the events subscribed in the constructor, so they are
      /// listed with the ZAP manager.
      /// </summary>
      static readonly System.Type[] dependencies = { 
        typeof(ZRatingManager.Component),
        typeof(ZMediaManager.Component),
        typeof(ZAPManager.Component)
      };
              
      public override System.Type[] Dependencies { get { return dependencies; } }

      public override void Init() { ValrolioStoragePolicy.Init(); }
      public override void Shutdown() { ValrolioStoragePolicy.Shutdown(); }
    }
  }
}
