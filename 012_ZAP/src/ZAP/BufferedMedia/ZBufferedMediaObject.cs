/*
 * Records a native pause-buffer media object through the shared media recorder and keeps the media
 * library in step with each recording state. Record subscribes MediaRecorderStateChange to the
 * recorder's events, keeping the flags from the call that subscribed, and then requests recording.
 * PauseBufferRecord sends the same request without subscribing and also marks the object natively
 * as a pause buffer. For each relevant state of this object, the handler updates or persists the
 * object inside a library transaction, raises OnStatusChange, and unsubscribes when recording
 * ends.
 */
using System;
using System.Runtime.InteropServices;     // DllImport
using ZAP.Core;
using ZAP.MediaUtils;
using ZAP.MediaRecorder;
using ZAP.MediaLibrary;

namespace ZAP.BufferedMedia
{
  /// <summary>Encapsulates a pause buffer created out of another media object.  Higher-layer front-end to ZMediaObject.</summary>
  public class ZBufferedMediaObject : ZMediaObject, IZRecordable
  {
    #region Constructor

    /// <summary>Callable only from native.  Construct handle-backed media object.</summary>
    /// <param name="obj">Native object</param>
    public ZBufferedMediaObject(IntPtr obj)
      : base(obj) { }
    
    #endregion

    #region Public Properties
    
    /// <summary>Parent, unbuffered, media object that this buffer is created out of.</summary>
    private static readonly ZString parentMediaObject = "parentMediaObject";
    /// <summary>
    /// Reads the native field named by parentMediaObject; the as-cast yields null when that field
    /// holds no media object.
    /// </summary>
    public ZMediaObject		ParentMediaObject { get { return GetZObjectField(parentMediaObject) as ZMediaObject; } }
    #endregion

    #region Public Methods

    public bool VisibleRecording { set { } }

    /// <summary>
    /// Non-null exactly while subscribed to the recorder's state events; Record checks it so that
    /// repeated calls subscribe only once, and the end-of-recording branches clear it after
    /// unsubscribing.
    /// </summary>
    private ZMediaRecorder.StateChangeDelegate dele;
    /// <summary>
    /// Saved only by the Record call that subscribes; later calls made while still subscribed do
    /// not replace it.
    /// </summary>
    private ZRecordable_RecordFlags recFlags;
    /// <summary>Start recording onto this object.</summary>
    /// <param name="flags">Record flags</param>
    public void	Record(ZRecordable_RecordFlags flags, ZString sectionName)
    { 
      if (dele == null)
      {
        recFlags = flags;
        dele = new ZMediaRecorder.StateChangeDelegate(MediaRecorderStateChange);
        ZMediaRecorder.Instance.OnStateChange += dele;
      }

      // Runs on every call, so a second Record made while subscribed still sends a new recording
      // request.
      ZMediaRecorder.Instance.Record(this, sectionName);
    }
    
    public void StopRecording()
    {		
      ZMediaRecorder.Instance.StopRecording(this);
		}

    /// <summary>
    /// Neither subscribes nor stores flags, so states for this object reach
    /// MediaRecorderStateChange only if an earlier Record subscription is still in place.
    /// </summary>
    public void PauseBufferRecord(ZString sectionName)
    {
      // This command sets Record Flags to Recording
      ZMediaRecorder.Instance.Record(this, sectionName);
      // This command lets RecMgr know that it's a pauseBuffer and that
      // the ZFOpenStateSet event should not be propogated
      NZRecMgr_AddToPauseBuffer(_obj);
    }

    public void RemovedFromPauseBuffer()
    {
      NZRecMgr_RemoveFromPauseBuffer(_obj);
    }
    #endregion

    /// <summary>
    /// Ignores states that have no media object or that belong to another object.
    /// </summary>
    private void          MediaRecorderStateChange(ZMediaRecorderState state)
    {
      ZMediaObject			eventObj = state.MediaObject;

      if (eventObj == null) return;

      if (eventObj == this)
      {
        // This if has no braces, so it governs the whole try/finally below; for any other mode,
        // not even Begin or Commit runs.
        if ((state.RecordMode == RecordMode.Recording)
          || (state.RecordMode == RecordMode.EndRecordingNormally)
          || (state.RecordMode == RecordMode.EndRecordingEarly))
        
        try
        {
          // Begin pairs with the Commit in finally, so the transaction is committed even when
          // Update, Persist or a status handler throws.
          ZMediaLibrary.Instance.Begin();
     
          if (IsPersistent)
          {
            // A MEDIA_DELETED result is swallowed so events for media deleted in the meantime do
            // not fail; other errors propagate after Commit.
            try { Update(); }
            catch (ZException e) { if (e.ResultCode != ZResultCode.MEDIA_DELETED) throw e; }
          }
          else
          {
            // Passes 1 when the saved flags include UserVisible and 0 otherwise; for example,
            // flags holding only UserVisible pass 1.
            if ((recFlags & ZRecordable_RecordFlags.UserVisible) == ZRecordable_RecordFlags.UserVisible)
              NZRecMgr_AddToMediaLibrary(_obj, 1);
            else NZRecMgr_AddToMediaLibrary(_obj, 0);
            
            ZMediaObject	saveObj;
            Persist(out saveObj);
          }		
        
          if (state.RecordMode == RecordMode.Recording) 
          {
            if (onStatusChange != null) 
              onStatusChange(this, ZRecordable_Status.Recording); 
          }
          else if (state.RecordMode == RecordMode.EndRecordingNormally) 
          {
            // A normal end always unsubscribes, so the next Record subscribes again and stores
            // fresh flags.
            if (dele != null)
            {
              ZMediaRecorder.Instance.OnStateChange -= dele; 
                dele = null;
            }
            if (onStatusChange != null) 
              onStatusChange(this, ZRecordable_Status.EndRecordingNormally);
          }
          else if (state.RecordMode == RecordMode.EndRecordingEarly)
          {
            // An early end keeps the subscription while the recorder still reports pending
            // requests, unless Delete set deleting; for example, RequestCount 2 with no delete
            // stays subscribed.
            if ((deleting == true) || (state.RequestCount == 0))
            {
              deleting = false;
              if (dele != null)
              {
                ZMediaRecorder.Instance.OnStateChange -= dele; 
                dele = null;
              }
            }
            
            if (onStatusChange != null) 
              onStatusChange(this, ZRecordable_Status.EndRecordingEarly);
          }
        }
        finally
        {
          ZMediaLibrary.Instance.Commit();
        }
      }
    }

    /// <summary>
    /// Explicit accessors store handlers in onStatusChange, which the state handler null-checks and
    /// invokes directly.
    /// </summary>
    public event IZRecordableStatusDelegate	OnStatusChange
    {
      add { onStatusChange += value; }
      remove { onStatusChange -= value; }
    }
    private IZRecordableStatusDelegate	onStatusChange;		

    /// <summary>
    /// Set by Delete and cleared only in the early-end branch, where it forces an unsubscribe even
    /// while requests are still outstanding.
    /// </summary>
    private bool deleting = false;
		
    /// <summary>Delete this pausebuffer media object.</summary>
    public override void		Delete()
    { deleting = true; base.Delete(); }
    

    // Native calls
    [DllImport("__Internal", CharSet = CharSet.Ansi)] private static extern void NZRecMgr_AddToMediaLibrary(IntPtr mediaObject, int asIndivid);
    [DllImport("__Internal", CharSet = CharSet.Ansi)] private static extern void NZRecMgr_AddToPauseBuffer(IntPtr mediaObject);
    [DllImport("__Internal", CharSet = CharSet.Ansi)] private static extern void NZRecMgr_RemoveFromPauseBuffer(IntPtr mediaObject);  
	}
}
