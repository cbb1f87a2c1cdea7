/*
 * Represents one animation frame: an image and how long it stays shown, 1000 by default, which the
 * gizmos pass to ZTimer.Reset. The image comes either from a URI or from a root-view resource
 * name, and both setters load it at once, throwing ZException if loading fails.
 */
using ZAP.Graphics;
using ZAP.Core;

namespace ZAP.Gizmos
{
   public class FrameItem
   {
		private ZImage image;
		private int duration =  1000;

      public FrameItem()
      { }

      public FrameItem( ZString assetUri, int duration): this()
      {
         AssetUri = assetUri;
         this.duration = duration;
      }

      public FrameItem(int duration): this()
      {
         this.duration = duration;
      }

      public ZImage Image
      {
         get { return image; }
         set { image = value; }
      }

      public int Duration
      {
         get { return duration; }
         set { duration = value; }
      }

      public ZString AssetUri
      {
         set { SetAssetUri(value); }
      }

      public ZString AssetName
      {
         set { SetAssetName(value); }
      }

      public void SetAssetUri(ZString uri)
      {
         image = new ZImage(uri);

         if (image.Load() == false)
            throw new ZException("image to load: " + uri);
      }

      public void SetAssetName(ZString assetName)
      {
         // The cast throws if the resource is not a ZImage, and a null resource fails at the Load
         // call.
         image = (ZImage) ZView.RootView.GetResource(assetName);

         if (image.Load() == false)
            throw new ZException("asset to load: " + assetName);
      }
   }
}
