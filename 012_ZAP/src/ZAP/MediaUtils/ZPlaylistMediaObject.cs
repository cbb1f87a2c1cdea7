/*
 * Wraps a native playlist media object and adds two read-only integer counts, total tracks and
 * unplayed tracks. Each count is read from its named field through the ZMediaObject base on every
 * access.
 */
using System;

using ZAP;
using ZAP.Core;

namespace ZAP.MediaUtils
{
	#region ZPlaylistMediaObject
	/// <summary>
	/// Represents a ZPlaylistMediaObject.
	/// </summary>
	public class ZPlaylistMediaObject : ZMediaObject
	{
		#region Constructor

		/// <summary>
		/// Create a ZPlaylistMediaObject.
		/// </summary>
		public ZPlaylistMediaObject(IntPtr obj) : base(obj) {}

		#endregion

		#region Public/private members

        /// <summary>
        /// This key has the same text as the artist and genre TrackCount keys, so all three classes
        /// read the same field name.
        /// </summary>
        public static readonly ZString TrackCountField = "TrackCount";
        public static readonly ZString UnplayedTrackCountField = "UnplayedTrackCount";

        public virtual int TrackCount
        {
            get
            {
                return GetIntField(ZPlaylistMediaObject.TrackCountField);
            }
        }

        public virtual int UnplayedTrackCount
        {
            get
            {
                return GetIntField(ZPlaylistMediaObject.UnplayedTrackCountField);
            }
        }
            
		#endregion
     }
	#endregion
}
