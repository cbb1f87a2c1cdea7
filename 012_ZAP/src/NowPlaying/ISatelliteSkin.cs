using ZAP.Core;
using ZAP.MediaProvider;

namespace NowPlaying
{
    /// <summary>
    /// Interface for Satellite skins that display the channel info.
    /// </summary>
    public interface ISatelliteSkin
    {
        /// <summary>
        /// Shows the given channel's information on the skin.
        /// </summary>
        void DisplayChannelInfo( ZChannel channel );
    }
}
