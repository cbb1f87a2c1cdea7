/*
 * Managed event and data types built over native objects. The event classes read their values from
 * named native fields once, in the constructor, and then call Dispose, so the readonly members
 * carry the data from then on. ZCategory instead reads its named fields on every property access.
 * Its list queries go to native entry points, and any returned pointer is inflated into an
 * IZDataList. The natives that take a ref parameter start from IntPtr.Zero and receive the list
 * pointer through that reference. The locked and subscribed queries return the pointer directly.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

using ZAP.Core;

namespace ZAP.MediaProvider
{
    public class ZMediaProviderEvent : ZEvent
    {
		/// <summary>
		/// Adds no members; it only gives the provider's events a common base type under ZEvent.
		/// </summary>
		public ZMediaProviderEvent(IntPtr obj) : base(obj)
		{
		}
	}
	
	public class ZTuneStatusEvent : ZMediaProviderEvent {
		
		public ZTuneStatusEvent(IntPtr obj) : base(obj) {
			// The raw integer fields are cast straight to the enum types, so the numbers must line
			// up with those enums' values.
			this.Status = (SPTuneStatus)base.GetIntField(statusField);
			this.ErrorCode = (ZResultCode)base.GetIntField(errorCodeField);
			// Both reads happen before Dispose, so the values are already held in the readonly
			// fields when it runs.
			this.Dispose();
		}
		
		public readonly SPTuneStatus Status;
		public readonly ZResultCode ErrorCode;
		
		/// <summary>
		/// Field-name keys are built once per type and shared by all instances.
		/// </summary>
		private static readonly ZString statusField = (ZString) "status";
		private static readonly ZString errorCodeField = (ZString) "errorCode";
	}
	
	public class ZSignalStrengthChangedEvent : ZMediaProviderEvent {
		
		public ZSignalStrengthChangedEvent(IntPtr obj) : base(obj) {
			// Same pattern as ZTuneStatusEvent: copy the one field, then Dispose.
			this.SignalValue = (int) base.GetIntField(signalValueField);
			this.Dispose();
		}
		
		public readonly int SignalValue;
		
		private static readonly ZString signalValueField = (ZString) "signalValue";
	}

	public class ZCategory : ZDataItem {
		public ZCategory(IntPtr obj) : base(obj) {
		}
	
	    [DllImport("__Internal", CharSet=CharSet.Ansi, EntryPoint="NZCategory_Children")]
	    private static extern void NZCategory_Children(IntPtr nzObj, int includeHidden, int minPreferred, ref IntPtr proxy);
	
	    [DllImport("__Internal", CharSet=CharSet.Ansi, EntryPoint="NZCategory_ChildCount")]
	    private static extern int NZCategory_ChildCount(IntPtr nzObj, int includeHidden, int minPreferred);
	
	    [DllImport("__Internal", CharSet=CharSet.Ansi, EntryPoint="NZCategory_Channels")]
	    private static extern void NZCategory_Channels(IntPtr nzObj, int includeHidden, int minPreferred, ref IntPtr proxy);
	
	    [DllImport("__Internal", CharSet=CharSet.Ansi, EntryPoint="NZCategory_ChannelCount")]
	    private static extern int NZCategory_ChannelCount(IntPtr nzObj, int includeHidden, int minPreferred);
	
	    [DllImport("__Internal", CharSet=CharSet.Ansi, EntryPoint="NZCategory_LockedChannels")]
	    private static extern IntPtr NZCategory_LockedChannels(IntPtr nzObj);

	    [DllImport("__Internal", CharSet=CharSet.Ansi, EntryPoint="NZCategory_LockedChannelCount")]
	    private static extern int NZCategory_LockedChannelCount(IntPtr nzObj);

	    [DllImport("__Internal", CharSet=CharSet.Ansi, EntryPoint="NZCategory_SubscribedChannels")]
	    private static extern IntPtr NZCategory_SubscribedChannels(IntPtr nzObj);

	    [DllImport("__Internal", CharSet=CharSet.Ansi, EntryPoint="NZCategory_SubscribedChannelCount")]
	    private static extern int NZCategory_SubscribedChannelCount(IntPtr nzObj);

		/// <summary>
		/// Names of the native fields behind the properties below; each property passes one of
		/// these keys to the field getter or setter.
		/// </summary>
		private static readonly ZString kZCategory_ID = (ZString) "ID";
		private static readonly ZString kZCategory_ShortName = (ZString) "ShortName";
		private static readonly ZString kZCategory_LongName = (ZString) "LongName";
		private static readonly ZString kZCategory_Description = (ZString) "Description";
		private static readonly ZString kZCategory_EmptyText = (ZString) "EmptyText";
		private static readonly ZString kZCategory_Number = (ZString) "Number";
		private static readonly ZString kZCategory_SmallLogoURI = (ZString) "SmallLogoURI";
		private static readonly ZString kZCategory_LargeLogoURI = (ZString) "LargeLogoURI";
		private static readonly ZString kZCategory_WallpaperURI = (ZString) "WallpaperURI";
		private static readonly ZString kZCategory_AnnouncementURI = (ZString) "AnnouncementURI";
		private static readonly ZString kZCategory_Actionable = (ZString) "Actionable";
		private static readonly ZString kZCategory_Hidden = (ZString) "Hidden";
		private static readonly ZString kZCategory_Preferred = (ZString) "Preferred";
		private static readonly ZString kZCategory_Locked = (ZString) "Locked";
		private static readonly ZString kZCategory_MediaProvider = (ZString) "MediaProvider";

	    /// <summary>
	    /// Reflection lookup of the constructor matching ZObject.flagsInternal and
	    /// ZObject.signatureIntPtr. GetConstructor yields null if no constructor matches.
	    /// </summary>
	    public static readonly ConstructorInfo CtorInfo = typeof(ZCategory).GetConstructor(ZObject.flagsInternal, null, ZObject.signatureIntPtr, null);
		
		public ZString ID { get { return GetStringField(kZCategory_ID); } }
		public ZString ShortName { get { return GetStringField(kZCategory_ShortName); } }
		public ZString LongName { get { return GetStringField(kZCategory_LongName); } }
		public ZString Description { get { return GetStringField(kZCategory_Description); } }
		public ZString EmptyText { get { return GetStringField(kZCategory_EmptyText); } }
		public int Number { get { return GetIntField(kZCategory_Number); } }
		public ZString SmallLogoURI { get { return GetStringField(kZCategory_SmallLogoURI); } }
		public ZString LargeLogoURI { get { return GetStringField(kZCategory_LargeLogoURI); } }
		public ZString WallpaperURI { get { return GetStringField(kZCategory_WallpaperURI); } }
		public ZString AnnouncementURI { get { return GetStringField(kZCategory_AnnouncementURI); } }
		/// <summary>
		/// Boolean fields are held as integers. Any nonzero value reads as true, and the setters
		/// write 1 or 0.
		/// </summary>
		public bool Actionable { get { return GetIntField(kZCategory_Actionable) != 0; } }
		public bool Hidden { get { return GetIntField(kZCategory_Hidden) != 0; } 
			set { SetIntField(kZCategory_Hidden, value ? 1 : 0);
		}}
		/// <summary>
		/// Preferred is read and written as a raw integer, with no range check here.
		/// </summary>
		public int Preferred { get { return GetIntField(kZCategory_Preferred); }
			set { SetIntField(kZCategory_Preferred, value);
		}}
		public bool Locked { get { return GetIntField(kZCategory_Locked) != 0; } 
			set { SetIntField(kZCategory_Locked, value ? 1 : 0);
		}}
		/// <summary>
		/// Read as a ZObject field and then cast, so a field holding another type would throw
		/// InvalidCastException.
		/// </summary>
		public ZMediaProvider MediaProvider { get { return (ZMediaProvider)GetZObjectField(kZCategory_MediaProvider); } }

		public int ChildCount(bool includeHidden, int minPreferred)
		{
			return NZCategory_ChildCount(_obj, includeHidden?1:0, minPreferred);
		}

		/// <summary>
		/// Defaults to leaving hidden children out and a minPreferred of 0; the one-argument
		/// overload also uses 0.
		/// </summary>
		public IZDataList Children()
		{
			return Children(false, 0);
		}
		
		public IZDataList Children(bool includeHidden)
		{
			return Children(includeHidden, 0);
		}

		public IZDataList Children(bool includeHidden, int minPreferred)
		{
	        // The native call writes the list pointer into proxy. Starting at IntPtr.Zero means
	        // Inflate is given zero if nothing is written.
	        IntPtr proxy = IntPtr.Zero;
	        NZCategory_Children(_obj, includeHidden?1:0, minPreferred, ref proxy);
	        return (IZDataList) ZObject.Inflate(proxy);
		}
		
		public int ChannelCount(bool includeHidden, int minPreferred)
		{
	        return NZCategory_ChannelCount(_obj, includeHidden?1:0, minPreferred);
		}

		public IZDataList Channels()
		{
			return Channels(false, 0);
		}
		
		public IZDataList Channels(bool includeHidden)
		{
			return Channels(includeHidden, 0);
		}

		public IZDataList Channels(bool includeHidden, int minPreferred)
		{
	        IntPtr proxy = IntPtr.Zero;
	        NZCategory_Channels(_obj, includeHidden?1:0, minPreferred, ref proxy);
	        return (IZDataList) ZObject.Inflate(proxy);
		}
		
		/// <summary>
		/// Unlike Channels, this native returns the pointer directly and takes no hidden or
		/// preference filters.
		/// </summary>
		public IZDataList LockedChannels()
		{
	        IntPtr proxy = NZCategory_LockedChannels(_obj);
	        return (IZDataList) ZObject.Inflate(proxy);
		}
		
		public int LockedChannelCount()
		{
	        return NZCategory_LockedChannelCount(_obj);
		}
		
		public IZDataList SubscribedChannels()
		{
	        IntPtr proxy = NZCategory_SubscribedChannels(_obj);
	        return (IZDataList) ZObject.Inflate(proxy);
		}

		public int SubscribedChannelCount()
		{
	        return NZCategory_SubscribedChannelCount(_obj);
		}

		/// <summary>
		/// Prefers LongName when it is non-null and non-empty. For example, an empty LongName falls
		/// back to ShortName.
		/// </summary>
		public override string ToString()
		{
			if (this.LongName != null && this.LongName.Length > 0)
			{
				return this.LongName.ToString();
			}
			
			return this.ShortName.ToString();
		}
	}
}
