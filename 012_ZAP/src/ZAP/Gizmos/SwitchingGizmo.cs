using System;
using System.Diagnostics;
using ZAP.Core;
using ZAP.Graphics;

namespace ZAP.Gizmos
{
    /// <summary>
    /// Shows exactly one child at a time, selected by index, optionally crossfading on change.
    /// </summary>
    public class SwitchingGizmo : Gizmo
    { 
        private int selection;
        /// Should we crossfade between single displays
        public bool CrossFade = true;

        public SwitchingGizmo()
        {
        }
				
        // An int value holding the index of the current selection.
        public int Selected
        {
            get { return selection; }
					
            set { SetSelected(value, CrossFade); }
        }

        // The switching gizmo is provided with children to act as the
        // alternate render targets.
				
        /// The child at *index*.
        public Gizmo this[int index]
        {
            get
            {
                /// Make sure we have this child
                if (index < 0 || index >= Children.Count)
                {
                    throw new ZException("SwitchingGizmo: no such child");
                }

                // Cast the child to a Gizmo.
                var childAt = (Gizmo) Children[index];

                return childAt;
            }

            /// Tried to write with index-style operator[]
            set { throw new ZException("SwitchingGizmo: can't set with array index"); }
        }
        
        [Conditional ( "DEBUG" )]
        public void WriteLine ( string format, params object [ ] args )
        {
        }

        // View Methods
        public override void Apparate()
        {
            base.Apparate();

            // Set all children invisible
            foreach (ZView view in Children)
            {
                view.Visible = false;
            }

            // Throws if there are no children, since selection starts at 0.
            this[selection].Visible = true;
            this[selection].SetTransparency((byte) 255, new ZAnimation(0));
        }

        [Conditional ( "DEBUG" )]
        private void PrintChildren ( )
        {
            foreach ( ZView view in Children )
            {
            }
        }

        // Operations

        /// Cycle to the next child in the list.
        public void Next()
        {
            int newSelection = Selected;

            newSelection++;

            // Next and Previous wrap, e.g. with 3 children Next from 2 goes to 0 and Previous from
            // 0 goes to 2.
            if (newSelection >= Children.Count) 
            {
                newSelection = 0;
            }

            Selected = newSelection;
        }

        /// Cycle to the previous child in the list.
        public void Previous()
        {
            int newSelection = Selected;

            /// Decrement index for the next child.
            newSelection--;

            if (newSelection < 0) 
            {
                newSelection = Children.Count - 1;
            }

            Selected = newSelection;
        }

        /// Select the child at *newSelection*. If *crossfade* is set,
        /// the display will fade from one child display to the next.
        public void SetSelected(int newSelection, bool crossfade)
        {
            // Do nothing if nothing is to be changed.
            if (newSelection == selection)
            {
                return;
            }
                // Make sure we have this child.
            else if (newSelection < 0 || newSelection >= Children.Count)
            {
                throw new ZException("SwitchingGizmo: no such child");
            }

            // Apparate the object if it's visible.
            if (Apparated)
            {
                // Crossfade to the new selection.
                if (crossfade == true)
                {
                    ZAnimation anim = new ZAnimation(250);
							
                    this[selection].SetTransparency((byte) 0, anim);
                    // Hiding is animated so the outgoing child stays drawn while it fades over
                    // 250.
                    this[selection].SetVisible(false, anim);

                    // The incoming child is made visible before the fade so the rise in
                    // transparency can be seen.
                    this[newSelection].Visible = true;
                    this[newSelection].SetTransparency((byte) 255, anim);
                }
                    // Don't crossfade anything.
                else
                {
                    this[newSelection].Visible = true;
                    this[newSelection].SetTransparency((byte) 255, new ZAnimation(0));
                    this[selection].Visible = false;
                }
            }

            // Before apparation only the index changes; Apparate applies visibility later.
            selection = newSelection;
        }
    }
}
