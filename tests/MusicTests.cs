using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace DeviceTests
{
	/// <summary>
	/// Music on the device: the library of the stand-in's sample content browsed and played,
	/// Now Playing, Play/Pause and Now Playing from anywhere.
	/// </summary>
	[Collection("device")]
	public class MusicTests
	{
		/// <value>Music in the launcher, then its Artists page</value>
		const string ToArtists="wait 3000\nHome\nwait 500\nSelect\nwait 2000\nwheel +1\nwheel +1\nSelect\nwait 1500\n";

		/// <returns>the playing time Now Playing shows (its digits are one view each), e.g. "00:05"</returns>
		public static string Clock(string screen)
		{
			return string.Concat(Regex.Matches(screen,"text \"([0-9:])\"").Select(m => m.Groups[1].Value));
		}

		/// <value>from the Artists page: Mira Vale -> City Sleep -> Neon Avenue plays, in Now Playing</value>
		const string PlayNeonAvenue="Select\nwait 1500\nwheel +1\nSelect\nwait 1500\nSelect\nwait 2500\n";

		[Fact]
		public void BrowseAnArtistsAlbumAndPlayASong()
		{
			// the Artists and Genres pages; Mira Vale (the first artist) -> City Sleep (after "all
			// songs") -> Neon Avenue; then back on the main page, Shuffle All and Next through all
			// eight songs
			string names="screen\nBack\nwait 1000\nwheel +3\nSelect\nwait 1500\nscreen\nBack\nwait 1000\nwheel -3\nSelect\nwait 1500\n";
			string shuffleAll="Back\nwait 1000\nBack\nwait 1000\nBack\nwait 1000\nBack\nwait 1000\nwheel -2\nSelect\nwait 2500\nscreen\n"+string.Concat(Enumerable.Repeat("Next\nwait 800\nscreen\n",7));
			DeviceRun run=DeviceRun.Start(ToArtists+names+"Select\nwait 1500\nwheel +1\nSelect\nwait 1500\nscreen\nSelect\nwait 2500\nscreen\nwait 2000\nscreen\n"+shuffleAll,quit: false,timeoutMs: 90000);
			Assert.DoesNotContain("exception",run.Output);
			Assert.Contains("media: library filled",run.Output);
			string[] screens=run.Screens;
			// the artists and genres by name
			foreach (string artist in new[] { "Mira Vale","Otto Brandt Trio","The Harbour Lights" })
				Assert.Contains("text \""+artist+"\"",screens[0]);
			foreach (string genre in new[] { "Electronic","Folk","Jazz" })
				Assert.Contains("text \""+genre+"\"",screens[1]);
			// Shuffle All: every song once, not in the list's (title) order, the shuffle icon lit
			string[] played=screens.Skip(5).Select(s => Regex.Match(s,"text \"([^\"]*)\" \\[5,83 ").Groups[1].Value).ToArray();
			string[] songs={ "Blue Hour","Lanterns","Morning Tide","Neon Avenue","Night Bus","Old Pier","Paper Moons","Walking Bass" };
			Assert.Equal(songs,played.OrderBy(t => t,StringComparer.Ordinal));
			Assert.NotEqual(songs,played);
			Assert.Contains("Shuffle.png [5,30 40x21]\n",screens[5]);
			Assert.DoesNotContain("Shuffle.png [5,30 40x21]\n",screens[3]);
			screens=screens.Skip(2).ToArray();
			Assert.Contains("text \"Neon Avenue\"",screens[0]);
			Assert.Contains("text \"Night Bus\"",screens[0]);
			Assert.DoesNotContain("text \"Paper Moons\" [115",screens[0]);
			Assert.Contains("player: playing",run.Output);
			Assert.Contains("screen Valrolio.NowPlaying",screens[1]);
			Assert.Contains("text \"Neon Avenue\"",screens[1]);
			Assert.Contains("text \"Mira Vale\"",screens[1]);
			Assert.Contains("text \"City Sleep\"",screens[1]);
			Assert.Matches("^00:0[0-9]$",Clock(screens[1]));
			// the progress panel (state and time) on the screen, under the song
			Assert.Contains("text \"Playing\" [0,151 ",screens[1]);
			Assert.Contains("view [125,186 230x35]",screens[1]);
			Assert.True(string.CompareOrdinal(Clock(screens[2]),Clock(screens[1]))>0,Clock(screens[1])+" then "+Clock(screens[2]));
		}

		[Fact]
		public void NowPlayingNextPauseShuffleAndBack()
		{
			DeviceRun run=DeviceRun.Start(ToArtists+PlayNeonAvenue+"Next\nwait 1500\nscreen\nPrevious\nwait 1500\nscreen\nPlayPause\nwait 1000\nscreen\nwait 1500\nscreen\nPlayPause\nwait 500\n"
				+"Left\nwait 1000\nSelect\nwait 800\nSelect\nwait 1000\nscreen\nBack\nwait 1000\nscreen\n",quit: false);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			// Next plays the album's next song
			Assert.Contains("text \"Night Bus\"",screens[0]);
			Assert.DoesNotContain("text \"Neon Avenue\"",screens[0]);
			// Previous in its first seconds plays the one before
			Assert.Contains("text \"Neon Avenue\"",screens[1]);
			Assert.DoesNotContain("text \"Night Bus\"",screens[1]);
			screens=screens.Skip(1).ToArray();
			// paused, the time holds
			Assert.Contains("player: paused",run.Output);
			Assert.Contains("PlayPointPause.png",screens[1]);
			Assert.Equal(Clock(screens[1]),Clock(screens[2]));
			// the drawer's shuffle option turns shuffle on (its icon no longer dimmed)
			Assert.Contains("Shuffle.png [5,30 40x21]\n",screens[3]);
			Assert.Contains("PlayPointPlay.png",screens[3]);
			// Back goes to the app that started the music
			Assert.Contains("screen Valrolio.LibraryBrowser",screens[4]);
			Assert.DoesNotContain("screen Valrolio.NowPlaying",screens[4]);
		}

		[Fact]
		public void PlayPauseAndIdleReachTheMusicFromAnotherApp()
		{
			// Settings (the last of the launcher's items) handles neither Play/Pause nor its idle time
			string toSettings="Home\nwait 500\n"+string.Concat(Enumerable.Repeat("wheel +1\n",6))+"wait 500\nSelect\nwait 2000\n";
			DeviceRun run=DeviceRun.Start(ToArtists+PlayNeonAvenue+toSettings+"screen\nPlayPause\nwait 1000\nPlayPause\nwait 6000\nscreen\n","ZAP.Config.applongtimeout=3000\n",quit: false);
			Assert.DoesNotContain("exception",run.Output);
			Assert.Contains("screen Valrolio.Settings",run.Screens[0]);
			Assert.True(Regex.IsMatch(run.Output,"player: playing(.|\n)*player: paused(.|\n)*player: playing"),run.Output);
			// idle with music loaded: Now Playing
			Assert.Contains("screen Valrolio.NowPlaying",run.Screens[1]);
			Assert.Contains("text \"Neon Avenue\"",run.Screens[1]);
		}

		[Fact]
		public void AtTheEndOfASongTheNextOnePlays()
		{
			// The Harbour Lights -> Salt and Stone -> Lanterns (9 s), then Old Pier
			DeviceRun run=DeviceRun.Start(ToArtists+"wheel +1\nwheel +1\nSelect\nwait 1500\nwheel +1\nSelect\nwait 1500\nwheel +1\nSelect\nwait 2000\nscreen\nwait 9000\nscreen\n",quit: false);
			Assert.DoesNotContain("exception",run.Output);
			Assert.Contains("text \"Lanterns\"",run.Screens[0]);
			Assert.Contains("player: next item",run.Output);
			Assert.Contains("text \"Old Pier\"",run.Screens[1]);
			Assert.Contains("PlayPointPlay.png",run.Screens[1]);
		}
	}
}
