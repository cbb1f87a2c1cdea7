/*
 * Keeps now-playing widgets in step with the media conductor. NowPlayingGizmo subscribes to the
 * conductor model's state-change event while apparated and checks each new state against two
 * change-flag masks. On a match it stores the state and calls UpdateToState, while Apparate first
 * takes the model's current state and calls SyncToState. Values read out of the state (media
 * object, root media object, metadata, channel, options, provider) are cached lazily by the Get
 * methods and cleared whenever a new state is stored. PlaylistNameGizmo and TrackPositionBarGizmo
 * set their masks in their constructors and override the two sync hooks to redraw a playlist label
 * or track times and sliders.
 */
using System;
using ZAP;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaConductor;
using ZAP.MediaPlayer;
using ZAP.MediaProvider;
using ZAP.MediaUtils;

namespace Products.NowPlaying
{

  public class NowPlayingGizmo : Gizmo, IMediaConductorStateListener
  {
    /// <summary>
    /// Binds to the shared ZMediaConductorModel.Instance; the other constructor lets a caller pass
    /// a different model.
    /// </summary>
    public NowPlayingGizmo()
      : this(ZMediaConductorModel.Instance)
    {
    }

    public NowPlayingGizmo(ZMediaConductorModel conductorModel)
    {
      this.conductorModel = conductorModel;
      // Both masks start as NoFields; subclasses choose which changes they react to by setting
      // ConductorStateChangedFlags or PlayerStateChangedFlags, as the two subclasses below do in
      // their constructors.
      conductorStateChangedFlags = ZMediaConductorState.ChangedFlags.NoFields;
      playerStateChangedFlags = ZMediaPlayerState.ChangedFlags.NoFields;
      // Kept in a field so Apparate and Disapparate add and remove the same delegate instance on
      // OnStateChange.
      conductorStateChangeDelegate = new ZMediaConductorModel.StateChangeDelegate(this.HandleConductorStateChange);
    }

    /// <summary>
    /// Gets and sets the state field we want to listen for
    /// </summary>
    public ZMediaConductorState.ChangedFlags ConductorStateChangedFlags
    {
      get { return conductorStateChangedFlags; }
      set { conductorStateChangedFlags = value; }
    }

    /// <summary>
    /// Gets and sets the state field we want to listen for
    /// </summary>
    public ZMediaPlayerState.ChangedFlags PlayerStateChangedFlags
    {
      get { return playerStateChangedFlags; }
      set { playerStateChangedFlags = value; }
    }

    // INTERFACE: this goes in and this comes out
    public ZMediaConductorState ConductorState
    {
      get
      {
        return conductorState;
      }
      set
      {
        // The cached values were read from the previous state, so they are cleared before the new
        // state is stored; the next Get call refills them from the new one.
        WhackAll();
        conductorState = value;
      }
    }

    // INTERFACE: this comes out:
    public ZMediaPlayerState PlayerState
    {
      get
      {
        // Reads through ConductorState, so a state must be set first, which Apparate does before
        // any sync call.
        return ConductorState.PlayerState;
      }
    }

    public override void Apparate()
    {
      base.Apparate();
      // Whack it to get it when we're active
      ConductorState = conductorModel.State;
      // The current state is stored and fully synced before subscribing, so a subclass sees
      // SyncToState before any incremental UpdateToState arrives.
      SyncToState();
      conductorModel.OnStateChange += conductorStateChangeDelegate;
    }

    public override void Disapparate()
    {
      // Unsubscribes before the base teardown so no later state change reaches a gizmo that is no
      // longer apparated.
      conductorModel.OnStateChange -= conductorStateChangeDelegate;
      base.Disapparate();
    }
    /// <summary>
    /// Override this to change the "listen-for" behavior (see FileInfoGizmo)
    /// </summary>
    protected virtual bool ShouldUpdateToState(ZMediaConductorState conductorState)
    {
      // Returns true when the conductor state reports a modified field from
      // conductorStateChangedFlags, or its player state reports one from playerStateChangedFlags;
      // all other changes are ignored.
      if (conductorState.HasModifiedField(conductorStateChangedFlags))
        return true;
      // or if the player state has changed fields
      if (conductorState.PlayerState.HasModifiedField(playerStateChangedFlags))
        return true;
      return false;
    }

    // Conductor State Change Listener
    public void HandleConductorStateChange(ZMediaConductorState conductorState)
    {
      // Rejected states are dropped without being stored, so ConductorState keeps the last
      // accepted state or the one taken in Apparate.
      if (ShouldUpdateToState(conductorState))
      {
        ConductorState = conductorState;
        UpdateToState();
      }
    }

    private void WhackAll()
    {
      conductorOptions = null;
      mediaObject = null;
      rootMediaObject = null;
      metaData = null;
      channel = null;
      mediaProvider = null;
    }

    public bool GetMediaObject(out ZMediaObject mediaObject)
    {
      // Cache first, then the player state; a value found there is written back to the cache, so
      // later calls skip the lookup until ConductorState is replaced.
      if (this.mediaObject != null)
      {
        mediaObject = this.mediaObject;
        return true;
      }
      else if (PlayerState.MediaObject != null)
      {
        mediaObject = this.mediaObject = PlayerState.MediaObject;
        return true;
      }

      // The out parameter must be assigned on every path, so a miss sets null and returns false.
      mediaObject = null;
      return false;
    }

    public bool GetRootMediaObject(out ZMediaObject rootMediaObject)
    {
      if (this.rootMediaObject != null)
      {
        rootMediaObject = this.rootMediaObject;
        return true;
      }
      else if (PlayerState.RootMediaObject != null)
      {
        rootMediaObject = this.rootMediaObject = PlayerState.RootMediaObject;
        return true;
      }

      rootMediaObject = null;
      return false;
    }

    public bool GetMetaData(out ZMetaData metaData)
    {
      // Will always be first, then secondly rip it from the media object
      if (this.metaData != null)
      {
        metaData = this.metaData;
        return true;
      }

      // So, if there's no metadata from the mediaObject, let's not bother
      ZMediaObject mediaObject;
      // Metadata is taken from the media object, so this goes through GetMediaObject and fills
      // that cache too; a media object without metadata gives false.
      if (GetMediaObject(out mediaObject) && mediaObject.MetaData != null)
      {
        metaData = this.metaData = mediaObject.MetaData;
        return true;
      }
      metaData = null;
      return false;
    }

    /// <summary>
    /// Same cache-then-state pattern as GetMediaObject, but read from the conductor state rather
    /// than the player state.
    /// </summary>
    public bool GetChannel(out ZChannel channel)
    {
      if (this.channel != null)
      {
        channel = this.channel;
        return true;
      }
      else if (ConductorState.Channel != null)
      {
        channel = this.channel = ConductorState.Channel;
        return true;
      }

      channel = null;
      return false;
    }

    /// <summary>
    /// Pull the options from the conductor state object itself
    /// </summary>
    public bool GetOptions(out ZMediaConductorOptions conductorOptions)
    {
      if (this.conductorOptions != null)
      {
        conductorOptions = this.conductorOptions;
        return true;
      }
      else if (ConductorState.Options != null)
      {
        conductorOptions = this.conductorOptions = ConductorState.Options;
        return true;
      }

      conductorOptions = null;
      return false;
    }
    /// <summary>
    /// Get the Conductor State as a NowPlaying state
    /// </summary>
    /// <param name="nowPlayingOptions"></param>
    /// <returns>false if no options object was found</returns>
    public bool GetNowPlayingOptions(out INowPlayingConductorOptions nowPlayingOptions)
    {
      ZMediaConductorOptions conductorOptions;
      // Succeeds only when options exist and implement INowPlayingConductorOptions; any other
      // options type gives false even though GetOptions found it.
      if (GetOptions(out conductorOptions) && conductorOptions is INowPlayingConductorOptions)
      {
        nowPlayingOptions = (INowPlayingConductorOptions)conductorOptions;
        return true;
      }
      nowPlayingOptions = null;
      return false;
    }

    public bool GetMediaProvider(out ZMediaProvider mediaProvider)
    {
      if (this.mediaProvider != null)
      {
        mediaProvider = this.mediaProvider;
        return true;
      }
      else if (ConductorState.MediaProvider != null)
      {
        mediaProvider = this.mediaProvider = ConductorState.MediaProvider;
        return true;
      }

      mediaProvider = null;
      return false;
    }

    /// <summary>
    /// Called from Apparate for a full refresh from the current state; empty here so subclasses
    /// override only what they need.
    /// </summary>
    public virtual void SyncToState()
    {
    }

    /// <summary>
    /// Called only after a state passed ShouldUpdateToState; overrides can test HasModifiedField to
    /// redraw just the changed parts.
    /// </summary>
    public virtual void UpdateToState()
    {
    }

    // Conductor
    private ZMediaConductorModel conductorModel;
    /// <summary>
    /// Set in Apparate and on each accepted change; the fields below are caches derived from it and
    /// cleared by WhackAll.
    /// </summary>
    private ZMediaConductorState conductorState;
    private ZMediaConductorOptions conductorOptions;

    private ZMediaObject mediaObject;
    private ZMediaObject rootMediaObject;
    private ZMetaData metaData;
    private ZChannel channel;
    private ZMediaProvider mediaProvider;

    // Usefulness Delegate
    ZMediaConductorModel.StateChangeDelegate conductorStateChangeDelegate;

    // The bitmasks for the state we want to discern
    private ZMediaConductorState.ChangedFlags conductorStateChangedFlags;
    private ZMediaPlayerState.ChangedFlags playerStateChangedFlags;
  }

  /// <summary>
  /// Displays a playlist name beneath the controls
  /// </summary>
  public class PlaylistNameGizmo : NowPlayingGizmo
  {
    public PlaylistNameGizmo()
    {
      // The text child is attached once here and resized in SetBounds to fill this gizmo.
      playlistName = new TextGizmo();
      playlistName.AttachTo(this);

      // We only update when the Media Object changes
      PlayerStateChangedFlags = ZMediaPlayerState.ChangedFlags.MediaObject;
    }

    public TextStyle Style
    {
      set { playlistName.Style = value; }
    }

    public override void SetBounds(ZRectangle bounds, ZAnimation anim)
    {
      base.SetBounds(bounds, anim);

      // The TextGizmo within this gizmo fills the entire area
      ZRectangle tgBounds = ZRectangle.Make(0, 0, bounds.Width, bounds.Height);
      // Child bounds are relative to this gizmo, so the origin is 0,0 and only the width and
      // height come from the new bounds.
      playlistName.SetBounds(tgBounds, anim);
    }

    public override void SyncToState()
    {
      UpdatePlaylistName();
    }

    public override void UpdateToState()
    {
      UpdatePlaylistName();
    }

    private void UpdatePlaylistName()
    {
      INowPlayingConductorOptions options;
      // If the options are missing or are not now-playing options, the label keeps its previous
      // text.
      if (GetNowPlayingOptions(out options))
        playlistName.Text = options.PlaylistName;
    }

    private TextGizmo playlistName;
  }

  public class TrackPositionBarGizmo : NowPlayingGizmo
  {
    public TrackPositionBarGizmo(ZMediaConductorModel conductorModel) : base(conductorModel)
    {
      // Reacts to play-mode, position and duration changes; UpdateToState then redraws only the
      // parts whose field changed.
      PlayerStateChangedFlags = ZMediaPlayerState.ChangedFlags.PlayMode |
        ZMediaPlayerState.ChangedFlags.MediaPosition |
        ZMediaPlayerState.ChangedFlags.MediaDuration;
    }

    public override void Apparate()
    {
      base.Apparate();
    }

    // From Gizmo
    public override void SyncToState()
    {
      // Duration is set before position, so each slider gets its range before its value.
      SetTrackDurationTime(PlayerState);
      SetTrackPlayPointTime(PlayerState);
      SetPlayPointAsset(PlayerState.PlayMode);
    }

    // From Gizmo
    public override void UpdateToState()
    {
      // Each part is redrawn only when its own field is marked modified, so a position tick does
      // not reset the slider ranges.
      if (PlayerState.HasModifiedField(ZMediaPlayerState.ChangedFlags.MediaDuration))
        SetTrackDurationTime(PlayerState);
      if (PlayerState.HasModifiedField(ZMediaPlayerState.ChangedFlags.MediaPosition))
        SetTrackPlayPointTime(PlayerState);
      if (PlayerState.HasModifiedField(ZMediaPlayerState.ChangedFlags.PlayMode))
        SetPlayPointAsset(PlayerState.PlayMode);
    }

    private void SetTrackDurationTime(ZMediaPlayerState playerState)
    {
      int durationInMs = playerState.MediaDurationInMs;
      int durationInMsDelta = playerState.ExpectedMediaDurationInMs;

      // Integer division drops the milliseconds: 215900 ms gives 215 seconds, used for the
      // right-hand time and as the upper bound of both sliders.
      int durationInSeconds = durationInMs / 1000;
      TrackRightTime.SetTime(durationInSeconds);
      TrackPositionSlider.SetMinMax(0, durationInSeconds);
      TrackPositionPlayPoint.SetMinMax(0, durationInSeconds);
    }

    private void SetTrackPlayPointTime(ZMediaPlayerState playerState)
    {
      // Same truncation as the duration: 64999 ms shows as 64 seconds on the left-hand time and
      // both sliders.
      int currentTimeInSeconds = playerState.MediaPositionInMs / 1000;
      TrackLeftTime.SetTime(currentTimeInSeconds);
      TrackPositionSlider.Number = currentTimeInSeconds;
      TrackPositionPlayPoint.Number = currentTimeInSeconds;
    }

    /// <summary>
    /// Empty hook for subclasses to change the play-point look per play mode; called on a full sync
    /// and whenever PlayMode changes.
    /// </summary>
    virtual protected void SetPlayPointAsset(ZMediaPlayer.PlayMode playMode) { }

    // Our Giddy Gizmos below:
    protected SliderGizmo TrackPositionSlider;
    /// <summary>
    /// This and the neighbouring gizmo fields are dereferenced by the sync methods, so they must be
    /// assigned before this gizmo is apparated or gets a state change.
    /// </summary>
    protected SliderGizmo TrackPositionPlayPoint;
    protected ResizeTimeGizmo TrackLeftTime;
    protected ResizeTimeGizmo TrackRightTime;
  }
}
