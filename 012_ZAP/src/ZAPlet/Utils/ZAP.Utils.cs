/*
 * Provides base classes and helpers for applets. ZAPletCommon applies the idle timeout and
 * subscribes HandleSuspend to OnSuspend in Start, removing it in Stop. On resume it passes the
 * context arguments to Resumed, clears them, re-enables Launch and reapplies the idle delay.
 * PageStackZAPlet builds a page stack in Start, can register for applet-argument events and
 * storage card scans, and returns the stack to its home page on a "--reset" argument or an
 * incomplete scan. WheelDampener keeps the last eight wheel events and reports whether their
 * absolute deltas within a time window reach a threshold.
 */
using System;
using ZAP.CardMediaImpl;
using ZAP.Core;
using ZAP.Device;
using ZAP.Gizmos;
using ZAP.Graphics;
using ZAP.Utils;

namespace ZAPlet.Utils
{
  public abstract class ZAPletCommon : ZApplet, IZEventHandler
  {
    private SuspendDelegate suspendDelegate;
    private bool launchingZApplet;
    private static readonly ZRegistry registry = ZRegistry.Instance;
    /// <summary>
    /// Read from the registry, defaulting to 10000 when the key is absent.
    /// </summary>
    private int idleDelay = registry.GetInt("ZAP.Config.appshorttimeout", 10000);
    private bool useDefaultTimeout = true;

    protected int IdleDelay
    {
      get
      {
        return idleDelay;
      }
      // Setting the delay marks it as chosen by the caller, so a resume no longer reloads the
      // registry value; the new value is applied immediately.
      set
      {
        useDefaultTimeout = false;
        ZIdleEvent.SetDelay(idleDelay = value);
      }
    }

    public int AppIdleDelay
    {
      get
      {
        return idleDelay;
      }
    }

    /// <summary>
    /// Posts at most one applet request until the next resume, because launchingZApplet is cleared
    /// only in the resume branch of HandleSuspend. A null args array is replaced with an empty one.
    /// </summary>
    public void Launch(ZString name, params object[] args)
    {
      if (launchingZApplet) { return; }

      if (args != null)
      {
        ZContext.Context.Listener.PostEvent(new ZAppletRequestEvent(name, args));
      }
      else
      {
        ZContext.Context.Listener.PostEvent(new ZAppletRequestEvent(name, new object[0]));
      }
      launchingZApplet = true;
    }

    public override void Start(params object[] args)
    {
      ZView.RootView.Resource = null;

      ZIdleEvent.SetDelay(idleDelay);
      suspendDelegate = new SuspendDelegate(HandleSuspend);
      // The delegate is kept in a field so that Stop removes the same instance that was added
      // here.
      OnSuspend += suspendDelegate;
    }

    public override void Stop()
    {
      OnSuspend -= suspendDelegate;
    }

    public void HandleSuspend(bool suspended)
    {
      if (suspended)
      {
        ZAlertManager.Instance.DismissAllNonModalAlerts(ZAlertResult.Cancel);
        Suspended();
      }
      else
      {
        // Resumed receives the context args before ClearArgs empties them, so overrides must read
        // the arguments inside this call.
        Resumed(ZContext.Context.Args);
        ZContext.Context.ClearArgs();
        launchingZApplet = false;
        if (useDefaultTimeout)
        {
          // The registry value is re-read only while IdleDelay has never been set, so a registry
          // change takes effect on the next resume.
          idleDelay = registry.GetInt("ZAP.Config.appshorttimeout", 10000);
        }
        ZIdleEvent.SetDelay(idleDelay);
      }
    }

    public virtual void Suspended()
    {
    }

    public virtual void Resumed(params object[] args)
    {
    }

    public virtual bool HandleEvent(ZEvent evt)
    {
      return false;
    }

    #region IZEventHandler Members

    ZString IZEventHandler.Name
    {
      get { return Name; }
    }

    #endregion
  }
}

namespace ZAPlet.Utils
{
  public class PageStackZAPlet : ZAPletCommon
  {
    protected PageStackGizmo pageStack;
    public PageGizmo FirstPageGizmo;
    private ZString firstPage = ZStrings.Empty;
    /// <summary>
    /// Both flags must be set before Start and left unchanged until Stop, because subscribing and
    /// unsubscribing each check the flag independently.
    /// </summary>
    public bool ShouldHandleHomeKey;
    public bool ShouldHandleSDCard;

    public PageStackZAPlet()
    {
    }

    public PageStackZAPlet(ZString firstPage)
    {
      this.firstPage = firstPage;
    }

    public PageStackZAPlet(PageGizmo firstPage)
    {
      FirstPageGizmo = firstPage;
    }

    public PageStackGizmo PageStack
    {
      get { return pageStack; }
    }

    public virtual PageStackGizmo CreatePageStackGizmo(ZContext context,
                                               PageGizmo page)
    {
      return new PageStackGizmo(context, page);
    }

    public override void Start(params object[] args)
    {
      base.Start(args);
      ZView.RootView.Visible = true;
      SubscribeToHomeKey();
      SubscribeToSDCard();
      // The stack is created after base.Start and the subscriptions, and it is seeded from
      // FirstPageGizmo.
      pageStack = CreatePageStackGizmo(Context, FirstPageGizmo);
    }

    public virtual void Push(PageGizmo page)
    {
      pageStack.Push(page);
    }

    public void Push(Type type)
    {
      pageStack.Push(type);
    }

    public virtual PageGizmo Pop()
    {
      return pageStack.Pop();
    }

    public override void Stop()
    {
      UnsubscribeToHomeKey();
      UnsubscribeToSDCard();
      // Requires Start to have run first, because pageStack is null until then.
      pageStack.Dispose();
      base.Stop();
    }

    public override bool HandleEvent(ZEvent evt)
    {
      // Home-key handling runs before the base handler, and the base result (false in
      // ZAPletCommon) is returned.
      HandleHomeKey(evt);

      bool recognized = base.HandleEvent(evt);
      return recognized;
    }

    /// <summary>
    /// Only ZAppletArgsEvent matters here: the first "--reset" argument resets the stack and stops
    /// the scan. Arguments are cast to string by the foreach, so a non-string element throws
    /// InvalidCastException.
    /// </summary>
    void Home(ZEvent evt)
    {
      ZAppletArgsEvent aqe = evt as ZAppletArgsEvent;
      if (aqe != null)
      {
        foreach (string arg in aqe.Args)
        {
          if (arg == "--reset" && pageStack != null)
          {
            Home();
            break;
          }
        }
      }
    }

    protected void Home()
    {
      pageStack.Home();
    }
    
    #region Home Key Handling

    void HandleHomeKey(ZEvent evt)
    {
      if (!ShouldHandleHomeKey) { return; }
      
      Home(evt);
    }

    void SubscribeToHomeKey()
    {
      if (!ShouldHandleHomeKey) { return; }

      ZContext.Context.RegisterEventHandler(this, typeof(ZAppletArgsEvent));
    }

    void UnsubscribeToHomeKey()
    {
      if (!ShouldHandleHomeKey) { return; }

      ZContext.Context.UnregisterEventHandler(this, typeof(ZAppletArgsEvent));
    }

    #endregion

    #region SD Card Handling

    void HandleSDCard(ZStorageCard card, ZString cardID, bool cardPresent, bool complete)
    {
      if (!ShouldHandleSDCard) { return; }

      // An incomplete scan sends the stack back to its home page, while completed scans are
      // ignored.
      if (!complete)
      {
        Home();
      }
    }

    void SubscribeToSDCard()
    {
      if (!ShouldHandleSDCard) { return; }

      ZCardMediaImpl.Instance.OnScan += HandleSDCard;
    }

    void UnsubscribeToSDCard()
    {
      if (!ShouldHandleSDCard) { return; }

      ZCardMediaImpl.Instance.OnScan -= HandleSDCard;
    }

    #endregion
  }
}

namespace ZAPlet.Utils
{
  /// <summary>
  /// Throttles mouse-wheel input by summing recent wheel movement.
  /// </summary>
  public class WheelDampener
  {
    /// <summary>
    /// Measured in the same units as ZWheelEvent.Time.
    /// </summary>
    public int Window = 500;
    private ZWheelEvent[] wheelHistory;
    private int currentIndex;
    private readonly int wheelCount = 8;
    private int threshold = 2;

    public WheelDampener()
    {
      wheelHistory = new ZWheelEvent[wheelCount];
    }

    public int Threshold
    {
      get
      {
        return threshold;
      }
      set
      {
        // Capped at the history size of 8 with no lower bound, so zero or a negative value makes
        // every event pass.
        threshold = Math.Min(value, wheelCount);
      }
    }

    /// <summary>
    /// The event is stored in a ring of 8 slots, overwriting the oldest. Absolute deltas are then
    /// summed over events newer than Time minus Window. For example, with Window 500 and threshold
    /// 2, deltas 1 at t=1000 and -1 at t=1300 give a minimum of 800 and a total of 2, so the result
    /// is true. A lone delta of 1 gives false, and an event exactly Window old is excluded.
    /// </summary>
    public bool HandleWheel(ZWheelEvent wheelEvt)
    {
      // store this event.
      wheelHistory[currentIndex] = wheelEvt;
      currentIndex = (currentIndex + 1) % wheelCount;

      // sum the deltas of the events still in the window.
      long minimumTime = wheelEvt.Time - Window;
      int totalDelta = 0;

      foreach (ZWheelEvent evt in wheelHistory)
      {
        if (evt != null && evt.Time > minimumTime)
        {
          totalDelta += Math.Abs(evt.Delta);
        }
      }
      // return true|false to indicate throttle decision
      if (totalDelta >= threshold) { return true; }

      return false;
    }
  }
}
