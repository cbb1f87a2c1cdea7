using System.Collections;
using Products.NowPlaying;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaConductor;
using ZAP.MediaPlayer;

namespace NowPlaying {

/// <summary>
/// Base of the now-playing skins. PlayerGizmo hands it the conductor states; the Display* methods
/// are the hooks a skin overrides to draw them.
/// </summary>
public class PlayerView: PageGizmo, IZEventHandler {
    protected ZMediaConductorModel conductorModel;
    public PlayerController Controller;

    /// <summary>
    /// The last state drawn; PlayerGizmo compares its counters with the next state.
    /// </summary>
    public ZMediaConductorState LastState;

    /// <summary>
    /// While true a skin keeps the Play mode off the screen; it is cleared PlayModeDisplayPlayDelay
    /// ms after a full update that asked for it.
    /// </summary>
    protected bool PlayModeDisplayPlayLater;
    protected int PlayModeDisplayPlayDelay;

    public override void Activate() {
        if (!activated) {
            ZContext.Context.RegisterEventHandler(this, typeof(PlayModeDisplayEvent));
            ZContext.Context.RegisterEventHandler(this, typeof(SeekPastErrorEvent));
        }
        base.Activate();
    }

    public override void Deactivate() {
        if (activated) {
            ZContext.Context.UnregisterEventHandler(this, typeof(PlayModeDisplayEvent));
            ZContext.Context.UnregisterEventHandler(this, typeof(SeekPastErrorEvent));
        }
        base.Deactivate();
    }

    /// <summary>
    /// A drawer pauses auto-advance for as long as it is open, so that flag tells whether one is.
    /// </summary>
    public virtual bool IsDrawerOpen() {
        return !conductorModel.AutoAdvanceOnZMediaObjectBoundary;
    }

    /// <summary>
    /// Redraws everything from the conductor's current state, which becomes LastState.
    /// </summary>
    public void DisplayFullUpdate(bool playLater) {
        ZMediaConductorState state = conductorModel.State;
        LastState = state;

        PlayModeDisplayPlayLater = playLater;
        if (playLater) {
            ZContext.Context.PostEvent(new PlayModeDisplayEvent(PlayModeDisplayPlayDelay));
        }

        DisplayTuneStatus(state);
        DisplayPlaymode(state.PlayerState);
        DisplayMediaListStatusInfo(state, UpdateType.UpdateAll);
        DisplayMediaInfo(state);
        DisplayMediaList(state);
        DisplayMediaIter(state);
    }

    /// <summary>
    /// Nothing is left to show once the media has ended, so the view goes back to where playback
    /// was started, unless a drawer is open.
    /// </summary>
    public void HandleAtEnd(ZMediaConductorState state) {
        if (Activated && !IsDrawerOpen()) {
            NowPlayingUtils.Instance.GoBack();
        }
    }

    /// <summary>
    /// (Re)arms the timer that skips to the next track when the playback error is still there
    /// after ms milliseconds.
    /// </summary>
    public void SeekPastErrorTimerReset(int ms) {
        ZContext.Context.PostEvent(new SeekPastErrorEvent(ms));
    }

    public void DisplayMediaListStatusInfo(ZMediaConductorState state) {
        DisplayMediaListStatusInfo(state, UpdateType.UpdateDifferences);
    }

    public virtual void DisplayMediaListStatusInfo(ZMediaConductorState state, UpdateType update) {}
    public virtual void DisplayTuneStatus(ZMediaConductorState state) {}
    public virtual void DisplayBufferingPercent(ZMediaConductorState state) {}
    public virtual void DisplayMediaError(ZMediaConductorState state) {}
    public virtual void DisplayMediaInfo(ZMediaConductorState state) {}
    public virtual void DisplayMediaList(ZMediaConductorState state) {}
    public virtual void DisplayMediaIter(ZMediaConductorState state) {}
    public virtual void DisplayPlaybackStats(ArrayList stats) {}
    public virtual void DisplayPlaymode(ZMediaPlayerState playerState) {}

    /// <summary>
    /// Text for the player errors; network, stream and service codes are left to the skins.
    /// </summary>
    public virtual ZString GetMediaErrorString(ZResultCode error) {
        switch (error) {
        case ZResultCode.DRM_FAILURE:               return NowPlayingStrings.DRMFailureError;
        case ZResultCode.ASF_UNSUPPORTED_PAYLOAD:   return NowPlayingStrings.ASFUnsupportedPayloadError;
        case ZResultCode.UNSUPPORTED_SAMPLERATE:    return NowPlayingStrings.UnsupportedSamplerateError;
        case ZResultCode.NOTENOUGHDATA:             return NowPlayingStrings.NotEnoughDataError;
        case ZResultCode.CORRUPTDATA:               return NowPlayingStrings.CorruptDataError;
        case ZResultCode.MEDIA_LOCKED:              return NowPlayingStrings.Locked;
        case ZResultCode.BATTERY_INSUFFICIENT:      return NowPlayingStrings.BatteryLow;
        case ZResultCode.ENDOFSTREAM:               return NowPlayingStrings.EndOfStreamError;
        }
        return ZI18N.FormatPosition(NowPlayingStrings.UnknownErrorFormat, new ZString((int)error));
    }

    public virtual bool HandleEvent(ZEvent evt) {
        if (evt is PlayModeDisplayEvent) {
            PlayModeDisplayPlayLater = false;
            if (LastState != null) DisplayPlaymode(LastState.PlayerState);
            return true;
        }
        if (evt is SeekPastErrorEvent) {
            if (LastState != null && LastState.PlayerState.PlaybackError != ZResultCode.OK) {
                conductorModel.TrackSkipForward();
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Unique events timed delay ms after the current animation time.
    /// </summary>
    public class PlayModeDisplayEvent: ZUniqueEvent {
        public PlayModeDisplayEvent(int delay): base(ZAnimation.Now + delay) {}
    }

    public class SeekPastErrorEvent: ZUniqueEvent {
        public SeekPastErrorEvent(int delay): base(ZAnimation.Now + delay) {}
    }
}

} // namespace NowPlaying
