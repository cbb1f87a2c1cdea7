using System;
using Xunit;

namespace DeviceTests
{
	/// <summary>
	/// Get More Music with the service replacement's catalog: browsing a category and previewing a
	/// track, the artist search. Each joins the open network CafeFree from the app's
	/// network list first; the catalog loads once the network is up.
	/// </summary>
	[Collection("device")]
	public class GetMoreMusicTests : IClassFixture<ServiceReplacementFixture>
	{
		private const string JoinCafeFree="wait 3000\nHome\nwait 500\nwheel +1\nwheel +1\nwait 300\nSelect\nwait 3000\nwheel +1\nSelect\nwait 6000\n";

		private ServiceReplacementFixture _services;

		public GetMoreMusicTests(ServiceReplacementFixture services)
		{
			_services=services;
		}

		[Fact]
		public void ACategoryListsItsTracksAndATrackPlaysAsAPreview()
		{
			// the catalog, Top tracks (second), its first track
			string script=JoinCafeFree+"screen\nwheel +1\nSelect\nwait 3000\nscreen\nSelect\nwait 4000\nscreen\n";
			DeviceRun run=DeviceRun.Start(script,"Service.Primary="+_services.BaseURL+"\n",quit: false,timeoutMs: 90000);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			Assert.Contains("GET /Yahoo/Music/GetCategory?id=music -> 200",_services.Log);
			Assert.Contains("text \"New albums\"",screens[0]);
			Assert.Contains("text \"Find an artist\"",screens[0]);
			Assert.Contains("GET /Yahoo/Music/GetCategory?id=top_tracks -> 200",_services.Log);
			Assert.Contains("text \"Porch Light\"",screens[1]);
			Assert.Contains("text \"Ferry Song\"",screens[1]);
			// streamed: the player plays it and Now Playing shows it
			Assert.Contains("player: playing",run.Output);
			Assert.Contains("screen Valrolio.NowPlaying",screens[2]);
			Assert.Contains("text \"Porch Light\"",screens[2]);
			Assert.Contains("text \"Benny Okafor Quartet\"",screens[2]);
		}

		[Fact]
		public void TwoLettersSuggestAnArtistWhoseAlbumsTheSearchLists()
		{
			// Find an artist (fourth); "A", "D" on the keyboard, then the suggestion
			string script=JoinCafeFree+"wheel +3\nSelect\nwait 2000\nSelect\nwheel +3\nSelect\nwait 1500\nscreen\nSelect\nwait 3000\nscreen\n";
			DeviceRun run=DeviceRun.Start(script,"Service.Primary="+_services.BaseURL+"\n",quit: false,timeoutMs: 90000);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			// the dictionary's suggestion for "AD", its matched part, and no other artist
			Assert.Contains("text \"AD\"",screens[0]);
			Assert.Contains("text \"Ada Sparrow\"",screens[0]);
			Assert.Contains("text \"Ad\"",screens[0]);
			Assert.DoesNotContain("Benny Okafor",screens[0]);
			// the search asks the service and lists the artist's albums
			Assert.Contains("GET /Yahoo/Music/SearchAlbums?artist=Ada%20Sparrow&exact=1 -> 200",_services.Log);
			Assert.Contains("text \"Glass Gardens\"",screens[1]);
			Assert.Contains("text \"2006\"",screens[1]);
			Assert.Contains("text \"Northern Lines\"",screens[1]);
			Assert.DoesNotContain("Blue Porch",screens[1]);
		}

		[Fact]
		public void GetAlbumFromTheDrawerDownloadsTheAlbumIntoTheLibrary()
		{
			// New albums, Glass Gardens opened and left (its page comes back with the album
			// highlighted and its drawer tab), then the right drawer's Get album
			string script=JoinCafeFree+"Select\nwait 3000\nSelect\nwait 3000\nBack\nwait 1500\nRight\nwait 1000\nscreen\nSelect\nwait 10000\nscreen\n";
			DeviceRun run=DeviceRun.Start(script,"Service.Primary="+_services.BaseURL+"\n",quit: false,timeoutMs: 120000);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			// the drawer offers Get album and Find more from artist
			Assert.Contains("text \"[DrawerOptionStrings.zsb #3]\"",screens[0]);
			Assert.Contains("text \"[DrawerOptionStrings.zsb #9]\"",screens[0]);
			// the album's tracks are downloaded from the service (src: gmd) into the library
			foreach (string id in new[] { "tr_glass1","tr_glass2" })
			{
				Assert.Contains("GET /Yahoo/Music/GetMedia?id="+id+"&src=gmd -> 200",_services.Log);
				Assert.Contains("download: MixMaster:"+id+" done",run.Output);
			}
			Assert.Contains("mixmaster: \"Glass Gardens\" is in the library",run.Output);
			Assert.Contains("mixmaster: \"Paper Kite\" is in the library",run.Output);
		}
	}
}
