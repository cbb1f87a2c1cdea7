using ZAP.Core;
using ZAP.MediaUtils;

namespace Products.NowPlaying
{
    /// <summary>
    /// Interface that the start-up 'options' argument passed to the INowPlaying page
    /// must support.
    /// </summary>
    public interface INowPlayingConductorOptions
    {
        /// <summary>
        /// N/P skin.
        /// </summary>
        bool ShowNowPlaying
        {
            // These options are read-only; the page reads them at start-up and cannot change them.
            get;
        }

        /// <summary>
        /// Playlist name.
        /// </summary>
        ZString PlaylistName
        {
            get;
        }

        /// <summary>
        /// Page to go back to on done.
        /// </summary>
        ZString GoBackTo
        {
            // Names the page to go back to when done.
            get;
        }

        /// <summary>
        /// Skin for NowPlaying.
        /// </summary>
        ZString Skin
        {
            get;
        }
    }
}
