/*
 * Loads the application's 24 localized strings from one packaged string table and exposes each one
 * as a static field, so callers write GetMoreMusicStrings.Loading instead of indexing an array.
 * The static constructor calls the inherited Load once with Source, Version and a count, then
 * copies each array slot into its named field. The Index enum carries the same slot numbers, so
 * Strings[(int)Index.Error] and Error name the same entry.
 */
using System;
using ZAP.Core;

namespace GetMoreMusic2 {
	public sealed class GetMoreMusicStrings : ZStringTable {
		public static readonly ZString ApplicationTitle;

		public static readonly ZString RateOption;

		public static readonly ZString RefreshOption;

		public static readonly ZString GetSongOption;

		public static readonly ZString GetAlbumOption;

		public static readonly ZString GetPlaylistOption;

		public static readonly ZString MakeMixOption;

		public static readonly ZString SearchArtists;

		public static readonly ZString SearchArtistsDesc;

		public static readonly ZString ForceSearchLabelFormat;

		public static readonly ZString Loading;

		public static readonly ZString Error;

		public static readonly ZString Searching;

		public static readonly ZString NoMatch;

		public static readonly ZString SingleMatch;

		public static readonly ZString Matches;

		public static readonly ZString ManyMatches;

		public static readonly ZString BrowseListText;

		public static readonly ZString EditSearchText;

		public static readonly ZString EraseHelpText;

		public static readonly ZString ContentPartner;

		public static readonly ZString NoResultsMessage;

		public static readonly ZString NoAlbumsMessage;

		public static readonly ZString SearchHelpText;

		public static readonly ZString[] Strings;

		/// <summary>
		/// The members are listed out of order, but each value equals the slot that the field of
		/// the same name reads in the static constructor. Adding a string means adding a value
		/// here, a field, an assignment, and a larger count passed to Load.
		/// </summary>
		public enum Index {
			GetSongOption = 3,
			NoAlbumsMessage = 22,
			EditSearchText = 18,
			GetPlaylistOption = 5,
			ManyMatches = 16,
			Searching = 12,
			SearchHelpText = 23,
			SearchArtists = 7,
			SearchArtistsDesc = 8,
			EraseHelpText = 19,
			Error = 11,
			NoResultsMessage = 21,
			SingleMatch = 14,
			MakeMixOption = 6,
			RefreshOption = 2,
			ContentPartner = 20,
			ForceSearchLabelFormat = 9,
			ApplicationTitle = 0,
			Matches = 15,
			NoMatch = 13,
			GetAlbumOption = 4,
			RateOption = 1,
			Loading = 10,
			BrowseListText = 17
		}

		public static readonly String Source = "asset:/Valrolio.GetMoreMusic/GetMoreMusic2.zsb";

		public static readonly Int32 Version = 1;

		public GetMoreMusicStrings() {
		}

		/// <summary>
		/// Static field initializers run before this body, so Source and Version are already set
		/// when Load reads them.
		/// </summary>
		static GetMoreMusicStrings()
		 {
			// Slots 0 through 23 are read below, so the count 24 must equal the highest index plus
			// one.
			Strings = Load((ZString) Source, Version, 24);
			ApplicationTitle = Strings[0];
			RateOption = Strings[1];
			RefreshOption = Strings[2];
			GetSongOption = Strings[3];
			GetAlbumOption = Strings[4];
			GetPlaylistOption = Strings[5];
			MakeMixOption = Strings[6];
			SearchArtists = Strings[7];
			SearchArtistsDesc = Strings[8];
			ForceSearchLabelFormat = Strings[9];
			Loading = Strings[10];
			Error = Strings[11];
			Searching = Strings[12];
			NoMatch = Strings[13];
			SingleMatch = Strings[14];
			Matches = Strings[15];
			ManyMatches = Strings[16];
			BrowseListText = Strings[17];
			EditSearchText = Strings[18];
			EraseHelpText = Strings[19];
			ContentPartner = Strings[20];
			NoResultsMessage = Strings[21];
			NoAlbumsMessage = Strings[22];
			SearchHelpText = Strings[23];
		}
	}
}
