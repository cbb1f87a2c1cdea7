#define ACTIVATE_AFTER_POP

using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos
{
    /// <summary>
    /// <p>
    /// A PageStackGizmo is a type of <code>PageCollectionGizmo</code>, a <code>Gizmo</code> that contains
    /// a collection of <code>PageGizmo</code>s, which manages a collection of <code>PageGizmo</codes>.
    /// Only one <code>PageGizmo</code> is <i>active</i> or <i>current</i> at any given time.
    /// A natural metaphor for the set of pages is a stack of cards or papers,
    /// and that's why the term "stack" was selected. However, please note that because of
    /// the inherit support for suspend/resume in ZAP, pages below the "active" page are actually
    /// suspended, not simply left inactive.  The active page receives all inputs and therefore
    /// has exclusive control over the Display, WSM, and other resources.  Making a page active
    /// or "current" is often the result of a push or pop. <code>PageStackGizmo.Push</code> causes
    /// the old top page to become inactive (actually, <i>it is suspended</i>) and the newly-
    /// pushed page to become active.  <code>PageStackGizmo.Pop</code> performs the opposite,
    /// popping the top page off the stack and resuming the page below it.
    ///
    /// </p>
    /// </summary>
    /// <seealso cref="PageGizmo">
    /// <seealso cref="ZContext">
    public class PageStackGizmo : PageCollectionGizmo
    {
        #region Delegates

        /// <summary>
        /// Called when a page is activated.
        /// </summary>
        public delegate void OnPageActivatedDelegate(PageStackGizmo stack, PageGizmo page);
        /// <summary>
        /// Called when a page is deactivated.
        /// </summary>
        public delegate void OnPageDeactivatedDelegate(PageStackGizmo stack, PageGizmo page);

        #endregion

        #region Data

        private OnPageActivatedDelegate mOnPageActivated;
        private OnPageDeactivatedDelegate mOnPageDeactivated;
        private bool active = true;
        #endregion

        #region Constructors

        #region Constructors

        /// <summary>
        /// Basic zero-compatible constructor.  If you use this constructor,
        /// you need to attach the stack to the root view separately or ZAP
        /// complains (it may work, but it's registered as an error.) Also, you
        /// should probably push an initial page.  When you use this constructor,
        /// this class is not given a copy of the context, so it uses the default/global
        /// one in root view. Useful if you're only using one context.
        /// </summary>
        public PageStackGizmo() :
            base()
        {
            Initialize();
        }

        /// <summary>
        /// Constructor that takes an initial page which will be attached
        /// and visible when the page stack is first applarated.
        /// </summary>
        public PageStackGizmo(PageGizmo page) :
            base()
        {
            Initialize();
            PushInitialPage(page);
        }
        /// <summary>
        /// A constructor that accepts a context, causing this class to have its own copy
        /// of a context.  This is Java-like, and primarily provided so that if we start
        /// allowing mutil-threated ZAP apps, you'll have a way to create context copies
        /// and have your gizmos know about that copy of the context. When you use this constructor,
        /// you need to attach the stack to the root view separately or ZAP
        /// complains (it may work, but it's registered as an error.) Also, you
        /// should probably push an initial page.
        /// </summary>
        public PageStackGizmo(ZContext context, PageGizmo page) :
            base(context)
        {
            Initialize();
            PushInitialPage(page);
        }

        /// <summary>
        /// A constructor that accepts a context, causing this class to have its own copy
        /// of a context.  This is Java-like, and primarily provided so that if we start
        /// allowing mutil-threated ZAP apps, you'll have a way to create context copies
        /// and have your gizmos know about that copy of the context. When you use this constructor,
        /// you need to attach the stack to the root view separately or ZAP
        /// complains (it may work, but it's registered as an error.) Also, you
        /// should probably push an initial page.
        /// </summary>
        public PageStackGizmo(ZContext context) :
        base(context)
    {
        Initialize();
    }
        #endregion
        #endregion

        #region Attributes
        /// <summary>
        /// the stack's name
        /// </summary>
        readonly private static ZString sPageStackGizmo = (ZString) "PageStackGizmo";
        /// <summary>
        /// returns true if the stack is active (i.e. the applet is not suspended)
        /// </summary>
        public bool Active
        {
            get
            {
                return active;
            }
        }
        /// <summary>
        /// Add a delegate to this event if you need to know when a page is activated. Works well to update
        /// chrome that is out of the scope of the page itself, like a status line at the bottom of the applet
        /// window.
        /// </summary>
        public event OnPageActivatedDelegate OnPageActivated
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                mOnPageActivated += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                mOnPageActivated -= value;
            }
        }
        /// <summary>
        /// Add a delegate to this page if you need to know when a page is deactivated. Works well to update
        /// chrome that is out of the scope of the page itself, like a status line at the bottom of the applet
        /// window.
        /// </summary>
        public event OnPageDeactivatedDelegate OnPageDeactivated
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                mOnPageDeactivated += value;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            remove
            {
                mOnPageDeactivated -= value;
            }
        }
        #endregion

        #region Operations

        /// <summary>
        /// Called when initalized from both constructors above
        /// </summary>
        private void Initialize()
        {
            Name = sPageStackGizmo;
            pageTransitions = PageTransitions.Instance;
            minPopDepth = 1;
        }

        /// <summary>
        /// Helper function to push the initial gizmo onto the stack
        /// </summary>
        /// <param name="page"></param>
        virtual protected void PushInitialPage(PageGizmo page)
        {
            //add this so transitions work from the beginning.  This gets changed via the transitions.
            page.SetTransparency((byte)0);
            page.PageStack = this;
            pageList.Add(page);
            page.AttachTo(this);
            page.Activate(true);
            PostPageActivated(page);
            if (!page.SelfTransitioning)
            {
                pageTransitions.ShowInitial(page);
            }
        }

        /// <summary>
        /// Pop all of the pages off (keeping the minimum pop depth in mind), so that the
        /// first page is active.
        /// </summary>
        public override void Home()
        {
            if (pageList.Count > minPopDepth)
            {
                PageGizmo old_page = Peek();
                if (old_page != null)
                {
                    old_page.Visible = false;
                    old_page.Pop();
                    old_page.Deactivate(false);
                }
                while (pageList.Count > minPopDepth)
                {
                    //tell the transitions that we've popped it
                    if (pageTransitions != null && !old_page.SelfTransitioning)
                    {
                        pageTransitions.Hide((ZView)old_page, false, ZAnimation.NONE);
                    }
                    pageList.RemoveAt(pageList.Count - 1);
                    PostPageDeactivated(old_page);
                    if (!AlwaysAttached)
                    {
                        old_page.Detach();
                    }
                    PageGizmo temp_page = old_page;
                    old_page = Peek();
                    if (old_page != null && pageTransitions != null && !temp_page.SelfTransitioning)
                    {
                        pageTransitions.Show((ZView)old_page, false, ZAnimation.NONE);
                    }
                }
                old_page = Peek();
                if (old_page != null)
                {
                    if (old_page.SuspendResume)
                    {
                        old_page.Resume();
                    }
                    else
                    {
                        old_page.Activate(false);
                    }
                    PostPageActivated(old_page);
                }
            }
        }

        /// <summary>
        /// Adds a new page on top of the stack and makes it active. It actually performs a push of the passed in page.
        /// </summary>
        /// <param name="page">The page to push onto the stack.</param>
        public override void Add(PageGizmo page)
        {
            if (page != null)
            {
                PageGizmo old_page = Peek();
                pageList.Add(page);
                page.PageStack = this;
                if (old_page != null)
                {
                    if (old_page.SuspendResume)
                    {
                        old_page.Suspend();
                    }
                    else
                    {
                        old_page.Deactivate(true);
                        if (pageTransitions != null && !page.SelfTransitioning)
                        {
                            pageTransitions.Hide((ZView)old_page, true,
                                                 pageTransitions.Animation);
                        }
                    }
                    PostPageDeactivated(old_page);
                }
                if (!AlwaysAttached)
                {
                    page.Visible = false;
                    page.AttachTo(this);
                }
                ActivatePage(page);
                PostPageActivated(page);
                if (!AlwaysAttached)
                {
                    page.Visible = true;
                }
                page.Push();
            }
        }

        /// <summary>
        /// Removes the topmost page in the stack and resumes the next one, activating it as well.
        /// </summary>
        /// <returns>The poped page, null if none exists.</returns>
        public override PageGizmo Remove()
        {
            return Remove(null);
        }

        /// <summary>
        /// Removes the topmost page in the stack and resumes the next one, activating it as well.
        /// </summary>
        /// <param name="anim">Animation to utilize as the page becomes hidden.</param>
        /// <returns>The poped page, null if none exists.</returns>
        public override PageGizmo Remove(ZAnimation anim)
        {
            PageGizmo page = null;

            // Only remove page if more are on the stack.
            // Otherwise we'll just end up with black screen.
            if (pageList.Count > minPopDepth)
            {
                // Deactivate current page and activate next one down the stack.
                PageGizmo curr_page = Peek();
                if (curr_page != null)
                {
                    curr_page.Pop();
                    curr_page.Deactivate(false);
                    if (pageTransitions != null && !curr_page.SelfTransitioning)
                    {
                        pageTransitions.Hide((ZView)curr_page, false, anim);
                    }

                    // Get reference to page to remove. It is still on the list.
                    page = (PageGizmo)pageList[(pageList.Count - 1)];
                    pageList.RemoveAt(pageList.Count - 1);
                    PostPageDeactivated(curr_page);
                }

                curr_page = Peek();
                if (curr_page != null)
                {
                    if (curr_page.SuspendResume)
                    {
                        curr_page.Resume();
                    }
                    else
                    {
#if ACTIVATE_AFTER_POP
                        curr_page.Activate(false);
                        PostPageActivated(curr_page);
                        if (pageTransitions != null && !page.SelfTransitioning)
                        {
                            pageTransitions.Show((ZView)curr_page, false, anim);
                        }
#endif
                    }
                }

                // Detach page from stack view.
                if (page != null && !AlwaysAttached)
                {
                    page.Detach(new ZAnimation(1000));
                }
            }
            return page;
        }

        /// <summary>
        /// Event handler method, here to listen for changes in the applet state machine (i.e. applarate, suspend, resume, etc).
        /// We cannot assume we are the only page stack in the applet as well, so care must be taken to make sure we change
        /// only what we need to.
        /// </summary>
        /// <param name="evt">The incoming event.</param>
        /// <returns>The result of the base class handling.</returns>
        public override bool HandleEvent(ZEvent evt)
        {
            if (evt is ZAppletSuspensionEvent)
            {
                ZAppletSuspensionEvent suspendResume = evt as ZAppletSuspensionEvent;
                if (suspendResume.Suspended)
                {
                    active = false;
                }
                else
                {
                    active = true;
                }
            }
            return base.HandleEvent(evt);
        }

        /// <summary>
        /// A helper function to inform all delegates that a page has been activated.
        /// </summary>
        /// <param name="page"></param>
        private void PostPageActivated(PageGizmo page)
        {
            if (mOnPageActivated != null)
            {
                mOnPageActivated(this, page);
            }
        }
        /// <summary>If a page was deactivated, this informs all delegates about that event.</summary>
        private void PostPageDeactivated(PageGizmo page)
        {
            if (mOnPageDeactivated != null)
            {
                mOnPageDeactivated(this, page);
            }
        }
        #endregion
    }
}
