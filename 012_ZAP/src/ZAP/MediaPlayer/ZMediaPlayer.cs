/*
 * A singleton player that forwards commands to a native media player and keeps a cached copy of
 * its state. Init, run by the component, constructs the instance, which creates the native player
 * and starts its own context, then resets it. Start subscribes to internal state events, and
 * HandleEvent merges each into the cache and hands a clone to the conductor relay and, wrapped as
 * a proxy event, to the event distributor. Commands and the cache share playerLock, and readers
 * receive clones rather than the cached object.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

using ZAP.Core;
using ZAP.MediaUtils;

namespace ZAP.MediaPlayer{
	public sealed class ZMediaPlayer : ZFacelessApplet, IZEventHandler {
		public class Component : ZComponent{
			/// <summary>
			/// The constructor reads ZAPManager.Instance and Start uses ZEventDistributor.Instance,
			/// so both components are listed as dependencies.
			/// </summary>
			private static readonly Type[] dependencies = {typeof(ZAPManager.Component), typeof(ZEventDistributor.Component)};

			public override Type[] Dependencies{ get { return dependencies; } }
			public override void Init(){ ZMediaPlayer.Init(); }
			public override void Shutdown(){ ZMediaPlayer.Shutdown(); }
		}

		public enum PlayMode{
			Play=0,Pause=1,FastForward=2,Reverse=3,
			Stop=4,
			NOP=5,
		}
		public enum OffsetType{ Media=1,List=2 }

		/// <summary>
		/// The default overloads pass this as scalingRatioX256, a ratio of 1 in the fixed-point
		/// form the native call takes.
		/// </summary>
		public static readonly int ScalingRatioMultiplier = 256;
		
		public delegate void StateChangeDelegate(ZMediaPlayerState state);

		private StateChangeDelegate playerConductorStateRelay;
		
		private static ZMediaPlayer instance = null;

		/// <summary>
		/// Guards the cache, the auto-advance flag, lastUserRequestedMode, the relay delegate and
		/// the native play calls made while it is held.
		/// </summary>
		private readonly object playerLock;

		/// <summary>
		/// HandleEvent takes this before playerLock, and it is exposed through
		/// PlayerConductorRelayLock; other code holding both must use the same order or risk
		/// deadlock.
		/// </summary>
		private readonly object playerConductorRelayLock;
		
		private readonly IntPtr nzapMediaPlayer;

		private ZMediaPlayerState zmpsCache;

		private bool autoAdvanceOnZMediaObjectBoundary;

		/// <summary>
		/// The last non-NOP mode passed to PlayConfig; it starts as NOP, so no request is recorded
		/// yet.
		/// </summary>
		private ZMediaPlayer.PlayMode lastUserRequestedMode;

		internal static ZDebugString ZMPDebug=new ZDebugString("ZMediaPlayer");

		public ZMediaPlayerState State {
			get {
				lock(playerLock){
					ZMediaPlayerState state=zmpsCache.Clone();
					return state;
				}
			}
		}

		public ZShuffleMode ShuffleMode {
			get { return (ZShuffleMode)NZMediaPlayer_ShuffleMode(nzapMediaPlayer); }
			set { Shuffle(value); }
		}

		public bool AutoAdvanceOnZMediaObjectBoundary {
			get { lock(playerLock){ return autoAdvanceOnZMediaObjectBoundary; } }
			set {
				lock(playerLock){
					if(autoAdvanceOnZMediaObjectBoundary!=value){
						autoAdvanceOnZMediaObjectBoundary=value;
						if(autoAdvanceOnZMediaObjectBoundary){
							NZMediaPlayer_SetAutoAdvanceConfig(nzapMediaPlayer,1);
							// Turning auto-advance back on resumes play only when the cache shows
							// Pause and the user's last request was not Pause; PlayConfig takes
							// playerLock again, which is allowed because Monitor locks are
							// reentrant.
							if(lastUserRequestedMode!=ZMediaPlayer.PlayMode.Pause && zmpsCache.PlayMode==ZMediaPlayer.PlayMode.Pause){
								PlayConfig(ZMediaPlayer.PlayMode.Play);
							}
						}
						else{
							NZMediaPlayer_SetAutoAdvanceConfig(nzapMediaPlayer,0);
						}
					}
				}
			}
		}

		public object PlayerConductorRelayLock { get { return playerConductorRelayLock; } }

		public static ZMediaPlayer Instance { get { return instance; } }

		public event StateChangeDelegate OnStateChange {
			add {
				// Handlers are stored on ZMediaPlayerProxy.MyProxy rather than on this player.
				ZMediaPlayerProxy proxy=ZMediaPlayerProxy.MyProxy;
				proxy.AddDelegate(value);
			}

			remove {
				ZMediaPlayerProxy proxy=ZMediaPlayerProxy.MyProxy;
				proxy.RemoveDelegate(value);
			}
		}

		public event StateChangeDelegate PlayerConductorStateRelay {
			add{ lock(playerLock){ playerConductorStateRelay+=value; } }
			remove{ lock(playerLock){ playerConductorStateRelay-=value; } }
		}

		private ZMediaPlayer() : base() {
			playerLock=new Object();
			playerConductorRelayLock=new Object();

			zmpsCache=new ZMediaPlayerState();

			ZString name=new ZString("ZMediaPlayer");
			nzapMediaPlayer=NZMediaPlayer_New(name._obj);

			autoAdvanceOnZMediaObjectBoundary=true;

			lastUserRequestedMode=ZMediaPlayer.PlayMode.NOP;
			
			// Runs this applet in its own context under the root context, with WaitForRunning set
			// before the context is started.
			ZContext nCtx=new ZContext(ZAPManager.Instance.RootContext,new ZString("ZMediaPlayer Context"),this,ThreadPriority.Normal,(object[])null);
			nCtx.WaitForRunning=true;
			nCtx.Start();
		}

		public int Reset() {
			lock(playerLock){
				int result=NZMediaPlayer_Reset(nzapMediaPlayer);
				// A negative native result is treated as an error code and thrown; zero or above
				// is returned as is.
				if(result<0)
					throw new ZMediaPlayerException((ZResultCode)result,"ZMediaPlayer.Reset");
				
				return result;
			}
		}

		public int PlayConfig(PlayMode mode){ return PlayConfig(mode,ScalingRatioMultiplier,(ZNestedListIter)null,0,SeekOrigin.Current,OffsetType.Media); }
		public int PlayConfig(PlayMode mode,int scalingRatioX256){ return PlayConfig(mode,scalingRatioX256,(ZNestedListIter)null,0,SeekOrigin.Current,OffsetType.Media); }
		public int PlayConfig(PlayMode mode,int scalingRatioX256,int offsetInMs,SeekOrigin offsetOrigin,OffsetType offsetType){ return PlayConfig(mode,scalingRatioX256,(ZNestedListIter)null,offsetInMs,offsetOrigin,offsetType); }
		/// <summary>
		/// Full form: the other overloads fill in 256, no iterator and a zero offset from
		/// SeekOrigin.Current in media time. A null iter is sent as a zero pointer, and NOP reaches
		/// the native player without being recorded as the user's mode.
		/// </summary>
		public int PlayConfig(PlayMode mode,int scalingRatioX256,ZNestedListIter iter,int offsetInMs,SeekOrigin offsetOrigin,OffsetType offsetType) {
			lock(playerLock) {
				IntPtr pIter=(IntPtr)0;
				if(iter!=(ZNestedListIter)null)
					pIter=iter._obj;

				if(mode!=ZMediaPlayer.PlayMode.NOP)
					lastUserRequestedMode=mode;
				
				int result=NZMediaPlayer_PlayConfig(nzapMediaPlayer,(uint)mode,scalingRatioX256,pIter,offsetInMs,(byte)offsetOrigin,(int)offsetType);
				if(result<0){
					// Results -5 and -1001 are not thrown; the cached state counter is returned
					// instead, so the caller still gets a counter.
					if(result==-5)
						return zmpsCache.StateCounter;
					else if(result==-1001)
						return zmpsCache.StateCounter;

					throw new ZMediaPlayerException((ZResultCode)result,"ZMediaPlayer.PlayConfig");
				}
				
				return result;
			}
		}

		public int Shuffle(ZShuffleMode mode){
			// The native call runs outside playerLock; the lock is taken only to read the cached
			// counter when the result is -1002.
			int result=NZMediaPlayer_Shuffle(nzapMediaPlayer,(int)mode);
			if(result<0){
				if(result==-1002){
					lock(playerLock){
						return zmpsCache.StateCounter;
					}
				}

				throw new ZMediaPlayerException((ZResultCode)result,"ZMediaPlayer.Shuffle");
			}
			return result;
		}
		
		// When implementing IZEventHandler...
		public bool HandleEvent(ZEvent evt) {
			// Only ZMediaPlayerStateInternalEvent is handled, and every call returns false.
			ZMediaPlayerStateInternalEvent playerEvt=evt as ZMediaPlayerStateInternalEvent;
			if(playerEvt!=(ZMediaPlayerStateInternalEvent)null){
				// Both locks are held while the relay runs and the proxy event is distributed, so
				// state updates are passed on one at a time in the order they were merged.
				lock(playerConductorRelayLock){ lock(playerLock){
					zmpsCache.UpdateFrom(playerEvt.State);

					ZMediaPlayerState state=zmpsCache.Clone();
					if(playerConductorStateRelay!=null)
						playerConductorStateRelay(state);

					ZMediaPlayerProxyStateEvent playerProxyEvt=new ZMediaPlayerProxyStateEvent(state);
					ZEventDistributor.Instance.DistributeEvent(playerProxyEvt);
				} }
			}
			return false;
		}

		private static void Init() {
			// Reset right after construction sets the native player to its starting state; a
			// negative result throws out of Init.
			instance=new ZMediaPlayer();
			instance.Reset();
		}
		
		private static void Shutdown() {
			// Only drops the reference; Stop is what resets the player and removes the event
			// subscriptions.
			instance=null;
		}

		public override void Start(params object[] args) {
			// Registers for internal state events in the current context and asks the distributor
			// to deliver them; Stop undoes both in reverse order after resetting.
			ZContext.Context.RegisterEventHandler(this,typeof(ZMediaPlayerStateInternalEvent));
			ZEventDistributor.Instance.RequestEvent(typeof(ZMediaPlayerStateInternalEvent));
		}
	
		public override void Stop() {
			Reset();
			
			ZEventDistributor.Instance.UnrequestEvent(typeof(ZMediaPlayerStateInternalEvent));
			ZContext.Context.UnregisterEventHandler(this,typeof(ZMediaPlayerStateInternalEvent));
		}

		ZString IZEventHandler.Name { get { return Name; } }

		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		extern static IntPtr NZMediaPlayer_New(IntPtr name);

		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		extern static int NZMediaPlayer_Reset(IntPtr nzapMediaPlayer);

		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		extern static int NZMediaPlayer_PlayConfig(IntPtr nzapMediaPlayer,uint mode,int scalingRatioX256,IntPtr iter,int offsetInMs,byte offsetWhence,int offsetType);

		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		extern static void NZMediaPlayer_SetAutoAdvanceConfig(IntPtr nzapMediaPlayer,int config);

		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		extern static int NZMediaPlayer_ShuffleMode(IntPtr nzapMediaPlayer);

		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		extern static int NZMediaPlayer_Shuffle(IntPtr nzapMediaPlayer,int mode);
	}
}
