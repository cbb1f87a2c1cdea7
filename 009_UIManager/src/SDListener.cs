/*
 * Shows a modal "please wait" alert while a storage card is inserted, removed or scanned, and
 * keeps one OverlayState per card in a Hashtable. Card-change events and incomplete scan events
 * start a show timer, and if that timer fires the alert is shown and a dismiss timer is started. A
 * scan event with complete set to true, or the expiry of the dismiss timer once the state is
 * complete, unhooks both timers, closes the alert if it was shown and drops the card's entry. The
 * constructor subscribes to both event sources and Dispose unsubscribes them.
 */
using System;
using System.Collections;
using ZAP.CardMediaImpl;
using ZAP.Core;
using ZAP.Device;
using ZAP.Utils;

namespace UIManager
{
    public class SDListener: IDisposable
    {
        /// <summary>
        /// The handler delegates are kept in fields so that Dispose can remove the same instances
        /// with -=.
        /// </summary>
        private ZCardMediaImpl.ScanDelegate cardScanDelegate;
        private ZStorageCard.StorageCardChangeDelegate cardInsertDelegate;
        bool isDisposed = false;
        /// <summary>
        /// Per-card state, created on the card's first event and removed from SDCardOverlays by
        /// DismissOverlay once Complete is true.
        /// </summary>
        public class OverlayState
        {
            public ZString cardID;
            public Valrolio.Gizmos.ValrolioPleaseWaitOverlayArgs CardOverlay;
            public ZTimer ShowTimer;
            /// <summary>
            /// The timer delegates are stored so DismissOverlay can unhook exactly the handler that
            /// was attached.
            /// </summary>
            public ZTimer.TimerFiredDelegate ShowTimerDelegate;
            public ZTimer DismissTimer;
            public ZTimer.TimerFiredDelegate DismissTimerDelegate;
            /// <summary>
            /// DismissOverlay does nothing while this is false, so an alert shown before the scan
            /// completes stays up.
            /// </summary>
            public bool Complete = false;
        }

        /// <summary>
        /// Binds a listener and one OverlayState to a method with the timer callback signature, so
        /// a timer expiry reaches the right card's state.
        /// </summary>
        private sealed class ShowOverlayClosure
        {
            public OverlayState overlayState;
            public SDListener listener;

            public void ShowOverlay(ZTimer timer, long time)
            {
                listener.ShowOverlay(timer, time, overlayState);
            }

            public void DismissOverlay(ZTimer timer, long time)
            {
                listener.DismissOverlay(timer, time, overlayState);
            }
        }

        /// <summary>
        /// Maps each ZStorageCard to its OverlayState.
        /// </summary>
        Hashtable SDCardOverlays = new Hashtable();
      
        public SDListener()
        {
            cardInsertDelegate = new ZStorageCard.StorageCardChangeDelegate(ShowMicroSDCardEventOverlayOnInsert);
            ZStorageCard.OnStorageCardChange += cardInsertDelegate;
            cardScanDelegate = new ZCardMediaImpl.ScanDelegate(ShowMicroSDCardEventOverlay);
            ZCardMediaImpl.Instance.OnScan += cardScanDelegate;

            ZStorageCard sdCard;
            int index = 0;
            // Card indexes are probed from 0 upward until GetStorageCard returns null, so a gap in
            // indexes ends the loop.
            while ((sdCard = ZDevice.Device.GetStorageCard(index)) != null)
            {
                ZCardMediaImpl.Instance.WatchCard(sdCard); 
                ++index;
            }
        }

        ~SDListener()
        {
        }

        /// <summary>
        /// Scan callback: builds or reuses the card's state, sets the message from cardPresent,
        /// then either schedules the alert (incomplete) or tries to dismiss it (complete).
        /// </summary>
        public void ShowMicroSDCardEventOverlay(ZStorageCard card, ZString cardID, bool cardPresent, bool complete)
        {
            OverlayState overlayState = FindOverlayState(card);

            if (overlayState == null)
            {
                overlayState = new OverlayState();
                overlayState.cardID = cardID;
                SDCardOverlays[card] = overlayState;
            }

            overlayState.Complete = complete;

            // The alert arguments are built once per state and reused, with only Message changed
            // on later events.
            if (overlayState.CardOverlay == null)
            {
                overlayState.CardOverlay = new Valrolio.Gizmos.ValrolioPleaseWaitOverlayArgs();
                overlayState.CardOverlay.Layer = Valrolio.Gizmos.ValrolioStyles.HoldLayer;
                overlayState.CardOverlay.Priority = 5;
                overlayState.CardOverlay.System = true;
                overlayState.CardOverlay.Modal = true;
            }

            if (cardPresent)
            {
                overlayState.CardOverlay.Message = Valrolio.Gizmos.SDCardListenerStrings.Inserted;
            }
            else
            {
                overlayState.CardOverlay.Message = Valrolio.Gizmos.SDCardListenerStrings.Removed;
            }

            if (complete == false)
            {
                // Pop the overlay if the completion hasn't started during a delay period after
                // insertion, so that eca doesn't block while we scan the SD card

                if (overlayState.ShowTimer == null)
                {
                    // Only the first incomplete event creates the show timer; the closure ties its
                    // expiry to this state.
                    overlayState.ShowTimer = new ZTimer(1000);

                    ShowOverlayClosure closure = new ShowOverlayClosure();
                    closure.overlayState = overlayState;
                    closure.listener = this;

                    overlayState.ShowTimerDelegate = new ZTimer.TimerFiredDelegate(closure.ShowOverlay);
                    overlayState.ShowTimer.OnTimerExpire += overlayState.ShowTimerDelegate;
                }
                else if (overlayState.ShowTimer.Running)
                {
                    overlayState.ShowTimer.Cancel();
                    ShowOverlay(overlayState.ShowTimer, 0, overlayState);
                }
            }
            else
            {
                // If the complete event has been received and no dismiss timer is running,
                // dismiss the overlay right away
                if ((overlayState.DismissTimer == null) || (overlayState.DismissTimer.Running == false))
                {
                    // DismissOverlay reads neither the timer nor the time argument, so passing
                    // ShowTimer and 0 only fills the signature.
                    DismissOverlay(overlayState.ShowTimer, 0, overlayState);
                }
            }
        }

       	/// <summary>
       	/// Card-change callback: same setup as the scan handler, but it always treats the card as
       	/// incomplete, so it only ever schedules or shows the alert.
       	/// </summary>
       	public void ShowMicroSDCardEventOverlayOnInsert(ZStorageCard card, bool cardPresent, ZString cardID)
        {
            OverlayState overlayState = FindOverlayState(card);

            if (overlayState == null)
            {
                overlayState = new OverlayState();
                overlayState.cardID = cardID;
                SDCardOverlays[card] = overlayState;
            }

            // Resetting Complete keeps a pending dismiss timer from removing the alert for a card
            // that just changed again.
            overlayState.Complete = false;

            if (overlayState.CardOverlay == null)
            {
                overlayState.CardOverlay = new Valrolio.Gizmos.ValrolioPleaseWaitOverlayArgs();
                overlayState.CardOverlay.Layer = Valrolio.Gizmos.ValrolioStyles.HoldLayer;
                overlayState.CardOverlay.Priority = 5;
                overlayState.CardOverlay.System = true;
                overlayState.CardOverlay.Modal = true;
            }

            overlayState.CardOverlay.Message = (!cardPresent) ? Valrolio.Gizmos.SDCardListenerStrings.Removed
                : Valrolio.Gizmos.SDCardListenerStrings.Inserted;

            // Pop the overlay if the completion hasn't started during a delay period after
            // insertion, so that eca doesn't block while we scan the SD card

            if (overlayState.ShowTimer == null)
            {
                overlayState.ShowTimer = new ZTimer(1000);

                ShowOverlayClosure closure = new ShowOverlayClosure();
                closure.overlayState = overlayState;
                closure.listener = this;

                overlayState.ShowTimerDelegate = new ZTimer.TimerFiredDelegate(closure.ShowOverlay);
                overlayState.ShowTimer.OnTimerExpire += overlayState.ShowTimerDelegate;
            }
            else if (overlayState.ShowTimer.Running)
            {
                overlayState.ShowTimer.Cancel();
                ShowOverlay(overlayState.ShowTimer, 0, overlayState);
            }
        }

        /// <summary>
        /// Linear scan of the table comparing keys with ==; returns null when the card has no
        /// state.
        /// </summary>
        private OverlayState FindOverlayState(ZStorageCard card)
        {
            foreach (DictionaryEntry entry in SDCardOverlays)
                if (((ZStorageCard)entry.Key) == card)
                    return (OverlayState)entry.Value;
 
            return null;
        }

        public void ShowOverlay(ZTimer timer, long time, OverlayState overlayState)
        {
            // Show the overlay and start a timer to dismiss the overlay 1 second after the completion is sent
            ZAlertManager.Instance.ShowAlert(overlayState.CardOverlay);
            // Each call replaces DismissTimer and its delegate with new ones for this state.
            overlayState.DismissTimer = new ZTimer(1000);

            ShowOverlayClosure closure = new ShowOverlayClosure();
            closure.overlayState = overlayState;
            closure.listener = this;

            overlayState.DismissTimerDelegate = new ZTimer.TimerFiredDelegate(closure.DismissOverlay);
            overlayState.DismissTimer.OnTimerExpire += overlayState.DismissTimerDelegate;
        }

        /// <summary>
        /// Example: complete arrives before the show timer fires, so ShowTimer is cancelled and
        /// unhooked, DismissTimer is null, notify stays false, no alert is dismissed, and the entry
        /// is removed.
        /// </summary>
        private void DismissOverlay(ZTimer timer, long time, OverlayState overlayState)
        {
            if (overlayState.Complete)
            {
                bool notify = false;

                if (overlayState.ShowTimer != null)
                {
                    overlayState.ShowTimer.Cancel();
                    overlayState.ShowTimer.OnTimerExpire -= overlayState.ShowTimerDelegate;
                    overlayState.ShowTimer = null;
                }

                // A non-null DismissTimer means ShowOverlay ran, so the alert is on screen and
                // must be dismissed.
                if (overlayState.DismissTimer != null)
                {
                    overlayState.DismissTimer.Cancel();
                    overlayState.DismissTimer.OnTimerExpire -= overlayState.DismissTimerDelegate;
                    overlayState.DismissTimer = null;
                    notify = true;
                }

                if (notify)
                {
                    ZAlertManager.Instance.DismissAlert(overlayState.CardOverlay, ZAlertResult.OK);
                }

                // The key is found by matching the value, because this method receives only the
                // state, not the card.
                object cardKey = null;
                foreach (DictionaryEntry entry in SDCardOverlays)
                {
                    if (entry.Value == overlayState)
                    {
                        cardKey = entry.Key;
                        break;
                    }
                }
                if (cardKey != null)
                    SDCardOverlays.Remove(cardKey);
            }
        }
       
        public void Dispose()
        {
            // isDisposed is set here but not read anywhere in this class.
            isDisposed = true;

            ZCardMediaImpl.Instance.OnScan -= cardScanDelegate;
            ZStorageCard.OnStorageCardChange -= cardInsertDelegate;

            // The finalizer has an empty body, so suppressing it only skips a finalization call.
            GC.SuppressFinalize(this);
        }
    }
}
