/*
 * Shows a volume overlay whenever a volume-changed event arrives, reusing one overlay args object
 * for the listener's lifetime. The first event creates it as a system alert on the hold layer with
 * a timeout of 1500. Every event, including the first, copies the new level and mute state into it
 * and shows it again.
 */
using System;
using ZAP.Core;
using ZAP.Utils;

using Products.Gizmos;
using Valrolio.Gizmos;
using ZAP.Sounds;

namespace UIManager
{
    public class VolumeChangeListener : IZEventHandler, IDisposable
    {
        ValrolioVolumeOverlayArgs volumeOverlay;
        bool stopped = true; // must start stopped

        public VolumeChangeListener()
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
        /// The finalizer falls back to Stop through Dispose. Stop does nothing if the listener is
        /// already stopped.
        /// </summary>
        ~VolumeChangeListener()
        {
            Dispose();
        }

        public void Start()
        {
            if (stopped)
            {
                stopped = false;

                ZContext.Context.RegisterEventHandler(this, typeof(ZVolumeChangedEvent));
                ZEventDistributor.Instance.RequestEvent(typeof(ZVolumeChangedEvent));
            }
        }

        public void Stop()
        {
            if (!stopped)
            {
                stopped = true;

                ZContext.Context.UnregisterEventHandler(this, typeof(ZVolumeChangedEvent));
                ZEventDistributor.Instance.UnrequestEvent(typeof(ZVolumeChangedEvent));
            }
        }

        public virtual bool HandleEvent(ZEvent evt)
        {
            ZVolumeChangedEvent volChanged = evt as ZVolumeChangedEvent;

            if (volChanged != null)
            {
                // Created on the first event and never cleared, so later volume changes update the
                // same overlay instead of creating new ones.
                if (volumeOverlay == null)
                {
                    volumeOverlay = new ValrolioVolumeOverlayArgs();
                    // Hard-code "system" to be true.
                    volumeOverlay.System = true;
                    volumeOverlay.Layer = ValrolioStyles.HoldLayer;
                    volumeOverlay.Timeout = 1500;
                }

                volumeOverlay.Level = volChanged.Level;
                volumeOverlay.Muted = volChanged.Muted;

                ZAlertManager.Instance.ShowAlert(volumeOverlay);

                // Returns true for volume events and false for any other event.
                return true;
            }

            return false;
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
