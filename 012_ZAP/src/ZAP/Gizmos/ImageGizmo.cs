/*
 * Shows a ZImage as the view resource, placed with an alignment. The image can be set directly or
 * through AssetName. A name containing ':' is loaded as a new ZImage from that string; any other
 * name is looked up as a root-view resource. ApplyAssetChange resolves names only when Apparated
 * is true, so Apparate reapplies a stored name when no resource is set and then loads whatever
 * image is present.
 */
using System;
using ZAP;
using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos
{
   public class ImageGizmo: Gizmo
   {
      ZAlign alignment = ZAlign.None;
      ZString assetName = ZStrings.Empty;

      public ImageGizmo()
      { }

      public virtual ZImage Image
      {
         get { return (ZImage)Resource; }
         set { SetResource(value, alignment); }
      }

      public bool Valid
      {
         get { return Image != null && Image.Valid; }
      }

      public ZString AssetName
      {
         get { return assetName != null ? assetName : ZStrings.Empty; }
         set { assetName = value;
               ApplyAssetChange(); }
      }

      public ZAlign Align
      {
         get { return alignment; }
         set { alignment = value;
               // Reapplies the current resource so that the new alignment takes effect.
               SetResource(Resource, Align); }
      }

      public virtual void ApplyAssetChange()
      {
         // A null or empty name clears the resource even when the gizmo is not apparated.
         if (assetName == null || assetName == ZStrings.Empty)
            SetResource(null);
         else if (Apparated)
         {
            try
            {
               ZImage image;
               if (assetName.IndexOf(':') < 0)
                  image = (ZImage)ZView.RootView.GetResource(assetName);
               else
                  image = new ZImage(assetName);
               SetResource(image, alignment);
            }
            catch (System.IO.FileNotFoundException)
            {
               SetResource(null);
            }
         }
      }

      public override void Apparate()
      {
         // This only runs when no resource is set, so an Image assigned directly is not replaced
         // by the asset.
         if (assetName != null && assetName.Length > 0 && Resource == null)
            AssetName = assetName;

         ZImage image = Resource as ZImage;
         if (image != null)
            image.Load();
      }

      public override string ToParamString()
      {
          if (assetName == null)
            return base.ToParamString();
          return base.ToParamString()+", asset="+assetName;
      }
   }
}
