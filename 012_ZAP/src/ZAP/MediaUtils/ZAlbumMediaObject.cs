using ZAP.Core;
using System;

namespace ZAP.MediaUtils {
	/// <summary>
	/// A model object corresponding to a music album.
	/// </summary>
	public class ZAlbumMediaObject : ZMediaObject {
		public ZAlbumMediaObject(IntPtr obj) : base(obj) {}

		/// <summary>
		/// Gets the number of tracks in this album. If the album is still
		/// loading, the number of items in the current media list will be
		/// returned.
		/// </summary>
		public static readonly ZString TrackCountField = (ZString) "TrackCount";
		public virtual int TrackCount { get { return GetIntField(TrackCountField); } }

		/// <summary>
		/// Gets the tracks that are on this album. If the album's contents aren't
		/// loaded yet, this list might initially be empty.
		/// </summary>
		public virtual ZMediaList Tracks { get { return List; } }
		/// <summary>
		/// TrackCount and Tracks both read from this list field, so a subclass overriding List
		/// changes what both return.
		/// </summary>
		public override ZMediaList List { get { return (ZMediaList) GetZObjectField(ListField); } }
	} // ZAlbumMediaObject
} // namespace
