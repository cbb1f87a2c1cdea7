using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.AssetManager
{
    /// <summary>
    /// Loads skin assets by path.
    /// </summary>
    public static class AssetCatalog
    {
        /// <summary>
        /// Loads the asset name found in the folder path (or path itself when name is null); null
        /// when there is no such file. Raw images are the one type catalogued.
        /// </summary>
        public static ZResource LoadResource(ZString path, ZString name, ZResource.ResourceType type)
        {
            ZString uri = (name == null) ? path : ZString.Concat(path, name);
            if (!ZUri.Exists(uri))
            {
                return null;
            }
            return new ZImage(uri);
        }
    }
}
