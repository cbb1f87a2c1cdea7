/*
 * Navigates the native data tree by slash-separated paths. Each segment names an item and may end
 * in .Property to choose which list-valued property of that item to descend into; the default is
 * Model. GetItem walks the tree at once from the root and returns null at the first step that
 * fails. Resolve and ResolveItem hand the same walk to a ZDataListResolver, which pauses at any
 * list that isn't Ready and resumes on that list's state-change events. Once the path is used up,
 * the resolver acts as an IZDataList, forwarding count, indexing, state and update events to the
 * final list or single item.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using ZAP;

namespace ZAP.Core  {  
  public class ZData {
    //
    // Standard Data root node field names
    //
    public static readonly ZString kLabel = "label";
    public static readonly ZString kContent = "content";
    public static readonly ZString kDescriptor = "descriptor";

    //
    // Standard Data Item model names.
    //
    public static readonly ZString kModel = "Model";

    //
    // Return the root of the data tree.
    //
    [DllImport ("__Internal", CharSet = CharSet.Ansi)]
    private static extern IntPtr NZData_GetRoot ();

    //
    // Return the root of the data tree.
    //
    public static IZDataList Root {
      get {
        IntPtr ptr = NZData_GetRoot ();
        if (ptr == IntPtr.Zero) {
          return null;
        }
        // Inflate builds the managed wrapper for the native pointer; the cast assumes the root
        // wraps a list.
        return (IZDataList) ZObject.Inflate (ptr);
      }
    }

    /// <summary>
    /// Walks one segment per loop pass. Example: "a/b.Items/c" looks up a in the root and reads a's
    /// Model property as the next list. It then looks up b there, reads b's Items property, and
    /// returns c from that list. A missing item, a missing or unreadable property, a null value, or
    /// a value that isn't a ZDataListProxy each return null.
    /// </summary>
    public static IZDataItem GetItem (ZString path) {
      //
      // Leading '/' ignored (but really shouldn't have one).
      //
      if (path.StartsWith ("/")) {
        path = path.Substring (1);
      }

      ZDataListProxy list = (ZDataListProxy) Root;
      for (;;) {
        // s is the position of the next separator; a negative s marks the last segment.
        int s = path.IndexOf ('/');
        ZString name = s >= 0 ? path.Substring (0, s) : path;
        //
        // Item name could have ".<field name>" at the end of it. Else ".Model".
        //
        ZString qualifier = kModel;
        // Only the first '.' splits, so in "x.y.z" the item name is x and the qualifier is "y.z",
        // which then has to match a property name exactly.
        int p = name.IndexOf ('.');
        if (p >= 0) {
          qualifier = name.Substring (p + 1);
          name = name.Substring (0, p);
        }
        //
        // Find the item.
        //
        name = name.UrlDecode ();
        IZDataItem item = list [name];
        if (item == null) {
          return null;
        }
        //
        // Item final in path ? Return item, unless there was a .Field qualifier;
        // Items don't have fields, only the items list that they are in has fields.
        //
        if (s < 0) {
          // For the last segment a qualifier such as "c.Model" gives null, because the item
          // itself, not one of its lists, is what is returned.
          return (p < 0) ? item : null;
        }
        //
        // Get the item field as a ZDataListProxy else null
        //
        Type type = item.GetType ();
        // The qualifier is looked up by reflection on the item's runtime type, so any public
        // readable property whose value is a ZDataListProxy can serve as the next level.
        PropertyInfo pi = type.GetProperty (qualifier.ToString ());
        if (pi == null) {
          return null;
        }
        if (!pi.CanRead) {
          return null;
        }
        object o = pi.GetValue (item, null);
        if (o == null) {
          return null;
        }
        list = o as ZDataListProxy;
        if (list == null) {
          return null;
        }
        path = s >= 0 ? path.Substring (s + 1) : null;
      }
    }

    /// <summary>
    /// With an empty path, or when every list on the way is already Ready, the final list itself is
    /// returned. Otherwise the pending resolver is returned so callers can wait on its events; a
    /// failed walk also returns the resolver, with Status set to Error.
    /// </summary>
    public static IZDataList Resolve (ZString path) {
      ZDataListResolver resolver = new ZDataListResolver ((ZDataListProxy) Root, path, false);
      return resolver.Resolved ? (IZDataList) resolver.List : resolver;
    }

    /// <summary>
    /// Always returns the resolver, which on success exposes the last path item as a one-element
    /// list rather than the list that contains it.
    /// </summary>
    public static IZDataList ResolveItem (ZString path) {
      return new ZDataListResolver ((ZDataListProxy)Root, path, true);
    }

    /// <summary>
    /// While path is non-null, the resolver listens to the current intermediate list's state
    /// through myDataStateDelegate. Once path is null, it forwards the final list's state and
    /// update events, and only while outside subscribers exist. The two own delegates are created
    /// once so the same instances can later be removed.
    /// </summary>
    public class ZDataListResolver : IZDataList, IZDataState {
      ZDataListProxy list;
      ZString path;
      ZString fullPath;
      bool resolveItem;
      IZDataItem resolvedItem;
      ZDataStatus status;
      ZDataStateDelegate myDataStateDelegate;
      ZDataStateDelegate dataStateDelegates;
      ZDataListDelegate myDataListDelegate;
      ZDataListDelegate dataListDelegates;

      internal ZDataListResolver (ZDataListProxy list, ZString path, bool resolveItem) {
        // fullPath keeps the path as given, before the leading '/' is stripped or any segment is
        // consumed.
        this.fullPath = path;
        this.resolveItem = resolveItem;
        //
        // Leading '/' ignored (but really shouldn't have one).
        //
        if (path.StartsWith ("/")) {
          path = path.Substring (1);
        }
        if (path.Length == 0) {
          path = null;
        }

        this.list = list;
        this.path = path;
        // Status starts from the root list; if that isn't Ready, resolution waits until
        // DataStateHandler sees Ready.
        this.status = list.Status;
        this.myDataStateDelegate = new ZDataStateDelegate (DataStateHandler);
        this.myDataListDelegate =  new ZDataListDelegate (ListUpdateHandler);

        // A null path leaves nothing to resolve, so no state listener is attached here; the event
        // accessors attach one when someone subscribes.
        if (path != null) {
          list.OnStateChange += myDataStateDelegate;
          if (status == ZDataStatus.Ready) {
            Next ();
          }
        }
      }

      public bool Resolved {
        get {
          return path == null;
        }
      }

      public ZString FullPath {
        get {
          return fullPath;
        }
      }

      public ZDataStatus Status {
        get {
          return status;
        }
        set {
          // Subscribers are notified only when the value actually changes, so a repeated Ready or
          // Error is reported once.
          if (status != value) {
            status = value;
            if (dataStateDelegates != null) {
              dataStateDelegates (this, status);
            }
          }
        }
      }

      public int Count {
        get {
          // Reports 0 while still resolving, 1 after an item has resolved, and otherwise the final
          // list's count.
          if (path != null) {
            return 0;
          }
          if (resolvedItem != null) {
            return 1;
          }
          if (list != null) {
            return list.Count;
          }
          return 0;
        }
      }

      public ZDataListProxy List {
        get {
          return list;
        }
      }

      public event ZDataStateDelegate OnStateChange {
        add {
          // Forwarding from the underlying list is attached for the first subscriber after
          // resolution. Before that, Next attaches it when the walk finishes, if subscribers are
          // waiting. After an item resolves, list is null and nothing is attached.
          if (path == null && dataStateDelegates == null && list != null) {
            list.OnStateChange += myDataStateDelegate;
          }
          dataStateDelegates += value;
        }
        remove {
          dataStateDelegates -= value;
          if (path == null && dataStateDelegates == null && list != null) {
            list.OnStateChange -= myDataStateDelegate;
          }
        }
      }

      public event ZDataListDelegate OnListUpdate {
        add {
          // Same rule as OnStateChange, applied to list update events.
          if (path == null && dataListDelegates == null && list != null) {
            list.OnListUpdate += myDataListDelegate;
          }
          dataListDelegates += value;
        }
        remove {
          dataListDelegates -= value;
          if (path == null && dataListDelegates == null && list != null) {
            list.OnListUpdate -= myDataListDelegate;
          }
        }
      }

      //
      // Index
      //
      public IZDataItem this[int index] {
        get {
          if (path != null) {
            throw new IndexOutOfRangeException ();
          }
          // For an item resolver every index returns the single resolved item.
          if (resolveItem) {
            if (resolvedItem != null) {
              return resolvedItem;
            }
            throw new IndexOutOfRangeException ();
          }
          return list [index];
        }
      }

      void DataStateHandler (IZDataState data, ZDataStatus status) {
        // While resolving, a Ready report from the current list resumes the walk. Any other
        // status, or any status after resolution, is copied into Status and reported.
        if (path != null && status == ZDataStatus.Ready) {
          Next ();
        }
        else {
          Status = status;
        }
      }

      void ListUpdateHandler (IZDataList list, ZDataListUpdate update, int pos, int count) {
        // Re-sent with this resolver as the sender, so subscribers see the resolver rather than
        // the inner list.
        if (path == null && dataListDelegates != null) {
          dataListDelegates (this, update, pos, count);
        }
      }

      /// <summary>
      /// Expects path non-null and list Ready. Each pass consumes one segment the same way GetItem
      /// does, but a failure sets Status to Error instead of returning null. Path stays non-null
      /// after a failure, so Resolved remains false.
      /// </summary>
      void Next () {
        for (;;) {
          int s = path.IndexOf ('/');
          ZString name = s >= 0 ? path.Substring (0, s) : path;
          ZString qualifier = ZData.kModel;
          int p = name.IndexOf ('.');
          if (p >= 0) {
            qualifier = name.Substring (p + 1);
            name = name.Substring (0, p);
          }
          name = name.UrlDecode ();
          //
          // If we can't find the item then we have failed.
          //
          IZDataItem item = list [name];
          if (item == null) {
            Status = ZDataStatus.Error;
            return;
          }
          //
          // If this is our final path element and we are resolving an item then we are done.
          //
          if (resolveItem && s < 0) { 
            // The item is final: detach from the list, clear path and list, and announce one row
            // inserted at position 0 so list subscribers pick it up.
            list.OnStateChange -= myDataStateDelegate;
            path = null;
            list = null;
            resolvedItem = item;
            if (dataListDelegates != null) {
              dataListDelegates (this, ZDataListUpdate.Insert, 0, 1);
            }
            Status = ZDataStatus.Ready;
            return;
          }

          //
          // Get the item field as a ZDataListProxy else null
          //
          Type type = item.GetType ();
          PropertyInfo pi = type.GetProperty (qualifier.ToString ());
          if (pi == null) {
            Status = ZDataStatus.Error;
            return;
          }
          if (!pi.CanRead) {
            Status = ZDataStatus.Error;
            return;
          }
          object o = pi.GetValue (item, null);
          if (o == null) {
            Status = ZDataStatus.Error;
            return;
          }
          ZDataListProxy found = o as ZDataListProxy;
          if (found == null) {
            Status = ZDataStatus.Error;
            return;
          }
          // The walk is leaving the old list, so its state listener is removed before switching.
          this.list.OnStateChange -= myDataStateDelegate;
          this.list = found;
          this.path = s >= 0 ? path.Substring (s + 1) : null;

          //
          // If there is no more to resolve then stop
          //
          if (this.path == null) {
            // Listeners on the final list are attached only if someone has already subscribed.
            // Existing update subscribers get an Insert covering the whole list, e.g. Insert at 0
            // for 12 items.
            if (dataStateDelegates != null) {
              this.list.OnStateChange += myDataStateDelegate;
            }
            if (dataListDelegates != null) {
              this.list.OnListUpdate += myDataListDelegate;
              dataListDelegates (this, ZDataListUpdate.Insert, 0, this.list.Count);
            }
            Status = this.list.Status;
            return;
          }
          //
          // Otherwise we need to carry on resolving, however if the list we have been returned
          // isn't ready we have to stop until its and we should record its status.
          //
          this.list.OnStateChange += myDataStateDelegate;
          // The new list was subscribed just above. If it isn't Ready, its status is published and
          // the walk pauses until DataStateHandler calls Next again on Ready.
          ZDataStatus s2 = this.list.Status;
          if (s2 != ZDataStatus.Ready) {
            Status = s2;
            return;
          }
        }
      }

      public void Refresh () {
        // While resolving this refreshes the current intermediate list; after an item resolves,
        // list is null and nothing happens.
        if (list != null) {
          list.Refresh ();
        }
      }
    }
  }
}
