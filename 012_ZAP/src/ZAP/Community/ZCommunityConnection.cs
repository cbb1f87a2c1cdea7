/*
 * Wraps a native community connection: each account, buddy and media operation is a P/Invoke call
 * on the stored native pointer, and getters turn a result code other than OK into null. Event
 * subscriptions go through a per-thread ZCommunityProxy, which keeps one ZCommunityConnectionProxy
 * per native connection pointer, and those proxies hold the subscribed delegates. Adding a handler
 * creates the connection proxy on demand. The first stored proxy asks ZEventDistributor for
 * ZCommunityEvent delivery, and removing the last one withdraws that request. Incoming events
 * reach ZCommunityProxy.HandleEvent, which finds the connection proxy by the event's connection
 * pointer and lets it call the matching delegate.
 */
using System;
using System.Reflection;
using ZAP.Core;
using ZAP.MediaProvider;
using ZAP.MediaUtils;

namespace ZAP.Community
{
  public class ZCommunityConnection : ZDataItem
  {
    /// <summary>
    /// Signatures for the events below. ZCommunityConnectionProxy.HandleEvent calls them with
    /// values read from the matching event object; for example, an OnAuthenticationFailed handler
    /// receives the event's Message value as its argument.
    /// </summary>
    public delegate void CommunityStatusUpdateDelegate(CommunityState state);
    public delegate void RecommendationDelegate(ZBuddy sender, ZMetaData metaData);
    public delegate void TextMessageDelegate(ZBuddy sender, ZString msg);
    public delegate void AudioMessageDelegate(ZBuddy sender, ZMediaObject media);
    public delegate void AccountInfoDelegate(ZString first, ZString last, ZString avatar);
    public delegate void BuddyRequestDelegate(ZString buddy);
    public delegate void AuthenticationFailedDelegate(ZString buddy);

    /// <summary>
    /// Constructor taking a native pointer, found by reflection with the base class's binding flags
    /// and IntPtr signature; new hides the base field of the same name.
    /// </summary>
    public static readonly new ConstructorInfo CtorInfo = typeof(ZCommunityConnection).GetConstructor(
      flagsInternal, null, signatureIntPtr, null);

    /// <summary>
    /// Field key handed to GetStringField by UserID; it is created once and shared by every
    /// instance.
    /// </summary>
    private static readonly ZString sUserID = ZString.Create("userID");

    public ZCommunityConnection(IntPtr obj) : base(obj) 
    {
    }

    /// <summary>
    /// The native entry points are resolved from the running executable itself ("__Internal"), and
    /// each takes the wrapped native pointer as its first argument.
    /// </summary>
    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern void NZCommunityConnection_Connect(IntPtr com, bool weakLogin);
    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern void NZCommunityConnection_Disconnect(IntPtr com);
    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern void NZCommunityConnection_GetStatus(IntPtr con, out int status);
    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern ZResultCode NZCommunityConnection_GetNetwork(IntPtr con, ref IntPtr network);
    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern ZResultCode NZCommunityConnection_GetFirstName(IntPtr con, ref IntPtr name);
    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern ZResultCode NZCommunityConnection_GetLastName(IntPtr con, ref IntPtr name);
    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern ZResultCode NZCommunityConnection_GetPhoto(IntPtr con, ref IntPtr uri);
    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern void NZCommunityConnection_SetFirstName(IntPtr com, IntPtr name);
    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern void NZCommunityConnection_SetLastName(IntPtr com, IntPtr name);
    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern void NZCommunityConnection_SetPhoto(IntPtr com, IntPtr uri);
    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern void NZCommunityConnection_GetRoster(IntPtr com, ref IntPtr roster);
    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern void NZCommunityConnection_AddBuddy(IntPtr com, IntPtr buddy, IntPtr group);
    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern void NZCommunityConnection_AcceptBuddy(IntPtr com, IntPtr buddy, IntPtr group);
    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern void NZCommunityConnection_DeclineBuddy(IntPtr com, IntPtr buddy);
    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern void NZCommunityConnection_RemoveBuddy(IntPtr com, IntPtr buddy);
    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern void NZCommunityConnection_SetMedia(IntPtr com, IntPtr mediaObj, IntPtr chn);
    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern void NZCommunityConnection_SetServiceMedia(IntPtr com, IntPtr mediaObj, IntPtr chn, IntPtr metaData);
    [System.Runtime.InteropServices.DllImport("__Internal", CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
    private static extern void NZCommunityConnection_SetForeignId(IntPtr com, IntPtr network, IntPtr id);

    /// <summary>
    /// Name reuses the item's Label; ZCommunityConnectionProxy builds its own name from it.
    /// </summary>
    public ZString Name { get { return Label; } }

    public ZRoster Roster
    {
      // The native roster getter returns no result code, so whatever pointer it leaves in roster,
      // including the initial zero, goes to Inflate unchanged.
      get
      {
        IntPtr roster = IntPtr.Zero;
        NZCommunityConnection_GetRoster(_obj, ref roster);
        return (ZRoster)Inflate(ZRoster.CtorInfo, roster);
      }
    }

    public ZString UserID
    {
      get
      {
        return GetStringField(sUserID);
      }
    }

    /// <summary>
    /// Returns this connection's proxy from the current thread's ZCommunityProxy, creating and
    /// storing one on first use. Storing the first proxy in the table makes SetConnectionProxy
    /// request ZCommunityEvent delivery, so merely reading this property can start delivery.
    /// </summary>
    internal ZCommunityConnectionProxy MyProxy
    {
      get
      {
        ZCommunityProxy communityProxy = ZCommunityProxy.MyCommunityProxy;
        ZCommunityConnectionProxy proxy = communityProxy.GetConnectionProxy(this);
        if (proxy == null)
        {
          proxy = new ZCommunityConnectionProxy(this);
          communityProxy.SetConnectionProxy(this, proxy);
        }
        return proxy;
      }
    }

    /// <summary>
    /// Add stores the handler in the proxy's matching delegate field. Remove takes it out and, once
    /// the proxy holds no delegates of any kind, drops the proxy so delivery can be withdrawn when
    /// no connection is listening. If remove runs before any add, MyProxy first creates and stores
    /// a proxy, which is then dropped again at once.
    /// </summary>
    public event CommunityStatusUpdateDelegate OnCommunityStatusUpdate
    {
      add { MyProxy.communityStatusUpdateDelegate += value; }
      remove 
      {
        ZCommunityConnectionProxy proxy = MyProxy;
        proxy.communityStatusUpdateDelegate -= value;
        if (proxy.NoRegisteredDelegates())
        {
          ZCommunityProxy communityProxy = ZCommunityProxy.MyCommunityProxy;
          communityProxy.RemoveConnectionProxy(this);
        }
      }
    }
      
    /// <summary>
    /// Raised for a ZRecommendationEvent; the handler gets the sender and the metadata, and either
    /// is null when its native lookup does not report OK.
    /// </summary>
    public event RecommendationDelegate OnRecommendation
    {
      add { MyProxy.recommendationDelegate += value; }
      remove 
      {
        ZCommunityConnectionProxy proxy = MyProxy;
        proxy.recommendationDelegate -= value;
        if (proxy.NoRegisteredDelegates())
        {
          ZCommunityProxy communityProxy = ZCommunityProxy.MyCommunityProxy;
          communityProxy.RemoveConnectionProxy(this);
        }
      }
    }

    /// <summary>
    /// Raised for a ZTextMessageEvent with the sender and the message text, both read from the
    /// event at dispatch time.
    /// </summary>
    public event TextMessageDelegate OnTextMessage
    {
      add { MyProxy.textMessageDelegate += value; }
      remove 
      {
        ZCommunityConnectionProxy proxy = MyProxy;
        proxy.textMessageDelegate -= value;
        if (proxy.NoRegisteredDelegates())
        {
          ZCommunityProxy communityProxy = ZCommunityProxy.MyCommunityProxy;
          communityProxy.RemoveConnectionProxy(this);
        }
      }
    }
      
    /// <summary>
    /// Raised for a ZAudioMessageEvent with the sender and the received ZMediaObject.
    /// </summary>
    public event AudioMessageDelegate OnAudioMessage
    {
      add { MyProxy.audioMessageDelegate += value; }
      remove 
      {
        ZCommunityConnectionProxy proxy = MyProxy;
        proxy.audioMessageDelegate -= value;
        if (proxy.NoRegisteredDelegates())
        {
          ZCommunityProxy communityProxy = ZCommunityProxy.MyCommunityProxy;
          communityProxy.RemoveConnectionProxy(this);
        }
      }
    }

    /// <summary>
    /// Raised for a ZCommunityAccountInfoEvent; first name, last name and avatar are fetched
    /// separately, so any one of them can be null.
    /// </summary>
    public event AccountInfoDelegate OnAccountInfo
    {
      add { MyProxy.accountInfoDelegate += value; }
      remove 
      {
        ZCommunityConnectionProxy proxy = MyProxy;
        proxy.accountInfoDelegate -= value;
        if (proxy.NoRegisteredDelegates())
        {
          ZCommunityProxy communityProxy = ZCommunityProxy.MyCommunityProxy;
          communityProxy.RemoveConnectionProxy(this);
        }
      }
    }

    /// <summary>
    /// Raised for a ZCommunityBuddyRequestEvent with the requesting buddy as a ZString, which can
    /// be passed on to AcceptBuddy or DeclineBuddy.
    /// </summary>
    public event BuddyRequestDelegate OnBuddyRequest
    {
      add { MyProxy.buddyRequestDelegate += value; }
      remove 
      {
        ZCommunityConnectionProxy proxy = MyProxy;
        proxy.buddyRequestDelegate -= value;
        if (proxy.NoRegisteredDelegates())
        {
          ZCommunityProxy communityProxy = ZCommunityProxy.MyCommunityProxy;
          communityProxy.RemoveConnectionProxy(this);
        }
      }
    }

    public event AuthenticationFailedDelegate OnAuthenticationFailed
    {
      add { MyProxy.authenticationFailedDelegate += value; }
      remove 
      {
        ZCommunityConnectionProxy proxy = MyProxy;
        proxy.authenticationFailedDelegate -= value;
        if (proxy.NoRegisteredDelegates())
        {
          ZCommunityProxy communityProxy = ZCommunityProxy.MyCommunityProxy;
          communityProxy.RemoveConnectionProxy(this);
        }
      }
    }

    public void Connect(bool weakLogin)
    {
      NZCommunityConnection_Connect(_obj, weakLogin);
    }
    public void Disconnect()
    {
      NZCommunityConnection_Disconnect(_obj);
    }

    /// <summary>
    /// Returns null instead of throwing when the native lookup does not report OK.
    /// </summary>
    public ZCommunityNetwork Network()
    {
      IntPtr network = IntPtr.Zero;
      ZResultCode result = NZCommunityConnection_GetNetwork(_obj, ref network);
      if (result != ZResultCode.OK)
      {
        return null;
      }
      return (ZCommunityNetwork)Inflate(ZCommunityNetwork.CtorInfo, network);
    }
      
    /// <summary>
    /// Both buddy and group must be non-null because their pointers are read directly; unlike
    /// AcceptBuddy, a null group is not mapped to a zero pointer here.
    /// </summary>
    public void AddBuddy(ZString buddy, ZString group)
    {
      NZCommunityConnection_AddBuddy(_obj, buddy._obj, group._obj);
    }

    /// <summary>
    /// A null group is sent to native code as a zero pointer, but buddy must be non-null.
    /// </summary>
    public void AcceptBuddy(ZString buddy, ZString group)
    {
      if (group != null)
      {
        NZCommunityConnection_AcceptBuddy(_obj, buddy._obj, group._obj);
      }
      else
      {
        NZCommunityConnection_AcceptBuddy(_obj, buddy._obj, IntPtr.Zero);
      }
    }

    public void DeclineBuddy(ZString buddy)
    {
      NZCommunityConnection_DeclineBuddy(_obj, buddy._obj);
    }

    /// <summary>
    /// Takes a ZBuddy object, while AddBuddy, AcceptBuddy and DeclineBuddy take the buddy as a
    /// ZString.
    /// </summary>
    public void RemoveBuddy(ZBuddy buddy)
    {
      NZCommunityConnection_RemoveBuddy(_obj, buddy._obj);
    }

    /// <summary>
    /// Picks one of three native calls. Null media clears the media by passing two zero pointers
    /// and ignores channel. Otherwise channel is optional and becomes zero when null. Media whose
    /// MetaData is a ZServiceMetaData goes through SetServiceMedia along with that metadata
    /// pointer. Any other media, including media with null metadata, goes through plain SetMedia.
    /// </summary>
    public void SetMedia(ZMediaObject media, ZChannel channel)
    {
      if (media != null)
      {
        IntPtr chn = IntPtr.Zero;
        if (channel != null)
        {
          chn = channel._obj;
        }

        ZMetaData metaData = media.MetaData;
        if (metaData != null && metaData is ZServiceMetaData)
        {
          NZCommunityConnection_SetServiceMedia(_obj, media._obj, chn, metaData._obj);
        }
        else
        {
          NZCommunityConnection_SetMedia(_obj, media._obj, chn);
        }
      }
      else
      {
        NZCommunityConnection_SetMedia(_obj, IntPtr.Zero, IntPtr.Zero);
      }
    }

    /// <summary>
    /// Returns null when the native getter reports anything other than OK; LastName and Photo
    /// follow the same rule.
    /// </summary>
    public ZString FirstName()
    {
      IntPtr name = IntPtr.Zero;
      ZResultCode result = NZCommunityConnection_GetFirstName(_obj, ref name);
      if (result != ZResultCode.OK)
      {
        return null;
      }
      return (ZString)Inflate(name);
    }
   
    public ZString LastName()
    {
      IntPtr name = IntPtr.Zero;
      ZResultCode result = NZCommunityConnection_GetLastName(_obj, ref name);
      if (result != ZResultCode.OK)
      {
        return null;
      }
      return (ZString)Inflate(name);
    }

    /// <summary>
    /// A null name is sent as a zero pointer; SetLastName and SetPhoto map null the same way.
    /// </summary>
    public void SetFirstName(ZString name)
    {
      if (name != null)
      {
        NZCommunityConnection_SetFirstName(_obj, name._obj);
      }
      else
      {
        NZCommunityConnection_SetFirstName(_obj, IntPtr.Zero);
      }
    }

    public void SetLastName(ZString name)
    {
      if (name != null)
      {
        NZCommunityConnection_SetLastName(_obj, name._obj);
      }
      else
      {
        NZCommunityConnection_SetLastName(_obj, IntPtr.Zero);
      }
    }

    public ZString Photo()
    {
      IntPtr uri = IntPtr.Zero;
      ZResultCode result = NZCommunityConnection_GetPhoto(_obj, ref uri);
      if (result != ZResultCode.OK)
      {
        return null;
      }
      return (ZString)Inflate(uri);
    }

    public void SetPhoto(ZString uri)
    {
      if (uri != null)
      {
        NZCommunityConnection_SetPhoto(_obj, uri._obj);
      }
      else
      {
        NZCommunityConnection_SetPhoto(_obj, IntPtr.Zero);
      }
    }

    /// <summary>
    /// Network is required, and a null one throws ArgumentException before any native call. Id may
    /// be null and is then passed as a zero pointer.
    /// </summary>
    public void SetForeignId(ZString network, ZString id)
    {
      if (network != null)
      {
        IntPtr idPtr = IntPtr.Zero;
        if (id != null)
        {
          idPtr = id._obj;
        }
        NZCommunityConnection_SetForeignId(_obj, network._obj, idPtr);
      }
      else
      {
        throw new ArgumentException("ZCommunityConnection.SetForeignId(null,...) Network may never be null");
      }
    }

    /// <summary>
    /// The native integer is cast to CommunityState without checking, so a value with no named
    /// member comes back as an unnamed enum value.
    /// </summary>
    public CommunityState Status()
    {
      int s = 0;
      NZCommunityConnection_GetStatus(_obj, out s);
      return (CommunityState)(s);
    }

    /// <summary>
    /// True when this connection has no proxy on the current thread, or its proxy holds no
    /// delegates. Reading MyCommunityProxy creates the thread's ZCommunityProxy if it does not
    /// exist yet.
    /// </summary>
    public bool AllDelegatesUnregistered()
    {
      ZCommunityProxy communityProxy = ZCommunityProxy.MyCommunityProxy;
      if (communityProxy != null)
      {
        ZCommunityConnectionProxy proxy = communityProxy.GetConnectionProxy(this);          
        if (proxy != null)
        {
          return proxy.NoRegisteredDelegates();
        }
      }
      return true;
    }

    /// <summary>
    /// One instance per thread, kept in a thread data slot. It registers with ZContext as the
    /// ZCommunityEvent handler and passes each event on to the proxies in connectionProxies. The
    /// table is keyed by native connection pointer, so separate managed wrappers of one native
    /// connection share a proxy and its delegates.
    /// </summary>
    internal sealed class ZCommunityProxy : IZEventHandler
    {
      /// <summary>
      /// The slot is allocated once for the type, but each thread sees its own value in it, so each
      /// thread gets its own ZCommunityProxy.
      /// </summary>
      private static readonly LocalDataStoreSlot proxySlot = System.Threading.Thread.AllocateDataSlot();
      internal ZString name;
      internal System.Collections.Hashtable connectionProxies;

      /// <summary>
      /// The constructor stores itself in the thread slot, so MyCommunityProxy only needs new to
      /// create and publish the instance; the name embeds the current context's name.
      /// </summary>
      internal ZCommunityProxy()
      {
        name = ZString.Format("ZCommunityProxy.Proxy.{0}", ZContext.Context.Name);
        connectionProxies = new System.Collections.Hashtable();
        ZContext.Context.RegisterEventHandler(this, typeof(ZCommunityEvent));
        System.Threading.Thread.SetData(proxySlot, this);
      }

      /// <summary>
      /// Returns the current thread's proxy, creating it on first access, so it does not return
      /// null.
      /// </summary>
      internal static ZCommunityConnection.ZCommunityProxy MyCommunityProxy
      {
        get
        {
          ZCommunityConnection.ZCommunityProxy proxy = System.Threading.Thread.GetData(proxySlot) as ZCommunityConnection.ZCommunityProxy;
          if (proxy == null)
          {
            proxy = new ZCommunityConnection.ZCommunityProxy();
          }
          return proxy;
        }
      }
      public ZString Name
      {
        get
        {
          return name;
        }
      }

      /// <summary>
      /// Hashtable.Add throws if this native pointer already has a proxy, so callers add only after
      /// GetConnectionProxy returned null, as MyProxy does. A count of 1 right after adding marks
      /// the first connection being listened to, so delivery is requested once in total, not once
      /// per connection.
      /// </summary>
      internal void SetConnectionProxy(ZCommunityConnection connection, ZCommunityConnectionProxy proxy)
      {
        connectionProxies.Add(connection._obj, proxy);
        if (connectionProxies.Count == 1) // is this the first listener registered?
        {
          ZEventDistributor.Instance.RequestEvent(typeof(ZCommunityEvent));
        }
      }

      /// <summary>
      /// The Hashtable indexer yields null for a missing key, so this returns null when the
      /// connection has no proxy.
      /// </summary>
      internal ZCommunityConnectionProxy GetConnectionProxy(ZCommunityConnection connection)
      {
        return (ZCommunityConnectionProxy)connectionProxies[connection._obj];
      }

      /// <summary>
      /// When the table ends up empty, event delivery is withdrawn, pairing with the request made
      /// in SetConnectionProxy.
      /// </summary>
      internal void RemoveConnectionProxy(ZCommunityConnection connection)
      {
        connectionProxies.Remove(connection._obj);
        if (connectionProxies.Count == 0)
        {
          ZEventDistributor.Instance.UnrequestEvent(typeof(ZCommunityEvent));
        }
      }

      /// <summary>
      /// Registered only for ZCommunityEvent, so the event is cast directly. Returns false when the
      /// event's connection has no proxy, or when its proxy has no handler for that event kind.
      /// </summary>
      public bool HandleEvent(ZEvent evt)
      {
        ZCommunityEvent communityEvent = (ZCommunityEvent)evt;
        IntPtr connPtr = communityEvent.Connection._obj;
        ZCommunityConnectionProxy proxy = (ZCommunityConnectionProxy)connectionProxies[connPtr];
        bool handled = false;
        if (proxy != null)
        {
          handled = proxy.HandleEvent(evt);
        }
        return handled;
      }
    }
    /// <summary>
    /// Holds one delegate field per event kind for a single native connection; the owning
    /// ZCommunityConnection's event accessors add and remove handlers on these fields.
    /// </summary>
    internal sealed class ZCommunityConnectionProxy : IZEventHandler
    {
      internal ZString name;
      internal CommunityStatusUpdateDelegate communityStatusUpdateDelegate;
      internal RecommendationDelegate recommendationDelegate;
      internal TextMessageDelegate textMessageDelegate;
      internal AudioMessageDelegate audioMessageDelegate;
      internal AccountInfoDelegate accountInfoDelegate;
      internal BuddyRequestDelegate buddyRequestDelegate;
      internal AuthenticationFailedDelegate authenticationFailedDelegate;

      internal ZCommunityConnectionProxy(ZCommunityConnection connection)
      {
        name = ZString.Format("ZCommunityConnectionProxy.Proxy.{0}.{1}", ZContext.Context.Name, connection.Name);
      }

      public ZString Name
      {
        get
        {
          return name;
        }
      }

      /// <summary>
      /// The proxy counts as unused only when all seven delegate fields are null; the remove
      /// accessors use this test to drop it.
      /// </summary>
      public bool NoRegisteredDelegates()
      {
        return communityStatusUpdateDelegate == null && recommendationDelegate == null && 
          textMessageDelegate == null && audioMessageDelegate == null &&
          accountInfoDelegate == null && buddyRequestDelegate == null &&
          authenticationFailedDelegate == null;
      }
      
      /// <summary>
      /// Tests the event type in turn and calls the matching delegate. It returns true only when a
      /// delegate for that type was set and called; an event of a known type with no handler, or of
      /// any other type, returns false. Arguments such as Sender() and Message are read while
      /// dispatching, so each one is a native call made at that moment.
      /// </summary>
      public bool HandleEvent(ZEvent evt)
      {
        if (evt is ZCommunityStatusEvent)
        {
          ZCommunityStatusEvent statusEvent = evt as ZCommunityStatusEvent;
          if (communityStatusUpdateDelegate != null)
          {
            communityStatusUpdateDelegate(statusEvent.Status);
            return true;
          }
        }
        else if (evt is ZRecommendationEvent)
        {
          ZRecommendationEvent recommendationEvent = evt as ZRecommendationEvent;
          if (recommendationDelegate != null)
          {
            recommendationDelegate(recommendationEvent.Sender(), recommendationEvent.MetaData());
            return true;
          }
        }
        else if (evt is ZTextMessageEvent)
        {
          if (textMessageDelegate != null)
          {
            ZTextMessageEvent textMsgEvent = (ZTextMessageEvent)evt;
            textMessageDelegate(textMsgEvent.Sender(), textMsgEvent.Message);
            return true;
          }
        }
        else if (evt is ZAudioMessageEvent)
        {
          if (audioMessageDelegate != null)
          {
            ZAudioMessageEvent audioMessageEvent = (ZAudioMessageEvent)evt;
            audioMessageDelegate(audioMessageEvent.Sender(), audioMessageEvent.Media);
            return true;
          }
        }
        else if (evt is ZCommunityAccountInfoEvent)
        {
          ZCommunityAccountInfoEvent infoEvent = evt as ZCommunityAccountInfoEvent;
          if (accountInfoDelegate != null)
          {
            accountInfoDelegate(infoEvent.First, infoEvent.Last, infoEvent.Avatar);
            return true;
          }
        }
        else if (evt is ZCommunityBuddyRequestEvent)
        {
          ZCommunityBuddyRequestEvent buddyRequestEvent = evt as ZCommunityBuddyRequestEvent;
          if (buddyRequestDelegate != null)
          {
            buddyRequestDelegate(buddyRequestEvent.Buddy);
            return true;
          }
        }
        else if (evt is ZAuthenticationFailedEvent)
        {
          ZAuthenticationFailedEvent authFailEvent = evt as ZAuthenticationFailedEvent;
          if (authenticationFailedDelegate != null)
          {
            authenticationFailedDelegate(authFailEvent.Message);
            return true;
          }
        }
        return false;
      }
    }
  }
}
