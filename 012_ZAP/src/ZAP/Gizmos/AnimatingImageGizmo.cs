/*
 * Plays one of several named frame animations by swapping the gizmo's Image on a ZTimer.
 * Animations are registered with Bind under their names. An empty Animation name falls back to
 * whichever key the Hashtable enumerates first. Go starts and stops playback, but while the
 * application is suspended the request is only stored in suspendedGo. Apparate subscribes to the
 * applet suspend event and then either plays or shows the first frame; Disapparate stops the timer
 * and unsubscribes. A timer exists only while playing, which is what Animating reports.
 */
using System;
using System.Collections;
using ZAP.Graphics;
using ZAP.Core;

namespace ZAP.Gizmos
{
   public class AnimatingImageGizmo: ImageGizmo
   {
      /// <summary>
      /// Maps each animation name to its AnimationItem.
      /// </summary>
      private Hashtable animations;
      private ZString animationName = ZStrings.Empty;
      private AnimationItem currentAnimation;
      /// <summary>
      /// The value -1 means no frame has been shown yet, so Start(false) still begins at frame 0.
      /// </summary>
      private int frameIndex = -1;
      private bool go;
      private bool suspendedGo;
      /// <summary>
      /// The delegate is kept so that the same instance added to OnSuspend can later be removed.
      /// </summary>
      private ZApplet.SuspendDelegate suspend;
      private ZTimer timer;

      public AnimatingImageGizmo()
      {
         animations = new Hashtable();
      }

      public bool Animating
      {
         get { return timer != null; }
      }

      public ZString Animation
      {
         get { return animationName; }
         set { SetAnimation(value); }
      }

      public bool Go
      {
         get { return go; }
         set { SetGo(value); }
      }

      public void SetAnimation(ZString name)
      {
         animationName = name;
         // Start does nothing unless the gizmo is apparated. When apparated, it restarts from
         // frame 0 whether or not Go is set.
         Start();
      }
      
      private void SetGo(bool gogo)
      {
         // set go to gogo
         if (ZContext.Context.Suspended)
         {
            // While suspended the value is only recorded; HandleSuspendResume reads it on resume
            // to decide whether to continue.
            suspendedGo = gogo;
            return;
         }

         go = gogo;
         // Starting needs the gizmo to be apparated, but stopping happens in any state.
         if (go && Apparated)
            Start();
         else if (!go)
            Stop();
      }

      public void Bind(AnimationItem animation)
      {
         // Binding a second animation with the same name replaces the first.
         animations[animation.Name] = animation;
      }

      public void HandleSuspendResume(bool suspended)
      {
         if (suspended)
         {
            // The playing state is remembered before pausing so that resume can continue from the
            // current frame instead of restarting.
            suspendedGo = go;
            if (go)
               Pause();
         }
         else if (suspendedGo)
            Unpause();
      }

      public override void Apparate()
      {
         base.Apparate();

         // The delegate is created once, so repeated apparate and disapparate cycles add and
         // remove the same instance.
         if (suspend == null)
            suspend = new ZApplet.SuspendDelegate(HandleSuspendResume);

         ZContext.Context.ZApplet.OnSuspend += suspend;

         if (go)
            Start();
         else
            SetFirstFrame();
      }

      /// <summary>
      /// Hashtable order is unspecified, so the first key is whichever enumeration yields first.
      /// Returns null when nothing is bound.
      /// </summary>
      private ZString GetFirstAnimationName()
      {
         if (animations.Count == 0)
            return null;

          ICollection keys = animations.Keys;

          foreach(ZString key in keys)
          {
              return key;
          }

          return null;
      }

      private void SetFirstFrame()
      {
         if (animationName.Equals(ZStrings.Empty))
            animationName = GetFirstAnimationName();

         // Shows frame 0 without starting a timer, and quietly does nothing if the name is
         // unbound.
         currentAnimation = (AnimationItem)animations[animationName];

         if (currentAnimation == null)
            return;

         FrameItem item = (FrameItem)currentAnimation.Frames[0];
         if (item == null)
            return;

         //set the image
         Image = item.Image;
      }

      public override void Disapparate()
      {
         Stop();

         if (suspend != null)
            ZContext.Context.ZApplet.OnSuspend -= suspend;

         base.Disapparate();
      }

      public void Start()
      {
         Start(true);
      }

      public void Unpause()
      {
         Start(false);
      }       

      /// <summary>
      /// True restarts at frame 0. False keeps the current frame, clamped to the last one if the
      /// animation now has fewer frames; for example, index 7 with 5 frames becomes 4. An unknown
      /// name throws ZException, and Load throws if any frame image fails to load.
      /// </summary>
      public void Start(bool resetFrameIndex)
      {
         if (!Apparated)
            return;

         if (timer == null)
         {
            timer = new ZTimer();
            timer.OnTimerExpire += AdvanceFrame;
         }
         
         if (animationName.Equals(ZStrings.Empty))
            animationName = GetFirstAnimationName();

         currentAnimation = (AnimationItem)animations[animationName];
         
         if (currentAnimation == null)
            throw new ZException("{0}.Start({1}) cannot find animation {2}",
                                 this, resetFrameIndex, animationName);

         currentAnimation.Load();
         if (resetFrameIndex || frameIndex == -1)
            frameIndex = 0;
         else if (frameIndex >= currentAnimation.Frames.Count)
            frameIndex = currentAnimation.Frames.Count - 1;

         FrameItem item = (FrameItem)(currentAnimation.Frames[frameIndex]);
         Image = item.Image;
         // The timer fires after this frame's Duration, and AdvanceFrame then moves on.
         timer.Reset(item.Duration);
      }

      private void AdvanceFrame(ZTimer timer, long time)
      {
         // Example with 3 frames: index 2 becomes 3, which reaches the count, so it wraps to 0
         // when Loop is set. Otherwise playback stops with the last frame still shown.
         frameIndex++;

         // end of frame list
         int frameCount = currentAnimation.Frames.Count;
         if (frameIndex == frameCount || frameIndex > frameCount)
         {
            if (currentAnimation.Loop)
               frameIndex = 0;
            else
            {
               Stop();
               return;
            }
         }
         FrameItem item = (FrameItem)(currentAnimation.Frames[frameIndex]);
         if (item == null)
            return;

         //Set Image
         Image = item.Image;
         timer.Reset(item.Duration);
      }

      public void Pause()
      {
         Stop();
      }

      public void Stop()
      {
         if (timer != null)
         {
            // The timer is disposed but frameIndex is kept, which is what lets Unpause resume
            // mid-animation.
            timer.Dispose();
            timer = null;
         }
      }
   }
}
