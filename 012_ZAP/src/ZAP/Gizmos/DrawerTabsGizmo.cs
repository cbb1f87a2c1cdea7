using System;
using System.Runtime.CompilerServices;
using ZAP.Core;
using ZAP.Graphics;
using ZAP.Utils;

namespace ZAP.Gizmos
{
    /// <summary>
    /// An abstract tab class for drawers. The idea is that you derive from this class and
    /// add support for the tabs that you need by returning a gizmo for each supported tab.
    /// Drawers are obtained from the drawer provider and shown as alerts.
    /// </summary>
    public abstract class DrawerTabsGizmo : Gizmo
    {
        #region Data

        private const int kNoOpenDrawer = -1;
        public const int TAB_LEFT = 0;
        public const int TAB_RIGHT = 1;

        private DrawerAlertArgs drawerArgs;
        private IDrawerProvider provider;

        private int drawerCurrentlyOpened = kNoOpenDrawer;

        #endregion Data

        public DrawerTabsGizmo()
        {
            // The running applet is used as the drawer provider when it implements
            // IDrawerProvider; otherwise provider stays null and no drawer opens until one is set.
            provider = ZContext.Context.ZApplet as IDrawerProvider;
        }

        #region Attribute

        public IDrawerProvider DrawerProvider
        {
            set
            {
                this.provider = value;
            }
        }
        #endregion Attributes

        #region Operations

        public virtual bool IsValidTab(int which)
        {
            return false;
        }

        /// <summary sync="yes">
        /// Makes the gizmo for the tab visible, if there is one.
        /// </summary>
        /// <param name="which"></param>
        public virtual void ShowTab(int which)
        {
            Gizmo tab = GetGizmoForTab(which);
            if (tab != null)      // No tab gizmo?
            {
                tab.Visible = true;
            }
        }

        /// <summary sync="yes">
        /// Hides the gizmo for the tab, if there is one.
        /// </summary>
        /// <param name="which"></param>
        public virtual void HideTab(int which)
        {
            Gizmo tab = GetGizmoForTab(which);
            if (tab != null)      // No tab gizmo?
            {
                tab.Visible = false;
            }
        }

        public void ClearTabs()
        {
            // Tabs are numbered from 0 and scanning stops at the first index that IsValidTab
            // rejects, so the valid indexes must be consecutive.
            for (int i = 0; IsValidTab(i); i++)
            {
                if (SupportsTab(i))
                {
                    HideTab(i);
                }
            }
        }

        /// <summary>
        /// Determines if this class can deal with this tab. Returns true if there is
        /// a gizmo for the tab and false if not.
        /// </summary>
        /// <param name="which">The tab to check for support.</param>
        /// <returns>True if that tab is supported; false otherwise.</returns>
        public bool SupportsTab(int which)
        {
            return GetGizmoForTab(which) != null;
        }
        #endregion Operations

        #region Protected Operations

        /// <summary>
        /// This must be overridden to return the Gizmo for this tab if this class supports it.
        /// </summary>
        protected virtual Gizmo GetGizmoForTab(int which)
        {
            return null;
        }

        protected bool HandleDrawerEvent(int which)
        {
            // Only one drawer can be open at a time; a request made while another is open is
            // ignored and returns false.
            if (drawerCurrentlyOpened == kNoOpenDrawer)
            {
                return ShowDrawer(which);
            }
            return false;
        }
        #endregion Protected Operations

        #region Private Operations
        private bool ShowDrawer(int which)
        {
            if (provider == null)
            {
                return false;
            }
            this.drawerArgs = provider.GetDrawerAlertArgs(which);
            // A drawer with no first-level options is not shown. drawerArgs.FirstDrawerOption must
            // not be null, or this line throws.
            if (drawerArgs == null || drawerArgs.FirstDrawerOption.DrawerOptions == null ||
                drawerArgs.FirstDrawerOption.DrawerOptions.Count == 0)
            {
                return false;
            }
            SetDrawerLabel(drawerArgs);

            // The response handler must be hooked before the alert is shown so that closing the
            // drawer always resets the open-drawer state.
            drawerArgs.OnResponse += HandleDrawerResponse;
            ZAlertManager.Instance.ShowAlert(drawerArgs);
            // Set only after ShowAlert returns; if the alert answers synchronously, the reset in
            // HideDrawer runs first and this line marks the drawer as open again.
            drawerCurrentlyOpened = which;
            return true;
        }

        protected virtual void SetDrawerLabel(DrawerAlertArgs drawerArgs)
        {
        }

        private void HideDrawer(int which)
        {
            drawerCurrentlyOpened = kNoOpenDrawer;
            drawerArgs = null;
        }

        private void HandleDrawerResponse(ZAlertArgs args, ZAlertResult result)
        {
            HideDrawer(drawerCurrentlyOpened);
        }

        #endregion Private Operations

        #region Static Public Operations
        public static void CheckVisibilityOfOptionDrawerTabs(object obj, DrawerTabsGizmo tabs)
        {
            IDrawerProvider provider = obj as IDrawerProvider;
            if (provider == null)
            {
                return;
            }
            if (tabs == null)
            {
                return;
            }
            for (int i = 0; tabs.IsValidTab(i); i++)
            {
                if (tabs.SupportsTab(i))
                {
                    if (provider.ShouldShowDrawerTab(i))
                    {
                        tabs.ShowTab(i);
                    }
                    else
                    {
                        tabs.HideTab(i);
                    }
                }
            }
        }
        #endregion Static Public Operations

    }   // end of class DrawerTabsGizmo
}   // end of namespace ZAP.Gizmos
