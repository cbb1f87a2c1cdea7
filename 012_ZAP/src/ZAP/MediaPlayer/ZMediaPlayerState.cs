/*
 * Holds one snapshot of media player state, read from a native object through named fields, with a
 * ChangedFlags mask saying which fields the snapshot carries. The IntPtr constructor reads only
 * the flagged fields and leaves the others at defaults. UpdateFrom merges such a partial snapshot
 * into a longer-lived instance: it copies the flagged fields, then derives the media list, item,
 * index, count, position and duration from the media iterator. Each derived field adds its own
 * flag when it changes, so after a merge WhatChanged covers both the incoming and the derived
 * changes.
 */
using System;
using System.Reflection;

using ZAP.Core;
using ZAP.Graphics;
using ZAP.MediaUtils;

namespace ZAP.MediaPlayer {

  public class ZMediaPlayerState : ZObject {
    /// <summary>
    /// Bits are not in declaration order: MediaIter is bit 2 and MediaMetaData bit 3, the mime
    /// type, debug and seek flags use bits 12 to 15, and the media list flags use bits 24 to 30.
    /// UpdateFrom adds the list flags when it derives those fields.
    /// </summary>
    [Flags]
    public enum ChangedFlags {
      NoFields                 = 0,
      PlayMode                 = 1 << 0,
      PlaybackError            = 1 << 1,
      MediaMetaData            = 1 << 3,
      MediaIter                = 1 << 2,             
      MediaPosition            = 1 << 4,
      MediaDuration            = 1 << 5,
      ExpectedMediaDuration    = 1 << 6,
      BufferingPercent         = 1 << 7,             
      Live                     = 1 << 8,             
      AtStart                  = 1 << 9,
      AtEnd                    = 1 << 10,            
      Permissions              = 1 << 11,            
      MediaList                = 1 << 24,            
      MediaObject              = 1 << 25,            
      RootMediaObject          = 1 << 26,             
      MediaListPosition        = 1 << 27,            
      MediaListDuration        = 1 << 28,
      MediaListIndex           = 1 << 29,
      MediaListCount           = 1 << 30,
      VideoMimeType            = 1 << 12,            
      AudioMimeType            = 1 << 13,             
      DebugStats               = 1 << 14,             
      BackwardSeek             = 1 << 15,
      /// <summary>
      /// Int32.MaxValue sets bits 0 to 30, so every flag above tests as set; the parameterless
      /// constructor starts from this value.
      /// </summary>
      AllFields                = Int32.MaxValue
    }   
    
    /// <summary>
    /// Static, so one video output is shared by all instances: the parameterless constructor clears
    /// it, and the IntPtr constructor fills it only while it is null.
    /// </summary>
    private static ZVideo videoOut = null;
    private static readonly ZString whatChangedField      = new ZString("whatChanged");
    private static readonly ZString stateCounterField     = new ZString("counter");
    private static readonly ZString playModeField         = new ZString("playmode");
    private static readonly ZString scalingRatioX256Field = new ZString("scalingRatio");
    private static readonly ZString playbackErrorField    = new ZString("playbackError");
    private static readonly ZString mediaIterField        = new ZString("mediaIter");
    private static readonly ZString mediaPositionInMsField = new ZString("mediaPos");
    private static readonly ZString mediaDurationInMsField = new ZString("mediaDur");
    private static readonly ZString expectedMediaDurationInMsField = new ZString("expectedMediaDur");
    private static readonly ZString bufferingPercentField = new ZString("buffering");
    private static readonly ZString liveField = new ZString("live");
    private static readonly ZString atStartField = new ZString("atStart");
    private static readonly ZString atEndField = new ZString("atEnd");
    private static readonly ZString videoMimeTypeField = new ZString("videoMimeType");
    private static readonly ZString audioMimeTypeField = new ZString("audioMimeType");
    private static readonly ZString videoOutField = new ZString("videoOut");
    private static readonly ZString debugStats1Field = new ZString("stat1");
    private static readonly ZString debugStats2Field = new ZString("stat2");
    private static readonly ZString debugStats3Field = new ZString("stat3");
    /// <summary>
    /// Reflection handle on the IntPtr constructor, passed to GetZObjectField to build a state from
    /// a native field, as ZMediaPlayerStateInternalEvent does.
    /// </summary>
    public new static readonly ConstructorInfo CtorInfo = typeof(ZMediaPlayerState).GetConstructor(flagsInternal, null, signatureIntPtr, null);

    private DateTime arrivalTime;

    /// <summary>
    /// Mask of the fields this snapshot carries; after UpdateFrom it also includes flags for
    /// derived list fields that changed.
    /// </summary>
    private ChangedFlags whatChanged;
    private Int32 stateCounter;

    private ZMediaPlayer.PlayMode playMode;
    private Int32 scalingRatioX256;

    private ZResultCode playbackError;
    private ZNestedListIter mediaIter;
    private Int32 mediaPositionInMs;
    private Int32 mediaDurationInMs;
    private Int32 expectedMediaDurationInMs;
    private Int32 bufferingPercent;
    private Boolean live;
    private Boolean atStart;
    private Boolean atEnd;
    
    private ZMediaList mediaList;
    private ZMediaObject mediaObject;
    private ZMediaObject rootMediaObject;
    /// <summary>
    /// Summed duration of the list items before the current one, taken from the iterator's
    /// TimeIndex; UpdateFrom adds the item position to it to get mediaListPositionInMs.
    /// </summary>
    private Int32 mediaListDurationBeforePlayIndex;
    private Int32 mediaListPositionInMs;
    private Int32 mediaListDurationInMs;
    private Int32 mediaListIndex;
    private Int32 mediaListCount;
    private ZString audioMimeType;
    private ZString videoMimeType;
    private System.Collections.ArrayList debugStats;

    public DateTime ArrivalTime {
      get {
        return arrivalTime;
      }
    }     

    public Int32 StateCounter {
      get {
        return stateCounter;
      }
    }

    public ChangedFlags WhatChanged {
      get {
        return whatChanged;
      }
    }
 
    public ZMediaPlayer.PlayMode PlayMode {
      get {
        return playMode;
      }
    }

    public Int32 ScalingRatioX256 {
      get {
        return scalingRatioX256;
      }
    }
               
    public ZResultCode PlaybackError {
      get {
        return playbackError;
      }
    }
     
    public ZNestedListIter MediaIter {
      get {
        return mediaIter;
      }
    }

    public Int32 MediaPositionInMs {
      get {
        return mediaPositionInMs;
      }
    }

    public Int32 MediaDurationInMs {
      get {
        return mediaDurationInMs;
      }
    }

    public Int32 ExpectedMediaDurationInMs {
      get {
        return expectedMediaDurationInMs;
      }
    }

    public Int32 MediaListDurationBeforePlayIndex {
      get {
        return mediaListDurationBeforePlayIndex;
      }
    }

    public Int32 BufferingPercent {
      get {
        return bufferingPercent;
      }
    }

    public Boolean Live {
      get {
        return live;
      }
    }

    public Boolean AtStart {
      get {
        return atStart;
      }
    }

    public Boolean AtEnd {
      get {
        return atEnd;
      }
    }

    public ZString VideoMimeType {
      get {
        return videoMimeType;
      }
    }

    public ZString AudioMimeType {
      get {
        return audioMimeType;
      }
    }

    public System.Collections.ArrayList DebugStats {
      get {
        return debugStats;
      }
    }

    public ZMediaList MediaList {
      get {
        return mediaList;
      }
    }

    public ZMediaObject MediaObject {
      get {
        return mediaObject;
      }
    }

    public ZMediaObject RootMediaObject {
      get {
        return rootMediaObject;
      }
    }

    public Int32 MediaListPositionInMs {
      get {
        return mediaListPositionInMs;
      }
    }

    public Int32 MediaListDurationInMs {
      get {
        return mediaListDurationInMs;
      }
    }

    public Int32 MediaListIndex {
      get {
        return mediaListIndex;
      }
    }

    public Int32 MediaListCount {
      get {
        return mediaListCount;
      }
    }

    public ZVideo VideoOut {
      get {
        return videoOut;
      }
    }

    /// <summary>
    /// True only when every bit in flags is set. NoFields is rejected first because x &amp; 0 == 0
    /// would otherwise always be true. For example, with PlayMode|AtEnd changed,
    /// HasModifiedField(PlayMode) is true but HasModifiedField(PlayMode|Live) is false.
    /// </summary>
    public Boolean HasModifiedField(ChangedFlags flags) {
      if (flags == ChangedFlags.NoFields) {
        return false;
      }
      return (this.whatChanged & flags) == flags;
    }

    // This method allows Conductor to fake its own state
    
    public void ConductorTransfigure(string which, Boolean flag, Int32 cargo) {
      // Only "PlayMode" and "AtEnd" are handled, and any other name leaves the state untouched.
      // flag sets or clears the matching bit in whatChanged, and cargo becomes the new value, with
      // any non-zero cargo meaning true for AtEnd.
      if (which == "PlayMode") {
        if (flag) {
          whatChanged |= ChangedFlags.PlayMode;
        } else {
          whatChanged &= (~ChangedFlags.PlayMode);
        }
        playMode = (ZMediaPlayer.PlayMode) cargo;
      } else if (which == "AtEnd") {
        if (flag) {
          whatChanged |= ChangedFlags.AtEnd;
        } else {
          whatChanged &= (~ChangedFlags.AtEnd);
        }
        atEnd = (cargo == 0) ? false : true;      
      }
    }  

    /// <summary>
    /// Starts with every flag set and PlayMode.Stop, so HasModifiedField reports every field as
    /// modified. Clearing the static videoOut affects every instance and makes the next IntPtr
    /// constructor read it again.
    /// </summary>
    internal ZMediaPlayerState() {
      arrivalTime = DateTime.Now;
      whatChanged = ChangedFlags.AllFields;
      playMode = ZMediaPlayer.PlayMode.Stop;  
      videoOut = null;
      audioMimeType = null;
      videoMimeType = null;
    }

    // Shalow copy constructor
    private ZMediaPlayerState(ZMediaPlayerState copyMe) {
      // Reference fields such as mediaIter, debugStats and mediaList are shared with the source,
      // so changes made to the debugStats list through one instance show in the other; videoOut is
      // static and needs no copy.
      arrivalTime = copyMe.arrivalTime;
      whatChanged = copyMe.whatChanged;
      stateCounter = copyMe.stateCounter;                                  
      playMode = copyMe.playMode;
      scalingRatioX256 = copyMe.scalingRatioX256;
      playbackError = copyMe.playbackError;      
      mediaIter = copyMe.mediaIter;
      mediaListDurationBeforePlayIndex = copyMe.mediaListDurationBeforePlayIndex;
      mediaPositionInMs = copyMe.mediaPositionInMs;    
      mediaDurationInMs = copyMe.mediaDurationInMs;          
      expectedMediaDurationInMs = copyMe.expectedMediaDurationInMs;
      bufferingPercent = copyMe.bufferingPercent;          
      live = copyMe.live;      
      atStart = copyMe.atStart;
      atEnd = copyMe.atEnd;
      audioMimeType = copyMe.audioMimeType;
      videoMimeType = copyMe.videoMimeType;      
      debugStats = copyMe.debugStats;
      mediaList = copyMe.mediaList;
      mediaObject = copyMe.mediaObject;
      rootMediaObject = copyMe.rootMediaObject;
      mediaListPositionInMs = copyMe.mediaListPositionInMs;
      mediaListDurationInMs = copyMe.mediaListDurationInMs;
      mediaListIndex = copyMe.mediaListIndex;
      mediaListCount = copyMe.mediaListCount;
    }

    /// <summary>
    /// Derived types may override this; the base version uses the shallow copy constructor.
    /// </summary>
    public virtual ZMediaPlayerState Clone() {
      return new ZMediaPlayerState(this);
    }

    public ZMediaPlayerState(IntPtr obj) : base(obj) {
      arrivalTime = DateTime.Now;

      // whatChanged and counter are always read. Every later field is read only when its flag is
      // set and otherwise keeps its default of 0, false or null.
      whatChanged = (ChangedFlags) GetIntField(whatChangedField);

      stateCounter = GetIntField(stateCounterField);

      if ((whatChanged & ChangedFlags.PlayMode) == ChangedFlags.PlayMode) {
        playMode = (ZMediaPlayer.PlayMode) GetIntField(playModeField);
        scalingRatioX256 = GetIntField(scalingRatioX256Field);
      } else {        
        // Without the PlayMode flag, playMode becomes NOP rather than the enum's default value,
        // and scalingRatioX256 stays 0.
        playMode = ZMediaPlayer.PlayMode.NOP;
      }

      if ((whatChanged & ChangedFlags.PlaybackError) == ChangedFlags.PlaybackError) {
        playbackError = (ZResultCode) GetIntField(playbackErrorField);
      }

      if ((whatChanged & ChangedFlags.MediaIter) == ChangedFlags.MediaIter) {
        mediaIter = GetZObjectField(mediaIterField, ZNestedListIter.CtorInfo) as ZNestedListIter;
      }

      if ((whatChanged & ChangedFlags.MediaPosition) == ChangedFlags.MediaPosition) {
        mediaPositionInMs = GetIntField(mediaPositionInMsField);
      }

      if ((whatChanged & ChangedFlags.MediaDuration) == ChangedFlags.MediaDuration) {
        mediaDurationInMs = GetIntField(mediaDurationInMsField);
      }

      if ((whatChanged & ChangedFlags.ExpectedMediaDuration) == ChangedFlags.ExpectedMediaDuration) {
        expectedMediaDurationInMs = GetIntField(expectedMediaDurationInMsField);
      }

      if ((whatChanged & ChangedFlags.BufferingPercent) == ChangedFlags.BufferingPercent) {
        bufferingPercent = GetIntField(bufferingPercentField);
      }

      if ((whatChanged & ChangedFlags.Live) == ChangedFlags.Live) {
        // The native field is an int, and any non-zero value is taken as true.
        live = (GetIntField(liveField) == 0) ? false : true;
      }

      if ((whatChanged & ChangedFlags.AtStart) == ChangedFlags.AtStart) {
        atStart = (GetIntField(atStartField) == 0) ? false : true;
      }

      if ((whatChanged & ChangedFlags.AtEnd) == ChangedFlags.AtEnd) {
        atEnd = (GetIntField(atEndField) == 0) ? false : true;
      }

      // Read only while the static is null, so the first native state to arrive sets the video
      // output for all instances until the parameterless constructor clears it.
      if (videoOut == null) {
        videoOut = GetZObjectField(videoOutField, ZVideo.CtorInfo) as ZVideo;
      }

      if ((whatChanged & ChangedFlags.AudioMimeType) == ChangedFlags.AudioMimeType) {
        audioMimeType = GetStringField(audioMimeTypeField);
      }

      if ((whatChanged & ChangedFlags.VideoMimeType) == ChangedFlags.VideoMimeType) {
        videoMimeType = GetStringField(videoMimeTypeField);
      }

      // debugStats is never null here: it is empty without the DebugStats flag, and otherwise
      // holds the three stat fields in order.
      debugStats = new System.Collections.ArrayList();
      if ((whatChanged & ChangedFlags.DebugStats) == ChangedFlags.DebugStats) {
        Int32 stat;
        stat = GetIntField(debugStats1Field, 0);
        debugStats.Add(stat);
        stat = GetIntField(debugStats2Field, 0);
        debugStats.Add(stat);
        stat = GetIntField(debugStats3Field, 0);
        debugStats.Add(stat);
      }

      // These values get set in UpdateFrom() [ in the proxy - not here]     
      mediaList = null;
      mediaObject = null;
      rootMediaObject = null;
      mediaListIndex = 0;
      mediaListCount = 0;
      mediaListDurationBeforePlayIndex = 0;
      mediaListPositionInMs = 0;
      mediaListDurationInMs = 0;
    }    

    // Merge in changes from copyFromMe
    internal void UpdateFrom(ZMediaPlayerState copyFromMe) {         
      // Called on a long-lived state with a fresh partial one. Arrival time and counter are always
      // taken; other fields only when copyFromMe flags them, so unflagged fields keep their
      // earlier values. itersChanged records whether the base for the list position must be
      // recomputed.
      bool itersChanged = false;
      ChangedFlags changed = copyFromMe.WhatChanged;

      arrivalTime = copyFromMe.arrivalTime;
      stateCounter = copyFromMe.stateCounter;

      if ((changed & ChangedFlags.PlayMode) == ChangedFlags.PlayMode) {                
        playMode = copyFromMe.playMode;
        scalingRatioX256 = copyFromMe.scalingRatioX256;
      }

      if ((changed & ChangedFlags.PlaybackError) == ChangedFlags.PlaybackError) {
        playbackError = copyFromMe.playbackError;
      }

      if ((changed & ChangedFlags.MediaIter) == ChangedFlags.MediaIter) {
        mediaIter = copyFromMe.mediaIter;
        itersChanged = true;
      }

      if ((changed & ChangedFlags.MediaPosition) == ChangedFlags.MediaPosition) {
        mediaPositionInMs = copyFromMe.mediaPositionInMs;
      }

      if ((changed & ChangedFlags.MediaDuration) == ChangedFlags.MediaDuration) {
        mediaDurationInMs = copyFromMe.mediaDurationInMs;
      }

      if ((changed & ChangedFlags.ExpectedMediaDuration) == ChangedFlags.ExpectedMediaDuration) {
        expectedMediaDurationInMs = copyFromMe.expectedMediaDurationInMs;
      }

      if ((changed & ChangedFlags.BufferingPercent) == ChangedFlags.BufferingPercent) {
        bufferingPercent = copyFromMe.bufferingPercent;
      }

      if ((changed & ChangedFlags.Live) == ChangedFlags.Live) {
        live = copyFromMe.live;
      }

      if ((changed & ChangedFlags.AtStart) == ChangedFlags.AtStart) {
        atStart = copyFromMe.atStart;
      }

      if ((changed & ChangedFlags.AtEnd) == ChangedFlags.AtEnd) {
        atEnd = copyFromMe.atEnd;
      }

      if ((changed & ChangedFlags.AudioMimeType) == ChangedFlags.AudioMimeType) {
        audioMimeType = copyFromMe.audioMimeType;
      }

      if ((changed & ChangedFlags.VideoMimeType) == ChangedFlags.VideoMimeType) {
        videoMimeType = copyFromMe.videoMimeType;
      }

      if ((changed & ChangedFlags.DebugStats) == ChangedFlags.DebugStats) {
        debugStats = copyFromMe.debugStats;
      }

      // update media list stuff
      ZMediaList newList = null;
      ZMediaObject newObject = null;
      ZMediaObject newRootObject = null;
      Int32 newIndex = 0;
      Int32 newCount = 0;
      Int32 newListPosition = 0;
      Int32 newListDuration = 0;
      // Uses this instance's mediaIter, which is the incoming iterator if MediaIter was flagged
      // and the retained one otherwise, so the list fields are recomputed on every merge.
      if (mediaIter != null) {
        ZMediaListIterator rootIter = mediaIter.RootListIter();
        newList = rootIter.List;
        newObject = mediaIter.Current as ZMediaObject;
        newRootObject = rootIter.Current as ZMediaObject;
        newIndex = rootIter.Index;
        newCount = rootIter.Count;

        // Check for any changes in media list
        if ((mediaListIndex != newIndex) || 
            (mediaListCount != newCount)) {
          // Compares against the previous index and count, which are only overwritten further
          // down, so this check has to stay before those assignments.
          itersChanged = true;
        }

        newListDuration = rootIter.Duration;
        // TimeIndex is read only when the iterator, index or count changed; otherwise the earlier
        // mediaListDurationBeforePlayIndex is reused.
        if (itersChanged) {                                        
          // We could optimize by doing a 2 pass traversal - but this case is rare
          // and we would still have a race (if media changes while we are doing
          // the 2 pass compute).          
          mediaListDurationBeforePlayIndex = mediaIter.TimeIndex;                                                
        }

        // Example: 120000 ms of items before the current one plus a media position of 5000 ms
        // gives a list position of 125000 ms.
        newListPosition = mediaListDurationBeforePlayIndex + mediaPositionInMs;

        // We can always dispose of the root iterator
        rootIter.Dispose();
      } else {
        // Without an iterator every derived value stays null or 0, and the comparisons below flag
        // each one that previously held something else.
        this.mediaListDurationBeforePlayIndex = 0;
      } 
 
      // Each derived field is compared with its previous value, and its flag is added only when
      // they differ; mediaListDurationBeforePlayIndex has no flag of its own.
      if (mediaList != newList) {
        changed |= ChangedFlags.MediaList;
        mediaList = newList;
      }

      if (mediaObject != newObject) {
        changed |= ChangedFlags.MediaObject;
        mediaObject = newObject;

        // Invalidate buffering percentage when media changes
        if (this.bufferingPercent != 100) {
          // The percentage itself is left unchanged and only the flag is added, so readers look at
          // buffering again for the new item unless it was already 100.
          changed |= ChangedFlags.BufferingPercent;
        }        
      } 
      if (rootMediaObject != newRootObject) {
        changed |= ChangedFlags.RootMediaObject;
        rootMediaObject = newRootObject;
      } 

      if (mediaListPositionInMs != newListPosition) {
        changed |= ChangedFlags.MediaListPosition;
        mediaListPositionInMs = newListPosition;
      }
      
      if (mediaListDurationInMs != newListDuration) {
        changed |= ChangedFlags.MediaListDuration;
        mediaListDurationInMs = newListDuration;
      }

      if (mediaListIndex != newIndex) {
        changed |= ChangedFlags.MediaListIndex;       
        mediaListIndex = newIndex;
      }

      if (mediaListCount != newCount) {
        changed |= ChangedFlags.MediaListCount;
        mediaListCount = newCount;
      }

      // Replaces the mask, so flags this instance held before the merge are dropped unless the
      // incoming state or a derived change sets them again.
      this.whatChanged = changed;
    }
  }  
}
