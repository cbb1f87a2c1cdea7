using ZAP.Core;
using ZAP.Gizmos;
using ZAP.Graphics;

namespace ZAPlet.Utils
{
  /// <summary>
  /// Page stack applet with drawer tabs over the pages. Whenever a page becomes active the tabs
  /// are shown or hidden as the applet, as drawer provider, asks.
  /// </summary>
  public class DrawersZAPlet : PageStackZAPlet
  {
    private DrawerTabsGizmo drawerTabs;
    private PageStackGizmo.OnPageActivatedDelegate pageActivatedDelegate;

    public DrawersZAPlet(ZString startPage) : base(startPage)
    {
    }

    public DrawersZAPlet(PageGizmo startPage) : base(startPage)
    {
    }

    /// <summary>
    /// The transitions the page stack uses; null keeps the stack's own.
    /// </summary>
    protected virtual IPageTransitions CreatePageTransitions()
    {
      return null;
    }

    /// <summary>
    /// The tabs put over the pages; null means the applet has no drawers.
    /// </summary>
    protected virtual DrawerTabsGizmo CreateDrawerTabsGizmo()
    {
      return null;
    }

    public override void Start(params object[] args)
    {
      base.Start(args);

      IPageTransitions transitions = CreatePageTransitions();
      if (transitions != null)
      {
        pageStack.PageTransition = transitions;
      }

      // Attached after the page stack, so the tabs draw over the pages.
      drawerTabs = CreateDrawerTabsGizmo();
      if (drawerTabs != null)
      {
        drawerTabs.AttachTo(ZView.RootView);
        pageActivatedDelegate = new PageStackGizmo.OnPageActivatedDelegate(HandlePageActivated);
        pageStack.OnPageActivated += pageActivatedDelegate;
        // The first page was activated before the delegate was added.
        DrawerTabsGizmo.CheckVisibilityOfOptionDrawerTabs(this, drawerTabs);
      }
    }

    public override void Stop()
    {
      if (drawerTabs != null)
      {
        pageStack.OnPageActivated -= pageActivatedDelegate;
        drawerTabs.Detach();
        drawerTabs = null;
      }
      base.Stop();
    }

    private void HandlePageActivated(PageStackGizmo stack, PageGizmo page)
    {
      DrawerTabsGizmo.CheckVisibilityOfOptionDrawerTabs(this, drawerTabs);
    }
  }
}
