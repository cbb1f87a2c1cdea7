/*
 * Exposes the native playlist media implementation as a singleton whose lifetime follows its
 * component. Component.Init wraps the native instance in Instance, and Component.Shutdown disposes
 * it and sets Instance to null. GetPlaylist uses the native handle to look up a playlist by name,
 * optionally creating it.
 */
using System;
using System.Runtime.InteropServices;

using ZAP.Core;
using ZAP.MediaLibrary;
using ZAP.MediaUtils;

namespace ZAP.Playlist {
  public sealed class ZPlaylistMediaImpl : ZObject {
    public static ZPlaylistMediaImpl Instance;
    public class Component : ZComponent {
      /// <summary>
      /// Returned by Dependencies: this component needs the media manager and media library
      /// components.
      /// </summary>
      private static readonly Type[] dependencies = new Type[] { typeof(ZMediaManager.Component), typeof(ZMediaLibrary.Component) };
            
#region Public Properties

      public override Type[] Dependencies {
        get {
          return Component.dependencies;
        }
      }
#endregion
      public Component() {
      }

      public override void Init() {
        ZPlaylistMediaImpl.Init();
      }

      public override void Shutdown() {
        ZPlaylistMediaImpl.Shutdown();
      }
    }

#region Public Methods

    /// <summary>
    /// create is passed to native code as 1 or 0. The returned pointer is inflated and cast, so a
    /// result of another type throws InvalidCastException.
    /// </summary>
    public ZLibraryPlaylistMediaObject GetPlaylist(ZString name, bool create) {
      return (ZLibraryPlaylistMediaObject) ZObject.Inflate(
          ZPlaylistMediaImpl.NZPlaylistMediaImpl_GetPlaylist(this._obj, 
          name._obj, create ? 1 : 0));
    }
#endregion
#region Private Methods

    [DllImport("__Internal", EntryPoint="NZPlaylistMediaImpl_Instance", CharSet=CharSet.Ansi)]
    private static extern IntPtr NZPlaylistMediaImpl_Instance();
    [DllImport("__Internal", EntryPoint="NZPlaylistMediaImpl_GetPlaylist", CharSet=CharSet.Ansi)]
    private static extern IntPtr NZPlaylistMediaImpl_GetPlaylist(IntPtr impl, IntPtr name, int create);

    private static void Init() {
      ZPlaylistMediaImpl.Instance = new ZPlaylistMediaImpl(ZPlaylistMediaImpl.NZPlaylistMediaImpl_Instance());
    }

    /// <summary>
    /// Expects Init to have set Instance; afterwards Instance stays null until Init runs again.
    /// </summary>
    private static void Shutdown() {
      ZPlaylistMediaImpl.Instance.Dispose();
      ZPlaylistMediaImpl.Instance = null;
    }
#endregion

    public ZPlaylistMediaImpl(IntPtr obj)
      : base(obj) {
    }
  }
}
