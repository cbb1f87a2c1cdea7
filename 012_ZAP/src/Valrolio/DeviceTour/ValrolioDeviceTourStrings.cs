/*
 * Supplies the ten localized strings of the device tour as static fields, loaded together from one
 * string-table asset. The static constructor runs on first use of any member, loads Strings, then
 * copies each slot into its named field.
 */
namespace Valrolio.DeviceTour {

using ZAP.Core;

public sealed class ValrolioDeviceTourStrings : ZStringTable {

    public static readonly ZString Back;
    public static readonly ZString Next;
    public static readonly ZString Tour01Title;
    public static readonly ZString Tour01Detail;
    public static readonly ZString Tour03Title;
    public static readonly ZString Tour03Detail;
    public static readonly ZString Tour06Title;
    public static readonly ZString Tour06Detail;
    public static readonly ZString Tour08Title;
    public static readonly ZString Tour08Detail;

    public static readonly ZString[] Strings;
    public static readonly string Source = "asset:/Valrolio.Gizmos/ValrolioDeviceTourStrings.zsb";
    public static readonly int Version = 2;

    static ValrolioDeviceTourStrings() {
        // Source and Version are set by their initializers before this body runs. The reads of
        // indices 0 through 9 below depend on the returned array holding the 10 entries requested.
        Strings = ZStringTable.Load(Source, Version, 10);
        Back = Strings[0];
        Next = Strings[1];
        Tour01Title = Strings[2];
        Tour01Detail = Strings[3];
        Tour03Title = Strings[4];
        Tour03Detail = Strings[5];
        Tour06Title = Strings[6];
        Tour06Detail = Strings[7];
        Tour08Title = Strings[8];
        Tour08Detail = Strings[9];
    }

    /// <summary>
    /// Member order here does not matter. Each value is the Strings slot its field reads in the
    /// static constructor.
    /// </summary>
    public enum Index {
       Tour03Detail = 5, // ZAP.Core.ZString
       Tour08Title = 8, // ZAP.Core.ZString
       Tour01Title = 2, // ZAP.Core.ZString
       Tour06Detail = 7, // ZAP.Core.ZString
       Tour06Title = 6, // ZAP.Core.ZString
       Next = 1, // ZAP.Core.ZString
       Tour01Detail = 3, // ZAP.Core.ZString
       Tour08Detail = 9, // ZAP.Core.ZString
       Back = 0, // ZAP.Core.ZString
       Tour03Title = 4, // ZAP.Core.ZString
    }
}
}
