using System;
using System.Linq;
using Xunit;

namespace DeviceTests
{
	/// <summary>
	/// The download queue: the sample content's pending requests (Glass Garden, known to the
	/// service replacement; Static Rain, unknown to it) and past failure (Copper Sky, the device was
	/// full), in Music's download manager; the failure retried; the requests done by the MixMaster
	/// worker once a network is joined, the downloads in the library until the licence service
	/// refuses their licences, which makes them failures, as the unknown track is. Downloads
	/// paused while the network is gone and resumed when it is back.
	/// </summary>
	[Collection("device")]
	public class DownloadTests : IClassFixture<ServiceReplacementFixture>
	{
		private ServiceReplacementFixture _services;

		public DownloadTests(ServiceReplacementFixture services)
		{
			_services=services;
		}

		[Fact]
		public void QueuedDownloadsCompleteAndFailOnTheirRefusedLicencesAndAFailureIsRetried()
		{
			// Music, its download manager (the last row), Static Rain's drawer: Get song now; then
			// "Unable to download" (after the two pending songs), the failure's drawer, Retry
			string script="wait 3000\nHome\nwait 800\nSelect\nwait 4000\nwheel +6\nwait 500\nSelect\nwait 4000\nscreen\n"
				+"wheel +1\nwait 300\nLeft\nwait 2000\nwheel +1\nSelect\nwait 2000\n"
				+"wheel +2\nwait 500\nSelect\nwait 4000\nscreen\nLeft\nwait 3000\nscreen\nSelect\nwait 3000\n"
				// Get More Music asks for a network: HomeNet with its key; the worker's first sync
				// comes a minute after the connect
				+"Home\nwait 800\nwheel +2\nwait 300\nSelect\nwait 3000\nSelect\nwait 2000\n"+NetworkTests.Type("sunflower")+"Right\nwait 4000\nscreen\nwait 85000\n"
				// Music again (on the download manager's row): Songs, then the download manager's
				// "Unable to download"
				+"Home\nwait 800\nwheel -2\nwait 500\nSelect\nwait 4000\nwheel -2\nwait 500\nSelect\nwait 4000\nscreen\n"
				+"Back\nwait 2000\nwheel +2\nwait 500\nSelect\nwait 4000\nwheel +2\nwait 500\nSelect\nwait 4000\nscreen\n";
			DeviceRun run=DeviceRun.Start(script,"Service.Primary="+_services.BaseURL+"\nService.connect.delay=100000\n",quit: false,timeoutMs: 300000);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			string log=_services.Log;
			// the queue before a network: the two pending songs and one failure
			Assert.Contains("mixmaster: 2 pending requests, 1 failures",run.Output);
			Assert.Contains("text \"Glass Garden\"",screens[0]);
			Assert.Matches("text \"Static Rain\" \\[74,",screens[0]);
			Assert.Matches("text \"1 \\[LibraryBrowser2.zsb #33\\]\" \\[74,",screens[0]);
			// Music's row for the download manager (slid off to the left): its two lower lines one below the other
			Assert.Contains("text \"2 [LibraryBrowser2.zsb #69]\" [-158,191 156x15]\n",screens[0]);
			Assert.Contains("text \"[LibraryBrowser2.zsb #81]\" [-158,206 156x15]\n",screens[0]);
			// the failure with its reason (the device was full), its drawer's Retry, retried
			Assert.Contains("text \"Copper Sky\"",screens[1]);
			Assert.Contains("text \"[LibraryBrowser2.zsb #93]\"",screens[1]);
			Assert.Contains("text \"[LibraryBrowser2.zsb #75]\"",screens[2]);
			Assert.Contains("mixmaster: retry of failure 1 queued",run.Output);
			Assert.Contains("wifi: joined HomeNet",run.Output);
			// the worker asks the service for each queued track, Static Rain (got now) first, and
			// downloads the known ones
			Assert.True(log.IndexOf("GetDownloadableTrack?trackId=T1002")<log.IndexOf("GetDownloadableTrack?trackId=T1001"),log);
			Assert.Contains("GET /Yahoo/Music/GetDownloadableTrack?trackId=T1001&src=gmd -> 200",log);
			Assert.Contains("GET /Yahoo/Music/GetTrackFile?trackId=T1001&src=gmd -> 200",log);
			Assert.Contains("download: MixMaster:T1001 done",run.Output);
			Assert.Contains("mixmaster: \"Glass Garden\" is in the library",run.Output);
			Assert.Contains("GET /Yahoo/Music/GetTrackFile?trackId=T1003 -> 200",log);
			Assert.Contains("download: MixMaster:T1003 done",run.Output);
			Assert.Contains("mixmaster: \"Copper Sky\" is in the library",run.Output);
			// the unknown track is a failure
			Assert.Contains("GET /Yahoo/Music/GetDownloadableTrack?trackId=T1002&src=gmd -> 404",log);
			Assert.Contains("mixmaster: failed TrackRequest T1002",run.Output);
			// their licences are refused (DRM_FAILURE): the worker takes them out of the library
			// and lists them as failures, beside the unknown track
			Assert.Contains("GET /Yahoo/License/Track?trackId=T1001 -> 403",log);
			Assert.Contains("mixmaster: failed TrackRequest T1001 \"Glass Garden\" (error 1, result -10)",run.Output);
			Assert.DoesNotContain("Glass Garden",screens[4]);
			Assert.DoesNotContain("Copper Sky",screens[4]);
			Assert.Contains("text \"Neon Avenue\"",screens[4]);
			Assert.Matches("text \"Static Rain\" \\[74,[^\n]*\n[^\n]*\n[^\n]*text \"\\[LibraryBrowser2.zsb #88\\]\"",screens[5]);
			Assert.Matches("text \"Copper Sky\" \\[74,[^\n]*\n[^\n]*\n[^\n]*text \"\\[LibraryBrowser2.zsb #87\\]\"",screens[5]);
		}

		[Fact]
		public void ADownloadPausesWhileTheNetworkIsGoneAndIsDoneOnceTheUserConnectsAgain()
		{
			// CafeFree through Get More Music; New albums, Northern Lines (its first track's file
			// comes slowly) opened and left, the right drawer's Get album
			string script="wait 3000\nHome\nwait 500\nwheel +2\nwait 300\nSelect\nwait 3000\nwheel +1\nSelect\nwait 6000\n"
				+"Select\nwait 3000\nwheel +1\nSelect\nwait 3000\nBack\nwait 1500\nRight\nwait 1000\nSelect\nwait 4000\n"
				// Power: the device sleeps, its WiFi powered off; Power again wakes it
				+"Power\nwait 3000\nPower\nwait 3000\n"
				// Music's download manager (the last row), Glass Garden's drawer (after the album's two
				// downloads): Remove from list; the drawer's "Connect and start downloads"
				+"Home\nwait 800\nwheel -2\nwait 500\nSelect\nwait 4000\nwheel +6\nwait 500\nSelect\nwait 4000\nscreen\n"
				+"wheel +2\nwait 300\nLeft\nwait 2000\nwheel +2\nSelect\nwait 2000\nscreen\n"
				+"Left\nwait 2000\nscreen\nSelect\nwait 45000\nscreen\n";
			DeviceRun run=DeviceRun.Start(script,"Service.Primary="+_services.BaseURL+"\nService.connect.delay=100000\n",quit: false,timeoutMs: 180000);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			string log=_services.Log;
			// the network goes with the sleep: the download in flight is paused, its transfer
			// broken off, and the download WiFi manager lets go of the user's request
			Assert.Contains("sleep: asleep until the power button is pressed",run.Output);
			Assert.Contains("download: MixMaster:tr_north1 paused",run.Output);
			Assert.Contains("GET /Yahoo/Music/GetMedia?id=tr_north1&src=gmd broken off",log);
			Assert.Contains("log [OppConnection] DownloadManager: WiFi has gone away.",run.Output);
			// the download manager lists the album's tracks, not connected, and offers to connect
			Assert.Contains("text \"Ferry Song\"",screens[0]);
			Assert.Contains("text \"Cold Coast\"",screens[0]);
			Assert.Contains("text \"[LibraryBrowser2.zsb #81]\"",screens[0]);
			// removed from the list, Glass Garden is off the page at once
			Assert.Contains("text \"Glass Garden\"",screens[0]);
			Assert.DoesNotContain("text \"Glass Garden\"",screens[1]);
			Assert.Contains("text \"Static Rain\"",screens[1]);
			screens=screens.Skip(1).ToArray();
			Assert.Contains("text \"[LibraryBrowser2.zsb #63]\"",screens[1]);
			// the user's request joins CafeFree again; the downloads resume, the paused one from
			// its start, and WiFi is kept up for them while they run (on battery)
			Assert.Contains("log [OppConnection] DownloadManager: UserRequestsDownloads.",run.Output);
			Assert.Matches("(?s)tr_north1 paused.*wifi: joined CafeFree.*tr_north1 started.*tr_north1 done 13",run.Output);
			Assert.Contains("GET /Yahoo/Music/GetMedia?id=tr_north1&src=gmd sent",log);
			Assert.Contains("download: MixMaster:tr_north2 done",run.Output);
			Assert.Contains("DownloadManager: UserRequestsDownloads battery power & userAskedForDownloads.",run.Output);
			Assert.DoesNotContain("[LibraryBrowser2.zsb #81]",screens[2]);
			// its licence is refused as every licence is: it leaves the library as a failure
			Assert.Contains("mixmaster: failed TrackRequest tr_north1 \"Ferry Song\" (error 1, result -10)",run.Output);
		}
	}
}
