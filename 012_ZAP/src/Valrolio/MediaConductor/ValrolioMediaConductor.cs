/*
 * Extends the ZAP media conductor. StateExaminer sees every new state and uses it to retune
 * dropped channels, count plays, save bookmarks and hide buffering after a track skip. Play
 * requests that need the network are parked until OnNetworkConnected reports it. The nested
 * Component starts the instance through Init, after the media player and power manager. Start
 * hooks power and network events, and Stop unhooks them. Sleep pauses playback and keeps library
 * state for wake, while radio is reset. Shared fields are guarded by conductorLock and
 * internalLock. ZValrolioConductorState carries the current medialist content type into each state
 * snapshot.
 */
using System;
using ZAP.Network;
using ZAP.MediaConductor;
using ZAP.MediaUtils;
using ZAP.MediaProvider;
using ZAP.MediaPlayer;
using ZAP.Device;
using ZAP.Core;

namespace Valrolio.MediaConductor 
{
	#region ZMediaConductorComponent
	/// <summary>
	/// Media Conductor component to be used by Valrolio. This extends the
	/// components of ZMediaConductor by ZAP.
	/// </summary>
	public class ValrolioMediaConductor : ZMediaConductorModel
	{
		#region Component

		/// <summary>
		/// Component for Media Conductor.
		/// </summary>
		new public class Component : ZComponent
		{
			/// <summary>
			/// Returned by Dependencies: the media player and power manager components this
			/// component relies on.
			/// </summary>
			private static readonly Type[] dependencies = 
			{
				typeof(ZMediaPlayer.Component),
				typeof(ZPowerManager.Component)
			};
			public override Type[] Dependencies
			{
				get{ return dependencies;}
			}
			/// <summary>
			/// Creates and starts the conductor through the static Init, which then calls
			/// WaitForInstance.
			/// </summary>
			public override void Init()
			{
				ValrolioMediaConductor.Init();
			}

			/// <summary>
			/// Only clears the static ValrolioInstance reference; it does not call Stop.
			/// </summary>
			public override void Shutdown()
			{
				ValrolioMediaConductor.Shutdown();
			}
		}

		#endregion // Component

		#region Private Members

		private static readonly ZString valrolioConductorName = new ZString("ValrolioMediaConductor");
		
		/// <summary>
		/// Set in the private constructor, so it points at the last conductor created; Shutdown
		/// sets it back to null.
		/// </summary>
		private static ValrolioMediaConductor valrolioInstance;

		/// <summary>
		/// Starts false and changes only in OnNetworkConnected. While it is false, channel tuning
		/// and NeedWiFi media are parked as pending instead of played.
		/// </summary>
		private bool networkIsUp;

		/// <summary>
		/// Compared with a position difference in ms in StateExaminer. For example, play that began
		/// at 5000 ms is counted once the position reaches 35000 ms.
		/// </summary>
		private readonly int			PlayCountMinTime = 30000;	// 30 seconds

		/// <summary>
		/// Position-driven bookmarks are written at most once per 60 s; lastBookmark holds the
		/// earliest UTC time the next one may be written.
		/// </summary>
		private readonly TimeSpan	BookmarkTimeWindow = new TimeSpan( TimeSpan.TicksPerSecond*60);
		private DateTime			lastBookmark;
		/// <summary>
		/// A playing object without an originating media object is bookmarked only when its
		/// Duration exceeds this.
		/// </summary>
		private readonly int		MinBookmarkObjectDurationMsecs = 180000; // 3 minutes

		/// <summary>
		/// The object already counted. While it is set, no further count happens until the media
		/// object changes or a reset clears it.
		/// </summary>
		private ZMediaObject		lastMediaObjectPlayCountUpdate;
		/// <summary>
		/// The state captured when a media object entered Play; play counting measures elapsed
		/// position from it.
		/// </summary>
		private ZMediaConductorState mediaObjStartState;

		/// <summary>
		/// Previous media conductor state. Used to determine
		/// if we can call state examiner with these states.
		/// </summary>
		private ZMediaConductorState previousState;
		// We need to know if any data has flowed to determine 
		// if we have a dead connection that should be retuned.
		private bool							dataHasFlowed;
		/// <summary>
		/// Earliest UTC time an automatic retune may happen. PlayChannelInternal sets it 20 s
		/// ahead, so errors right after a tune do not start another one.
		/// </summary>
		private DateTime						lastRetune;
		private readonly TimeSpan				RetuneTimeWindow = new TimeSpan( TimeSpan.TicksPerSecond*20);
		/// <summary>
		/// Set only around the PlayChannel call in PauseToggle and TrackSkipForward. While it is
		/// set, StateExaminer holds back states that lack a channel or a provider.
		/// </summary>
		private bool							blockRetuneEvents;

		/// <summary>
		/// Set by TrackSkipForward when a provider is active. While set, StateExaminer reports a
		/// Successful tune as Connecting.
		/// </summary>
		private bool hideLCBuffering_TrackSkipForward;

		/// <summary>
		/// Sleep snapshot, kept only for library playback with no channel. OnWakeHandler pauses and
		/// resumes from it when it is set, and resets otherwise.
		/// </summary>
		private ZMediaConductorState			sasState;

		/// <summary>
		/// Pending channel, iterator and options are stored while the network is down;
		/// OnNetworkConnected takes and clears all three.
		/// </summary>
		private ZChannel	pendingPlayChannel;
		private ZMediaListIterator	pendingPlayIter;
		private ZMediaConductorOptions pendingPlayOptions;
		/// <summary>
		/// Written under internalLock and copied into each ZValrolioConductorState by
		/// ReadStateInternal.
		/// </summary>
		private MedialistContentType curMedialistContentType = MedialistContentType.Unspecified;
		#endregion // Private Members
		
		#region Public Types
		/// <summary>
		/// Content type of medialist that is currently playing.
		/// </summary>
		public enum MedialistContentType { 
			/// <summary>
			/// No type specified.
			/// </summary>
			Unspecified = 0, 
			/// <summary>
			/// Media library playlist.
			/// </summary>
			Playlist = 4, 
			Mixlist = 3,
			/// <summary>
			/// This tells us the user "Play all music" in Media Library.
			/// </summary>
			ShuffleAll = 2,
			/// <summary>
			/// Any other play request, maybe an album, new music, whatever. ALL will fall under this.
			/// </summary>
			Normal = 1
		};
		#endregion // Public Types
		#region Public Properties

		/// <summary>
		/// Accessor for the Valrolio instance.
		/// <BR> </BR>
		/// </summary>
		public static ValrolioMediaConductor ValrolioInstance
		{
			get { return valrolioInstance; }
		}

		#endregion // Public Properties

		/// <summary>
		/// Returns whether the state should be published now. The steps run in order: the base
		/// check, automatic retune, data-flow tracking, play counting, bookmarking, start-state
		/// refresh, then the content-type notice. previousState is replaced midway, so every step
		/// above that point compares against the prior state. The retune and track-skip masks
		/// follow afterwards.
		/// </summary>
		protected override bool StateExaminer(ZMediaConductorState thisState)
		{

			// 1st step, determine if any errors caused by the channel underlflow exist
			bool shouldGenerateStateNow = base.StateExaminer(thisState);
			// Retunes only on a fresh provider-state change that carries an error other than
			// CANCELLED. It also requires the network up, some data already played and lastRetune
			// passed.
			if (thisState.HasModifiedField(ZMediaConductorState.ChangedFlags.ProviderState) && 
				null != thisState.ProviderState &&
				ZResultCode.OK != thisState.ProviderState.ChannelError
				)
			{
				// If we are not connect/disconnected OR aren't supposed to be connected we need to drop this.
				if (networkIsUp && dataHasFlowed && lastRetune < DateTime.UtcNow
					&& ZResultCode.CANCELLED != thisState.ProviderState.ChannelError
					)
				{
					// Only lost or failed connections retune; an error under any other tune status
					// passes through unchanged.
					if (SPTuneStatus.ConnectionLost == thisState.ChannelStatus ||
						SPTuneStatus.Failed == thisState.ChannelStatus)
					{
						// Swaps in the conductor's current provider state before retuning, and
						// this state is then held back from publishing.
						SetProviderState(thisState, State.ProviderState);

						RetuneChannel(thisState.ProviderState.Channel, thisState.Options);
						shouldGenerateStateNow = false;
					}
				}
			}

			// A forward move in position marks that data has flowed, which arms automatic retune;
			// an equal or backward position does not.
			if (thisState.PlayerState.HasModifiedField(ZMediaPlayerState.ChangedFlags.MediaPosition)
				&& previousState.PlayerState.MediaPositionInMs < thisState.PlayerState.MediaPositionInMs)
			{
				dataHasFlowed = true;
			}

			// Count the playcount
			if (null == lastMediaObjectPlayCountUpdate)
			{
				// Counts only while the object captured in mediaObjStartState is still the one
				// playing.
				if (thisState.PlayerState.HasModifiedField( ZMediaPlayerState.ChangedFlags.MediaPosition)
					&& mediaObjStartState != null
					&& mediaObjStartState.PlayerState.MediaObject != null
					&& mediaObjStartState.PlayerState.MediaObject == thisState.PlayerState.MediaObject)
				{
					// Check for playCount count
					int on_media_object_msec = thisState.PlayerState.MediaPositionInMs - mediaObjStartState.PlayerState.MediaPositionInMs;
					if (on_media_object_msec >= PlayCountMinTime)
					{
						// Counts with the start state's UTC time, not the time the threshold was
						// crossed.
						IncrementPlayCount( mediaObjStartState.PlayerState.MediaObject, mediaObjStartState.StateUTC);
						lastMediaObjectPlayCountUpdate = mediaObjStartState.PlayerState.MediaObject;
					}
				}
			}

			// Bookmark updates
			if (thisState.PlayerState.HasModifiedField( ZMediaPlayerState.ChangedFlags.MediaList) 
				|| (thisState.PlayerState.HasModifiedField(ZMediaPlayerState.ChangedFlags.MediaPosition) && lastBookmark < DateTime.UtcNow))
			{
				// Position across the whole list, taken from the state before this change. For
				// example, 120000 ms into the item after 600000 ms of earlier items gives 720000.
				int newPosition = previousState.PlayerState.MediaPositionInMs + previousState.PlayerState.MediaListDurationBeforePlayIndex;
				// A zero position writes no bookmark, but the 60 s window below still restarts.
				if (newPosition != 0)
				{
					// The originating media object is preferred; otherwise the playing object is
					// bookmarked only if it runs longer than 3 minutes.
					if (null != previousState.OriginatingMediaObject)
					{
						UpdateBookmark( previousState.OriginatingMediaObject, newPosition);
					}
					else if (null != previousState.PlayerState.MediaObject
						&& previousState.PlayerState.MediaObject.Duration > MinBookmarkObjectDurationMsecs)
					{
						UpdateBookmark( previousState.PlayerState.MediaObject, newPosition);
					}
				}
				lastBookmark = DateTime.UtcNow + BookmarkTimeWindow;
			}
			

			// Invalidate MediaObjectStartState
			if (thisState.PlayerState.HasModifiedField( ZMediaPlayerState.ChangedFlags.PlayMode)
				|| thisState.PlayerState.HasModifiedField( ZMediaPlayerState.ChangedFlags.MediaObject) )
			{
				// The start state is captured only on entering Play with a media object. Any other
				// mode, or no object, clears it and stops play counting.
				if ((thisState.PlayerState.PlayMode == ZMediaPlayer.PlayMode.Play)
					&& (thisState.PlayerState.MediaObject != null))
				{
					mediaObjStartState = thisState;
				}
				else
				{
					mediaObjStartState = null;
				}
			}
			// A new media object allows counting again.
			if (thisState.PlayerState.HasModifiedField( ZMediaPlayerState.ChangedFlags.MediaObject) )
			{
				lastMediaObjectPlayCountUpdate = null;
			}

			// A new content type is told as a shuffle change: Shuffle All shows shuffle on.
			if (((ZValrolioConductorState)thisState).ContentType != ((ZValrolioConductorState)previousState).ContentType)
			{
				// Both states are cast directly, so every state must be a ZValrolioConductorState;
				// CreateEmptyConductorState and Clone supply that type.
				ZMediaConductorShuffleRepeatEvent.PostEvent(ShuffleMedia, RepeatMedia);
			}

			// preserve our state for comparisons.
			previousState = thisState;

			// During a retune from PauseToggle or TrackSkipForward, intermediate states without a
			// channel or provider are not published.
			if (blockRetuneEvents)
			{
				// Stomp the state do nothing...
				if (thisState.Channel == null || thisState.MediaProvider == null)
				{
					shouldGenerateStateNow = false;
				}
			}

			// Clean up any buffering state when we are trackskiping
			ZMediaProviderState tempState;
			// A Successful tune is rewritten as Connecting with OK. Any buffering progress, a
			// missing provider or an Unknown status ends the masking for good.
			if (hideLCBuffering_TrackSkipForward)
			{
				if (thisState.PlayerState.BufferingPercent != 0
					|| null == thisState.ProviderState.MediaProvider
					|| SPTuneStatus.Unknown == thisState.ProviderState.ChannelStatus)
				{
					hideLCBuffering_TrackSkipForward = false;
				}
				else if (SPTuneStatus.Successful == thisState.ProviderState.ChannelStatus)
				{
					// Overwrite the state to be buffering
					tempState = ZMediaProviderState.StateCreator(thisState.ProviderState, SPTuneStatus.Connecting, ZResultCode.OK);
					SetProviderState(thisState, tempState);
				}
			}
			return shouldGenerateStateNow;
		}

		#region Power Mgmt

		/// <summary>
		/// Acts only on Sleep with an iterator loaded: it pauses playback, keeps the state for
		/// library playback and resets for a channel. The acknowledge delegate runs outside the
		/// lock for every notification type.
		/// </summary>
		public void OnSleepHandler( ZPowerManager.SleepNotificationType type, ZPowerManager.AcknowledgeSleepDelegate responseDelegate)
		{
			lock (conductorLock)
			{
				if (ZPowerManager.SleepNotificationType.Sleep == type)
				{
					ZMediaConductorState conductorState = State;
					if (conductorState.PlayerState.MediaIter != null)
					{
						player.PlayConfig(ZMediaPlayer.PlayMode.Pause);
						if (conductorState.Channel == null)
						{
							sasState = conductorState;
						}
						else
						{
							Reset();
							sasState = null;
						}
					}
				}
			}
			if (null != responseDelegate)
			{
				responseDelegate();
			}
		}

		/// <summary>
		/// Library playback saved at sleep comes back paused, and every other case resets. Any
		/// exception is swallowed, and sasState is cleared either way.
		/// </summary>
		public void OnWakeHandler( WakeReason reason)
		{
			lock (conductorLock)
			{
				try
				{
					if (null != sasState)
					{
						this.pendingSyncState = player.PlayConfig(ZMediaPlayer.PlayMode.Pause);
					}
					else
					{
						Reset();
					}
				}
				catch (Exception)
				{
				}
				sasState = null;
			}
		}
		#endregion // Power Mgmt

		/// <summary>
		/// Re-reads network presence and returns early when it is unchanged and nothing is pending.
		/// Otherwise it takes and clears the pending requests. If the network is up, a pending
		/// channel is retuned ahead of a pending iterator. If it is down, the pending requests are
		/// dropped and a current or pending channel is reported as failed.
		/// </summary>
		private void OnNetworkConnected(bool connected)
		{
			bool netUpNow = ZNetworkManager.Instance.IsNetworkPresent(true);
			lock (conductorLock)
			{
				lock (internalLock)
				{
					if (networkIsUp == netUpNow && pendingPlayChannel == null && pendingPlayIter == null)
					{
						return;
					}
					networkIsUp = netUpNow;
					ZChannel pendChan = pendingPlayChannel;
					pendingPlayChannel = null;
					ZMediaListIterator pendIter = pendingPlayIter;
					pendingPlayIter = null;
					ZMediaConductorOptions pendOptions = pendingPlayOptions;
					pendingPlayOptions = null;
					if (netUpNow)
					{
						// We want to play the pending play chan
						if(null != pendChan)
						{
							RetuneChannel(pendChan, pendOptions);
						}
						else if (null != pendIter)
						{
							base.PlayMediaInternal(pendIter, pendOptions, 0);
						}
					}
					else
					{
						// We are not playing (or playing Library media) but we want 
						// to notify the user about disconnect
						ZChannel sourceChan = State.Channel;
						if (null != sourceChan
							|| null != pendChan)
						{
							// Only PublicTune options update the public provider state and
							// dispatch it; otherwise only the private state changes.
							bool t1 = ZTuneMode.PublicTune == GetTuneModeFromOptions(pendOptions);
							lock (internalLock)
							{
								// Close the pipe
								CloseCurrentStreamer();
								if (null != sourceChan)
								{
									// A channel that was playing reports ConnectionLost with
									// EPIPE; a channel that was only pending reports Failed with
									// FAIL.
									privateProviderState = ZMediaProviderState.StateCreator( privateProviderState, SPTuneStatus.ConnectionLost, ZResultCode.EPIPE);
								}
								else
								{
									privateProviderState = ZMediaProviderState.StateCreator( privateProviderState, SPTuneStatus.Failed, ZResultCode.FAIL);
								}
								if (t1)
								{
									publicProviderState = privateProviderState;
								}
							}
							if (t1)
							{
								DispatchCurrentState();
							}
						}
					}	
				}
			}
		}

		#region overrides

		/// <summary>
		/// True whenever a channel is set, connected or not.
		/// </summary>
		public bool PlayingWifiRadio()
		{
			return  null != State.Channel ;
		}

		/// <summary>
		/// Library playback means an iterator is loaded and no channel is set.
		/// </summary>
		public bool PlayingLibrary()
		{
			ZMediaConductorState conductorState = State;
			return conductorState.PlayerState.MediaIter != null && null == conductorState.Channel;
		}
		/// <summary>
		/// A null channel resets. With the network down, a request that is not from the user
		/// returns at once and is not stored. Otherwise it resets, then tunes right away or parks
		/// the channel as pending.
		/// </summary>
		protected override int PlayChannelInternal(ZChannel chan, bool fromUserRequest, ZMediaConductorOptions playOptions)
		{
			if (null == chan)
			{
				return Reset();
			}
			ZMediaConductorState conductorState;
			conductorState = State;
			lock (internalLock)
			{
				if (false == networkIsUp && false == fromUserRequest)
				{
					return this.pendingSyncState;
				}
			}

			// For example, the same ID, an OK code, 100% buffering and a user request only send a
			// retune event; at 80% buffering the channel is tuned again.
			if (null == conductorState.Channel 
				|| !conductorState.Channel.ID.Equals( chan.ID) 
				|| ZResultCode.OK != conductorState.ChannelErrorCode
				|| conductorState.PlayerState.BufferingPercent < 100
				|| false == fromUserRequest )
			{
				// Normal tuning
				bool netIsPresent = false;
				Reset();
				lock (internalLock)
				{
					curMedialistContentType = MedialistContentType.Unspecified;
					if (this.networkIsUp)
					{
						netIsPresent = true;
						pendingPlayChannel = null;
						pendingPlayOptions = null;
					}
					else
					{
						pendingPlayChannel = chan;
						pendingPlayOptions = playOptions;
					}
				}
				if (netIsPresent)
				{
					lock (internalLock)
					{
						// Blocks automatic retunes for 20 s after this tune.
						lastRetune = DateTime.UtcNow + RetuneTimeWindow;
					}
					base.PlayChannelInternal(chan, fromUserRequest, playOptions);
				}
			}
			else
			{
				SendUserRequestedRetuneEvent();
			}
			return pendingSyncState;
		}
		/// <summary>
		/// Clears per-playback tracking and the content type before the base reset; pending
		/// requests and networkIsUp are kept.
		/// </summary>
		protected override int ResetInternal(ResetLevel level)
		{
			lock (internalLock)
			{
				lastMediaObjectPlayCountUpdate = null;
				mediaObjStartState = null;
				dataHasFlowed = false;
				hideLCBuffering_TrackSkipForward = false;

				curMedialistContentType = MedialistContentType.Unspecified;
			}
			return base.ResetInternal(level);
		}

		/// <summary>
		/// Plays a specific media object. This will stop the playing media object and 
		/// begin the process that is necessary to play the specified one.
		/// </summary>
		/// <param name="iter">Media to play.</param>
		/// <param name="playOptions">Options of the play request.</param>
		/// <returns>SyncState of play request</returns>
		public virtual int PlayMedia(ZMediaListIterator iter, MedialistContentType type, ZMediaConductorOptions playOptions)
		{
			lock (conductorLock)
			{
				Reset();
				// Reset runs before the null check, so a null iterator still stops current
				// playback before the exception.
				if (null == iter)
				{
					lock (internalLock)
					{
						curMedialistContentType = MedialistContentType.Unspecified;
					}
					throw new ZMediaPlayerException(ZResultCode.NOTENOUGHDATA, "ZMediaConductor.PlayMedia - No media");
				}
				lock (internalLock)
				{
					curMedialistContentType = type;
				}
				// ShuffleAll turns shuffle on, and the user cannot turn it off; every other type
				// keeps the options given.
				if (MedialistContentType.ShuffleAll == type)
				{
					// This changes the caller's options object in place.
					playOptions.Shuffle = true;
					playOptions.AllowShuffling = false;
				}
				ZMediaObject mo = iter.Current as ZMediaObject;
				// Only media flagged NeedWiFi waits for the network. It is parked as pending, and
				// OnNetworkConnected plays it later.
				if (null != mo && mo.NeedWiFi)
				{
					if (!this.networkIsUp)
					{
						lock (internalLock)
						{
							pendingPlayIter = iter;
							pendingPlayOptions = playOptions;
						}
						return pendingSyncState;
					}
				}
				return base.PlayMediaInternal(iter, playOptions, 0);
			}
		}

		/// <summary>
		/// Plays a specific media object.
		/// </summary>
		/// <param name="mo">Media to play.</param>
		/// <param name="startingIndex">Position to start in the media in msec</param>
		/// <returns>SyncState of play request</returns>
		public override int PlayMedia(ZMediaObject mo, int startingIndex, ZMediaConductorOptions playOptions)
		{
			int result;
			lock (conductorLock)
			{
				Reset();
				if (null == mo)
				{
					throw new ZMediaPlayerException(ZResultCode.NOTENOUGHDATA, "ValrolioMediaConductor.PlayMedia(mediaObject) - No media");
				}
				lock (this.internalLock)
				{
					curMedialistContentType = MedialistContentType.Unspecified;
				}
				// Null options are replaced with defaults. A single object always plays with
				// content type Unspecified, set just above.
				if (null == playOptions)
				{
					playOptions = new ZMediaConductorOptions();
				}
				result = base.PlayMedia( mo, startingIndex, playOptions);
			}
			return result;
		}

		/// <summary>
		/// On a failed or lost channel with an error, pause/play turns into a retune of that
		/// channel. blockRetuneEvents is set around it so partial states are held back.
		/// </summary>
		public override int PauseToggle()
		{
			lock (conductorLock)
			{
				ZMediaConductorState conductorState = State;
				if (SPTuneStatus.Failed == conductorState.ChannelStatus
					|| SPTuneStatus.ConnectionLost == conductorState.ChannelStatus)
				{
					if (ZResultCode.OK != conductorState.ChannelErrorCode
						&& null != conductorState.Channel)
					{
						blockRetuneEvents = true;
						int result = PlayChannel(conductorState.Channel);
						blockRetuneEvents = false;
						return result;
					}
				}
				return base.PauseToggle();
			}
		}

		/// <summary>
		/// Track skip forward
		/// </summary>
		/// <returns>syncState</returns>
		public override int TrackSkipForward()
		{
			lock (conductorLock)
			{
				ZMediaConductorState conductorState = State;
				if (SPTuneStatus.Failed == conductorState.ChannelStatus
					|| SPTuneStatus.ConnectionLost == conductorState.ChannelStatus)
				{
					if (ZResultCode.OK != conductorState.ChannelErrorCode
						&& null != conductorState.Channel)
					{
						blockRetuneEvents = true;
						int result = PlayChannel(conductorState.Channel);
						blockRetuneEvents = false;
						return result;
					}
				}

				// Arms the buffering mask in StateExaminer only when a provider is active.
				if (null != conductorState.ProviderState.MediaProvider)
				{
					hideLCBuffering_TrackSkipForward = true;
				}
				int ret = base.TrackSkipForward();
				SynchronizeWithPendingChanges();
				// State is read after SynchronizeWithPendingChanges. If the media object differs
				// from the one before the skip, the old object's skip count rises.
				ZMediaConductorState newConductorState = State;
				if (conductorState.PlayerState.MediaObject != newConductorState.PlayerState.MediaObject
					&& null != conductorState.PlayerState.MediaObject)
				{
					IncrementSkipCount( conductorState.PlayerState.MediaObject);
				}
				// Resume playback if we are in pause mode
				if (ZMediaPlayer.PlayMode.Pause == newConductorState.PlayerState.PlayMode)
				{
					ret = player.PlayConfig(ZMediaPlayer.PlayMode.Play);
				}
				return ret;
			}
		}

		/// <summary>
		/// Gives the base class states of the Valrolio type, which StateExaminer's casts require.
		/// </summary>
		protected override ZMediaConductorState CreateEmptyConductorState()
		{
			return new ZValrolioConductorState();
		}

		/// <summary>
		/// The content type is written only while an iterator is loaded; otherwise the state keeps
		/// what it held, Unspecified for a fresh state.
		/// </summary>
		protected override void ReadStateInternal( ZMediaConductorState state)
		{
			lock (internalLock)
			{
				base.ReadStateInternal(state);
				if (null != playerState.MediaIter)
				{
					ZValrolioConductorState valrolioState = state as ZValrolioConductorState;
					if (null != valrolioState)
					{
						valrolioState.SetContentType(this.curMedialistContentType);
					}
				}
			}
		}
		#endregion // overrides

		#region Member Functions

		/// <summary>
		/// Private, so instances come only from Init. It registers itself as the static instance at
		/// once and sets the skip-reverse threshold to 3000 ms.
		/// </summary>
		private ValrolioMediaConductor(ZString name) : base(name)
		{
			valrolioInstance = this;
			TrackSkipReverseThresholdInMs = 3000;
		}

		/// <summary>
		/// Seeds previousState so the first StateExaminer call has something to compare with. It
		/// then clears tracking and pending requests, calls SetInstance and posts the ready event.
		/// </summary>
		public override void Start(params object[] args)
		{
			base.Start(args);

			ZPowerManager.OnSleep += new ZPowerManager.SleepDelegate( OnSleepHandler);
			ZPowerManager.OnWake += new ZPowerManager.WakeDelegate( OnWakeHandler);

			lastMediaObjectPlayCountUpdate = null;
			mediaObjStartState = null;
			previousState = GetStateInternal();

			dataHasFlowed = false;

			pendingPlayChannel = null;
			pendingPlayIter = null;
			pendingPlayOptions = null;
			
			ZNetworkManager.OnNetworkConnected += new ZNetworkManager.NetworkConnectedDelegate(OnNetworkConnected);

			valrolioInstance.SetInstance();

			ValrolioConductorReadyEvent.PostEvent();
		}

		/// <summary>
		/// Unhooks with new delegates for the same methods, which C# delegate equality matches,
		/// then stops the base.
		/// </summary>
		public override void Stop() 
		{		
			ZPowerManager.OnSleep -= new ZPowerManager.SleepDelegate( OnSleepHandler);
			ZPowerManager.OnWake -= new ZPowerManager.WakeDelegate( OnWakeHandler);

			ZNetworkManager.OnNetworkConnected -= new ZNetworkManager.NetworkConnectedDelegate(OnNetworkConnected);

			base.Stop();
		}

		/// <summary>
		/// Component Init static method. This will create a Valrolio Media Conductor instance,
		/// start it up and wait for an existing instance.
		/// </summary>
		private static void Init()
		{
			ValrolioMediaConductor conductor = new ValrolioMediaConductor(valrolioConductorName); 
			conductor.StartConductorContext(true);
			WaitForInstance();
		}

		/// <summary>
		/// Shutdown component, cleanup.
		/// </summary>
		private static void Shutdown()
		{
			valrolioInstance = null;
		}
		#endregion // Member Functions
	}
	#endregion // ZMediaConductorComponent

	/// <summary>
	/// Conductor state that also carries the medialist content type. Copying from this type keeps
	/// the type, and copying from a plain state gives Unspecified.
	/// </summary>
	public class ZValrolioConductorState : ZMediaConductorState
	{
		ValrolioMediaConductor.MedialistContentType contentType;

		#region Constructor
		/// <summary>
		/// Copy Constructor. Populate this based on the input.
		/// </summary>
		/// <param name="copyMe"></param>
		internal ZValrolioConductorState(ZMediaConductorState copyMe) : base(copyMe) 
		{
			ZValrolioConductorState copy = copyMe as ZValrolioConductorState;
			if (null != copy)
			{
				contentType = copy.ContentType;
			}
			else
			{
				contentType = ValrolioMediaConductor.MedialistContentType.Unspecified;
			}
		}

		/// <summary>
		/// Creates empty state.
		/// </summary>
		internal ZValrolioConductorState()
		{
			contentType = ValrolioMediaConductor.MedialistContentType.Unspecified;
		}
		#endregion // Constructor
		#region Public Accessors
		public ValrolioMediaConductor.MedialistContentType ContentType
		{
			get{ return contentType;}
		}
		#endregion // Public Accessors
		#region Internal functions
		/// <summary>
		/// Internal, so only assembly code such as ReadStateInternal can set it.
		/// </summary>
		internal void SetContentType( ValrolioMediaConductor.MedialistContentType type)
		{
			contentType = type;
		}
		#endregion //Internal functions
		#region override
		/// <summary>
		/// Returns this subtype so copies keep the content type and still pass StateExaminer's
		/// casts.
		/// </summary>
		public override ZMediaConductorState Clone()
		{
			return new ZValrolioConductorState(this);
		}
		#endregion //override
	}

	/// <summary>
	/// Posted from Start after SetInstance, through ZEventDistributor.
	/// </summary>
	public class ValrolioConductorReadyEvent : ZEvent 
	{
		internal ValrolioConductorReadyEvent() : base() {}
		internal static void PostEvent()
		{
			ValrolioConductorReadyEvent e = new ValrolioConductorReadyEvent();
			ZEventDistributor.Instance.DistributeEvent(e);
		}
	} 
}
