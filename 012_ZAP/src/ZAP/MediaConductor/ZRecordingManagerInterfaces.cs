using System;
using System.Collections.Generic;
using ZAP.Core;
using ZAP.MediaUtils;
using ZAP.MediaProvider;

namespace ZAP.MediaConductor
{
    ////////////////////////
    // RECORDING DEFINITION -- Various items for how a recording is configured and what the state of the current
    // recording are to the consumer
    ////////////////////////
    #region Interfaces
    /// <summary>
    /// Defines the minimum interface that a 'recording' must implement for a consumer to specify it
    /// to send to the ZRecordManager.
    /// </summary>
    public interface IZRecording
    {
        /// <summary>Displayable label for the recording.</summary>
        ZString Label { get; }
        /// <summary>The channel to record.</summary>
        ZChannel Channel { get; set; }
        /// <summary>Local time of recording start.</summary>
        DateTime Start { get; set; }
        /// <summary>The duration of the recording.</summary>
        TimeSpan Duration { get; set; }
        /// <summary>Calculated local time of Start + Duration.</summary>
        DateTime End { get; }
        ///<summary>Repeate Information</summary>
        ZRecording_RepeatDays Repeat { get; set; }
        ///<summary>Keep Cound information</summary>
        ZRecording_KeepType Keep { get; set; }
        /// <summary>
        /// Used together with Keep.
        /// </summary>
        int KeepCount { get; set; }
        /// <summary>Returns true if the item is what is currently playing in the conductor.</summary>
        bool InProgress { get; }
        /// <summary>
        /// The media currently being recorded.
        /// </summary>
        ZMediaObject CurrentMedia { get; }
        /// <summary>
        /// True when the recording covers a single media item.
        /// </summary>
        bool IsSingleMediaRecording { get; }
        /// <summary>
        /// Returns a separate IZRecording, so changes to the clone's settable fields are not made
        /// through the original reference.
        /// </summary>
        IZRecording Clone();
    }

    /// <summary>
    /// Defines the minimum interface that the ZRecordingManager needs to be able to pass to
    /// the skin to enable reporting past recordings.
    /// </summary>
    public interface IZRecordingHistory
    {
        /// <summary>
        /// Displayable label for the recording. This could be the UnitName()
        /// if the recording is long form or the track title if its a single track.
        /// </summary>
        ZString Label { get; }
        /// <summary>The channel to record.</summary>
        ZString Channel { get; }
        /// <summary>Local time of recording start.</summary>
        DateTime Start { get; }
        /// <summary>The duration of the recording.</summary>
        TimeSpan Duration { get; }
        /// <summary>Calculated local time of Start + Duration.</summary>
        DateTime End { get; }
        /// <summary>Status of recording.</summary>
        ZRecordingResultCode RecordingResult { get; }
    }
    #endregion



    #region Interfaces
    /// <summary>
    /// The Recording Manger is an engine used by the media conductor to record specific content to
    /// the PVR in the device.
    /// </summary>
    public interface IZRecordingManager
    {

        #region Properties

        /// <summary>Returns the current recording if one is recording.</summary>
        IZRecording CurrentRecording { get; }

        /// <summary>Returns the current state of recording.</summary>
        IZRecordingState State { get; }
        #endregion
        #region Events

        /// <summary>Raised when recording state changes.</summary>
        event IZRecordingManagerStateDelegate OnStateChange;

        /// <summary>Raised when the recording manager needs a MediaProvider for a
        ///          specified channel.</summary>
        event IZRecordingManagerNeedMediaProviderDelegate OnNeedMediaProvider;

        /// <summary>Raised when the recording manager needs to cancel the recording
        ///          that is in progress.</summary>
        event IZRecordingManagerNeedToCancelRecordingDelegate OnNeedToCancelRecording;
        #endregion

        #region Procedures

        /// <summary>
        /// Used by the all clients of the record manager to create an Empty recording 
        /// of the current ZMI.  This ensures the correct populate& protect values are given
        /// </summary>
        /// <returns>The empty recording.</returns>
        IZRecording CreateEmptyRecording();
        /// <summary>
        /// Invokes the recording of the record object passed in, starting (or being queued to
        /// start) the recording process when the recording's start time is reached.
        /// OVERWRITING the newly recorded recording with this type of recording will
        /// force the latest repeat recording back one if there is one, this eliminate
        /// duplicates and repeat recordings from getting out of order
        /// </summary>
        /// <param name="recording">A recording definition specifying when to record.</param>
        /// <param name="flags">Mechanism to pass additional options to the rec mgr</param>
        /// <returns>A list of IZRecordings that where user to produce the scheduled recording(s)</returns>
        IZRecording[] Record( IZRecording recording, ZRecording_RecordFlags flags );

        /// <summary>
        /// Invokes the recording of the media object passed in, starting (or being queued to
        /// start) the recording process when the recording's start time is reached.
        /// 
        /// OVERWRITING the newly recorded recording with this type of recording will
        /// force the latest repeat recording back one if there is one, this eliminate
        /// duplicates and repeat recordings from getting out of order
        /// </summary>
        /// <param name="zmi">A media object of the track/item to record.</param>
        /// <param name="flags">Mechanism to pass additional options to the rec mgr</param>
        /// <returns>List of recorded item(s)</returns>
        IZRecording[] Record( ZMediaObject zmi, ZRecording_RecordFlags flags );

        /// <summary>
        /// Cancels the currently recording recording only.  
        /// </summary>
        void CancelRecording( IZRecording recording, ZRecording_CancelFlags flags );

        /// <summary>
        /// Returns a data item, not a list.
        /// </summary>
        IZDataItem GetScheduledRecordings();

        /// <summary>
        /// Returns the Next Scheduled Recording, or null if none are set.
        /// 
        /// Ensures that the returned value is not 'in recording'
        /// </summary>
        IZRecording GetNextScheduledRecording();

        /// <summary>
        /// Returns the data/time of the next recording minus the pre-sleep overlap time that 
        /// the device needs to sleep for a recording to be ready to begin processing in time.
        /// API is mostly to enable the power management to compute the correct sleep time.
        /// </summary>
        DateTime GetPreSleepTimeOfNextRecording();

        /// <summary>
        /// Get the Recordings history.
        /// </summary>
        IZDataList GetRecordingsHistory();
        #endregion
    }
    #endregion
}
