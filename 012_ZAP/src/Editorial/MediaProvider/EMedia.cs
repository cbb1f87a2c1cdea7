/*
 * Editorial subclasses of the media object and metadata wrappers, each built over a native
 * pointer, each expose one string field read by its key through the base GetStringField.
 */
using System;
using ZAP.Core;
using ZAP.MediaUtils;

namespace Editorial.MediaProvider{
	public class EMediaObject : ZMediaObject{
		public EMediaObject(IntPtr obj) : base(obj){}
		
		public static readonly ZString FileNameField = "fileName";
		public ZString FileName { get { return GetStringField(FileNameField); } }
	}

	public class EMetaData : ZMetaData{
		public EMetaData(IntPtr obj) : base(obj){}
		
		public static readonly ZString MediaLicenseIDField = "MediaLicenseID";
		public virtual ZString MediaLicenseID { get { return GetStringField(MediaLicenseIDField); } }
	}
}
