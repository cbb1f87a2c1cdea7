/*
 * Fills the Artist and Track text gizmos from conductor state or a tuning result. DisplayMediaInfo
 * prefers the media object's metadata. Without metadata it shows the channel's long name, or null
 * when there is no channel, with empty track text. DisplayTuningStatus overwrites both lines with
 * a tuning or channel-unavailable message.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.MediaConductor;
using ZAP.MediaPlayer;
using ZAP.MediaProvider;
using ZAP.MediaUtils;
using ZAP.Network;
using ZAP.Streaming;
using ZAP.Service;
using ZAP.Utils;

namespace NowPlaying {
public class WiFiContentGizmo : Gizmo {
    public TextGizmo Artist;
    public TextGizmo Track;

    public void DisplayMediaInfo(ZMediaConductorState state) {
        if (state.PlayerState != null && state.PlayerState.MediaObject != null) {
            ZMetaData meta = state.PlayerState.MediaObject.MetaData;
            if (meta != null) {
                // Either field alone is enough, so a null artist or title is written through as
                // null.
                if (meta.Artist != null || meta.Title != null) {
                    Artist.Text = meta.Artist;
                    Track.Text = meta.Title;
                    return;
                }
            }
        }

        if (state.Channel != null) {
            Artist.Text = state.Channel.LongName;
        }
        else {
            Artist.Text = null;
        }
        Track.Text = ZStrings.Empty;
    }

    public void DisplayTuningStatus (ZResultCode errorCode) {
        if (errorCode == ZResultCode.OK) {
            Artist.Text = NowPlayingStrings.Tuning;
            Track.Text = null;
        }
        else {
            Artist.Text = NowPlayingStrings.ChannelUnavailable;
            // On failure the second line shows the result code's enum name from ToString, not a
            // localized message.
            Track.Text = new ZString(errorCode.ToString());
        }
    }
}

} // namespace NowPlaying
