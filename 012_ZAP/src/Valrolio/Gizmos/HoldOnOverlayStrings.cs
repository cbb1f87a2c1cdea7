/*
 * Loads the single hold-on overlay message from its asset into Strings and exposes it as Message,
 * which is slot 0, as Index records.
 */
namespace Valrolio.Gizmos {

using ZAP.Core;

public sealed class HoldOnOverlayStrings : ZStringTable {

    public static readonly ZString Message;

    public static readonly ZString[] Strings;
    public static readonly string Source = "asset:/Valrolio.Gizmos/HoldOnOverlay.zsb";
    public static readonly int Version = 2;

    static HoldOnOverlayStrings() {
        Strings = ZStringTable.Load(Source, Version, 1);
        Message = Strings[0];
    }

    public enum Index {
       Message = 0, // ZAP.Core.ZString
    }
}
}
