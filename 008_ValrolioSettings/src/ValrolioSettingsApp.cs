/*
 * Runs the settings app: the constructor records the static instance and raises the idle delay.
 * Resumed hands the page stack to the shared navigation object and, for a "--path=a/b" start
 * argument, pushes one settings page per matching label. Suspended dismisses navigation and
 * returns the stack home. Drawer queries are forwarded to the settings node of the top page when
 * that node implements IDrawerProvider.
 */
using System;
using Valrolio.ZAPlet;
using Valrolio.ZAPlet.Utils;
using Products;
using Products.Settings;
using ZAP.Core;
using ZAP.Gizmos;
using ZAPlet;
using ZAPlet.Utils;

namespace Valrolio.Settings {
    public class ValrolioSettingsApp : ValrolioZAPlet, IDrawerProvider {
        /// <summary>
        /// Each constructor call overwrites this, so it refers to the most recently constructed
        /// app.
        /// </summary>
        public static ValrolioSettingsApp Instance;

        public ValrolioSettingsApp() : base(new ValrolioSettingsNavPage()) {
            Instance = this;
            //Bump up the default timeout to accomodate longer operations.
            IdleDelay = ZRegistry.Instance.GetInt("ZAP.Config.applongtimeout", (int)TimeSpan.FromSeconds(60.0).TotalMilliseconds);
        }

        public override void Resumed(params object[] args) {
            base.Resumed(args);

            // Navigation is reached through its singleton, so each resume hands it this app's page
            // stack before the path pushes below use it.
            ValrolioSettingsNavigation.Instance.PageStack = pageStack;
            ValrolioSettingsNavigation.Instance.SetModelForTopPage();

            //Check for a path-argument ("--path=...") and navigate to the node if found.
            if(args != null) {
                foreach(object arg in args) {
                    // An argument holding more than one '=' splits into three or more parts and is
                    // skipped. The registry's start arguments come as a ZString.
                    string[] argParts = Convert.ToString(arg).Split('=');
                    if(argParts.Length == 2 && argParts[0] == "--path") {
                        string path = argParts[1];
                        string[] pathParts = path.Split('/');
                        // A value of "--path=" still yields one empty segment, which is then
                        // looked up as an empty label.
                        if(pathParts.Length > 0) {
                            // The stack stays hidden while intermediate pages are pushed and is
                            // shown again after the loop, even when a segment fails to match.
                            pageStack.Visible = false;
                            SettingsNode node = new SettingsNode();
                            node.Model = ValrolioSettingsNavigation.Instance.NavModel;
                            // Each segment is searched among the children of the node found for
                            // the previous one, starting from the root model. For
                            // "Display/Brightness", Display is pushed first and Brightness is then
                            // sought among Display's children.
                            foreach(string part in pathParts) {
                                node = NavigateToSettingsNodeByPath(part, node.Model);
                                if(node != null) {
                                    ValrolioSettingsNavigation.Instance.PushSettingsNodeGateway(node, typeof(ValrolioSettingsNavPage));
                                }
                                else {
                                    // The first unmatched segment sends the stack home, dropping
                                    // the pages already pushed for this path.
                                    pageStack.Home();
                                    break;
                                }
                            }
                            pageStack.Visible = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The segment is URL-decoded before comparison, so "Sound%20Effects" matches the label
        /// "Sound Effects". Returns the first child whose label is exactly equal, skipping entries
        /// that are not SettingsNode, or null if none matches.
        /// </summary>
        SettingsNode NavigateToSettingsNodeByPath(ZString path, IZDataList nodesList) {
            path = path.UrlDecode();
            for(int i = 0; i < nodesList.Count; i++) {
                SettingsNode child = nodesList[i] as SettingsNode;
                if(child != null && child.Label == path) {
                    return child;
                }
            }

            return null;
        }

        public override void Suspended() {
            ValrolioSettingsNavigation.Dismiss();
            pageStack.Home();
        }

        /// <summary>
        /// Returns null when the top page is not an ISettingsPage, has no node, or its node is not
        /// a drawer provider.
        /// </summary>
        public DrawerAlertArgs GetDrawerAlertArgs(int whichDrawer) {
            IDrawerProvider current = CurrentNodeAsDrawerProvider();
            if(current != null) {
                return current.GetDrawerAlertArgs(whichDrawer);
            }

            return null;
        }

        public bool ShouldShowDrawerTab(int whichDrawer) {
            IDrawerProvider current = CurrentNodeAsDrawerProvider();
            // False in those same cases.
            return current != null && current.ShouldShowDrawerTab(whichDrawer);
        }

        IDrawerProvider CurrentNodeAsDrawerProvider() {
            ISettingsPage settingsPage = pageStack.Peek() as ISettingsPage;

            if(settingsPage != null && settingsPage.Node != null) {
                IDrawerProvider provider = settingsPage.Node as IDrawerProvider;
                if(provider != null) {
                    return provider;
                }
            }

            return null;
        }
    }
}
