/*
 * Adds scroll feedback and richer input to the data list. A scrollbar, found by name in the
 * parent, follows either the viewport or the selection. Wrapping at the list ends can be held back
 * until a timer fires. A fast wheel spin opens an index overlay that browses rows by label until
 * its timer or Select closes it. Up, Down, Select, wheel and an alternate select button are
 * handled here before events fall back to the base list, whose model, selection, top row and views
 * are read throughout.
 */
using System;
using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos
{
    public class ScrollDataListGizmo : BaseDataListGizmo
    {
        /// <summary>
        /// Default name looked up in the parent on Apparate when no scroller was assigned.
        /// </summary>
        private static readonly ZString sScroller = "Scroller";

        private ZString scrollerName = sScroller;

        public ZString Scroller
        {
            get { return scrollerName; }
            set { scrollerName = value; }
        }

        /// <summary>
        /// Font resource name used for the default overlay text.
        /// </summary>
        private static readonly ZString sDefault = "default";

        public IScrollable scroller;

        public IScrollable Scrollbar
        {
            get { return scroller; }
            set { scroller = value; }
        }

        /// <summary>
        /// Viewport makes the scrollbar thumb span the visible rows starting at top; any other
        /// value gives a one-row thumb at the selection.
        /// </summary>
        private ScrollingItems scrollingItem;
        public ScrollingItems ScrollingItem
        {
            get { return scrollingItem; }
            set { scrollingItem = value; }
        }

        /// <summary>
        /// allowWrap is set when the wrap timer fires and lets one wrap through; the next Up or
        /// Down that doesn't need it clears it.
        /// </summary>
        private int wrapDelay;
        private bool allowWrap;
        private ZTimer wrapTimer;

        public int WrapDelay
        {
            get { return wrapDelay; }
            set
            {
                // Replacing the delay disposes the old timer; a positive value creates a fresh
                // one, and zero or less turns delayed wrapping off.
                if (wrapTimer != null)
                {
                    wrapTimer.Dispose();
                    wrapTimer = null;
                }

                wrapDelay = value;
                if (wrapDelay > 0)
                {
                    wrapTimer = new ZTimer();
                    wrapTimer.OnTimerExpire += HandleWrapTimer;
                }
            }
        }

        private ZTimer overlayTimer;
        private ZView indexOverlay;

        public ZView IndexOverlay
        {
            get { return indexOverlay; }
            set
            {
                // The outgoing overlay is hidden; the new one is shown, with current text, only if
                // index mode is already on.
                if (indexOverlay != null)
                {
                    indexOverlay.Visible = false;
                }
                indexOverlay = value;
                if (indexOverlay != null)
                {
                    if (indexMode)
                    {
                        SetIndexOverlayText(0);
                        indexOverlay.Visible = true;
                    }
                    else
                    {
                        indexOverlay.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Row the overlay points at; it becomes the selection when the overlay closes.
        /// </summary>
        private int overlayIndex;
        private bool indexMode;
        /// <summary>
        /// A wheel event that moves more than this many steps opens the overlay instead of
        /// scrolling.
        /// </summary>
        private int indexThreshold = 3;

        public int IndexThreshold
        {
            get { return indexThreshold; }
            set { indexThreshold = value; }
        }

        private IndexOverlayDelegate indexOverlayDelegate;

        public event IndexOverlayDelegate OnShowIndex
        {
            // Holds a single handler: add replaces any previous one, and remove clears it whatever
            // was passed. While index mode is on, adding refreshes the overlay at once.
            add
            {
                indexOverlayDelegate = value;
                if (indexMode)
                {
                    SetIndexOverlayText(0);
                }
            }
            remove
            {
                indexOverlayDelegate = null;
            }
        }

        // Should a wheel etc for focus scrolls, etc, let focused item go first
        public bool HandleSelectedItemFirst;

        // How far may each wheel event go before the list scrolls or jumps
        protected int wheelDeltaCap = 0;

        public int WheelDeltaCap
        {
            get { return wheelDeltaCap; }
            set { wheelDeltaCap = value; }
        }

        // A button to use to drill in to the item as an alternative to select, in addition to select itself.
        private ZButton altSelect = Styles.Instance.AltSelectButton;

        public override void Apparate()
        {
            base.Apparate();
            if (Parent != null)
            {
                if (scroller == null)
                {
                    // The cast throws if a view found under that name isn't IScrollable.
                    ZView v = Parent.Find(scrollerName, false);
                    if (v != null)
                        scroller = (IScrollable)v;
                }

                AdjustScroller(ZAnimation.NONE);
            }
        }

        public override void SetModel(IZDataList dataList, int index)
        {
            base.SetModel(dataList, index);
            // Clearing the model hides the scrollbar.
            if (dataList == null)
            {
                if (scroller != null)
                {
                    scroller.SetVisible(false, ZAnimation.NONE);
                }
            }
        }

        internal override void ScrollTo(int top, ZAnimation a)
        {
            // Every scroll or selection move syncs the scrollbar again using the same animation.
            base.ScrollTo(top, a);
            AdjustScroller(a);
        }

        internal override void MoveSelection(ZAnimation a)
        {
            base.MoveSelection(a);
            AdjustScroller(a);
        }

        /// <summary>
        /// The range is 0 to Count - 1. For example, 20 items with 5 visible and top 7 in Viewport
        /// mode give a thumb of size 5 at position 7. The scrollbar is hidden when all rows fit, as
        /// with 5 items and 5 visible.
        /// </summary>
        private void AdjustScroller(ZAnimation a)
        {
            if (scroller == null)
                return;
            if (a == null)
                a = ZAnimation.NONE;
            if (model == null)
            {
                scroller.SetVisible(false, a);
                return;
            }

            int min = 0;
            int max = model.Count - 1;
            scroller.Min = min;
            scroller.Max = max;
            if (scrollingItem == ScrollingItems.Viewport)
            {
                scroller.SetSize(nvisible, a);
                scroller.SetPosition(top, a);
            }
            else
            {
                scroller.SetSize(1, a);
                scroller.SetPosition(selected, a);
            }

            if (nvisible >= model.Count)
                scroller.SetVisible(false, a);
            else
                scroller.SetVisible(true, a);
        }

        private void HandleWrapTimer(ZTimer timer, long time)
        {
            // Only the current wrap timer counts; on expiry it turns wrap back on and allows one
            // wrap.
            if (timer == wrapTimer)
            {
                wrap = true;
                allowWrap = true;
            }
        }

        public override bool Up(int count)
        {
            if (model == null || model.Count == 0)
            {
                return false;
            }
            // With selected 0, Up(1) has count > selected and would wrap. The first such move
            // turns wrap off and starts the timer, so the list stops at the top. Once the timer
            // fires, the next Up may wrap, and any other move clears that allowance.
            if (wrap && wrapDelay > 0)
            {
                if (!allowWrap && count > selected)
                {
                    wrap = false;
                    wrapTimer.Reset(wrapDelay);
                }
                else
                {
                    allowWrap = false;
                }
            }
            return base.Up(count);
        }

        public override bool Down(int count)
        {
            if (model == null || model.Count == 0)
            {
                return false;
            }
            if (wrap && wrapDelay > 0)
            {
                // The same rule applies at the bottom: a step past Count - 1 is held back until
                // the wrap timer fires.
                if (!allowWrap && selected + count > model.Count - 1)
                {
                    wrap = false;
                    wrapTimer.Reset(wrapDelay);
                }
                else
                {
                    allowWrap = false;
                }
            }
            return base.Down(count);
        }

        private void ShowIndexOverlay()
        {
            // Starts at the current selection, dims the content to half opacity and shows the
            // overlay; the timer created here closes it when it runs out.
            indexMode = true;
            overlayTimer = new ZTimer();
            overlayTimer.OnTimerExpire += HandleOverlayTimer;
            overlayIndex = selected;
            SetIndexOverlayText(0);
            content.SetTransparency((byte)128);
            indexOverlay.Visible = true;
        }

        private void HideIndexOverlay()
        {
            // Commits the browsed row as the selection, restores full opacity, leaves index mode
            // and disposes the overlay timer.
            Index = overlayIndex;
            content.SetTransparency((byte)255);
            indexOverlay.Visible = false;
            indexMode = false;
            overlayTimer.Dispose();
            overlayTimer = null;
        }

        /// <summary>
        /// Clamps to the list bounds; only an in-range step restarts the 500 ms timer, so pushing
        /// against an end lets the overlay close. The default text takes the first three characters
        /// of the label, or all of a shorter one.
        /// </summary>
        private void SetIndexOverlayText(int delta)
        {
            // For example, with 10 items, overlayIndex 8 and delta 4, the index clamps to 9 and
            // the timer is not reset; the call with delta 0 on opening does reset it.
            if (overlayIndex + delta > model.Count - 1)
            {
                overlayIndex = model.Count - 1;
            }
            else if (overlayIndex + delta < 0)
            {
                overlayIndex = 0;
            }
            else
            {
                overlayIndex += delta;
                overlayTimer.Reset(500);
            }
            // A registered OnShowIndex handler draws the overlay itself; otherwise centered white
            // text at size 60 is set.
            if(indexOverlayDelegate != null)
            {
                indexOverlayDelegate(this, indexOverlay, this.model[overlayIndex]);
            }
            else
            {
                ZString overlayText = model[overlayIndex].Label.Substring(0, Math.Min(3, model[overlayIndex].Label.Length));
                ZText text = new ZText(overlayText, sDefault, 60, (uint)ZColors.White);
                indexOverlay.SetResource(text, ZAlign.Center);
            }
        }

        private void HandleOverlayTimer(ZTimer timer, long time)
        {
            HideIndexOverlay();
        }

        public delegate void IndexOverlayDelegate(ScrollDataListGizmo list, ZView overlay, IZDataItem item);

        public override bool HandleUIEvent(ZUIEvent evt)
        {
            // The selected item's view gets the event first; the cast throws if that view isn't a
            // DataItemGizmo.
            if (HandleSelectedItemFirst)
            {
                DataItemGizmo m = (DataItemGizmo)views[selected];
                if (m != null && m.HandleUIEvent(evt))
                    return true;
            }

            ZWheelEvent wheel = evt as ZWheelEvent;
            if (wheel != null)
            {
                int delta = wheel.Delta;
                // A zero step is swallowed.
                if (delta == 0)
                    return true;

                // Index mode?
                if (indexMode)
                {
                    // In index mode the wheel moves the overlay, not the list.
                    SetIndexOverlayText(delta);
                }
                else
                {
                    if (indexOverlay != null)
                    {
                        // A fast spin opens the overlay only when the target row lies strictly
                        // inside the list. For example, threshold 3, selected 10 and delta 5 in a
                        // 40-item list give 15, so the overlay opens and the list itself doesn't
                        // scroll.
                        if (delta > indexThreshold || delta < -indexThreshold)
                        {
                            if (selected + delta > 0 && selected + delta < model.Count - 1)
                            {
                                ShowIndexOverlay();
                                return true;
                            }
                        }
                    }

                    // Cap delta
                    if (wheelDeltaCap > 0)
                    {
                        // For example, a cap of 2 turns a delta of 7 into 2 and -7 into -2; a cap
                        // of zero means no limit.
                        if (delta > wheelDeltaCap)
                            delta = wheelDeltaCap;
                        else if (delta < -wheelDeltaCap)
                            delta = -wheelDeltaCap;
                    }

                    // Counterclockwise passes -delta to Up, so a negative delta scrolls up by its
                    // size; every wheel event is reported handled.
                    switch (wheel.Direction)
                    {
                        case ZSpinDirection.Clockwise:
                            Down(delta);
                            break;
                        case ZSpinDirection.Counterclockwise:
                            Up(-delta);
                            break;
                    }
                }
                return true;
            }

            ZButtonEvent b = evt as ZButtonEvent;
            if (b != null)
            {
                switch (b.Button)
                {
                    case ZButton.Select:
                        // In index mode Select closes the overlay and commits its row, whatever
                        // the button state; otherwise only a press starts the selection animation.
                        if (indexMode)
                        {
                            HideIndexOverlay();
                        }
                        else if (b.State == ZButtonState.Pressed)
                        {
                            AnimateSelection();
                        }
                        return true;
                    case ZButton.Down:
                        switch (b.State)
                        {
                            case ZButtonState.Pressed:
                                // Requests further events for the held button, passing 500 and 50;
                                // each Repeat or Held event then moves one more row.
                                RequestButtonDetails(b, 500, 50);
                                Down(1);
                                break;
                            case ZButtonState.Repeat:
                            case ZButtonState.Held:
                                Down(1);
                                break;
                        }
                        return true;
                    case ZButton.Up:
                        switch (b.State)
                        {
                            case ZButtonState.Pressed:
                                RequestButtonDetails(b, 500, 50);
                                Up(1);
                                break;
                            case ZButtonState.Repeat:
                            case ZButtonState.Held:
                                Up(1);
                                break;
                        }
                        return true;
                }
                // The alternate select button is a field value, so it is checked after the switch;
                // unlike Select, it doesn't close the index overlay.
                if (b.Button.Equals(altSelect))
                {
                    if (b.State == ZButtonState.Pressed)
                    {
                        AnimateSelection();
                    }
                    return true;
                }
            }

            // All other events go to the base list.
            return base.HandleUIEvent(evt);
        }
    }
}
