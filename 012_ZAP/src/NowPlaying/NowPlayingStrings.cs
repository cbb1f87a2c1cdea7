/*
 * Loads the Now Playing string table from the NowPlaying.zsb asset and exposes each entry as a
 * named static ZString. The static constructor runs on first use of any static member. It loads 38
 * strings at version 1 and copies each array slot into the field of the same name. The Index enum
 * gives the same slot numbers, so a name, its enum value and its array position must agree. For
 * example, BatteryLow is 9 in the enum and is assigned from Strings[9]. Adding a string means
 * adding an enum member, a field and an assignment, and raising the count passed to Load.
 */
using ZAP.Core;
namespace NowPlaying
{
public sealed class NowPlayingStrings : ZStringTable
{
	/// <summary>
	/// The members are not listed in numeric order. Their values are the array positions, from 0 to
	/// 37.
	/// </summary>
	public enum Index
	{
		OperationTimeoutError = 18,
		InvalidAccountPermissions = 37,
		UnsupportedSamplerateError = 4,
		ProtocolError = 33,
		HostNotFoundError = 20,
		SSLConnectError = 19,
		CorruptDataError = 7,
		ASFUnsupportedPayloadError = 3,
		ConnectFailedError = 21,
		ServiceFailedError = 31,
		Locked = 8,
		ConnectionLostError = 27,
		TimeoutError = 25,
		ServerError = 22,
		UnsupportedError = 23,
		StreamServiceError = 28,
		CouldntResolveHostError = 16,
		SignalLostError = 29,
		UnknownErrorFormat = 0,
		LoginSessionExistsError = 35,
		FormatError = 26,
		ChannelUnavailable = 11,
		DRMFailureError = 2,
		NoInformation = 10,
		NotReachableError = 30,
		NoInternetError = 14,
		BatteryLow = 9,
		ServiceError = 36,
		NoWifiError = 6,
		Tuning = 12,
		HttpError = 15,
		NoNetworkError = 13,
		UnauthorizedError = 24,
		EndOfStreamError = 32,
		CouldntConnectError = 17,
		NotEnoughDataError = 5,
		DebugErrorFormat = 1,
		UnknownStreamError = 34,
	}

	public static readonly ZString UnknownErrorFormat;
	public static readonly ZString DebugErrorFormat;
	public static readonly ZString DRMFailureError;
	public static readonly ZString ASFUnsupportedPayloadError;
	public static readonly ZString UnsupportedSamplerateError;
	public static readonly ZString NotEnoughDataError;
	public static readonly ZString NoWifiError;
	public static readonly ZString CorruptDataError;
	public static readonly ZString Locked;
	public static readonly ZString BatteryLow;
	public static readonly ZString NoInformation;
	public static readonly ZString ChannelUnavailable;
	public static readonly ZString Tuning;
	public static readonly ZString NoNetworkError;
	public static readonly ZString NoInternetError;
	public static readonly ZString HttpError;
	public static readonly ZString CouldntResolveHostError;
	public static readonly ZString CouldntConnectError;
	public static readonly ZString OperationTimeoutError;
	public static readonly ZString SSLConnectError;
	public static readonly ZString HostNotFoundError;
	public static readonly ZString ConnectFailedError;
	public static readonly ZString ServerError;
	public static readonly ZString UnsupportedError;
	public static readonly ZString UnauthorizedError;
	public static readonly ZString TimeoutError;
	public static readonly ZString FormatError;
	public static readonly ZString ConnectionLostError;
	public static readonly ZString StreamServiceError;
	public static readonly ZString SignalLostError;
	public static readonly ZString NotReachableError;
	public static readonly ZString ServiceFailedError;
	public static readonly ZString EndOfStreamError;
	public static readonly ZString ProtocolError;
	public static readonly ZString UnknownStreamError;
	public static readonly ZString LoginSessionExistsError;
	public static readonly ZString ServiceError;
	public static readonly ZString InvalidAccountPermissions;

	/// <summary>
	/// This holds the whole loaded table, indexed by the Index values.
	/// </summary>
	public static readonly ZString[] Strings;
	public static readonly string Source = "asset:/NowPlaying/NowPlaying.zsb";
	public static readonly int Version = 1;

	static NowPlayingStrings()
	{
		// The count of 38 equals the highest index, 37, plus one. If it were smaller, the
		// assignments below would run past the array.
		Strings = ZStringTable.Load(Source, Version, 38);
		UnknownErrorFormat = Strings[0];
		DebugErrorFormat = Strings[1];
		DRMFailureError = Strings[2];
		ASFUnsupportedPayloadError = Strings[3];
		UnsupportedSamplerateError = Strings[4];
		NotEnoughDataError = Strings[5];
		NoWifiError = Strings[6];
		CorruptDataError = Strings[7];
		Locked = Strings[8];
		BatteryLow = Strings[9];
		NoInformation = Strings[10];
		ChannelUnavailable = Strings[11];
		Tuning = Strings[12];
		NoNetworkError = Strings[13];
		NoInternetError = Strings[14];
		HttpError = Strings[15];
		CouldntResolveHostError = Strings[16];
		CouldntConnectError = Strings[17];
		OperationTimeoutError = Strings[18];
		SSLConnectError = Strings[19];
		HostNotFoundError = Strings[20];
		ConnectFailedError = Strings[21];
		ServerError = Strings[22];
		UnsupportedError = Strings[23];
		UnauthorizedError = Strings[24];
		TimeoutError = Strings[25];
		FormatError = Strings[26];
		ConnectionLostError = Strings[27];
		StreamServiceError = Strings[28];
		SignalLostError = Strings[29];
		NotReachableError = Strings[30];
		ServiceFailedError = Strings[31];
		EndOfStreamError = Strings[32];
		ProtocolError = Strings[33];
		UnknownStreamError = Strings[34];
		LoginSessionExistsError = Strings[35];
		ServiceError = Strings[36];
		InvalidAccountPermissions = Strings[37];
	}
}
}
