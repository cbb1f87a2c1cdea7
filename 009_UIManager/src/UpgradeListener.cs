/*
 * Shows a modal progress overlay while a forced upgrade downloads, extracts, transfers or
 * verifies, and dismisses it when the upgrade ends. The listener subscribes to upgrade events on
 * construction. Each event either dismisses the overlay, is ignored, or updates the overlay and
 * shows it again. When a phase starts at progress zero, SetMessage picks the phase text and may
 * arm a timer whose callback, ProgressUpgrader, advances an estimated percentage one step per
 * tick. These methods share the overlay args, the timer and the estimate fields, and Stop cancels
 * the timer along with the subscription.
 */
using System;
using ZAP.Core;
using ZAP.Upgrade;
using ZAP.Utils;

using Products.Gizmos;
using Valrolio.Gizmos;

namespace UIManager
{
    public class UpgradeListener : IZEventHandler, IDisposable
    {
        /// <summary>
        /// Base delay for one estimated percent step in the current phase. Zero means the phase has
        /// no estimate and no timer runs.
        /// </summary>
        private int progressTime;
        ZTimer progressTimer;
        ZTimer.TimerFiredDelegate timerDelegate;
        /// <summary>
        /// The estimated percent shown between reported events. SetMessage resets it to 0, and
        /// ProgressUpgrader stops advancing it at 99.
        /// </summary>
        private int percentComplete;
        /// <summary>
        /// Non-null only while the overlay is up. ProgressUpgrader checks it so that it stops
        /// updating after a dismissal.
        /// </summary>
        private ValrolioUpgradeOverlayArgs upgradeArgs;
        bool stopped = true; // must start stopped

        public UpgradeListener()
        {
            Start();
        }

        public ZString Name
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// The finalizer calls Dispose, which calls Stop, so a listener dropped without Dispose
        /// still unregisters. Stop does nothing if the listener is already stopped.
        /// </summary>
        ~UpgradeListener()
        {
            Dispose();
        }

        /// <summary>
        /// The stopped flag guards Start and Stop, so repeated calls do not register or request the
        /// event twice.
        /// </summary>
        public void Start()
        {
            if (stopped)
            {
                stopped = false;

                ZContext.Context.RegisterEventHandler(this, typeof(ZUpgradeEvent));
                ZEventDistributor.Instance.RequestEvent(typeof(ZUpgradeEvent));
            }
        }

        public void Stop()
        {
            if (!(stopped))
            {
                stopped = true;

                ZContext.Context.UnregisterEventHandler(this, typeof(ZUpgradeEvent));
                ZEventDistributor.Instance.UnrequestEvent(typeof(ZUpgradeEvent));

                // The timer's callback writes to upgradeArgs, so the timer is cancelled and
                // unhooked here to keep it from firing after the listener stops.
                if (progressTimer != null)
                {
                    progressTimer.Cancel();
                    progressTimer.OnTimerExpire -= timerDelegate;
                    progressTimer = null;
                }
            }
        }

        public virtual bool HandleEvent(ZEvent evt)
        {
            ZUpgradeEvent upgrade = evt as ZUpgradeEvent;

            if (upgrade != null)
            {
                UpgradeEventHandler(upgrade);
            }

            // Returns false even after handling an upgrade event.
            return false;
        }

        public void UpgradeEventHandler(ZUpgradeEvent evt)
        {
            // Failed, Cancelled and Successful all end the upgrade. The overlay is dismissed with
            // OK and cleared. Only Failed and Cancelled are logged, and only when the preflight
            // check for the upgrade log allows it.
            if (evt.State == ZUpgradeEvent.UpgradeState.Failed || evt.State == ZUpgradeEvent.UpgradeState.Cancelled
                 || evt.State == ZUpgradeEvent.UpgradeState.Successful)
            {
                if (evt.State != ZUpgradeEvent.UpgradeState.Successful && ZLog.LogPreflight(ZLog.ID.VALROLIO_UPGRADE))
                {
                    System.String sFormat = "DateTime={0}, UpgradeState={1}, Type={2}, Why={3}";
                    System.String s = System.String.Format(sFormat, new object[] {System.DateTime.Now, evt.State, evt.Type,
                    "Received ZUpgrade Event"});
                    ZLog.Log(ZLog.ID.VALROLIO_UPGRADE, s);
                }
                // alert cleanup
                if (upgradeArgs != null)
                {
                    ZAlertManager.Instance.DismissAlert(upgradeArgs, ZAlertResult.OK);
                    upgradeArgs = null;
                }
                return;
            }

            if (evt.State == ZUpgradeEvent.UpgradeState.None)
            {
                return;
            }

            if (evt.State == ZUpgradeEvent.UpgradeState.Downloading && upgradeArgs == null && !evt.Forced)
            {
                // no need to track non forced downloads
                return;
            }

            if (evt.State == ZUpgradeEvent.UpgradeState.Downloading || evt.State == ZUpgradeEvent.UpgradeState.Extracting
                || evt.State == ZUpgradeEvent.UpgradeState.Transferring || evt.State == ZUpgradeEvent.UpgradeState.Verifying)
            {
                if (!evt.Forced)
                {
                    return;
                }

                // The args are built once per upgrade, as a modal system alert with priority 90,
                // and reused across phases until a terminal event clears them.
                if (upgradeArgs == null)
                {
                    upgradeArgs = new ValrolioUpgradeOverlayArgs();
                    upgradeArgs.System = true;
                    upgradeArgs.Priority = 90;
                    upgradeArgs.Modal = true;
                }

                // Progress 0 marks the start of a phase, so only then is the message swapped and
                // the estimate restarted. Later events in the same phase keep the current message.
                if (evt.Progress == 0)
                {
                    SetMessage(upgradeArgs, evt.State, evt.Type);
                }

                // The reported progress replaces any estimated value the timer has set, and the
                // overlay is shown again on every event.
                upgradeArgs.Progress = ZI18N.FormatPosition(UpgradeAlertStrings.Progress, new ZString[] { ZI18N.FormatLong("%d", evt.Progress) });

                ZAlertManager.Instance.ShowAlert(upgradeArgs);
            }
        }

        /// <summary>
        /// Sets the message for a new phase, chooses progressTime, and then arms, resets or cancels
        /// the timer to match. In the Extracting phase the type bits are checked in the order ZAP,
        /// OS, BBFW, OTABBFW, and only the first set bit is used. OS extraction gets no estimate.
        /// </summary>
        private void SetMessage(ValrolioUpgradeOverlayArgs upgradeArgs, ZUpgradeEvent.UpgradeState state, int type)
        {
            int ntype = type;
            ZUpgradeEvent.UpgradeState nstate = state;

            percentComplete = 0;
            progressTime = 0;

            if (nstate == ZUpgradeEvent.UpgradeState.Extracting)
            {
                if ((ntype & (int)ZUpgradeEvent.ZAP) != 0)
                {
                    upgradeArgs.Message = UpgradeAlertStrings.ZAPMsg;
                    progressTime = 950;
                }
                else if ((ntype & (int)ZUpgradeEvent.OS) != 0)
                {
                    upgradeArgs.Message = UpgradeAlertStrings.OSMsg;
                }
                else if ((ntype & (int)ZUpgradeEvent.BBFW) != 0)
                {
                    upgradeArgs.Message = UpgradeAlertStrings.BBFWMsg;
                    progressTime = 3000;
                }
                else if ((ntype & (int)ZUpgradeEvent.OTABBFW) != 0)
                {
                    upgradeArgs.Message = UpgradeAlertStrings.BBFWMsg;
                    progressTime = 300;
                }
            }
            else if (nstate == ZUpgradeEvent.UpgradeState.Downloading)
            {
                upgradeArgs.Message = UpgradeAlertStrings.DownloadingMsg;
            }
            else if (nstate == ZUpgradeEvent.UpgradeState.Transferring)
            {
                upgradeArgs.Message = UpgradeAlertStrings.TransferringMsg;
            }
            else if (nstate == ZUpgradeEvent.UpgradeState.Verifying)
            {
                upgradeArgs.Message = UpgradeAlertStrings.VerifyingMsg;

                progressTime = 0;

                // For a blob, the per-component costs add up: a blob with the OS and ZAP bits set
                // gives 110 + 400 = 510. Without the Blob bit, the fixed value 220 is used.
                if ((ntype & (int)ZUpgradeEvent.Blob) != 0)
                {
                    if ((ntype & (int)ZUpgradeEvent.OS) != 0) { progressTime += 110; }
                    if ((ntype & (int)ZUpgradeEvent.ZAP) != 0) { progressTime += 400; }
                    if ((ntype & (int)ZUpgradeEvent.BBFW) != 0) { progressTime += 27; }
                    if ((ntype & (int)ZUpgradeEvent.eOS) != 0) { progressTime += 570; }
                    if ((ntype & (int)ZUpgradeEvent.eZAP) != 0) { progressTime += 3130; }
                    if ((ntype & (int)ZUpgradeEvent.eBBFW) != 0) { progressTime += 120; }
                }
                else
                {
                    progressTime = 220;
                }
            }

            // If the phase has no estimate, an existing timer is cancelled and released, so no
            // estimate runs during that phase.
            if (progressTime != 0)
            {
                // The delegate is kept in a field so that the same instance can later be removed
                // from OnTimerExpire.
                if (progressTimer == null)
                {
                    timerDelegate = new ZTimer.TimerFiredDelegate(ProgressUpgrader);
                    progressTimer = new ZTimer(progressTime);
                    progressTimer.OnTimerExpire += timerDelegate;
                }
                else
                {
                    progressTimer.Reset(progressTime);
                }
            }
            else if (progressTimer != null)
            {
                progressTimer.Cancel();
                progressTimer.OnTimerExpire -= timerDelegate;
                progressTimer = null;
            }
        }

        /// <summary>
        /// Timer callback that advances the estimate by one percent and re-arms the timer with a
        /// delay that grows near the end. Below 80 the delay is progressTime, from 80 to 89 it is
        /// one and a half times that, and from 90 to 98 it is twice that. With progressTime 950,
        /// the step from 85 waits 1425 and the step from 95 waits 1900. At 99 the timer is no
        /// longer re-armed, so the estimate never reaches 100.
        /// </summary>
        private void ProgressUpgrader(ZTimer timer, long time)
        {
            int delay = 0;
            if (upgradeArgs != null) // If null, overlay already dismissed.
            {
                if (percentComplete < 99)
                {
                    if (percentComplete >= 90)
                    {
                        delay = 2 * progressTime;
                    }
                    else if (percentComplete >= 80)
                    {
                        delay = progressTime + progressTime / 2;
                    }
                    else
                    {
                        delay = progressTime;
                    }

                    percentComplete++;

                    upgradeArgs.Progress = ZI18N.FormatPosition(UpgradeAlertStrings.Progress, new ZString[] { ZI18N.FormatLong("%d", percentComplete) });

                    ZAlertManager.Instance.ShowAlert(upgradeArgs);

                    // Skipped when Stop, or a phase with no estimate, has already cleared the
                    // timer.
                    if (progressTimer != null)
                    {
                        progressTimer.Reset(delay);
                    }
                }
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
