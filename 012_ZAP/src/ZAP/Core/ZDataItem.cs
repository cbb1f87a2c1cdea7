/*
 * Represents a data item backed either by a native object (nonzero _obj) or purely by managed
 * fields. Label and Model read the native object when one is present and the managed fields
 * otherwise. OnUpdate attaches a native observer only while at least one managed handler is
 * subscribed.
 */
using System;
using System.Runtime.InteropServices;
using ZAP;

namespace ZAP.Core  {  
  public class ZDataItem : ZObject, IZDataItem {
    //
    // Observer callback
    //
    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern int NZDataItem_AddObserver (IntPtr obj, IntPtr ctx);

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern int NZDataItem_RemoveObserver (IntPtr obj, IntPtr ctx);

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern IntPtr NZDataItem_GetContent (IntPtr obj);

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern int NZDataItem_GetDataState (IntPtr obj);

    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern int NZDataItem_Refresh (IntPtr obj);

    private ZDataChangedEvent.EventProxy eventProxy;
    private ZDataChangedDelegate myDataChangedDelegate;
    private IZDataItemDelegate myDataItemDelegates;

    private ZString  label;
    private IZDataList content;



    public ZDataItem (IntPtr obj) : base (obj) {
    }

    public ZDataItem () {
      label = ZStrings.Empty;
    }

    public ZDataItem (ZString  label) {
      this.label = label;
    }

    public ZDataItem (ZString  label, IZDataList content) {
      this.label = label;
      this.content = content;
    }

    public ZString  Label {
      get {
        // Native items keep the label in a string field under kLabel, defaulting to empty; managed
        // items use the label field.
        return (_obj != IntPtr.Zero) ? GetStringField (ZData.kLabel, ZStrings.Empty)
                                    : label;
      }
      set {
        if (_obj != IntPtr.Zero) {
          SetStringField (ZData.kLabel, value);
        }
        else {
          label = value;
        }
      }
    }

    //
    // Support for sharing data between native items and lists (Items used to provide List semantics).
    //
    public virtual IZDataList Model {
      get {
        if (_obj != IntPtr.Zero) {
          IntPtr modelptr = NZDataItem_GetContent (_obj);
          if (modelptr != IntPtr.Zero) {
            return (IZDataList) ZObject.Inflate (modelptr);
          }
        }
        // A native item with no native content falls back to the content field. That field stays
        // null for native items, since the setter throws for them and the pointer constructor
        // leaves it unset.
        return content;
      }
      set {
        if (_obj != IntPtr.Zero) {
          throw new ArgumentException ("can't set the content of a native item");
        }
        this.content = value;
      }
    }

    public ZDataStatus DataStatus {
      get {
        return (ZDataStatus) NZDataItem_GetDataState (_obj);
      }
    }

    public virtual event IZDataItemDelegate OnUpdate {
      add {
        // The proxy delegate and native observer are registered only on the first subscription.
        // eventProxy and myDataChangedDelegate are created lazily and reused, so the same
        // instances can be removed later.
        if (myDataItemDelegates == null && _obj != IntPtr.Zero) {
          if (eventProxy == null) {
            eventProxy = ZDataChangedEvent.Proxy;
          }
          if (myDataChangedDelegate == null) {
            myDataChangedDelegate = new ZDataChangedDelegate (DataChanged);
          }
          eventProxy.AddDelegate (_obj, myDataChangedDelegate);
          NZDataItem_AddObserver (_obj, eventProxy.Context._obj);
        }
        myDataItemDelegates += value; 
      }
      remove {
        myDataItemDelegates -= value;
        // Unregistered only when the last handler leaves; a managed-only item never registered
        // anything.
        if (myDataItemDelegates == null && _obj != IntPtr.Zero && eventProxy != null) {
          eventProxy.RemoveDelegate (_obj, myDataChangedDelegate);
          NZDataItem_RemoveObserver (_obj, eventProxy.Context._obj);
        }
      }
    }

    /// <summary>
    /// Fans out to the managed handlers with this item as sender; this is the method the proxy
    /// delegate from OnUpdate points to.
    /// </summary>
    public void DataChanged () {
      if (myDataItemDelegates != null) {
        myDataItemDelegates (this);
      }
    }

    public void Refresh () {
      NZDataItem_Refresh (_obj);
    }

    public virtual void HandleSelect () {
    }

    public override string ToParamString () {
      // Reads through Label, so a native item reports its native field.
      return "label=" + Label;
    }
  }
}
