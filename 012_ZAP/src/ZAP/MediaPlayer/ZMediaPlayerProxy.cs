/*
 * Gives each thread one proxy, kept in a thread-local data slot, that passes media player state
 * events on to the state-change delegates added on that thread. The constructor registers the
 * instance with the current ZContext for ZMediaPlayerProxyStateEvent and stores it in the slot.
 * Event delivery is requested from ZEventDistributor when the first delegate is added and
 * unrequested when the last one is removed. HandleEvent then calls the combined delegate with the
 * event's state.
 */
using System;
using System.Threading;

using ZAP.Core;

namespace ZAP.MediaPlayer {

  internal sealed class ZMediaPlayerProxy : IZEventHandler {
    private ZString name;
    private ZMediaPlayer.StateChangeDelegate stateChangeDelegates;
    private static readonly LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot();    

    internal static ZMediaPlayerProxy MyProxy {
      get {
        ZMediaPlayerProxy ret = Thread.GetData(proxySlot) as ZMediaPlayerProxy;
        if (ret == null) {
          // The constructor stores this instance in the slot, so later calls on this thread return
          // it instead of building another.
          ret = new ZMediaPlayerProxy();
        }
        return ret;
      }
    }

    internal ZMediaPlayerProxy() {
      this.name = ZString.Concat((ZString) "ZMediaPlayerProxy.", ZContext.Context.Name);
      ZContext.Context.RegisterEventHandler(this, typeof(ZMediaPlayerProxyStateEvent));
      Thread.SetData(proxySlot, this);
    }

    public ZString Name {    
      get { return this.name; }
    }

    internal void AddDelegate(ZMediaPlayer.StateChangeDelegate handler) {
      if (this.stateChangeDelegates == null) {
        // Request the proxy events
        ZEventDistributor.Instance.RequestEvent(typeof(ZMediaPlayerProxyStateEvent));
      }
      this.stateChangeDelegates += handler;
    }

    internal void RemoveDelegate(ZMediaPlayer.StateChangeDelegate handler) {
      this.stateChangeDelegates -= handler;
      if (this.stateChangeDelegates == null) {
        // We no longer have any interest - unrequest the events from the mediaplayer
        try {
          ZEventDistributor.Instance.UnrequestEvent(typeof(ZMediaPlayerProxyStateEvent));
        } catch (System.Exception) {
          // Ignore any unrequest errors - it's only a memory leak it this fails
        }
      }
    }

    public bool HandleEvent(ZEvent evt) {

      ZMediaPlayerProxyStateEvent proxyStateEvt = evt as ZMediaPlayerProxyStateEvent;
      // Other event types, and events that arrive with no delegates left, are ignored.
      if ((proxyStateEvt != null) && (stateChangeDelegates != null)) {
        this.stateChangeDelegates(proxyStateEvt.State);
      }
      return false;
    }
  }
}
