/*
 * Loads a five-entry string table from a packaged asset in the static constructor and exposes each
 * entry as a named static field, chosen by its Index value.
 */
using System;
using ZAP.Core;

namespace NowPlayingRating
{
    public sealed class RatingStrings : ZStringTable
    {
        public enum Index
        {
            Hate = 0,
            Two = 2,
            Four = 4,
            Three = 3,
            One = 1,
        };
        
        public static readonly ZString Hate;
        public static readonly ZString One;
        public static readonly ZString Two;
        public static readonly ZString Three;
        public static readonly ZString Four;
        public static readonly ZString[] Strings;
        public static readonly string Source = "asset:/Valrolio.NowPlaying/Rating.zsb";
        public static readonly int Version = 1;
        
        static RatingStrings()
        {
            // Five entries are requested, one per Index value 0 through 4. Each field reads the
            // slot for its enum value, so the out-of-order enum declaration does not change which
            // string a field gets.
            Strings = ZStringTable.Load(Source, Version, 5);
            Hate = Strings[(int)Index.Hate];
            One = Strings[(int)Index.One];
            Two = Strings[(int)Index.Two];
            Three = Strings[(int)Index.Three];
            Four = Strings[(int)Index.Four];
        }
    }
}
