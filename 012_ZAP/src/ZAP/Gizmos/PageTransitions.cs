/*
 * Supplies the page show and hide transitions. Showing slides the view's parent 240 units sideways
 * and fades a data list page's scrollbar in once that slide has ended. Hiding only makes that
 * scrollbar transparent at once. A shared instance is created lazily behind Instance and
 * GetInstance, although the constructor stays public. The virtual Show and Hide overloads route to
 * the slide methods and pass null when no animation is given, so the default Animation is used.
 */
using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos
{
    public class PageTransitions : IPageTransitions
    {
        static private PageTransitions instance;
        public PageTransitions() {}

        static public PageTransitions Instance
        {
            get { return GetInstance(); }
        }

        public ZAnimation Animation
        {
            // Each read builds a fresh 500-length ease-in and ease-out animation, so callers never
            // share one.
            get { return new ZAnimation(500, ZMotion.EASE_IN | ZMotion.EASE_OUT); }
        }

        static public PageTransitions GetInstance()
        {
            // Created on first access, with no locking.
            if (instance == null)
            {
                instance = new PageTransitions();
            }
            return instance;
        }

        public virtual void ShowInitial( ZView view)
        {
            // Fades the view to full opacity (255) using the default animation.
            view.SetTransparency ( 255, Animation );
        }

        public virtual void Show( ZView view, bool deeper)
        {
            SlideAnimationShow(view, deeper, null);
        }

        public virtual void Show( ZView view, bool deeper, ZAnimation anim) 
        {
            SlideAnimationShow(view, deeper, anim);
        }

        public virtual void Hide( ZView view, bool deeper)
        {
            SlideAnimationHide(view, deeper, null);
        }

        public virtual void Hide( ZView view, bool deeper, ZAnimation anim) 
        {
            SlideAnimationHide(view, deeper, anim);
        }
				
        // Only these methods really use the ZView and deeper parameters, but we'll
        // pass those in to the others since that allows subclasses to overload
        // with prettier transition animations
        //
        // The "deeper" animations are ones that get deeper into a sublist -- they
        // come in from the right and leave to the left.
		
        public void SlideAnimationShow( ZView view, bool deeper, ZAnimation anim)
        { 
            if (view == null) return;
			
            ZAnimation animation;
            if (anim != null)
                animation = anim;
            else
                animation = Animation;
            
            if (deeper)
            {
                // Puts the view in a 240 by 320 slot just past the parent's current translation,
                // makes it opaque and visible, then moves the parent's translation by +240. For
                // example, with TX 0 the view goes to x 240 and the parent animates to 240.
                view.Bounds = new ZRectangle(view.Parent.TX + 240, 0, 240, 320);
                view.SetTransparency(255);
                view.SetVisible(true);
                view.Parent.SetTranslation(view.Parent.TX + 240, 0, animation);
            }
            else
            {
                // Only the parent's translation moves back by 240. The view's bounds are left
                // alone.
                view.Parent.SetTranslation(view.Parent.TX - 240, 0, animation);
            }
			
            // Indicate when our animation is done so that others going in 
            // the same direction can play nice
            if (animation.EndTime > ZAnimation.Now)
            {
                // The scrollbar fade is timed from the slide's end, or from now if that time has
                // already passed.
                showScroller(view, animation.EndTime);
            }
            else
            {
                showScroller(view, ZAnimation.Now);
            }
        }

        public void SlideAnimationHide( ZView view, bool deeper, ZAnimation anim) 
        {
            if (view == null) return;
			
            // deeper and anim are ignored; only the scrollbar is hidden.
            hideScroller(view);
        }

        private void showScroller(ZView view, long time)
        { 
            // Only DataListPageGizmo views have a scrollbar handled here. Any other view is left
            // untouched.
            var p = view as DataListPageGizmo;
            if (p != null)
            {
                var list = p.List;
                
                if (list != null && list.Scrollbar != null)
                {
                    // Fades the list's scrollbar to 255 with an animation built from the given
                    // time.
                    list.Scrollbar.SetTransparency(255,
                        new ZAnimation(time, 5));
                }
                return;
            }
        }
					
        private void hideScroller(ZView view)
        { 
            var p = view as DataListPageGizmo;
            if (p != null)
            {
                var list = p.List;
                
                if (list != null && list.Scrollbar != null)
                {
                    // Drops the scrollbar to transparent immediately, with no animation.
                    list.Scrollbar.SetTransparency(0, ZAnimation.NONE);
                }
                return;
            }
        }
    }
}
