/*
 * Hosts the now-playing page. PlayerGizmo swaps between PlayerView skins named by the conductor
 * options and listens for state changes and applet suspend. It routes button and wheel input to
 * the current view's controller. Each state change selects the skin and skips states whose
 * counters show a gap. It then calls only the view display methods whose change flags are set.
 * SatView is one such skin: it shows a channel logo or name plus the number, and forwards artist
 * and track text to a SatContentGizmo.
 */
using System;
using System.Collections;
using Products.NowPlaying;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.MediaConductor;
using ZAP.MediaPlayer;
using ZAP.MediaProvider;
using ZAP.Service;
using ZAP.Sounds;
using ZAP.Streaming;
using ZAP.Network;
using ZAP.Utils;
using ZAPlet.Utils;

namespace NowPlaying {

public class PlayerGizmo: PageGizmo {
    /// <summary>
    /// Hides the base field with a PlayerView type; only SetView assigns it, and it stays null
    /// until ChangePlayer finds a skin.
    /// </summary>
    protected new PlayerView view;
    /// <summary>
    /// Maps skin names to views; a skin must be added here before the conductor options name it, or
    /// ChangePlayer throws.
    /// </summary>
    public Hashtable viewTable;
    public ZString     viewName;
    private ZMediaConductorModel conductorModel;
    /// <summary>
    /// Set once the view has handled end of media. While set, MediaChangeHandler ignores states
    /// that are stopped, successfully tuned and error-free. Any other state clears it.
    /// </summary>
    private bool doNotUpdate;
    /// <summary>
    /// Stored so Disapparate removes the same delegate instance that Apparate added.
    /// </summary>
    private ZMediaConductorModel.StateChangeDelegate myMediaChangeHandler;
    private ZApplet.SuspendDelegate suspend;
    private WheelDampener wheelDamper = new WheelDampener();

    public PlayerGizmo(ZMediaConductorModel newConductorModel) {
        conductorModel = newConductorModel;
        viewTable = new Hashtable();
        viewName = null;
    }

    /// <summary>
    /// Hides, deactivates and detaches the old view before installing the new one, so two skins are
    /// never active together. The new view takes this page's bounds. It is attached only if it is
    /// not already apparated, and activated only if the page is active.
    /// </summary>
    private void SetView(PlayerView newView)  {
        if (newView == view) return;

        if (view != null) {
            view.Visible = false;
            view.Deactivate();
            view.Detach();
        }

        view = newView;
        view.Bounds = Bounds;

        if (!view.Apparated) {
            view.AttachTo(this);
        }

        if (Activated) {
            view.Activate();
        }

        view.Visible = true;
    }


    /// <summary>
    /// Options that are not INowPlayingConductorOptions, or that have a null or unchanged skin
    /// name, keep the current view. An unknown name throws ZException before view or viewName
    /// change.
    /// </summary>
    public void ChangePlayer(ZMediaConductorState state) {
        INowPlayingConductorOptions options = state.Options as INowPlayingConductorOptions;
        if (options == null) return;

        ZString newViewName = options.Skin;
        if ((newViewName == null) || newViewName.Equals(viewName)) return;

        PlayerView newView = (PlayerView)viewTable[newViewName];
        if (newView == null) throw new ZException("No Now Playing Skin Selected");

        SetView(newView);
        viewName = newViewName;
    }


    public override void Apparate() {
        if (suspend == null) suspend = new ZApplet.SuspendDelegate(HandleSuspendResume);
        ZContext.Context.ZApplet.OnSuspend += suspend;

        myMediaChangeHandler = new ZMediaConductorModel.StateChangeDelegate(this.MediaChangeHandler);
        conductorModel.OnStateChange += myMediaChangeHandler;
    }

    public override void Disapparate() {
        if (suspend != null) ZContext.Context.ZApplet.OnSuspend -= suspend;

        this.conductorModel.OnStateChange -= myMediaChangeHandler;
    }

    /// <summary>
    /// wasActivated is read before base.Activate runs. The full MediaChangeHandler refresh
    /// therefore runs only when the page was inactive. ChangePlayer comes first so the skin
    /// activated below matches the current options.
    /// </summary>
    public override void Activate() {
        bool wasActivated = activated;

        ChangePlayer(conductorModel.State);
        base.Activate();

        if (view != null) view.Activate();

        if (!wasActivated) MediaChangeHandler(conductorModel.State);
    }

    public override void Deactivate() {
        // Non-modal alerts are cancelled on every deactivation, suspend included.
        ZAlertManager.Instance.DismissAllNonModalAlerts(ZAlertResult.Cancel);

        if (view != null) view.Deactivate();
        
        base.Deactivate();
    }

    public void HandleSuspendResume(bool suspended) {
        if (suspended) Deactivate();
        else           Activate();
    }

    /// <summary>
    /// Input reaches the controller only when a view with a controller exists and its drawer is
    /// closed. Otherwise only idle events get special handling. Back, Up and Down presses leave the
    /// page.
    /// </summary>
    public override bool HandleUIEvent(ZUIEvent evt)  {
        if (view != null && view.Controller != null && !(view.IsDrawerOpen())) {
            ZButtonEvent b = evt as ZButtonEvent;
            if (b != null) {
                if (b.State == ZButtonState.Pressed) {
                    switch (b.Button) {
                    // Record and Options presses break out to the second switch. Record is handled
                    // there, and Options reaches the default branch.
                    case ZButton.Record:
                        break;
                    case ZButton.Options:
                        break;
                    case ZButton.Back:
                    case ZButton.Up:
                    case ZButton.Down:
                        NowPlayingUtils.Instance.GoBack();
                        return(true);
                    case ZButton.PlayPause:
                        view.Controller.PlayPause();
                        return(true);
                    case ZButton.Replay:
                        view.Controller.Replay();
                        return(true);
                    }
                }

                // Previous and Next follow the same pattern. A press requests held and repeat
                // events, and held or repeat events seek. On release, a Count of 0 changes track;
                // any other count stops the seek.
                switch (b.Button) {
                case ZButton.Previous:
                    switch (b.State) {
                    case ZButtonState.Pressed:
                        RequestButtonDetails(b, 500, 3000);
                        break;
                    case ZButtonState.Held:
                    case ZButtonState.Repeat:
                        view.Controller.Rewind();
                        break;
                    case ZButtonState.Released:
                        if (b.Count == 0) view.Controller.PlayPreviousTrack();
                        else view.Controller.RewindStop();
                        break;
                    }
                    break;
                    
                case ZButton.Next:
                    switch (b.State) {
                    case ZButtonState.Pressed:
                        RequestButtonDetails(b, 500, 3000);
                        break;
                    case ZButtonState.Held:
                    case ZButtonState.Repeat:
                        view.Controller.FastForward();
                        break;
                    case ZButtonState.Released:
                        if (b.Count == 0) view.Controller.PlayNextTrack();
                        else view.Controller.FastForwardStop();
                        break;
                    }
                    break;
                    
                // Select has no stop action, so a release with a nonzero count does nothing.
                case ZButton.Select:
                    switch (b.State) {
                    case ZButtonState.Pressed:
                        RequestButtonDetails(b, 500, 3000);
                        break;
                    case ZButtonState.Held:
                    case ZButtonState.Repeat:
                        view.Controller.SelectHeld();
                        break;
                    case ZButtonState.Released:
                        if (b.Count == 0) {
                            view.Controller.Select();
                        }
                        break;
                    }
                    break;
                 
                // On a channel that is not subscribed, a Record press only plays the bonk sound.
                // Record has no Repeat case, but that state is still consumed.
                case ZButton.Record:
                    switch (b.State) {
                    case ZButtonState.Pressed:
                        if (PlayingInvalidChannel()) {
                            ZSystemSounds.Play(ZSounds.bonk);
                        }
                        else {
                            RequestButtonDetails(b, 2000, 0);
                        }
                        break;
                    case ZButtonState.Held:
                        view.Controller.RecordHeld();
                        break;
                    case ZButtonState.Released:
                        if (b.Count == 0) {
                            view.Controller.RecordReleased();
                        }
                        break;
                    }
                    break;

                // Unlisted buttons go to the base class. Listed buttons are consumed even when
                // their state matches no case.
                default:
                    return(base.HandleUIEvent (evt));
                }

                return(true);
            }
            
            // Any nonzero wheel turn is consumed, but it goes back only when the dampener returns
            // true.
            ZWheelEvent w = evt as ZWheelEvent;
            if (w != null && w.Direction != 0)  {
                if (wheelDamper.HandleWheel(w)) {
                    NowPlayingUtils.Instance.GoBack();
                }
                return true;
            }
        }

        // Idle events are swallowed while there is no view or the drawer is closed, including when
        // the view has no controller; with the drawer open they reach the base class.
        ZIdleEvent i = evt as ZIdleEvent;
        if (i != null)  {
            if (view == null || !view.IsDrawerOpen())  {
                return true;
            }
        }

        return(base.HandleUIEvent (evt));
    }

    /// <summary>
    /// Reads the ZMediaConductorModel.Instance singleton, not conductorModel. A missing state or
    /// channel counts as valid.
    /// </summary>
    private bool PlayingInvalidChannel() {
        ZMediaConductorState state = ZMediaConductorModel.Instance.State;
        if (state == null) return false;
        
        ZChannel channel = state.Channel;
        if (channel == null) return false;
        if (channel.Subscribed) return false;

        return true;
    }


    /// <summary>
    /// Each counter should be unchanged or one higher than in view.LastState. A gap in either
    /// redraws fully, but only if a counter moved forward or there is no last state. A state with a
    /// gap is then dropped unless playback is at its end. Example: last StateCounter 7, incoming 9
    /// is a gap with 9 &gt; 7, so the view redraws; incoming 5 is dropped without a redraw; 7 or 8
    /// passes on.
    /// </summary>
    private void MediaChangeHandler(ZMediaConductorState state) {
        ChangePlayer(state);
        if (view == null) return;

        if ((view.LastState == null)
            || ((state.StateCounter != view.LastState.StateCounter + 1) &&
                (state.StateCounter != view.LastState.StateCounter))
            || ((state.PlayerState.StateCounter != view.LastState.PlayerState.StateCounter + 1) &&
                (state.PlayerState.StateCounter != view.LastState.PlayerState.StateCounter))) {
            if ((view.LastState == null)
                || (state.StateCounter > view.LastState.StateCounter) 
                || (state.PlayerState.StateCounter > view.LastState.PlayerState.StateCounter)) {
                view.DisplayFullUpdate(false);
            }

            if (!state.PlayerState.AtEnd) return;
        }

        // Recorded before the doNotUpdate check, so suppressed states still count for the next gap
        // test.
        view.LastState = state;

        if (doNotUpdate) {
            if (    (state.PlayerState.PlayMode == ZMediaPlayer.PlayMode.Stop)
                    && (state.ChannelStatus == SPTuneStatus.Successful)
                    && (state.PlayerState.PlaybackError == ZResultCode.OK)) {
                return;
            }
            doNotUpdate = false;
        }

        IncrementalUpdate(state);

        // HandleAtEnd runs after the incremental update; states that follow are then filtered by
        // doNotUpdate.
        if (state.PlayerState.AtEnd) {
            view.HandleAtEnd(state);
            doNotUpdate = true;
        }
    }

    /// <summary>
    /// Tune and playback errors take precedence over buffering percent, and these run even while
    /// inactive; the rest run only while Activated. Example: when only MediaPosition and
    /// MediaMetaData are flagged, only DisplayMediaListStatusInfo and DisplayMediaInfo run.
    /// </summary>
    private void IncrementalUpdate(ZMediaConductorState state) {
        if (   ((state.WhatChanged & ZMediaConductorState.ChangedFlags.ChannelErrorStatus)
                == ZMediaConductorState.ChangedFlags.ChannelErrorStatus)
            || ((state.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.PlaybackError)
                == ZMediaPlayerState.ChangedFlags.PlaybackError)) {
            view.DisplayTuneStatus(state);
        }
        else if ((state.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.BufferingPercent)
            == ZMediaPlayerState.ChangedFlags.BufferingPercent) {
            view.DisplayBufferingPercent(state);
        }

        if (Activated) {
            if ((state.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.PlayMode)
            != 0) {
                view.DisplayPlaymode(state.PlayerState);
            }

            // BufferingPercent is also in this mask, so while active a buffering change refreshes
            // both the percent and the list status.
            ZMediaPlayerState.ChangedFlags listInfoFlag = 
                       ZMediaPlayerState.ChangedFlags.MediaListDuration 
                     | ZMediaPlayerState.ChangedFlags.MediaListPosition 
                     | ZMediaPlayerState.ChangedFlags.Live 
                     | ZMediaPlayerState.ChangedFlags.BufferingPercent
                     | ZMediaPlayerState.ChangedFlags.MediaPosition 
                     | ZMediaPlayerState.ChangedFlags.ExpectedMediaDuration 
                     | ZMediaPlayerState.ChangedFlags.MediaDuration;
    
            if ((state.PlayerState.WhatChanged & listInfoFlag) != 0) {
                view.DisplayMediaListStatusInfo(state);
            }

            if ((state.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.MediaMetaData)
                != 0) {
                view.DisplayMediaInfo(state);
            }

            if ((state.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.MediaList)
                != 0) {
                view.DisplayMediaList(state);
            }

            // MediaIter and MediaListCount use HasModifiedField instead of a WhatChanged mask;
            // either one refreshes the position.
            if (state.PlayerState.HasModifiedField(ZMediaPlayerState.ChangedFlags.MediaIter)
                || state.PlayerState.HasModifiedField(ZMediaPlayerState.ChangedFlags.MediaListCount))
            {
                view.DisplayMediaIter(state);
            }

            if ((state.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.DebugStats)
                == ZMediaPlayerState.ChangedFlags.DebugStats) {
                view.DisplayPlaybackStats(state.PlayerState.DebugStats);
            }
        }
    }
}

/// <summary>
/// Protected gizmo fields may be null, and most methods skip the missing ones.
/// </summary>
public class SatView: PlayerView {
    protected SatContentGizmo Content;

    protected TextGizmo ChannelNumber;
    protected ImageCacheGizmo ChannelLogo;
    protected TextGizmo ChannelText;

    public SatView() {
        PlayModeDisplayPlayDelay = 1000;
    }

    public virtual void UpdatePlaymode (ZMediaPlayer.PlayMode mode,
                                        int playSpeed,
                                        DateTime time) {}

    /// <summary>
    /// A null channel is ignored. A non-empty logo URI selects the logo; otherwise the long name is
    /// shown. The number is set in both cases.
    /// </summary>
    public virtual void DisplayChannelInfo(ZChannel c)  {
        if (c == null) return;

        bool haveSmallGif = (c.SmallLogoURI != null) && (c.SmallLogoURI.Length > 0);
        bool haveLargeLogo = (c.LargeLogoURI != null) && (c.LargeLogoURI.Length > 0);
        if (haveSmallGif || haveLargeLogo) {
            SetChannelLogo(c.SmallLogoURI, c.LargeLogoURI);
        }
        else {
            SetChannelName(c.LongName);
        }
        
        SetChannelNumber(c.Number);
    }

    /// <summary>
    /// Prefers a non-empty large URI, then any non-null small one. The logo is shown at
    /// transparency 255 and the name is hidden at 0, with its text left unchanged.
    /// </summary>
    public virtual void SetChannelLogo(ZString smallUri, ZString largeUri) {
        if (ChannelLogo == null) return;

        if ((largeUri != null) && (largeUri.Length > 0)) ChannelLogo.URL = largeUri;
        else if (smallUri != null) ChannelLogo.URL = smallUri;
        
        ChannelLogo.SetTransparency(255);
        if (ChannelText != null) ChannelText.SetTransparency(0);
    }

    /// <summary>
    /// Without ChannelText nothing changes, and the logo keeps its current transparency.
    /// </summary>
    public virtual void SetChannelName(ZString name) {
        if (ChannelText == null) return;
        if (ChannelLogo != null) ChannelLogo.SetTransparency(0);
        
        ChannelText.Text = name;
        ChannelText.SetTransparency(255);
    }

    public virtual void SetChannelNumber(int id) {
        if (ChannelNumber == null) return;
        ChannelNumber.Text = (ZString)id.ToString();
    }

    /// <summary>
    /// Blanks logo, name and number before Content shows the tuning message. ChannelLogo and
    /// Content must be set before this is called.
    /// </summary>
    public void DisplayTuningStatus(ZResultCode errorCode) {
        ChannelLogo.Image = null;
        if (ChannelText != null) ChannelText.Text = ZStrings.Empty;
        if (ChannelNumber != null) ChannelNumber.Text = ZStrings.Empty;

        Content.DisplayTuningStatus(errorCode);
    }

    public override void DisplayMediaInfo(ZMediaConductorState state)  {
        base.DisplayMediaInfo(state);

        if (Content != null) {
            Content.DisplayMediaInfo(state);
        }
    }

    public override ZString GetMediaErrorString (ZResultCode error) {
        return(base.GetMediaErrorString(error));
    }

    public override void DisplayPlaybackStats(ArrayList stats) {
        ZString s = ZStrings.Empty;
        foreach (Object o in stats)  {
            if (s != ZStrings.Empty) {
                s = s + (ZString)",";
            }
            s = s + (ZString)o.ToString();
        }
    }

    /// <summary>
    /// Passes ScalingRatioX256 as the playSpeed argument of UpdatePlaymode.
    /// </summary>
    public override void DisplayPlaymode(ZMediaPlayerState playerState) {
        UpdatePlaymode (playerState.PlayMode, playerState.ScalingRatioX256, playerState.ArrivalTime);
    }
}

} // namespace NowPlaying
