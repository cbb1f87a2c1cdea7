using ZAP.Core;
using ZAP.MediaProvider;

namespace NowPlaying
{
    /// <summary>
    /// Interface for WiFi skins that display the channel info.
    /// </summary>
    public interface IWiFiSkin
    {
        /// <summary>
        /// Reports a tuning result on the skin; ZResultCode.OK is 0 and errors are negative.
        /// </summary>
        void DisplayTuningStatus( ZResultCode errorCode );
        void DisplayChannelInfo( ZChannel channel );
    }
}
