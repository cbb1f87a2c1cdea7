namespace Valrolio.Gizmos {

using ZAP.Core;

/// <summary>
/// Texts for the request confirmation overlay.
/// </summary>
public sealed class RequestConfirmationStrings : ZStringTable {

    public static readonly ZString RequestAdded;
    public static readonly ZString ToDownloadManager;

    public static readonly ZString[] Strings;
    public static readonly string Source = "asset:/Valrolio.Gizmos/RequestConfirmationOverlay.zsb";
    public static readonly int Version = 2;

    static RequestConfirmationStrings() {
        Strings = ZStringTable.Load(Source, Version, 2);
        RequestAdded = Strings[0];
        ToDownloadManager = Strings[1];
    }

    public enum Index {
       ToDownloadManager = 1, // ZAP.Core.ZString
       RequestAdded = 0, // ZAP.Core.ZString
    }
}
}
