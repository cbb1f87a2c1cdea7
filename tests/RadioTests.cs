using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace DeviceTests
{
	/// <summary>
	/// Internet radio with the service replacement's lineup: tuning a station, favourites and
	/// sources and the partner play log's upload.
	/// </summary>
	[Collection("device")]
	public class RadioTests : IClassFixture<ServiceReplacementFixture>
	{
		/// <value>joined to CafeFree through Get More Music's network list, then Radio from the launcher</value>
		const string ToRadio="wait 3000\nHome\nwait 500\nwheel +1\nwheel +1\nwait 300\nSelect\nwait 3000\nwheel +1\nSelect\nwait 6000\n"
			+"Home\nwait 500\nwheel -1\nwait 300\nSelect\nwait 3000\n";
		/// <value>from the sources: LaunchCast, then its category Jazz</value>
		const string ToJazz="Select\nwait 2000\nwheel +1\nSelect\nwait 2000\n";
		/// <value>after a view's text or image: shown on the screen at a size</value>
		const string AtSize=" \\[\\d+,\\d+ [1-9]\\d*x[1-9]\\d*\\]";

		private ServiceReplacementFixture _services;

		public RadioTests(ServiceReplacementFixture services)
		{
			_services=services;
		}

		private DeviceRun Run(string script,string registry="",Action<string> inspect=null)
		{
			return DeviceRun.Start(script,"Service.Primary="+_services.BaseURL+"\n"+registry,quit: false,timeoutMs: 120000,inspect: inspect);
		}

		[Fact]
		public void ATunedStationPlaysAndNowPlayingShowsIt()
		{
			// Featured hidden by its registry key: the one source left (LaunchCast) opens directly
			string script=ToRadio+"screen\nwheel +1\nSelect\nwait 2000\nscreen\nSelect\nwait 5000\nscreen\n";
			DeviceRun run=Run(script,"Valrolio.InternetRadio.Featured=false\n");
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			Assert.Matches("text \"Favorite stations\""+AtSize,screens[0]);
			Assert.Matches("text \"Jazz\""+AtSize,screens[0]);
			Assert.Matches("text \"Rock\""+AtSize,screens[0]);
			Assert.Matches("text \"0 \\[InternetRadio.zsb #2]\""+AtSize,screens[0]);
			Assert.DoesNotContain("text \"Stations on air now\"",screens[0]);
			Assert.Matches("text \"Blue Note Radio\""+AtSize,screens[1]);
			Assert.Matches("text \"Smooth Lane\""+AtSize,screens[1]);
			Assert.Matches("text \"Cool jazz all night\""+AtSize,screens[1]);
			// tuned through the conductor: the live item plays, its stream opened at the replacement
			Assert.Contains("radio: tuned Blue Note Radio",run.Output);
			Assert.Contains("player: playing",run.Output);
			Assert.DoesNotContain("player: end of the list",run.Output);
			Assert.Contains("radio: stream of Blue Note Radio open",run.Output);
			Assert.Contains("GET /Yahoo/Radio/GetStations -> 200",_services.Log);
			Assert.Contains("GET /Yahoo/Radio/Stream/JZ1 -> 200",_services.Log);
			// Now Playing: the station in the top panel with the service icon, what is on air, the progress
			Assert.Matches("image asset:/Valrolio.NowPlaying/BarTopWiFi.png"+AtSize,screens[2]);
			Assert.Matches("text \"Blue Note Radio\""+AtSize,screens[2]);
			Assert.Matches("image asset:/Valrolio.NowPlaying/YahooIcon.png"+AtSize,screens[2]);
			Assert.Matches("view"+AtSize+"\n\\s+colour 0xFFFFFFFF",screens[2].Replace("\r",""));
			Assert.Contains("text \"Walking Bass\"",screens[2]);
			Assert.Contains("text \"Mira Vale\"",screens[2]);
		}

		[Fact]
		public void FavouritesFollowTheDrawerAndAHiddenSourceIsGone()
		{
			// Jazz: the left drawer's Add to favourites on Blue Note Radio; LaunchCast's Favorite
			// stations lists it; there its Remove from favourites empties it; on the sources the
			// drawer's Hide source on LaunchCast leaves Featured, opened directly; Refresh all
			string favourite="Left\nwait 1000\nSelect\nwait 1500\nBack\nwait 1500\nwheel -1\nSelect\nwait 2000\nscreen\n";
			string remove="Left\nwait 1000\nSelect\nwait 1500\nscreen\n";
			string hide="Back\nwait 1500\nBack\nwait 1500\nLeft\nwait 1000\nSelect\nwait 2000\nscreen\n";
			string refresh="Left\nwait 1000\nSelect\nwait 3000\nscreen\n";
			string registry=null;
			DeviceRun run=Run(ToRadio+"screen\n"+ToJazz+favourite+remove+hide+refresh,
				inspect: root => registry=File.ReadAllText(Path.Combine(root,"zsm","registry.txt")));
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			Assert.Matches("text \"LaunchCast\""+AtSize,screens[0]);
			Assert.Matches("text \"Featured\""+AtSize,screens[0]);
			Assert.Matches("image asset:/Valrolio.InternetRadio/featured.png"+AtSize,screens[0]);
			// the favourite listed, counted on its category's row
			Assert.Contains("radio: Blue Note Radio in favourites",run.Output);
			Assert.Contains("text \"1 [InternetRadio.zsb #1]\"",screens[1]);
			Assert.Contains("text \"Blue Note Radio\"",screens[1]);
			// removed: the list is empty
			Assert.Contains("radio: Blue Note Radio out of favourites",run.Output);
			Assert.DoesNotContain("text \"Blue Note Radio\"",screens[2]);
			Assert.Contains("text \"No favorite stations yet\"",screens[2]);
			// LaunchCast hidden: its key written, Featured's stations shown
			Assert.Contains("Valrolio.InternetRadio.LaunchCast",registry);
			Assert.DoesNotContain("text \"Stations by genre\"",screens[3]);
			Assert.Contains("text \"Amp Radio\"",screens[3]);
			Assert.DoesNotContain("text \"Smooth Lane\"",screens[3]);
			// Refresh all asked the service again
			Assert.Equal(2,Regex.Matches(run.Output,"radio: lineup of 2 categories").Count);
			Assert.Contains("text \"Amp Radio\"",screens[4]);
		}

		[Fact]
		public void TheStationsPlaysAreLoggedAndUploaded()
		{
			// Blue Note Radio tuned; in Now Playing the drawer's favourite toggle; back to Jazz and
			// Smooth Lane tuned: the first play ends
			string script=ToRadio+ToJazz+"Select\nwait 4000\nLeft\nwait 1000\nSelect\nwait 1500\nBack\nwait 2000\nwheel +1\nSelect\nwait 8000\nscreen\n";
			DeviceRun run=Run(script);
			Assert.DoesNotContain("exception",run.Output);
			Assert.Contains("radio: Blue Note Radio in favourites",run.Output);
			Assert.Contains("radio: tuned Smooth Lane",run.Output);
			Assert.Contains("text \"Late Set\"",run.Screens[0]);
			// the device line, the play requests of both stations and the end of the first (a live
			// item has no expected duration: the code counts it completed, its seconds played)
			string log=_services.Log;
			Assert.Matches("POST /Yahoo/Logging/UploadLog\\?type=Partner&partner=Yahoo body: D,,192\\.168\\.1\\.23,2 \\| 0,\\d+,\\d+,8,Walking%20Bass,null,null,JZ1",log);
			Assert.Matches("UploadLog\\?type=Partner&partner=Yahoo body: (.* \\| )?1,\\d+,\\d+,\\d+,0,null",log);
			Assert.Matches("UploadLog\\?type=Partner&partner=Yahoo body: .*0,\\d+,\\d+,8,Late%20Set,null,null,JZ2",log);
			Assert.Contains("POST /Yahoo/Logging/UploadLog?type=Partner&partner=Yahoo -> 200",log);
		}
	}
}
