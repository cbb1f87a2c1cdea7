using System;
using ZAP.Core;
using ZAP.MediaUtils;

namespace ZAP.MixMaster
{	
	/// <summary>
	/// Mix-master metadata stored as named native fields; the enums are stored as ints and cast
	/// back unchecked.
	/// </summary>
	public class ZMixMetaData : ZMetaData
	{
		public ZMixMetaData (IntPtr obj) : base(obj)
		{
		}
		
		public enum LicenseState
		{
			Unknown = 0,				//!< We don't know the license status of this item (no license request has been made yet)
			NotLicensed = 1,			//!< The content is not licensed and is not sharable.
			LicenseRequired = 2,		//!< The content requires a rights object being acquired, prior to playing.
			LicenseRequested = 3,		//!< There is an active license request, in progress - no need to post additional requests until we learn the DRM status of this item.
			LicenseAcquired = 4,		//!< The content is licensed, all is good!
			LicenseRequestFailed = 5,	//!< A license request has failed, so don't retry imminently.
			DownloadWaitingOnLicense = 6,	//!< Similar to LicenseRequested, but describes a phase earlier, whereby we actually have the license already and we're waiting on the download to finish, so that we can wrap it.
		}
		
		public enum RecommendType
		{
			None = 0,			// No recommendation
			Friend = 1,			// Device user is NOT the recommender
			/// <summary>
			/// Despite the name, this value means the device user is the recommender.
			/// </summary>
			Unknown = 2			// Downloaded from Google, taglib, etc. but device user IS the recommender
		};
		
		// ZMM Static meta-data
		public static readonly ZString LicenseStatusField = "LicenseStatus";
		public static readonly ZString RecommendationTypeField = "RecommendationType";
		public static readonly ZString RecommenderField = "Recommender";				// Name of recommender if different from active device user
		
		public static readonly ZString RemoteURIField = "RemoteURI";
		public static readonly ZString FileNameField = "FileName";
		
		// ZMM Dynamic meta-data
		public static readonly ZString MixListNameField = "MixListName";
		public static readonly ZString MediaLicenseIDField = "MediaLicenseID";
		
		public virtual ZMixMetaData.LicenseState LicenseStatus
		{
			get { return (ZMixMetaData.LicenseState)GetIntField((ZString)LicenseStatusField); }
			set { SetIntField((ZString)LicenseStatusField, (int)value); }
		}

		public virtual ZMixMetaData.RecommendType RecommendationType
		{
			get { return (ZMixMetaData.RecommendType)GetIntField((ZString)RecommendationTypeField); }
			set { SetIntField((ZString)RecommendationTypeField, (int)value); }
		}

		public virtual ZString Recommender
		{
			get { return GetStringField((ZString)RecommenderField); }
			set { SetStringField((ZString)RecommenderField, value); }
		}
		
		public virtual ZString RemoteURI
		{
			get { return GetStringField((ZString)RemoteURIField); }
			set { SetStringField((ZString)RemoteURIField, value); }
		}

		public virtual ZString FileName
		{
			get { return GetStringField((ZString)FileNameField); }
			set { SetStringField((ZString)FileNameField, value); }
		}
		
		public virtual ZString MixListName
		{
			get { return GetStringField((ZString)MixListNameField); }
			set { SetStringField((ZString)MixListNameField, value); }
		}

		public virtual ZString MediaLicenseID
		{
			get { return GetStringField((ZString)MediaLicenseIDField); }
			set { SetStringField((ZString)MediaLicenseIDField, value); }
		}
	}

}
