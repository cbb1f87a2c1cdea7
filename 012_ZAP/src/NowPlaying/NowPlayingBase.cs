using ZAP.Core;
using ZAP.Graphics;
using ZAP.MediaConductor;
using ZAPlet.Utils;

namespace NowPlaying {

/// <summary>
/// The now-playing applet: a single full-screen PlayerGizmo page. The applet names the conductor
/// model it follows and registers its skins in the player's viewTable.
/// </summary>
public abstract class NowPlayingBase: PageStackZAPlet {
    public abstract void AddPlayerViews(PlayerGizmo player);
    public abstract ZMediaConductorModel NewConductorModel();

    public override void Start(params object[] args) {
        // The views take the player's bounds when they are shown, so it covers the whole screen.
        PlayerGizmo player = new PlayerGizmo(NewConductorModel());
        player.Bounds = ZView.RootView.Bounds;
        AddPlayerViews(player);
        FirstPageGizmo = player;
        base.Start(args);
    }
}

} // namespace NowPlaying
