/*
 * Serves as an alert view for ZAlertManager. It holds the alert's model, turns button presses into
 * OK or Cancel dismissals, and can dismiss itself after a timeout. The timeout timer is created or
 * reset when the gizmo apparates with a nonzero Timeout, and it is cancelled on disapparate.
 * Assigning a different model restarts a running timer. Every dismissal, from a button or from the
 * timer, goes through ZAlertManager.Instance.DismissAlert with the current model.
 */
using System;
using ZAP;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Utils;

namespace ZAP.Gizmos
{
   public class AlertGizmo: Gizmo, ZAlertManager.IAlert
   {
      protected ZAlertArgs model;
      protected ZButton AcceptButton;
      protected ZButton CancelButton;
      private int timeout;
      protected ZTimer timeoutTimer;

      public AlertGizmo()
      { }

      public virtual ZAlertArgs Model
      {
         get { return model; }
         set
         {
            // The reference check means that assigning the same model again does not restart the
            // timeout.
            if (!Object.ReferenceEquals(model, value))
            {
               model = value;
               if (model != null)
                  HandleModelUpdate();
            }
         }
      }

      public ZView View
      {
         get { return this; }
      }

      public int Timeout
      {
       get { return timeout; }
       set { timeout = value; UpdateTimer(timeout); }
      }

      public virtual void HandleModelUpdate()
      {
         // The restart needs both a positive timeout and an existing timer, so a model change does
         // nothing to an alert that has no timer.
         if (timeout > 0 && timeoutTimer != null)
            timeoutTimer.Reset(timeout);
      }

      public override bool HandleUIEvent(ZUIEvent evt)
      {
         if (Visible)
         {
            // Child views see the event first; the buttons below are only checked when no child
            // consumed it.
            if (base.HandleUIEvent(evt))
               return true;

            ZButtonEvent be = evt as ZButtonEvent;
            if (be != null)
            {
               // Accept dismisses with OK. Cancel covers three cases: the cancel button; Home, but
               // only when a cancel button exists; and, on timed alerts, Home, Back or the style's
               // AltBackButton.
               if (be.Button == AcceptButton)
               {
                  ZAlertManager.Instance.DismissAlert(model, ZAlertResult.OK);
                  return true;
               }
               else if (be.Button == CancelButton || (be.Button==ZButton.Home &&
                        CancelButton != ZButton.None) ||
                          (timeout > 0 && (be.Button==ZButton.Home ||
                        be.Button == ZButton.Back ||
                        be.Button == Styles.Instance.AltBackButton)))
               {
                  ZAlertManager.Instance.DismissAlert(model, ZAlertResult.Cancel);
                  return true;
               }
            }
            // Unhandled events are reported as consumed when the alert is modal, so views beneath
            // it get no input while it shows.
            return model.Modal;
         }
         return false;
      }

      /// <summary>
      /// A value of zero cancels and discards the timer. A nonzero value creates the timer on first
      /// use, wired to HideOnTimeout, or otherwise resets the existing timer to the new value.
      /// </summary>
      void UpdateTimer(int value)
      {
         if (value == 0)
         {
            if (timeoutTimer != null)
            {
               timeoutTimer.Cancel();
               timeoutTimer = null;
            }
         }
         else if (timeoutTimer == null)
         {
            timeoutTimer = new ZTimer(value);
            timeoutTimer.OnTimerExpire += HideOnTimeout;
         }
         else
            timeoutTimer.Reset(value);
      }

      public override void Apparate()
      {
         base.Apparate();
         UpdateTimer(timeout);
      }

      public override void Disapparate()
      {
         base.Disapparate();
         UpdateTimer(0);
      }

      /// <summary>
      /// On expiry the alert is dismissed as Cancel, the same result the back-style buttons give.
      /// </summary>
      void HideOnTimeout(ZTimer timer, long time)
      {
         ZAlertManager.Instance.DismissAlert(Model, ZAlertResult.Cancel);
      }
   }
}
