/*
 * Loads six MTP status strings from one asset and exposes them two ways: as the ConnectionState
 * array and as six named fields that read the same slots 0 through 5.
 */
namespace Valrolio.Gizmos {

using ZAP.Core;

public sealed class MtpListenerStrings : ZStringTable {

    /// <summary>
    /// Its initializer allocates six slots before the static constructor body runs, so the copy
    /// loop below can fill them.
    /// </summary>
    public static readonly ZString[] ConnectionState = new ZString[6];
    public static readonly ZString UnknownState;
    public static readonly ZString Started;
    public static readonly ZString LoadingSongs;
    public static readonly ZString LoadingAlbums;
    public static readonly ZString LoadingFolders;
    public static readonly ZString LoadingPlaylists;

    public static readonly ZString[] Strings;
    public static readonly string Source = "asset:/Valrolio.Gizmos/MtpStatusListener.zsb";
    public static readonly int Version = 2;

    static MtpListenerStrings() {
        Strings = ZStringTable.Load(Source, Version, 6);
        for (int i0 = 0; i0 < 6; ++i0) {
            ConnectionState[i0] = Strings[0 + i0];
        }
        UnknownState = Strings[0 + 0];
        Started = Strings[0 + 1];
        LoadingSongs = Strings[0 + 2];
        LoadingAlbums = Strings[0 + 3];
        LoadingFolders = Strings[0 + 4];
        LoadingPlaylists = Strings[0 + 5];
    }

    public enum Index {
       LoadingFolders = 4, // ZAP.Core.ZString
       /// <summary>
       /// ConnectionState and UnknownState share value 0 because the array starts at the first
       /// slot. Its other five entries are Started through LoadingPlaylists, at values 1 to 5.
       /// </summary>
       ConnectionState = 0, // ZAP.Core.ZString[6]
       LoadingSongs = 2, // ZAP.Core.ZString
       LoadingPlaylists = 5, // ZAP.Core.ZString
       UnknownState = 0, // ZAP.Core.ZString
       Started = 1, // ZAP.Core.ZString
       LoadingAlbums = 3, // ZAP.Core.ZString
    }
}
}
