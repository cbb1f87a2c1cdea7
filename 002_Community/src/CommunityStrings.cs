/*
 * Exposes a fixed table of localized UI strings as named static fields. The static constructor
 * loads the whole table from a packaged string asset in one call, sized from the Index enum, and
 * then copies each entry into the field of the same name, so each field equals Strings at its enum
 * position. The enum order therefore has to match the order of entries in the asset, and every
 * field is set before any member of the class is first used.
 */
using ZAP.Core;

namespace Community
{
public sealed class CommunityStrings : ZStringTable
{
	/// <summary>
	/// Each member's numeric value is its position in the loaded table, starting at 0 for
	/// ApplicationTitle; inserting or reordering members shifts every later position, so the asset
	/// has to change in the same way.
	/// </summary>
	public enum Index {
		ApplicationTitle,
		YahooMessengerTitle,
		OthersNearbyTitle,
		RecommendationsTitle,
		FriendRecommendations,
		SignedInAs,
		SignedIn,
		NotSignedIn,
		Connecting,
		Disconnecting,
		FriendsOnline,
		FriendOnline,
		Online,
		Total,
		Discovered,
		NotAllowed,
		Offline,
		Song,
		Songs,
		New,
		GroupsEmptyText,
		FriendsEmptyText,
		RecommendationsEmptyText,
		InvitationReceived,
		From,
		AcceptInvitation,
		AddTo,
		DeclineInvitation,
		SendRecommendationQuestion,
		To,
		SongName,
		Artist,
		Send,
		Cancel,
		ChangeFriendSettings,
		SignOut,
		GetSong,
		GetSongIfAvailable,
		GetAlbum,
		GetAlbumIfAvailable,
		GetMixList,
		SendRecommendation,
		AddToMessengerList,
		AddToMessengerListQuestion,
		ChooseMessengerList,
		InvitationSent,
		DontAdd,
		RemoveSong,
		KeepThisSong
	}

	/// <summary>
	/// Each of these fields holds the table entry at the matching Index position and is set once in
	/// the static constructor; being readonly, none can be reassigned afterwards.
	/// </summary>
	public static readonly ZString ApplicationTitle;
	public static readonly ZString YahooMessengerTitle;
	public static readonly ZString OthersNearbyTitle;
	public static readonly ZString RecommendationsTitle;
	public static readonly ZString FriendRecommendations;
	public static readonly ZString SignedInAs;
	public static readonly ZString SignedIn;
	public static readonly ZString NotSignedIn;
	public static readonly ZString Connecting;
	public static readonly ZString Disconnecting;
	public static readonly ZString FriendsOnline;
	public static readonly ZString FriendOnline;
	public static readonly ZString Online;
	public static readonly ZString Total;
	public static readonly ZString Discovered;
	public static readonly ZString NotAllowed;
	public static readonly ZString Offline;
	public static readonly ZString Song;
	public static readonly ZString Songs;
	public static readonly ZString New;
	public static readonly ZString GroupsEmptyText;
	public static readonly ZString FriendsEmptyText;
	public static readonly ZString RecommendationsEmptyText;
	public static readonly ZString InvitationReceived;
	public static readonly ZString From;
	public static readonly ZString AcceptInvitation;
	public static readonly ZString AddTo;
	public static readonly ZString DeclineInvitation;
	public static readonly ZString SendRecommendationQuestion;
	public static readonly ZString To;
	public static readonly ZString SongName;
	public static readonly ZString Artist;
	public static readonly ZString Send;
	public static readonly ZString Cancel;
	public static readonly ZString ChangeFriendSettings;
	public static readonly ZString SignOut;
	public static readonly ZString GetSong;
	public static readonly ZString GetSongIfAvailable;
	public static readonly ZString GetAlbum;
	public static readonly ZString GetAlbumIfAvailable;
	public static readonly ZString GetMixList;
	public static readonly ZString SendRecommendation;
	public static readonly ZString AddToMessengerList;
	public static readonly ZString AddToMessengerListQuestion;
	public static readonly ZString ChooseMessengerList;
	public static readonly ZString InvitationSent;
	public static readonly ZString DontAdd;
	public static readonly ZString RemoveSong;
	public static readonly ZString KeepThisSong;
	/// <summary>
	/// The full table as returned by Load, in Index order; the named fields refer to its entries.
	/// </summary>
	public static readonly ZString[] Strings;
	/// <summary>
	/// Asset location and version number passed to Load; they are assigned first in the static
	/// constructor because the load call reads them.
	/// </summary>
	public static readonly string Source;
	public static readonly int Version;

	/// <summary>
	/// Runs once, before the first access to any static member of the class.
	/// </summary>
	static CommunityStrings()
	{
	    Source = "asset:/Valrolio.Community/Community.zsb";
	    Version = 1;
	    // The entry count is the last enum value plus one: KeepThisSong is 48, so 49 entries are
	    // requested. A member added after KeepThisSong would fall outside this count unless the
	    // expression is changed to name the new last member.
	    Strings = Load(Source, Version, (int) Index.KeepThisSong + 1);
	    // Each line copies one entry by its enum position, for example Connecting is 8, so
	    // Connecting receives Strings[8]; a field left out of this list stays null.
	    ApplicationTitle = Strings[(int) Index.ApplicationTitle];
	    YahooMessengerTitle = Strings[(int) Index.YahooMessengerTitle];
	    OthersNearbyTitle = Strings[(int) Index.OthersNearbyTitle];
	    RecommendationsTitle = Strings[(int) Index.RecommendationsTitle];
	    FriendRecommendations = Strings[(int) Index.FriendRecommendations];
	    SignedInAs = Strings[(int) Index.SignedInAs];
	    SignedIn = Strings[(int) Index.SignedIn];
	    NotSignedIn = Strings[(int) Index.NotSignedIn];
	    Connecting = Strings[(int) Index.Connecting];
	    Disconnecting = Strings[(int) Index.Disconnecting];
	    FriendsOnline = Strings[(int) Index.FriendsOnline];
	    FriendOnline = Strings[(int) Index.FriendOnline];
	    Online = Strings[(int) Index.Online];
	    Total = Strings[(int) Index.Total];
	    Discovered = Strings[(int) Index.Discovered];
	    NotAllowed = Strings[(int) Index.NotAllowed];
	    Offline = Strings[(int) Index.Offline];
	    Song = Strings[(int) Index.Song];
	    Songs = Strings[(int) Index.Songs];
	    New = Strings[(int) Index.New];
	    GroupsEmptyText = Strings[(int) Index.GroupsEmptyText];
	    FriendsEmptyText = Strings[(int) Index.FriendsEmptyText];
	    RecommendationsEmptyText = Strings[(int) Index.RecommendationsEmptyText];
	    InvitationReceived = Strings[(int) Index.InvitationReceived];
	    From = Strings[(int) Index.From];
	    AcceptInvitation = Strings[(int) Index.AcceptInvitation];
	    AddTo = Strings[(int) Index.AddTo];
	    DeclineInvitation = Strings[(int) Index.DeclineInvitation];
	    SendRecommendationQuestion = Strings[(int) Index.SendRecommendationQuestion];
	    To = Strings[(int) Index.To];
	    SongName = Strings[(int) Index.SongName];
	    Artist = Strings[(int) Index.Artist];
	    Send = Strings[(int) Index.Send];
	    Cancel = Strings[(int) Index.Cancel];
	    ChangeFriendSettings = Strings[(int) Index.ChangeFriendSettings];
	    SignOut = Strings[(int) Index.SignOut];
	    GetSong = Strings[(int) Index.GetSong];
	    GetSongIfAvailable = Strings[(int) Index.GetSongIfAvailable];
	    GetAlbum = Strings[(int) Index.GetAlbum];
	    GetAlbumIfAvailable = Strings[(int) Index.GetAlbumIfAvailable];
	    GetMixList = Strings[(int) Index.GetMixList];
	    SendRecommendation = Strings[(int) Index.SendRecommendation];
	    AddToMessengerList = Strings[(int) Index.AddToMessengerList];
	    AddToMessengerListQuestion = Strings[(int) Index.AddToMessengerListQuestion];
	    ChooseMessengerList = Strings[(int) Index.ChooseMessengerList];
	    InvitationSent = Strings[(int) Index.InvitationSent];
	    DontAdd = Strings[(int) Index.DontAdd];
	    RemoveSong = Strings[(int) Index.RemoveSong];
	    KeepThisSong = Strings[(int) Index.KeepThisSong];
	}
}
}
