/*
 * Shows the player's video output while visible and turns it off while the applet is suspended.
 * Apparate fetches VideoOut from the conductor state once and makes it this gizmo's Resource. It
 * enables the video unless the context is suspended and subscribes to OnSuspend. Disapparate
 * unsubscribes, disables the video and clears it, so the next Apparate fetches it again.
 */
using ZAP;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.MediaConductor;
using ZAP.MediaPlayer;
using ZAP.MediaUtils;
using Valrolio.MediaConductor;
using Valrolio.NowPlaying;

namespace Valrolio.NowPlaying
{
    public class VideoGizmo : Gizmo
    {
        private ZApplet.SuspendDelegate suspend;
        private ZVideo @video;
        
        public override void Apparate()
        {
            base.Apparate();
            if (@video == null)
            {
                @video = ValrolioMediaConductor.ValrolioInstance.State.PlayerState.VideoOut;
            }
            if (@video != null)
            {
                Resource = @video;
                @video.Enabled = !ZContext.Context.Suspended;
            }
            if (suspend == null)
            {
                suspend = new ZApplet.SuspendDelegate(this.HandleSuspendResume);
            }
            ZContext.Context.ZApplet.OnSuspend += suspend;
        }
        
        public override void Disapparate()
        {
            if (suspend != null)
            {
                ZContext.Context.ZApplet.OnSuspend -= suspend;
            }
            if (@video != null)
            {
                @video.Enabled = false;
                Resource = null;
                @video = null;
            }
            base.Disapparate();
        }
        
        /// <summary>
        /// Handles OnSuspend events with the new state. Once Disapparate has cleared the video, it
        /// does nothing.
        /// </summary>
        private void HandleSuspendResume(bool suspended)
        {
            if (@video != null)
            {
                @video.Enabled = !suspended;
            }
        }
    }
}
