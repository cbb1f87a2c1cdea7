/*
 * Callback signatures: one reads track, artist and album ratings for metadata as out values, and
 * the other sets them.
 */
using ZAP.MediaUtils;

namespace ZAP.Ratings {
	public delegate void GetRatingsDelegate(ZMetaData metaData, out int trackRating, out int artistRating, out int albumRating);
	public delegate void SetRatingDelegate(ZMetaData metaData, ZMediaObject mediaObject, int trackRating, int artistRating, int albumRating);
}
