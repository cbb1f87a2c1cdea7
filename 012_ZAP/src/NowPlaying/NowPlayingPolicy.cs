/*
 * Opens the Now Playing applet in response to media conductor state changes. Start creates one
 * policy object, and its constructor subscribes a handler to ZMediaConductorModel.OnStateChange.
 * Stop and Dispose remove that subscription. The handler acts only when the state's options
 * implement INowPlayingConductorOptions with ShowNowPlaying set. It launches on any of three
 * events: an insufficient-battery channel error, a user-requested retune, or a new media list that
 * is not at its end.
 */
using Products.NowPlaying;
using ZAP.Core;
using ZAP.MediaConductor;
using ZAP.MediaPlayer;

namespace NowPlaying
{
	public class NowPlayingPolicy : System.IDisposable
	{
		#region MemberVariables

		/// <summary>
		/// The delegate is stored so that Unregister can remove the same instance it added to
		/// OnStateChange.
		/// </summary>
		private ZMediaConductorModel.StateChangeDelegate stateDelegate;
		private static NowPlayingPolicy instance = null;
		#endregion

		#region Constructors and Destructor

		private NowPlayingPolicy()
		{
			Register();
		}
		#endregion

		#region Accessors and Mutators
		/// <summary>
		/// The applet identifier is read from the registry once, at class initialization, and
		/// posted with every launch request.
		/// </summary>
		private static readonly ZString sNowPlaying = ZRegistry.Instance.Get("ZAP.Config.nowplaying", null);
		#endregion

		#region Overrides

		[System.Diagnostics.Conditional("DEBUG")]
		private void WriteLine(string format, params object[] args)
		{
		}
		#endregion

		#region Public Methods

		static public void Start()
		{
			// Repeated Start calls reuse the existing object, so the handler is subscribed only
			// once.
			if (instance == null)
			{
				instance = new NowPlayingPolicy();
			}
		}

		static public void Stop()
		{
			instance.Unregister();
		}
		#endregion

		#region Protected Methods

		void Register()
		{
			stateDelegate = new ZMediaConductorModel.StateChangeDelegate(HandlePlayerStateChange);
			ZMediaConductorModel.Instance.OnStateChange += stateDelegate;
		}

		void Unregister()
		{
			// The null check and reset make a second Unregister call do nothing.
			if (stateDelegate != null)
			{
				ZMediaConductorModel.Instance.OnStateChange -= stateDelegate;
				stateDelegate = null;
			}
		}

		public void HandlePlayerStateChange(ZMediaConductorState state)
		{
			INowPlayingConductorOptions options = state.Options as INowPlayingConductorOptions;
			if (options == null)
				return ;
			if ( ! options.ShowNowPlaying)
				return;

			// The checks run in a fixed order and each launch returns at once, so one state change
			// posts at most one launch request.
			if (state.HasModifiedField(ZMediaConductorState.ChangedFlags.ProviderState))
			{
				if (state.ProviderState.ChannelError == ZResultCode.BATTERY_INSUFFICIENT)
				{
					LaunchNowPlaying();
					return;
				}
			}
			if ( state.HasModifiedField( ZMediaConductorState.ChangedFlags.UserRequestedRetune ) )
			{
				LaunchNowPlaying();
				return;
			}
			if (!state.HasModifiedField(ZMediaConductorState.ChangedFlags.PlayerState))
				return;
			ZMediaPlayerState mediaPlayerState = state.PlayerState;
			ZMediaPlayerState.ChangedFlags whatChanged = mediaPlayerState.WhatChanged;
			if (mediaPlayerState.HasModifiedField(ZMediaPlayerState.ChangedFlags.MediaList))
			{
				// A changed media list launches only if it has an iterator that is not at its end.
				if (mediaPlayerState.MediaIter != null  &&  ! mediaPlayerState.AtEnd)
				{
					LaunchNowPlaying();
					return ;
				}
			}
		}

		/// <summary>
		/// Because the method is static, it can post the applet request without a policy instance.
		/// </summary>
		static public void LaunchNowPlaying()
		{
			ZContext.Context.PostEvent(new ZAppletRequestEvent(sNowPlaying));
		}
		#endregion
		#region IDisposable Members

		public void Dispose()
		{
			Stop();
		}
		#endregion
	}
}
