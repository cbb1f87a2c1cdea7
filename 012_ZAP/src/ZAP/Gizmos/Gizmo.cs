/*
 * Base view for the gizmos, adding focus handling through a FocusPageGizmo and an optional table
 * for name lookup. FocusCatch stores the container, moves its focus bounds to this gizmo with a
 * 100, ease-in animation, and grabs input; FocusRelease hands input back and clears the container.
 * While the gizmo holds focus, bound changes move the focus bounds too, and hiding or
 * disapparating it makes the container advance focus.
 */
using System.Collections; 
using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos
{
   public class Gizmo:ZView
   {
      /// <summary>
      /// The default FocusOrder value.
      /// </summary>
      public const int FocusNone = -1;

      private int focusOrder = FocusNone;
      protected FocusPageGizmo focusContainer;
      private Hashtable names;

      public Gizmo()
      { }

      /// <summary>
      /// Copies geometry, transparency, visibility, name and focus order. It does not copy the
      /// Names table or the focus container.
      /// </summary>
      public Gizmo(Gizmo copy)
      {
         Bounds = copy.Bounds;
         SetTranslation(copy.TX, copy.TY);
         SetScale(copy.SX, copy.SY);
         SetTransparency(copy.Transparency);
         Visible = copy.Visible;
         Name = copy.Name;
         focusOrder = copy.focusOrder;
      }

      public Hashtable Names
      {
         get { return names; }
         set { names = value; }
      }

      public int FocusOrder
      {
         get { return focusOrder; }
         set { focusOrder = value; }
      }

      public override void SetBounds(ZRectangle bounds, ZAnimation anim)
      {
         base.SetBounds(bounds, anim);
         if (focusContainer != null)
            focusContainer.SetFocusBounds(bounds, anim);
      }

      public override void SetVisible(bool visible, ZAnimation anim)
      {
         bool wasVisible = Visible;
         base.SetVisible(visible, anim);
         
         // Only a change from visible to hidden advances focus; hiding an already hidden gizmo
         // does not.
         if (!visible)
         {
            if (wasVisible && focusContainer != null)
               focusContainer.AdvanceFocus();
         }
      }

      public override void Disapparate()
      {
         if (focusContainer != null)
            focusContainer.AdvanceFocus();

         base.Disapparate();
      }

      /// <summary>
      /// Looks in the Names table first, and only falls back to a recursive Find when the table has
      /// no entry.
      /// </summary>
      public override ZView Find(ZString name)
      {
         ZView retval = null;
         if (Names != null)
            retval = (ZView)Names[name];
         if (retval == null)
            retval = Find(name, true);
         return retval;
      }

      public virtual bool FocusCatch(FocusPageGizmo container)
      {
         ZAnimation anim = new ZAnimation(100, ZMotion.EASE_IN);

         focusContainer = container;
         container.SetFocusBounds(Bounds, anim);
         focusContainer.InputGrab(this);
         return true;
      }

      /// <summary>
      /// Must follow a FocusCatch, since focusContainer is dereferenced without a null check.
      /// </summary>
      public virtual void FocusRelease()
      {
         focusContainer.InputRelease(this);
         focusContainer = null;
      }
   }
}
