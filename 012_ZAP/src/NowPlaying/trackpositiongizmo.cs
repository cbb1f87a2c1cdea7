/*
 * Shows the current track's one-based position and the list count in a text gizmo. The gizmo's
 * initial text serves as the format string.
 */
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.MediaConductor;
using ZAP.MediaPlayer;
using ZAP.MediaUtils;
using Products.NowPlaying;


namespace NowPlaying {
    public class TrackPositionGizmo : TextGizmo {
        private static readonly ZString numberFormat = (ZString)"%,d";

        private ZString positionFormat;

        public override void Apparate() {
            // Captured only once, so a later Apparate cannot replace the format with cleared or
            // formatted text.
            if (positionFormat == null) {
                positionFormat = Text;
                Text = ZStrings.Empty;
            }
            base.Apparate();
        }

        public void SetPosition(int position, int count) {
            // Clears the text when the position exceeds the count. Example: MediaListIndex 4 with
            // count 4 gives position 5 > 4, so the text is cleared.
            if (position <= count) {
                Text = ZI18N.FormatPosition(positionFormat,
                                            new ZString[2] { ZI18N.FormatLong(numberFormat, position), 
                                            ZI18N.FormatLong(numberFormat, count)});
            }
            else {
                Text = null;
            }
        }

        public void DisplayMediaIter(ZMediaConductorState state) {
            SetPosition((state.PlayerState.MediaListIndex + 1), state.PlayerState.MediaListCount);
        }
    };

} // namespace NowPlaying
