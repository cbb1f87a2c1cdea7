/*
 * Keeps the USB resource requested. The constructor subscribes this handler to USB events on the
 * current context and requests the resource once; each later USB connect event requests it again.
 * Start creates the single instance only if none exists, and Stop unregisters and clears it, so
 * Stop must only follow a Start.
 */
using ZAP.Core;
using ZAP.Device;
using ZAP.Network;

namespace Valrolio.Toolbox {

  public class MTPPolicy : IZEventHandler {

    internal static readonly ZString sMTPPolicy = "MTPPolicy";
    public ZString Name { get { return sMTPPolicy; } }

		static MTPPolicy instance;

		public static void Start() {
      if (instance == null) { 
        instance = new MTPPolicy();
      }
		}

		public static void Stop() {
			instance.Unregister();
      instance = null;
		}

		internal MTPPolicy() {
			ZEventDistributor.Instance.RequestEvent(typeof(ZUSBEvent));
			ZContext.Context.RegisterEventHandler(this, typeof(ZUSBEvent));
			ZResourceManager.Instance.RequestResource(ZResourceManager.USB);
		}

		private void Unregister() {
			ZContext.Context.UnregisterEventHandler(this, typeof(ZUSBEvent));
			ZEventDistributor.Instance.UnrequestEvent(typeof(ZUSBEvent));
		}

    public bool HandleEvent(ZEvent evt) {
      ZUSBEvent usbEvent = evt as ZUSBEvent;
        
      if (usbEvent != null) {
        // Only connect events act; disconnect events fall through with no change.
        if (usbEvent.Connected) {
          ZResourceManager.Instance.RequestResource(ZResourceManager.USB);
        }
      }
      return false;
    }

  }
}
