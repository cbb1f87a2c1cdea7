using System;
using Xunit;

namespace DeviceTests
{
	/// <summary>
	/// Keeping the music library: the library's drawer options remove songs and albums from the
	/// media library, and save a mix as a playlist, which MixMaster uploads to the service.
	/// </summary>
	[Collection("device")]
	public class LibraryTests : IClassFixture<ServiceReplacementFixture>
	{
		/// <value>Music in the launcher, its main page</value>
		const string ToMusic="wait 3000\nHome\nwait 500\nSelect\nwait 2000\n";

		private ServiceReplacementFixture _services;

		public LibraryTests(ServiceReplacementFixture services)
		{
			_services=services;
		}

		[Fact]
		public void RemovedSongAndAlbumAreGoneFromTheListsAlsoAfterARestart()
		{
			// Songs: the left drawer's Remove song on the first (Blue Hour); Albums: Remove album on
			// the first (City Sleep: Neon Avenue, Night Bus)
			string remove="wheel +4\nSelect\nwait 1500\nLeft\nwait 1000\nSelect\nwait 1500\nscreen\nBack\nwait 1000\nwheel -1\nSelect\nwait 1500\nLeft\nwait 1000\nSelect\nwait 1500\nscreen\n";
			DeviceRun run=DeviceRun.Start(ToMusic+remove,quit: false,timeoutMs: 90000,restart: ToMusic+"screen\nwheel +4\nSelect\nwait 1500\nscreen\n");
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			Assert.DoesNotContain("text \"Blue Hour\"",screens[0]);
			Assert.Contains("text \"Walking Bass\"",screens[0]);
			Assert.DoesNotContain("text \"City Sleep\"",screens[1]);
			Assert.Contains("text \"Late Set\"",screens[1]);
			// after the restart: the main page counts 5 songs, the Songs list has neither
			Assert.Contains("text \"5 [LibraryBrowser2.zsb #21]\"",screens[2]);
			foreach (string gone in new[] { "Blue Hour","Neon Avenue","Night Bus" })
				Assert.DoesNotContain("text \""+gone+"\"",screens[3]);
			Assert.Contains("text \"Morning Tide\"",screens[3]);
		}

		[Fact]
		public void AMixSavedAsAPlaylistIsListedAndUploaded()
		{
			// joined to CafeFree through Get More Music, then Music's Playlists & Mixes: Evening Mix
			// opened, its first song played (Now Playing, then Back), and left (its page comes back
			// with the mix highlighted and its drawer tab), then the drawer's Save as playlist
			string join="wait 3000\nHome\nwait 500\nwheel +1\nwheel +1\nwait 300\nSelect\nwait 3000\nwheel +1\nSelect\nwait 6000\n";
			string save="Home\nwait 500\nwheel -1\nwheel -1\nwait 300\nSelect\nwait 2000\nwheel +1\nSelect\nwait 2500\nwheel +1\nSelect\nwait 1500\nSelect\nwait 2500\nBack\nwait 1500\nBack\nwait 1500\nLeft\nwait 1500\nSelect\nwait 8000\nscreen\n";
			DeviceRun run=DeviceRun.Start(join+save,"Service.Primary="+_services.BaseURL+"\n",quit: false,timeoutMs: 120000);
			Assert.DoesNotContain("exception",run.Output);
			Assert.Contains("wifi: joined CafeFree",run.Output);
			Assert.Contains("player: playing",run.Output);
			// the mix became the playlist of the same name, with its two songs
			Assert.Contains("text \"Evening Mix\"",run.Screens[0]);
			Assert.Contains("text \"2 [LibraryBrowser2.zsb #21]\"",run.Screens[0]);
			Assert.Contains("POST /Yahoo/Music/MakePlaylist?src=lcp body: <?xml version=\"1.0\" encoding=\"utf-8\"?><zsi:Playlist xmlns:zsi=\"http://services.example/webservices/\" Name=\"Evening Mix\" ><zsi:TrackList></zsi:TrackList></zsi:Playlist>",_services.Log);
			Assert.Contains("POST /Yahoo/Music/MakePlaylist?src=lcp -> 200",_services.Log);
		}
	}
}
