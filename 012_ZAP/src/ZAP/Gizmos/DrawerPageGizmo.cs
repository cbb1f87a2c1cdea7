using System.Collections.Generic;
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Utils;

namespace ZAP.Gizmos
{
    /// <summary>
    /// A data list page gizmo that holds the transitions, the scroller and the
    /// maximum number of list items used when displaying drawer options.
    /// </summary>
    public abstract class DrawerPageGizmo : DataListPageGizmo
    {
        protected DrawerPageGizmo()
        {

        }

        /// <summary>
        /// The transition used when moving deeper into the drawer options.
        /// </summary>
        public ZTransition DeeperTransition
        {
            get
            {
                return deeperTransition;
            }
            set
            {
                deeperTransition = value;
            }
        }

        /// <summary>
        /// The transition used when not moving deeper into the drawer options.
        /// </summary>
        public ZTransition NormalTransition
        {
            get
            {
                return normalTransition;
            }
            set
            {
                normalTransition = value;
            }
        }

        public ScrollbarGizmo Scroller
        {
            get
            {
                return scroller;
            }
            set
            {
                scroller = value;
            }
        }

        /// <summary>
        /// Maximum number of list items a drawer has. It caps out by default at five.
        /// </summary>
        public int MaxListItems
        {
            get
            {
                return maxListItems;
            }
            set
            {
                maxListItems = value;
            }
        }

        public int GatedListItemCount
        {
            get
            {
                int count;
                // Caps the visible row count: with 8 options and maxListItems 5 this returns 5,
                // with 3 options it returns 3. List.Model must not be null.
                if(List.Model.Count  >  maxListItems)
                {
                    count = maxListItems;
                }
                else
                {
                    count = List.Model.Count;
                }
                return count;
            }
        }

        public ZTransition GetTransition(bool deeper)
        {
            return deeper ? deeperTransition : normalTransition;
        }

        private ZTransition normalTransition;
        private ZTransition deeperTransition;
        private ScrollbarGizmo scroller;
        private int maxListItems = 5;
    }
}
