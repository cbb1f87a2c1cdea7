/*
 * Wraps a native list and caches its item count and status on the managed side. The cache changes
 * only in Refresh and in DataChangedHandler. A per-thread EventProxy calls DataChangedHandler when
 * the context delivers a ChangedEvent for this list; the handler drains the pending native
 * updates, adjusts the count and notifies subscribers. Items are inflated on every access, through
 * a constructor found from the native item type when there is one.
 */
using System;
using System.Reflection;
using System.Threading;
using System.Runtime.InteropServices;
using ZAP;

namespace ZAP.Core  {  
  //
  // This class wraps a native implementation of the IZDataList interface.
  //

  public class ZDataListProxy : ZCachedObject, IZDataList, IZDataState {
    //
    // Native API
    //
    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern IntPtr NZDataListProxy_GetItemType (IntPtr obj);

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern int NZDataListProxy_Count (IntPtr obj);

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern IntPtr NZDataListProxy_Item (IntPtr obj, int index);

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern IntPtr NZDataListProxy_ItemByName (IntPtr obj, IntPtr name);

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern int NZDataListProxy_GetUpdate (IntPtr obj, out ZDataListUpdate update, out int pos, out int nitems);

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern int NZDataListProxy_GetDataStatus (IntPtr obj);

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern int NZDataListProxy_Refresh (IntPtr obj);

    /// <summary>
    /// Reading Proxy ensures the constructing thread has an EventProxy registered with its context
    /// before change events arrive.
    /// </summary>
    private ZDataListProxy.EventProxy eventProxy = ZDataListProxy.EventProxy.Proxy;
    private ZDataListDelegate myDataListUpdateDelegates;
    private ZDataStateDelegate myDataStateDelegates;
    private ConstructorInfo constructor;
    private int count;
    private ZDataStatus status;


    /// <summary>
    /// Count and status are read once here; after that, changes reach the managed side only through
    /// DataChangedHandler or Refresh.
    /// </summary>
    public ZDataListProxy (IntPtr obj) : base (obj) {
        IntPtr tptr = NZDataListProxy_GetItemType (obj);
        if (tptr != IntPtr.Zero) {
          constructor = ZObject.FindConstructorInfo (tptr);
        }
        this.count = NZDataListProxy_Count (obj);
        this.status = (ZDataStatus) NZDataListProxy_GetDataStatus (obj);
    }

    //
    // Count items.
    //
    public int Count {
      get {
        return count;
      }
    }

    public ZDataStatus Status {
      get {
        return status;
      }
    }

    //
    // Data change notifications.
    //
    public event ZDataListDelegate OnListUpdate {
      add { myDataListUpdateDelegates += value; }
      remove { myDataListUpdateDelegates -= value; }
    }

    public event ZDataStateDelegate OnStateChange {
      add { myDataStateDelegates += value; }
      remove { myDataStateDelegates -= value; }
    }

    //
    // Get a ZDataItem by index.
    //
    public IZDataItem this [int index] {
      get {
        // Bounds are checked against the cached count, not a fresh native count.
        if (index < 0 || index >= count) {
          throw new ArgumentOutOfRangeException ();
        }
        IntPtr item = NZDataListProxy_Item (_obj, index);
        if (item == IntPtr.Zero) {
          return null;
        }
        // With a known item type, the native pointer is inflated through that type's constructor;
        // otherwise generic inflation picks the wrapper.
        if (constructor != null) {
          return (IZDataItem) ZObject.Inflate (constructor, item);
        }
        return (IZDataItem) ZObject.Inflate (item);
      }
    }

    //
    // Get a ZDataItem by name (used for Data tree navigation, not intended for general use).
    //
    internal IZDataItem this[ZString name] {
      get {
        IntPtr item = NZDataListProxy_ItemByName (_obj, name._obj);
        // No item of that name gives a zero pointer and a null result, not an exception.
        if (item == IntPtr.Zero) {
          return null;
        }
        if (constructor != null) {
          return (IZDataItem) ZObject.Inflate (constructor, item);
        }
        return (IZDataItem) ZObject.Inflate (item);
      }
    }

    public void Refresh () {
      // The native refresh returns the new status, and subscribers hear about it only if it
      // differs.
      ZDataStatus stall = (ZDataStatus) NZDataListProxy_Refresh (_obj);
      if (stall != status) {
        status = stall;
        if (myDataStateDelegates != null) {
          myDataStateDelegates (this, status);
        }
      }
    }

    //
    // Callback from C# EventProxy
    //
    internal void DataChangedHandler () {
      ZDataListUpdate update;
      int pos;
      int nitems;
      // Drains every queued update; each one adjusts the cached count and is forwarded. Example:
      // with count 5, an Insert of 3 and then a Delete of 1 give 8 and then 7. Other update kinds
      // leave the count alone.
      while (NZDataListProxy_GetUpdate (_obj, out update, out pos, out nitems) != 0) {
        switch (update) {
          case ZDataListUpdate.Insert:
            count += nitems;
            break;
          case ZDataListUpdate.Delete:
            count -= nitems;
            break;
        }
        if (myDataListUpdateDelegates != null) {
          myDataListUpdateDelegates (this, update, pos, nitems);
        }
      }
      // Status is checked once, after the queue is empty, so state subscribers see the count
      // already updated.
      ZDataStatus stall = (ZDataStatus) NZDataListProxy_GetDataStatus (_obj);
      if (stall != status) {
        status = stall;
        if (myDataStateDelegates != null) {
          myDataStateDelegates (this, status);
        }
      }
    }

    public override string ToParamString () {
      return "count=" + count + ",status=" + status;
    }

    //
    // C# side of event proxy.
    //
    private sealed class EventProxy : IZEventHandler {
      public readonly ZContext Context;
      /// <summary>
      /// Binds to the current thread's context and asks it to route ChangedEvent instances to
      /// HandleEvent.
      /// </summary>
      private EventProxy () {
        this.Context = ZContext.Context;
        Context.RegisterEventHandler (this, typeof (ZDataListProxy.ChangedEvent));
      }

      /// <summary>
      /// Each thread gets its own proxy through this thread data slot, created on first use by
      /// Proxy.
      /// </summary>
      private static readonly LocalDataStoreSlot proxySlot = Thread.AllocateDataSlot ();
      private static readonly ZString sEventProxy = "ZDataListProxy+ChangedEvent+EventProxy";

      public static ZDataListProxy.EventProxy Proxy {
        get {
          ZDataListProxy.EventProxy eventProxy = Thread.GetData (proxySlot) as EventProxy;
          if (eventProxy == null) {
            eventProxy = new EventProxy ();
            Thread.SetData (proxySlot, eventProxy);
          }
          return eventProxy;
        }
      }

      public ZString Name {
        get {
          return sEventProxy;
        }
      }

      public bool HandleEvent (ZEvent evt) {
        // Returns true only for a ChangedEvent, after running its target list's handler.
        ZDataListProxy.ChangedEvent ev = evt as ZDataListProxy.ChangedEvent;
        if (ev != null) {
          ev.Target.DataChangedHandler ();
          return true;
        }
        return false;
      }
    }

    private sealed class ChangedEvent : ZEvent {
      private ZDataListProxy target;

      /// <summary>
      /// Holds a native pointer to the changed list; the managed target is looked up on demand.
      /// </summary>
      public ChangedEvent (IntPtr obj) : base (obj) {
        this.target = null;
      }

      [DllImport ("__Internal", CharSet = CharSet.Ansi)]
      private static extern IntPtr NZDataListProxy_ChangedEvent_GetTarget (IntPtr obj);

      public ZDataListProxy Target {
        get {
          // The target is inflated once and cached, and the event is disposed right after, so
          // later reads return the cached target.
          if (target == null && _obj != IntPtr.Zero) {
            target = (ZDataListProxy) ZObject.Inflate (NZDataListProxy_ChangedEvent_GetTarget (_obj));
            Dispose ();
          }
          return target;
        }
      }
    }
  }
}
