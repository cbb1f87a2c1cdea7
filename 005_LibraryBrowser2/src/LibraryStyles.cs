/*
 * Holds the library browser's shared icons and layout constants as static readonly fields, filled
 * once by the static constructor. The nested Component connects this class to the component
 * lifecycle. Its Init calls the empty static Init, whose only purpose is to make the runtime run
 * the static constructor at that point, so the images load at startup and not on the first use of
 * a field. The dependency list is empty, so no other component has to start first.
 */
using System;
using ZAP;
using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;
using Valrolio.Gizmos;

namespace LibraryBrowser2
{
    public class LibraryStyles
    {
        public static readonly ZImage ArtistIcon;
        public static readonly ZImage AlbumIcon;
        public static readonly ZImage SongIcon;
        public static readonly ZImage GenreIcon;
        public static readonly ZImage PlaylistIcon;
        public static readonly ZImage DownloadManagerIcon;
        public static readonly ZImage ShuffleAllIcon;
        public static readonly ZImage DefaultPlaylistIcon;
        public static readonly ZImage DefaultDownloadIcon;
        public static readonly ZImage RecommendedDownloadIcon;
        public static readonly ZImage MixListItemDownloadIcon;
        public static readonly ZImage UnableToDownloadIcon;
        public static readonly ZImage UnableToDownloadMixIcon;
        public static readonly ZImage UnableToDownloadAlbumIcon;
        public static readonly ZImage UnableToDownloadSongIcon;

        public static readonly ZRectangle EmptyTextBounds;
        public static readonly ZAlign PageEmptyTextAlign = ZAlign.Center;
        public static readonly ZAlign PageEmptyTextEllipsis = ZAlign.Right;

        #region ZStyle_Init_Method - DO NOT MODIFY

        static LibraryStyles()
        {
            // The empty-text area starts at offset (5, 7) and is sized from the shared full-screen
            // width and header height, each reduced by 5.
            EmptyTextBounds = new ZRectangle(5, 7, ValrolioStyles.FullScreen.Width - 5, ValrolioStyles.HeaderBounds.Height - 5);
            // The row icons of the library pages, the applet's own images.
            ArtistIcon = new ZImage("asset:/Valrolio.LibraryBrowser/artist.png", false);
            AlbumIcon = new ZImage("asset:/Valrolio.LibraryBrowser/album.png", false);
            SongIcon = new ZImage("asset:/Valrolio.LibraryBrowser/song.png", false);
            GenreIcon = new ZImage("asset:/Valrolio.LibraryBrowser/genre.png", false);
            PlaylistIcon = new ZImage("asset:/Valrolio.LibraryBrowser/playlist.png", false);
            DownloadManagerIcon = new ZImage("asset:/Valrolio.LibraryBrowser/download.png", false);
            ShuffleAllIcon = new ZImage("asset:/Valrolio.LibraryBrowser/shuffle_all.png", false);
            // DefaultPlaylistIcon and DefaultDownloadIcon load the same files as PlaylistIcon and
            // DownloadManagerIcon, but as separate ZImage objects, so each pair looks alike
            // without being the same reference.
            DefaultPlaylistIcon = new ZImage("asset:/Valrolio.LibraryBrowser/playlist.png", false);
            DefaultDownloadIcon = new ZImage("asset:/Valrolio.LibraryBrowser/download.png", false);
            RecommendedDownloadIcon = new ZImage("asset:/Valrolio.LibraryBrowser/download_recommended.png", false);
            MixListItemDownloadIcon = new ZImage("asset:/Valrolio.LibraryBrowser/download_mix.png", false);
            UnableToDownloadIcon = new ZImage("asset:/Valrolio.LibraryBrowser/unable_to_download.png", false);
            UnableToDownloadMixIcon = new ZImage("asset:/Valrolio.LibraryBrowser/unable_to_download_mix.png", false);
            UnableToDownloadAlbumIcon = new ZImage("asset:/Valrolio.LibraryBrowser/unable_to_download_album.png", false);
            UnableToDownloadSongIcon = new ZImage("asset:/Valrolio.LibraryBrowser/unable_to_download_song.png", false);
        }

        /// <summary>
        /// Calling any static member is enough to trigger the static constructor, which is why this
        /// body is empty.
        /// </summary>
        private static void Init()
        {
            /* do nothing - here to force type constructor... */
        }
		#endregion

		#region ZStyle_Component_Class - DO NOT MODIFY

		public class Component : ZComponent
		{
			public Component()
			{
			}

			/// <summary>
			/// Shared by all instances. An empty array means no other component has to be
			/// initialized before this one.
			/// </summary>
			static Type[] dependencies = new Type[] {};

			public override Type[] Dependencies 
			{ 
				get { return dependencies; }
			}

			/// The Init method
			public override void Init()
			{
				// / initialize style constants
				LibraryStyles.Init();
			}

            /// <summary>
            /// Nothing is released here; the static fields keep their images after shutdown.
            /// </summary>
            public override void Shutdown()
            {
                // nothing
            }
        }
        #endregion
    }
}
