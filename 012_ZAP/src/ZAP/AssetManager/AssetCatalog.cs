using System;
using System.Collections;
using ZAP.Core;

namespace ZAP.AssetManager
{
    public static class AssetCatalog
    {
    }
}
