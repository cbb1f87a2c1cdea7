/*
 * Holds a named, ordered list of FrameItem objects for the image gizmos to play, plus a Loop flag
 * that defaults to true. Load checks each frame before playback and throws ZException at the first
 * frame that has no image or whose image fails to load.
 */
using System.Collections;
using ZAP.Core;

namespace ZAP.Gizmos
{
   public class AnimationItem
   {
      private ArrayList frames;
      private ZString name = ZStrings.Empty;
      private bool loop = true;

      public AnimationItem()
      {
         frames = new ArrayList();
      }

      public AnimationItem( ZString name ): this()
      {
         this.name = name;
      }

      public ZString Name
      {
         get { return name; }
         set { name = value; }
      }

      public bool Loop
      {
         get { return loop; }
         set { loop = value; }
      }

      /// <summary>
      /// This returns the live list, so changes to it are seen by any gizmo playing this animation.
      /// </summary>
      public ArrayList Frames
      {
         get { return frames; }
      }

      public void Bind(FrameItem frame)
      {
         // Frames play in the order they are bound, and the same frame may be added more than
         // once.
         frames.Add(frame);
      }

      public void Load()
      {
         foreach ( FrameItem frame in frames ) {
            if (frame.Image == null){
              throw new ZException("frame missing in animation");
            }

            if (!frame.Image.Load()){   
              throw new ZException("failed to load: " + frame.Image.URI);
            }
         }
      }
   }
}
