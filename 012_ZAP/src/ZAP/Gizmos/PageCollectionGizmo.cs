using System;
using System.Collections;
using ZAP.Utils;
using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos
{
    /// <summary>
    /// <p>
    /// A <code>Gizmo</code> that contains a collection of <code>PageGizmo</code>s, which
    /// manage these pages and always has an <i>active</i> or <i>current</i> page at any given time.
    /// </p>
    /// </summary>
    /// <seealso cref="ZContext">
    public abstract class PageCollectionGizmo : ZView, IZEventHandler
    {
        #region Attributes

        /// <summary>
        /// Retrieve or set the minimum number of pages that must remain on the page stack.
        ///
        /// @see #popMinCount
        /// @see #pop
        /// @since 1.2.3/2.0.3/2.1.0
        /// </summary>
        public int MinPopDepth
        {
            // No range check is made here; Remove and Home compare Count against this value
            // directly, so 0 lets the last page be popped and a negative value behaves the same as
            // 0.
            get
            {
                return minPopDepth;
            }
            set
            {
                minPopDepth = value;
            }
        }

        /// <summary>
        /// Retrieve or set the page transition logic for this page collection
        /// </summary>
        public IPageTransitions PageCollectionTransitions
        {
            // Same field as PageTransition; setting either replaces the transitions for both. Null
            // is allowed and turns off every Show and Hide call below.
            get
            {
                return pageTransitions;
            }
            set
            {
                pageTransitions = value;
            }
        }

        /// <summary>
        /// Returns the number of pages in the collection
        /// </summary>
        public int Count
        {
            get
            {
                return pageList.Count;
            }
        }

        /// <summary>
        /// Retrieve or set the page transition logic for this page stack.
        /// </summary>
        public IPageTransitions PageTransition
        {
            get
            {
                return pageTransitions;
            }
            set
            {
                pageTransitions = value;
            }
        }

        #endregion

        #region Data

        /// <summary>
        /// This page collection's context (needed for event handling)
        /// </summary>
        protected ZContext context;

        /// <summary>The pages in this collection (an ArrayList)</summary>
        protected ArrayList pageList;

        /// <summary>The page transitional display logic</summary>
        protected IPageTransitions pageTransitions;

        /// <summary>
        /// The minimum number of pages that must remain on the page stack when
        /// popping.
        /// </summary>
        /// <seealso cref="MinPopDepth">
        protected int minPopDepth;

        /// <summary>
        /// When true, the base class always attaches the page to the page stack.
        /// Default is false.
        /// </summary>
        protected bool AlwaysAttached = false;

        #endregion

        #region Constructors

        /// <summary>
        /// Basic zero-compatible constructor.
        /// If you use this constructor, you need to attach the page collection
        /// to the root view separately or ZAP complains.
        /// Also, you should probably push an initial page.
        /// When you use this constructor, this class is not given a copy of the
        /// context, so it uses the default/global one in root view.  Useful if
        /// you're only using one context.
        /// </summary>
        public PageCollectionGizmo() :
            base()
        {
            // With no context given, the global one is used and the view is neither sized nor
            // attached, so the caller must attach it to the root view.
            context = ZContext.Context;
            Initialize();
        }

        /// <summary>
        /// Constructor that accepts a context which is then used for event handling
        /// and other purposes.  This class gets a copy of the context, so as such
        /// can have its own context and work probably in conjunction with a context
        /// not linked to global root and not necessarily on the applarate thread.
        /// One opportunity for such an idea is in a background game.
        /// When you use this constructor, the page collection is sized to and
        /// attached to the root view.  Also,
        /// you should probably push an initial page.
        /// </summary>
        public PageCollectionGizmo(ZContext context) :
            base()
        {
            this.context = context;
            // Sizes the collection to the whole root view and attaches it right away, unlike the
            // parameterless constructor.
            ZRectangle rect = new ZRectangle(0, 0, RootView.Width, RootView.Height);
            Bounds = rect;
            AttachTo(RootView);
            Initialize();
        }

        #endregion

        #region Operations

        /// <summary>
        /// Called when initialized from both constructors above
        /// </summary>
        private void Initialize()
        {
            // The list is ordered bottom to top; the last element is always the top page that Peek
            // returns.
            pageList = new ArrayList();
        }

        /// <summary>
        /// Register events that affect page visibility.
        /// </summary>
        override public void Apparate()
        {
            // Events which can affect page visibility.
            context.RegisterEventHandler(this, typeof(ZAppletArgsEvent));
            // These registrations are paired with the unregistrations in Disapparate; adding an
            // event type here needs a matching removal there.
            context.RegisterEventHandler(this, typeof(ZAppletSuspensionEvent));
            context.RegisterEventHandler(this, typeof(ZPageCollectionEvent));
        }

        /// <summary>
        /// Deactivate, or at least suspend, active and inactivate pages.
        /// </summary>
        override public void Disapparate()
        {
            // Deactivate top page; it will pass to any other pages anyway
            // Ignore pop deadlines since we are bailing out anyway.
            PageGizmo topPage = Peek();
            // Only the top page is popped and deactivated; pages below are left as they are, and
            // the list itself is not cleared.
            if (topPage != null && topPage.Activated) {
                topPage.Pop();
                topPage.Deactivate(false);
            }

            // Done with everything else.
            context.UnregisterEventHandler(this, typeof(ZAppletSuspensionEvent));
            context.UnregisterEventHandler(this, typeof(ZAppletArgsEvent));
            context.UnregisterEventHandler(this, typeof(ZPageCollectionEvent));
            base.Disapparate();
        }

        /// <summary>
        /// Handles applet suspension and resume events by suspending or
        /// resuming the top page.
        /// </summary>
        public virtual bool HandleEvent(ZEvent evt)
        {
            // Handle applet suspension/resume events.
            if (evt is ZAppletSuspensionEvent) {
                // Only suspension events are handled; args and collection events registered in
                // Apparate fall through, and false is always returned so other handlers still see
                // the event.
                ZAppletSuspensionEvent @event = evt as ZAppletSuspensionEvent;

                PageGizmo currentPage = Peek();
                if ( @event.Suspended) {
                    if ( currentPage != null ) {
                        currentPage.Suspend();
                    }
                }  else {
                    if ( currentPage != null ) {
                        currentPage.Resume();
                    }
                }
            }
            return false;

        }

        /// <summary>
        /// Pops all the pages off the top of the page stack. What remains is
        /// the base-level which ends up as the active page with all other pages
        /// in the page stack draw backed.
        /// Note that pages will not be popped if there is a conflict with minPopDepth or the
        /// known page count.
        /// </summary>
        virtual public void Home() 
        {
            // Each Remove drops one page, so this loop ends once Count reaches minPopDepth. If
            // minPopDepth is 0 the last page is removed too.
            while (pageList.Count > minPopDepth)
            {
                Remove();
            }
        }

        /// <summary>
        /// Peeks at the item at the top of the stack, without removing it.
        /// The item still remains on top of the stack and it is still the active page.
        /// </summary>
        /// <returns>The top element of the stack, or null if the stack was empty.</returns>
        public virtual PageGizmo Peek()
        {
            if (pageList.Count > 0)
            {
                return (PageGizmo)pageList[(pageList.Count - 1)];
            }
            return null;
        }

        /// <summary>
        /// <b>Required method for ZAP page interface.</b><br>
        /// Generally called as a delegate (i.e. Events pushed into the queue can call
        /// back into here) This method pops the top page off the collection.
        /// </summary>
        /// <returns>The popped page, or null if none was popped.</returns>
        public virtual PageGizmo Back()
        {
            // Goes through Pop and so Remove, which an override can change; with Count at or below
            // minPopDepth this returns null.
            return Pop();
        }

        /// <summary>
        /// <b>Required method for ZAP page interface</b><br>
        /// Generally called as a delegate (i.e. Events pushed into the queue can call
        /// back into here) This method essentially does nothing for a PageCollection.
        /// </summary>
        /// <returns>Always null.</returns>
        virtual public PageGizmo Next()
        {
            return null;
        }

        /// <summary>
        /// Add a new page to the top of the stack. The page
        /// displayed might not be fully formed until the user has interacted some other
        /// way than calling show or activate.  See also:
        /// Remove()
        /// </summary>
        /// <param name="page">The page to add to the stack.</param>
        virtual public void Add(PageGizmo page)
        {
            Add(page, ZAnimation.NONE);
        }

        /// <summary>
        /// Add a page and specify animation which to use.
        /// @see #add(PageGizmo)
        /// </summary>
        public virtual void Add(PageGizmo page, ZAnimation anim)
        {
            // A null page is not checked here; AttachTo and Push would be called on it.
            // The page below is suspended or deactivated to match how Remove brings it back.
            DeactivatePage(Peek(), page.SuspendResume, anim);
            pageList.Add(page);
            // Bring page into physical domain.
            if (!AlwaysAttached) {
                page.AttachTo(this);
            }
            ActivatePage(page, anim);

            // Signal application that a new page is in place.
            page.Push();
        }

        /// <summary>
        /// Add a page at the specified index position.
        /// @see #add(PageGizmo)
        /// @since 1.2.1/2.0.1/2.1.0
        /// </summary>
        public virtual void Add(int index, PageGizmo page)
        {
            // Unlike Add(page, anim), the inserted page is neither activated nor shown, and the
            // page already on top is not deactivated, even when index equals Count.
            pageList.Insert(index, page);
            // Bring page into physical domain.
            if (!AlwaysAttached) {
                page.AttachTo(this);
            }
            // Signal application that a new page is in place.
            page.Push();
        }

        /// <summary>
        /// Activate the top page of a pagecollection.
        /// </summary>
        /// <param name="page">The page to activate.</param>
        protected void ActivatePage(PageGizmo page)
        {
            ActivatePage(page, null);
        }

        /// <summary>
        /// Activate the top page of a pagecollection.
        /// </summary>
        protected virtual void ActivatePage(PageGizmo page, ZAnimation anim)
        {
            if (page != null) {
                page.Activate(true);

                // Self-transitioning pages animate themselves, so the shared transitions are
                // skipped for them; a null anim falls back to the transitions' default animation.
                if (pageTransitions != null && !page.SelfTransitioning) {
                    pageTransitions.Show(page, true, anim == null ? pageTransitions.Animation : anim);
                }
            }
        }

        protected void DeactivatePage(PageGizmo page, bool suspend)
        {
            DeactivatePage(page, suspend, null);
        }

        /// <summary>
        /// Deactivate or suspend the top page of a pagecollection.
        /// </summary>
        /// <param name="page">The page to deactivate.</param>
        /// <param name="suspend">If true, suspend rather than deactivate the page.</param>
        protected virtual void DeactivatePage(PageGizmo page, bool suspend, ZAnimation anim)
        {
            if (page != null) {
                // Suspend keeps the page's state and skips the hide transition; only a plain
                // deactivate takes the page off screen.
                if (suspend) {
                    page.Suspend();
                }   else   {
                    page.Deactivate(true);

                    // Stop displaying page.
                    if (pageTransitions != null && !page.SelfTransitioning) {
                        pageTransitions.Hide(page, true,
                            (anim == null ? pageTransitions.Animation : anim));
                    }
                }
            }
        }

        /// <summary>
        /// Removes the topmost page in the stack and resumes the next one, activating it as well.
        /// </summary>
        /// <returns>The poped page or null if none exists.</returns>
        virtual public PageGizmo Remove()
        {
            return Remove(ZAnimation.NONE);
        }

        /// <summary>
        /// Removes the topmost page in the stack and resumes the next one, activating it as well.
        /// </summary>
        /// <param name="anim">Animation to utilize as the old page becomes hidden and the new one shows.</param>
        /// <returns>The poped page or null if none exists.</returns>
        virtual public PageGizmo Remove(ZAnimation anim)
        {
            PageGizmo page = null;

            // Only remove page if more are on the stack.
            // Otherwise we'll just end up with black screen.
            if (pageList.Count > minPopDepth)
            {
                // The removed page's SuspendResume choice decides whether the page below is
                // resumed or re-activated, so it is saved before the page leaves the list.
                bool suspendResume = false;

                // Deactivate current page and activate next one down the stack.
                PageGizmo curr_page = Peek();
                if (curr_page != null)
                {
                    suspendResume = curr_page.SuspendResume;

                    // Pop is signalled before Deactivate, so the page still counts as active while
                    // handling its own pop.
                    curr_page.Pop();
                    curr_page.Deactivate(false);
                    if (pageTransitions != null && !curr_page.SelfTransitioning)
                    {
                        pageTransitions.Hide(curr_page, false, anim);
                    }

                    // Get reference to page to remove. It is still on the list.
                    page = (PageGizmo)pageList[(pageList.Count - 1)];
                    pageList.RemoveAt(pageList.Count - 1);
                    if (!AlwaysAttached) {
                        // Detaching is given the same animation as the hide, so the page can
                        // finish animating out before it leaves the view.
                        curr_page.Detach(anim);
                    }
                }

                // After RemoveAt, Peek returns the page that was below, or null if the stack is
                // now empty.
                curr_page = Peek();
                if (curr_page != null)
                {
                    if (suspendResume)
                    {
                        curr_page.Resume();
                    }
                    else
                    {
                        curr_page.Activate(false);
                        if (pageTransitions != null && !curr_page.SelfTransitioning)
                        {
                            pageTransitions.Show(curr_page, false, anim);
                        }
                    }
                }
            }

            return page;
        }

        /// <summary>
        /// Add a new page to the top of the stack as the new active page.
        /// The page displayed might not be fully formed until the user has
        /// interacted some other way than calling show or activate.
        /// </summary>
        /// <param name="page">The page to push.</param>
        public void Push(PageGizmo page)
        {
            this.Add(page);
        }

        /// <summary>
        /// <p>
        /// This push method will instantiate the page if possible. BE CAREFUL.
        /// Should only be used when needed, as an additional level of safety. Will
        /// throw an exception if the type does not instantiate into a valid PageGizmo.
        /// </p>
        /// </summary>
        /// <param name="type"></param>
        /// <exception cref="InvalidOperationException">
        /// If the type passed fails to instantiate into a valid PageGizmo
        /// </exception>
        public void Push(System.Type type)
        {
            this.Add(PageGizmo.CreatePage(type));
        }

        /// <summary>
        /// Pops off the top Item in the stack of pages
        /// </summary>
        public PageGizmo Pop()
        {
            return Remove();
        }

        /// <summary>
        /// <p>
        /// Pops off the top Item in the stack of pages, with animation to be used for the swap.
        /// </p>
        /// </summary>
        public PageGizmo Pop(ZAnimation anim)
        {
            return Remove(anim);
        }

        #endregion

        #region IZEventHandler Members

        ZString IZEventHandler.Name
        {
            get
            {
                return Name;
            }
        }

        #endregion
    }
}
