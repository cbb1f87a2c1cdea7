/*
 * Holds three recommendation messages from one asset. The static constructor runs on first access
 * to any member and places NoFriends, RecommendationSent and Loading at slots 0, 1 and 2, matching
 * Index.
 */
namespace Valrolio.Gizmos {

using ZAP.Core;

public sealed class RecommendationStrings : ZStringTable {

    public static readonly ZString NoFriends;
    public static readonly ZString RecommendationSent;
    public static readonly ZString Loading;

    public static readonly ZString[] Strings;
    public static readonly string Source = "asset:/Valrolio.Gizmos/Recommendation.zsb";
    public static readonly int Version = 2;

    static RecommendationStrings() {
        Strings = ZStringTable.Load(Source, Version, 3);
        NoFriends = Strings[0];
        RecommendationSent = Strings[1];
        Loading = Strings[2];
    }

    public enum Index {
       Loading = 2, // ZAP.Core.ZString
       NoFriends = 0, // ZAP.Core.ZString
       RecommendationSent = 1, // ZAP.Core.ZString
    }
}
}
