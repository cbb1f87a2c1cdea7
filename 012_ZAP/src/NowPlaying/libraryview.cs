/*
 * Forwards conductor and player updates to the child gizmos of this skin. Media info goes to
 * Content, iteration updates go to Position, and play-mode changes are unpacked into
 * UpdatePlaymode. Each gizmo is checked for null first, so a skin may leave any of them unset.
 */
using System;
using ZAP.Gizmos;
using ZAP.MediaConductor;
using ZAP.MediaPlayer;

namespace NowPlaying {

/// <summary>
/// Library skin: playlist name, artist and track, and the track's position in the list.
/// </summary>
public class LibraryView: PlayerView {
    protected ContentGizmo Content;
    protected CrossFadeTextGizmo Playlist;
    protected TrackPositionGizmo Position;

    public LibraryView() {
        PlayModeDisplayPlayDelay = 1000;
    }

    /// <summary>
    /// This is an empty hook, and DisplayPlaymode routes every player-state change here, so a
    /// subclass must override it to show anything.
    /// </summary>
    public virtual void UpdatePlaymode (ZMediaPlayer.PlayMode mode,
        int playSpeed, DateTime time) {}

    public override void DisplayMediaInfo(ZMediaConductorState state) {
        base.DisplayMediaInfo(state);

        if (Content != null) {
            Content.DisplayMediaInfo(state);
        }
    }

    public override void DisplayMediaIter(ZMediaConductorState state) {
        base.DisplayMediaIter(state);

        if (Position != null) {
            Position.DisplayMediaIter(state);
        }
    }

    public override void DisplayPlaymode(ZMediaPlayerState playerState) {
        // The base DisplayPlaymode is not called, and ScalingRatioX256 is passed unchanged as
        // playSpeed.
        UpdatePlaymode (playerState.PlayMode, playerState.ScalingRatioX256, playerState.ArrivalTime);
    }
}

} // namespace NowPlaying
