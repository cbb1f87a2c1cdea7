using System;
using Xunit;

namespace DeviceTests
{
	/// <summary>
	/// The system notices of ZenraNix's listeners: the SD card (J31), a firmware upgrade (J33).
	/// </summary>
	[Collection("device")]
	public class NoticesTests
	{
		/// <value>Music in the launcher, its main page</value>
		const string ToMusic="wait 3000\nHome\nwait 500\nSelect\nwait 2000\n";

		[Fact]
		public void ACardsSongsAreListedWhileItIsIn()
		{
			// card in (the overlay), then Music's Songs; card out: Music returns to its main page,
			// then Songs again
			string script=ToMusic+"card in\nscreen\nwait 2500\nwheel +4\nSelect\nwait 1500\nscreen\ncard out\nwait 2500\nscreen\nSelect\nwait 1500\nscreen\n";
			DeviceRun run=DeviceRun.Start(script,quit: false,timeoutMs: 90000);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			Assert.Contains("text \"[SDCardOverlay.zsb #0]\"",screens[0]);
			Assert.Contains("text \"10 [LibraryBrowser2.zsb #21]\"",screens[0]);
			Assert.Contains("text \"Amber Skies\"",screens[1]);
			Assert.Contains("text \"Juno Park\"",screens[1]);
			Assert.DoesNotContain("SDCardOverlay",screens[1]);
			Assert.Contains("text \"[LibraryBrowser2.zsb #0]\" [0,0",screens[2]);
			Assert.Contains("text \"8 [LibraryBrowser2.zsb #21]\"",screens[2]);
			Assert.DoesNotContain("text \"Amber Skies\"",screens[3]);
			Assert.Contains("text \"Blue Hour\"",screens[3]);
		}

		[Fact]
		public void AnUpgradeShowsItsStatesThenPowersDownAtTheNextSleep()
		{
			// a ZAP upgrade: a screen in each of its states (3 s each), then after it the power button
			string script="wait 3000\nupgrade ZAP\nwait 1200\nscreen\n"+string.Concat(System.Linq.Enumerable.Repeat("wait 2700\nscreen\n",4))+"Power\nwait 5000\nscreen\n";
			DeviceRun run=DeviceRun.Start(script,quit: false,timeoutMs: 90000);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			// Downloading (#4), the ZAP being processed (#1), Transferring (#6), Verifying (#5), then gone
			string[] messages={ "#4","#1","#6","#5" };
			for (int i=0; i<4; i++)
			{
				Assert.Contains("text \"[UpgradeAlert.zsb "+messages[i]+"]\" [0,408",screens[i]);
				Assert.Contains("text \"[UpgradeAlert.zsb #0]\" [0,444",screens[i]);
			}
			Assert.DoesNotContain("UpgradeAlert.zsb",screens[4]);
			// the sleep after a successful upgrade powers the device down: the program ends
			Assert.Contains("Entering Coma Mode",run.Output);
			Assert.DoesNotContain("didn't respond in time",run.Output);
			Assert.Equal(5,screens.Length);
			Assert.Equal(0,run.ExitCode);
		}
	}
}
