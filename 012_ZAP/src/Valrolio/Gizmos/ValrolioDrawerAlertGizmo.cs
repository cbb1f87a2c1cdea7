using System;
using ZAP.AssetManager;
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
	/// ValrolioDrawerAlertGizmo is a subclass of DrawerAlertGizmo providing layout logic for specific two drawer designs.
	/// </summary>
	public class ValrolioDrawerAlertGizmo : DrawerAlertGizmo
	{
		private int tabHeight;
		
		private readonly int listMargin       = 2;
        private int transitionDurationPerLine = 30;
        private int transitionDurationBase    = 170;

		/// <summary>
		/// Sets the bounds equal to those of a full screen alert and adds the page view.
		/// </summary>
		public ValrolioDrawerAlertGizmo() : base()
		{
			Bounds = ValrolioStyles.FullScreen;

			PageTransition = ValrolioDrawerPageTransition.Instance;
		}

		/// <summary>
		/// Set up the normal and deeper transitions of the page, how long
		/// they should run (depending on the size of the active list) and the target offsets.
		/// </summary>
		/// <param name="page">Page to set the transitions on.</param>
		protected override void CalculateHideTransition(DrawerPageGizmo page)
		{
            // Each listed line adds 30 ms to a 170 ms base, so a three-item list hides over
            // 3*30+170 = 260 ms and an empty list over 170 ms.
            int total = page.GatedListItemCount * transitionDurationPerLine + transitionDurationBase;

            // The normal hide slides the page down until only its tab height stays on screen; the
            // deeper hide moves it by its full height.
            page.NormalTransition = new ZTransition(0, tabHeight - page.Bounds.Height, total,
                ZMotion.EASE_IN | ZMotion.EASE_OUT);
            page.DeeperTransition = new ZTransition(0, -page.Bounds.Height, total,
                ZMotion.EASE_IN | ZMotion.EASE_OUT);
		}

		/// <summary>
		/// Sets up the tab, highlight, background images and the list and scrollbar geometry.
		/// </summary>
		/// <param name="page">Page to lay out.</param>
		protected override void LayoutDrawerPage(DrawerPageGizmo page)
		{
			// Size the drawer to include the list, and scale and position its children.
			
			int listHeight = page.GatedListItemCount * page.List.LineHeight;

			// This runs before drawerHeight is computed because ConfigureBackground is what sets
			// tabHeight from the drawer's tab.
			ConfigureBackground(page, listHeight);

			// Set the list and scroll bar geometry.
			page.Scroller.Bounds = new ZRectangle(page.Scroller.Bounds.X, page.Scroller.Bounds.Y, page.Scroller.Bounds.Width, listHeight);

			// Example: a 19-pixel tab, the 2-pixel margin and three 23-pixel lines give 19 + 2 +
			// 69 = 90 pixels.
			int drawerHeight = tabHeight + listMargin + listHeight;
			
			page.List.Bounds       = new ZRectangle(0, tabHeight + listMargin, 240, listHeight);
			// The drawer is anchored to the bottom of the 240x320 screen, so its top is 320 minus
			// its height.
			page.Bounds            = new ZRectangle(0, 320 - drawerHeight, 240, drawerHeight);
		}

		/// <summary>
		/// Defines close behavior. We close the left drawer when Left is pressed
		/// and the right when the Right button is pressed.
		/// </summary>
		/// <param name="b">The button that was pressed.</param>
		/// <param name="drawer">Index of the drawer we are asking about.</param>
		/// <returns>True if the button should trigger closure of the drawer.</returns>
		protected override bool ButtonCanCloseDrawer(ZButton b, int drawer)
		{
			// Drawer 0 is the left drawer and drawer 1 the right; any other index never closes on
			// a button.
			switch(drawer)
			{
				case 0:
					return b == ZButton.Left;

				case 1:
					return b == ZButton.Right;
			}

			return false;
		}

		// Set up the tab and background configuration.
		private void ConfigureBackground(DrawerPageGizmo page, int listHeight)
		{
			int height = listMargin + listHeight;
			
			// Only the left and right drawers are handled; for any other value tabHeight keeps its
			// previous value and no background is sized.
			if (drawerAlertArgs.WhichDrawer == DrawerTabsGizmo.TAB_LEFT)
			{
				// The cast assumes the page for the left drawer is always an
				// ValrolioDrawerPageLeft; another page type throws InvalidCastException here.
				Valrolio.Gizmos.PELVAVEL.ValrolioDrawerPageLeft drawer = (Valrolio.Gizmos.PELVAVEL.ValrolioDrawerPageLeft)page;

				tabHeight             = drawer.Tab.Bounds.Height;
				// Only the left tab takes drawerLabel; the right tab keeps its own text.
				drawer.Tab.Label.Text = drawerLabel;

				// The background starts below the tab and covers the margin and the list.
				drawer.Background.Bounds = new ZRectangle(0, tabHeight, 240, height);
			}
			else if (drawerAlertArgs.WhichDrawer == DrawerTabsGizmo.TAB_RIGHT)
			{
				Valrolio.Gizmos.PELVAVEL.ValrolioDrawerPageRight drawer = (Valrolio.Gizmos.PELVAVEL.ValrolioDrawerPageRight) page;

				tabHeight = drawer.Tab.Bounds.Height;
				drawer.Background.Bounds = new ZRectangle(0, tabHeight, 240, height);

			}
		}
	}
}
