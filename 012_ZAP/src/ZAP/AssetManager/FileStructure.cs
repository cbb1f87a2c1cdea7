using ZAP.Core;

namespace ZAP.AssetManager
{
    /// <summary>
    /// Where the device keeps its files: the skin folders and the names of the image caches.
    /// </summary>
    public static class FileStructure
    {
        public static readonly ZString DeviceFileSeparator = "/";
        public static readonly ZString ImageFileExtension = ".png";

        /// <summary>
        /// Folder of the Valrolio skin assets shared by every applet.
        /// </summary>
        public static readonly ZString pathForSkinsValrolio = "asset:/ValrolioCommon";

        /// <summary>
        /// Image cache names; the applets look the caches up by these names.
        /// </summary>
        public static readonly ZString pathForAlbumArtImage = "albumart";
        public static readonly ZString pathForLogoImage = "logos";
        public static readonly ZString pathForPhotoImage = "photos";
        public static readonly ZString pathForAvatarImage = "avatars";
    }
}
