/*
 * Editorial provider and category wrappers over native pointers; the category reads IsAlbum and
 * IsPlaylist as integer fields defaulting to 0, so an absent field reads as false.
 */
using System;
using ZAP.Core;
using ZAP.MediaProvider;

namespace Editorial.MediaProvider{
	public class EMediaProvider : ZMediaProvider{
		public EMediaProvider(IntPtr obj) : base(obj){}
	}

	public class ECategory : ZCategory{
		public ECategory(IntPtr obj) : base(obj){}

		public static readonly ZString IsAlbumField = "IsAlbum";
		public static readonly ZString IsPlaylistField = "IsPlaylist";
		public bool IsAlbum { get { return GetIntField(IsAlbumField,0) != 0; } }
		public bool IsPlaylist { get { return GetIntField(IsPlaylistField,0) != 0; } }
	}
}
