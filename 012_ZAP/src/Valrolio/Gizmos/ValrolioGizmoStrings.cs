/*
 * Gathers seventeen shared gizmo strings in one string table, ranging from generic labels such as
 * OK and Error to network entry prompts and list states. The static constructor loads Strings
 * once, on first access to any member, then copies each slot into its named field. Index maps each
 * name to the slot it was copied from.
 */
namespace Valrolio.Gizmos {

using ZAP.Core;

public sealed class ValrolioGizmoStrings : ZStringTable {

    public static readonly ZString Loading;
    public static readonly ZString PleaseWait;
    public static readonly ZString OK;
    public static readonly ZString Done;
    public static readonly ZString Error;
    public static readonly ZString ChooseNetwork;
    public static readonly ZString HiddenNetworkLabel;
    public static readonly ZString HiddenNetworkEntryTitle;
    public static readonly ZString HiddenNetworkEntryMessage;
    public static readonly ZString EnterNetworkKey;
    public static readonly ZString NetworkCredentialTitleFmt;
    public static readonly ZString EnterNetworkKeyFmt;
    public static readonly ZString RepairingMedia;
    public static readonly ZString ListStatus;
    public static readonly ZString FindMore;
    public static readonly ZString EmptyList;
    public static readonly ZString ListError;

    public static readonly ZString[] Strings;
    public static readonly string Source = "asset:/Valrolio.Gizmos/ValrolioGizmoStrings.zsb";
    public static readonly int Version = 2;

    static ValrolioGizmoStrings() {
        // Source and Version already hold their initialized values here. The count 17 covers
        // indices 0 through 16 read below, so adding a field means raising it and appending the
        // next index.
        Strings = ZStringTable.Load(Source, Version, 17);
        Loading = Strings[0];
        PleaseWait = Strings[1];
        OK = Strings[2];
        Done = Strings[3];
        Error = Strings[4];
        ChooseNetwork = Strings[5];
        HiddenNetworkLabel = Strings[6];
        HiddenNetworkEntryTitle = Strings[7];
        HiddenNetworkEntryMessage = Strings[8];
        EnterNetworkKey = Strings[9];
        NetworkCredentialTitleFmt = Strings[10];
        EnterNetworkKeyFmt = Strings[11];
        RepairingMedia = Strings[12];
        ListStatus = Strings[13];
        FindMore = Strings[14];
        EmptyList = Strings[15];
        ListError = Strings[16];
    }

    /// <summary>
    /// The members are listed in no particular order. Each value equals the index used in the
    /// static constructor, so reordering members changes nothing, but changing a value breaks
    /// lookups by Index.
    /// </summary>
    public enum Index {
       EnterNetworkKey = 9, // ZAP.Core.ZString
       PleaseWait = 1, // ZAP.Core.ZString
       OK = 2, // ZAP.Core.ZString
       RepairingMedia = 12, // ZAP.Core.ZString
       ListStatus = 13, // ZAP.Core.ZString
       ListError = 16, // ZAP.Core.ZString
       Error = 4, // ZAP.Core.ZString
       HiddenNetworkEntryMessage = 8, // ZAP.Core.ZString
       HiddenNetworkLabel = 6, // ZAP.Core.ZString
       FindMore = 14, // ZAP.Core.ZString
       NetworkCredentialTitleFmt = 10, // ZAP.Core.ZString
       EnterNetworkKeyFmt = 11, // ZAP.Core.ZString
       EmptyList = 15, // ZAP.Core.ZString
       Loading = 0, // ZAP.Core.ZString
       HiddenNetworkEntryTitle = 7, // ZAP.Core.ZString
       Done = 3, // ZAP.Core.ZString
       ChooseNetwork = 5, // ZAP.Core.ZString
    }
}

}
