/*
 * Converts ratings between three scales. UI values are star counts 1 to 4, 0 for unrated and -1
 * for banned, or the UIRating enum. Internal values run from -10 to 10, and service values from -1
 * to 90. Conversions from UI and internal values match exact values and fall back to 0 for
 * anything else, while ServiceToInternal maps ranges.
 */
namespace ZAP.Ratings
{
	public class ZRatingConverter
	{
		/// <summary>
		/// The numeric values are not star counts: FourStar is 0 and Unrated is 5. Casting a
		/// UIRating to int and passing it to the int UiToInternal therefore gives a different
		/// result; FourStar becomes internal 0, unrated.
		/// </summary>
		public enum UIRating
		{
			Unrated = 5,
			
			FourStar = 0,
			TwoStar = 2,
			ThreeStar = 1,
			OneStar = 3,
			Banned = 4,
		}

		public const int internalRating_FourStar = 10;
		public const int internalRating_ThreeStar = 7;
		public const int internalRating_TwoStar = 3;
		public const int internalRating_OneStar = -3;
		public const int internalRating_Banned = -10;
		public const int internalRating_Unrated = 0;
		
		public const int serviceRating_FourStar = 90;
		public const int serviceRating_ThreeStar = 70;
		public const int serviceRating_TwoStar = 50;
		public const int serviceRating_OneStar = 30;
		public const int serviceRating_Banned = -1;
		public const int serviceRating_Unrated = 0;
		
		public static int UiToInternal(UIRating rating)
		{
			int result = 0;
			switch (rating)
			{
				case UIRating.Unrated:
					result = internalRating_Unrated;
					break;
				case UIRating.FourStar:
					result = internalRating_FourStar;
					break;
				case UIRating.ThreeStar:
					result = internalRating_ThreeStar;
					break;
				case UIRating.TwoStar:
					result = internalRating_TwoStar;
					break;
				case UIRating.OneStar:
					result = internalRating_OneStar;
					break;
				case UIRating.Banned:
					result = internalRating_Banned;
					break;
			}
			return result;
		}

		/// <summary>
		/// Takes a star count: 4 gives 10, 1 gives -3, and -1 gives -10. Values outside -1..4 yield
		/// 0, unrated.
		/// </summary>
		public static int UiToInternal(int rating)
		{
			int result = 0;
			switch (rating)
			{
				case 0:
					result = internalRating_Unrated;
					break;
				case 4:
					result = internalRating_FourStar;
					break;
				case 3:
					result = internalRating_ThreeStar;
					break;
				case 2:
					result = internalRating_TwoStar;
					break;
				case 1:
					result = internalRating_OneStar;
					break;
				case -1:
					result = internalRating_Banned;
					break;
			}
			return result;
		}

		/// <summary>
		/// Inverse of the int UiToInternal. Any value other than the six internal constants, such
		/// as 0xffff, returns 0.
		/// </summary>
		public static int InternalToUI(int internalRating)
		{
			int result = 0;
			switch (internalRating)
			{
				case internalRating_Unrated:
					result = 0;
					break;
				case internalRating_FourStar:
					result = 4;
					break;
				case internalRating_ThreeStar:
					result = 3;
					break;
				case internalRating_TwoStar:
					result = 2;
					break;
				case internalRating_OneStar:
					result = 1;
					break;
				case internalRating_Banned:
					result = -1;
					break;
			}
			return result;
		}

		public static int InternalToService(int internalRating)
		{
			int result = 0;
			switch (internalRating)
			{
				case internalRating_Unrated:
					result = 0;
					break;
				case internalRating_FourStar:
					result = serviceRating_FourStar;
					break;
				case internalRating_ThreeStar:
					result = serviceRating_ThreeStar;
					break;
				case internalRating_TwoStar:
					result = serviceRating_TwoStar;
					break;
				case internalRating_OneStar:
					result = serviceRating_OneStar;
					break;
				case internalRating_Banned:
					result = serviceRating_Banned;
					break;
			}
			return result;
		}

		/// <summary>
		/// Values of -1 or below are banned, 0 is unrated, 1 to 30 is one star, 31 to 50 two, 51 to
		/// 70 three, and anything above 70 four. For example, 45 gives internal 3, which
		/// InternalToUI turns into 2 stars. Each InternalToService output maps back to its own
		/// input here.
		/// </summary>
		public static int ServiceToInternal(int serviceRating)
		{
			int result;
			if (serviceRating < serviceRating_Banned)
			{
				result = internalRating_Banned;
			}
			else if (serviceRating == serviceRating_Banned)
			{
				result = internalRating_Banned;
			}
			else if (serviceRating == serviceRating_Unrated)
			{
				result = internalRating_Unrated;
			}
			else if (serviceRating <= serviceRating_OneStar)
			{
				result = internalRating_OneStar;
			}
			else if (serviceRating <= serviceRating_TwoStar)
			{
				result = internalRating_TwoStar;
			}
			else if (serviceRating <= serviceRating_ThreeStar)
			{
				result = internalRating_ThreeStar;
			}
			else if (serviceRating <= serviceRating_FourStar)
			{
				result = internalRating_FourStar;
			}
			else // > serviceRating_FourStar
			{
				result = internalRating_FourStar;
			}
			return result;
		}
	}
}
