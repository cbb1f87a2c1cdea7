using System;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using Xunit;
using ZAP.Core;
using ZAP.Network;
using ZAP.Service;

namespace DeviceTests
{
	// Async responses come through the native event queue, which MediaListTests drains too.
	[CollectionDefinition("native event queue", DisableParallelization = true)]
	public class NativeEventQueueCollection { }

	/// <summary>
	/// HTTP and svc:// service requests of the firmware stand-in (http.c, libcurl), through the
	/// real ZHTTPRequest and ZServiceRequest classes in this process, against the service
	/// replacement.
	/// </summary>
	[Collection("native event queue")]
	public class HttpTests : IClassFixture<ServiceReplacementFixture>
	{
		[DllImport("__Internal")] static extern IntPtr NZEventQueue_GetEvent(uint waitMs);
		[DllImport("__Internal")] static extern IntPtr NZRegistry_GetRegistry();

		// the update service: a ZDEV device at firmware 1.0 is offered 1.4.2 (text/xml)
		private const string Polling = "Updates/Polling.aspx?_zinfo=d%3DZDEV00000001,k%3D1.0";

		private ServiceReplacementFixture _services;

		public HttpTests(ServiceReplacementFixture services)
		{
			_services=services;
		}

		// the response event to the request, as the native event dispatcher would get it
		private static ZHTTPResponse NextResponse(ZHTTPRequest request)
		{
			for (DateTime end=DateTime.Now.AddSeconds(20); DateTime.Now<end; )
			{
				IntPtr e=NZEventQueue_GetEvent(500);
				if (e==IntPtr.Zero) continue;
				ZObject evt=null;
				try { evt=ZObject.Inflate(e); } catch (Exception) { continue; }
				if (evt is ZHTTPResponse response && response.IsResponseTo(request)) return response;
				evt?.Dispose();
			}
			return null;
		}

		private static void AssertPollingAnswer(ZHTTPResponse response)
		{
			Assert.Equal(200, response.HTTPResult);
			Assert.Equal(ZResultCode.OK, response.Error);
			Assert.Equal("86400", (string)response.GetHeader("X-EVRETIX-PollingInterval"));
			Assert.Null(response.GetHeader("X-None"));
			Assert.Contains("/downloads/firmware/ZDEV-1.4.2.bin", (string)response.GetString());
			Assert.Equal("FirmwareUpdate", (string)response.GetXml().Child.Name);
		}

		[Fact]
		public void SyncAndAsyncSendsGiveStatusHeadersAndBody()
		{
			ZHTTPRequest sync=new ZHTTPRequest(_services.BaseURL + Polling);
			ZHTTPResponse response=sync.SendSync();
			Assert.True(response.IsResponseTo(sync));
			AssertPollingAnswer(response);

			ZHTTPRequest queued=new ZHTTPRequest(_services.BaseURL + Polling);
			queued.SendAsync();
			response=NextResponse(queued);
			Assert.NotNull(response);
			Assert.False(response.IsResponseTo(sync));
			AssertPollingAnswer(response);
		}

		[Fact]
		public void ClosedPortGivesCouldntConnect()
		{
			TcpListener probe=new TcpListener(IPAddress.Loopback,0);
			probe.Start();
			string url="http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
			probe.Stop();
			ZResultCode couldntConnect=(ZResultCode)ZNetworkResultCode.COULDNT_CONNECT;

			ZException e=Assert.Throws<ZException>(() => new ZHTTPRequest(url).SendSync());
			Assert.Equal(couldntConnect, e.ResultCode);

			// an queued send still answers, with the error and no HTTP status
			ZHTTPRequest queued=new ZHTTPRequest(url);
			queued.SendAsync();
			ZHTTPResponse response=NextResponse(queued);
			Assert.NotNull(response);
			Assert.Equal(couldntConnect, response.Error);
			Assert.Equal(0, response.HTTPResult);
		}

		[Fact]
		public void ServiceRequestsGoToServicePrimary()
		{
			ZRegistry registry=new ZRegistry(NZRegistry_GetRegistry());
			registry.Set("Service.Primary", _services.BaseURL);
			try
			{
				// svc://<realm>/<path> is <Service.Primary><realm>/<path>; no realm is Yahoo
				Assert.Equal(_services.BaseURL + "Yahoo/Music/GetInfo", (string)new ZServiceRequest("svc:///Music/GetInfo").EffectiveUri);
				ZServiceResponse ok=(ZServiceResponse)new ZServiceRequest("svc://" + Polling).SendSync();
				AssertPollingAnswer(ok);
				Assert.Equal(ErrorCode.NoError, ok.ServiceError);

				// the routing service refuses an unknown device: a 500 with X-ZSI-Result -1100
				ZServiceResponse refused=(ZServiceResponse)new ZServiceRequest("svc://RouteUserPortal.ashx/?_zinfo=d%3DZNONE0000009").SendSync();
				Assert.Equal(500, refused.HTTPResult);
				Assert.Equal((ZResultCode)ZServiceResultCode.SERVICEERROR, refused.Error);
				Assert.Equal(unchecked((ErrorCode)(uint)-1100), refused.ServiceError);
			}
			finally
			{
				registry.Delete("Service.Primary");
			}
			ZException e=Assert.Throws<ZException>(() => new ZServiceRequest("svc://Auth/Login").SendSync());
			Assert.Equal((ZResultCode)ZServiceResultCode.SERVICENOTREACHABLE, e.ResultCode);
			registry.Dispose();
		}
	}
}
