/*
 * Provides the inserted and removed messages for an SD card overlay. They are read from one asset
 * into Strings on first access and copied into named fields at slots 0 and 1.
 */
namespace Valrolio.Gizmos {

using ZAP.Core;

public sealed class SDCardListenerStrings : ZStringTable {

    public static readonly ZString Inserted;
    public static readonly ZString Removed;

    public static readonly ZString[] Strings;
    public static readonly string Source = "asset:/Valrolio.Gizmos/SDCardOverlay.zsb";
    public static readonly int Version = 2;

    static SDCardListenerStrings() {
        Strings = ZStringTable.Load(Source, Version, 2);
        Inserted = Strings[0];
        Removed = Strings[1];
    }

    public enum Index {
       Removed = 1, // ZAP.Core.ZString
       Inserted = 0, // ZAP.Core.ZString
    }
}
}
