using System;
using System.Runtime.InteropServices;
using System.Reflection;

using ZAP;
using ZAP.Core;

namespace ZAP.MediaUtils
{
	#region ZMediaObject
	/// <summary>
	/// Represents a basic media object, can be a track, album, aspect or comprehension.
	/// </summary>
	public class ZMediaObject : ZDataItem
	{
		#region Constructor

		/// <summary>
		/// Create a ZMediaObject.
		/// </summary>
		public ZMediaObject(IntPtr obj) : base(obj) {}

		#endregion

		#region Public/private members

		// Native instance functions
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private extern static ZResultCode NZMediaObject_Delete(IntPtr nzObj);

		/// <summary>
		/// A null field pointer asks the native side to update the whole object, and the
		/// one-argument Update passes a field to limit the merge to that field.
		/// </summary>
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private extern static ZResultCode NZMediaObject_Update(IntPtr nzObj, IntPtr field);

		/// <summary>
		/// A nonzero return means the field held an object and result now carries a reference the
		/// caller owns, so it must be wrapped or released.
		/// </summary>
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private extern static byte NZObject_GetNZObjectField(IntPtr nzObj, IntPtr field, out IntPtr result);

		/// <summary>
		/// Releases one native reference; the MetaData getter calls it when the returned object is
		/// already wrapped, so a reference is not taken twice.
		/// </summary>
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private extern static byte NZObject_Deref(IntPtr nzObj);

		/// <summary>
		/// Returns a result code; ENOENT is treated by Preload as a non-error.
		/// </summary>
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private extern static ZResultCode NZMediaObject_Preload(IntPtr nzObj);

		/// <summary>
		/// Make a persistent copy of this ZMediaObject.
		/// </summary>
		/// <param name="nzPersistedMediaObject">Where to deposit a ZMediaObject
		/// which holds a persistent copy of a temporary ZMediaObject.</param>
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private extern static ZResultCode NZMediaObject_Persist(IntPtr nzObj, out IntPtr nzPersistedMediaObject);

		/// <summary>
		/// Looked up by reflection with the internal binding flags and the single IntPtr signature,
		/// so the IntPtr constructor must keep that shape or this stays null.
		/// </summary>
		public static readonly ConstructorInfo CtorInfo = typeof(ZMediaObject).GetConstructor(flagsInternal, (Binder)null, signatureIntPtr, (ParameterModifier[])null);

		/// <summary>Set/Get whether this object has been deleted by the user. The
		/// signal must be re-emitted by the object.</summary>
		public static readonly ZString DeletedField = "deleted";

		/// <summary>Set/Get meta data to the object. The meta data is a database for 
		/// this object.  Container objects (ZMediaLists) share thier meta data with
		/// all their child objects.<para> 
		/// A list exposes it's metadata as a unique object from the child objcets it
		/// contains.</para></summary>
		protected static readonly ZString MetaDataField = "metaData";

		/// <summary>Set/Get if this object IS a collection. A collection is a series
		/// of objects which are containers to other objects.</summary>
		public static readonly ZString IsCollectionField = "isCollection";

		/// <summary>Set/Get the list which the object is contained in. The media object
		/// can be contained within this list, or within another list which is then
		/// contained within this list.</summary>
		public static readonly ZString ListField = "list";

		/// <summary>Set/Get the mime type of the media. This would be the mime type of
		/// the media contained with the ZMediaObject or the Url which the ZMediaObject points
		/// to.</summary>
		public static readonly ZString MimeTypeField = "mimeType";

		/// <summary>Set/Get the duration of the media in seconds. This would be the 
		/// duration of the media contained with the ZMediaObject or the Url which the 
		/// ZMediaObject points to.</summary>
		public static readonly ZString DurationField = "duration";

		/// <summary>Set/Get whether the duration value given was assumed, i.e. computed
		/// rather than actually read.</summary>
		public static readonly ZString DurationLostField = "durationLost";

		/// <summary>Set/Get the bitRate in bits per second of the audio segment of the
		/// media.</summary>
		public static readonly ZString AudioBitrateField = "audioBitrate";

		/// <summary>Set/Get the expected duration in seconds of a partially downloaded 
		/// media. This value is used in conjunction with the expectedsize property only 
		/// when the media file is only partially uploaded as a ZMediaObject media.
		/// </summary>
		public static readonly ZString ExpectedDurationField = "expectedDuration";

		/// <summary>Set/Get the size of the object in bytes. This would be the size of 
		/// the media contained in the media object.</summary>
		public static readonly ZString SizeField = "size";

		/// <summary>Set/Get the expected size in bytes of a partially downloaded  
		/// media.  This value is used in conjunction with the expectedduration property 
		/// only when the media file is only partially uploaded as a ZMediaObject media 
		/// and contained in a ZMediaObject.</summary>
		public static readonly ZString ExpectedSizeField = "expectedSize";

		/// <summary>Set/Get the date on which the object was created.</summary>
		public static readonly ZString AddedField = "added";

		/// <summary>Set/Get the date on which the object was last played.</summary>
		public static readonly ZString PlayedField = "played";

		/// <summary>Get whether the object is locked from programattic updating.</summary>
		public static readonly ZString LockedField = "locked";

		/// <summary>Set/Get the last position in milliseconds at which the object's 
		/// contained media was stopped at, for resume at a later time.  This uses the 
		/// same property, bookmark, that ZMediaList uses with item objects.</summary>
		public static readonly ZString BookmarkField = "bookmark";

		/// <summary>Set/Get the play count for the object's contained media. Incremented 
		/// each time the object retrieves the media via open. Extreme cases that will 
		/// give inaccurate results are if the device is very slow that can cause a medium 
		/// song to play an extra time, and a user who skips a song within the first
		/// few moments after the song being played will cause a future skip count.</summary>
		public static readonly ZString PlayCountField = "playCount";

		/// <summary>Set/Get the skip count for the object's contained media. Incremented 
		/// if a user plays another object within X seconds (currently defined  as 10 
		/// seconds)after this object was requested to play.  A user who pressed a skip 
		/// button but you wish to differanciate the skip action, send a message to your 
		/// plugin to prevent play.</summary>
		public static readonly ZString SkipCountField = "skipCount";

		/// <summary>Set/Get the URL linkage to the object's contained media.</summary>
		public static readonly ZString URIField = "uri";

		/// <summary>Get the name of the plugin that created the media object.</summary>
		public static readonly ZString ImplementationNameField = "implementationName";

		/// <summary>Get an implementaiton defined ID</summary>
		public static readonly ZString LibraryIDField = "libraryID";

		/// <summary>Get the date on which this media was broadcasted.</summary>
		public static readonly ZString BroadcastField = "broadcast";

		/// <summary>Get the URL to a service which provides the media.  This is used to
		/// show backlinks for content from online services.</summary>
		public static readonly ZString ServiceURIField = "serviceURI";

		/// <summary>Set/Get whether the media is opened for write.</summary>
		public static readonly ZString IsOpenForWriteField = "isOpenForWrite";

		/// <summary>Set/Get whether the media object is persistent.</summary>
		public static readonly ZString IsPersistentField = "isPersistent";

		/// <summary>Set/Get whether the media object is recordable.</summary>
		public static readonly ZString IsRecordableField = "isRecordable";

		/// <summary>Set/Get permissions. Use to determine what operations can be done
		/// on the media object.</summary>
		public static readonly ZString PermissionsField = "permissions";

		/// <summary>Set/Get properties. Use to determine what special properties the 
		/// media object has.</summary>
		public static readonly ZString PropertiesField = "properties";

		/// <summary>Set/Get time desired to preload a media.</summary>
		public static readonly ZString PreloadField = "preload";

		/// <summary>Set/Get whether the object has been deleted by the user. The signal 
		/// must be re-emitted by the object.</summary>
		/// <module>media</module>
		public virtual bool Deleted
		{
			get
			{
				// The native field is an integer; any nonzero value reads as true.
				return (GetIntField(ZMediaObject.DeletedField) != 0);
			}
			set
			{
				// Booleans are stored as 1 or 0 in the integer field.
				SetIntField(ZMediaObject.DeletedField, value ? 1 : 0);
			}
		}

		/// <summary>
		/// Holds the wrapper last handed out so repeated reads return the same managed object while
		/// the native pointer is unchanged.
		/// </summary>
		private ZMetaData cachedMetaData;

		/// <summary>Set/Get meta data to the object. The meta data is a database for 
		/// this object.  Container objects (ZMediaLists) share thier meta data with
		/// all their child objects.<para> 
		/// A list exposes it's metadata as a unique object from the child objcets it
		/// contains.</para></summary>
		/// <remarks>
		/// Much of this code has been copied from ZObject.GetZObjectField(). We have to
		/// do it ourselves, because we need to check if we already have a managed wrapper
		/// object. If we do, we don't want to generate another one.
		/// </remarks>
		/// <module>media</module>
		public virtual ZMetaData MetaData
		{
			get
			{
				IntPtr result;
				byte resultCode;

				// The assignment inside the condition keeps the native return code; only a nonzero
				// code means result is valid.
				if ((resultCode = NZObject_GetNZObjectField(_obj, MetaDataField._obj, out result)) != 0)
				{
					// A new wrapper is built only when there is none yet or the native object
					// changed; otherwise the extra reference from the lookup is dropped, so the
					// refcount stays balanced.
					if (cachedMetaData == null || cachedMetaData._obj != result)
						cachedMetaData = (ZMetaData)Inflate(result);
					else
						NZObject_Deref(result);

					// Callers get the same instance across reads, so identity comparisons between
					// reads hold while the native metadata stays the same.
					return cachedMetaData;
				}

				// Clearing the cache on a failed lookup means a later read that succeeds always
				// builds a fresh wrapper rather than reusing a stale one.
				cachedMetaData = null;
				return null;
			}
			set
			{
				// The cache is set before the native write, so if SetZObjectField throws, the
				// cache holds a value the native field may not have; the next get corrects it by
				// pointer comparison.
				cachedMetaData = value;
				SetZObjectField(ZMediaObject.MetaDataField, value);
			}
		}

		/// <summary>Set/Get if this object IS a collection. A collection is a series
		/// of objects which are containers to other objects.</summary>
		/// <module>media</module>
		public virtual bool IsCollection
		{
			get
			{
				return (GetIntField(ZMediaObject.IsCollectionField) != 0);
			}
			set
			{
				SetIntField(ZMediaObject.IsCollectionField, value ? 1 : 0);
			}
		}

		/// <summary>Set/Get the list which the object is contained in. The media object
		/// can be contained within this list, or within another list which is then
		/// contained within this list.</summary>
		/// <module>media</module>
		public virtual ZMediaList List
		{
			get
			{
				return (ZMediaList)GetZObjectField(ZMediaObject.ListField);
			}
			set
			{
				SetZObjectField(ZMediaObject.ListField, (ZObject)value);
			}
		}

		/// <summary>Set/Get the mime type of the media. This would be the mime type of
		/// the media contained with the ZMediaObject or the Url which the ZMediaObject
		/// points to.</summary>
		/// <module>media</module>
		public virtual ZString MimeType
		{
			get
			{
				return GetStringField(ZMediaObject.MimeTypeField);
			}
			set
			{
				SetStringField(ZMediaObject.MimeTypeField, value);
			}
		}

		/// <summary>Set/Get the duration of the media in seconds. This would be the 
		/// duration of the media contained with the ZMediaObject or the Url which the 
		/// ZMediaObject points to.</summary>
		/// <module>media</module>
		public virtual int Duration
		{
			get
			{
				return GetIntField(ZMediaObject.DurationField);
			}
			set
			{
				SetIntField(ZMediaObject.DurationField, value);
			}
		}

		/// <summary>Set/Get whether the duration value given was assumed, i.e. computed
		/// rather than actually read.</summary>
		/// <module>media</module>
		public virtual int DurationLost
		{
			get
			{
				return GetIntField(ZMediaObject.DurationLostField);
			}
			set
			{
				SetIntField(ZMediaObject.DurationLostField, value);
			}
		}

		/// <summary>Set/Get the bitRate in bits per second of the audio segment of the
		/// media.</summary>
		/// <module>media</module>
		public virtual int AudioBitrate
		{
			get
			{
				return GetIntField(ZMediaObject.AudioBitrateField);
			}
			set
			{
				SetIntField(ZMediaObject.AudioBitrateField, value);
			}
		}

		/// <summary>Set/Get the expected duration in seconds of a partially downloaded 
		/// media. This value is used in conjunction with the expectedsize property only 
		/// when the media file is only partially uploaded as a ZMediaObject media.
		/// </summary>
		/// <module>media</module>
		public virtual int ExpectedDuration
		{
			get
			{
				return GetIntField(ZMediaObject.ExpectedDurationField);
			}
			set
			{
				SetIntField(ZMediaObject.ExpectedDurationField, value);
			}
		}

		/// <summary>Set/Get the size of the object in bytes. This would be the size of 
		/// the media contained in the media object.</summary>
		/// <module>media</module>
		public virtual long Size
		{
			get
			{
				return GetLongField(ZMediaObject.SizeField);
			}
			set
			{
				SetLongField(ZMediaObject.SizeField, value);
			}
		}

		/// <summary>Set/Get the expected size in bytes of a partially downloaded  
		/// media.  This value is used in conjunction with the expectedduration property 
		/// only when the media file is only partially uploaded as a ZMediaObject media 
		/// and contained in a ZMediaObject.</summary>
		/// <module>media</module>
		public virtual long ExpectedSize
		{
			get
			{
				return GetLongField(ZMediaObject.ExpectedSizeField);
			}
			set
			{
				SetLongField(ZMediaObject.ExpectedSizeField, value);
			}
		}

		/// <summary>Set/Get the date on which the object was created.</summary>
		/// <module>media</module>
		public virtual DateTime Added
		{
			get
			{
				return GetDateTimeField(ZMediaObject.AddedField);
			}
			set
			{
				SetDateTimeField(ZMediaObject.AddedField, value);
			}
		}

		/// <summary>Set/Get the date on which the object was last played.</summary>
		/// <module>media</module>
		public virtual DateTime Played
		{
			get
			{
				return GetDateTimeField(ZMediaObject.PlayedField);
			}
			set
			{
				SetDateTimeField(ZMediaObject.PlayedField, value);
			}
		}

		/// <summary>Get whether the object is locked from programattic updating.</summary>
		/// <module>media</module>
		public virtual bool Locked
		{
			get
			{
				return (GetIntField(ZMediaObject.LockedField) != 0);
			}
			set
			{
				SetIntField(ZMediaObject.LockedField, value ? 1 : 0);
			}
		}

		/// <summary>Set/Get the last position in milliseconds at which the object's 
		/// contained media was stopped at, for resume at a later time.  This uses the 
		/// same property, bookmark, that ZMediaList uses with item objects.</summary>
		/// <module>media</module>
		public virtual int Bookmark
		{
			get
			{
				return GetIntField(ZMediaObject.BookmarkField);
			}
			set
			{
				SetIntField(ZMediaObject.BookmarkField, value);
			}
		}

		/// <summary>Set/Get the play count for the object's contained media. Incremented 
		/// each time the object retrieves the media via open. Extreme cases that will 
		/// give inaccurate results are if the device is very slow that can cause a medium 
		/// song to play an extra time, and a user who skips a song within the first
		/// few moments after the song being played will cause a future skip count.</summary>
		/// <module>media</module>
		public virtual int PlayCount
		{
			get
			{
				return GetIntField(ZMediaObject.PlayCountField);
			}
			set
			{
				SetIntField(ZMediaObject.PlayCountField, value);
			}
		}

		/// <summary>Set/Get the skip count for the object's contained media. Incremented 
		/// if a user plays another object within X seconds (currently defined  as 10 
		/// seconds)after this object was requested to play.  A user who pressed a skip 
		/// button but you wish to differanciate the skip action, send a message to your 
		/// plugin to prevent play.</summary>
		/// <module>media</module>
		public virtual int SkipCount
		{
			get
			{
				return GetIntField(ZMediaObject.SkipCountField);
			}
			set
			{
				// The cast is redundant; the value is already an int.
				SetIntField(ZMediaObject.SkipCountField, (int)value);
			}
		}

		/// <summary>Set/Get the URL linkage to the object's contained media.</summary>
		/// <module>media</module>
		public virtual ZString URI
		{
			get
			{
				return GetStringField(ZMediaObject.URIField);
			}
			set
			{
				SetStringField(ZMediaObject.URIField, value);
			}
		}

		/// <summary>Get the name of the plugin that created the media object.</summary>
		/// <module>media</module>
		public virtual ZString ImplementationName
		{
			get
			{
				return GetStringField(ZMediaObject.ImplementationNameField);
			}
			set
			{
				SetStringField(ZMediaObject.ImplementationNameField, value);
			}
		}

		/// <summary>Get an implementaiton defined ID</summary>
		/// <module>media</module>
		public virtual long LibraryID
		{
			get
			{
				return GetLongField(ZMediaObject.LibraryIDField);
			}
			set
			{
				SetLongField(ZMediaObject.LibraryIDField, value);
			}
		}

		/// <summary>Get the date on which this media was broadcasted.</summary>
		/// <module>media</module>
		public virtual DateTime Broadcast
		{
			get
			{
				return GetDateTimeField(ZMediaObject.BroadcastField);
			}
			set
			{
				SetDateTimeField(ZMediaObject.BroadcastField, value);
			}
		}

		/// <summary>Get the URL to a service which provides the media.  This is used to
		/// show backlinks for content from online services.</summary>
		/// <module>media</module>
		public virtual ZString ServiceURI
		{
			get
			{
				return GetStringField(ZMediaObject.ServiceURIField);
			}
			set
			{
				SetStringField(ZMediaObject.ServiceURIField, value);
			}
		}

		/// <summary>Set/Get whether the media is opened for write.</summary>
		/// <module>media</module>
		public virtual bool IsOpenForWrite
		{
			get
			{
				return (GetIntField(ZMediaObject.IsOpenForWriteField) != 0);
			}
			set
			{
				SetIntField(ZMediaObject.IsOpenForWriteField, value ? 1 : 0);
			}
		}

		/// <summary>Set/Get whether the media object is persistent.</summary>
		/// <module>media</module>
		public virtual bool IsPersistent
		{
			get
			{
				return (GetIntField(ZMediaObject.IsPersistentField) != 0);
			}
			set
			{
				SetIntField(ZMediaObject.IsPersistentField, value ? 1 : 0);
			}
		}

		/// <summary>Set/Get whether the media object is recordable.</summary>
		/// <module>media</module>
		public virtual bool IsRecordable
		{
			get
			{
				return (GetIntField(ZMediaObject.IsRecordableField) != 0);
			}
		}

		/// <summary>Set/Get permissions. Use to determine what operations can be done
		/// on the media object.</summary>
		/// <module>media</module>
		public virtual ZMediaPermission Permissions
		{
			get
			{
				// The raw integer is cast directly, so values with no named ZMediaPermission
				// member pass through unchanged.
				return (ZMediaPermission)GetIntField(ZMediaObject.PermissionsField);
			}
			set
			{
				SetIntField(ZMediaObject.PermissionsField, (int)value);
			}
		}

		/// <summary>Set/Get properties. Use to determine what special properties the 
		/// media object has.</summary>
		/// <module>media</module>
		public virtual ZMediaProperties Properties
		{
			get
			{
				// Read-only here; flags come back as the raw integer bits cast to
				// ZMediaProperties.
				return (ZMediaProperties)GetIntField(ZMediaObject.PropertiesField);
			}
		}

		/// <summary>Returns true if the properties say the media needs WiFi</summary>
		public bool NeedWiFi
		{
			get
			{
				// Tests one bit, so other property flags set alongside NeedWiFi do not affect the
				// result.
				return (Properties & ZMediaProperties.NeedWiFi) != 0;
			}
		}

		/// <summary>Set/Get time desired to preload a media.</summary>
		/// <module>media</module>
		public virtual int PreloadInMs
		{
			get
			{
				return GetIntField(ZMediaObject.PreloadField);
			}
			set
			{
				SetIntField(ZMediaObject.PreloadField, value);
			}
		}

		// ///////////////////////////////////////////////////////////////////////
		// Public methods
		// ///////////////////////////////////////////////////////////////////////

		/// <summary>Make a persistent copy of this ZMediaObject.</summary>
		/// <module>media</module>
		public virtual void Persist(out ZMediaObject persisted)
		{
			IntPtr persistedIntPtrRetVal;

			// The out pointer is read only after a Success code; on failure it is not wrapped and
			// an exception is thrown instead.
			ZResultCode resultCode = NZMediaObject_Persist(_obj, out persistedIntPtrRetVal);
			if (resultCode != ZResultCode.Success)
				throw new ZException(resultCode, "Error from NZMediaObject_Persist");
			// Inflate picks the wrapper for the returned native object, and the cast fails if that
			// wrapper is not a ZMediaObject.
			persisted = (ZMediaObject)Inflate(persistedIntPtrRetVal);

		}

		/// <summary>Delete the object from persistence.</summary>
		/// <module>media</module>
		public virtual void Delete()
		{
			ZResultCode resultCode = NZMediaObject_Delete(_obj);
			if (resultCode != ZResultCode.Success)
			{
				// ENOENT means there was nothing to delete, so deleting an object that is already
				// gone is silently accepted.
				if(resultCode != ZResultCode.ENOENT)
					throw new ZException(resultCode, "{0}.Delete()", this.GetType());
			}
		}
		
		/// <summary>Update the object with changes you've made to it.</summary>
		/// <module>media</module>
		public virtual void Update()
		{
			ZResultCode resultCode = NZMediaObject_Update(_obj, IntPtr.Zero);
			if (resultCode != ZResultCode.Success)
			{
				throw new ZException(resultCode, "{0}.Update()", this.GetType());
			}
		}
		
		/// <summary>Update the object with changes you've made to it.</summary>
		/// <param name="field">Set the field to be updated, merge won't work on some
		/// classes without the field specified.</param>
		/// <module>media</module>
		public virtual void Update(ZString field)
		{
			// field must be non-null; its native pointer is passed directly.
			ZResultCode resultCode = NZMediaObject_Update(_obj, field._obj);
			if (resultCode != ZResultCode.Success)
			{
				throw new ZException(resultCode, "{0}.Update({1})", this.GetType(),
					field);
			}
		}

		/// <summary>Use to load and cache the media in advance of calling play.  
		/// WARNING: this fills a cache and doesn't evict items.  Should be used sparingly.
		/// </summary>
		/// <module>media</module>
		public virtual void Preload()
		{
			ZResultCode resultCode = NZMediaObject_Preload(_obj);
			if (resultCode != ZResultCode.Success)
			{
				// As with Delete, ENOENT is swallowed so preloading a missing item does not throw.
				if(resultCode != ZResultCode.ENOENT)
					throw new ZException(resultCode, "{0}.Preload()", this.GetType());

			}
		}

		#endregion
	}
	#endregion
}
