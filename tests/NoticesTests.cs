using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace DeviceTests
{
	/// <summary>
	/// The system notices of ZenraNix's listeners: the USB cable and a WiFi profile from the PC,
	/// the SD card, sleep and the screen's power, a firmware upgrade.
	/// </summary>
	[Collection("device")]
	public class NoticesTests
	{
		/// <value>Music in the launcher, its main page</value>
		const string ToMusic="wait 3000\nHome\nwait 500\nSelect\nwait 2000\n";

		[Fact]
		public void TheCableShowsTheSyncAndAWiFiProfileFromThePCIsJoined()
		{
			// cable in (MTPPolicy claims USB again, the overlay while the PC connects); the PC copies
			// HomeNet's profile; then Get More Music, which needs a network
			string profile=Path.GetTempFileName();
			File.WriteAllText(profile,"<network>\n\t<name>HomeNet</name>\n\t<cipher>aes</cipher>\n\t<key>sunflower</key>\n</network>\n");
			string script="wait 3000\nusb on\nwait 700\nscreen\nwait 3000\nscreen\nusb wifi "+profile+"\nwait 1000\nHome\nwait 500\nwheel +2\nSelect\nwait 4000\nscreen\n";
			DeviceRun run=DeviceRun.Start(script,quit: false,timeoutMs: 90000);
			File.Delete(profile);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			// the USB resource claimed at the start and on the connect
			Assert.Equal(2,Regex.Matches(run.Output,"Why=RequestResource usb").Count);
			Assert.Matches("text \"\\[MtpStatusListener.zsb #[1-5]\\]\"",screens[0]);
			Assert.DoesNotContain("MtpStatusListener",screens[1]);
			// the profile's network is preferred: joined with its key, no list of networks
			Assert.Contains("wifi: network HomeNet from a configuration file",run.Output);
			Assert.Contains("wifi: joined HomeNet",run.Output);
			Assert.DoesNotContain("text \"CafeFree\"",screens[2]);
		}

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
		public void TheScreenDimsAndGoesOffAfterItsTimeoutAndComesOnAtAKey()
		{
			// the user's dim timeout 1 s: dimmed after 1 s, off 29 s later (on battery); then a key
			string script="wait 3000\nHome\nwait 500\nwheel +1\nwait 1500\nscreen\nwait 34000\nscreen\nLeft\nwait 1000\nscreen\n";
			DeviceRun run=DeviceRun.Start(script,"Timeout.Backlight.UserSelected=1000\n",quit: false,timeoutMs: 120000);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			Assert.Contains("text \"Radio\"",screens[0]);
			Assert.Contains("BacklightLevel=8, GraphicsPower=On",run.Output);
			Assert.Contains("display off",screens[1]);
			Assert.Contains("BacklightLevel=0, GraphicsPower=Off",run.Output);
			Assert.Contains("text \"Radio\"",screens[2]);
		}

		[Fact]
		public void PowerManagementHearsTheBatteryAndItsCharger()
		{
			// the battery nearly empty, then on a charger
			DeviceRun run=DeviceRun.Start("wait 3000\nbattery 3\nwait 1500\nbattery 60 charging\nwait 1500\n");
			Assert.DoesNotContain("exception",run.Output);
			Assert.Matches("BatteryStatus=Critical, [^\n]*BatteryLevel=3, [^\n]*ExternalPower=False, Why=BatteryChange",run.Output);
			Assert.Matches("BatteryStatus=Charging, [^\n]*BatteryLevel=60, [^\n]*ExternalPower=True, Why=BatteryChange",run.Output);
		}

		[Fact]
		public void PowerSleepsUntilItIsPressedAgainAndHeldItShutsDown()
		{
			// Power: asleep (a key is not seen) until Power; then Power held 5 s: the shutdown overlay,
			// and the device powers down
			string script="wait 3000\nPower\nwait 1500\nscreen\nSelect\nwait 500\nPower\nwait 2000\nscreen\npress Power\nwait 4800\nscreen\nscreen\nscreen\nscreen\n";
			DeviceRun run=DeviceRun.Start(script,quit: false,timeoutMs: 90000);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			Assert.Contains("display off",screens[0]);
			Assert.Contains("sleep: asleep until the power button is pressed",run.Output);
			Assert.Contains("sleep: woken by the power button",run.Output);
			Assert.DoesNotContain("display off",screens[1]);
			Assert.DoesNotContain("GoingToSleep.png",screens[1]);
			Assert.Contains(screens,screen => screen.Contains("image asset:/System/ShuttingDown.png"));
			Assert.Contains("Entering Coma Mode",run.Output);
			Assert.Equal(0,run.ExitCode);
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
