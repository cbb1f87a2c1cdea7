/*
 * Loads the applet's ten localized strings from a string asset once, in the static constructor,
 * and exposes each as a named static field. Index gives each string's position in the loaded
 * array, so the enum values, the count of 10 passed to Load and the asset's order must agree.
 */
using ZAP.Core;

namespace Valrolio.InternetRadio
{

	public sealed class InternetRadioStrings : ZStringTable
	{
		public enum Index
		{
			/// <summary>
			/// InternetRadio has no explicit value, so it is 0; the others are listed out of order
			/// but cover 1 through 9.
			/// </summary>
			InternetRadio,
			RefreshAll = 6,
			Mood = 3,
			AddToFavorites = 7,
			EmptyText = 5,
			Station = 1,
			RemoveFromFavorites = 8,
			HideSource = 9,
			Stations = 2,
			Moods = 4,
		}
		public static readonly ZString InternetRadio;
		public static readonly ZString Station;
		public static readonly ZString Stations;
		public static readonly ZString Mood;
		public static readonly ZString Moods;
		public static readonly ZString EmptyText;
		public static readonly ZString RefreshAll;
		public static readonly ZString AddToFavorites;
		public static readonly ZString RemoveFromFavorites;
		public static readonly ZString HideSource;

		public static readonly ZString[] Strings = null;
		public static readonly string Source = "asset:/Valrolio.InternetRadio/InternetRadio.zsb";
		public static readonly int Version = 1;

		static InternetRadioStrings()
		{
			Strings = Load(Source, Version, 10);
			InternetRadio = (ZString)Strings[(int) Index.InternetRadio];
			Station = (ZString)Strings[(int) Index.Station];
			Stations = (ZString)Strings[(int) Index.Stations];
			Mood = (ZString)Strings[(int) Index.Mood];
			Moods = (ZString)Strings[(int) Index.Moods];
			EmptyText = (ZString)Strings[(int) Index.EmptyText];
			RefreshAll = (ZString)Strings[(int) Index.RefreshAll];
			AddToFavorites = (ZString)Strings[(int) Index.AddToFavorites];
			RemoveFromFavorites = (ZString)Strings[(int) Index.RemoveFromFavorites];
			HideSource = (ZString)Strings[(int) Index.HideSource];
		}

	}
}
