/*
 * Cycles through the frames of one active AnimationItem, chosen by name from the animations
 * registered with Bind. Playback is gated by AnimateWhenResumed: the Animating setter turns the
 * flag on or off, and ResumeAnimation only creates a timer when it is set. Apparate subscribes to
 * the applet suspend event, loads the active animation and shows frame 0. Disapparate unsubscribes
 * and resets to frame 0. Each timer expiry calls AdvanceFrame, which shows the next frame and
 * reschedules the timer for that frame's Duration.
 */
using System;
using System.Collections;

using ZAP.Graphics;
using ZAP.Core;

namespace ZAP.Gizmos
{
   public class AnimationImageGizmo: ImageGizmo
   {
      /// <summary>
      /// Defaults to false, so an apparated gizmo shows frame 0 but does not animate until
      /// Animating is set to true.
      /// </summary>
      public bool AnimateWhenResumed = false;

      private AnimationItem activeAnimation;
      private int activeFrameIndex;
      private Hashtable animations;
      private ZTimer timer;
      private ZTimer.TimerFiredDelegate timerFiredDelegate;
      private ZApplet.SuspendDelegate suspendDelegate;

      public AnimationImageGizmo()
      {
         animations = new Hashtable();
         // Both delegates are created once, so the exact instances added to OnSuspend and to the
         // timer can be removed again.
         suspendDelegate = new ZApplet.SuspendDelegate(HandleSuspendResume);
         timerFiredDelegate = new ZTimer.TimerFiredDelegate(HandleTimerFired);
      }

      public bool Animating
      {
         get { return timer != null; }
         set { if(value)
               {
                  AnimateWhenResumed = true;
                  ResumeAnimation();
               }
               else
               {
                  // Suspend runs first because it sets AnimateWhenResumed back to true while a
                  // timer exists; the flag is cleared only afterwards.
                  SuspendAnimation();
                  AnimateWhenResumed = false;
               }
             }
      }

      public AnimationItem ActiveAnimation
      {
         get 
         {
            // Lazily picks the first non-null entry the Hashtable enumerates, and stays null when
            // nothing is bound.
            if (activeAnimation == null && animations.Count > 0)
            {
               foreach (ZString key in animations.Keys) 
               {
                  if (animations[key] != null)
                  {
                     activeAnimation = animations[key] as AnimationItem;
                     break;
                  }
               }
            }
            return activeAnimation; 
         }
         set
         {
            // A null value is ignored, so the active animation cannot be cleared through this
            // setter.
            if(value != null)
               activeAnimation = value;
         }
      }

      public FrameItem ActiveFrame
      {
         get 
         {
            FrameItem af = null;
            AnimationItem a = this.ActiveAnimation;
            // An index at or past the frame count yields null, which makes SetImageToActiveFrame
            // do nothing.
            if ( a != null && a.Frames != null &&
               activeFrameIndex < a.Frames.Count )
            {
               af = a.Frames[ activeFrameIndex] as FrameItem;
            }
            return af;
         }
      }

      // ZApplet life cycle events
      public override void Apparate()
      {
         base.Apparate();
         ZContext.Context.ZApplet.OnSuspend += suspendDelegate;
         // InitAnimation throws if no animation has been bound, so Bind must come before
         // apparating.
         InitAnimation();
      }

      public override void Disapparate()
      {
         ZContext.Context.ZApplet.OnSuspend -= suspendDelegate;
         StopAnimation();
         base.Disapparate();
      }

      private void HandleSuspendResume( bool suspended )
      {
         if (suspended)
            SuspendAnimation();
         else
            ResumeAnimation();
      }

      private void HandleTimerFired(ZTimer timer, long time)
      {
         AdvanceFrame();
      }

      public void Bind(AnimationItem animation)
      {
         animations[animation.Name] = animation;
      }

      public void ResetImage()
      {
         activeFrameIndex = 0;
         SetImageToActiveFrame();
      }

      /// <summary>
      /// Returns false when the name is not bound or is bound to null. The frame index is not
      /// reset, so a shorter animation can leave ActiveFrame null until ResetImage.
      /// </summary>
      public bool SetActiveAnimationByName(ZString animationName)
      {
         if(animations.ContainsKey(animationName))
         {
            AnimationItem animation = animations[animationName] as AnimationItem;
            if(animation != null)
            {
               this.ActiveAnimation = animation;
               return true;
            }
         }

         return false;
      }

      /// <summary>
      /// Example with 3 frames: index 2 becomes 3, which wraps to 0. A looping animation shows
      /// frame 0; a non-looping one stops, and StopAnimation also shows frame 0. Without a timer,
      /// for example when called directly, only the image changes.
      /// </summary>
      public void AdvanceFrame()
      {
         AnimationItem a = this.ActiveAnimation;
         
         if (a != null)
         {
            activeFrameIndex++;
            if (activeFrameIndex >= a.Frames.Count)
            {
             activeFrameIndex = 0;
             if (!a.Loop)
             {
               StopAnimation();
               return;
             }
            }

            SetImageToActiveFrame();
         }
      }

      // sets Image to the currently animated image and resets the timer
      // to repaint when that image's time arrives
      private void SetImageToActiveFrame()
      {
         FrameItem f = this.ActiveFrame;

         if (f != null)
         {
             // The image is assigned only when it differs, so an unchanged frame does not reset
             // the resource.
             if (Image != f.Image)
                 Image = f.Image;

            // Reschedule timer for duration of this frame
            // Assumes this is called either on first go-around; or if called subsequent to that first go-around, it is called when the timer expires. 
            // So there should be no situation where the timer is reset prior to expiring
            if (timer != null)
               timer.Reset(f.Duration); 
         }
      }

      // Set image to first in series;
      // Start timer to continue animating when it elapses through other images in the series
      private void InitAnimation()
      {
         AnimationItem a = this.ActiveAnimation;

         if (a == null)
            throw new ZException("{0}.InitAnimation: ActiveAnimation is null", this);

         a.Load();

         StartAnimation();
      }

      private void StartAnimation()
      {
         ResetImage();
         ResumeAnimation();
      }

      private void StopAnimation()
      {
         SuspendAnimation();
         ResetImage();
      }

      private void ResumeAnimation()
      {
         if (AnimateWhenResumed)
         {
            CreateTimer();
            SetImageToActiveFrame();
         }
      }

      private void SuspendAnimation()
      {
         // in case we were suspended...
         if (Animating)
          AnimateWhenResumed = true;
         DismissTimer();
      }

      /// <summary>
      /// Any existing timer is disposed first, so this always yields a fresh timer. The timer only
      /// starts once SetImageToActiveFrame resets it to a frame duration.
      /// </summary>
      private void CreateTimer()
      {
         DismissTimer();
         if (timer == null){
            timer = new ZTimer();
            timer.OnTimerExpire += timerFiredDelegate;
         }
      }

      private void DismissTimer()
      {
         if (timer != null)
         {
            timer.Dispose();
            timer = null;
         }
      }
   }
}
