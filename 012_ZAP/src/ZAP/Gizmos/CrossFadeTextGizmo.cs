/*
 * Once apparated, changes its text or style by cross-fading. A copy of this gizmo keeps the old
 * content and is attached to the same parent. This gizmo drops to transparency 0, takes the new
 * content and fades to 255, while the copy fades to 0 and is detached at the end of the same
 * ZAnimation. Before apparating, changes apply at once.
 */
using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos
{
   public class CrossFadeTextGizmo: TextGizmo
   { 
      /// <summary>
      /// The length of each cross-fade, passed to ZAnimation; 500 by default.
      /// </summary>
      private int duration = 500;

      public CrossFadeTextGizmo()
      { }

      public override ZString Text
      {
         set 
         {
            if (Apparated)
               CrossFade(value);
            else
               base.Text = value;
         }
      }

      public override TextStyle Style
      {
         set 
         {
            if (Apparated)
               CrossFade(value);
            else
               base.Style = value;
         }
      }

      public int Duration
      {
         get { return duration; }
         set { duration = value; }
      }

      private void CrossFade(ZString next)
      {
         // Setting the current text again starts no fade.
         if ( next == textString )
            return ;

         // Empty text is applied directly, with no fade and no copy.
         if ( next == ZStrings.Empty )
         {
            base.Text = next;
            return;
         }

         // The copy is taken before base.Text changes, so it still shows the old text.
         TextGizmo anim = new TextGizmo(this);

         anim.AttachTo(Parent);
         Transparency = 0 ;
         
         base.Text = next ;

         ZAnimation a = new ZAnimation(duration);
         SetTransparency(255, a);
         anim.SetTransparency(0, a);
         anim.Detach(a);          
      }

      private void CrossFade(TextStyle nextStyle)
      {
         // A null style is ignored.
         if (nextStyle == null)
            return;

         TextGizmo anim = new TextGizmo(this);

         anim.AttachTo(Parent);
         Transparency = 0;

         base.Style = nextStyle;

         ZAnimation a = new ZAnimation(duration);
         SetTransparency((byte)255, a);
         anim.SetTransparency((byte)0, a);
         anim.Detach(a);
      }
   }
}
