using System;
using ZAP.Gizmos;
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Network;
using ZAP.Sounds;
using ZAP.Utils;

using Products.Gizmos;

namespace Valrolio.Gizmos
{
	/// <summary>
	/// Is a subclass of DrawerTabsGizmo which does simple implementations of the Show/Hide methods.
	/// </summary>
	public class ValrolioDrawerTabsGizmo : Valrolio.Gizmos.PELVAVEL.ValrolioDrawerTabs
	{
		public ValrolioDrawerTabsGizmo() : base()
		{
		}

		/// <summary>
		/// Accessor property for the ValrolioDrawerTabLeft inner gizmo's label text.
		/// </summary>
		public ZString DrawerLabelLeft
		{
			get
			{
				return TabLeft.Label.Text;
			}

			set
			{
                // Changing the label triggers a relayout.
                TabLeft.Label.Text = value;
			}
		}

		/// <summary>
		/// When the flag is off (drawers are *off* the screen), we are called to bring the drawer back on screen.
		/// </summary>
		/// <param name="which">Which tab should be shown (0 - left, 1 - right)</param>
        public override void ShowTab(int which)
        {
            Gizmo g = GetGizmoForTab(which);

            // Only animate if we are supposed to be visible; We may have arrived here to catch up.
            if(g != null && !g.Visible && !KeepTabsHidden)
            {
                // Both show and hide animate over 200 ms.
                g.SetVisible(true, new ZAnimation(200, ZMotion.EASE_IN | ZMotion.EASE_OUT));
            }
        }
		
        /// <summary>
        /// Hides the tabs by pushing it off the bottom of the screen.
        /// </summary>
        /// <param name="which">Which tab should be hidden (0 - left, 1 - right)</param>
        public override void HideTab(int which)
        {
            Gizmo g = GetGizmoForTab(which);
            if(g != null && g.Visible)
            {
                g.SetVisible(false, new ZAnimation(200, ZMotion.EASE_IN | ZMotion.EASE_OUT));
            }
        }

        /// <summary>
        /// In the Valrolio drawers case we have a left and a right tab.
        /// </summary>
        /// <param name="which">Index of a drawer we ask about.</param>
        /// <returns>True when there's a corresponding tab.</returns>
        public override bool IsValidTab(int which)
        {
            // Only the two tab indices count as valid; the base class may allow others.
            return (which == TAB_LEFT || which == TAB_RIGHT);
        }

		/// <summary>
		/// Simple override returning the most useful thing from the subclass.
		/// </summary>
		/// <param name="which">The index of the tab you want (ie TAB_LEFT or TAB_RIGHT)</param>
		/// <returns>The proper gizmo for which, or null if which is invalid</returns>
        protected override Gizmo GetGizmoForTab(int which)
        {
            switch(which)
            {
                case TAB_LEFT:
                    return TabLeft;

                case TAB_RIGHT:
                    return TabRight;
            }

            return null;
        }

		/// <summary>
		/// Retrieve the correct label from the dual label objects and put it into the drawer option.
		/// </summary>
		/// <param name="args">The arguments the SetArgs will be called with.</param>
		protected override void SetDrawerLabel(DrawerAlertArgs args)
		{
			// Only the left drawer gets a label from the tab; the right drawer's option label is
			// left unchanged.
			switch(args.WhichDrawer)
			{
				case TAB_LEFT:
					args.FirstDrawerOption.DrawerLabel = DrawerLabelLeft;
					break;

				case TAB_RIGHT:
					break;
			}
		}

        /// <summary>
        /// In Valrolio, we need to enable the clicking of the tabs!
        /// </summary>
        /// <param name="evt">Arriving ZUIEvent object.</param>
        /// <returns>True if we consume the event, false otherwise.</returns>
        public override bool HandleUIEvent(ZUIEvent evt)
        {
            // The base class gets the event first; tab buttons are only handled if it did not
            // consume it.
            bool consumed = base.HandleUIEvent(evt);
            if(! consumed)
            {
                ZButtonEvent button = evt as ZButtonEvent;
                if(button != null && (button.State == ZButtonState.Pressed))
                {
                    switch(button.Button)
                    {
                        case ZButton.Left:
                            // A press opens the drawer when its tab is showing, or when tabs are
                            // deliberately kept hidden, so hidden tabs still respond.
                            if(TabLeft.Visible || KeepTabsHidden)
                            {
                                consumed = this.HandleDrawerEvent(TAB_LEFT);
                            }
                            break;

                        case ZButton.Right:
                            if(TabRight.Visible || KeepTabsHidden)
                            {
                                consumed = this.HandleDrawerEvent(TAB_RIGHT);
                            }
                            break;
                    }
                }
            }
            return consumed;
        }

        // Remembers the fact that tabs should stay hidden.
        public bool KeepTabsHidden;
    }
}
