using ZAP.Core;
using ZAP.MediaConductor;

namespace NowPlaying {

/// <summary>
/// Turns the now-playing keys into commands on the conductor model; ConductorModel must be set
/// before any key arrives.
/// </summary>
public class PlayerController {
    private ZMediaConductorModel conductorModel;

    public ZMediaConductorModel ConductorModel {
        get { return conductorModel; }
        set { conductorModel = value; }
    }

    public void PlayPause() {
        conductorModel.PauseToggle();
    }

    public void Replay() {
        conductorModel.Replay();
    }

    /// <summary>
    /// Each repeat of a held key raises the seek speed; the release plays on at normal speed from
    /// where the seek got to.
    /// </summary>
    public void Rewind() {
        conductorModel.Rewind();
    }

    public void RewindStop() {
        conductorModel.Play();
    }

    public void FastForward() {
        conductorModel.FastForward();
    }

    public void FastForwardStop() {
        conductorModel.Play();
    }

    public void PlayNextTrack() {
        conductorModel.TrackSkipForward();
    }

    public void PlayPreviousTrack() {
        conductorModel.TrackSkipReverse();
    }

    /// <summary>
    /// Select has no playback command of its own.
    /// </summary>
    public void Select() {
    }

    public void SelectHeld() {
    }

    /// <summary>
    /// A tap records the media playing now.
    /// </summary>
    public void RecordReleased() {
        IZRecordingManager manager = conductorModel.RecordingManager;
        ZMediaConductorState state = conductorModel.State;
        if (manager != null && state.PlayerState.MediaObject != null) {
            manager.Record(state.PlayerState.MediaObject, ZRecording_RecordFlags.Default);
        }
    }

    /// <summary>
    /// A long press ends the recording in progress and keeps what was recorded.
    /// </summary>
    public void RecordHeld() {
        IZRecordingManager manager = conductorModel.RecordingManager;
        if (manager != null && manager.CurrentRecording != null) {
            manager.CancelRecording(manager.CurrentRecording, ZRecording_CancelFlags.KeepPartialRecording);
        }
    }
}

} // namespace NowPlaying
