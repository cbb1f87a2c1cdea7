using System;
using Xunit;

namespace DeviceTests
{
	/// <summary>
	/// The device software starts on the firmware stand-in, as the README starts it, up to
	/// the launcher, and quitzap ends it with 0.
	/// </summary>
	[Collection("device")]
	public class StartTests
	{
		[Fact]
		public void StartsUpToTheLauncherAndQuits()
		{
			DeviceRun run=DeviceRun.Start("wait 4000\nscreen\n");
			Assert.Equal(0,run.ExitCode);
			Assert.DoesNotContain("exception",run.Output);
			// ZRegistry's component before ZAPManager's (which creates the root applet's context),
			// and the root applet before the launcher it sublaunches.
			int registry=run.Output.IndexOf("store: registry:");
			int root=run.Output.IndexOf("context ZenraNix created");
			int launcher=run.Output.IndexOf("context Zwitcher created");
			Assert.True(0<=registry && registry<root && root<launcher,run.Output);
			Assert.Contains("screen Zwitcher 240x320",run.Output);
		}
	}
}
