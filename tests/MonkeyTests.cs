using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace DeviceTests
{
	/// <summary>
	/// The UI monkey, started from Settings › Debug › Monkey Land: its input is random (seeded
	/// from the clock), so the test asserts only what holds for any seed.
	/// </summary>
	[Collection("device")]
	public class MonkeyTests
	{
		/// <value>Settings, Debug (shown by its registry key), Monkey Land, Photos/Video Monkey: On</value>
		const string ToPhotosVideoMonkey="wait 3000\nHome\nwait 500\nwheel +5\nSelect\nwait 3000\nwheel +5\nSelect\nwait 1500\nwheel +7\nSelect\nwait 1500\nwheel +1\nSelect\nwait 1500\nwheel -1\nSelect\nwait 4000\n";

		[Fact]
		public void PhotosVideoMonkeyBringsTheMediaBrowserBackWhenTheUserIsTakenElsewhere()
		{
			// five times Music, the launcher's first item (the monkey's own input may turn the menu or
			// swallow a key, so one of them is enough), then five screens, two seconds apart
			string elsewhere=string.Concat(Enumerable.Repeat("Home\nwait 1000\nwheel -9\nwait 1500\nSelect\nwait 5000\n",5));
			string screens=string.Concat(Enumerable.Repeat("wait 2000\nscreen\n",5));
			DeviceRun run=DeviceRun.Start(ToPhotosVideoMonkey+elsewhere+screens,"OBLAVAN.DebugMenu=1\n",quit: false,timeoutMs: 150000);
			int start=run.Output.IndexOf("Starting UI Monkey");
			Assert.True(start>=0,run.Output);
			// an app was asked for while another than the media browser was in front (ZenraNix
			// logs the app it leaves; Settings' own request for the media browser may come after
			// the monkey's start)
			Assert.Matches(@"\[Preload\] Valrolio\.(?!MediaBrowser=|Settings=)\w+=",run.Output.Substring(start));
			// and the media browser is in front again, alone among the applets, in one of the last
			// screens (the monkey may have just left it in another)
			Assert.Contains(run.Screens,screen => screen.Contains("screen Valrolio.MediaBrowser ") &&
				Regex.Matches(screen,@"screen Valrolio\.").Count==1);
		}
	}
}
