/*
 * Shows one page at a time from a provider and steps through the provider's pages in a loop.
 * Previous and Next button events go to SwitchPages. SwitchPages works out the wrapped target
 * index and hands it to RotateList. RotateList slides the current page out and the next page in
 * with one shared animation, then disposes the old page and adopts the new one. When there is no
 * current page, RotateList falls back to ShowPage, which swaps pages in place without sliding.
 * Activate and Deactivate are passed on to the current page, so its activation follows this
 * container's.
 */
using System;
using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos
{
    public class PageLoopGizmo : PageGizmo
    {
        /// <summary>
        /// Length given to every ZAnimation this class builds, for both slides and detaches.
        /// </summary>
        const int animationTime = 200;
		
        protected IPageLoopProvider pageProvider;
        protected int currentPageIndex;			// index into pageList
        /// <summary>
        /// Set before RotateList runs. It is copied into currentPageIndex only after a switch
        /// succeeds.
        /// </summary>
        protected int newPageIndex;				// index into pageList
        protected PageGizmo currentPage;
        /// <summary>
        /// Non-null only during RotateList, between fetching the incoming page and adopting it as
        /// currentPage.
        /// </summary>
        private PageGizmo nextPage;				// temporary place for a sliding page
		
        public PageLoopGizmo()
        {
        }

        public PageGizmo CurrentPage
        {
            get { return currentPage; }
        }

        public IPageLoopProvider Provider
        {
            set { pageProvider = value; }
            get { return pageProvider; }
        }

        // Called by PageGizmo when it has been pushed into the active area
        public override void Activate()
        {
            base.Activate();
            
            // Checking Activated first keeps the child from being activated twice.
            if (currentPage != null && !currentPage.Activated)
            {
                currentPage.Activate();
            }
        }

        // Called by PageGizmo when it has been pushed off the active area
        public override void Deactivate ( )
        {
            base.Deactivate();
            
            if ( currentPage != null && currentPage.Activated )
            {
                currentPage.Deactivate ( );
            }
        }

        // Called by PageGizmo when it returns to the top of the activity stack
        public override void Resume()
        {
            // The provider is reset before the base resume runs.
            if ( pageProvider != null )
            {
                pageProvider.Reset ( );
            }
            
            base.Resume ( );
        }

        public override bool HandleUIEvent(ZUIEvent evt)
        {
            var b = evt as ZButtonEvent;
            if (b != null)
            {
                switch (b.Button)
                {
                case ZButton.Previous:
                    switch (b.State)
                    {
                    case ZButtonState.Pressed:
                        // On the first press, RequestButtonDetails is called with the event before
                        // moving back one page. Held and Repeat events each move one more page.
                        RequestButtonDetails(b, 500, 50);
                        SwitchPages(-1);
                        break;
                    case ZButtonState.Held:
                    case ZButtonState.Repeat:
                        SwitchPages(-1);
                        break;
                    }
                    // Previous events are consumed whatever their state, so even unhandled states
                    // never reach the base handler.
                    return true;

                case ZButton.Next:
                    switch (b.State)
                    {
                    case ZButtonState.Pressed:
                        RequestButtonDetails(b, 500, 50);
                        SwitchPages(1);
                        break;
                    case ZButtonState.Held:
                    case ZButtonState.Repeat:
                        SwitchPages(1);
                        break;
                    }
                    return true;
                }
            }

            // Only events other than Previous and Next button events fall through to the base
            // handler.
            return base.HandleUIEvent ( evt );
        }

        private void SwitchPages(int direction)
        {
            if (pageProvider == null) return;
			
            int cnt = pageProvider.Count();
			
            // With zero or one page there is nothing to rotate to.
            if (cnt <= 1) return;
			
            // Adding cnt keeps the left side non-negative, so stepping back from 0 wraps. For
            // example, with cnt 5 and index 0, a direction of -1 gives (0+5-1)%5 = 4, and from
            // index 4 a direction of +1 gives (4+5+1)%5 = 0.
            newPageIndex = (currentPageIndex + cnt + direction) % cnt;
			
            RotateList(direction);
        }

        public void JumpToPage(int index)
        {
            // The index is used as given. The page always slides in as direction 1.
            newPageIndex = index;
			
            RotateList(1);
        }

        private void RotateList(int direction)
        {
            // No current page, just show the new one.
            if (currentPage == null)
            {
                // ShowPage does the range check in this path.
                ShowPage(newPageIndex);
                return;
            }
			
            nextPage = pageProvider.GetPage(newPageIndex);
			
            // If the provider returns no page, the current page stays in place and
            // currentPageIndex is left unchanged.
            if (nextPage == null) return;
            
            if (currentPage.Activated) currentPage.Deactivate();
            
            // Places the incoming page one page-width to the side, offset from TX. For example,
            // with width 240, TX 0 and direction 1, its x is 240.
            nextPage.SetBounds(new ZRectangle(TX + direction * currentPage.Width, 0, currentPage.Width, currentPage.Height));
            
            nextPage.Visible = true;
			
            nextPage.PageStack = this.PageStack;
			
            if (!nextPage.Apparated)
            {
                nextPage.AttachTo(this);
            }
			
            var animation = new ZAnimation(animationTime,
                ZMotion.EASE_IN | ZMotion.EASE_OUT );
            
            // Both pages shift by -direction*width under the same animation so they move together.
            // For direction 1, the current page goes from 0 to -240 and the next page from 240 to
            // 0.
            var rect = currentPage.Bounds;
            rect.Offset(-direction * currentPage.Width, 0);
            currentPage.SetBounds(rect, animation);
            
            rect = nextPage.Bounds;
            rect.Offset(-direction * nextPage.Width, 0);
            nextPage.SetBounds(rect, animation);
            
            // Activation happens after the outgoing page was deactivated above, so at most one
            // page is active.
            nextPage.Activate();
            
            // Detach gets the slide animation before Dispose. The fields then switch to the new
            // page and the index is committed.
            currentPage.Detach(animation);
            currentPage.Dispose();
            currentPage = nextPage;
            nextPage = null;
            currentPageIndex = newPageIndex;
        }

        public void ShowPage(int index)
        {
            if (pageProvider == null) return;
			
            // The check rejects any index outside the provider's pages, including index == Count().
            if (index < 0 || index >= pageProvider.Count()) return;
			
            // The index is committed before the old page is torn down.
            currentPageIndex = index;
			
            if (currentPage!=null)
            { 
                currentPage.Deactivate ( );
                var animation = new ZAnimation(animationTime,
                    ZMotion.EASE_IN | ZMotion.EASE_OUT );
                currentPage.Detach(animation);
                currentPage.Dispose();
            }
			
            currentPage = pageProvider.GetPage(currentPageIndex);
			
            if (currentPage != null)
            {
                // The new page fills this gizmo from the origin, with no slide.
                currentPage.SetBounds(new ZRectangle(0, 0, Width, Height));
                
                currentPage.Visible = true;
				
                currentPage.PageStack = this.PageStack;
				
                currentPage.AttachTo(this);
                currentPage.Activate();
            }
        }
    }
}
