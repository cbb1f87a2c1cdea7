/*
 * Declares a WiFiView subclass that adds nothing and keeps all WiFiView display and error-string
 * behavior.
 */
using Products.NowPlaying;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.MediaConductor;
using ZAP.MediaPlayer;
using ZAP.MediaProvider;
using ZAP.MediaUtils;
using ZAP.Network;
using ZAP.Service;
using ZAP.Sounds;
using ZAP.Streaming;
using ZAP.Utils;

namespace NowPlaying {
public class LaunchCastView : WiFiView {
    public LaunchCastView() {}
}

} // namespace NowPlaying
