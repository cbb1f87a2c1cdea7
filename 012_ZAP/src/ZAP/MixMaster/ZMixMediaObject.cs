/*
 * Wraps a native MixMaster media object. It can be created for a named implementation and filled
 * from a track XML node; it can also be looked up by track id, local URI or media license id.
 * Further calls import from another media object, add, promote, or produce a local URI. Lookups
 * turn the returned native handle into a managed object through Inflate. The Update overrides
 * swallow a ZException with code MEDIA_DELETED and rethrow any other. Add throws a
 * ZMixMasterException on failure, while Promote, Import and Parse return the result code to the
 * caller.
 */
using System;
using System.Runtime.InteropServices;
using ZAP.Core;
using ZAP.MixMaster;
using ZAP.MediaUtils;

namespace ZAP.MixMaster
{
	public class ZMixMediaObject : ZMediaObject
	{
		public ZMixMediaObject (IntPtr obj) : base(obj)
		{
		}

		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		private static extern IntPtr NZMixMasterObject_Create(IntPtr implName);

		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		private static extern ZResultCode NZMixMasterObject_ParseXML(IntPtr nzMixMasterObject, IntPtr xmlNode, IntPtr albumArt);
		
		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		private static extern ZResultCode NZMixMasterObject_Import(IntPtr nzMixMasterObject, IntPtr nzMediaObject, IntPtr filename);
		
		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		private static extern IntPtr NZMixMasterObject_GenerateLocalURI(IntPtr nzMixMasterObject);
		
		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		private static extern IntPtr NZMixMasterObject_Lookup(IntPtr trackId);
		
		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		private static extern IntPtr NZMixMasterObject_LookupByURI(IntPtr localURI);

		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		private static extern IntPtr NZMixMasterObject_LookupByMediaLicenseID(IntPtr mediaLicenseID);
		
		// UI should use the equivalent on a ZMixListItem (which will call promote).
		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		private static extern ZResultCode NZMixMasterObject_Add(IntPtr nzMixMasterObject);
		
		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		private static extern ZResultCode NZMixMasterObject_Promote(IntPtr nzMixMasterObject);
		
		// used by clients to indicate that this was a direct request from MixMaster
		public static readonly ZString userRequestedMixMaster = "mixmaster";
		
		// used by zmAPI to indicate that this mix list was generated automatically
		public static readonly ZString automaticMixMaster = "mixlist";
		
		/////////////////////////////////////////////////////////////////////////
		// ctor info
		public static readonly System.Reflection.ConstructorInfo CtorInfo = typeof(ZMixMediaObject).GetConstructor(ZObject.flagsInternal, null, ZObject.signatureIntPtr, null);

		/// <summary>
		/// implementation must not be null, because its handle is passed without a check.
		/// </summary>
		public ZMixMediaObject(ZString implementation) : base(NZMixMasterObject_Create(implementation._obj))
		{
		}
		
		
		/////////////////////////////////////////////////////////////////////////
		// Fields
		
		protected static readonly ZString NumLicenseAttemptsField = "NumLicenseAttempts";
		
		/// <summary>
		/// Reads and writes the "NumLicenseAttempts" integer field directly on the native object.
		/// </summary>
		public int NumLicenseAttempts
		{
			get { return GetIntField(NumLicenseAttemptsField); }
			set { SetIntField(NumLicenseAttemptsField, value); }
		}
		
		
		/////////////////////////////////////////////////////////////////////////
		// methods
		
		static internal ZMixMediaObject CreateFromXML(ZXMLNode track, ZString implementation, ZString albumArtUri)
		{
			// The object is created before parsing. Any parse result other than OK makes the
			// method return null instead of throwing, so callers must check for null.
			ZMixMediaObject obj = new ZMixMediaObject(implementation);
			ZResultCode result = obj.Parse(track, albumArtUri);
			if (result != ZResultCode.OK)
			{
				obj = null;
			}
			
			return obj;
		}

		/// <summary>
		/// Unlike Promote, a failure here throws ZMixMasterException with the native code.
		/// </summary>
		public void Add()
		{
			ZResultCode result = NZMixMasterObject_Add(_obj) ;
			if (result != ZResultCode.OK)
			{
				throw new ZMixMasterException(result, "Error Adding media object");
			}
		}
		
		
		/// <summary>
		/// A MEDIA_DELETED failure is logged and treated as nothing left to update. Any other
		/// ZException is logged and then rethrown with throw, which keeps its original stack.
		/// </summary>
		public override void Update()
		{
			try
			{
				base.Update();
			} 
			catch (ZException e)
			{
				ZMixMaster.DebugInstance.Write("Error {0}", e);
				if (e.ResultCode != ZResultCode.MEDIA_DELETED)
				{
					throw;
				}
			}
		}
		
		/// <summary>
		/// Same handling as Update(), applied to a single field.
		/// </summary>
		public override void Update(ZString field)
		{
			try
			{
				base.Update(field);
			} 
			catch (ZException e)
			{
				ZMixMaster.DebugInstance.Write("Error {0}", e);
				if (e.ResultCode != ZResultCode.MEDIA_DELETED)
				{
					throw;
				}
			}
		}
		
		
		/// <summary>
		/// Returns the native code without throwing, so the caller must check it.
		/// </summary>
		public ZResultCode Promote() 
		{
			ZResultCode result = NZMixMasterObject_Promote(_obj);
			return result;
		}
		
		/// <summary>
		/// filename is optional and goes as IntPtr.Zero when null. mediaObject must not be null
		/// because its handle is read directly.
		/// </summary>
		internal ZResultCode Import(ZMediaObject mediaObject, ZString filename)
		{
			IntPtr pFilename = IntPtr.Zero;
			if (filename != null)
			{
				pFilename = filename._obj;
			}
			ZResultCode result = NZMixMasterObject_Import(_obj, mediaObject._obj, pFilename);
			return result;
		}
		
		/// <summary>
		/// albumArtUri is optional and goes as IntPtr.Zero when null. track must not be null.
		/// </summary>
		private ZResultCode Parse(ZXMLNode track, ZString albumArtUri)
		{
			IntPtr pAlbumArtUri = IntPtr.Zero;
			if (albumArtUri != null)
			{
				pAlbumArtUri = albumArtUri._obj;
			}
			ZResultCode result = NZMixMasterObject_ParseXML(_obj, track._obj, pAlbumArtUri);
			return result;
		}
		
		
		/// <summary>
		/// trackId must not be null. Unlike the two lookups below, this one has no null guard.
		/// </summary>
		internal static ZMixMediaObject Lookup(ZString trackId)
		{
			return (ZMixMediaObject)Inflate(NZMixMasterObject_Lookup(trackId._obj));
		}
		
		/// <summary>
		/// A null id returns null without calling into native code.
		/// </summary>
		internal static ZMixMediaObject LookupByMediaLicenseID(ZString mediaLicenseID)
		{
			if (mediaLicenseID == null)
			{
				return null;
			}
			return (ZMixMediaObject)Inflate(NZMixMasterObject_LookupByMediaLicenseID(mediaLicenseID._obj));
		}

		/// <summary>
		/// A null URI returns null without calling into native code.
		/// </summary>
		internal static ZMixMediaObject LookupByURI(ZString localUrl)
		{
			if (localUrl == null)
			{
				return null;
			}
			return (ZMixMediaObject)Inflate(NZMixMasterObject_LookupByURI(localUrl._obj));
		}
		
		/// <summary>
		/// Turns the native string handle into a ZString through Inflate.
		/// </summary>
		internal ZString GenerateLocalURI()
		{
			return (ZString)Inflate(NZMixMasterObject_GenerateLocalURI(_obj));
		}
		
	}
}
