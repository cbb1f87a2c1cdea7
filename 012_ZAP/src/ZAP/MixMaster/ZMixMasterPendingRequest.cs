/*
 * Wraps a native pending MixMaster request and its metadata. AddPending queues a request natively,
 * and the RemovePendingRequests overloads take requests out by row id or by an SQL string. An
 * instance can also be built for a row id and type; it then writes title, artist, album and
 * recommendation data into its metadata object. Each native call that returns a code other than OK
 * becomes a ZException. The getters read fields by name.
 */
using System;
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.MixMaster
{
	public class ZMixMasterPendingRequest : ZObject
	{
		/// <summary>
		/// The native request is created in the base call before the body runs, so MetaData can be
		/// read and filled right after. type must not be null because its handle is read without a
		/// check, unlike the optional strings in AddPending.
		/// </summary>
		internal ZMixMasterPendingRequest (long rowid, ZString type, ZString title, ZString artist, ZString album, ZMixMetaData.RecommendType recomendationType, ZString recommender) : base (ZMixMasterRequest_Create(rowid, type._obj))
		{
			ZMixMetaData md = this.MetaData;
			md.Title = title;
			md.Artist = artist;
			md.Album = album;
			md.RecommendationType = recomendationType;
			md.Recommender = recommender;
		}
	
	
	#region Native Function
		
		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		private static extern ZResultCode ZMixMasterRequest_PrioritzeRequest( IntPtr request );
	
		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		private static extern ZResultCode ZMixMasterRequest_Delete( IntPtr request );

		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		private static extern IntPtr ZMixMasterRequest_Create( long rowid, IntPtr type );
		
		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		private static extern ZResultCode ZMixMasterPendingRequest_Create( 
			IntPtr type, 
			IntPtr obj, 
			IntPtr value, 
			IntPtr title, 
			IntPtr artist, 
			IntPtr album,
			int recomendationType,
			IntPtr recommender,
			IntPtr source,
			IntPtr realm );
	#endregion
	
		/// <summary>
		/// Wraps an existing native request handle without creating anything.
		/// </summary>
		public ZMixMasterPendingRequest (IntPtr obj) : base(obj)
		{
		}
		
		protected static readonly ZString RequestTypeField = "RequestType";
		protected static readonly ZString MetaDataField = "MetaDataField";
		
		public ZMixMaster.UserRequestType Type
		{
			// The raw integer is cast to ZMixMaster.UserRequestType without a range check.
			get { return (ZMixMaster.UserRequestType)GetIntField(RequestTypeField); }
		}
		
		public ZMixMetaData MetaData
		{
			get { return (ZMixMetaData)GetZObjectField(MetaDataField); }
		}

		// Puts the request with the specified rowid at the top of the pending request queue
		public void PrioritizeRequest()
		{
			// Any result other than OK becomes a ZException that carries that code.
			ZResultCode result = ZMixMasterRequest_PrioritzeRequest( _obj );
            if (result != ZResultCode.OK)
            {
                throw new ZException(result, "ZMixMasterPendingRequest.PrioritizeRequest");
            }
		}
		
		// Remove the specified request from the queue without adding a failed item
		public void Delete()
		{
			// Any result other than OK becomes a ZException that carries that code.
			ZResultCode result = ZMixMasterRequest_Delete( _obj );
            if (result != ZResultCode.OK)
            {
                throw new ZException(result, "ZMixMasterPendingRequest.Delete");
            }
		}
		
		// Internal API. Applications should never call this (except zsm classes)
		internal static void AddPending(
			ZString type, 
			ZString obj, 
			ZString value, 
			ZString title, 
			ZString artist, 
			ZString album,
			ZMixMetaData.RecommendType recomendationType, 
			ZString recommender,
			ZString source,
			ZString realm)
		{
			// Each null ZString is passed as IntPtr.Zero, so every argument of AddPending is
			// optional on this side of the call.
			IntPtr pType = ( type == null ) ? IntPtr.Zero : type._obj;
			IntPtr pObj = ( obj == null ) ? IntPtr.Zero : obj._obj;
			IntPtr pValue = ( value == null ) ? IntPtr.Zero : value._obj;
			IntPtr pTitle = ( title == null ) ? IntPtr.Zero : title._obj;
			IntPtr pArtist = ( artist == null ) ? IntPtr.Zero : artist._obj;
			IntPtr pAlbum = ( album == null ) ? IntPtr.Zero : album._obj;
			IntPtr pRecommended = ( recommender == null ) ? IntPtr.Zero : recommender._obj;
			IntPtr pSource = ( source == null ) ? IntPtr.Zero : source._obj;
			IntPtr pRealm = ( realm == null ) ? IntPtr.Zero : realm._obj;
			
			// The recommendation type crosses the native boundary as its integer value, for
			// example Friend as 1.
			ZResultCode result = ZMixMasterPendingRequest_Create( pType, pObj, pValue, pTitle, pArtist, pAlbum, (int)recomendationType, pRecommended, pSource, pRealm );
			if ( result != ZResultCode.OK )
			{
				throw new ZException(result, "ZMixMasterPendingRequest.AddFailure");
			}
		}
		
		
		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		private static extern ZResultCode ZMixMasterPendingRequest_RemoveBySql( IntPtr sql );

		[DllImport("__Internal", CharSet=CharSet.Ansi)]
		private static extern ZResultCode ZMixMasterPendingRequest_Remove( long rowid );
		
		/// <summary>
		/// The SQL text goes straight to the native remover. sql must not be null, since its handle
		/// is read without a check.
		/// </summary>
		internal static void RemovePendingRequests(ZString sql)
		{
			ZResultCode result = ZMixMasterPendingRequest_RemoveBySql(sql._obj);
			if (result != ZResultCode.OK)
			{
				throw new ZException(result, "ZMixMasterPendingRequest.RemovePendingRequests");
			}
		}

		/// <summary>
		/// Removes a single request chosen by its row id, and throws on any code other than OK.
		/// </summary>
		internal static void RemovePendingRequests(long rowid)
		{
			ZResultCode result = ZMixMasterPendingRequest_Remove(rowid);
			if (result != ZResultCode.OK)
			{
				throw new ZException(result, "ZMixMasterPendingRequest.RemovePendingRequests");
			}
		}
		
	}
}
