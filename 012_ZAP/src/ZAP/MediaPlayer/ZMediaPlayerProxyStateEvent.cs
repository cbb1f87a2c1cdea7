/*
 * Carries one media player state, which the proxy's HandleEvent passes to its delegates.
 */
using ZAP.Core;

namespace ZAP.MediaPlayer {

  internal class ZMediaPlayerProxyStateEvent : ZEvent {

    public readonly ZMediaPlayerState  State;

    public ZMediaPlayerProxyStateEvent(ZMediaPlayerState state) {
      this.State = state;
    }
  }
}
