/*
 * Builds device info for a made-up device and sends polling or recovery requests to the
 * replacement service from the shared fixture, then checks the parsed ZCL statements and headers.
 * The device id and firmware of each test select one answer: updates for an outdated device, an
 * error for a current one, firmware on recovery, and no statements for a malformed reply.
 */
using System;
using System.Net;
using ObbeNia;
using Xunit;

namespace DeviceTests
{
	/// <summary>
	/// ObbeNia update polling through the library against the service replacement, whose
	/// data offers model ZDEV the desktop app 2.1.0.0 and firmware 1.4.2.
	/// </summary>
	public class ObbeNiaTests : IClassFixture<ServiceReplacementFixture>
	{
		private ServiceReplacementFixture _services;

		public ObbeNiaTests(ServiceReplacementFixture services)
		{
			_services=services;
		}

		// The firmware and file system versions are equal, so _zinfo carries them merged (kf=...).
		private static ZDeviceInfo Device(string id,string firmware)
		{
			ZSystemInfo info=new ZSystemInfo();
			info.Content=new ZSystemInfo.Data();
			info.Content.DeviceID=id;
			info.Content.FirmwareVersion=firmware;
			info.Content.FileSystemVersion=firmware;
			info.Content.BulletinNumber="7";
			return new ZDeviceInfo(info);
		}

		private ZResponse Request(ZDeviceInfo device,bool recovery)
		{
			// The user agent names the test app and gives the device id as the OS identity.
			ZUserAgent agent=new ZUserAgent(new ZUserAgentString[] { new ZAppUserAgentString("Tests",new Version(1,0),"ZSI"), new ZDeviceOSUserAgentString(device.DeviceId,new Version(1,0)) });
			ZAccess access=new ZAccess(_services.BaseURL);
			// The cast gives both branches of the conditional the common type ZRequest.
			ZRequest request=recovery ? new ZRequestRecovery(agent,device,access) : (ZRequest)new ZRequestPolling(agent,device,access);
			return request.GetResponse();
		}

		[Fact]
		public void DeviceBehindGetsTheUpdates()
		{
			ZResponse response=Request(Device("ZDEV00000001","1.2.0"),false);
			ZCL.MatterhornUpdateStatement update=new ZCL.MatterhornUpdateStatement(response.ZCL.LookUpStatementForName(ZCL.MatterhornUpdateStatement.kName));
			Assert.Equal(new Version(2,1,0,0),update.Version);
			Assert.Equal(_services.BaseURL + "downloads/mss/install-2.1.0.0.exe",update.InstallerURI);
			Assert.Equal(_services.BaseURL + "downloads/mss/update-2.1.0.0.exe",update.UpdaterURI);
			Assert.True(response.ZCL.LookUpStatementForName("FirmwareUpdate").IsFirmwareUpdate());
			Assert.Equal("86400",response.Headers[ZRequestPolling.kPollingIntervalHeaderName]);
		}

		[Fact]
		public void DeviceCurrentGetsNotChanged()
		{
			ZDeviceInfo device=Device("ZDEV00000001","1.4.2");
			device.MatterhornVersion=new Version(2,1,0,0);
			WebException e=Assert.Throws<WebException>(() => Request(device,false));
			// The exception must be one that IsValidExceptionFromServer accepts, not just any
			// WebException.
			Assert.True(ZResponse.IsValidExceptionFromServer(e));
		}

		[Fact]
		public void RecoveryGetsTheFirmwareOfACurrentDevice()
		{
			// Recovery returns the firmware statement even for a device that already runs 1.4.2.
			ZCL.Statement firmware=(ZCL.Statement)Request(Device("ZDEV00000001","1.4.2"),true).ZCL.Statements[0];
			Assert.True(firmware.IsFirmwareUpdate());
			Assert.Equal(_services.BaseURL + "downloads/firmware/ZDEV-1.4.2.bin",firmware.ParametersKeyedByName["url"]);
		}

		[Fact]
		public void MalformedReplyGivesAnEmptyZCL()
		{
			// The ZBAD id selects the malformed reply, which parses to an empty statement list
			// rather than throwing.
			Assert.Empty(Request(Device("ZBAD00000001","1.2.0"),false).ZCL.Statements);
		}
	}
}
