/*
 * Wraps a native library playlist media object: FullList reads its "fulllist" field as a
 * ZMediaList, and Persist asks native code to persist the playlist and wraps the returned pointer.
 */
using System;
using System.Runtime.InteropServices;

using ZAP.Core;
using ZAP.MediaUtils;

namespace ZAP.Playlist {
  public class ZLibraryPlaylistMediaObject : ZPlaylistMediaObject {
    public static readonly ZString FullListField = (ZString) "fulllist";

#region Public Properties

    public virtual ZMediaList FullList {
      get {
        return (ZMediaList) this.GetZObjectField(ZLibraryPlaylistMediaObject.FullListField);
      }
    }

    /// <summary>
    /// Any result other than OK throws ZException with that code, and persisted is never assigned;
    /// on success the native pointer is inflated and cast to ZMediaObject.
    /// </summary>
    public override void Persist(out ZMediaObject persisted) {
      IntPtr outMediaObject;
      ZResultCode error = NZPlaylistMediaObject_Persist(_obj, out outMediaObject);
      if (error != ZResultCode.OK) {
        throw new ZException(error, "Error from NZPlaylistMediaObject_Persist");
      }
      persisted = (ZMediaObject) ZObject.Inflate(outMediaObject);
    }
#endregion
#region Internal Methods

    [DllImport("__Internal", EntryPoint="NZPlaylistMediaObject_Persist", CharSet=CharSet.Ansi)]
    private static extern ZResultCode NZPlaylistMediaObject_Persist(IntPtr nzPlaylistMediaObject, out IntPtr nzPersistedMediaObject);
#endregion

    public ZLibraryPlaylistMediaObject(IntPtr obj) : base(obj) {
    }
  }
}
