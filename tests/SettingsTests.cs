using System;
using System.IO;
using System.Reflection;
using Xunit;

namespace DeviceTests
{
	/// <summary>
	/// Settings and the data browser of its debug menu: a setting changed is
	/// shown again after a restart, the parental-control PIN, the device's information, reset and
	/// erase, the debug menu and browsing the data tree.
	/// </summary>
	[Collection("device")]
	public class SettingsTests
	{
		/// <value>Settings in the launcher, its main page (Audio, Display, Info, Music mixes,
		/// Reset/Erase, and Debug when shown)</value>
		const string ToSettings="wait 3000\nHome\nwait 500\nwheel +5\nSelect\nwait 3000\n";

		/// <value>from the main page: Info, then Memory</value>
		const string ToMemory="wheel +2\nSelect\nwait 1500\nwheel +1\nSelect\nwait 2500\nscreen\n";

		[Fact]
		public void DeepLinkOpensTheEqualizerInFrontAtEachStartAndChangesAreShownAfterARestart()
		{
			// each start opens Settings on Audio › Equalizer (the start applet's deep link), in
			// front: Bass; Music mixes › Repeat: On
			string deepLink="ZAP.Config.startzapplet=Valrolio.Settings\nZAP.Config.startzappletargs=--path=[ValrolioSettingsStrings.zsb #5]/[ValrolioSettingsStrings.zsb #6]\n";
			string change="wait 3000\nscreen\nwheel +1\nSelect\nwait 1500\nBack\nwait 1000\nwheel +3\nSelect\nwait 1500\nSelect\nwait 1500\nwheel -1\nSelect\nwait 1500\nscreen\n";
			string again="wait 3000\nscreen\nBack\nwait 1000\nscreen\nBack\nwait 1000\nscreen\nwheel +3\nSelect\nwait 1500\nscreen\n";
			DeviceRun run=DeviceRun.Start(change,deepLink,quit: false,timeoutMs: 90000,restart: again);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			foreach (int start in new[] { 0,2 })
			{
				Assert.DoesNotContain("screen Valrolio.NowPlaying",screens[start]);
				Assert.Contains("text \"[ValrolioSettingsStrings.zsb #6]\" [14,0 ",screens[start]);
			}
			Assert.Contains("text \"[ValrolioSettingsStrings.zsb #0]\" [80,42",screens[1]);
			// after the restart: Bass; no debug menu without its key; Repeat On
			Assert.Contains("Equalizer/Bass.png (missing) [19,16",screens[3]);
			Assert.Contains("text \"[ValrolioSettingsStrings.zsb #8]\" [80,42",screens[3]);
			Assert.DoesNotContain("text \"Debug\"",screens[4]);
			Assert.Contains("text \"[ValrolioSettingsStrings.zsb #0]\" [80,42",screens[5]);
		}

		/// <summary>The first commit's own fixture of the parental control, with its SetUp and
		/// TearDown, on the stand-in's PIN: a wrong PIN is refused, a locked control can't be
		/// disabled or given another PIN.</summary>
		[Theory]
		[InlineData("EnableDisable")]
		[InlineData("Lock")]
		[InlineData("MoreLocking")]
		[InlineData("UnlockWrongCode")]
		[InlineData("EnableWhileLocked")]
		[InlineData("LockWhileLocked")]
		[InlineData("DisableWhileDisabled")]
		public void ParentalControlFixturePasses(string test)
		{
			if (ZAP.MediaPlayer.ZParentalControl.Instance==null)
				new ZAP.MediaPlayer.ZParentalControl.Component().Init();
			ZAP.MediaPlayer.ZParentalControlTests fixture=new ZAP.MediaPlayer.ZParentalControlTests();
			MethodInfo method=fixture.GetType().GetMethod(test);
			ZAP.Tests.ExpectedExceptionAttribute expected=method.GetCustomAttribute<ZAP.Tests.ExpectedExceptionAttribute>();
			fixture.TestSetUp();
			try
			{
				method.Invoke(fixture,null);
				Assert.True(expected==null,test+": no "+expected?.exceptionType);
			}
			catch (TargetInvocationException e)
			{
				if (expected==null || !expected.exceptionType.IsInstanceOfType(e.InnerException)) throw;
			}
			finally
			{
				fixture.TestTearDown();
			}
		}

		[Fact]
		public void InfoShowsTheSampleContentsCountsTheCardsSizeAndTheVersions()
		{
			// then a card in: microSD shows its size; then the versions
			string microSd="Back\nwait 1000\ncard in\nwait 2500\nwheel +1\nSelect\nwait 2000\nscreen\n";
			string versions="Back\nwait 1000\nwheel +1\nSelect\nwait 2000\nscreen\n";
			DeviceRun run=DeviceRun.Start(ToSettings+ToMemory+microSd+versions,quit: false,timeoutMs: 90000);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			// songs 8, photos 2, videos 2, playlists 1, artists 3, albums 4 (none on the SD card)
			string[] counts={ "8","2","2","1","3","4" };
			for (int i=0; i<counts.Length; i++)
				Assert.Contains("text \""+counts[i]+"\" [385,"+(129+20*i)+" ",screens[0]);
			Assert.Contains("text \"2048 MB\" [385,88 ",screens[1]);
			Assert.Contains("text \"100%\" [385,129 ",screens[1]);
			Assert.Contains("text \"1.0r\" [385,89 ",screens[2]);
			Assert.Matches("text \"[0-9A-F]{4}-[0-9A-F]{4}-[0-9A-F]{4}-[0-9A-F]{4}\" \\[385,189 ",screens[2]);
		}

		[Fact]
		public void ResetSettingsPutsTheEqualizerBackAndEraseEmptiesTheLibrary()
		{
			// Audio › Equalizer: Bass; Reset/Erase › Reset settings: Yes, then Erase media: Yes
			string change="Select\nwait 1500\nSelect\nwait 1500\nwheel +1\nSelect\nwait 1500\nBack\nwait 1000\n";
			string reset="wheel +4\nSelect\nwait 1500\nSelect\nwait 1500\nwheel +1\nSelect\nwait 3000\nBack\nwait 1000\nwheel +1\nSelect\nwait 1500\nwheel +1\nSelect\nwait 3000\nscreen\n";
			string again=ToSettings+"Select\nwait 1500\nscreen\nBack\nwait 1000\n"+ToMemory;
			DeviceRun run=DeviceRun.Start(ToSettings+change+reset,quit: false,timeoutMs: 90000,restart: again);
			Assert.DoesNotContain("exception",run.Output);
			Assert.Contains("User selected SettingsChoice[label=Yes, reset settings]",run.Output);
			Assert.Contains("media: library erased",run.Output);
			string[] screens=run.Screens;
			Assert.Contains("Equalizer/Normal.png (missing) [19,16",screens[1]);
			Assert.Contains("text \"0\" [385,129 ",screens[2]);
			Assert.DoesNotContain("text \"8\" [385,129 ",screens[2]);
		}

		[Fact]
		public void FactoryResetEndsTheProgramAndTheNextStartIsANewDevices()
		{
			// Reset/Erase › Factory reset: Yes; the screen asked for last never comes
			string reset="wheel +4\nSelect\nwait 1500\nwheel +2\nSelect\nwait 1500\nwheel +1\nSelect\nwait 3000\nscreen\n";
			DeviceRun run=DeviceRun.Start(ToSettings+reset,"OBLAVAN.EqualizerMode=1\n",quit: false,timeoutMs: 60000,restart: "wait 3000\nscreen\n");
			Assert.DoesNotContain("exception",run.Output);
			Assert.Contains("factory reset: device state erased; restarting",run.Output);
			// the second start: no registry changes kept, the sample content loaded again, the tour
			string second=run.Output.Substring(run.Output.IndexOf("factory reset"));
			Assert.DoesNotContain("zsm/registry.txt",second);
			Assert.Contains("media: library filled from",second);
			Assert.Contains("DeviceTour/Tour01.png",run.Screens[0]);
		}

		[Fact]
		public void DebugMenuIsShownByItsKeyAndAnAbsentAppletGetsTheNotFoundAlert()
		{
			// Debug › Launcher: an applet that is not in this code base
			DeviceRun run=DeviceRun.Start(ToSettings+"screen\nwheel +5\nSelect\nwait 1500\nwheel +4\nSelect\nwait 2500\nscreen\n","OBLAVAN.DebugMenu=1\n",quit: false,timeoutMs: 90000);
			Assert.DoesNotContain("exception",run.Output);
			Assert.Contains("text \"Debug\" [80,361 ",run.Screens[0]);
			Assert.Contains("text \"ZAPlet not found: Launcher\"",run.Screens[1]);
		}

		[Fact]
		public void DataBrowserBrowsesToASongShowsItsPropertiesAndSkipDeletesOne()
		{
			// Debug › Data Browser, then Library, Music, Songs; Right on Blue Hour; Back, Play, then
			// Skip (Next) on Lanterns
			string browse="wheel +5\nSelect\nwait 1500\nwheel +3\nSelect\nwait 3000\nSelect\nwait 1500\nSelect\nwait 1500\nSelect\nwait 1500\nRight\nwait 1500\nscreen\nBack\nwait 1000\nPlayPause\nwait 1500\nwheel +1\nNext\nwait 2000\nscreen\n";
			DeviceRun run=DeviceRun.Start(ToSettings+browse,"OBLAVAN.DebugMenu=1\n",quit: false,timeoutMs: 90000);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			Assert.Contains("text \"MetaData.Title=Blue Hour\"",screens[0]);
			Assert.Contains("text \"MetaData.Artist=Otto Brandt Trio\"",screens[0]);
			Assert.Contains("text \"/Library/Music/Songs/Blue%20Hour\" [534,414 ",screens[0]);
			Assert.Contains("player: playing",run.Output);
			Assert.DoesNotContain("text \"Lanterns\"",screens[1]);
			Assert.Contains("text \"7\" [432,414 ",screens[1]);
			// a song without album art shows the list's fallback logo
			Assert.Contains("image asset:/DataBrowser/logo.png [8,64 48x30]",screens[1]);
		}
	}
}
