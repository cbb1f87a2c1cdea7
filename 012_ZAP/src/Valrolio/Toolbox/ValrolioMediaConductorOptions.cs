/*
 * Holds the settings handed to the media conductor when it opens playback: which skin to show,
 * whether to show the now-playing view, which playlist name to use and which context to return to.
 * The static names pair display skins with zaplet identifiers for callers to choose from, and each
 * instance only stores the values it is given, applying no checks of its own.
 */
using ZAP;
using ZAP.Core;

using ZAP.MediaConductor;
using Products.NowPlaying;


namespace Valrolio.Toolbox
{
    /// <summary>
    /// Contains information for the consumption of our media conductor.  
    /// </summary>
    public class ValrolioMediaConductorOptions : ZMediaConductorOptions,
                                                INowPlayingConductorOptions
    {
        public static readonly ZString LibrarySkin = new ZString("Library Skin");
        public static readonly ZString InternetSkin = new ZString("Internet Skin");
        public static readonly ZString VideoSkin = new ZString("Video Skin");
        public static readonly ZString GenericSkin = new ZString("Generic Skin");

        public static readonly ZString LibraryZaplet = new ZString("Valrolio.Library");
        public static readonly ZString InternetZaplet = new ZString("Valrolio.SIRBrowser");
        public static readonly ZString VideoZaplet = new ZString("Valrolio.MediaBrowser");

        //members
        private bool showNowPlaying = true;
        private ZString playlistName = ZStrings.Empty;
        /// <summary>
        /// Evaluated as each instance is constructed, so by default the conductor goes back to
        /// whichever context was current at that moment.
        /// </summary>
        private ZString goBackTo = ZContext.Context.Name;
        private ZString skin = ZStrings.Empty;

        /// <summary>
        /// Only the skin is required up front; the other settings keep their defaults (now-playing
        /// shown, empty playlist name) until set through the properties.
        /// </summary>
        public ValrolioMediaConductorOptions(ZString skin)
        {
            this.skin = skin;
        }

        public bool ShowNowPlaying
        {
            set
            {
                showNowPlaying = value;
            }
            get
            {
                return showNowPlaying;
            }
        }

        public ZString PlaylistName                                     
        {
            set
            {
                playlistName = value;
            }
            get
            {
                return playlistName;
            }
        }

        public ZString GoBackTo
        {
            set
            {
                goBackTo = value;
            }
            get
            {
                return goBackTo;
            }
        }

        public ZString Skin
        {
            set
            {
                skin = value;
            }
            get
            {
                return skin;
            }
        }
    }//class EmerestMediaConductorOptions
}//namespace Valrolio.Toolbox
