/*
 * Event built from a native object; its constructor reads the native "state" field into a
 * ZMediaPlayerState through that class's IntPtr constructor.
 */
using System;
using ZAP.Core;

namespace ZAP.MediaPlayer {

  internal class ZMediaPlayerStateInternalEvent : ZEvent {

    private static readonly ZString stateField = (ZString) "state";
    public readonly ZMediaPlayerState State;

    public ZMediaPlayerStateInternalEvent(IntPtr obj) : base(obj) {
      this.State = GetZObjectField(stateField, ZMediaPlayerState.CtorInfo) as ZMediaPlayerState;
    }
  }
}
