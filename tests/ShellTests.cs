using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace DeviceTests
{
	/// <summary>
	/// The shell jobs of the root applet on device events from standard input: the first-boot
	/// tour, the volume keys and the dock, the hold switch.
	/// </summary>
	[Collection("device")]
	public class ShellTests
	{
		[Fact]
		public void ANewDeviceShowsTheTourThenTheLauncher()
		{
			DeviceRun run=DeviceRun.Start("wait 3000\nscreen\nHome\nwait 500\nscreen\nSelect\nSelect\nSelect\nwait 800\nscreen\nHome\nwait 1500\nscreen\n",quit: false,newDevice: true);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			Assert.Equal(4,screens.Length);
			Assert.Contains("Tour01.png",screens[0]);
			Assert.Contains("text \"1 of 4\"",screens[0]);
			// the menu key is ignored while the tour is up
			Assert.Contains("text \"1 of 4\"",screens[1]);
			Assert.DoesNotContain("wheel_top.png",screens[1]);
			Assert.Contains("text \"4 of 4\"",screens[2]);
			// Home on the last page dismisses it and opens the launcher
			Assert.DoesNotContain("of 4\"",screens[3]);
			Assert.Contains("wheel_top.png",screens[3]);
		}

		[Fact]
		public void AUsedDeviceStartsWithoutTheTour()
		{
			DeviceRun run=DeviceRun.Start("wait 3000\nscreen\n",quit: false);
			Assert.DoesNotContain("Tour01.png",run.Screens[0]);
		}

		[Fact]
		public void VolumeKeysMuteAndTheDock()
		{
			DeviceRun run=DeviceRun.Start("wait 3000\nLouder\nwait 300\nscreen\nMute\nwait 300\nscreen\npress Louder\nwait 1200\nrelease Louder\nQuieter\nwait 2500\nscreen\n"
				+"dock on\nwait 500\nQuieter\nLouder\nwait 300\ndock off\nwait 500\nscreen\n",quit: false);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			// the overlay shows the level's mute state, and goes after its time
			Assert.Contains("sound_off_white.png",screens[0]);
			Assert.Contains("sound_on_white.png",screens[1]);
			Assert.DoesNotContain("sound_",screens[2]);
			string log=run.Output;
			Assert.True(Ordered(log,"volume: muted","volume: not muted"),log);
			// 40 % of 20 at the start; 2 a press; a held key repeats up to the maximum; Quieter; docked
			// the level is pinned at the maximum and the keys do nothing; undocking brings back 18
			Assert.Equal("10 12 14 16 18 20 18 20 18",string.Join(" ",Regex.Matches(log,"volume: level (\\d+)").Select(m => m.Groups[1].Value)));
			Assert.Contains("DockDetectEvent dock=True",log);
			Assert.Contains("DockDetectEvent dock=False",log);
		}

		[Fact]
		public void TheHoldSwitchSwallowsKeysAndTurnsTheScreenOff()
		{
			DeviceRun run=DeviceRun.Start("wait 3000\npress Hold\nwait 300\nHome\nwheel +1\nwait 300\nscreen\nwait 2500\nscreen\nrelease Hold\nwait 300\nHome\nwait 1000\nscreen\n",quit: false);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			Assert.Contains("text \"[HoldOnOverlay.zsb #0]\"",screens[0]);
			Assert.DoesNotContain("wheel_top.png",screens[0]);
			// the overlay ended with hold still on: the screen is off
			Assert.Contains("display off",screens[1]);
			// hold off gives the keys back
			Assert.Contains("wheel_top.png",screens[2]);
			Assert.DoesNotContain("HoldOnOverlay",screens[2]);
		}

		private static bool Ordered(string text,params string[] parts)
		{
			int at=0;
			foreach (string part in parts)
			{
				at=text.IndexOf(part,at);
				if (at<0) return false;
			}
			return true;
		}
	}
}
