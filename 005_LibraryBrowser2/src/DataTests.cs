/*
 * Tests that resolving each library path yields items of exactly one expected media type, and that
 * the child lists of the first artist, album, genre, playlist and mixlist hold the expected
 * element type. Every test funnels into IsValidContentForType, which treats a null or empty list
 * as valid, so an empty library makes every test pass. The tests depend on ZData.Resolve returning
 * live library data, so results follow whatever the library holds at run time.
 */
using System;
using ZAP.Core;
using ZAP.MixMaster;
using ZAP.MediaUtils;
using ZAP.Tests;

namespace LibraryBrowser2
{
    [TestFixture]
    public class DataTests
    {
        /// <summary>
        /// Library paths handed to ZData.Resolve; each test pairs one of them with the exact media
        /// type its entries must have.
        /// </summary>
        static readonly ZString kAllMixlists = new ZString(@"library/Music/Mixlists");
        static readonly ZString kAllPlaylists = new ZString(@"library/Music/Playlists");
        static readonly ZString kAllArtists = new ZString(@"Library/Music/Artists");
        static readonly ZString kAllAlbums = new ZString(@"Library/Music/Albums");
        static readonly ZString kAllGenres = new ZString(@"Library/Music/Genres");
        static readonly ZString kAllSongs = new ZString(@"Library/Music/Songs");

        [Test]
        public void AllArtistsTest()
        {
            bool isValid = IsValidContentForType(ZData.Resolve(kAllArtists), typeof(ZArtistMediaObject));
            Assert.IsTrue(isValid);
        }

        [Test]
        public void AllAlbumsTest()
        {
            bool isValid = IsValidContentForType(ZData.Resolve(kAllAlbums), typeof(ZAlbumMediaObject));
            Assert.IsTrue(isValid);
        }

        [Test]
        public void AllGenresTest()
        {
            bool isValid = IsValidContentForType(ZData.Resolve(kAllGenres), typeof(ZGenreMediaObject));
            Assert.IsTrue(isValid);
        }

        [Test]
        public void AllMixesTest()
        {
            bool isValid = IsValidContentForType(ZData.Resolve(kAllMixlists), typeof(ZMixlistMediaObject));
            Assert.IsTrue(isValid);
        }

        [Test]
        public void AllPlaylistsTest()
        {
            bool isValid = IsValidContentForType(ZData.Resolve(kAllPlaylists), typeof(ZPlaylistMediaObject));
            Assert.IsTrue(isValid);
        }

        [Test]
        public void ArtistAlbumsTest()
        {
            // Only the first artist is checked; with no artists the test asserts nothing and
            // passes. A first entry that is not a ZArtistMediaObject makes the cast throw
            // InvalidCastException, failing the test.
            IZDataList list = ZData.Resolve(kAllArtists);
            if (list.Count > 0)
            {
                ZArtistMediaObject artist = (ZArtistMediaObject)list[0];
                bool isValid = IsValidContentForType(artist.Albums, typeof(ZAlbumMediaObject));
                Assert.IsTrue(isValid);
            }
        }

        [Test]
        public void ArtistTracksTest()
        {
            IZDataList list = ZData.Resolve(kAllArtists);
            if (list.Count > 0)
            {
                ZArtistMediaObject artist = (ZArtistMediaObject)list[0];
                // The match is exact, so tracks whose runtime type derives from ZMediaObject
                // rather than being ZMediaObject itself fail this check.
                bool isValid = IsValidContentForType(artist.Tracks, typeof(ZMediaObject));
                Assert.IsTrue(isValid);
            }
        }

        [Test]
        public void AlbumTracksTest()
        {
            IZDataList list = ZData.Resolve(kAllAlbums);
            if (list.Count > 0)
            {
                ZAlbumMediaObject album = (ZAlbumMediaObject)list[0];
                // Album, genre, playlist and mixlist tracks are read through the Model property
                // rather than a named tracks list.
                bool isValid = IsValidContentForType(album.Model, typeof(ZMediaObject));
                Assert.IsTrue(isValid);
            }
        }

        [Test]
        public void GenreTracksTest()
        {
            IZDataList list = ZData.Resolve(kAllGenres);
            if (list.Count > 0)
            {
                ZGenreMediaObject genre = (ZGenreMediaObject)list[0];
                bool isValid = IsValidContentForType(genre.Model, typeof(ZMediaObject));
                Assert.IsTrue(isValid);
            }
        }

        [Test]
        public void PlaylistTracksTest()
        {
            IZDataList list = ZData.Resolve(kAllPlaylists);
            if (list.Count > 0)
            {
                ZPlaylistMediaObject playList = (ZPlaylistMediaObject)list[0];
                bool isValid = IsValidContentForType(playList.Model, typeof(ZMediaObject));
                Assert.IsTrue(isValid);
            }
        }

        [Test]
        public void MixlistTracksTest()
        {
            IZDataList list = ZData.Resolve(kAllMixlists);
            if (list.Count > 0)
            {
                ZMixlistMediaObject mix = (ZMixlistMediaObject)list[0];
                bool isValid = IsValidContentForType(mix.Model, typeof(ZMediaObject));
                Assert.IsTrue(isValid);
            }
        }

        /// <summary>
        /// Returns true when every entry's runtime type is exactly the given type. Example: a list
        /// of three ZAlbumMediaObject entries checked against ZAlbumMediaObject gives true; the
        /// same list checked against any other type, a base type included, gives false.
        /// </summary>
        bool IsValidContentForType(IZDataList list, Type type)
        {
            // Null and empty lists both count as valid, so a path that resolves to nothing cannot
            // fail a test.
            if (list == null)
            {
                return true;
            }

            if (list.Count == 0)
            {
                return true;
            }

            for (int i = 0; i < list.Count; i++)
            {
                // GetType compares the runtime type exactly; subclasses are not accepted. A null
                // entry would throw NullReferenceException here.
                if (list[i].GetType() != type)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
