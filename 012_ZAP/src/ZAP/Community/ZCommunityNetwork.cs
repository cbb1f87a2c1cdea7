/*
 * Wraps native community objects (networks, groups, rosters and authentication-failure events) as
 * managed objects that hold a native pointer in _obj. Each property is fetched through a P/Invoke
 * call, and any returned pointer is turned into a managed wrapper by ZObject.Inflate.
 * ZDummyCommunity is a lazily created singleton that drives a native test community: it injects
 * buddies, persists, loads and clears networks, and reports how many native network, connection,
 * roster, group and buddy instances exist. ZMemoryTests uses those counts to check that native
 * objects stay alive while a managed wrapper still refers to them and disappear once the wrappers
 * are collected. ZRosterTests round-trips a generated roster through persist and load and times
 * both steps.
 */
using System;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.Community
{
  /// <summary>
  /// Event wrapper that reads its message text from native code on every access instead of storing
  /// it.
  /// </summary>
  class ZAuthenticationFailedEvent : ZCommunityEvent
  {
    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    private static extern ZAP.Core.ZResultCode NZAuthenticationFailedEvent_GetMessage(System.IntPtr node, out System.IntPtr message);

    public ZAuthenticationFailedEvent(IntPtr nativeObj) : base(nativeObj) {}

    public ZAP.Core.ZString Message
    {
      get
      {
        System.IntPtr result;
        ZAP.Core.ZResultCode resultCode = NZAuthenticationFailedEvent_GetMessage(_obj,out result);
        // Any non-OK result code maps to null, so callers must check Message for null before using
        // it.
        if(resultCode != ZAP.Core.ZResultCode.OK) { return null; }
        return (ZAP.Core.ZString)ZAP.Core.ZObject.Inflate(result); 
      }
    }
  }

  public class ZCommunityNetwork : ZAP.Core.ZDataItem
  {
    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern IntPtr NZCommunityNetwork_GetConnection(IntPtr network);

    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern IntPtr NZCommunityNetwork_GetRoster(IntPtr network);

    public ZCommunityNetwork(IntPtr obj) : base(obj) { }

    /// <summary>
    /// Reflected internal constructor that takes one IntPtr; the typed Inflate overload uses it to
    /// build this exact wrapper type from a native pointer, as the Connection and Roster getters
    /// below do for their own types.
    /// </summary>
    public static readonly ConstructorInfo CtorInfo = typeof(ZCommunityNetwork).GetConstructor (
        ZObject.flagsInternal, 
        null, 
        ZObject.signatureIntPtr, 
        null
      );

    /// <summary>
    /// Field keys for GetStringField, created once and reused on every Name and Protocol read.
    /// </summary>
    static readonly ZAP.Core.ZString nameField = "name";
    static readonly ZAP.Core.ZString protocolField = "protocol";

    public ZAP.Core.ZString Name
    {
      // ZStrings.Empty is supplied as the fallback value for the lookup.
      get { return GetStringField(nameField, ZAP.Core.ZStrings.Empty); }
    }
    public ZCommunityConnection Connection
    {
      get 
      {
        // Each read calls native code again and inflates the returned pointer through
        // ZCommunityConnection's constructor info.
        var result = (ZCommunityConnection)ZObject.Inflate(
          ZCommunityConnection.CtorInfo, 
          NZCommunityNetwork_GetConnection(_obj)
        );
        return result;
      }
    }
    public ZAP.Core.ZString Protocol
    {
      get { return GetStringField(protocolField, ZAP.Core.ZStrings.Empty); }
    }

    public ZRoster Roster
    {
      get
      {
        var result = (ZRoster)ZObject.Inflate(ZRoster.CtorInfo, NZCommunityNetwork_GetRoster(_obj));
        return result;
      }
    }
    public override string ToString()
    {
      return (string)Name;
    }

  }
  public class ZGroup : ZAP.Core.ZDataItem
  {
    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern ZAP.Core.ZResultCode NZGroup_GetName(IntPtr group, out IntPtr name);
    
    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern ZAP.Core.ZResultCode NZGroup_GetBuddies(IntPtr group, int category, out IntPtr buddyList);

    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern int NZGroup_HasBuddy(IntPtr group, IntPtr name);

    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern int NZGroup_GetBuddiesCount(IntPtr group, int category);

    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern ZAP.Core.ZResultCode NZGroup_SendRecommendation(IntPtr group, IntPtr media);

    public ZGroup(IntPtr obj) : base(obj) { }

    public static readonly ConstructorInfo CtorInfo = typeof(ZGroup).GetConstructor (
        ZObject.flagsInternal, 
        null, 
        ZObject.signatureIntPtr, 
        null
      );

    public virtual ZAP.Core.ZString Name
    {
      get 
      {
        IntPtr result;
        ZAP.Core.ZResultCode resultCode = NZGroup_GetName(_obj, out result);
        // A failed native lookup yields null rather than an empty string.
        if (resultCode != ZAP.Core.ZResultCode.OK)
        {
          return null;
        }
        return (ZAP.Core.ZString)ZObject.Inflate(result);
      }
    }

    public ZAP.Core.IZDataList GetBuddies(ZBuddyCategory category)
    {
      IntPtr bl;
      // The category enum crosses to native code as its int value; on success the list is built by
      // the untyped Inflate overload.
      ZAP.Core.ZResultCode resultCode = NZGroup_GetBuddies(_obj, (int)category, out bl);
      if(resultCode != ZAP.Core.ZResultCode.OK) { return null; }
      return (ZAP.Core.IZDataList)ZAP.Core.ZObject.Inflate(bl);
    }

    public bool HasBuddy(ZAP.Core.ZString buddyName)
    {
      // The native side returns an int flag, and any nonzero value counts as true. buddyName must
      // be non-null because its _obj is read directly.
      return NZGroup_HasBuddy(_obj, buddyName._obj) != 0;
    }

    public int GetBuddiesCount(ZBuddyCategory category)
    {
      return NZGroup_GetBuddiesCount(_obj, (int)category);
    }

    public ZAP.Core.ZString GetBuddiesCountString(ZBuddyCategory category, ZAP.Core.ZString suffix)
    {
      // The int is concatenated with a space and the suffix, and the resulting string is converted
      // implicitly to ZString. For example, a count of 3 with the suffix "buddies" gives "3
      // buddies".
      return GetBuddiesCount(category) + " " + suffix;
    }
    public override string ToString()
    {
      return Name.ToString();
    }
  		public void SendRecommendation(ZAP.MediaUtils.ZMediaObject media)
  		{
  			// media must be non-null because its _obj is read directly; the returned result code
  			// is not examined.
  			NZGroup_SendRecommendation(_obj, media._obj);
  		}
  }
  public class ZRoster : ZAP.Core.ZDataItem
  {
    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern IntPtr NZRoster_AllBuddies(IntPtr con);

    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern IntPtr NZRoster_Groups(IntPtr com);

    public ZRoster(IntPtr obj) : base(obj) { }

    public static readonly ConstructorInfo CtorInfo = typeof(ZRoster).GetConstructor (
        ZObject.flagsInternal, 
        null, 
        ZObject.signatureIntPtr, 
        null
      );

    /// <summary>
    /// The whole roster is exposed as a ZGroup, so it answers the same GetBuddies, HasBuddy and
    /// count calls as a single group. TestDeadConnection reads its first buddy this way.
    /// </summary>
    public ZGroup AllBuddies
    {
      get
      {
        var result = (ZGroup)ZObject.Inflate(ZGroup.CtorInfo, NZRoster_AllBuddies(_obj));
        return result;
      }
    }

    public ZAP.Core.IZDataList Groups
    {
      get
      {
        // Built with the untyped Inflate overload, unlike AllBuddies, which passes a constructor
        // info.
        var result = (ZAP.Core.IZDataList)ZObject.Inflate(NZRoster_Groups(_obj));
        return result;
      }
    }
  }
}

namespace ZAP.Community
{
  /// <summary>
  /// Test-only bridge to a native dummy community, used to inject buddies, drive persistence and
  /// read live native instance counts.
  /// </summary>
  public class ZDummyCommunity
  {
    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern void NZDummyCommunity_DiscoverBuddy(
        IntPtr c, 
        IntPtr id, 
        bool av, 
        IntPtr group, 
        IntPtr f, 
        IntPtr l, 
        IntPtr p,
        IntPtr m
      );

    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern void NZDummyCommunity_LoadNetwork(IntPtr network);

    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern void NZDummyCommunity_PersistNetwork(IntPtr network, int customFields);
    
    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern void NZDummyCommunity_ClearRoster(IntPtr network);

    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern int NZDummyCommunity_NetworkInstanceCount();

    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern int NZDummyCommunity_ConnectionInstanceCount();

    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern int NZDummyCommunity_RosterInstanceCount();

    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern int NZDummyCommunity_GroupInstanceCount();

    [DllImport("__Internal", CharSet = CharSet.Ansi)]
    static extern int NZDummyCommunity_BuddyInstanceCount();

    static ZDummyCommunity instance;


    /// <summary>
    /// The constructor is private, so the Instance getter is the only way to obtain the object; it
    /// creates the instance on first access.
    /// </summary>
    ZDummyCommunity() {}
    public static ZDummyCommunity Instance
    {
      get
      {
        if(instance == null) { instance = new ZDummyCommunity(); }
        return instance;
      }
    }
    /// <summary>
    /// c and id must be non-null because their _obj is read directly. Every other reference
    /// argument may be null and is then passed to native code as IntPtr.Zero; the memory tests pass
    /// null for p and m.
    /// </summary>
    public void DiscoverBuddy(ZCommunityConnection c, ZAP.Core.ZString id,
      bool avail, ZAP.Core.ZString group,
      ZAP.Core.ZString f, 
      ZAP.Core.ZString l,
      ZAP.Core.ZString p,
      MediaUtils.ZMetaData m
    ) 
    {
      NZDummyCommunity_DiscoverBuddy(
        c._obj, 
        id._obj, 
        avail, 
        (group != null) ? group._obj : IntPtr.Zero,
        (f != null) ? f._obj : IntPtr.Zero,
        (l != null) ? l._obj : IntPtr.Zero,
        (p != null) ? p._obj : IntPtr.Zero,
        (m != null) ? m._obj : IntPtr.Zero
      );
    }

    public void LoadNetwork(ZCommunityNetwork n) 
    { 
      NZDummyCommunity_LoadNetwork(n._obj);
    }

    /// <summary>
    /// customFields is passed through unchanged; the tests use 1 for the real save and 0 for the
    /// final save after clearing.
    /// </summary>
    public void PersistNetwork(ZCommunityNetwork n, int customFields) 
    { 
      NZDummyCommunity_PersistNetwork(n._obj, customFields);
    }
     
    public void ClearRoster(ZCommunityNetwork n) 
    { 
      NZDummyCommunity_ClearRoster(n._obj);
    }
    
    /// <summary>
    /// Each count method reads a live native object count straight from native code; ZMemoryTests
    /// compares these with zero after forced collections.
    /// </summary>
    public int NetworkInstanceCount()
    {
      return NZDummyCommunity_NetworkInstanceCount();
    }

    public int ConnectionInstanceCount()
    {
      return NZDummyCommunity_ConnectionInstanceCount();
    }

    public int RosterInstanceCount()
    {
      return NZDummyCommunity_RosterInstanceCount();
    }

    public int GroupInstanceCount()
    {
      return NZDummyCommunity_GroupInstanceCount();
    }

    public int BuddyInstanceCount()
    {
      return NZDummyCommunity_BuddyInstanceCount();
    }
  }
}

namespace ZAP.Community
{
  /// <summary>
  /// Checks the lifetime rules between native community objects and their managed wrappers.
  /// </summary>
  [ZAP.Tests.TestFixture]
  public class ZMemoryTests
  {
    /// <summary>
    /// Shared by both tests. Each test creates and deletes a network under this same name and
    /// protocol, so each one must delete its network before the other runs.
    /// </summary>
    static readonly ZAP.Core.ZString sNetworkName = ZAP.Core.ZString.Create(
        "MemoryTestNetwork"
      );
    static readonly ZAP.Core.ZString sProtocol = ZAP.Core.ZString.Create(
        "dummy"
      );
    static readonly ZAP.Core.ZString sDummyGroup = ZAP.Core.ZString.Create(
        "dummies"
      );
    static readonly ZAP.Core.ZString sDummyBuddyId = ZAP.Core.ZString.Create(
        "dummy-01"
      );

    static readonly ZAP.Core.ZString sDummyBuddyFirst = ZAP.Core.ZString.Create(
        "Du"
      );
    static readonly ZAP.Core.ZString sDummyBuddyLast = ZAP.Core.ZString.Create(
        "Mmy"
      );

    static readonly ZAP.Core.ZString sSampleMessage = ZAP.Core.ZString.Create(
        "Hi!"
      );

    /// <summary>
    /// The network is deleted first and the remaining wrappers are then released one at a time. At
    /// each step the test checks that native objects outlive the network while a connection or
    /// roster wrapper still refers to them.
    /// </summary>
    [ZAP.Tests.Test]
    public void TestInverseDeletion()
    {
      // we know only that memory tracking works on WIN32
      if(!ZAP.Device.ZDevice.Device.Platform.Equals((ZAP.Core.ZString)"win32")) { return; }

      ZCommunityNetwork network = ZCommunity.Instance.CreateNetwork(sNetworkName, sProtocol, false);
      ZCommunityConnection connection = network.Connection;
      ZRoster roster = network.Roster;

      ZDummyCommunity.Instance.DiscoverBuddy(
          network.Connection, 
          sDummyBuddyId, 
          true, 
          sDummyGroup, 
          sDummyBuddyFirst, 
          sDummyBuddyLast, 
          null, 
          null
        );

      ZCommunity.Instance.DeleteNetwork(network);
      network = null;
      // A full collection followed by waiting for pending finalizers lets wrapper finalizers run
      // before the counts are read.
      System.GC.Collect(System.GC.MaxGeneration);
      System.GC.WaitForPendingFinalizers();
      ZAP.Tests.Assert.IsTrue(ZDummyCommunity.Instance.NetworkInstanceCount() == 0);
      // ensure the connection is still instantiated
      ZAP.Tests.Assert.IsTrue(
          ZDummyCommunity.Instance.ConnectionInstanceCount() > 0
        );
      // ensure the roster is still instantiated
      ZAP.Tests.Assert.IsTrue(
          ZDummyCommunity.Instance.RosterInstanceCount() > 0
        );
      // ensure the group is still instantiated
      ZAP.Tests.Assert.IsTrue(
          ZDummyCommunity.Instance.GroupInstanceCount() > 0
        );
      // ensure the buddy is still instantiated
      ZAP.Tests.Assert.IsTrue(
          ZDummyCommunity.Instance.BuddyInstanceCount() > 0
        );

      roster = null;
      // Nothing is expected to be released here, because the connection wrapper is still
      // referenced, so every count must remain positive.
      System.GC.Collect(System.GC.MaxGeneration);
      ZAP.Tests.Assert.IsTrue(
          ZDummyCommunity.Instance.ConnectionInstanceCount() > 0
        );
      ZAP.Tests.Assert.IsTrue(
          ZDummyCommunity.Instance.RosterInstanceCount() > 0
        );
      ZAP.Tests.Assert.IsTrue(
          ZDummyCommunity.Instance.GroupInstanceCount() > 0
        );
      ZAP.Tests.Assert.IsTrue(
          ZDummyCommunity.Instance.BuddyInstanceCount() > 0
        );

      // The roster is fetched again through the connection before the connection is dropped. The
      // connection count must then reach zero, while the roster, group and buddy counts stay
      // positive through that roster reference.
      roster = connection.Roster;
      connection = null;
      System.GC.Collect(System.GC.MaxGeneration);
      System.GC.WaitForPendingFinalizers();
      ZAP.Tests.Assert.IsTrue(
          ZDummyCommunity.Instance.ConnectionInstanceCount() == 0
        );
      ZAP.Tests.Assert.IsTrue(
          ZDummyCommunity.Instance.RosterInstanceCount() > 0
        );
      ZAP.Tests.Assert.IsTrue(
          ZDummyCommunity.Instance.GroupInstanceCount() > 0
        );
      ZAP.Tests.Assert.IsTrue(
          ZDummyCommunity.Instance.BuddyInstanceCount() > 0
        );

      // With no wrapper left, the roster must be released, and the group and buddy counts must
      // fall to zero along with it.
      roster = null;
      System.GC.Collect(System.GC.MaxGeneration);
      System.GC.WaitForPendingFinalizers();
      ZAP.Tests.Assert.IsTrue(ZDummyCommunity.Instance.RosterInstanceCount() == 0);
      ZAP.Tests.Assert.IsTrue(ZDummyCommunity.Instance.GroupInstanceCount() == 0);
      ZAP.Tests.Assert.IsTrue(ZDummyCommunity.Instance.BuddyInstanceCount() == 0);
    }

    /// <summary>
    /// The network is deleted while a buddy wrapper is still held, and the test checks that the
    /// network and connection are gone. It then sends a text message through a buddy whose
    /// connection no longer exists, and finally checks that the roster, group and buddy are
    /// released once the remaining wrappers are dropped.
    /// </summary>
    [ZAP.Tests.Test]
    public void TestDeadConnection()
    {
      // we know only that memory tracking works on WIN32
      if(!ZAP.Device.ZDevice.Device.Platform.Equals((ZAP.Core.ZString)"win32")) { return; }
      
      ZCommunityNetwork network = ZCommunity.Instance.CreateNetwork(sNetworkName, sProtocol, false);
      ZRoster roster = network.Roster;
      ZDummyCommunity.Instance.DiscoverBuddy(
          network.Connection, 
          sDummyBuddyId, 
          true, 
          sDummyGroup, 
          sDummyBuddyFirst, 
          sDummyBuddyLast, 
          null, 
          null
        );
      // Takes the first entry of the whole-roster list in the All category, so this depends on
      // DiscoverBuddy above having added at least one buddy.
      ZBuddy buddy = (ZBuddy)roster.AllBuddies.GetBuddies(ZBuddyCategory.All)[0];
      ZCommunity.Instance.DeleteNetwork(network);
      network = null;
      System.GC.Collect(System.GC.MaxGeneration);
      System.GC.WaitForPendingFinalizers();
      
      ZAP.Tests.Assert.IsTrue(
          ZDummyCommunity.Instance.NetworkInstanceCount() == 0,
          "NetworkInstanceCount not zero"
        );
      ZAP.Tests.Assert.IsTrue(
          ZDummyCommunity.Instance.ConnectionInstanceCount() == 0,
          "ConnectionInstanceCount not zero"
        );

      // Sent after the connection count was asserted to be zero; an exception here fails the test.
      buddy.SendTextMessage(sSampleMessage);
      buddy = null;
      roster = null;

      System.GC.Collect(System.GC.MaxGeneration);
      System.GC.WaitForPendingFinalizers();
      ZAP.Tests.Assert.IsTrue(
          ZDummyCommunity.Instance.RosterInstanceCount() == 0,
          "RosterInstanceCount not zero"
        );
      ZAP.Tests.Assert.IsTrue(
          ZDummyCommunity.Instance.GroupInstanceCount() == 0,
          "GroupInstanceCount not zero"
        );
      ZAP.Tests.Assert.IsTrue(
          ZDummyCommunity.Instance.BuddyInstanceCount() == 0,
          "BuddyInstanceCount not zero"
        );
    }
    
  }
}

namespace ZAP.Community
{
  [ZAP.Tests.TestFixture]
  public class ZRosterTests
  {
    static ZAP.Core.ZString sDummy = ZAP.Core.ZString.Create("dummy");
    static ZAP.Core.ZString sNetworkName = ZAP.Core.ZString.Create("UnitTest");
    /// <summary>
    /// SaveAndLoad() removes this URI first, so each run starts without the file.
    /// </summary>
    static ZAP.Core.ZString sDummyCacheFile = ZAP.Core.ZString.Create("zsm:/state/Community_UnitTest.db");

    static ZAP.Core.ZDebugString rosterProfiler = new ZAP.Core.ZDebugString(ZAP.Core.ZString.Create("RosterProfiler"));

    [ZAP.Tests.Test]
    public void SaveAndLoad()
    {
      ZAP.Core.ZUri.Remove(sDummyCacheFile);

      // One buddy, one custom field and one group.
      SaveAndLoad(1, 1, 1);
    }
    
    public void SaveAndLoad(int buddies, int customFields, int groups)
    {
      ZCommunityNetwork network = ZCommunity.Instance.CreateNetwork(
          sNetworkName, 
          sDummy, 
          true
        );
      ZCommunityConnection connection = network.Connection;
      
      ZAP.Core.ZString prevGroup = null;
            
      // This is integer division, and groups must be nonzero. For example, 10 buddies in 3 groups
      // gives 3 per group: i=0..2 go to Group 0, 3..5 to Group 1, 6..8 to Group 2, and i=9 starts
      // Group 3. With fewer buddies than groups the result is 0, and the modulo below throws
      // DivideByZeroException.
      int buddiesPerGroup = buddies / groups;
      for(int i = 0; i < buddies; i++)
      {
        // A new group name is formatted each time i reaches a multiple of buddiesPerGroup;
        // prevGroup then carries that name to the following buddies.
        if(i % buddiesPerGroup == 0) 
        {
          prevGroup = ZAP.Core.ZString.Format("Group {0}", i / buddiesPerGroup);
        }
          
        ZAP.Core.ZString id = ZAP.Core.ZString.Format("Buddy {0}", i);
        bool online = false;
        ZAP.Core.ZString last = ZAP.Core.ZString.Format("LastName {0}", i);
        ZAP.Core.ZString image = ZAP.Core.ZString.Format(
            "http://images.example/community/buddies/sample/dummypicture{0}.png", 
            i
          );
        // id is passed both as the buddy id and as the first-name argument, and every buddy is
        // added offline.
        ZDummyCommunity.Instance.DiscoverBuddy(
            connection, id, online, prevGroup,
            id, last, image,
            null
          );
      }

      // Each native call is timed with DateTime.Now, and GetTime reduces each timestamp to
      // milliseconds within the hour.
      DateTime T0 = DateTime.Now;
      ZDummyCommunity.Instance.PersistNetwork(network, customFields);
      DateTime T1 = DateTime.Now;
      long savedTime = GetTime(T1) - GetTime(T0);

      // The network is deleted and recreated under the same name and protocol, so LoadNetwork runs
      // against a newly created network.
      ZCommunity.Instance.DeleteNetwork(network);
      network = ZCommunity.Instance.CreateNetwork(sNetworkName, sDummy, true);
      
      T0 = DateTime.Now;
      ZDummyCommunity.Instance.LoadNetwork(network);
      T1 = DateTime.Now;
      long loadedTime = GetTime(T1) - GetTime(T0);
      // After deletion, the wrapper still held in network is passed to ClearRoster and then to
      // PersistNetwork with zero custom fields.
      ZCommunity.Instance.DeleteNetwork(network);
      ZDummyCommunity.Instance.ClearRoster(network);
      ZDummyCommunity.Instance.PersistNetwork(network, 0);
    }

    /// <summary>
    /// Returns milliseconds since the start of the current hour. For example, 12:34:56.789 gives
    /// 789 + 56*1000 + 34*60000 = 2,096,789. Hours are ignored, so a difference taken across an
    /// hour boundary comes out negative.
    /// </summary>
    long GetTime(DateTime t)
    {
      return t.Millisecond + (t.Second * 1000) + (t.Minute * 60 * 1000);
    }
  }
}
