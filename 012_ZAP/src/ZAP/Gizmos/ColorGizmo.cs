/*
 * Shows a solid ZColor built from a 32-bit value that defaults to 0xffffffff. The resource is
 * rebuilt whenever Color changes and again on apparate.
 */
using ZAP.Graphics;

namespace ZAP.Gizmos
{
   public class ColorGizmo: Gizmo
   {
      private uint color = 0xffffffff;

      public ColorGizmo()
      { }

      public uint Color
      {
         get { return color; }
         set { color = value; Update(); }
      }

      public override void Apparate()
      {
         Update();
      }

      private void Update()
      {
         Resource = new ZColor(color);
      }
   }
}
