/*
 * Static wrapper that forwards rating storage and transaction calls to ZRatingManager.Instance, so
 * ZRatingManager.Init must have run first.
 */
using ZAP.Core;

namespace ZAP.Ratings
{
	public class ZRatingStore
	{
		/// <summary>
		/// The three extra data strings are passed as null and reach native code as zero pointers.
		/// </summary>
		public static void SetRating(ZString property, ZString value, int rating)
		{
			ZRatingManager.Instance.SetRating(property, value, rating, null, null, null);
		}

		public static void SetRating(ZString property, ZString value, int rating, ZString data1, ZString data2, ZString data3)
		{
			ZRatingManager.Instance.SetRating(property, value, rating, data1, data2, data3);
		}

		public static int GetRating(ZString property, ZString value)
		{
			return ZRatingManager.Instance.GetRating(property, value);
		}

		public static void Begin()
		{
			ZRatingManager.Instance.Begin();
		}

		public static void Commit()
		{
			ZRatingManager.Instance.Commit();
		}
	}
}
