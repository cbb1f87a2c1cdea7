/*
 * Shows the video playlist flag as an Enabled/Disabled choice backed directly by the
 * MediaBrowser.Videos.Playlist registry boolean. The flag reads as false when unset and is written
 * on every change.
 */
using ZAP.Core;
using ZAP.Network;

namespace Products.Settings
{
    // Descendent of On/Off node
    public class SetVideoPlaybackMode : SettingsNodeBoolWithStatus
    {
        public SetVideoPlaybackMode()
        {
            Choices.Bracket(IndexTrueOnYes).Label = "Enabled";
            Choices.Bracket(IndexFalseOffNo).Label = "Disabled";
        }


        public override bool Enabled
        {
            get
            {
                bool enabled = ZRegistry.Instance.GetBoolean("MediaBrowser.Videos.Playlist",false);
                return enabled;
            }
            set
            {
                ZRegistry.Instance.SetBoolean("MediaBrowser.Videos.Playlist", value);
            }
        }
    }
}
