/*
 * Connects managed code to native mDNS service discovery: browsing for services of a type and
 * domain, resolving a found service to host, port, text records and address, and registering a
 * local service. Native calls return handles and result codes, and a result other than OK becomes
 * a ZException. Results arrive later as events. ZmDNSBrowser and ZmDNSService register with the
 * current ZContext, ask ZEventDistributor for their event type, and match each event to themselves
 * by type and domain or by ID. Each event class copies its fields out of the native event in its
 * constructor and then disposes it.
 */
#pragma warning disable 1591

using System;
using System.Collections;
using System.Runtime.InteropServices;

using ZAP.Core;

namespace ZAP.mDNS
{
// These are strings used to communicate back from the native code
public class ZmDNSStrings
{
    public static readonly ZString sAdd = "add";
    public static readonly ZString sRemove = "remove";

    public static readonly ZString sID = "id";
    public static readonly ZString sTitle = "title";
    public static readonly ZString sType = "type";
    public static readonly ZString sDomain = "domain";
    public static readonly ZString sHost = "host";
    public static readonly ZString sAddress = "address";
    public static readonly ZString sPort = "port";
    public static readonly ZString sNtxt = "ntxt";

    public static readonly ZString sEQ = "=";
    public static readonly ZString sLength = "length";
}

//! ZmDNSService
public class ZmDNSService : ZObject, ZAP.Core.IZEventHandler
{
  public delegate void ResolveDelegate(ZmDNSService service, bool resolved);
  public delegate void ResolveNULLDelegate(ZmDNSService service, Byte[] data);

  private ZContext ctx;
  public readonly ZString ID; // read-only
  public readonly ZString Title; // read-only
  public readonly ZString Type; // read-only
  public readonly ZString Domain; // read-only
  /// <summary>
  /// Holds the number of add events the browser has counted for this service, minus its remove
  /// events; the browser reports removal only when this returns to zero.
  /// </summary>
  internal int count;


  public ZmDNSService(ZmDNSService other)
    : this(other.Title, other.Type, other.Domain) { }


  [DllImport("__Internal")]
  private static extern System.IntPtr NZmDNS_Fullname(System.IntPtr name, System.IntPtr type, System.IntPtr domain);


  /// <summary>
  /// The service ID is the full name built natively from title, type and domain.
  /// </summary>
  public ZmDNSService(ZString title, ZString type, ZString domain)
    : this(new ZString(NZmDNS_Fullname(title._obj, type._obj, domain._obj)), title, type, domain) { }


  public ZmDNSService(ZString title, ZString type, ZString domain, int port, Hashtable txt) 
    : this(title, type, domain) 
  {
    this.port = port;
    this.txt = txt;
  }


  internal ZmDNSService(ZString id, ZString title, ZString type, ZString domain)
  {
    ctx = ZContext.Context;
    ID = id;
    Title = title;
    Type = type;
    Domain = domain;
  }


  private ZString host;
  public ZString Host { get { return host; } }

  private ZString address;
  /// <summary>
  /// Falls back to the host name until an address event has been handled.
  /// </summary>
  public ZString Address { get { return (address == null) ? host : address; } }

  private int port;
  public int Port { get { return port; } }

  internal Hashtable txt;
  public Hashtable TXT { get { return txt; } }

  [DllImport("__Internal")]
  private static extern ZResultCode NZmDNS_Resolve(out System.IntPtr _obj, System.IntPtr name, System.IntPtr type, System.IntPtr domain);
  public ZString Name { get { return "ZmDNSService"; } }

  private ResolveDelegate callback;
  /// <summary>
  /// Only the first call, made while no native handle is held, starts resolving, subscribes to
  /// resolve events and stores the callback; later calls do nothing and their callbacks are not
  /// kept. The handle is set before subscribing, because HandleEvent ignores every event while _obj
  /// is zero.
  /// </summary>
  public void Resolve(ResolveDelegate callback)
  {
    if (_obj == System.IntPtr.Zero)
    {
      IntPtr localObj;
      ZResultCode zrc = NZmDNS_Resolve(out localObj, Title._obj, Type._obj, Domain._obj);
      if (zrc != ZResultCode.OK) { throw new ZException(zrc,"ZmDNS.Resolve(...)"); }
      SetObj(localObj);

      ZEventDistributor.Instance.RequestEvent(typeof(ZmDNSResolveEvent), ctx);
      ctx.RegisterEventHandler(this, typeof(ZmDNSResolveEvent));
      this.callback += callback;
    }
  }

  [DllImport("__Internal")]
  private static extern ZResultCode NZmDNS_ResolveNULLRecord(System.IntPtr name, System.IntPtr type, System.IntPtr domain);

  private ResolveNULLDelegate nullcallback;
  /// <summary>
  /// No events are requested here and no handle is set. The stored callback is invoked from
  /// HandleEvent, which acts only once Resolve has set the handle and subscribed. A later call
  /// replaces a callback that has not yet run.
  /// </summary>
  public void ResolveNULLRecord(ResolveNULLDelegate callback)
  {
    ZResultCode zrc = NZmDNS_ResolveNULLRecord(Title._obj, Type._obj, Domain._obj);
    if (zrc != ZResultCode.OK) { throw new ZException(zrc,"ZmDNS.ResolveNULLRecord"); }
    nullcallback = callback;
  }
  public readonly byte[] NULLRecord;

  /// <summary>
  /// Events carrying this service's ID are checked in order. A NULL record goes to the pending NULL
  /// callback, which is then cleared so it fires once. A host updates host, port and TXT when any
  /// of them differs, and reports success only once an address is known. An event with neither
  /// reports failure. An event whose ID equals the resolved host name supplies the address and
  /// reports success. Only the ID-matching case returns true.
  /// </summary>
  public bool HandleEvent(ZEvent evt)
  {
    ZmDNSResolveEvent revt = (ZmDNSResolveEvent)evt;

    if (_obj != System.IntPtr.Zero && ID == revt.ID)
    {
      if (revt.NULLRecord != null)
      {
        if (nullcallback != null)
        {
          nullcallback(this, revt.NULLRecord);
          nullcallback = null;
        }
      }
      else if (revt.Host != null) 
      {
        if (revt.Host != host || revt.Port != port || !TextEquals(revt.TXT, txt))
        {
          host = revt.Host;
          port = revt.Port;
          txt = revt.TXT;
          if (address != null) 
          {
            callback(this, true); // if the address has not resolved (yet) then no callback is done...
          }
        }
      }
      else 
      {
        callback(this, false);
      }
      return true;
    }
    else if (_obj != System.IntPtr.Zero && Host == revt.ID) 
    {
      address = revt.Address;
      callback(this, true);
    }
    return false;
  }

  private bool TextEquals(Hashtable txt1, Hashtable txt2)
  {
    // Counts are compared first, then every key of the first table must map to an equal value in
    // the second; with equal counts, this one-way check also covers the other direction.
    if (txt1.Count != txt2.Count) return false;
    foreach (ZString k in txt1.Keys) 
    {
      if (!(txt1[k].Equals(txt2[k]))) return false;
    }
    return true;
  }

  override public void Dispose()
  {
    // Unsubscribing happens only when a native handle exists, which on the shown paths is set only
    // by a successful Resolve.
    if (_obj != System.IntPtr.Zero)
    {
      ctx.UnregisterEventHandler(this);
      ZEventDistributor.Instance.UnrequestEvent(typeof(ZmDNSResolveEvent), ctx);

      base.Dispose();
    }
  }

  public override string ToParamString()
  {
    if (host == null)
    {
      return String.Format("title={0}, type={1}, domain={2}", Title, Type, Domain);
    }
    else
    {
      String txt = String.Format("title={0}, type={1}, domain={2}, host={3}, port={4}", Title, Type, Domain, host, port);
      foreach (ZString k in TXT.Keys) txt += ", " + k.ToString() + "=" + TXT[k];
      return txt;
    }
  }
}

//! ZmDNSResolveEvent
public class ZmDNSResolveEvent : ZEvent
{
  public readonly ZString ID;
  public readonly ZString Host;
  public readonly ZString Address;
  public readonly int Port;
  public readonly Hashtable TXT;
  public readonly byte[] NULLRecord;

  /// <summary>
  /// All fields are read before the closing Dispose, which releases the native event. Port and TXT
  /// are parsed only when a host field is present.
  /// </summary>
  public ZmDNSResolveEvent(IntPtr _obj) : base(_obj)
  {
    ID = GetStringField(ZmDNSStrings.sID, null);
    Host = GetStringField(ZmDNSStrings.sHost, null);
    Address = GetStringField(ZmDNSStrings.sAddress, null);
    if (Host != null) 
    {
      Port = GetStringField(ZmDNSStrings.sPort).ParseInt();
      int ntxt = GetStringField(ZmDNSStrings.sNtxt).ParseInt();
      TXT = new Hashtable();
      for (int i = 0; i < ntxt; i++) 
      {
        // TXT entries arrive as fields named 0, 1, 2 and so on, and each is split at its first
        // '='. "path=/a=b" gives key "path" and value "/a=b", and an entry with no '=' maps its
        // whole text to ZStrings.True.
        ZString txt = GetStringField(i.ToString());
        int eq = txt.IndexOf('=');
        if (eq < 0) 
        {
          TXT[txt] = ZStrings.True;
        }
        else 
        {
          TXT[txt.Substring(0,eq)] = txt.Substring(eq+1);
        }
      }
    }
    // A length field of zero or more marks a NULL record event. The array is sized first and
    // handed to native code to fill, so a zero length still gives an empty, non-null NULLRecord.
    int l = GetIntField(ZmDNSStrings.sLength, -1);
    if (l >= 0) 
    {
      NULLRecord = new byte[l];
      ZResultCode z = NZmDNS_GetNULLRecord(_obj, l, NULLRecord);
      if (z != ZResultCode.OK) { throw new ZException(z,"ZmDNSResolveEvent() could not get NULL record"); }
    }

    Dispose();
  }

  [DllImport("__Internal")]
  private static extern ZResultCode NZmDNS_GetNULLRecord(System.IntPtr evt, int rlen, byte[] rdata);

  public override string ToParamString()
  {
    if (NULLRecord != null) 
    {
      return String.Format("id={0}, null={1}", ID, NULLRecord.Length);
    }
    if (Host == null)
    {
      return String.Format("id={0}", ID);
    }
    else
    {
      String txt = String.Format("id={0}, host={1}, port={2}", ID, Host, Port);
      foreach (ZString k in TXT.Keys) txt += ", " + k.ToString() + "=" + TXT[k];
      return txt;
    }
  }
}

//! ZmDNSRegistration
public class ZmDNSRegistration : ZObject 
{
  public readonly ZmDNSService Service;

  [DllImport("__Internal")]
  private static extern ZResultCode NZmDNS_Register(out System.IntPtr _obj, System.IntPtr name, System.IntPtr type, System.IntPtr domain, int port, int ntxt, System.IntPtr[] txt);
  /// <summary>
  /// Registers the service at once; a port of 0 is rejected before any native call. The service's
  /// TXT table must be non-null, since GetTxtArray reads its Count.
  /// </summary>
  public ZmDNSRegistration(ZmDNSService svc) 
  {
    Service = svc;
    if (svc.Port == 0) {
      throw new ArgumentException(String.Format("ZmDNSRegistration({0}) bad port", svc));
    }
    IntPtr[] txt = GetTxtArray(svc.TXT);
    ZResultCode zrc = NZmDNS_Register(out this._obj, svc.Title._obj, svc.Type._obj, svc.Domain._obj, svc.Port, txt.Length, txt);
    if (zrc != ZResultCode.OK) { throw new ZException(zrc,"ZmDNSRegistration({0})", svc); }
  }

  public Hashtable TXT
  {
    get { return Service.txt; }
    // The native record is updated first, and the service's table is replaced only after OK, so a
    // failed update leaves the old table in place.
    set 
    {
      IntPtr[] txt = GetTxtArray(value);
      ZResultCode zrc = NZmDNS_UpdateText(_obj, txt.Length, txt);
      if (zrc != ZResultCode.OK) { throw new ZException(zrc,"ZmDNSRegistration.TXT = {0} update failed", value); }
      Service.txt = value;
    }
  }

  public byte[] NULL
  {
    set 
    {
      ZResultCode zrc = NZmDNS_AddNULLRecord(_obj, value.Length, value);
      if (zrc != ZResultCode.OK) { throw new ZException(zrc,"ZmDNSRegistration.NULL = {0}", value); }
    }
  }

  /// <summary>
  /// Keys are sorted, then laid out as alternating key and value handles, so the length passed as
  /// ntxt is twice the entry count: {b=2, a=1} becomes [a, 1, b, 2] with length 4. Every value must
  /// be a ZString, or the cast throws InvalidCastException.
  /// </summary>
  private IntPtr[] GetTxtArray(Hashtable TXT)
  {
    int i = 0;
    ZString[] keys = new ZString[TXT.Count];
    foreach (ZString key in TXT.Keys)
    {
      keys[i++] = key;
    }
    Array.Sort(keys);

    IntPtr[] txt = new IntPtr[keys.Length*2];
    for (i=0;i<keys.Length;i++) 
    {
      ZString key = keys[i];
      ZString val = (ZString)TXT[key];
      txt[i*2+0] = key._obj;
      txt[i*2+1] = val._obj;
    }
    return txt;
  }

  [DllImport("__Internal")]
  private static extern ZResultCode NZmDNS_UpdateText(System.IntPtr _obj, int ntxt, System.IntPtr[] txt);
  [DllImport("__Internal")]
  private static extern ZResultCode NZmDNS_AddNULLRecord(System.IntPtr _obj, int len, Byte[] buf);

  public static ZString SHA1(byte[] data)
  {
    return new ZString(NZmDNS_SHA1(data.Length, data));
  }

  [DllImport("__Internal")]
  private static extern IntPtr NZmDNS_SHA1(int len,Byte[] buf);
}


//! ZmDNSBrowser
public class ZmDNSBrowser : ZObject, ZAP.Core.IZEventHandler
{
  public delegate void BrowseDelegate(ZmDNSService service, bool add);

  [DllImport("__Internal")]
  private static extern ZResultCode NZmDNS_Browse(out System.IntPtr _obj, System.IntPtr type, System.IntPtr domain);

  ZString type;
  ZString domain;
  ZContext ctx;
  Hashtable services;
  BrowseDelegate callback;

  /// <summary>
  /// Only stores the arguments. Setup must be called to start browsing and to create the services
  /// table that HandleEvent uses.
  /// </summary>
  public ZmDNSBrowser(ZString type, ZString domain, BrowseDelegate callback) 
  {
    this.type = type;
    this.domain = domain;
    this.callback = callback;
  }

  public ZString Name { get { return "ZmDNSBrowseResult"; } }

  public void Setup()
  {
    ZResultCode zrc = NZmDNS_Browse(out this._obj, type._obj, domain._obj);
    if (zrc != ZResultCode.OK) { throw new ZException(zrc,"ZmDNSBrowser({0}, {1}, ...)", type, domain); }

    ctx = ZContext.Context;
    ZEventDistributor.Instance.RequestEvent(typeof(ZmDNSBrowseEvent), ctx);
    ctx.RegisterEventHandler(this, typeof(ZmDNSBrowseEvent));

    services = new Hashtable();
  }

  /// <summary>
  /// Add and remove events are counted per service ID, so repeated announcements are reported once.
  /// Two adds then one remove leave the count at 1 with no callback. A second remove brings it to
  /// 0, clears the entry and reports removal. A remove for an unknown ID is ignored, and the method
  /// returns false for every event.
  /// </summary>
  public bool HandleEvent(ZEvent evt)
  {
    ZmDNSBrowseEvent bevt = (ZmDNSBrowseEvent)evt;
    if (bevt.Type == type && bevt.Domain == domain)
    {
      if (bevt.Add) 
      {
        ZmDNSService svc = (ZmDNSService)services[bevt.ID];
        if (svc == null) 
        {
          svc = new ZmDNSService(bevt.ID, bevt.Title, bevt.Type, bevt.Domain);
          services[bevt.ID] = svc;
          callback(svc, true);
        }
        svc.count++;
      }
      else 
      {
        ZmDNSService svc = (ZmDNSService)services[bevt.ID];
        if (svc != null) 
        {
          if (--svc.count == 0) 
          {
            services[bevt.ID] = null;
            callback(svc, false);
          }
        }
      }
    }
    return false;
  }

  override public void Dispose()
  {
    // ctx is set only by Setup, so a browser that was never set up skips unsubscribing.
    if (ctx != null)
    {
      ctx.UnregisterEventHandler(this);
      ZEventDistributor.Instance.UnrequestEvent(typeof(ZmDNSBrowseEvent), ctx);
    }

    base.Dispose();  
  }
}

//! ZmDNSBrowseEvent
public class ZmDNSBrowseEvent : ZEvent
{
  public readonly bool Add;
  public readonly ZString ID, Title, Type, Domain;

  public ZmDNSBrowseEvent(IntPtr _obj) : base(_obj)
  {
    // Add is true only when the add field equals ZStrings.True; any other value is treated as a
    // removal.
    Add = GetStringField(ZmDNSStrings.sAdd) == ZStrings.True;
    ID = GetStringField(ZmDNSStrings.sID);
    Title = GetStringField(ZmDNSStrings.sTitle);
    Type = GetStringField(ZmDNSStrings.sType);
    Domain = GetStringField(ZmDNSStrings.sDomain);
    Dispose();
  }

  public override string ToParamString()
  {
    return String.Format("op={0}, id={1}", Add ? "add":"del", ID);
  }
}

}
