/*
 * Serves as the base for pages held on a page stack. It tracks whether the page is active, keeps
 * title and tab texts, offers hooks for push, pop, suspend and resume, and builds pages by
 * reflection from a type. Input reaches the page's children only while the page is activated. A
 * Back press, or a press of the style's alternate back button, that no child handled pops the
 * owning stack.
 */
using System;
using System.Reflection;
using ZAP.Core;

namespace ZAP.Gizmos
{
    public class PageGizmo : Gizmo
    {
        /// <summary>
        /// Set by Activate and cleared by Deactivate; while false, HandleUIEvent ignores all input
        /// and reports it unhandled.
        /// </summary>
        protected bool activated;
        protected PageStackGizmo pageStack;
        protected ZString pageTitle = null;
        protected ZString tabLeftText = null;
        protected ZString tabRightText = null;

        // METHODS
        public bool Activated
        {
            get { return activated; }
            set { activated = value; }
        }

        public PageStackGizmo PageStack
        {
            get { return pageStack; }
            set { pageStack = value; }
        }

        public virtual ZString Title
        {
            get { return pageTitle; }
            set
            {
                // Null or empty text is ignored, so a title once set can't be cleared through this
                // setter; the tab text setters follow the same rule.
                if (value != null && !value.Equals(ZStrings.Empty))
                {
                    pageTitle = value;
                }
            }
        }

        public virtual ZString TabLeftText
        {
            get { return tabLeftText; }
            set
            {
                if (value != null && !value.Equals(ZStrings.Empty))
                {
                    tabLeftText = value;
                }
            }
        }

        public virtual ZString TabRightText
        {
            get { return tabRightText; }
            set
            {
                if (value != null && !value.Equals(ZStrings.Empty))
                {
                    tabRightText = value;
                }
            }
        }

        bool useSuspendResume;
        public bool SuspendResume
        {
            get { return useSuspendResume; }
            set { useSuspendResume = value; }
        }

        bool selfTransitioning;
        public bool SelfTransitioning
        {
            get { return selfTransitioning; }
            set { selfTransitioning = value; }
        }

        public static PageGizmo CreatePage(System.Type type)
        {
            // NonPublic is included, so a page may hide its parameterless constructor;
            // DeclaredOnly means that constructor must be declared on the type itself.
            BindingFlags f = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            ConstructorInfo ctor = type.GetConstructor(f, null, Type.EmptyTypes, null);
            if (ctor == null)
            {
                // Throws ZException when no such constructor exists; the cast below throws if the
                // type isn't a PageGizmo.
                throw new ZException("Can't find constructor for Page {0}", type);
            }
            return (PageGizmo)ctor.Invoke(null);
        }

        /// <summary>
        /// The base versions ignore deeper and only set or clear the activated flag.
        /// </summary>
        public virtual void Activate(bool deeper)
        {
            Activate();
        }

        public virtual void Activate()
        {
            activated = true;
        }

        public virtual void Deactivate(bool deeper)
        {
            Deactivate();
        }

        public virtual void Deactivate()
        {
            activated = false;
        }

        // New style PUSH/POP operations - called when this PAGE is pushed/popped to/from the Stack.
        public virtual void Push()
        {
        }

        public virtual void Pop()
        {
        }

        // New style SUSPEND/RESUME operations - used to optimize for memory. Some platforms will
        // implement memory saving by wiping out as many resources (artwork and animation) as possible
        // during a Suspend call, and then restore then during the subsequent Resume call.
        public virtual void Suspend()
        {
        }

        public virtual void Resume()
        {
        }

        /// <summary>
        /// Read once, when the page is constructed, from the shared Styles instance.
        /// </summary>
        private ZButton altBack = Styles.Instance.AltBackButton;
        public override bool HandleUIEvent(ZUIEvent evt)
        {
            bool handled = false;

            if (Activated)
            {
                // Children get the event first; the page acts only on presses they leave
                // unhandled.
                handled = base.HandleUIEvent(evt);
                if (!handled)
                {
                    ZButtonEvent b = evt as ZButtonEvent;
                    if (b != null && b.State == ZButtonState.Pressed)
                    {
                        switch (b.Button)
                        {
                            case ZButton.Back:
                                // Counts as handled only if the stack actually popped a page; a
                                // null result returns false to the caller.
                                if (pageStack != null && pageStack.Pop() != null)
                                {
                                    handled = true;
                                }
                                break;
                            default:
                                // The alternate back button is a field value, not a constant, so
                                // it can't be a case label and is compared here instead.
                                if (pageStack != null && b.Button.Equals(altBack))
                                {
                                    if (pageStack.Pop() != null)
                                    {
                                        handled = true;
                                    }
                                }
                                break;
                        }
                    }
                }
            }
            return handled;
        }
    }
}
