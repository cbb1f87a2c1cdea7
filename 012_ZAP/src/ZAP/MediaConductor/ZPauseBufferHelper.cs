using System.Threading;
using ZAP.Core;
using ZAP.MediaConductor;

namespace ZAP.MediaConductor
{
  /// <summary>
  /// Faceless applet that starts up and shuts down pause buffers on request.
  /// </summary>
  public class ZPauseBufferHelper : ZFacelessApplet, IZEventHandler
  {
    /// <summary>
    /// Constructor method.
    /// </summary>
    internal ZPauseBufferHelper() 
    {
      // Create new context for this helper
      ZContext context = new ZContext(ZAPManager.Instance.RootContext, PauseBufferHelperName, this, ThreadPriority.Normal, null);
      // The context is started here, so the helper begins handling events as soon as it is
      // constructed.
      context.Start();
    } 

    #region Private Member Data

    static readonly ZString PauseBufferHelperName = new ZString("PauseBufferHelper");
    #endregion
    #region IZEventHandler Members

    /// <summary>
    /// PauseBufferHelper event handler.  Inspects all Zap events.
    /// </summary>
    /// <param name="evt">"Some Zap event, possibly one that this applet cares about.  Unimportant events are discarded.</param>
    /// <returns>"True if the event was handled somehow, false if the event should be passed on to the next event handler.</returns>
    public bool HandleEvent(ZEvent evt)
    {
      if (evt is ZMediaConductorStartPauseBufferEvent)
      {
        // The type test above guarantees this cast is non-null.
        ZMediaConductorStartPauseBufferEvent pauseBufferEvt = evt as ZMediaConductorStartPauseBufferEvent;
        ZPauseBuffer pauseBuffer = pauseBufferEvt.PauseBuffer;

        if (pauseBuffer != null)
        {
          // A ZException from startup or shutdown is swallowed, so one failing buffer never stops
          // the helper from taking later requests.
          try
          {	
            if (pauseBufferEvt.Startup == true)
              pauseBuffer.Startup();
            else
              pauseBuffer.Shutdown();
          }
          catch (ZException) { }
        }

        // Returned even when the event carried no buffer or the call threw, so these events never
        // reach later handlers.
        return true;	// event was handled isn't processed by anyone else
      }

      return false;		// event wasn't handled, if there's any event handlers after us, give them a chance
    }

    public override void Start(params object[] args)
    {
      // Listen for the pause buffer events
      ZContext.Context.RegisterEventHandler(this, typeof(ZMediaConductorStartPauseBufferEvent));
      // Registering with the context only routes events that arrive; the distributor must also be
      // asked to deliver this type.
      ZEventDistributor.Instance.RequestEvent(typeof(ZMediaConductorStartPauseBufferEvent));
    }

    public override void Stop()
    {
      // Undoes Start in reverse order: delivery is cancelled first, then the handler is removed.
      ZEventDistributor.Instance.UnrequestEvent(typeof(ZMediaConductorStartPauseBufferEvent));
      ZContext.Context.UnregisterEventHandler(this, typeof(ZMediaConductorStartPauseBufferEvent));
    }

    /// <summary>
    /// IZEventHandler interface implementation
    /// </summary>
    ZString IZEventHandler.Name { get { return Name; } }

    #endregion
  }
}
