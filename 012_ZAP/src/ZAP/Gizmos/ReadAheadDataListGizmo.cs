/*
 * Builds item views for off-screen rows during idle time. While the list is apparated and
 * read-ahead is enabled, an idle handler creates one missing view per call, in the last scroll
 * direction, within cacheRadius of the visible rows. The handler reports false once it finds
 * nothing to do. After that it is treated as unregistered until scrolling, or the first insert
 * into an empty list, adds it again. Disapparate removes the handler but keeps the enabled setting
 * for the next Apparate.
 */
using ZAP.Core;

namespace ZAP.Gizmos
{
    public class ReadAheadDataListGizmo : ScrollDataListGizmo
    {
        /// <summary>
        /// True while the idle handler counts as registered with the context; checked so it is
        /// never added twice.
        /// </summary>
        private bool moreToDo;
        /// <summary>
        /// The requested setting; it survives Disapparate so Apparate can switch read-ahead back
        /// on.
        /// </summary>
        private bool enabled = true;

        // METHODS

        public bool ReadAhead
        {
            get { return enabled; }
            set { SetReadAhead(value); }
        }

        public override void Apparate()
        {
            if (enabled)
                SetReadAhead(true);
            base.Apparate();
        }

        public override void Disapparate()
        {
            if (enabled)
            {
                SetReadAhead(false);
                // SetReadAhead(false) clears enabled, so it is restored here; only the
                // registration is dropped.
                enabled = true;
            }
            base.Disapparate();
        }

        private ZContext.IdleDelegate idleDelegate;

        private void SetReadAhead(bool enable)
        {
            if (enable)
            {
                enabled = true;
                // Registers only while apparated; before that, enabled is just recorded and
                // Apparate does the registering.
                if (idleDelegate == null && Apparated)
                {
                    idleDelegate = HandleIdle;
                    ZContext.Context.OnIdle += idleDelegate;
                    moreToDo = true;
                }
            }
            else
            {
                enabled = false;
                if (idleDelegate != null && Apparated)
                {
                    // When moreToDo is false the handler already counts as unregistered, so only
                    // the stored delegate is dropped.
                    if (moreToDo)
                    {
                        ZContext.Context.OnIdle -= idleDelegate;
                        moreToDo = false;
                    }
                    idleDelegate = null;
                }
            }
        }

        private bool HandleIdle()
        {
            moreToDo = CreateMoreItems();
            return moreToDo;
        }

        private int direction = +1;

        /// <summary>
        /// Walks from the selection in the current direction and builds the first missing view. For
        /// example, with selected 5, direction +1 and views for 6 and 7 present, row 8 is built if
        /// it lies within the window, and the method returns true. It stops at the list end, at the
        /// window edge, or after one view.
        /// </summary>
        private bool CreateMoreItems()
        {
            if (model == null)
                return false;
            bool did = false;
            int i = selected + direction;
            while (i >= 0 && i < model.Count)
            {
                // The window runs from top - cacheRadius to BottomIndex + cacheRadius; rows
                // outside it aren't prepared.
                if (i < top - cacheRadius || i > BottomIndex + cacheRadius)
                {
                    break;
                }

                if (!views.ContainsKey(i))
                {
                    IZDataItem item = model[i];
                    // item may be null if the datasource is empty
                    if (item != null)
                    {
                        RecreateItem(i, item);
                        did = true;
                        break;
                    }
                }
                i += direction;
            }
            return did;
        }

        // METHODS
        public override bool Down(int count)
        {
            if (model == null || model.Count == 0)
            {
                return false;
            }

            direction = +1;
            // Adds the handler again if it had stopped, but only while read-ahead is registered,
            // meaning idleDelegate is set.
            if (!moreToDo && idleDelegate != null)
            {
                ZContext.Context.OnIdle += idleDelegate;
                moreToDo = true;
            }
            return base.Down(count);
        }

        // METHODS
        public override bool Up(int count)
        {
            if (model == null || model.Count == 0)
            {
                return false;
            }

            direction = -1;
            if (!moreToDo && idleDelegate != null)
            {
                ZContext.Context.OnIdle += idleDelegate;
                moreToDo = true;
            }
            return base.Up(count);
        }

        protected override void HandleUpdate(IZDataList list, ZDataListUpdate update, int pos, int nitems)
        {
            // The first insert into a list with no items starts reading ahead downward, since the
            // handler may have stopped while the list was empty.
            if (this.items.Count == 0 && update == ZDataListUpdate.Insert && !moreToDo &&
                idleDelegate != null)
            {
                direction = 1;
                ZContext.Context.OnIdle += idleDelegate;
                moreToDo = true;
            }
            base.HandleUpdate(list, update, pos, nitems);
        }
    }
}
