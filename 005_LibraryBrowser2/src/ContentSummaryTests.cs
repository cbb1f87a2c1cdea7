/*
 * Tests the text built by the static ContentSummary methods for three counts: zero, one and two. A
 * zero count gives ZStrings.Empty, one gives the singular noun and two gives the plural. The
 * combined album/song text joins its two parts with a comma, and the new-item count is shown in
 * parentheses. Each test makes one call and compares the result with == against a fixed expected
 * string, so the tests share no state and can run in any order.
 */
namespace LibraryBrowser2
{
    using LibraryBrowser2.PELVAVEL;
    using ZAP.Core;
    using ZAP.Network;
    using Valrolio.Gizmos;
    using ZAP.Tests;

    //  Tests the summary text string logic of the ContentSummary class
    [TestFixture]
    public class ContentSummaryTests
    {
        /// <summary>
        /// Empty constructor: the fixture has no setup, and each test builds everything it needs.
        /// </summary>
        public ContentSummaryTests()
        {
        }
        
        //////////////////////////////
        //  Album tests

        [Test] public void AlbumSummaryEmptyTest()
        {
            // Zero albums gives an empty string, not "0 albums". The empty-case asserts carry no
            // failure message, unlike the others.
            ZString summary = ContentSummary.GetSummaryForAlbumCount(0);
            Assert.IsTrue(
                summary == ZStrings.Empty);
        }
        
        [Test] public void AlbumSummarySingleTest()
        {
            // A count of exactly one selects the singular noun "album".
            ZString summary = ContentSummary.GetSummaryForAlbumCount(1);
            Assert.IsTrue(
                summary == new ZString("1 album"),
                "GetSummaryForAlbumCount(1) didn't return \"1 album\"");
        }
        
        [Test] public void AlbumSummaryPluralTest()
        {
            // Two is the smallest count that selects the plural form.
            ZString summary = ContentSummary.GetSummaryForAlbumCount(2);
            Assert.IsTrue(
                summary == new ZString("2 albums"),
                "GetSummaryForAlbumCount(2) didn't return \"2 albums\"");
        }

        //////////////////////////////
        //  Song tests
        
        [Test] public void SongSummaryEmptyTest()
        {
            // The song formatter follows the same zero, one and many rule as the album formatter.
            ZString summary = ContentSummary.GetSummaryForSongCount(0);
            Assert.IsTrue(
                summary == ZStrings.Empty);
        }
        
        [Test] public void SongCountSingleTest()
        {
            ZString summary = ContentSummary.GetSummaryForSongCount(1);
            Assert.IsTrue(
                summary == new ZString("1 song"),
                "GetSummaryForSongCount(1) didn't return \"1 song\"");
        }
        
        [Test] public void SongCountPluralTest()
        {
            ZString summary = ContentSummary.GetSummaryForSongCount(2);
            Assert.IsTrue(
                summary == new ZString("2 songs"),
                "GetSummaryForSongCount(2) didn't return \"2 songs\"");
        }

        //////////////////////////////
        //  Album/song tests
        
        [Test] public void AlbumSongCountsEmptyTest()
        {
            // When both counts are zero the result is empty, so neither a part nor the separator
            // appears.
            ZString summary = ContentSummary.GetSummaryForAlbumSongCounts(0, 0);
            Assert.IsTrue(
                summary == ZStrings.Empty);
        }
        
        [Test] public void AlbumSongCountsEmptyAlbumTest()
        {
            // Zero albums drops the album part and the ", " separator together, leaving only "1
            // song".
            ZString summary = ContentSummary.GetSummaryForAlbumSongCounts(0, 1);
            Assert.IsTrue(
                summary == new ZString("1 song"),
                "GetSummaryForAlbumSongCounts(0, 1) didn't return \"1 song\"");
        }
        
        [Test] public void AlbumSongCountsSingleTest()
        {
            // The album part always comes before the song part, joined by a comma and a space, and
            // each part is pluralised on its own count.
            ZString summary = ContentSummary.GetSummaryForAlbumSongCounts(1, 1);
            Assert.IsTrue(
                summary == new ZString("1 album, 1 song"),
                "GetSummaryForAlbumSongCounts(1, 1) didn't return \"1 album, 1 song\"");
        }
        
        [Test] public void AlbumSongCountsPluralTest()
        {
            ZString summary = ContentSummary.GetSummaryForAlbumSongCounts(2, 2);
            Assert.IsTrue(
                summary == new ZString("2 albums, 2 songs"),
                "GetSummaryForAlbumSongCounts(2, 2) didn't return \"2 albums, 2 songs\"");
        }
        
        //////////////////////////////
        //  New item tests
        
        [Test] public void NewCountEmptyTest()
        {
            // Zero new items gives an empty string, so no "(0 new)" text is produced.
            ZString summary = ContentSummary.GetSummaryForNewCount(0);
            Assert.IsTrue(
                summary == ZStrings.Empty);
        }
        
        [Test] public void NewCountSingleTest()
        {
            ZString summary = ContentSummary.GetSummaryForNewCount(1);
            // The parentheses are part of the returned text, and the format has no noun, so one
            // and many differ only in the number.
            Assert.IsTrue(
                summary == new ZString("(1 new)"),
                "GetSummaryForNewCount(1) didn't return \"(1 new)\"");
        }
        
        [Test] public void NewCountPluralTest()
        {
            ZString summary = ContentSummary.GetSummaryForNewCount(2);
            Assert.IsTrue(
                summary == new ZString("(2 new)"),
                "GetSummaryForNewCount(2) didn't return \"(2 new)\"");
        }
        
        [Test] public void SongAndNewCountTest()
        {
            // Zero songs empties the whole summary even though the new count is one, so the new
            // part is never shown on its own.
            ZString summary = ContentSummary.GetSummaryForSongAndNewCounts(0, 1);
            Assert.IsTrue(
                summary == ZStrings.Empty);
        }
        
        [Test] public void SongAndNewCountPluralTest()
        {
            // The song part and the parenthesised new part are separated by a single space: "2
            // songs" + " " + "(2 new)".
            ZString summary = ContentSummary.GetSummaryForSongAndNewCounts(2, 2);
            Assert.IsTrue(
                summary == new ZString("2 songs (2 new)"),
                "GetSummaryForSongAndNewCounts(2, 2) didn't return \"2 songs (2 new)\"");
        }
    }
}
