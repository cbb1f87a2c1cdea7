using System;

using ZAP;
using ZAP.Core;

namespace ZAP.MediaUtils
{
	#region ZGenreMediaObject
	/// <summary>
	/// Represents a ZGenreMediaObject.
	/// </summary>
	public class ZGenreMediaObject : ZMediaObject
	{
		#region Constructor

		/// <summary>
		/// Create a ZGenreMediaObject.
		/// </summary>
		public ZGenreMediaObject(IntPtr obj) : base(obj) {}

		#endregion

		#region Public/private members

        /// <summary>
        /// A separate field from the artist TrackCountField, though both use the same native name.
        /// </summary>
        public static readonly ZString TrackCountField = "TrackCount";

        public virtual int TrackCount
        {
            get
            {
                return GetIntField(ZGenreMediaObject.TrackCountField);
            }
        }
        
        public virtual ZMediaList Tracks
        {
            get
            {
                // Tracks is the same object as List, so each read goes through the List getter and
                // fetches the field afresh.
                return List;
            }
        }

         /// <summary>Set/Get the list which the object is contained in. The media object
        /// can be contained within this list, or within another list which is then
        /// contained within this list.</summary>
        /// <module>media</module>
        public override ZMediaList List
        {
            // Only the getter is overridden, so through this type List is read-only.
            get
            {
                return (ZMediaList)GetZObjectField(ZMediaObject.ListField);
            }
        }
            
		#endregion
     }
	#endregion

}
