/*
 * Drives a device run with a script of waits, button presses, wheel turns and screen dumps, then
 * checks the run's output and each dumped screen in order.
 */
using System;
using Xunit;

namespace DeviceTests
{
	/// <summary>
	/// The launcher menu lists the applets of Zwitcher.config.xml, the wheel turns it,
	/// Select launches the chosen applet and Home brings the menu back.
	/// </summary>
	[Collection("device")]
	public class LauncherTests
	{
		[Fact]
		public void TurnSelectAndHome()
		{
			// The four screen commands give four dumps: the menu after Home, the menu after one
			// wheel step, the Settings applet after four more steps and Select, and the menu again
			// after Home.
			DeviceRun run=DeviceRun.Start("wait 3000\nHome\nwait 500\nscreen\nwheel +1\nwait 500\nscreen\nwheel +1\nwheel +1\nwheel +1\nwheel +1\nwait 500\nSelect\nwait 2000\nscreen\nHome\nwait 500\nscreen\n",quit: false);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			Assert.Equal(4,screens.Length);
			Assert.Contains("text \"Music\"",screens[0]);
			Assert.Contains("images asset:/Zwitcher/settings_70x70.png",screens[0]);
			Assert.Contains("text \"Radio\"",screens[1]);
			Assert.Contains("context Valrolio.Settings created",run.Output);
			Assert.Contains("screen Valrolio.Settings",screens[2]);
			// The menu's wheel image is missing while the applet fills the screen, and it returns
			// once Home is pressed.
			Assert.DoesNotContain("wheel_top.png",screens[2]);
			Assert.Contains("wheel_top.png",screens[3]);
			Assert.Contains("text \"Settings\"",screens[3]);
		}

		[Fact]
		public void AnApplicationWithNoAssemblyIsNotFound()
		{
			// The second argument sets startzapplet to an applet with no assembly, so no context
			// is created and the screen shows the not-found text instead.
			DeviceRun run=DeviceRun.Start("wait 3000\nscreen\n","ZAP.Config.startzapplet=NoSuchApplet\n");
			Assert.DoesNotContain("context NoSuchApplet created",run.Output);
			Assert.Contains("text \"ZAPlet not found: NoSuchApplet\"",run.Screens[0]);
		}
	}
}
