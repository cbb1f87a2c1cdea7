/*
 * Shows a scrolling window onto an IZDataList and keeps one DataItemGizmo view for each visible
 * index, plus views left over within a cache radius around them. Views that go out of range are
 * hidden and pooled by item type so they can be reused. SetItems works out how many lines fit
 * along the scroll axis and sizes the content view. ScrollTo then clamps the top index, creates
 * the missing views, translates the content, moves the selection highlight and drops views outside
 * the cache window. Up and Down go through Select, which clamps or wraps the selected index and
 * raises OnFocus, and AnimateSelection flashes the highlight and raises OnSelect. List inserts,
 * deletes and replaces reach HandleUpdate only while the gizmo is apparated, and it shifts the
 * index-keyed views and items tables so they keep matching model positions.
 */
using System;
using System.Collections;
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Sounds;

namespace ZAP.Gizmos {

    /// <summary>
    /// Abstract base: subclasses can override CreateItem, UpdateItem, ScrollTo, MoveSelection,
    /// HandleSelect and the data handlers.
    /// </summary>
    public abstract class BaseDataListGizmo : Gizmo {

        //
        // State
        //

        protected IZDataList model;    // list data
        /// <summary>
        /// Set in SetModel by casting the model to IZDataState; null when the model does not
        /// implement it, in which case no state callback is hooked and Down treats the list as
        /// ready.
        /// </summary>
        private IZDataState state;      // optional state of the list data

        /// <summary>
        /// Built once in the constructor and then added to or removed from the model's events as
        /// the gizmo apparates, disapparates or changes model.
        /// </summary>
        private ZAP.Core.ZDataListDelegate updateDelegate;  // list update callback
        private ZAP.Core.ZDataStateDelegate stateDelegate;  // list state callback

        //
        // Layout
        //

        protected int top;              // index of top item
        /// <summary>
        /// Model index of the highlighted item; Select keeps it within 0..Count-1, while SetModel
        /// and the delete handler assign it directly.
        /// </summary>
        protected int selected;         // index of selected item
        /// <summary>
        /// Whole lines that fit along the scroll axis, computed by SetItems; it stays 0 until
        /// SetItems has run with a model, and ScrollTo returns early while it is 0.
        /// </summary>
        protected int nvisible;         // number of items visible


        //
        // Item control
        //

        public delegate DataItemGizmo CreateItemDelegate(IZDataItem item);
        /// <summary>
        /// A single factory, not a multicast list: adding a handler to OnCreateItem replaces the
        /// previous one.
        /// </summary>
        private CreateItemDelegate createItemDelegate;      // delegate

        /// <summary>
        /// Hidden views waiting for reuse, keyed by the runtime type of the item they last
        /// displayed, so a pooled view is only rebound to an item of the same type.
        /// </summary>
        private ObjectPool viewPool;                        // unused views

        /// <summary>
        /// views and items are both keyed by model index; RecreateItem, MoveItem and CleanupView
        /// update them together so each index maps to its view and the item that view displays.
        /// </summary>
        internal Hashtable views;                           // mapping from index -> view
        internal Hashtable items;                           // mapping from index -> item


        //////////
        // View

        protected ZView   content;                          // content view
        /// <summary>
        /// Receives the model through ShowListOrStatus after each rebuild, list update and status
        /// change.
        /// </summary>
        private IDataStatusGizmo statusGizmo;               // empty gizmo

        /// <summary>
        /// Child of content, so it scrolls with the items; MoveSelection places it over the
        /// selected line.
        /// </summary>
        protected ZView   selection;
        /// <summary>
        /// Last resource name given to SetSelection; SelectionImage replaces it with the empty
        /// string.
        /// </summary>
        private ZString   selectionUri = sSelectionPNG;
        static private readonly ZString sSelectionPNG = (ZString)"selection.png";
        static private readonly ZString sSelection    = (ZString)"Selection";

        protected bool showSelection = true;

        /// <summary>
        /// Inset applied across the scroll axis when placing item views; the highlight does not use
        /// it and spans the full width or height.
        /// </summary>
        private int margin;

        public bool UISounds = true;    // if true, play list-navigation sounds

        //
        // Config
        //

        private int lineheight = 25;                        // line height (in pixels)


        private ScrollAxis scrollAxis;                      // horizontal or vertical scroll

        protected bool wrap;                                // if true, allow items at the end to wrap around
        /// <summary>
        /// Extra indices on each side of the visible range whose existing views are kept; it also
        /// caps the pool at twice this many views per item type.
        /// </summary>
        internal int cacheRadius = 5;                       // extra item references to cache around visible items

        /// <summary>
        /// Describes how scrolls and highlight moves animate; a duration of zero or less produces
        /// ZAnimation.NONE, so the change happens at once.
        /// </summary>
        public class ScrollingAnimation {
            private int         duration;      // milliseconds
            private ZMotion     motion;        // animation motion

            /// <summary>
            /// Zero duration, so GetAnimation returns NONE and the motion field is never read.
            /// </summary>
            public ScrollingAnimation() {
                this.duration = 0;
            }

            public ScrollingAnimation(int duration) : this(duration, ZMotion.LINEAR) {
            }

            public ScrollingAnimation(int duration, ZMotion motion) {
                this.duration  = duration;
                this.motion    = motion;
            }

            public ZAnimation GetAnimation() {
                if (duration > 0) {
                    return new ZAnimation(duration, motion);
                }
                else {
                    return ZAnimation.NONE;
                }
            }
        }

        /// <summary>
        /// Default: 200 ms with both ease-in and ease-out.
        /// </summary>
        private ScrollingAnimation scrollAnimation = new ScrollingAnimation(200, ZMotion.EASE_IN | ZMotion.EASE_OUT);


        //
        // Events
        //

        public delegate void SelectDelegate(BaseDataListGizmo list, IZDataItem item);
        /// <summary>
        /// Multicast through the OnSelect event; raised from AnimateSelection with the cached item
        /// at the selected index.
        /// </summary>
        private SelectDelegate      onSelect;   // delegate

        public delegate void FocusDelegate(BaseDataListGizmo list, DataItemGizmo oldView, DataItemGizmo newView);
        private FocusDelegate       onFocus;

        //
        // Sounds
        //

        private ZSounds selectSound;
        /// <summary>
        /// Played by Up and Down when no move is possible, without starting again while it is still
        /// playing.
        /// </summary>
        private ZSounds bonkSound = ZSounds.bonk;

        //
        // Attributes
        //

        public ZAP.Core.IZDataList Model       { get { return model; } set { SetModel(value, 0); } }
        /// <summary>
        /// Lowering the radius drops the views outside the new window at once. Raising it creates
        /// nothing, because CreateItems only fills the visible range.
        /// </summary>
        public int  CacheRadius {
            get {
                return cacheRadius;
            }
            set {
                cacheRadius = value;
                CleanupItems(ZAnimation.NONE);
            }
        }

        /// <summary>
        /// Rebuilds every view, since the margin is only applied when bounds are set.
        /// </summary>
        public int Margin {
            get {
                return margin;
            }
            set {
                margin = value;
                SetItems();
            }
        }

        public ZString Selection {
            get {
                return selectionUri;
            }

            set {
                SetSelection(value);
            }
        }

        /// <summary>
        /// Write-only. The image is applied only while the highlight is shown. Because the stored
        /// name is cleared, later calls that go through SetSelection use the empty name instead of
        /// this image.
        /// </summary>
        public ZImage SelectionImage {
            set {
                selectionUri = ZStrings.Empty;
                if (showSelection && selection != null) {
                    selection.SetResource(value, ZAlign.Center | ZAlign.Segment);
                }
            }
        }

        /// <summary>
        /// Turning the highlight off clears its resource, but MoveSelection then returns without
        /// doing anything, so the highlight keeps its last bounds and visibility.
        /// </summary>
        public bool ShowSelection {
            get {
                return showSelection;
            }

            set {
                showSelection = value;
                SetSelection(selectionUri);
                if (model != null) {
                    MoveSelection(ZAnimation.NONE);
                }
            }
        }

        public IDataStatusGizmo StatusGizmo {
            get {
                return statusGizmo;
            }
            set {
                statusGizmo = value;
                ShowListOrStatus();
            }
        }

        /// <summary>
        /// Not applied to the layout; it only changes how later Up, Down and Select calls behave.
        /// </summary>
        public bool Wrap                    { get { return wrap; } set { wrap = value; } }

        public ScrollingAnimation ScrollAnimation {
            set {
                scrollAnimation = value;
            }
            get {
                return scrollAnimation;
            }
        }

        public int Index {

            // Jumps without animation and needs a model. An out-of-range value, or the current
            // selection, is ignored. top is set to the value, but ScrollTo may pull it back to
            // keep the last page full: with 10 items, 4 visible and value 8, top ends up at 6. The
            // old view passed to OnFocus is null if it was not cached.
            set {
                if (value >= 0 && value < model.Count && selected != value) {
                    int oldSelection = selected;
                    selected = top = value;
                    ScrollTo(selected, ZAnimation.NONE);
                    if (onFocus != null) {
                        onFocus(this, (DataItemGizmo)views[oldSelection], (DataItemGizmo)views[selected]);
                    }
                }
            }

            get {
                return model != null ? selected : -1;
            }
        }

        protected int TopIndex      { get { return top; } }
        /// <summary>
        /// May point past model.Count-1 when the list is shorter than the window, so loops that use
        /// it also check Count.
        /// </summary>
        protected int BottomIndex   { get { return nvisible <= 0 ? top : top + nvisible - 1; } }

        protected Hashtable Views   { get { return views; } }
        protected Hashtable Items   { get { return items; } }

        /// <summary>
        /// Reads the items table rather than the model, so it returns null when the selected index
        /// is in range but has no cached item.
        /// </summary>
        public IZDataItem Current {
            get {
                if (model == null) {
                    return null;
                }
                if (selected >= 0 && selected < model.Count) {
                    return (IZDataItem)items[selected];
                }
                return null;
            }
        }

        public ScrollAxis ScrollingAxis {
            set {
                scrollAxis = value;
                SetItems();
            }

            get {
                return scrollAxis;
            }
        }

        /// <summary>
        /// Rebuilds the views only when the value actually changes.
        /// </summary>
        public int LineHeight {
            set {
                if (lineheight != value) {
                    lineheight = value;
                    SetItems();
                }
                return;
            }

            get {
                return lineheight;
            }
        }

        public ZSounds SelectSound {
            set {
                selectSound = value;
            }
            get {
                return selectSound;
            }
        }

        public ZSounds BonkSound {
            get {
                return bonkSound;
            }

            set {
                bonkSound = value;
            }
        }

        //
        // Events
        //

        public event SelectDelegate OnSelect {
            add {
                onSelect += value;
            }
            remove {
                onSelect -= value;
            }
        }

        public event FocusDelegate OnFocus {
            add {
                onFocus += value;
            }

            remove {
                onFocus -= value;
            }
        }

        /// <summary>
        /// Adding a handler replaces any earlier factory and throws away all views and pooled views
        /// so that every item is rebuilt with it. Removing clears the factory whatever handler is
        /// passed, and leaves the existing views as they are.
        /// </summary>
        public event CreateItemDelegate OnCreateItem {
            add {
                createItemDelegate = value;
                CleanupAll();
                SetItems();
            }

            remove {
                createItemDelegate = null;
            }
        }

        /// <summary>
        /// Builds the view tree: content is a child of this gizmo and the highlight a child of
        /// content, so translating content scrolls both.
        /// </summary>
        protected BaseDataListGizmo() {
            updateDelegate = new ZAP.Core.ZDataListDelegate(HandleUpdate);
            stateDelegate = new ZAP.Core.ZDataStateDelegate(HandleState);

            views = new Hashtable();
            viewPool = new ObjectPool();
            items = new Hashtable();

            content = new ZView();
            content.AttachTo(this);

            selection = new ZView();
            selection.Name = sSelection;
            selection.AttachTo(content);
            SetSelection(sSelectionPNG);
        }

        /// <summary>
        /// Does nothing when the same list is passed again, even with a different index. The old
        /// list is unhooked only while apparated, matching Apparate, which hooks events only then.
        /// The index is used as given for both selected and top.
        /// </summary>
        public virtual void SetModel(ZAP.Core.IZDataList dataList, int index) {
            // if the model is changed:
            if (model != dataList) {

                // unhook from the old list & cleanup
                if (model != null && Apparated) {

                    // shut off view
                    if (this.onFocus != null) {
                        // Tells listeners the old selected view is losing focus before the views
                        // are discarded.
                        this.onFocus(this, (DataItemGizmo)views[selected], null);
                    }

                    model.OnListUpdate -= updateDelegate;
                    if (this.state != null) {
                        state.OnStateChange -= stateDelegate;
                    }
                    CleanupAll();
                }

                model = dataList;

                // hook up to new model
                if (model != null) {
                    // null for lists that expose no status.
                    state = model as IZDataState;
                    selected = top = index;
                    // When not apparated this only sizes the content view; the item views are
                    // built later in Apparate.
                    SetItems();

                    if (Apparated) {
                        model.OnListUpdate += updateDelegate;
                        if (state != null) {
                            state.OnStateChange += stateDelegate;
                        }
                    }
                }

            }
        }

        // *** IZAttachable ***

        public override void Apparate() {
            // Runs first so that Apparated is already true when SetItems runs, letting it build
            // the views.
            base.Apparate();

            // connect to update events when we're on the screen
            if (model != null) {
                SetItems();   // can't do this earlier, because we're not apparated!
                model.OnListUpdate += updateDelegate;
                if (state != null) {
                    state.OnStateChange += stateDelegate;
                }
            }
        }

        /// <summary>
        /// Cached views are kept, not cleaned up. Focus loss is reported only if the selected index
        /// has a cached view.
        /// </summary>
        public override void Disapparate() {
            if (model != null) {
                // shut off view
                if (this.onFocus != null) {
                    if (views.ContainsKey(selected)) {
                        this.onFocus(this, (DataItemGizmo)views[selected], null);
                    }
                }

                // disconnect from update events when we're off the screen
                model.OnListUpdate -= updateDelegate;
                if (state != null) {
                    state.OnStateChange -= stateDelegate;
                }
            }

            base.Disapparate();
        }

        /// <summary>
        /// Any size change discards and rebuilds all views through SetItems.
        /// </summary>
        public override void Layout() {
            base.Layout();
            SetItems();
        }

        /// <summary>
        /// Reapplies each cached item to its view without re-reading the model. A full refresh
        /// touches every cached view, including those in the cache margin; otherwise only the
        /// selected view is refreshed.
        /// </summary>
        public void Refresh(bool fullRefresh) {
            if (views.Count == 0) {
                return;
            }

            if (fullRefresh) {
                foreach (int i in views.Keys) {
                    UpdateView(i);
                }
            }
            else {
                UpdateView(selected);
            }
        }

        /// <summary>
        /// Asks each cached view to re-read its own model, rather than pushing an item into it as
        /// Refresh does.
        /// </summary>
        public void Rebind() {
            foreach (DataItemGizmo view in Views.Values) {
                view.HandleModelUpdate();
            }
        }

        //
        // Internal Methods
        //

        private void PlaySound(ZSounds sound) {
            if (UISounds) {
                ZSystemSounds.Play(sound);
            }
        }

        /// <summary>
        /// Keeps a repeated key press from stacking copies of the bonk sound.
        /// </summary>
        private void PlaySoundUnique(ZSounds sound) {
            if (UISounds && !ZSystemSounds.IsSoundPlaying(sound)) {
                ZSystemSounds.Play(sound);
            }
        }

        /// <summary>
        /// Returns true when a move is attempted. With wrap on, that is any non-empty list;
        /// otherwise the selection must be past the first item and count must be positive. Select
        /// clamps the result, so Up(5) from index 2 lands on 0.
        /// </summary>
        public virtual bool Up(int count) {

            if (model == null || model.Count == 0) {
                return false;
            }

            if (wrap || (selected > 0 && count > 0)) {
                PlaySound(ZSounds.up);
                Select(-count);
                return true;
            }
            else {
                PlaySoundUnique(bonkSound);
                return false;
            }
        }

        /// <summary>
        /// Mirror of Up toward the end of the list. At the end the bonk sound plays only when the
        /// list has no status or its status is Ready.
        /// </summary>
        public virtual bool Down(int count) {

            if (model == null || model.Count == 0) {
                return false;
            }

            if (wrap || (selected < (model.Count - 1) && count > 0)) {
                PlaySound(ZSounds.down);
                Select(count);
                return true;
            }
            else {
                if (state == null || state.Status == ZDataStatus.Ready) {
                    PlaySoundUnique(bonkSound);
                }
                return false;
            }
        }

        //
        // Internal Implementation
        //

        private void SetItems() {
            SetItems(false);
        }
        
        /// <summary>
        /// Recomputes nvisible and the content size, then, if apparated, discards every view and
        /// rebuilds from top. Example: vertical, Height 100, lineheight 25 gives nvisible 4 and
        /// content 100 tall; Height 110 still gives 4, leaving 10 px below. When lineheight is at
        /// least Height, nvisible stays 1.
        /// </summary>
        private void SetItems(bool resetSelection) {
            if (model == null) {
                return;
            }

            // resize the content area
            nvisible = 1;

             if (scrollAxis == ScrollAxis.Vertical) {

                 if (lineheight < Height) {
                     nvisible = Height / lineheight;
                 }

                 content.Bounds = new ZRectangle(0, 0, Width, nvisible * lineheight);
            }
            else if (scrollAxis == ScrollAxis.Horizontal) {

                if (lineheight < Width) {
                    nvisible = Width / lineheight;
                }

                content.Bounds = new ZRectangle(0, 0, nvisible * lineheight, Height);
            }
            else {   // scrollAxis == ScrollAxis.None

                content.Bounds = new ZRectangle(0, 0, Width, (int)Height);
            }

            // Resets the scroll offset; ScrollTo sets it again when apparated and the list is not
            // empty.
            content.SetTranslation(0, 0);
            
            // reset selection to beginning
            if (resetSelection) {

            	// shut off view
            	if (Apparated && this.onFocus != null) {
                    if (views.ContainsKey(selected)) {
                        this.onFocus(this, (DataItemGizmo)views[selected], null);
                    }
            	}

                // With resetSelection, the scroll position and selection return to the first item
                // before the rebuild.
                selected = 0;
                top = 0;
            }

            if (Apparated) {
                // Also empties the pool, so every layout creates fresh views.
                CleanupAll();
                if (model.Count > 0) {
                    ScrollTo(top, ZAnimation.NONE);
                    // The old view is reported as null because all earlier views have just been
                    // discarded.
                    if (this.onFocus != null && views.ContainsKey(selected)) {
                        this.onFocus(this, null, (DataItemGizmo)views[selected]);
                    }
                }
                ShowListOrStatus();
            }
        }

        /// <summary>
        /// Wrap reduces delta modulo Count and then wraps once. Count 5, selected 1, delta -3 gives
        /// d -3, and 1-3 is negative, so selected becomes 1+5-3 = 3. Without wrap it clamps, so the
        /// same move gives 0. Up and Down check that Count is above 0 before calling, which the
        /// modulo needs.
        /// </summary>
        protected void Select(int delta) {

            if (model == null || delta == 0) {
                return;
            }

            int oldSelection = selected;
            if (wrap) {
                int d = delta % model.Count;

                if ((selected + d) < 0) {
                    selected += model.Count + d;
                }
                else if ((selected + d) >= model.Count) {
                    selected += d - model.Count;
                }
                else {
                    selected += d;
                }
            }
            else {
                if ((selected + delta) < 0) {
                    selected = 0;
                }
                else if ((selected + delta) >= model.Count) {
                    selected = model.Count - 1;
                }
                else {
                    selected += delta;
                }
            }

            // Listeners hear only about real changes; the old view may be null if it was already
            // dropped from the cache.
            if (selected != oldSelection) {
                Focus(selected);
                if (onFocus != null) {
                    if (ZLog.LogPreflight(ZLog.ID.UserSelection)) {
                        string message = String.Format("User highlighted \"{0}\"", items[selected]);
                        ZLog.Log(ZLog.ID.UserSelection, message);
                    }
                    onFocus(this, (DataItemGizmo)views[oldSelection], (DataItemGizmo)views[selected]);
                }
            }
        }

        /// <summary>
        /// Moving one line past either edge animates the scroll; a longer jump, such as wrapping
        /// from last to first, scrolls at once. Going above the window makes n the top line. Going
        /// below makes n the last visible line, so with nvisible 4 and n 9, top becomes 6. Inside
        /// the window only the highlight moves.
        /// </summary>
        private void Focus(int n) {
            if (n < top) {
                ScrollTo(n, n >= top - 1 ? scrollAnimation.GetAnimation() : ZAnimation.NONE);
            }
            else if (n > BottomIndex) {
                ScrollTo(n - (nvisible - 1), n <= BottomIndex + 1 ? scrollAnimation.GetAnimation() : ZAnimation.NONE);
            }
            else {
                MoveSelection(scrollAnimation.GetAnimation());
            }
        }

        // Scroll view to put item 'scroll' at the top  
        internal virtual void ScrollTo(int scrollTop, ZAnimation a) {
            // Only the case before SetItems has run with a model.
            if (nvisible == 0) {
                return;
            }

            if (scrollTop >= 0 && nvisible <= model.Count) {
                if ((scrollTop + nvisible - 1) < model.Count) {
                    if (top + nvisible > selected) {
                        // selection fits in the current range
                        top = scrollTop;
                    } else {
                        // keep current top, since selection will ride with the original scroll position from the list
                        top = selected - nvisible + 1;
                    }
                } else {
                    top = model.Count - nvisible;
                }
            } else {
                top = 0;
            }

            CreateItems();
            if (scrollAxis == ScrollAxis.Vertical) {
                content.SetTranslation(0, top * lineheight, a);
            }
            else if (scrollAxis == ScrollAxis.Horizontal) {
                content.SetTranslation(top * lineheight, 0, a);
            }

            MoveSelection(a);
            CleanupItems(a);
        }

        /// <summary>
        /// Fills only top..BottomIndex; the cache margin holds views left from earlier positions,
        /// and nothing is created there. A null item is skipped and gets no view.
        /// </summary>
        private void CreateItems() {
            if (model == null) {
                return;
            }

            for (int i = top, j = BottomIndex; i <= j && i < model.Count; i++) {
                if (!views.ContainsKey(i)) {
                    IZDataItem item = model[i];
                    if (item != null) {
                        RecreateItem(i, item);
                    }
                }
            }
        }

        /// <summary>
        /// Passes the model to the status gizmo; any showing or hiding is left to that gizmo.
        /// </summary>
        private void ShowListOrStatus() {
            if (statusGizmo != null && model != null) {
                statusGizmo.SetState(model);
            }
        }

        // *** parts of the internal implementation ***

        protected void UpdateView(int i) {
            DataItemGizmo v = (DataItemGizmo)views[i];
            if (v != null) {
                UpdateView(i, v);
            }
        }

        /// <summary>
        /// Uses the cached item for index i, not a fresh read from the model.
        /// </summary>
        private void UpdateView(int i, DataItemGizmo v) {
            UpdateItem((IZDataItem)items[i], v);
        }

        // should be overridden by table, but provide some default behavior
        protected virtual DataItemGizmo CreateItem(IZDataItem item, ZRectangle bounds) {
            DataItemGizmo v;

            if (createItemDelegate != null) {
                v = createItemDelegate(item);
            } else {
                v = new DataItemGizmo();
            }

            v.Model = item;
            return v;
        }

        /// <summary>
        /// Hook for rebinding a reused or existing view to a different item.
        /// </summary>
        protected virtual void UpdateItem(IZDataItem item, DataItemGizmo view) {
            view.Model = item;
        }

        /// <summary>
        /// There are three paths. An existing view at i is rebound in place and keeps its bounds.
        /// Otherwise a pooled view of the same item type is rebound, or else a new view is created
        /// and attached to content. New and pooled views are placed at line i in content
        /// coordinates: vertical, lineheight 25, margin 4 and index 3 give (4, 75, Width-8, 25).
        /// </summary>
        protected void RecreateItem(int i, IZDataItem item) {
            DataItemGizmo v = (DataItemGizmo)views[i];
            items[i] = item;

            if (v != null) {
                UpdateItem(item, v);
            } else {

                // create new bounds for item
                ZRectangle bounds;
                if (scrollAxis == ScrollAxis.Vertical) {
                    bounds = new ZRectangle(margin, i * lineheight, Width - margin * 2, lineheight);
                }
                else if (scrollAxis == ScrollAxis.Horizontal) {
                    bounds = new ZRectangle(i * lineheight, margin, lineheight, Height - margin * 2);
                }
                else {
                    bounds = new ZRectangle(0, 0, Width, (int)Height);
                }

                // Pooled views were only hidden, never detached, so they are still children of
                // content.
                v = (DataItemGizmo)viewPool.Pop(item.GetType());

                if (v != null) {
                    UpdateItem(item, v);
                }
                else {
                    // Reads back the item stored in items[i] a few lines above.
                    v = CreateItem((IZDataItem)items[i], bounds);
                    v.AttachTo(content);
                }
                views[i] = v;

                v.SetBounds(bounds);
                // With ScrollAxis.None every view takes the full bounds and stays hidden.
                v.Visible = scrollAxis != ScrollAxis.None;
            }
        }

        /// <summary>
        /// Re-keys a cached view and its item to a new index and repositions it; the inserts and
        /// deletes in HandleUpdate use it. Whatever was at 'to' is overwritten, so callers iterate
        /// in the direction that frees the target first and only pass indices that have a view.
        /// With ScrollAxis.None the bounds are left unchanged.
        /// </summary>
        private void MoveItem(int from, int to) {
            DataItemGizmo v = (DataItemGizmo)views[from];
            views[to] = v;
            items[to] = items[from];
            views.Remove(from);
            items.Remove(from);

            if (scrollAxis == ScrollAxis.Vertical) {
                v.SetBounds(new ZRectangle(margin, to * lineheight, Width - margin * 2, lineheight));
            }
            else if (scrollAxis == ScrollAxis.Horizontal) {
                v.SetBounds(new ZRectangle(to * lineheight, margin, lineheight, Height - margin * 2));
            }
        }

        //
        // Selection
        //

        private void SetSelection(ZString uri) {
            selectionUri = uri;
            if (showSelection) {
                if (selection != null && uri != null) {
                    selection.SetResource(ZView.RootView.GetResource(uri), ZAlign.Center | ZAlign.Segment);
                }
            }
            else {
                if (selection != null) {
                    selection.Resource = null;
                }
            }
        }

        /// <summary>
        /// Places the highlight over the selected line in content coordinates with the given
        /// animation, spanning the full cross-axis size without the margin, and hides it on an
        /// empty list. Needs a model. With ScrollAxis.None only the visibility changes.
        /// </summary>
        internal virtual void MoveSelection(ZAnimation a) {
            if (showSelection) {
                if (model.Count > 0) {
                    if (scrollAxis == ScrollAxis.Vertical) {
                        selection.SetBounds(new ZRectangle(0, selected * lineheight, Width, lineheight), a);
                    }
                    else if (scrollAxis == ScrollAxis.Horizontal) {
                        selection.SetBounds(new ZRectangle(selected * lineheight, 0, lineheight, Height), a);
                    }
                    selection.SetVisible(true, a);
                }
                else {
                    selection.SetVisible(false, a);
                }
            }
        }

        /// <summary>
        /// Confirms the current item: flashes the highlight, logs, plays the select sound, then
        /// calls the view's HandleSelect, this gizmo's HandleSelect and the OnSelect listeners, in
        /// that order. Nothing happens if the selected index has no cached view.
        /// </summary>
        public void AnimateSelection() {
            if (model == null) {
                return;
            }

            DataItemGizmo v = (DataItemGizmo)views[selected];
            if (v != null) {
                AnimateSelection(v);
                if (ZLog.LogPreflight(ZLog.ID.UserSelection)) {
                    string message = String.Format("User selected {0} in list {1}", items[selected], Name);
                    ZLog.Log(ZLog.ID.UserSelection, message);
                }

                PlaySound(selectSound);
                v.HandleSelect();
                HandleSelect();
                
                if (onSelect != null) {
                    onSelect(this, (IZDataItem)items[selected]);
                }
            }
        }

        /// <summary>
        /// Subclass hook, called after the item view's HandleSelect and before OnSelect listeners.
        /// </summary>
        public virtual void HandleSelect() {
        }

        /// <summary>
        /// Flashes the highlight without sound, logging or select callbacks.
        /// </summary>
        public virtual void AnimateSelectionNoEvent() {
            if (model == null) {
                return;
            }

            DataItemGizmo v = (DataItemGizmo)views[selected];
            if (v != null) {
                AnimateSelection(v);
            }
        }

        /// <summary>
        /// Schedules five highlight transparency changes, alternating 0xFF and 0x00: now, +33, +66,
        /// +99 (a 66 ms step) and +165 ms, ending at 0xFF. Returns 5 * 33 = 165, which matches the
        /// last start time.
        /// </summary>
        protected int AnimateSelection(DataItemGizmo v) {
            long start          = ZAnimation.Now;           // animation start time
            int  selectionRate  = 33;                       // 30hz is fast enough

            // On, off, on, off fast
            ZAnimation start0 = new ZAnimation(start, 1);
            start += selectionRate;
            ZAnimation start1 = new ZAnimation(start, 1);
            start += selectionRate;
            ZAnimation start2 = new ZAnimation(start, 1);
            start += selectionRate;
            ZAnimation start3 = new ZAnimation(start, 66);
            start += 66;
            ZAnimation start4 = new ZAnimation(start, 1);

            // put back the selection!
            selection.SetTransparency((byte)0xFF, start0);      // set now
            selection.SetTransparency((byte)0x00, start1);
            selection.SetTransparency((byte)0xFF, start2);
            selection.SetTransparency((byte)0x00, start3);
            selection.SetTransparency((byte)0xFF, start4);

            return 5 * selectionRate;
        }

        //
        // Table data handlers
        //

        protected virtual void HandleUpdate(IZDataList list, ZDataListUpdate update, int pos, int nitems) {
            bool focus = false;

            switch (update) {
            case ZDataListUpdate.Insert:
                if (items.Count > 0) {
                    // move existing items out of the way
                    if (pos <= (BottomIndex + cacheRadius)) {
                        for (int i = BottomIndex + cacheRadius; i >= (top - cacheRadius) && i >= pos; i--) {
                            if (views.ContainsKey(i)) {
                                MoveItem(i, i + nitems);
                            }
                        }
                    }

                    // update our view indices/state to insert items
                    if (pos <= selected) {
                        selected += nitems;     // adjust selection
                        if (nvisible < model.Count) {
                            top += nitems;      // adjust scroll
                        }
                    }
                } else {
                    // just add, the other case will do the SetView()
                    focus = true;
                }

                break;

            // Listeners first hear that the selected view is going away if it is among the deleted
            // items. The deleted views are then pooled or detached, and the later cached views
            // shift down by nitems.
            case ZDataListUpdate.Delete:
                if (pos <= selected && (pos + nitems) > selected && this.onFocus != null) {
                    this.onFocus(this, (DataItemGizmo)views[selected], null);
                }
                for (int i = 0; i < nitems; i++) {
                    CleanupView(pos + i);
                }

                // move down views
                if (pos <= (BottomIndex + cacheRadius)) {

                    for (int i = (pos + nitems); i <= (BottomIndex + cacheRadius); i++) {
                        if (views.ContainsKey(i)) {
                            MoveItem(i, i - nitems);
                        }
                    }
                }

                // A selection after the range moves down. One inside it lands just before pos:
                // deleting 3 at 4 with selected 5 gives 3 and a focus event. top follows the same
                // rule, but snaps to the new selection when the deleted range covers it.
                if ((pos + nitems) <= selected) {
                    selected -= nitems;
                } else if (pos <= selected) {
                    selected = pos > 0 ? pos - 1 : 0;
                    if (model.Count > 0) {
                        focus = true;
                    }
                }

                if ((pos + nitems) <= top) {
                    top -= nitems;
                } else if (pos <= top) {
                    top = selected;
                }

                break;

            // Only indices that already have a view are rebuilt; others pick up the new item when
            // next created.
            case ZDataListUpdate.Replace:

                for (int i = 0; i < nitems; i++) {
                    if (views.ContainsKey(pos + i)) {
                        RecreateItem(pos + i, list[pos + i]);
                    }
                }

                break;
            }

            // Runs for every update type to re-clamp top, create missing views, place the
            // highlight and trim views beyond the cache radius.
            ScrollTo(top, ZAnimation.NONE);

            // The old view is passed as null because it was either discarded or never existed.
            if (focus && this.onFocus != null) {
                if (ZLog.LogPreflight(ZLog.ID.UserSelection)) {
                    string message = String.Format("Highlighted item updated to\"{0}\"", items[selected]);
                    ZLog.Log(ZLog.ID.UserSelection, message);
                }
                this.onFocus(this, null, (DataItemGizmo)views[selected]);
            }

            ShowListOrStatus();
        }

        protected virtual void HandleState(IZDataState data, ZDataStatus status) {
            ShowListOrStatus();
        }

        //
        // Cleanup
        //

        protected void CleanupItems(ZAnimation a) {
            // Free unused cells
            ArrayList discard = new ArrayList();
            foreach (int i in views.Keys) {
                if (i < top - cacheRadius || i > BottomIndex + cacheRadius) {
                    discard.Add(i);
                }
            }
            foreach (int i in discard) {
                CleanupView(i, a);
            }
        }

        private void CleanupView(int i) {
            CleanupView(i, ZAnimation.NONE);
        }
        /// <summary>
        /// Removes both table entries even when no view exists; Hashtable.Remove on a missing key
        /// does nothing.
        /// </summary>
        private void CleanupView(int i, ZAnimation a) {
            DataItemGizmo v = (DataItemGizmo)views[i];
            views.Remove(i);
            items.Remove(i);
            if (v != null) {
                CleanupView(v, a);
            }
        }

        /// <summary>
        /// Pools up to twice cacheRadius views per item type (10 with the default radius); beyond
        /// that the view is detached. The type is read before Model is cleared, because the pool
        /// key depends on it. Pooled views stay attached to content, hidden.
        /// </summary>
        private void CleanupView(DataItemGizmo v, ZAnimation a) {
            if (viewPool.Count(v.Model.GetType()) < (cacheRadius << 1)) {
                viewPool.Push(v.Model.GetType(), v);
                v.Model = null;
                v.SetVisible(false, a);
            } else {
                v.Detach(a);
            }
        }

        private void CleanupAll() {
            CleanupAll(ZAnimation.NONE);
        }

        /// <summary>
        /// Detaches live and pooled views only while apparated; otherwise it just forgets them.
        /// Either way the tables and pool end up empty.
        /// </summary>
        private void CleanupAll(ZAnimation anim) {
            if (views != null) {
                if (Apparated) {
                    foreach (DataItemGizmo v in views.Values) {
                        v.Detach(anim);
                    }
                    foreach (DataItemGizmo v in viewPool) {
                        v.Detach();
                    }
                }
                views.Clear();
                viewPool.Clear();
                items.Clear();
            }
        }

        /// <summary>
        /// One stack of objects per key, so the most recently pushed object is reused first. Pop
        /// and Count on an unknown or empty key return null and 0.
        /// </summary>
        public class ObjectPool : IEnumerable {
            private Hashtable pool;

            public ObjectPool() {
                pool = new Hashtable();
            }

            public void Push(object key, object val) {
                if (!pool.ContainsKey(key)) {
                    pool[key] = new Stack();
                }

                ((Stack)pool[key]).Push(val);
            }

            public object Pop(object key) {
                if (pool.ContainsKey(key)) {
                    Stack s = (Stack)pool[key];
                    if (s.Count > 0) {
                        return s.Pop();
                    }
                }

                return null;
            }

            public int Count(object key) {
                if (pool.ContainsKey(key)) {
                    return ((Stack)pool[key]).Count;
                }

                return 0;
            }

            public void Clear() {
                pool.Clear();
            }

            public IEnumerator GetEnumerator() {
                return new ObjectPoolEnumerator(this);
            }

            /// <summary>
            /// Flattens the pool, yielding every object in every stack; the order across keys
            /// follows the Hashtable's order.
            /// </summary>
            private class ObjectPoolEnumerator : IEnumerator {
                private IEnumerator poolIter;
                private IEnumerator bucketIter;

                public ObjectPoolEnumerator(ObjectPool p) {
                    poolIter = p.pool.GetEnumerator();
                }

                public object Current {
                    get {
                        if (bucketIter != null) {
                            return bucketIter.Current;
                        }

                        return null;
                    }
                }

                /// <summary>
                /// Continues in the current stack; once it is exhausted, moves to the next bucket
                /// that has at least one element, skipping empty stacks.
                /// </summary>
                public bool MoveNext() {
                    if (bucketIter != null && bucketIter.MoveNext()) {
                        return true;
                    }

                    bucketIter = null;
                    while (poolIter.MoveNext()) {
                        if (poolIter.Current != null) {
                            bucketIter = ((IEnumerable)((DictionaryEntry)poolIter.Current).Value).GetEnumerator();
                            if (bucketIter.MoveNext()) {
                                return true;
                            }
                        }
                    }

                    return false;
                }

                public void Reset() {
                    poolIter.Reset();
                    bucketIter = null;
                }
            }
        }

        //
        // Scroll Axes
        //

        public enum ScrollAxis {
            Horizontal = 1,
            /// <summary>
            /// Vertical is 0, the default value of the scrollAxis field, so a new list scrolls
            /// vertically until ScrollingAxis is set.
            /// </summary>
            Vertical = 0,
            None = 2,
        }
    }
}
