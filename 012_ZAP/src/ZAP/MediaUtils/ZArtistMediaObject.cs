/*
 * Wraps a native media object handle and exposes read-only counts and lists for albums, tracks,
 * recorded tracks and recorded albums, each read through the ZMediaObject base by a named field.
 * Nothing is cached here, so every property read goes back to the native object.
 */
using System;

using ZAP;
using ZAP.Core;

namespace ZAP.MediaUtils
{
	#region ZArtistMediaObject
	/// <summary>
	/// Represents a ZArtistMediaObject.
	/// </summary>
	public class ZArtistMediaObject : ZMediaObject
	{
		#region Constructor

		/// <summary>
		/// Create a ZArtistMediaObject.
		/// </summary>
		public ZArtistMediaObject(IntPtr obj) : base(obj) {}

		#endregion

		#region Public/private members

        /// <summary>
        /// These keys are built once per type from string literals and shared by every instance;
        /// each count key is paired with its list key, such as AlbumCount with Albums.
        /// </summary>
        public static readonly ZString AlbumCountField = "AlbumCount";
        public static readonly ZString AlbumsField = "Albums";
        public static readonly ZString TrackCountField = "TrackCount";
        public static readonly ZString TracksField = "Tracks";
        public static readonly ZString RecordedTrackCountField = "RecordedTrackCount";
        public static readonly ZString RecordedTracksField = "RecordedTracks";
        public static readonly ZString RecordedAlbumCountField = "RecordedAlbumCount";
        public static readonly ZString RecordedAlbumsField = "RecordedAlbums";

        public virtual int AlbumCount
        {
            get
            {
                // This is read independently of Albums, so the count and the list are two separate
                // native reads, not one snapshot.
                return GetIntField(ZArtistMediaObject.AlbumCountField);
            }
        }

        public virtual IZDataList Albums
        {
            get
            {
                // The explicit cast passes a null result through as null, but throws
                // InvalidCastException if the stored object is not an IZDataList.
                return (IZDataList)GetZObjectField(ZArtistMediaObject.AlbumsField);
            }
        }

        public virtual int TrackCount
        {
            get
            {
                return GetIntField(ZArtistMediaObject.TrackCountField);
            }
        }

        public virtual IZDataList Tracks
        {
            get
            {
                return (IZDataList)GetZObjectField(ZArtistMediaObject.TracksField);
            }
        }

        public virtual int RecordedTrackCount
        {
            get
            {
                return GetIntField(ZArtistMediaObject.RecordedTrackCountField);
            }
        }

        public virtual IZDataList RecordedTracks
        {
            get
            {
                return (IZDataList)GetZObjectField(ZArtistMediaObject.RecordedTracksField);
            }
        }

        public virtual int RecordedAlbumCount
        {
            get
            {
                return GetIntField(ZArtistMediaObject.RecordedAlbumCountField);
            }
        }

        public virtual IZDataList RecordedAlbums
        {
            get
            {
                return (IZDataList)GetZObjectField(ZArtistMediaObject.RecordedAlbumsField);
            }
        }

        /// <summary>Set/Get the list which the object is contained in. The media object
        /// can be contained within this list, or within another list which is then
        /// contained within this list.</summary>
        /// <module>media</module>
        public override ZMediaList List
        {
            // Only the getter is overridden, so assigning List still runs the base setter. The
            // getter reads the base ListField key and casts the result to ZMediaList.
            get
            {
                return (ZMediaList)GetZObjectField(ZMediaObject.ListField);
            }
        }
            
		#endregion
     }
	#endregion

}
