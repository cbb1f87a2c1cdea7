using System;
using System.Runtime.InteropServices;
using ZAP.MediaUtils;
using ZAP.Core;

namespace ZAP.MixMaster
{
	/// <summary>
	/// Managed handle to a request that failed, with the error kind, result code and metadata, plus
	/// the calls to retry or clear failures.
	/// </summary>
	public class ZMixMasterFailedRequest : ZObject
	{
		public ZMixMasterFailedRequest (IntPtr obj) : base(obj)
		{
		}
		
		public enum RequestType
		{
			TrackRequest = 0,	//!< UserRequestType payload is a track
			AlbumRequest,		//!< UserRequestType payload is an album, which should contain tracks
			MixListRequest,		//!< UserRequestType payload is a mixlist (currently used only internally)
			PlaylistRequest,	//!< UserRequestType payload is a playlist, which should be converted to mixlists
			UnknownRequest = -1
		}
		
		public enum Error
		{
			NoError = 0,		// !< no error occured
			DownloadError,		//!< an error occurred while trying to download the specified item
			NotAvailable,		//!< the requested item is not marked as 'available' in the database
			EmptyContainer,		//!< for album and playlist requests only - no tracks were found in the container
		}

		
		#region Native Function
		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		private static extern ZResultCode ZMixMasterFailedRequest_Retry( IntPtr request );
	
		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		private static extern ZResultCode ZMixMasterFailedRequest_Create( 
			int requestType,
			int errorType,
			ZResultCode resultCode,
			IntPtr title,
			IntPtr artist,
			IntPtr album,
			IntPtr savedType,
			IntPtr savedObj,
			IntPtr savedValue,
			IntPtr realm );		

		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		private static extern ZResultCode ZMixMasterFailedRequest_Delete( IntPtr request );

		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		private static extern ZResultCode ZMixMasterFailedRequest_DeleteAll();

		#endregion	
		
		protected static readonly ZString MetaDataField		= "MetaDataField";
		protected static readonly ZString RequestTypeField 	= "RequestType";
		/// <summary>
		/// The names read from the native object are "ErrorType" and "ResultCode"; the C#
		/// identifiers differ from the field names.
		/// </summary>
		protected static readonly ZString ErrorTypeTypeField = "ErrorType";
		protected static readonly ZString ResultCodeTypeField= "ResultCode";

		public ZMetaData MetaData
		{
			get { return (ZMetaData)GetZObjectField(MetaDataField); }
		}
		
		public ZMixMasterFailedRequest.RequestType Type
		{
			get { return (ZMixMasterFailedRequest.RequestType)GetIntField(RequestTypeField); }
		}
		
		public ZMixMasterFailedRequest.Error ErrorType
		{
			get { return (ZMixMasterFailedRequest.Error)GetIntField(ErrorTypeTypeField); }
		}

		public ZResultCode ResultCode
		{
			get { return (ZResultCode)GetIntField(ResultCodeTypeField); }
		}

		// tells zmixmaster to retry the previously failed request
		public void RetryRequest()
		{
			ZResultCode result = ZMixMasterFailedRequest_Retry( _obj );
            if (result != ZResultCode.OK)
            {
                throw new ZException(result, "ZMixMasterFailedRequest.RetryRequest");
            }
		}
	
		// Deletes the failed request (don't call this on a statement that's still active)
		public void Delete()
		{
			ZResultCode result = ZMixMasterFailedRequest_Delete( _obj );
            if (result != ZResultCode.OK)
            {
                throw new ZException(result, "ZMixMasterFailedRequest.Delete");
            }
		}

		// Internal API. Applications should never call this (except zsm classes)
		internal static void AddFailure(
			ZMixMasterFailedRequest.RequestType requestType, 
			ZMixMasterFailedRequest.Error errorType, 
			ZResultCode resultCode,
			ZString title, 
			ZString artist, 
			ZString album, 
			ZString savedType,
			ZString savedObj,
			ZString savedValue,
			ZString realm)
		{
			IntPtr pTitle = ( title == null ) ? IntPtr.Zero : title._obj;
			IntPtr pArtist = ( artist == null ) ? IntPtr.Zero : artist._obj;
			IntPtr pAlbum = ( album == null ) ? IntPtr.Zero : album._obj;
			IntPtr pSavedType = ( savedType == null ) ? IntPtr.Zero : savedType._obj;
			IntPtr pSavedObj = ( savedObj == null ) ? IntPtr.Zero : savedObj._obj;
			IntPtr pSavedValue = ( savedValue == null ) ? IntPtr.Zero : savedValue._obj;
			IntPtr pRealm = ( realm == null ) ? IntPtr.Zero : realm._obj;
			
			ZResultCode result = ZMixMasterFailedRequest_Create(
				(int)requestType,
				(int)errorType,
				resultCode,
				pTitle, 
				pArtist, 
				pAlbum,
				pSavedType,
				pSavedObj,
				pSavedValue,
				pRealm );		
			if ( result != ZResultCode.OK )
			{
				throw new ZException(result, "ZMixMasterFailedRequest.AddFailure");
			}
		}
		
		// deletes all failed items
		internal static void DeleteAll()
		{
			ZResultCode result = ZMixMasterFailedRequest_DeleteAll();
            if (result != ZResultCode.OK)
            {
                throw new ZException(result, "ZMixMasterFailedRequest.DeleteAll");
            }
		}		
		
	}
}
