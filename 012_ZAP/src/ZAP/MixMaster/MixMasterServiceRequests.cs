/*
 * Sends MixMaster service requests synchronously and returns the response as XML. IssueRequest
 * calls GetServiceResponse, which first checks that the request's URL exists and then builds a
 * GET, or a POST when the request carries body data. For a POST, the body is written to a temp
 * file in the "state" storage section and handed to the request as a stream. The temp file name is
 * removed after every call. Failures are logged and recorded on the request through SetException,
 * and the caller gets null. The static strings name the service paths.
 */
using System;
using ZAP.Core;
using ZAP.Storage;
using ZAP.Service;
using System.Text;
using System.IO;

namespace ZAP.MixMaster
{
	public class MixMasterServiceRequests
	{
		/// <summary>
		/// Shared by all callers and only changed through Interlocked.Increment, so concurrent
		/// calls get distinct temp file names.
		/// </summary>
		private static int uniqueNum;
		
		public MixMasterServiceRequests ()
		{
			
		}
		
		public static readonly ZString kGetPlaylists	= "Music/GetPlaylists";
		public static readonly ZString kGetPlaylist 	= "Music/GetPlaylist";
		public static readonly ZString kFindTrack 		= "Music/FindTrack";
		public static readonly ZString kGetTrack 		= "Music/GetDownloadableTrack";
		public static readonly ZString kGetPlaylistLikeArtist 	= "Music/GetPlaylistLikeArtist";
		public static readonly ZString kGetPlaylistLikeTrack 	= "Music/GetPlaylistLikeTrack";
		public static readonly ZString kGetAlbum 		= "Music/GetAlbum";
		public static readonly ZString kGetImage 		= "Music/GetImage";
		public static readonly ZString kUploadRatings	= "Music/SetRatings";
		public static readonly ZString kDownloadRatings	= "Music/GetRatings";

		public static readonly ZString kServiceRequest	= "svc://";
		
		
		public static readonly ZString kUploadPlaylist	= "Music/MakePlaylist";				
		
		
		
		/// <summary>
		/// Yields a name unique within this process, for example "mixmasterTempFile_1.dat" on the
		/// first call and "mixmasterTempFile_2.dat" on the next.
		/// </summary>
		private static string GenTempFilename()
		{
			int val = System.Threading.Interlocked.Increment(ref uniqueNum);
			string val3 = string.Format("mixmasterTempFile_{0}.dat", val);
			return val3;		
		}
		
		private static void RemoveTempFile(ZString tempfilename)
		{
			ZStorageManager sm = ZStorageManager.Instance;
			ZStorageSection section = sm.GetSection("state");
			section.RemoveFile(tempfilename);
		}
			
		/// <summary>
		/// Returns null when the URL does not exist or when building or sending the request throws.
		/// </summary>
		public static ZServiceResponse GetServiceResponse(ZMMServiceXMLRequest docReq)
		{
			ZServiceResponse response = null;
			string tempFilename = GenTempFilename();

			string svcMediaUri = docReq.GetURL();
			bool exists = ZUri.Exists(svcMediaUri);
			if (exists)
			{
				try
				{
					bool hasPostData = docReq.HasPOSTData();
					
					string requestType = hasPostData ? "POST" : "GET";
					ZServiceRequest svcReq = new ZServiceRequest(requestType, svcMediaUri);
					svcReq.Force = docReq.Force;
					svcReq.AllowAuthPrompt = docReq.AllowAuthPrompt;
					if (hasPostData)
					{
						string data = docReq.GetPOSTData();
						
						string uri = string.Format("zsm:/state/{0}", tempFilename);
						
						// A file left under the same name is removed first, so the stream starts
						// from a new file.
						if (ZUri.Exists(uri))
						{
							RemoveTempFile(tempFilename);
						}
						
						ZStream postdataFile = ZUri.Open(uri, FileAccess.ReadWrite);
						byte[] postBytes = Encoding.Default.GetBytes(data.ToString());
						postdataFile.Write(postBytes, 0, postBytes.Length);
						// Rewinds after writing so the request reads the body from its first byte
						// rather than from the end.
						postdataFile.Seek(0, SeekOrigin.Begin);
						svcReq.SetPostStream(postdataFile, postdataFile.Length, "text/xml");
					}
					response = (ZServiceResponse)svcReq.SendSync();
				}
				catch (Exception e)
				{
					ZMixMaster.DebugInstance.Write("URL failed to load with exception {0}", e.ToString());
					docReq.SetException(e);
				}
			}	
			else
			{
				ZMixMaster.DebugInstance.Write("URL does not exists");	
			}
			// Runs on every path, including when the URL did not exist and no file was written.
			RemoveTempFile(tempFilename);
			return response;
		}		
			
		/// <summary>
		/// Returns null when there is no response or its Error is anything other than OK.
		/// </summary>
		public static ZXMLNode IssueRequest(ZMMServiceXMLRequest docReq)
		{
            ZXMLNode newNode = null;

			ZServiceResponse response = GetServiceResponse(docReq);
			
			if (response != null)
			{
				if (response.Error == ZResultCode.OK)
				{	
	                newNode = response.GetXml();
				} 
				else 
				{
	                ZMixMaster.DebugInstance.Write("Error while loading");
				}
			}
			
			return newNode;
       }
	}
}
