/*
 * Shows WiFi signal strength as a slider level with an image overlay that marks connecting,
 * traffic, flight mode or no signal. Apparate draws the current state and then subscribes to
 * signal and status changes; Disapparate unsubscribes. Both delegates are created once so the same
 * instances can be removed.
 */
using System;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Network; 

namespace Products.Gizmos
{
	public class WiFiMeterGizmo : SliderGizmo
	{
    ZWiFiSetup.StatusChangeDelegate myStatusChangeDelegate;
    ZWiFi.SignalStrengthChangeDelegate mySignalStrengthDelegate;
    
    ZWiFi wifi;
    ZWiFiSetup setup;
    ZView overlay;
    
		public WiFiMeterGizmo()
		{
      wifi = ZWiFi.Instance;
      setup = ZWiFiSetup.Instance;
      mySignalStrengthDelegate = new ZWiFi.SignalStrengthChangeDelegate(SignalUpdate);
      myStatusChangeDelegate = new ZWiFiSetup.StatusChangeDelegate(StatusUpdate);
		}

    void ShowOverlay(ZString asset)
    {
      if (overlay == null)
      {
        var animation = new ZAnimation(200);
        overlay = new ZView();
        // The overlay fades in over 200 ms only when it is first created. Later calls just swap
        // its image.
        overlay.Transparency = 0;
        overlay.Bounds = new ZRectangle(0, 0, Bounds.Width, Bounds.Height);
        overlay.AttachTo(this);
        overlay.SetTransparency(255, animation);     
      }
      overlay.Resource = ZView.RootView.GetResource(asset);
    }
    
    void HideOverlay()
    {
      if (overlay != null)
      {
        var animation = new ZAnimation(200);
        overlay.SetTransparency(0, animation);
        // Detaching with the animation lets the fade finish. Clearing the field makes the next
        // ShowOverlay build a new view.
        overlay.Detach(animation);
        overlay = null;
      }
    }
    
    protected virtual void Update(ZWiFiSetupStatus status, int signal, int bytesPerSecond)
    {
      switch (status)
      {
        case ZWiFiSetupStatus.Requesting:
        case ZWiFiSetupStatus.Looking:
        case ZWiFiSetupStatus.Connecting:
        case ZWiFiSetupStatus.Authorizing:
        case ZWiFiSetupStatus.Checking:
          Number = 0;
          ShowOverlay("Wireless/connecting.png"); 
          break; 
        default:
					if (wifi.Connected)
					{
						// Maps a signal percentage onto the slider range, rounding to the nearest
						// step and clamping to it. For example, with a range of 0 to 4 and signal
						// 60, (4 * 60 + 50) / 100 = 2.
						Number = Math.Max(NumberMin, Math.Min((((NumberMax - NumberMin) * signal + 50) / 100) + NumberMin, NumberMax));
            // The traffic overlay appears above 5 * 1024 = 5120 bytes per second.
            if (bytesPerSecond > 5 * 1024)
            {
              ShowOverlay("Wireless/traffic.png");
            }
            else
            {
              HideOverlay(); 
            }
					}
					else if (wifi.FlightMode)
					{
            Number = 0;
            ShowOverlay("Wireless/flightmode.png"); 
					}
					else
					{
            Number = 0;
						ShowOverlay("signalOff.png");
					}
          break; 
      }
    }

    void SignalUpdate(int signal, int bytesPerSecondl)
    {
      Update(setup.Status, signal, bytesPerSecondl);
    }
    
    void StatusUpdate(ZWiFiSetupStatus status)
    {
      // Status changes pass zero traffic, so the traffic overlay is hidden until the next signal
      // update.
      Update(status, wifi.Signal, 0);
    }

    public override void Apparate()
    {
      // Draws the current state before subscribing, so the meter is correct before any change
      // arrives.
      Update(setup.Status, wifi.Signal, 0);
      wifi.OnSignalStrengthChange += mySignalStrengthDelegate;
      setup.OnStatusChange += myStatusChangeDelegate;
      base.Apparate();
    }
    public override void Disapparate()
    {
      wifi.OnSignalStrengthChange -= mySignalStrengthDelegate;
      setup.OnStatusChange -= myStatusChangeDelegate;
      base.Disapparate();
    }
	}
}
