using System;
using System.Collections;
using ZAP.Core;

namespace NowPlaying
{
    public class PlayerView : ZAP.Gizmos.PageGizmo, IZEventHandler
    {
        public virtual bool HandleEvent(ZEvent evt) { return false; }
        public virtual void DisplayMediaInfo(ZAP.MediaConductor.ZMediaConductorState state) { }
        public virtual ZString GetMediaErrorString(ZResultCode error) { return null; }
        public virtual void DisplayPlaybackStats(ArrayList stats) { }
        public virtual void DisplayPlaymode(ZAP.MediaPlayer.ZMediaPlayerState playerState) { }
    }
}
