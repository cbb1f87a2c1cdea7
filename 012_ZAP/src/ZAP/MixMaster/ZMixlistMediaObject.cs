/*
 * Managed wrapper for a native mixlist, a playlist media object that exposes its full list as a
 * named field, creates library playlists through a native call, and persists itself. Persist
 * checks the native result code and inflates the returned handle only when that code is OK.
 */
using ZAP.Core;
using ZAP.MediaUtils;

namespace ZAP.MixMaster
{

public class ZMixlistMediaObject : ZPlaylistMediaObject
{
	[System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
	private static extern System.IntPtr NZMixMediaObject_CreatePlaylist(System.IntPtr mixList, System.IntPtr name);

	[System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
	private static extern
		ZResultCode
	NZMixlistMediaObject_Persist(
		System.IntPtr 	nzMixListMediaObject,
		out System.IntPtr nzPersistedMediaObject);
	
	public ZMixlistMediaObject(System.IntPtr obj) : base(obj) { }

    /// <summary>
    /// Key read by FullList through GetZObjectField, whose value is cast to ZMediaList.
    /// </summary>
    public static readonly ZString FullListField = new ZString("fulllist");     
    public virtual ZMediaList FullList { get { return (ZMediaList)GetZObjectField(FullListField); } }

	public ZAP.Playlist.ZLibraryPlaylistMediaObject CreatePlaylist(ZString name)
	{
		return (ZAP.Playlist.ZLibraryPlaylistMediaObject)ZObject.Inflate(NZMixMediaObject_CreatePlaylist(_obj, name._obj));
	}



	public override void Persist(out ZMediaObject persisted)
	{
		System.IntPtr nzPersistedMediaObject;

		ZResultCode resultCode = NZMixlistMediaObject_Persist(
			_obj,
			out nzPersistedMediaObject);

		// On any non-OK code the exception leaves persisted unassigned, which C# allows for an out
		// parameter when the method exits by throwing.
		if (resultCode != ZResultCode.OK)
			throw new ZException(resultCode, "Error from NZMixlistMediaObject_Persist");
		
		persisted = (ZMediaObject)ZObject.Inflate(nzPersistedMediaObject);
	}
}

}
