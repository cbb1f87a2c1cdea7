using ZAP.MediaProvider;
namespace ZAP.MediaConductor
{
    /// <summary>
    /// This callback is registered for and used to provide a MediaProvider for the target channel of 
    /// a recoridng.
    /// </summary>
    public delegate void IZRecordingManagerNeedMediaProviderDelegate(ZChannel currentChannel, IZRecording pendingRecording);

    /// <summary>
    /// This callback is registered for and used to inform the application that the recording manager
    /// is cancelling a now playing recording.
    /// </summary>
    public delegate void IZRecordingManagerNeedToCancelRecordingDelegate(IZRecording currentRecording, ZChannel pendingChannel);

    /// <summary>
    /// This is the callback that can be registered to listen to state change events in the Recording Manager.
    /// </summary>
    public delegate void IZRecordingManagerStateDelegate(IZRecordingState state);
}
