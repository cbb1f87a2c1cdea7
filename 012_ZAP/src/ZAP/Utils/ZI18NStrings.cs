/******************************************************************
 *                                                                *
 *  WARNING: THIS CODE IS AUTOMATICALLY GENERATED. DO NOT EDIT.   *
 *                                                                *
 ******************************************************************/

using ZAP.Core;

namespace ZAP.Utils {
	public sealed class ZI18NStrings : ZStringTable {
		public enum Index {
			Decimal = 0,
			ThousandsSeparator = 1,
			WeekdayAbbrs = 2,
			Sun = 2,
			Mon = 3,
			Tue = 4,
			Wed = 5,
			Thu = 6,
			Fri = 7,
			Sat = 8,
			Weekdays = 9,
			Sunday = 9,
			Monday = 10,
			Tuesday = 11,
			Wednesday = 12,
			Thursday = 13,
			Friday = 14,
			Saturday = 15,
			MonthAbbrs = 16,
			Jan = 16,
			Feb = 17,
			Mar = 18,
			Apr = 19,
			May = 20,
			Jun = 21,
			Jul = 22,
			Aug = 23,
			Sep = 24,
			Oct = 25,
			Nov = 26,
			Dec = 27,
			Months = 28,
			January = 28,
			February = 29,
			March = 30,
			April = 31,
			Mayy = 32,
			June = 33,
			July = 34,
			August = 35,
			September = 36,
			October = 37,
			November = 38,
			December = 39,
			DayPeriod = 40,
			AM = 40,
			PM = 41,
			DayOrdinals = 42,
			PreferredDateTimeAbbr = 73,
			PreferredDateTime = 74,
			PreferredDateAbbr = 75,
			PreferredDate = 76,
		} // enum
		public static readonly ZString Decimal;
		public static readonly ZString ThousandsSeparator;
		public static readonly ZString[] WeekdayAbbrs = new ZString[7];
		public static readonly ZString Sun;
		public static readonly ZString Mon;
		public static readonly ZString Tue;
		public static readonly ZString Wed;
		public static readonly ZString Thu;
		public static readonly ZString Fri;
		public static readonly ZString Sat;
		public static readonly ZString[] Weekdays = new ZString[7];
		public static readonly ZString Sunday;
		public static readonly ZString Monday;
		public static readonly ZString Tuesday;
		public static readonly ZString Wednesday;
		public static readonly ZString Thursday;
		public static readonly ZString Friday;
		public static readonly ZString Saturday;
		public static readonly ZString[] MonthAbbrs = new ZString[12];
		public static readonly ZString Jan;
		public static readonly ZString Feb;
		public static readonly ZString Mar;
		public static readonly ZString Apr;
		public static readonly ZString May;
		public static readonly ZString Jun;
		public static readonly ZString Jul;
		public static readonly ZString Aug;
		public static readonly ZString Sep;
		public static readonly ZString Oct;
		public static readonly ZString Nov;
		public static readonly ZString Dec;
		public static readonly ZString[] Months = new ZString[12];
		public static readonly ZString January;
		public static readonly ZString February;
		public static readonly ZString March;
		public static readonly ZString April;
		public static readonly ZString Mayy;
		public static readonly ZString June;
		public static readonly ZString July;
		public static readonly ZString August;
		public static readonly ZString September;
		public static readonly ZString October;
		public static readonly ZString November;
		public static readonly ZString December;
		public static readonly ZString[] DayPeriod = new ZString[2];
		public static readonly ZString AM;
		public static readonly ZString PM;
		public static readonly ZString[] DayOrdinals = new ZString[31];
		public static readonly ZString PreferredDateTimeAbbr;
		public static readonly ZString PreferredDateTime;
		public static readonly ZString PreferredDateAbbr;
		public static readonly ZString PreferredDate;
		public static readonly ZString[] Strings;
		public static readonly string Source = "asset:/ZAP.Utils/ZI18NStrings.zsb";
		public static readonly int Version = 1;

		static ZI18NStrings() {
			Strings = ZStringTable.Load((ZString) Source, Version, 77);
			Decimal = Strings[0];
			ThousandsSeparator = Strings[1];
			for (int i = 0; i < 7; ++i) {
				WeekdayAbbrs[i] = Strings[2+i];
			}
			Sun = Strings[(int)Index.Sun];
			Mon = Strings[(int)Index.Mon];
			Tue = Strings[(int)Index.Tue];
			Wed = Strings[(int)Index.Wed];
			Thu = Strings[(int)Index.Thu];
			Fri = Strings[(int)Index.Fri];
			Sat = Strings[(int)Index.Sat];
			for (int i = 0; i < 7; ++i) {
				Weekdays[i] = Strings[9+i];
			}
			Sunday = Strings[(int)Index.Sunday];
			Monday = Strings[(int)Index.Monday];
			Tuesday = Strings[(int)Index.Tuesday];
			Wednesday = Strings[(int)Index.Wednesday];
			Thursday = Strings[(int)Index.Thursday];
			Friday = Strings[(int)Index.Friday];
			Saturday = Strings[(int)Index.Saturday];
			for (int i = 0; i < 12; ++i) {
				MonthAbbrs[i] = Strings[16+i];
			}
			Jan = Strings[(int)Index.Jan];
			Feb = Strings[(int)Index.Feb];
			Mar = Strings[(int)Index.Mar];
			Apr = Strings[(int)Index.Apr];
			May = Strings[(int)Index.May];
			Jun = Strings[(int)Index.Jun];
			Jul = Strings[(int)Index.Jul];
			Aug = Strings[(int)Index.Aug];
			Sep = Strings[(int)Index.Sep];
			Oct = Strings[(int)Index.Oct];
			Nov = Strings[(int)Index.Nov];
			Dec = Strings[(int)Index.Dec];
			for (int i = 0; i < 12; ++i) {
				Months[i] = Strings[28+i];
			}
			January = Strings[(int)Index.January];
			February = Strings[(int)Index.February];
			March = Strings[(int)Index.March];
			April = Strings[(int)Index.April];
			Mayy = Strings[(int)Index.Mayy];
			June = Strings[(int)Index.June];
			July = Strings[(int)Index.July];
			August = Strings[(int)Index.August];
			September = Strings[(int)Index.September];
			October = Strings[(int)Index.October];
			November = Strings[(int)Index.November];
			December = Strings[(int)Index.December];
			for (int i = 0; i < 2; ++i) {
				DayPeriod[i] = Strings[40+i];
			}
			AM = Strings[(int)Index.AM];
			PM = Strings[(int)Index.PM];
			for (int i = 0; i < 31; ++i) {
				DayOrdinals[i] = Strings[42+i];
			}
			PreferredDateTimeAbbr = Strings[(int)Index.PreferredDateTimeAbbr];
			PreferredDateTime = Strings[(int)Index.PreferredDateTime];
			PreferredDateAbbr = Strings[(int)Index.PreferredDateAbbr];
			PreferredDate = Strings[(int)Index.PreferredDate];
		} // ctor
	} // ZI18NStrings
} // ZAP.Utils
