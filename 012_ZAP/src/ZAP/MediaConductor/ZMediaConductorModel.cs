namespace ZAP.MediaConductor
{
	using System;
	using System.Threading;
	using System.IO;
	using ZAP.Core;
	using ZAP.MediaUtils;
	using ZAP.MediaPlayer;
	using ZAP.MediaProvider;
	using ZAP.Network;

	/** ZMediaConductorModel Class
	 *
	 *  @ingroup					MediaConductor
	 *
	 *  The ZMediaConductorModel class, as the parent of all ZMediaConductor implementations,
	 *  holds and proxies a majority of the public API. ZMediaConductor allows the application
	 *  to control both media playback (via ZMediaPlayer) and media provider streaming (via ZMediaProvider)
	 *  through both high and low level methods.
	 *
	 *  ZMediaConductorModel applies some audio/video media timecode specific functionality to the
	 *  base offset-based numbers of ZMediaPlayer. Also, the conductor provides a notion of a
	 *  "current channel".
	 *
	 */
	public class ZMediaConductorModel
	:	ZFacelessApplet
	,	IZEventHandler
	{
#region Public Data Types
		/** Media Conductor User Action Delegate
		 * Delegate used to receive media-changing API actions (play, pause, FF, Rew) on the
		 * media conductor prior to execution.
		*/
		public delegate void UserActionDelegate(UserActionData data);

		/** StateChangeDelegate Delegate
		 * Delegate used in the event-based version of OnStateChange
		 */
		public delegate void StateChangeDelegate(ZMediaConductorState state);

		public delegate void ShuffleRepeatDelegate(bool shuffle, bool repeat);

		/** UserActions enumerated type
		 */
		public enum UserAction
		{
			/*! Play method indicator */			Play = 0,
			/*! Pause method indicator */			Pause,
			/*! Stop method indicator */			Stop,
			/*! FastFoward method indicator */		FastForward,
			/*! Reverse/Rew method indicator */		Reverse,
			/*! TrackSkipFoward method indicator */	TrackSkipForward,
			/*! TrackSkipReverse method indicator */TrackSkipReverse,
			/*! Replay method indicator */			Replay
		}
		/** User Action Argument Data
		 * Public class to allow passing of the action ID and the whether the action is still available
		 */
		public class UserActionData
		{
			/// <summary>
			/// Ok is false when the action was refused, for example when the media does not allow
			/// fast forward.
			/// </summary>
			public readonly UserAction Action;
			public readonly bool Ok;
			public UserActionData(UserAction action, bool ok)
			{
				Action = action;
				Ok = ok;
			}
			public UserActionData(UserAction action)
			{
				Action = action;
				Ok = true;
			}
		}

		/** Reset Level Flags
		 * Flags used to specify which part of the conductor to reset
		 */
		[Flags]
		public enum ResetLevel
		{
			/*! Reset Playback flags */				Playback			= 0x00000001,
			/*! Reset Recording flags */			Recording			= 0x00000002,
			/*! Reset Public MediaProvider flags */	MediaProviderPublic	= 0x00000004,
			/*! Reset Private MediaProvider flags */MediaProviderPrivate= 0x00000008,
			/*! Reset Public+Private MP flags */	MediaProvider		= (MediaProviderPublic | MediaProviderPrivate),
			/*! Reset Everything flags */			System				= 0x7fffffff
		}

		public enum ZTuneMode 
		{ 
			/// <summary>
			/// Flag to indicate that no channel is currently tuned, and the member attribute is incorrect
			/// </summary>
			NoTune, 
			/// <summary>
			/// Flag to indicate that the currently tuned channel is a private channel
			/// </summary>
			PrivateTune,
			/// <summary>
			/// Flag to indicate that the currently tuned channel is a public channel and will affect other apps
			/// </summary>
			PublicTune };

#endregion
#region Protected Properties
		/** Get/Set the Fast Forward Speed Table
		 * @note  thread-synch'd
		 * Return the currently-scaled value.
		 */
		protected SpeedTableEntry[] FastForwardSpeedTable {
			get { lock (internalLock) { return fastForwardTable; } }
			set { lock (internalLock) { fastForwardTable = value; } }
		}

		/** Get/Set the Rewind Speed Table
		 * @note  thread-synch'd
		 * Return the currently-scaled value.
		 */
		protected SpeedTableEntry[] RewindSpeedTable {
			get { lock (internalLock) { return rewindTable; } }
			set { lock (internalLock) { rewindTable = value; } }
		}

		/** Get/Set Track Skip Reverse Threshold
		 * @note  thread-synch'd
		 * This is the number of milliseconds from the beginning of a track needed to
		 * enable TrackSkipReverse to seek to the beginning of the track instead of to
		 * the previous track.
		 */
		protected int TrackSkipReverseThresholdInMs {
			get { lock (internalLock) { return trackSkipReverseThresholdInMs; } }
			set { lock (internalLock) { trackSkipReverseThresholdInMs = value; } }
		}

		/** Get/Set Replay
		 * @note  thread-synch'd
		 * Replay Time (in milliseconds)
		 */
		protected int ReplayTimeInMs {
			get { lock (internalLock) { return replayTimeInMs; } }
			set { lock (internalLock) { replayTimeInMs = value; } }
		}
#endregion
#region Public Properties
		/** Get/Set Shuffle Media
		 * @note  thread-synch'd, includes pending changes
		 * Shuffle media based on iterator options
		 */
		public virtual bool ShuffleMedia {
			get {
				lock (internalLock) {
					return shuffleMedia;
				}
			}
			set {
				lock (conductorLock) {
					// Lock order is conductorLock, then a wait for pending player changes, then
					// internalLock for the field update.
					bool sendingCommandToPlayer = false;
					ZShuffleMode sMode = ZShuffleMode.Unshuffle;
					SynchronizeWithPendingChanges();
					lock (internalLock) {
						if (shuffleMedia != value) {
							shuffleMedia = value;
							// The new value is persisted immediately, so it survives a restart.
							ZRegistry.Instance.SetBoolean(regkeyShuffleMedia, shuffleMedia);
							if (options != null && options.AllowShuffling) {
								sendingCommandToPlayer = true;
								if (shuffleMedia)
									sMode = ZShuffleMode.ShuffleAfter;
							}
						}
					}
					// The event is posted even when the value did not change.
					ZMediaConductorShuffleRepeatEvent.PostEvent(shuffleMedia, repeatMedia);
					if (sendingCommandToPlayer) {
						// The player is told only when the current options allow shuffling.
						// Otherwise the flag applies at the next PlayMedia.
						pendingSyncState = player.Shuffle(sMode);
					}
				}
			}
		}

		/** Get/Set Repeat Media
		 * @note  thread-synch'd, includes pending changes
		 * Repeat media based on iterator options
		 */
		public virtual bool RepeatMedia {
			get {
				lock (internalLock) {
					return repeatMedia;
				}
			}
			set {
				// Repeat only takes conductorLock-free effect here. It is read later by
				// RestartPlayback and StateExaminer, and it is not sent to the player.
				lock (internalLock) {
					repeatMedia = value;
					ZRegistry.Instance.SetBoolean(regkeyRepeatMedia, repeatMedia);
					ZMediaConductorShuffleRepeatEvent.PostEvent(shuffleMedia, repeatMedia);
				}
			}
		}

		/** Default Media Conductor Play Options
		 * Default playback options of the media conductor.
		 */
		public ZMediaConductorOptions DefaultMediaConductorOptions
		{
			get
			{
				return defaultMediaConductorOptions;
			}
			set 
			{ 
				defaultMediaConductorOptions = value;
			}
		}		

		/** Get/Set AutoAdvanceOnZMediaObjectBoundary
		 * @note  not thread-synch'd
		 * If enabled, playback will automatically advace at the end of an ZMediaObject.
		 * This setting can be ignored by implementations of the ZMediaPlayer
		 */
		public virtual bool AutoAdvanceOnZMediaObjectBoundary {
			get {
				return player.AutoAdvanceOnZMediaObjectBoundary;
			}
			set {
				player.AutoAdvanceOnZMediaObjectBoundary = value;
			}
		}

		/** Get/Set UseFastSeek
		 * @note  thread-synch'd
		 * Enable Fast Seek when calling TrackSkipForward/Reverse.
		 * This describes an implementation of the above methods where intermediate media
		 * objects are skipped when called over and over again (user repeatedly presses forward.)
		 * Media objects are skipped in the Stop state, with a kick to play after a delay.
		 */
		public virtual bool UseFastSeek {
			get {
				lock (conductorLock) {
					return fastSeekEnabled;
				}
			}
			set {
				lock (conductorLock) {
					fastSeekEnabled = value;
				}
			}
		}

		/** Gets last tunedChannel
		 * Upon event dispatch of this published object, this is the tune state.
		 */
		public ZChannel LastChannelPlayed {
			get {
				lock (internalLock) {
					if (lastChannelPlayed != null) {
						return lastChannelPlayed;
					}
				}
				// If there is no cached channel, it is rebuilt from the persisted service URI and
				// then cached. It returns null if there is no key or the URI cannot be resolved.
				ZAP.Core.ZString lastChannelPlayedServiceUri = ZRegistry.Instance.Get(sLastChannelPlayed, null);
				if (lastChannelPlayedServiceUri != null) {
					ZChannel lastChannelPlayedZChannel = ZChannel.ChannelFromServiceURI(lastChannelPlayedServiceUri);
					if (lastChannelPlayedZChannel != null) {
						lock (internalLock) {
							lastChannelPlayed = lastChannelPlayedZChannel;
							return lastChannelPlayed;
						}
					}
				}
				return null;
			}
		}

		public ZMediaConductorState State {
			get { lock (internalLock) { return lastState; } }
		}

		public IZRecordingManager RecordingManager {
			get { lock (internalLock) { return recordingMgr; } }
		}

		protected IZRecordingManagerInternal RecordingManagerInternal {
			get { lock (internalLock) { return recordingMgrInternal; } }
		}
#endregion
#region Static Properties

		public static ZMediaConductorModel Instance {
			get { return instance; }
		}
#endregion
#region Events
		/** A delegate to receive ZMediaPlayerState change notifications. The state
		 * received is a clone of the player state.
		 */
		public event StateChangeDelegate OnStateChange {
			add { ZMediaConductorProxy proxy = ZMediaConductorProxy.MyProxy; proxy.AddDelegate(value); }
			remove { ZMediaConductorProxy proxy = ZMediaConductorProxy.MyProxy; proxy.RemoveDelegate(value); }
		}

		/** A delegate to receive API invocation notifications.
		 * Useful for user zapping to other channels.
		 */
		public event UserActionDelegate OnUserAction {
			add { ZMediaConductorProxy proxy = ZMediaConductorProxy.MyProxy; proxy.AddUADelegate(value); }
			remove { ZMediaConductorProxy proxy = ZMediaConductorProxy.MyProxy; proxy.RemoveUADelegate(value); }
		}

		public event ShuffleRepeatDelegate OnShuffleRepeat {
			add { ZMediaConductorProxy proxy = ZMediaConductorProxy.MyProxy; proxy.AddShuffleRepeatDelegate(value); }
			remove { ZMediaConductorProxy proxy = ZMediaConductorProxy.MyProxy; proxy.RemoveShuffleRepeatDelegate(value); }
		}
#endregion
#region Public Methods	//////////////////////////////////////////////////////
#region Playback Interface
		public int Play() {
			return Play(null);
		}

		/** Play Method
		 *
		 * This method allows the media controller to operate from a paused or stop state
		 * on current media.
		 */
		public virtual int Play(UserActionDelegate callback)
		{
			// Every public command runs under conductorLock, which is also handed to the recording
			// manager. Nested locks are always taken as conductorLock then internalLock, never the
			// other way round.
			lock (conductorLock)
			{
				ZMediaConductorUserActionEvent.PostEvent(UserAction.Play, true);
				SynchronizeWithPendingChanges();
				ZMediaConductorState zmcs = State;
				ZMediaPlayerState pState = zmcs.PlayerState;
				if (callback != null) {
					UserActionData data = new UserActionData(UserAction.Play);
					callback(data);
				}
				// A Play at the end restarts (or repeats) the list. A Play from FF or Rew is
				// re-seeked at the current position at normal speed.
				if ((pState.WhatChanged & ZMediaPlayerState.ChangedFlags.AtEnd) == ZMediaPlayerState.ChangedFlags.AtEnd)
					pendingSyncState = RestartPlayback(zmcs);
				else if (pState.PlayMode == ZMediaPlayer.PlayMode.FastForward || pState.PlayMode == ZMediaPlayer.PlayMode.Reverse)
				{
					pendingSyncState = player.PlayConfig(ZAP.MediaPlayer.ZMediaPlayer.PlayMode.Play, ZMediaPlayer.ScalingRatioMultiplier,
						              pState.MediaIter, pState.MediaPositionInMs, SeekOrigin.Begin, ZMediaPlayer.OffsetType.Media);
				}
				else
					pendingSyncState = player.PlayConfig(ZAP.MediaPlayer.ZMediaPlayer.PlayMode.Play);
				return pendingSyncState;
			}
		}

		/** Stop Method
		 *
		 * This method forces playback to stop, even if already stopped or paused.
		 */
		public virtual int StopMedia()
		{
			lock (conductorLock)
			{
				ZMediaConductorUserActionEvent.PostEvent(UserAction.Stop, true);
				pendingSyncState = player.PlayConfig(ZAP.MediaPlayer.ZMediaPlayer.PlayMode.Stop);
				return pendingSyncState;
			}
		}

		/** Pause Toggle Method
		 *
		 * This method allows the media controller to pause or play without having to query the state
		 */
		public virtual int PauseToggle()
		{
			lock (conductorLock)
			{
				bool playMode = true;
				SynchronizeWithPendingChanges();
				lock (internalLock) 
				{
					// Stop and Pause both count as "not playing", so the toggle plays.
					playMode = (playerState.PlayMode == ZMediaPlayer.PlayMode.Pause || playerState.PlayMode == ZMediaPlayer.PlayMode.Stop);
				}
				if (playMode)
					return Play();
				else
					return Pause();
			}
		}

		/** Pause Method
		 *
		 * This method allows the media controller to pause from play or from a stopped state
		 * from the current media.
		 */
		public virtual int Pause()
		{
			lock (conductorLock)
			{
				ZMediaConductorUserActionEvent.PostEvent(UserAction.Pause, true);
				pendingSyncState = player.PlayConfig(ZAP.MediaPlayer.ZMediaPlayer.PlayMode.Pause);
				
				return pendingSyncState;
			}
		}

		/** Internal method to actually call FFRew
		 * Fast forward and reverse differ only by table used and mode set
		 */
		private int FFRewInternal(ZMediaPlayer.PlayMode mode, ZMediaPlayerState pState, SpeedTableEntry[] table)
		{
			if (table == null || table.Length == 0)
				throw new ZMediaPlayerException(ZResultCode.NOTIMPL, "ZMediaConductor.FFRewInternal - Empty or null FF/Rew table");

			// Get first/default entry in the mediaRate array
			int mediaDurationInMs		= pState.MediaObject.Duration;
			SpeedTableEntry selectedEntry	= table[0];
			int currentSpeedX256		= pState.ScalingRatioX256;
			if (mode == pState.PlayMode)
			{
				// ONLY allow speed to go up
				foreach(SpeedTableEntry entry in table)
				{	// Speed array Min Bitrate must be in descending order
					if (mediaDurationInMs >= entry.minMediaDuration)
					{
						selectedEntry = entry;
						if (selectedEntry.speedX256 <= currentSpeedX256)
							continue;
					}
					break; 
				}
			}
			// The player is only reconfigured when the mode or speed actually changes. Otherwise
			// the previous pendingSyncState is returned unchanged.
			if (mode != pState.PlayMode || currentSpeedX256 != selectedEntry.speedX256)
				pendingSyncState = player.PlayConfig(mode, selectedEntry.speedX256, pState.MediaPositionInMs, SeekOrigin.Begin, ZMediaPlayer.OffsetType.Media);
			// Else current speed is already video speed!
			return pendingSyncState;
		}

		public int FastForward () {
			return FastForward (null);
		}

		/** FastForward Method
		 *
		 * This method allows the media controller to operate in fast forward mode from the current
		 * media.
		 */
		public virtual int FastForward(UserActionDelegate callback)
		{
			lock (conductorLock)
			{
				SynchronizeWithPendingChanges();
				ZMediaPlayerState pState = State.PlayerState;
				ZMediaObject mObj = pState.MediaObject;
				if (mObj == null)
					throw new ZMediaPlayerException(ZResultCode.NOTINITIALIZED, "ZMediaConductor.FastForward - No media");

				// When the permission is missing, the action is skipped silently, but the event
				// still reports it, with Ok false.
				bool usbOk = (mObj.Permissions & (ZMediaPermission.CanFastForward)) == (ZMediaPermission.CanFastForward);
				if (usbOk)
				{
					if (callback != null) {
						UserActionData data = new UserActionData(UserAction.FastForward);
						callback(data);
					}
					FFRewInternal(ZMediaPlayer.PlayMode.FastForward, pState, FastForwardSpeedTable);
				}
				ZMediaConductorUserActionEvent.PostEvent(UserAction.FastForward, usbOk);

				return pendingSyncState;
			}
		}

		public int Rewind () {
			return Rewind (null);
		}
		/** Rewind Method
		 *
		 * This method allows the media controller to operate in rewind mode from the current
		 * media.
		 */
		public virtual int Rewind( UserActionDelegate callback)
		{
			lock (conductorLock)
			{
				SynchronizeWithPendingChanges();
				ZMediaPlayerState pState = State.PlayerState;
				ZMediaObject mObj = pState.MediaObject;
				if (mObj == null)
					throw new ZMediaPlayerException(ZResultCode.NOTINITIALIZED, "ZMediaConductor.Rewind - No media");

				bool usbOk = (mObj.Permissions & (ZMediaPermission.CanRewind)) == (ZMediaPermission.CanRewind);
				if (usbOk)
				{
					if (callback != null) {
						UserActionData data = new UserActionData(UserAction.Reverse);
						callback(data);
					}
					FFRewInternal(ZMediaPlayer.PlayMode.Reverse, pState, RewindSpeedTable);
				}
				ZMediaConductorUserActionEvent.PostEvent(UserAction.Reverse, usbOk);

				return pendingSyncState;
			}
		}
		/** Called when the fast seek timer expires
		 * This is the object-method that tells the worker object function to be called on a thread from ZThreadPool
		 */
		private void FastSeekTimerDelegate (ZTimer timer, long time) {
			FastSeekPlayKicker();
		}
		/** Play kicker
		 * Called in response to the fastSeekTimer expiring
		 */
		private void FastSeekPlayKicker() {
			lock (conductorLock) {
				if (fastSeekTimer != null) {
					fastSeekTimer.Cancel();
				}
				// fastSeekSyncState > 0 means a fast-seek Stop is waiting for its Play kick. Each
				// further skip moves fastSeekKickTime forward, so the timer is re-armed for the
				// remaining time instead of playing.
				if (fastSeekSyncState > 0) {
					TimeSpan span = fastSeekKickTime.Subtract(DateTime.Now);
					// Example: a kick time 120 ms in the future gives 1,200,000 ticks / 10,000 =
					// 120 ms. A time in the past gives a value of zero or less, and the kick is
					// due.
					int msUntilKick = (int) (span.Ticks / TimeSpan.TicksPerMillisecond);
					if (msUntilKick > 0) {
						fastSeekTimer.Reset(msUntilKick);
					}
					else if (pendingSyncState == fastSeekSyncState) {
						pendingSyncState = player.PlayConfig(ZMediaPlayer.PlayMode.Play);
					}
				}
			}
		}

		public virtual int TrackSkipForward() {
			lock (conductorLock) {
				SynchronizeWithPendingChanges();
				ZMediaConductorState zmcs = State;
				// A pending fast seek counts as "playing". The skip that follows therefore lands
				// in Play, even though the player is currently in Stop. Clearing fastSeekSyncState
				// here cancels the earlier kick.
				bool nowSkipping = fastSeekSyncState > 0;
				fastSeekSyncState = 0;
				if (zmcs.PlayerState.MediaIter == null)
					throw new ZMediaPlayerException(ZResultCode.NOTINITIALIZED, "ZMediaConductor.TrackSkipForward - No media (1)");
				// A clone is moved, so the player's own iterator stays where it is if the skip is
				// refused.
				ZNestedListIter iter = zmcs.PlayerState.MediaIter.Clone();
				ZMediaPlayer.PlayMode playMode = ZMediaPlayer.PlayMode.Play;
				if (!nowSkipping && (zmcs.PlayerState.PlayMode == ZMediaPlayer.PlayMode.Pause || zmcs.PlayerState.PlayMode == ZMediaPlayer.PlayMode.Stop || zmcs.PlayerState.PlayMode == ZMediaPlayer.PlayMode.NOP))
					playMode = zmcs.PlayerState.PlayMode;
				ZMediaObject mObj = iter.Current as ZMediaObject;
				if (mObj == null)
					throw new ZMediaPlayerException(ZResultCode.NOTINITIALIZED, "ZMediaConductor.TrackSkipForward - No media (2)");
				bool skippable = (mObj.Permissions & (ZMediaPermission.CanSkipForward)) == (ZMediaPermission.CanSkipForward);
				if (!skippable) {
					// The fast seek left the player stopped. Play is restored before refusing, so
					// the user is not left in Stop.
					if (nowSkipping)
						pendingSyncState = player.PlayConfig(ZMediaPlayer.PlayMode.Play);
					ZMediaConductorUserActionEvent.PostEvent(UserAction.TrackSkipForward, false);
					return pendingSyncState;
				}
				bool seekOk = iter.Seek (1);
				if (!seekOk) {
					// Past the last item: with repeat allowed, playback restarts from the top.
					// Otherwise the player seeks to the end of the current media, and the action
					// is reported as refused.
					if (repeatMedia && zmcs.Options != null && zmcs.Options.AllowRepeating) {
						pendingSyncState = RestartPlayback(zmcs);
						ZMediaConductorUserActionEvent.PostEvent(UserAction.TrackSkipForward, true);
					}
					else {
						pendingSyncState = player.PlayConfig(ZMediaPlayer.PlayMode.Play, ZMediaPlayer.ScalingRatioMultiplier, null, 0, SeekOrigin.End, ZMediaPlayer.OffsetType.Media);
						ZMediaConductorUserActionEvent.PostEvent(UserAction.TrackSkipForward, false);
					}
					return pendingSyncState;
				}
				mObj = iter.Current as ZMediaObject;
				if (mObj == null)
					throw new ZMediaPlayerException(ZResultCode.NOTINITIALIZED, "ZMediaConductor.TrackSkipForward - No media (3)");
				bool seekable = (mObj.Permissions & (ZMediaPermission.CanSkipTo)) == (ZMediaPermission.CanSkipTo);
				if (!seekable) {
					// Restore origin media mode.
					if (nowSkipping)
						pendingSyncState = player.PlayConfig(ZMediaPlayer.PlayMode.Play);
					ZMediaConductorUserActionEvent.PostEvent(UserAction.TrackSkipForward, false);
					return pendingSyncState;
				}
				// Fast seek lands in Stop at the target, then the timer posts Play after
				// fastSeekKickDelay (250 ms). Repeated presses therefore skip through items
				// without starting each one. The relay lock keeps the player's state relay from
				// seeing the Stop before fastSeekSyncState is recorded.
				if (fastSeekEnabled && playMode == ZMediaPlayer.PlayMode.Play) {
					lock (player.PlayerConductorRelayLock) {
						pendingSyncState = player.PlayConfig(ZMediaPlayer.PlayMode.Stop, ZMediaPlayer.ScalingRatioMultiplier, iter, 0, SeekOrigin.Begin, ZMediaPlayer.OffsetType.Media);
						fastSeekSyncState = pendingSyncState;
					}
					fastSeekKickTime = DateTime.Now.Add(fastSeekKickDelay);
					ZMediaConductorFastSeekEvent.PostEvent();
				}
				else {
					pendingSyncState = player.PlayConfig(playMode, ZMediaPlayer.ScalingRatioMultiplier, iter, 0, SeekOrigin.Begin, ZMediaPlayer.OffsetType.Media);
				}
				ZMediaConductorUserActionEvent.PostEvent(UserAction.TrackSkipForward, true);
				return pendingSyncState;
			}
		}

		public virtual int TrackSkipReverse() {
			lock (conductorLock) {
				// Unlike TrackSkipForward, the pending fast seek is cleared before waiting for
				// pending changes.
				bool nowSkipping = fastSeekSyncState > 0;
				fastSeekSyncState = 0;
				SynchronizeWithPendingChanges();
				ZMediaConductorState zmcs = State;
				// This iterator is the one in the player's state. A clone of it is seeked, so the
				// player's own iterator stays where it is if the skip is refused.
				ZNestedListIter originalIter = zmcs.PlayerState.MediaIter;
				if (originalIter == null)
					throw new ZMediaPlayerException(ZResultCode.NOTINITIALIZED, "ZMediaConductor.TrackSkipReverse - No media (1)");
				ZMediaPlayer.PlayMode playMode = ZMediaPlayer.PlayMode.Play;
				if (!nowSkipping && (zmcs.PlayerState.PlayMode == ZMediaPlayer.PlayMode.Pause || zmcs.PlayerState.PlayMode == ZMediaPlayer.PlayMode.Stop || zmcs.PlayerState.PlayMode == ZMediaPlayer.PlayMode.NOP))
					playMode = zmcs.PlayerState.PlayMode;
				ZMediaObject mObj = originalIter.Current as ZMediaObject;
				if (mObj == null)
					throw new ZMediaPlayerException(ZResultCode.NOTINITIALIZED, "ZMediaConductor.TrackSkipReverse - No media (2)");
				bool rewindable = (mObj.Permissions & (ZMediaPermission.CanRewind)) == (ZMediaPermission.CanRewind);
				// At or past the threshold, the skip restarts the current track instead of going
				// to the previous one. With a threshold of 3000 and a position of 4500, the track
				// restarts from 0.
				bool beyondThreshold = zmcs.PlayerState.MediaPositionInMs >= TrackSkipReverseThresholdInMs;
				if (rewindable && beyondThreshold) {
					//Restore origin media mode
					pendingSyncState = TrackSkipReverseInternal(playMode, null);
					ZMediaConductorUserActionEvent.PostEvent(UserAction.TrackSkipReverse, true);
					return pendingSyncState;
				}
				bool skippable = (mObj.Permissions & (ZMediaPermission.CanSkipBack)) == (ZMediaPermission.CanSkipBack);
				// If skipping back is not allowed, the action falls back to restarting the current
				// track, and only when rewinding is allowed. The event reports which of the two
				// happened.
				if (!skippable) {
					if (rewindable) {
						//Restore origin media mode
						pendingSyncState = TrackSkipReverseInternal(playMode, null);
					}
					ZMediaConductorUserActionEvent.PostEvent(UserAction.TrackSkipReverse, rewindable);
					return pendingSyncState;
				}
				originalIter = originalIter.Clone();
				bool seekOk = originalIter.Seek(-1);
				if (seekOk) {
					ZMediaObject mediaObject = originalIter.Current as ZMediaObject;
					if (mediaObject == null)
						throw new ZMediaPlayerException(ZResultCode.NOTINITIALIZED, "ZMediaConductor.TrackSkipReverse - No media (3)");
					bool seekable = (mediaObject.Permissions & (ZMediaPermission.CanSkipTo)) == (ZMediaPermission.CanSkipTo);
					if (!seekable) {
						if (rewindable) {
							//Restore origin media mode
							pendingSyncState = TrackSkipReverseInternal(playMode, null);
							ZMediaConductorUserActionEvent.PostEvent(UserAction.TrackSkipReverse, true);
							return pendingSyncState;
						}
						else
							seekOk = false;	// NOOP
					}
				}
				if (!seekOk) {
					if (rewindable) {
						//Restore origin media mode
						pendingSyncState = TrackSkipReverseInternal(playMode, null);
					}
					ZMediaConductorUserActionEvent.PostEvent(UserAction.TrackSkipReverse, rewindable);
					return pendingSyncState;
				}
				if (seekOk && fastSeekEnabled && playMode == ZMediaPlayer.PlayMode.Play) {
					lock (player.PlayerConductorRelayLock) {
						pendingSyncState = TrackSkipReverseInternal(ZMediaPlayer.PlayMode.Stop, originalIter);
						fastSeekSyncState = pendingSyncState;
					}
					fastSeekKickTime = DateTime.Now.Add(fastSeekKickDelay);
					ZMediaConductorFastSeekEvent.PostEvent();
				}
				else
					pendingSyncState = TrackSkipReverseInternal(playMode, originalIter);
				ZMediaConductorUserActionEvent.PostEvent(UserAction.TrackSkipReverse, true);
				return pendingSyncState;
			}
		}
		/** Next media "object" operation
		 *
		 * This function is designed so it can be overriden in a derived class
		 *
		 * We control the playMode of where we skip to (bypasses all transitional states)
		 *
		 * ASSUMED: Caller has confirmed we can move to prev media object (skip to and bypass checks)
		 */
		protected virtual int TrackSkipReverseInternal(ZMediaPlayer.PlayMode modeAfterSkip, ZNestedListIter iter) {
			// A null iter keeps the current media, and the seek goes to offset 0 of it. A non-null
			// iter changes to that item.
			pendingSyncState = player.PlayConfig(modeAfterSkip, ZMediaPlayer.ScalingRatioMultiplier, iter, 0, SeekOrigin.Begin, ZMediaPlayer.OffsetType.Media);
			return pendingSyncState;
		}
		/** SeekByTime method
		 *
		 * Seek by time within the media. 
		 */
		private int SeekByTime (int milliseconds) {
			SynchronizeWithPendingChanges();
			ZNestedListIter currentIter = null;
			lock (internalLock) {
				currentIter = playerState.MediaIter;
			}
			// This check reads playerState outside internalLock. The value sent to the player is
			// the copy taken under the lock.
			if (playerState.MediaIter == null)
				throw new ZMediaPlayerException(ZResultCode.NOTENOUGHDATA, "ZMediaConductor.SeekByTime - No media");
			// The offset is relative to the current position and measured across the list, not
			// just the current media.
			pendingSyncState = player.PlayConfig(ZMediaPlayer.PlayMode.Play, ZMediaPlayer.ScalingRatioMultiplier, currentIter, milliseconds, SeekOrigin.Current, ZMediaPlayer.OffsetType.List);
			
			return pendingSyncState;
		}

		/** Replay Method
		 *
		 * Use ReplayTimeInMs and play from that point backwards
		 */
		public virtual int Replay()
		{
			lock (conductorLock) {
				ZMediaConductorUserActionEvent.PostEvent(UserAction.Replay, true);
				// ReplayTimeInMs is passed as a negative offset from the current position.
				return SeekByTime(-ReplayTimeInMs);
			}
		}

		/** SetDefaults Method
		 *
		 * Convenience method to ensure that the conductor returns to its own "defaults"
		 */
		public virtual void SetDefaults()
		{
			lock (conductorLock)
			{
				// These go through the property setters, so each value is written to the registry
				// and the change event is posted.
				ShuffleMedia = false;
				RepeatMedia = false;
			}
		}
#endregion
#region m
		/** Public method to playback a ZMediaObject */
		public int PlayMedia (ZMediaObject mediaObject) {
			return PlayMedia(mediaObject, 0, null);
		}
		/** Play a media Object
		 *
		 * Play this media object, detecting whether it has a bookmark
		 * and whether the derived class specifies whether it will
		 * actually allow a bookmark.
		 * If no bookmark or not allowing bookmark, start playback
		 * at startingIndex.
		 */
		public virtual int PlayMedia (ZMediaObject mediaObject, int startingIndex, ZMediaConductorOptions playOptions)
		{
			lock (conductorLock) {
				// Reset runs first, so any earlier playback, tune and recording are cleared even
				// if mediaObject turns out to be null and an exception follows.
				Reset();
				if (mediaObject == null)
					throw new ZMediaPlayerException(ZResultCode.NOTENOUGHDATA, "ZMediaConductor.PlayMedia - No mediaObject");
				ZMediaList	mediaList = null;
				// A single object is wrapped in a one-item list, so the player always receives a
				// list iterator.
				if (mediaObject.IsCollection)
					mediaList = mediaObject.List;
				else {
					mediaList = new ZMediaList();
					mediaList.Add(mediaObject);
				}
				ZMediaListIterator	iter = mediaList.NewIterator();
				if (startingIndex > 0)
					iter.Seek(startingIndex, SeekOrigin.Begin);
				if (playOptions == null)
					playOptions = new ZMediaConductorOptions();
				int startingBookmarkInMs = 0;
				int mediaBookmarkInMs = mediaObject.Bookmark;
				// A bookmark is only used if more than BookmarkEndThresholdInMs (20000) would
				// remain. Example: duration 600000 with a bookmark of 590000 leaves 10000, so
				// playback starts at 0. A bookmark of 300000 resumes at 300000.
				if ((mediaObject.Duration - mediaBookmarkInMs) > BookmarkEndThresholdInMs)
					startingBookmarkInMs = mediaBookmarkInMs;
				SynchronizeWithPendingChanges();
				lock (internalLock) {
					originator = mediaObject;
				}
				// This is a list offset from the beginning. When startingIndex > 0 together with a
				// bookmark, the bookmark is measured from the start of the list, not from the
				// start of the item at startingIndex.
				return PlayMediaInternal(iter, playOptions, startingBookmarkInMs, SeekOrigin.Begin, ZMediaPlayer.OffsetType.List);
			}
		}
		/** Public method to playback a ZMediaObject */
		public int PlayMedia (ZMediaListIterator iter) {
			return PlayMedia(iter, null);
		}
		/** Play of an iterator
		 *
		 * Determine if media object at the iterator contains a bookmark
		 * and if we can start playback at that bookmark. If so, increment
		 * the iterator by the bookmark and then play back as usual.
		 */
		public virtual int PlayMedia (ZMediaListIterator iter, ZMediaConductorOptions playOptions)
		{
			lock (conductorLock) {
				Reset();
				if (iter == null)
					throw new ZMediaPlayerException(ZResultCode.NOTENOUGHDATA, "ZMediaConductor.PlayMedia - No media");
				if (playOptions == null)
					playOptions = new ZMediaConductorOptions();
				int offsetInMs = 0;
				ZMediaObject mObj = iter.Current as ZMediaObject;
				if (mObj != null) {
					int bookmark = mObj.Bookmark;
					if ((mObj.Duration - bookmark) > BookmarkEndThresholdInMs)
						offsetInMs = bookmark;
				}
				SynchronizeWithPendingChanges();
				if (offsetInMs > 0) {
					// The bookmark is converted into a list offset by adding the item's start time
					// in the list. Example: TimeIndex 180000 with a bookmark of 45000 gives a list
					// offset of 225000.
					offsetInMs += iter.TimeIndex;
					return PlayMediaInternal(iter, playOptions, offsetInMs, SeekOrigin.Begin, ZMediaPlayer.OffsetType.List);
				}
				// Without a bookmark, playback starts at the iterator's current position (an
				// offset of 0 from Current).
				return PlayMediaInternal(iter, playOptions, offsetInMs);
			}
		}
		/** Internal, relative seek */
		protected virtual int PlayMediaInternal (ZMediaListIterator iter, ZMediaConductorOptions playOptions, int offsetInMs) {
			return PlayMediaInternal (iter, playOptions, offsetInMs, SeekOrigin.Current, ZMediaPlayer.OffsetType.Media);
		}
		/** Void method to playback a media object with bookmark control
		 */
		protected virtual int PlayMediaInternal (ZMediaListIterator iter, ZMediaConductorOptions playOptions, int offsetInMs, SeekOrigin offsetOrigin, ZMediaPlayer.OffsetType offsetType)
		{
			ZNestedListIter nIter = new ZNestedListIter(iter);
			// Shuffling is done here when the options request it (the whole list, from a new first
			// item), or allow it and the user turned shuffle on (the current item is moved to the
			// front, so the selected item still plays first).
			if (playOptions.Shuffle || (playOptions.AllowShuffling && shuffleMedia))
				nIter.Shuffle(playOptions.Shuffle ? ZShuffleMode.ShuffleAndRewind : ZShuffleMode.ShuffleAllAndCurrentToStart);
			lock (internalLock) {
				this.options = playOptions;
			}
			pendingSyncState = player.PlayConfig(ZMediaPlayer.PlayMode.Play, ZMediaPlayer.ScalingRatioMultiplier, nIter, offsetInMs, offsetOrigin, offsetType);
			return pendingSyncState;
		}
		/** RecManagerTuneCheck
		 *
		 * Determine the channel that is "tuned" by this conductor
		 */
		protected virtual ZChannel RecMgrTuneCheck () {
			lock (conductorLock) {
				lock (internalLock) {
					if (providerTuneMode == ZTuneMode.PublicTune) {
						return publicProviderState.Channel;
					}
					else if (providerTuneMode == ZTuneMode.PrivateTune) {
						return privateProviderState.Channel;
					}
					else
						return null;
				}
			}
		}
		/** RecManagerTune 
		 * If given a null channel, determine the current tune state, else retune to the newly given channel
		 */
		protected virtual ZMediaListIterator RecMgrTune (ZChannel chan) {
			ZMediaConductorOptions opts = null;
			lock (conductorLock) {
				lock (internalLock) {
					// The recording manager asks for a channel that is already tuned, so the
					// existing list is reused with no retune.
					if (providerTuneMode == ZTuneMode.PublicTune && chan == publicProviderState.Channel) {
						return currentTuneList.NewIterator();
					}
					else if (providerTuneMode == ZTuneMode.PrivateTune && chan == privateProviderState.Channel) {
						return currentTuneList.NewIterator();
					}
					else if (State.ProviderState.MediaProvider == null) {
						providerTuneMode = ZTuneMode.PrivateTune;
						if (options != null)
							opts = options.Clone();
					} else {
						providerTuneMode = ZTuneMode.PublicTune;
						if (DefaultMediaConductorOptions != null)
							opts = DefaultMediaConductorOptions.Clone();
					}
					if (opts == null)
						opts = new ZMediaConductorOptions();
					if (providerTuneMode != ZTuneMode.PublicTune)
						opts.TuneMode = ZTuneMode.PrivateTune;
				}
				// PlayChannel is entered while conductorLock is held. It takes conductorLock
				// again, which Monitor allows on the same thread.
				PlayChannel(chan, opts);
				lock (internalLock) {
					if (currentTuneList != null)
						return currentTuneList.NewIterator();
				}
			}
			return null;
		}
#endregion
#endregion
#region MediaProvider Methods
		/** Tune and Play API Method 
		 * 
		 * Provide a way for the app to get around the playback requirement, while
		 * still queueing all the events properly rather than allowing provider
		 * object sharing
		 */
		private void TuneAndPlay(ZChannel channel, ZMediaConductorOptions playOptions) {
			ZMediaProvider mp = channel.MediaProvider;
			if (mp == null) {
				PulseTuneSync();
				return;
			}
			ZMediaProviderStreamer	streamer = null;
			ZMediaList				tuneList = null;
			lock (internalLock) {
				// Promotion: a channel already tuned privately (for example by the recording
				// manager) and now requested publicly reuses the open streamer and list instead of
				// connecting again.
				if (playOptions.TuneMode == ZTuneMode.PublicTune 
					&& providerTuneMode == ZTuneMode.PrivateTune 
					&& privateProviderState.Channel.Equals(channel) 
					&& privateProviderState.MediaProvider == channel.MediaProvider) {
					publicProviderState = privateProviderState;
					streamer = currentStreamer;
					tuneList = currentTuneList;
				}
				options = playOptions;
				providerTuneMode = options.TuneMode;
			}
			if (streamer == null) {
				// The handler is detached from the old streamer before a new one is opened, so its
				// state updates no longer reach the conductor.
				if (currentStreamer != null)
					currentStreamer.OnStateChange -= mediaProviderStateChangeDelegate;
				streamer = mp.GetStreamer(0);
				streamer.OnStateChange += mediaProviderStateChangeDelegate;
				tuneList = streamer.Connect(channel);
				// If the connection fails, the new streamer's handler is removed and the method
				// returns early. The waiter is pulsed before returning.
				if (tuneList == null) {
					streamer.OnStateChange -= mediaProviderStateChangeDelegate;
					PulseTuneSync();
					return;
				}
			}
			if (playOptions.TuneMode == ZTuneMode.PublicTune) {
				ZMediaListIterator iter = tuneList.NewIterator();
				// Live channels start at the end of the tune list, which is the live point rather
				// than the oldest buffered content.
				iter.Seek(0, SeekOrigin.End);
				ZNestedListIter nIter = new ZNestedListIter(iter);
				lock (internalLock) {
					currentTuneList = tuneList;
					lastChannelPlayed = channel;
					currentStreamer = streamer;
				}
				// The service URI is persisted, so LastChannelPlayed can rebuild the channel after
				// a restart.
				ZRegistry.Instance.Set(sLastChannelPlayed, channel.ServiceURI, true);
				pendingSyncState = player.PlayConfig(ZMediaPlayer.PlayMode.Play, ZMediaPlayer.ScalingRatioMultiplier, nIter, 0, SeekOrigin.End, ZMediaPlayer.OffsetType.Media);
			} else {
				lock (internalLock) {
					currentTuneList = tuneList;
					currentStreamer = streamer;
				}
			}
			// This wakes a PlayChannelInternal call on another context that is blocked in
			// tuneSync.Wait.
			PulseTuneSync();
		}

		private void PulseTuneSync() {
			tuneSync.Enter();
			tuneSync.Pulse();
			tuneSync.Exit();
		}

		/** GetTuneModeFromOptions
		 *
		 * This method allows implementations of this method to determine tune mode based only on ZMediaConductorOptions
		 */
		protected ZTuneMode GetTuneModeFromOptions (ZMediaConductorOptions playOptions) {
			if (playOptions != null)
				return playOptions.TuneMode;
			// With no options, a tune is treated as public.
			return ZTuneMode.PublicTune;
		}

		internal ZMediaProvider GetCurrentProvider () {
			lock (internalLock) {
				if (providerTuneMode == ZTuneMode.PublicTune)
					return publicProviderState.MediaProvider;
				else if (providerTuneMode == ZTuneMode.PrivateTune)
					return privateProviderState.MediaProvider;
			}
			return null;
		}

		/** Tune a channel */
		public int PlayChannel (ZChannel chan) {
			return PlayChannel(chan, null);
		}

		/** Play a top-level channel
		 *
		 * First check if the channel requires WiFi, then
		 * standardize the play options (shuffle bad for live MediaProvider,
		 * repeat crazy for live MediaProvider.)
		 */
		public virtual int PlayChannel (ZChannel chan, ZMediaConductorOptions playOptions)
		{
			// A null channel means "untune everything", handled as a full Reset.
			if (chan == null)
				return Reset();
			lock (conductorLock)
			{
				ZMediaProvider mp = chan.MediaProvider;
				// Providers that need WiFi ask the network manager to keep the link up for
				// ballPushDuration before the tune.
				if (mp != null && (mp.Properties & ZMediaProperties.NeedWiFi) != 0)
				{
					ZNetworkManager.Instance.RequestMoreSecondsOfWifi(mp.Name, ballPushDuration);
					ZNetworkManager.Instance.Setup();
				}
				if (playOptions == null)
					playOptions = new ZMediaConductorOptions();
				// Live channels never shuffle or repeat, whatever the caller passed.
				playOptions.AllowRepeating = false;
				playOptions.AllowShuffling = false;
				return PlayChannelInternal(chan, true, playOptions);
			}
		}
		
		/** Actually Play the channel
		 */
		protected virtual int PlayChannelInternal(ZChannel chan, bool fromUserRequest, ZMediaConductorOptions playOptions)
		{
			// Public tunes clear everything, including playback. Private tunes clear only provider
			// state, so current playback continues. NoTune also cancels recording but leaves
			// playback alone.
			switch (playOptions.TuneMode) {
			case ZTuneMode.PublicTune:
				Reset();
				break;
			case ZTuneMode.PrivateTune:
				ResetInternal(ResetLevel.MediaProvider);
				break;
			case ZTuneMode.NoTune:
				ResetInternal(ResetLevel.MediaProviderPrivate | ResetLevel.MediaProviderPublic | ResetLevel.Recording);
				break;
			}
			if (chan != null)
			{
				SynchronizeWithPendingChanges();
				playOptions.AllowRepeating = false;
				playOptions.AllowShuffling = false;
				// Streamer work must run on the conductor's own context. Callers from another
				// context post an event and block until TuneAndPlay pulses tuneSync. Entering
				// before posting keeps the pulse from being missed.
				if (ZContext.Context == Context) {
					TuneAndPlay(chan, playOptions);
				} else {
					tuneSync.Enter();
					// Ask streaming thread to do the streamer tune/play, then blocking wait it to return
					ZMediaConductorTuneStreamerEvent.PostEvent(chan, playOptions);
					tuneSync.Wait();
					tuneSync.Exit();
				}
			}
			return pendingSyncState;
		}
#endregion Media Provider
#region Reset
		/** Reset Method
		 *
		 * This method allows the media controller to reset to an initial state without playing.
		 */
		public int Reset()
		{
			lock (conductorLock) 
			{
				return ResetInternal(ResetLevel.System);
			}
		}

		/** Reset Method
		 *
		 * This method allows the media controller to reset to an initial state without playing.
		 */
		protected virtual int ResetInternal(ResetLevel level)
		{
			#region Reset Playback
			if ((level & ResetLevel.Playback) == ResetLevel.Playback) {
				// originator is cleared here outside internalLock, while the other internal fields
				// are cleared under it.
				originator = null;
				pendingSyncState = player.Reset();
			}
			#endregion
			#region Reset Recording
			if ((level & ResetLevel.Recording) == ResetLevel.Recording) {
				// Only the recording currently in progress is cancelled.
				IZRecordingManager recMgr = RecordingManager;
				if (recMgr != null) {
					IZRecording rec = recMgr.CurrentRecording;
					if (rec != null)
						recMgr.CancelRecording(rec, ZRecording_CancelFlags.Default);
				}
			}
			#endregion
			SynchronizeWithPendingChanges();
			lock (internalLock) {
				#region  Reset MediaProvider Public
				// Public is reset before Private (see the region title). Private then overwrites
				// publicProviderState and providerTuneMode when both flags are set, as with
				// System.
				if ((level & ResetLevel.MediaProviderPublic) == ResetLevel.MediaProviderPublic) {
					// No gaurantee the private MP stopped
					publicProviderState = ZMediaProviderState.StateCreator(null, SPTuneStatus.Successful, ZResultCode.OK);
					// Set tune mode based on whether there is a tunedlist
					if (currentTuneList == null)
						providerTuneMode = ZTuneMode.NoTune;
					else
						providerTuneMode = ZTuneMode.PrivateTune;
				}
				#endregion
				#region  Reset MediaProvider Private - Always after Public so MP states are correct
				if ((level & ResetLevel.MediaProviderPrivate) == ResetLevel.MediaProviderPrivate) {
					currentTuneList = null;
					CloseCurrentStreamer();
					privateProviderState = ZMediaProviderState.StateCreator(null, SPTuneStatus.Successful, ZResultCode.OK);
					publicProviderState = privateProviderState;
					providerTuneMode = ZTuneMode.NoTune;
				}
				#endregion
			}
			#region Reset Playback (or else dispatch)
			// Playback resets produce a player state change, which dispatches on its own. Other
			// levels publish the new provider state directly.
			if ((level & ResetLevel.Playback) == ResetLevel.Playback) {
				pendingSyncState = player.Reset();
			}
			else
				DispatchCurrentState();
			#endregion
			return pendingSyncState;
		}
#endregion
#region Player Delegate
		/** StateChange callback from the ZMediaPlayer model
		 */
		private void MediaPlayerStateChange(ZMediaPlayerState pState) {
			// A null state is ignored, and the waiters are not pulsed.
			if (pState != null) {
				lock (internalLock) {
					playerState = pState;
					DispatchCurrentState();
				}
				// This wakes SynchronizeWithPendingChanges, so it can re-check the new
				// StateCounter.
				syncLock.Enter();
				syncLock.Pulse();
				syncLock.Exit();
			}
		}
		/** DispatchCurrentState Method
		 *
		 * This event publishing method is useful inside ZMediaConductor when new state is recorded.
		 */
		protected void DispatchCurrentState()
		{
			lock (internalLock) {
				ZMediaConductorState zmcState = GetStateInternal();
				// StateExaminer sees the previous lastState before it is replaced, and it may
				// rewrite fields of the new state.
				bool publish = StateExaminer(zmcState);
				lastState = zmcState;
				if (publish)
					ZMediaConductorStateEvent.PostEvent(zmcState);
			}
		}
#endregion
#region State
		/** RestartPlayback 
		 */
		protected virtual int RestartPlayback (ZMediaConductorState zmcs) {
			// Both null and missing media are rejected.
			if (zmcs == null || zmcs.PlayerState.MediaIter == null)
				throw new ZMediaPlayerException(ZResultCode.NOTINITIALIZED, "ZMediaConductor.RestartPlayback - No media");
			ZNestedListIter mediaIter = zmcs.PlayerState.MediaIter.Clone();
			SeekOrigin seekOrigin = SeekOrigin.Current;
			ZMediaConductorOptions options = zmcs.Options;
			// With repeat on, the list restarts from the first item, or is reshuffled and rewound.
			// Otherwise the player continues from the current position, which at the end of the
			// list has no effect.
			if (repeatMedia && options.AllowRepeating) {
				if (options.Shuffle || (options.AllowShuffling && shuffleMedia))
					mediaIter.Shuffle(ZShuffleMode.ShuffleAndRewind);
				else
					mediaIter.Reset();
				seekOrigin = SeekOrigin.Begin;
			}
			return player.PlayConfig(ZMediaPlayer.PlayMode.Play, ZMediaPlayer.ScalingRatioMultiplier, mediaIter, 0, seekOrigin, ZMediaPlayer.OffsetType.List);
		}
		/** State machine implementation for state change
		 *
		 * Returns whether publish event should proceed or dispatch current
		 */
		protected virtual bool StateExaminer(ZMediaConductorState zmcState)
		{
			if (zmcState.PlayerState.HasModifiedField(ZMediaPlayerState.ChangedFlags.MediaObject)) {
				// Media Log Ended - Player Object Changed
				if (lastState.PlayerState.MediaObject != null && ZLog.LogPreflight(ZLog.ID.PlaybackEnded)) {
					ZLog.Log(ZLog.ID.PlaybackEnded, "Ended");
				}
				// Media Log Started
				if (zmcState.PlayerState.MediaObject != null && ZLog.LogPreflight(ZLog.ID.PlaybackStarted)) {
					ZString mediaType = zmcState.PlayerState.MediaObject.MimeType;
					if (mediaType != null)
						ZLog.Log(ZLog.ID.PlaybackStarted, "Play "+mediaType.ToString());
				}
			}
			// needed for fastSeek when passing the end to prevent restarting playback.
			if (fastSeekSyncState >= pendingSyncState && playerState.PlayMode == ZMediaPlayer.PlayMode.Stop && playerState.MediaIter != null) {
				//State behind because TrackSkip was called
				zmcState.PlayerState.ConductorTransfigure("PlayMode", false, 0);
			}
			// A restart triggered by repeat has not yet reached the player. Until StateCounter
			// passes the returned counter, AtEnd is masked so the restart is not triggered again.
			if (repeatMediaTrigger > zmcState.PlayerState.StateCounter) {
				// Playback/seek initiated internally will not process until this state is committed
				zmcState.PlayerState.ConductorTransfigure(ZMediaPlayerState.ChangedFlags.AtEnd.ToString(), false, 0);
			}
			else if((zmcState.PlayerState.WhatChanged & ZMediaPlayerState.ChangedFlags.AtEnd) == ZMediaPlayerState.ChangedFlags.AtEnd
				&& repeatMedia && zmcState.Options != null && zmcState.Options.AllowRepeating
				&& zmcState.PlayerState.AtEnd && zmcState.PlayerState.MediaIter != null) {
				try {
					// Playback/seek initiated internally will not process until this state is committed
					repeatMediaTrigger = RestartPlayback(zmcState);
					zmcState.PlayerState.ConductorTransfigure(ZMediaPlayerState.ChangedFlags.AtEnd.ToString(), false, 0);
				}
				catch (ZMediaPlayerException) {
					player.Reset();
				}
			}
			// A new iterator invalidates the cached writable and preload targets, so they are
			// looked up again once.
			if(zmcState.PlayerState.HasModifiedField(ZMediaPlayerState.ChangedFlags.MediaIter)) {
				m_writableChecked = false;
				m_writableObject = null;
				m_preloadChecked = false;
				m_preloadObject = null;
			}
			// Writability and preload are only examined once at least 5 secs into the content
			if (zmcState.PlayerState.MediaPositionInMs < 5000)
				return true;
			ZNestedListIter iter = zmcState.PlayerState.MediaIter;
			if (iter != null && !iter.Lazy) {
				ZNestedListIter tempIter = null;
				int seekAmount = 0;
				// Precedence Iter = Current, +1
				if (!m_writableChecked) {
					if (tempIter == null)
						tempIter = iter.Clone();
					ZMediaObject mediaObj = tempIter.Current as ZMediaObject;
					if (mediaObj != null && mediaObj.IsOpenForWrite)
						m_writableObject = mediaObj;
					else {
						tempIter.Seek(1);
						seekAmount++;
						mediaObj = tempIter.Current as ZMediaObject;
						if (mediaObj != null && mediaObj.IsOpenForWrite) 
							m_writableObject = mediaObj;
					}
					// Is null state by design of m_writableObject
					m_writableChecked = true;
				}
				if (m_writableObject != null && m_writableObject.NeedWiFi) {
					ZNetworkManager.Instance.RequestMoreSecondsOfWifi(Name, ballPushDuration); // Keep WiFi happy
				}
				if (!m_preloadChecked) {
					bool seekOk = true;
					if (tempIter == null) {
						tempIter = iter.Clone();
						seekOk = tempIter.Seek(1);
					} else {
						// The preload target is the item after the writable candidate position:
						// one past the current item if the current item was taken, otherwise two
						// past it.
						for (int i = 0; i<1 && seekOk != false; i++)
							seekOk = tempIter.Seek(1);
					}
					if (seekOk)
						m_preloadObject = tempIter.Current as ZMediaObject;
					// Is null state by design of m_preloadObject
					m_preloadChecked = true;
				}
				if (m_preloadObject != null && m_preloadObject.PreloadInMs != 0 && zmcState.PlayerState.ExpectedMediaDurationInMs != 0) {
					// Example: expected duration 300000, position 290000 and PreloadInMs 15000
					// gives timeToEnd 10000 <= 15000, so a preload is requested. This repeats on
					// each later state.
					int timeToEnd = zmcState.PlayerState.ExpectedMediaDurationInMs - zmcState.PlayerState.MediaPositionInMs;
					if (timeToEnd <= m_preloadObject.PreloadInMs) {
						if (m_preloadObject.NeedWiFi) {
							ZNetworkManager.Instance.RequestMoreSecondsOfWifi(Name, ballPushDuration);
							ZNetworkManager.Instance.Setup();
						}
						m_preloadObject.Preload();
					}
				}
				if (tempIter != null) {
					tempIter.Dispose();
					tempIter = null;
				}
			}
			return true;
		}

		/** Sychronize With Pending Changes Method
		 *
		 * This method is used to help synchronize the API with the application.
		 */
		protected void SynchronizeWithPendingChanges()
		{
			// Blocks the caller until the player has produced a state whose StateCounter reaches
			// pendingSyncState, the value the last PlayConfig or Reset returned. Without this
			// wait, a command would read a State from before the previous command took effect.
			// syncLock is pulsed by every player, provider or recorder state update, and each
			// wake-up re-checks the counter. If no state ever reaches the counter, this waits
			// forever while holding conductorLock.
			lock(conductorLock)
			{
				syncLock.Enter();
				// Zero or a counter already reached returns at once. With pendingSyncState 42 and
				// StateCounter 40, it waits through the updates for 41 and 42.
				while (State.PlayerState.StateCounter < pendingSyncState)
				{
					syncLock.Wait();
				}
				syncLock.Exit();
			}
		}

		/** GetStateInternal method
		 *
		 * This method will return the current conductor state.  If the
		 * conductor is connected to the internet it will also include the
		 * current stream state.
		 */
		protected virtual ZMediaConductorState GetStateInternal()
		{
			lock (internalLock)
			{
				ZMediaConductorState zmcs = CreateEmptyConductorState();
				ReadStateInternal(zmcs);
				return zmcs;
			}
		}
		
		/** CreatEmptyConductorState method
		 *
		 * Called by GetStateInternal to create an empty ZMediaConductoreState object that
		 * GetConductorStateInternal will then read data into.  This virtual method makes
		 * it possible for derived versions of the conductor to override what underlying state
		 * object is used.  This method must be overridden if the conductor's application
		 * as overwritten the ZMediaConductorState.CreateEmpty() factory method for creating
		 * new ZMediaConductorStates.
		 */
		protected virtual ZMediaConductorState CreateEmptyConductorState()
		{
			return ZMediaConductorState.CreateZMediaConductorState();
		}

		/** ReadStateInternal method
		 *
		 * This method will read the passed objects driver structure and transpose the state it
		 * received from the player and stream into this object.  This method is
		 * virtual so that derivations of this class can overload the method to
		 * read additional application specific information into the state object.
		 * Derived classes should be sure to call their parent class's ReadStateInternal
		 * method at some point during their implementation.
		 */
		protected virtual void ReadStateInternal(ZMediaConductorState zmcState)
		{
			lock (internalLock) {
				zmcState.SetPlayerState(playerState);
				zmcState.SetProviderState(publicProviderState);
				zmcState.SetRecorderState(recorderState);
				zmcState.SetOriginatingMediaObject(originator);
				if (options != null) {
					// Options are locked before they are shared, since the state object keeps the
					// same instance.
					options.Lock();
					zmcState.SetOptions(options);
				}
				if (lastState != null) {
					ZMediaConductorState.ChangedFlags whatChanged = ZMediaConductorState.ChangedFlags.NoFields;
					// Changes are detected by reference (and by Equals for Channel). A new state
					// object with equal content still counts as changed.
					if (zmcState.PlayerState != lastState.PlayerState)
						whatChanged |= ZMediaConductorState.ChangedFlags.PlayerState;
					if (zmcState.ProviderState != lastState.ProviderState)
						whatChanged |= ZMediaConductorState.ChangedFlags.ProviderState;
					if (zmcState.RecorderState != lastState.RecorderState)
						whatChanged |= ZMediaConductorState.ChangedFlags.RecorderState;
					if (zmcState.OriginatingMediaObject != lastState.OriginatingMediaObject)
						whatChanged |= ZMediaConductorState.ChangedFlags.OriginatingMediaObject;
					if (zmcState.Options != lastState.Options)
						whatChanged |= ZMediaConductorState.ChangedFlags.Options;
					if ((zmcState.Channel == null && lastState.Channel != null) ||
						(zmcState.Channel != null && !zmcState.Channel.Equals(lastState.Channel)))
						whatChanged |= ZMediaConductorState.ChangedFlags.Channel;
					if (zmcState.MediaProvider != lastState.MediaProvider)
						whatChanged |= ZMediaConductorState.ChangedFlags.MediaProvider;
					if (zmcState.ChannelStatus != lastState.ChannelStatus)
						whatChanged |= ZMediaConductorState.ChangedFlags.ChannelErrorStatus;
					if (zmcState.ChannelErrorCode != lastState.ChannelErrorCode)
						whatChanged |= ZMediaConductorState.ChangedFlags.ChannelErrorStatus;
					zmcState.SetWhatChanged(whatChanged);
				}
				// The retune flag is reported once and then cleared, so only the next published
				// state carries it.
				if (userRequestedRetune) {
					userRequestedRetune = false;
					zmcState.SetWhatChanged(zmcState.WhatChanged | ZMediaConductorState.ChangedFlags.UserRequestedRetune);
				}
			}
		}
#endregion
#region Event Wrappers

		/** IncrementPlayCount
 		 * @param mediaObj media object whose play count to increment
 		 * @param whenPlayed time the media was played or null
 		 */
		protected void IncrementPlayCount(ZMediaObject mediaObj, DateTime whenPlayed)
		{
			ZMediaConductorIncrementPlayCountEvent.PostEvent(mediaObj, whenPlayed);
		}

		/** IncrementSkipCount
 		 * @param mediaObj media object whose skip count to increment
 		 */
		protected void IncrementSkipCount(ZMediaObject mediaObj)
		{
			ZMediaConductorIncrementSkipCountEvent.PostEvent(mediaObj);
		}

		/** UpdateBookmark
 		 * @param mediaObj media object whose bookmark to update
 		 * @param mediaPositionInMs the media position (aka bookmark) in ms
 		 */
		protected void UpdateBookmark(ZMediaObject mediaObj, int mediaPositionInMs)
		{
			ZMediaConductorUpdateBookmarkEvent.PostEvent(mediaObj, mediaPositionInMs);
		}

		/** RetuneChannel
		 * @param chan
		 * @param options
		 */
		protected void RetuneChannel(ZChannel chan, ZMediaConductorOptions playOptions)
		{
			ZMediaConductorRetuneChannelEvent.PostEvent(chan, playOptions);
		}

		/** SetProviderState
		 * @param cState
		 * @param pState
		 */
		protected void SetProviderState(ZMediaConductorState cState, ZMediaProviderState pState)
		{
			if (cState != null)
				cState.SetProviderState(pState);
		}

		/** CloseCurrentStreamer (Thread-Safe Method)
		 * Send streamer+provider disconnect to threadpool
		 */
		protected virtual void CloseCurrentStreamer()
		{
			lock (internalLock) {
				if (currentStreamer != null) {
					// Disconnect happens at once. Detaching the state handler is posted to the
					// conductor context, so it runs there.
					currentStreamer.Disconnect();
					ZMediaConductorCloseStreamerEvent.PostEvent(currentStreamer);
					currentStreamer = null;
				}
			}
		}

		/** SendUserRequestedRetuneEvent
		 * If a provider is present, override user request false for a user request tune
		 */
		protected void SendUserRequestedRetuneEvent()
		{
			lock (internalLock) {
				userRequestedRetune = true;
				DispatchCurrentState();
			}
			syncLock.Enter();
			syncLock.Pulse();
			syncLock.Exit();
		}
#endregion
#region IZEventHandler
		/** HandleEvent Method
		 *
		 * Through this method ZMediaConductorModel implements the IZEventHandler interface,
		 * which is the primary mechanism for ZAP apps to receive notifications when the media
		 * player's state changes.
		 */
		public bool HandleEvent(ZEvent evt)
		{
			ZMediaConductorFastSeekEvent fastSeekevt = evt as ZMediaConductorFastSeekEvent;
			if (fastSeekevt != null)
			{
				// Fast-seek and retune events are handled on the conductor context. Exceptions are
				// ignored, so one failed kick or retune does not stop event handling.
				try { FastSeekPlayKicker(); }
				catch (ZException) { /** If an exception was thrown, just ignore it */ }
				return true;
			}
		
			#region Retune callback
			ZMediaConductorRetuneChannelEvent retuneChannelEvt = evt as ZMediaConductorRetuneChannelEvent;
			if (retuneChannelEvt != null)
			{
				ZChannel chan = retuneChannelEvt.Channel;
				if (chan != null) {
					try { PlayChannelInternal(chan, false, retuneChannelEvt.Options); }
					catch (ZException) { /** If an exception was thrown, just ignore it */ }
				}
				return true;
			}
			#endregion
			#region Tune Callback
			ZMediaConductorTuneStreamerEvent tuneStreamerEvt = evt as ZMediaConductorTuneStreamerEvent;
			if (tuneStreamerEvt != null) {
				try { TuneAndPlay(tuneStreamerEvt.Channel, tuneStreamerEvt.Options); }
				catch (ZException) {
					/** If an exception was thrown, wake the waiting caller */
					PulseTuneSync();
				}
				return true;
			}
			#endregion
			#region Close Streamer Callback
			ZMediaConductorCloseStreamerEvent closeStreamerEvt = evt as ZMediaConductorCloseStreamerEvent;
			if (closeStreamerEvt != null) {
				// The handler is only removed here, on the context that registered it.
				try { closeStreamerEvt.Streamer.OnStateChange -= mediaProviderStateChangeDelegate; }
				catch (ZException) { /** If an exception was thrown, just ignore it */ }
				return true;
			}
			#endregion
			return false;
		}
#endregion
#region MediaProvider Delegate
		/** StateChange callback from the ZMediaProvider model
		 */
		internal void MediaProviderStateChanged(ZMediaProviderState state) {
			if (state != null) {
				lock (internalLock) {
					// Only a public tune is published. Private tune updates are stored silently
					// and do not wake waiters. In NoTune mode, updates are dropped.
					if (providerTuneMode == ZTuneMode.PublicTune) {
						privateProviderState = state;
						publicProviderState = privateProviderState;
						DispatchCurrentState();
					} else {
						if (providerTuneMode == ZTuneMode.PrivateTune)
							privateProviderState = state;
						return;
					}
				}
				syncLock.Enter();
				syncLock.Pulse();
				syncLock.Exit();
			}
		}
#endregion
#region RecManager Delegate
		/** Register the RecordManager with the ZMediaConductor
		 *
		 * This method will set the record manager object so that it may be
		 * queried for record manager state that is relevant to the
		 * driver.  It will create the media provider upon registering and
		 * notify the front end, which will them "tune" to th edriver channel
		 */
		public void RegisterRecordingManager(
			IZRecordingManager mgr,
			IZRecordingManagerInternal mgrInternal
			) {
			// The old manager's callbacks are detached before the new one is attached. Passing
			// nulls (as Stop does) only detaches them.
			lock (internalLock) {
				if (recordingMgr != null)
					recordingMgr.OnStateChange -= RecordManagerStateChange;
				recordingMgr = mgr;
				if (recordingMgr != null)
					recordingMgr.OnStateChange += RecordManagerStateChange;
				if (recordingMgrInternal != null) {
					recordingMgrInternal.ConductorTuneCheckFunc   -= RecMgrTuneCheck;
					recordingMgrInternal.ConductorTuneFunc        -= RecMgrTune;
					recordingMgrInternal.ConductorForceTransitionFunc -= RecMgrForceTransition;
					recordingMgrInternal.SetConductorLock(null);
				}
				recordingMgrInternal = mgrInternal;
				if (recordingMgrInternal != null) {
					recordingMgrInternal.ConductorTuneCheckFunc   += RecMgrTuneCheck;
					recordingMgrInternal.ConductorTuneFunc        += RecMgrTune;
					recordingMgrInternal.ConductorForceTransitionFunc += RecMgrForceTransition;
					// The recording manager shares conductorLock, so its calls into the conductor
					// are serialized with the public API.
					recordingMgrInternal.SetConductorLock(conductorLock);
				}
			}
		}

		/** RecordManagerStateChange method 
		 *
		 * Notification callback from the record manager when it's state is updated
		 */
		protected virtual void RecordManagerStateChange(IZRecordingState rState) {
			lock(internalLock) {
				recorderState = rState;
				DispatchCurrentState();
			}
			syncLock.Enter();
			syncLock.Pulse();
			syncLock.Exit();
		}
		/** RecMgrForceTransition method
		 *
		 * Request from the record manager to "force" a transition
		 */
		protected virtual ZMediaObject RecMgrForceTransition () {
			lock (conductorLock) {
				ZMediaProviderStreamer	myStreamer = null;
				lock (internalLock) {
					myStreamer = currentStreamer;
				}
				if (myStreamer != null) 
					return myStreamer.ForceTransition();
				return null;
			}
		}
#endregion
#region Persistence
		/** Create a singleton, start dependent applets
		 */
		protected void SetInstance() {
			instance = this;
			new ZMediaConductorDBHelper();
			new ZPauseBufferHelper();
		}

		/** Static method to wait for an instance to be created
		 * WARNING: This method will hang until an instance is created. When used
		 * in conjunction with a media conductor CreateFromV9Database() constructor,
		 * it is compulsory that thread synchronization surrounding the instance
		 * creation be dealt with before the thread (possibly main thread) reaches
		 * this call.
		 */
		protected static void WaitForInstance() {
			// This polls every 10 ms with no timeout. See the warning above.
			while (instance == null)
				Thread.Sleep(10);
		}
		
		protected virtual void ConductorHelperStarted() {
		}

		internal void ConductorHelperStart() {
			ConductorHelperStarted();
		}
#endregion
#region ZApplet Overide Methods

		/** Constructor: hooks the player and provider delegates and creates (without starting) the conductor context */
		protected ZMediaConductorModel(ZString name) {
			player = ZMediaPlayer.Instance;
			mpDele = new ZMediaPlayer.StateChangeDelegate(MediaPlayerStateChange);
			mediaProviderStateChangeDelegate = new ZMediaProviderStreamer.StateChangeDelegate(MediaProviderStateChanged);
			new ZContext(ZAPManager.Instance.RootContext, name, this, ThreadPriority.Normal, null);
		}

		/** Start up the conductor context if it hasn't happened yet */
		protected void StartConductorContext() {
			// Context.WaitForRunning controls whether Start blocks until the context runs.
			Context.Start();
		}

		/** Start up the conductor context if it hasn't happened yet, with an extra argument to control synchronicity */
		protected void StartConductorContext(bool waitForRunning) {
			Context.WaitForRunning = waitForRunning;
			Context.Start();
		}

		/** Start Override */
		public override void Start(params object[] args)
		{
			lock(internalLock)
			{
				// The relay is attached and the player state is seeded before events are
				// registered. The first published state then has a non-null player state and a "no
				// tune" provider state.
				player.PlayerConductorStateRelay += mpDele;
				playerState = player.State;
				privateProviderState = ZMediaProviderState.StateCreator(null, SPTuneStatus.Successful, ZResultCode.OK);	// only "no tune" for known reasons during tune.
				publicProviderState = privateProviderState;
				lastState = GetStateInternal();
				// Shuffle and repeat start as their setters kept them in the registry.
				shuffleMedia = ZRegistry.Instance.GetBoolean(regkeyShuffleMedia);
				repeatMedia = ZRegistry.Instance.GetBoolean(regkeyRepeatMedia);
			}
			ZContext.Context.RegisterEventHandler(this, typeof(ZMediaConductorRetuneChannelEvent));
			ZEventDistributor.Instance.RequestEvent(typeof(ZMediaConductorRetuneChannelEvent));
			ZContext.Context.RegisterEventHandler(this, typeof(ZMediaConductorFastSeekEvent));
			ZEventDistributor.Instance.RequestEvent(typeof(ZMediaConductorFastSeekEvent));
			ZContext.Context.RegisterEventHandler(this, typeof(ZMediaConductorCloseStreamerEvent));
			ZEventDistributor.Instance.RequestEvent(typeof(ZMediaConductorCloseStreamerEvent));
			ZContext.Context.RegisterEventHandler(this, typeof(ZMediaConductorTuneStreamerEvent));
			ZEventDistributor.Instance.RequestEvent(typeof(ZMediaConductorTuneStreamerEvent));
			// The timer is created in Start. FastSeekPlayKicker dereferences it, so fast seek must
			// not be used before Start.
			fastSeekTimer = new ZTimer(new ZString("ZMediaConductor.fastSeekTimer"));
			fastSeekTimer.OnTimerExpire += new ZAP.Core.ZTimer.TimerFiredDelegate(this.FastSeekTimerDelegate);
		}

		/** Stop Override */
		public override void Stop()
		{
			player.PlayerConductorStateRelay -= mpDele;
			RegisterRecordingManager(null, null);
			ZEventDistributor.Instance.UnrequestEvent(typeof(ZMediaConductorRetuneChannelEvent));
			ZContext.Context.UnregisterEventHandler(this, typeof(ZMediaConductorRetuneChannelEvent));
			ZEventDistributor.Instance.UnrequestEvent(typeof(ZMediaConductorFastSeekEvent));
			ZContext.Context.UnregisterEventHandler(this, typeof(ZMediaConductorFastSeekEvent));
			ZEventDistributor.Instance.UnrequestEvent(typeof(ZMediaConductorCloseStreamerEvent));
			ZContext.Context.UnregisterEventHandler(this, typeof(ZMediaConductorCloseStreamerEvent));
			ZEventDistributor.Instance.UnrequestEvent(typeof(ZMediaConductorTuneStreamerEvent));
			ZContext.Context.UnregisterEventHandler(this, typeof(ZMediaConductorTuneStreamerEvent));
		}
#endregion
#region IZEventHandler

		/** GetEvtHdlrName
		 *
		 * In order to comply with the IZEventHandler interface, the ZAdvancedMediaPlayer must
		 * provide a name for this object when registered with ZTriggers.
		 */
		ZAP.Core.ZString ZAP.Core.IZEventHandler.Name {
			get { return Name; }
		}
#endregion
#region Data
		/** Description of SpeedTableEntry Data Structure */
		public class SpeedTableEntry
		{
			/** PlayMode.FF or PlayMode.Reverse Speed */
			public int	speedX256;
			/** Minimum media duration (in ms) to use the entry */
			public int	minMediaDuration;
		}

		// Statics
		/** For Debug */
		public static ZDebugString ZMCDebug = new ZDebugString("ZMediaConductor");	// Debug various state on the fly
		/** Last Tuned Channel Registry key name */
		private static readonly ZString sLastChannelPlayed = new ZString("ZAP.MediaConductor.LastChannelPlayed");
		/** Used Registry key name */
		private static readonly ZString regkeyShuffleMedia = new ZString("ZAP.MediaConductor.ShuffleMedia");
		/** Repeat Registry key name */
		private static readonly ZString regkeyRepeatMedia = new ZString("ZAP.MediaConductor.RepeatMedia");
#endregion
#region Attributes
		/** Default MediaConductorOptions */
		private ZMediaConductorOptions defaultMediaConductorOptions = null;

		// Document
		/** Media bookmark end threshold
		 * The number of milliseconds before the end of a media object that should no longer
		 * be considered "playable"
		 */
		private int BookmarkEndThresholdInMs = 20000;

		/** Ball Push Duration 
		 * The derived application must set this value */
		protected uint ballPushDuration = 0;

		/** Recording Manager data */
		private	IZRecordingManager				recordingMgr;
		private	IZRecordingManagerInternal		recordingMgrInternal;

		/** Instance */
		private static ZMediaConductorModel instance;

		/** ConductorLock
		 * For most things, one lock for the conductor is OK.
		 */
		protected readonly object conductorLock = new object();
		/** internalLock
		 * For internal states like playerState, providerState, streamer and recordingstate,
		 * we need a separate lock so the player state updates do not stomp the main conductor thread. So lock the internals first.
		 */
		protected readonly object internalLock = new object();
		/** Synchronization
		 * Monitor synchronization state
		 */
		private readonly ZMonitor syncLock = new ZMonitor(new ZString("ZMC.ConductorSynchServer"));
		/** This object for the "get rid of" delegate */
		private readonly ZMediaPlayer.StateChangeDelegate mpDele;
		/** Provider Streamer Monitor
		 * At this point, this is all that's needed to get the provider stuff off the UI thread.
		 */
		private readonly ZMediaProviderStreamer.StateChangeDelegate mediaProviderStateChangeDelegate;
		/** What MediaConductorModel sPending should be to synchronize exactly */
		protected int pendingSyncState = 0;
		// Player - Private. Accessed from object or derived object(s) using internalLock
		/** Player that conducts the state and holds the player state */
		protected readonly ZMediaPlayer player;
		/** Player State */
		protected ZMediaPlayerState playerState = null;
		// Tuned Channel + Status Data - Protected. Accessed from object or derived object(s) using internalLock
		/** Channel/tune state that 'wins' the "current channel" battle */
		protected ZTuneMode providerTuneMode = ZTuneMode.NoTune;
		/** Maintain the state of the private channel */
		protected ZMediaProviderState privateProviderState = null;
		/** Maintain the state of the public channel */
		protected ZMediaProviderState publicProviderState = null;
		/** Maintain the mediaList of the public channel */
		protected ZMediaList currentTuneList = null;
		/** Streamer (only use if providerTuneMode == PublicTune) */
		private ZMediaProviderStreamer currentStreamer = null;
		/// <summary>
		/// This is pulsed by TuneAndPlay, and it is waited on by PlayChannelInternal when called
		/// from another context.
		/// </summary>
		private readonly ZMonitor tuneSync = new ZMonitor(new ZString("ZMC.tuneSyncServer"));
		/** Recorder State - Private. Accessed from object or derived object(s) using internalLock */
		private IZRecordingState recorderState = null;
		// More Private Media Data - Accessed from object or derived object(s) using internalLock
		/** Originating ZMediaObject used in PlayMedia */
		protected ZMediaObject originator = null;
		/** Custom ZMediaConductorOptions for each playback */
		protected ZMediaConductorOptions options = null;
		/** Array describing how to fast forward */
		private SpeedTableEntry[] fastForwardTable;
		/** Array describing how to rewind */
		private SpeedTableEntry[] rewindTable;
		/** How far "back" in miliseconds that you can go to get to the beginning of a track and not the end of the previous track. */
		private int trackSkipReverseThresholdInMs;
		/** Fast Seek Enabled */
		private bool fastSeekEnabled = false;
		/** What MediaConductorModel sPending should be if second SetPlayState (for the fast seek) is pending */
		private int fastSeekSyncState = 0;
		/** How long to wait before kicking the play state **/
		private TimeSpan fastSeekKickDelay = TimeSpan.FromMilliseconds(250);
		/** When fast seek will attempt the play kick, if it does not get preempted */
		private DateTime fastSeekKickTime = DateTime.Now;
		/** Timer for any fast seek kick */
		private ZTimer fastSeekTimer = null;
		/** How far "back" in miliseconds that you can  "Replay"  */
		private int replayTimeInMs = 5000;
		/// <summary>
		/// This is the last published state. StateExaminer compares against it, and State returns
		/// it.
		/// </summary>
		private ZMediaConductorState lastState = null;
		// Public
		/** Shuffle properties */
		protected bool shuffleMedia = false;
		/** Repeat properties */
		protected bool repeatMedia = false;
		/** Repeat triggervalue in case GetState() is called by this conductor before the player has updated its state */
		protected int repeatMediaTrigger = 0;
		private ZChannel lastChannelPlayed = null;	// Lock w/internal lock
		private bool m_writableChecked = false;
		private bool m_preloadChecked = false;
		private ZMediaObject m_writableObject = null;
		private ZMediaObject m_preloadObject = null;
		private bool userRequestedRetune = false;
#endregion
	}
}
