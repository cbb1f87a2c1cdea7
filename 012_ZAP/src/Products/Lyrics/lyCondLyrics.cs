using System;
using System.Collections;

using ZAP;
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Gizmos;
using ZAP.MediaUtils;

namespace Products.Lyrics
{
    /// <summary>
    /// The one and only lyrics manager
    /// </summary>
    /// <remarks>
    /// This Class is a singleton
    /// </remarks>
    public class LyricsManager
    {
        // This is a singleton...
        private static LyricsManager instance;
        private LyricsManager()
        {
        }
        public static readonly ZString sLyricFileFormat = "zsm:/user/{0}.xml";
        public static readonly ZString sId = "id";
        public static readonly ZString sStart = "start";

        /// <summary>
        /// Created lazily on first request. Later calls return the same instance.
        /// </summary>
        public static LyricsManager GetInstance()
        {
            if ( instance == null ) {
                instance = new LyricsManager();
            }
            return instance;
        }

        /// <summary>
        /// Get the lyric for this MediaObject
        /// </summary>
        /// <param name="zmo">the MediaObject, if it has lyrics</param>
        /// <param name="maxSizeText">ZText instance to measure length in order to split longer lines</param>
        /// <param name="maxwidth">width of screen <see cref="maxSizeText"/></param>
        /// <returns>the Lyric instance or null if none could be loaded</returns>
        public Lyric GetLyric(ZMediaObject zmo, ZText maxSizeText, int maxwidth)
        {
            // Returns null on a null media object or measuring text, or a width of 0 or less,
            // without touching the file system.
            if ( zmo == null || maxSizeText == null || maxwidth <= 0 ) {
                return null;
            }
            return LoadLyric(zmo, maxSizeText, maxwidth);
        }

        /// <summary>
        /// Get the id for lyric lookup for this MediaObject
        /// </summary>
        /// <param name="zmo">the MediaObject</param>
        /// <returns>id as ZString</returns>
        public static ZString GetMediaObjectId(ZMediaObject zmo)
        {
            if (zmo != null && zmo.URI != null) {
                return zmo.URI;
            } else {
                return null;
            }
        }

        private Lyric LoadLyric(ZMediaObject zmo, ZText maxSizeText, int maxwidth) {
            ZString lyricFile = GetLyricFile(GetMediaObjectId(zmo));
            if ( lyricFile != null && new ZUri(lyricFile).Exists()) {
                ZXML zxml = new ZXML();
                // Splitting must come before interpolation so the pieces it creates get times too.
                Lyric lyric = ParseLyricXMLNode(zxml.Parse(lyricFile), zmo);
                // split longer lines if possible
                lyric.SplitLongLines(maxSizeText, maxwidth);
                // now interpolate time between lines that do not have defined positions
                lyric.InterpolateTiming();
                lyric.Dump();
                return lyric;
            } else {
                return null;
            }
       }

        /// <summary>
        /// Check if there is a lyric file matching this id
        /// </summary>
        /// <param name="searchId">the MediaObjects URI</param>
        /// <returns>true if lyric file for this id is found, false otherwise</returns>
        /// <see cref="LyricsManager::GetMediaObjectId"/>
        public bool HasLyricAvailable(ZString searchId)
        {
            // Returns false for a null or empty id before any file name is built.
            if ( ZString.IsNullOrEmpty(searchId)) { return false; }
            ZString lyricFile = GetLyricFile(searchId);
            return lyricFile != null && new ZUri(lyricFile).Exists();
        }

        private Lyric ParseLyricXMLNode(ZXMLNode lyricNode, ZMediaObject zmo) {
            Lyric lyric = new Lyric(zmo);
            // <xml> <lyric> <line>
            for ( ZXMLNode node = lyricNode.Child; node != null; node = node.Next ) {
                for ( ZXMLNode lp = node.Child; lp != null; lp = lp.Next ) {
                    ZString docStartTime = lp.GetAttributeValue(LyricsManager.sStart);
                    // A line without a start attribute gets UNDEFINED and is timed later by
                    // InterpolateTiming.
                    int startTime = docStartTime != null ? docStartTime.ParseInt() : Line.UNDEFINED;
                    ZString text = lp.Value.Trim();
                    Line line = new Line(text, startTime);
                    lyric.AddLine(line);
                }
            }

            return lyric;
        }

        private ZString GetLyricFile(ZString uri) {
            if ( ZString.IsNullOrEmpty(uri)) {
                return null;
            }
            // A file name is built only when the last '.' comes after the last '/'; otherwise no
            // lyric file is looked up.
            int lastPathSegmentEnd = uri.LastIndexOf('/');
            int lastPathSegmentStart = uri.LastIndexOf('.');
            if ( lastPathSegmentEnd > -1 && lastPathSegmentEnd < lastPathSegmentStart ) {
                ZString lastPathSegment = uri.Substring(lastPathSegmentEnd + 1, lastPathSegmentStart);
                return ZString.Format(sLyricFileFormat, lastPathSegment);
            }
            return null;
        }
    }


    /// <summary>
    /// Holds a song's lines in display order, always ending with an empty-text line placed at the
    /// media's duration. AddLine keeps that end line last.
    /// </summary>
    public class Lyric
    {
        /// <summary>
        /// Start a new Lyric
        /// </summary>
        /// <param name="zmo">the MediaObject containing the lyric information</param>
        public Lyric(ZMediaObject zmo) {
            Id = LyricsManager.GetMediaObjectId(zmo);
            lines = new ArrayList();
            duration = 0;
            // Duration is still 0 here, so this call appends the end line rather than moving an
            // existing one.
            SetMediaDuration(zmo.Duration);
        }

        private ZString id;
        private ArrayList lines;
        private int duration; // in milliseconds

        /// <summary>
        /// Returns the number of lines
        /// </summary>
        public int Count {
            get { return lines.Count; }
        }

        /// <summary>
        /// Gets/Sets the id for this lyrics instance
        /// </summary>
        public ZString Id {
            get { return id; }
            set { id = value; }
        }

        /// <summary>
        /// Update the lyrics with the media's duration
        /// </summary>
        /// <param name="duration">the duration of the media in milliseconds</param>
        public void SetMediaDuration(int duration) {
            // add the 'last' lyric with an empty text at duration point
            // to ease locating the last lyric after the initial reading
            Line endLine = this.duration != 0 ? (Line)lines[lines.Count-1] : new Line(ZStrings.Empty, duration);
            if (this.duration == 0) {
                AddLine(endLine);
            }
            if (duration != this.duration) {
                endLine.StartTimeInMs = duration;
            }
            this.duration = duration;
        }

        /// <summary>
        /// Check lines against a maximum with and split where needed
        /// </summary>
        /// <param name="maxSizeText">the text to get the length of a given string</param>
        /// <param name="maxwidth">the width available to display the text</param>
        public void SplitLongLines(ZText maxSizeText, int maxwidth) {
            // The count is re-read each pass because pieces are inserted into the list while it is
            // walked.
            for ( int i=0; i<lines.Count; i++ ) {
                Line l = (Line)lines[i];
                ZText newText = new ZText(l.Text, maxSizeText.Font, maxSizeText.Size, maxSizeText.ARGB);
                ArrayList lt = newText.GetLines(maxwidth);
                if ( lt.Count > 1 ) {
                    l.Text = (ZString)lt[0];
                    for ( int j=1; j<lt.Count; j++ ) {
                        // Pieces after the first get UNDEFINED times so that InterpolateTiming
                        // spreads them between the original line's time and the next known time.
                        lines.Insert(i+j, new Line((ZString)lt[j], Line.UNDEFINED));
                    }
                    // Skips the pieces just inserted so they are not measured and split again.
                    i += (lt.Count-1);
                }
            }
        }

        /// <summary>
        /// Interpolate times for undefined lines
        /// </summary>
        public void InterpolateTiming() {
            // Lines are filled front to back, so each gap uses the time just given to the line
            // before it. With 1000 ms at index 2 and 4000 ms at index 5, index 3 gets
            // (4000-1000)/3+1000 = 2000 and index 4 gets (4000-2000)/2+2000 = 3000.
            for ( int lp=0; lp<lines.Count; lp++ ) {
                Line line = (Line)lines[lp];
                if (line.StartTimeInMs == Line.UNDEFINED) {
                    InterpolateTiming(line, lp);
                }
            }
        }

        /// <summary>
        /// Only times above 0 count as known ahead. If no later line has one, the line keeps
        /// UNDEFINED.
        /// </summary>
        private void InterpolateTiming(Line line, int atIndex) {
            // first case: if first then zero.
            if ( atIndex == 0) { 
                line.StartTimeInMs = 0; 
            }
            else {
                int beforeIndex = atIndex-1;
                int timeBefore = ((Line)lines[beforeIndex]).StartTimeInMs;
                // look forward and get first available timing stamp and then interpolate over count of lines
                int afterIndex = atIndex;
                for (; afterIndex<lines.Count; afterIndex++) {
                    Line after = (Line)lines[afterIndex];
                    int timeAfter = after.StartTimeInMs;
                    if (timeAfter > 0) {
                        line.StartTimeInMs = ((timeAfter - timeBefore) / (afterIndex - beforeIndex)) + timeBefore;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Debug output of lines
        /// </summary>
        public void Dump() {
            foreach (Line l in lines) {
                System.Diagnostics.Debug.WriteLine(l.Text);
            }
        }

        /// <summary>
        /// Add another line
        /// </summary>
        /// <param name="line"></param>
        public void AddLine(Line line) {
            // Once a duration is set, new lines go in before the end line so it stays last.
            int index = lines.Count - ((duration == 0) ? 0 : 1);
            lines.Insert(index, line);
        }

        /// <summary>
        /// Returns the highest index whose start time is at or before the position, or -1 when the
        /// position is before every line. Lines still at UNDEFINED (-1) match any position of 0 or
        /// more.
        /// </summary>
        public int IndexOf(int positionInMs) {
            int lineCounter = -1;
            for ( int lp=0; lp<lines.Count; lp++ ) {
                Line line = (Line)lines[lp];
                if (positionInMs >= line.StartTimeInMs) {
                    lineCounter = lp;
                }
            }
            return lineCounter;
        }

        public Line GetLineAt(int index) {
            return (Line)lines[index];
        }
    }


    /// <summary>
    /// One line of a lyric containing the line text and the start time
    /// </summary>
    /// <remarks>
    /// This class holds the start time in milliseconds, so media objects providing this information
    /// see 'WMContainer' for reading and 'ZMediaObject::Duration' for setting duration information
    /// </remarks>
    public class Line
    {
        public Line() {}

        public Line(ZString text, int start) {
            Text = text;
            StartTimeInMs = start;
        }

        public static readonly int UNDEFINED = -1;

        private ZString text;
        private int startTimeInMs;

        /// <summary>
        /// Set/Get the text part of this Lyric line
        /// </summary>
        public ZString Text {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// Set/Get the start time for this lyric line in milliseconds
        /// </summary>
        public int StartTimeInMs {
            get { return startTimeInMs; }
            set { startTimeInMs = value; }
        }


    }

}
