/*
 * Shows the current media's artist and title in two text gizmos, or a no-information message when
 * neither is known.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.MediaConductor;
using ZAP.MediaPlayer;
using ZAP.MediaUtils;

namespace NowPlaying {

public class ContentGizmo : Gizmo {
    public TextGizmo Artist;
    public TextGizmo Track;

    public virtual void DisplayMediaInfo(ZMediaConductorState state) {
        if (state.PlayerState != null && state.PlayerState.MediaObject != null) {
            ZMetaData meta = state.PlayerState.MediaObject.MetaData;
            if (meta != null) {
                if (meta.Artist != null || meta.Title != null) {
                    Artist.Text = meta.Artist;
                    // A null title, or one equal to the artist, becomes empty text so the same
                    // words are not shown twice.
                    Track.Text = (meta.Title != null && !(meta.Title.Equals(meta.Artist))) ? meta.Title : ZStrings.Empty;
                    return;
                }
            }
        }
        Artist.Text = NowPlayingStrings.NoInformation;
        Track.Text = ZStrings.Empty;
    }
}

} // NameSpace
