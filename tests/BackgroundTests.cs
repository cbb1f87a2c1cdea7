using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace DeviceTests
{
	/// <summary>
	/// What the player does by itself: the MixMaster worker's sync and licence upkeep against
	/// the service replacement, whose licence service refuses every request, on the network the
	/// opportunistic connection joins; the store demo.
	/// </summary>
	[Collection("device")]
	public class BackgroundTests : IClassFixture<ServiceReplacementFixture>
	{
		private ServiceReplacementFixture _services;

		public BackgroundTests(ServiceReplacementFixture services)
		{
			_services=services;
		}

		/// <returns>the value of a registry key in the device's persisted registry, or null</returns>
		private static string Key(string registry,string key)
		{
			Match m=Regex.Match(registry,"^"+Regex.Escape(key)+"=(.*)$",RegexOptions.Multiline);
			return m.Success ? m.Groups[1].Value : null;
		}

		[Fact]
		public void TheWorkersSyncRefreshesWhatIsOlderThanADayAndTheRefusedRootLicenceIsNotKept()
		{
			// capabilities and the root licence last fetched 25 hours ago; a DRM device
			uint dayAgo=(uint)DateTimeOffset.UtcNow.ToUnixTimeSeconds()-25*3600;
			string registry="Service.Primary="+_services.BaseURL+"\nService.connect.delay=100000\nService.Capabilities.Music.DownloadMusic=1\n"
				+"ZAP.MixMaster.LastSuccessfulCapabilitiesRefetch="+dayAgo+"\nZAP.MixMaster.LastSuccessfulRootLicenseFetchYahoo="+dayAgo+"\n";
			// HomeNet preferred (its profile copied over the cable), not joined; asleep, the WiFi scan
			// finds it: the device wakes and the opportunistic connection joins it for the pending
			// work; the worker's sync comes a minute after the connect
			string profile=Path.GetTempFileName();
			File.WriteAllText(profile,"<network>\n\t<name>HomeNet</name>\n\t<cipher>aes</cipher>\n\t<key>sunflower</key>\n</network>\n");
			string script="wait 3000\nusb on\nwait 4000\nusb wifi "+profile+"\nwait 1000\nusb off\nwait 1000\nPower\nwait 3000\nwifi scan\nwait 85000\nscreen\n";
			string state="";
			DeviceRun run=DeviceRun.Start(script,registry,quit: false,timeoutMs: 150000,inspect: root => state=File.ReadAllText(Path.Combine(root,"zsm","registry.txt")));
			File.Delete(profile);
			Assert.DoesNotContain("exception",run.Output);
			Assert.Contains("wifi: scan found preferred network HomeNet",run.Output);
			Assert.Contains("sleep: woken by WiFi",run.Output);
			Assert.Contains("OppCon::NetworkConnectionChanged The connection we asked for has appeared.",run.Output);
			Assert.Contains("wifi: joined HomeNet",run.Output);
			string log=_services.Log;
			// the pending requests go on
			Assert.Contains("GET /Yahoo/Music/GetDownloadableTrack?trackId=T1001&src=gmd -> 200",log);
			Assert.Contains("GET /Yahoo/Music/GetInfo -> 200",log);
			Assert.Contains("GET /Yahoo/Radio/GetInfo -> 200",log);
			Assert.Contains("GET /Yahoo/License/SecureClock -> 403",log);
			Assert.Contains("GET /Yahoo/License/Root -> 403",log);
			Assert.Contains("GET /Yahoo/License/Usage -> 403",log);
			Assert.Contains("MixMaster got RootLicenseFetchComplete FAILURE",run.Output);
			// the capabilities' time moves on, the refused root licence's stays
			Assert.True(uint.Parse(Key(state,"ZAP.MixMaster.LastSuccessfulCapabilitiesRefetch"))>dayAgo);
			Assert.Equal(dayAgo.ToString(),Key(state,"ZAP.MixMaster.LastSuccessfulRootLicenseFetchYahoo"));
			Assert.Equal("1",Key(state,"Service.Capabilities.Radio.StreamDrmRadio"));
		}
	
		[Fact]
		public void TheDemoPlaysWhenIdleAndAKeyEndsIt()
		{
			// idle 8 s: the demo opens the menu, turns it to Radio and shows its image (2 s); the
			// user's turn back to Music ends it, so its next turn (3 s after its image) never comes
			string script="wait 11000\nscreen\nwait 1000\nscreen\nwheel -1\nwait 4500\nscreen\n";
			DeviceRun run=DeviceRun.Start(script,"DemonstrationManager.Enabled=1\nDemonstrationManager.Timeout=8000\n",quit: false,timeoutMs: 60000);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			Assert.Contains("wheel_top.png",screens[0]);
			Assert.Contains("text \"Radio\"",screens[0]);
			Assert.Contains("image asset:/System/Goodbye.png [0,0 240x320]",screens[0]+screens[1]);
			Assert.Contains("wheel_top.png",screens[2]);
			Assert.Contains("text \"Music\"",screens[2]);
		}
	}
}
