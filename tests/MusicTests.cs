using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace DeviceTests
{
	/// <summary>
	/// Music on the device: the library of the stand-in's sample content browsed and played (J7),
	/// Now Playing (J10), Play/Pause and Now Playing from anywhere (J6).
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

		[Fact]
		public void BrowseAnArtistsAlbumAndPlayASong()
		{
			// Mira Vale (the first artist) -> City Sleep (after "all songs") -> Neon Avenue
			DeviceRun run=DeviceRun.Start(ToArtists+"Select\nwait 1500\nwheel +1\nSelect\nwait 1500\nscreen\nSelect\nwait 2500\nscreen\nwait 2000\nscreen\n",quit: false);
			Assert.DoesNotContain("exception",run.Output);
			Assert.Contains("media: library filled",run.Output);
			string[] screens=run.Screens;
			Assert.Contains("text \"Neon Avenue\"",screens[0]);
			Assert.Contains("text \"Night Bus\"",screens[0]);
			Assert.DoesNotContain("text \"Paper Moons\" [115",screens[0]);
			Assert.Contains("player: playing",run.Output);
			Assert.Contains("screen Valrolio.NowPlaying",screens[1]);
			Assert.Contains("text \"Neon Avenue\"",screens[1]);
			Assert.Contains("text \"Mira Vale\"",screens[1]);
			Assert.Contains("text \"City Sleep\"",screens[1]);
			Assert.Matches("^00:0[0-9]$",Clock(screens[1]));
			Assert.True(string.CompareOrdinal(Clock(screens[2]),Clock(screens[1]))>0,Clock(screens[1])+" then "+Clock(screens[2]));
		}
	}
}
