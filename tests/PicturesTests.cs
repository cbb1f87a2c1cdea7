using System;
using System.IO;
using System.Linq;
using Xunit;

namespace DeviceTests
{
	/// <summary>
	/// Pictures and Videos: the photo library's albums and slideshow, the video library,
	/// over the stand-in's sample photos and videos.
	/// </summary>
	[Collection("device")]
	public class PicturesTests
	{
		/// <value>Pictures and Videos in the launcher, its main page</value>
		const string ToPictures="wait 3000\nHome\nwait 500\nwheel +3\nSelect\nwait 3000\n";

		[Fact]
		public void AlbumsCountTheirPhotosAndTheSlideshowMovesOnAndKeepsItsDelay()
		{
			// Photo library -> All photos -> the first photo's slideshow; then the drawer's slideshow
			// options: show each photo 10 s; back in All photos, the drawer's Remove photo on the
			// first (a device photo); after a restart, the main page
			// the SD card's photos are in the library while it is in
			string script="wait 3000\ncard in\nwait 2000\n"+ToPictures+"screen\nSelect\nwait 2000\nscreen\nSelect\nwait 2000\nSelect\nwait 1500\nscreen\nwait 4500\nscreen\n"
				+"Left\nwait 1000\nwheel +1\nSelect\nwait 1000\nSelect\nwait 1000\nwheel +2\nSelect\nwait 1500\nscreen\n"
				+"Back\nwait 1500\nLeft\nwait 1000\nSelect\nwait 2000\nscreen\n";
			string registry="";
			DeviceRun run=DeviceRun.Start(script,quit: false,timeoutMs: 90000,inspect: root => registry=File.ReadAllText(Path.Combine(root,"zsm","registry.txt")),restart: ToPictures+"screen\n");
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			// 4 photos (#10), 2 videos (#12); All photos 4, SD card photos 2; each with its art
			Assert.Contains("text \"4 [MediaBrowser.zsb #10]\"",screens[0]);
			Assert.Contains("text \"2 [MediaBrowser.zsb #12]\"",screens[0]);
			Assert.Contains("image asset:/Valrolio.MediaBrowser/photolibrary.png [",screens[0]);
			Assert.Contains("text \"4 [MediaBrowser.zsb #10]\" [70,",screens[1]);
			Assert.Contains("text \"2 [MediaBrowser.zsb #10]\" [70,",screens[1]);
			Assert.Contains("image asset:/Valrolio.MediaBrowser/allphotos.png [",screens[1]);
			// the thumbnails and the slides show the photos: the device's in its state, the card's
			Assert.Contains("image zsm:/media/Photos/harbour.png [4,17 114x80]",screens[2]);
			Assert.Contains("image file:///sample/media/beach.png [4,",screens[2]);
			Assert.Contains("image zsm:/media/Photos/harbour.png [560,0 880x540]",screens[2]);
			for (int i=0; i<3; i++)
				Assert.DoesNotContain("(missing)",screens[i]);
			// a photo row's white backdrop is behind its thumbnail and texts (listed before them)
			Assert.Matches("colour 0xFFFFFFFF \\[4,17 178x118\\]\n *image zsm:/media/Photos/harbour.png \\[4,17 ",screens[2]);
			// the slideshow's title: the first photo, then another after the 3 s delay
			Assert.Contains("text \"Harbour at Dawn\" [0,40",screens[2]);
			Assert.DoesNotContain("text \"Harbour at Dawn\" [0,40",screens[3]);
			Assert.Matches("text \"(The Old Pier|Beach)\" \\[0,40",screens[3]);
			Assert.Contains("MediaBrowser.Slideshow.Delay=10",registry);
			// removed: off All photos and out of the count, also after the restart (the card out)
			Assert.DoesNotContain("text \"Harbour at Dawn\"",screens[5]);
			Assert.Contains("text \"The Old Pier\"",screens[5]);
			Assert.Contains("text \"3 [MediaBrowser.zsb #10]\"",screens[5]);
			Assert.Contains("text \"1 [MediaBrowser.zsb #9]\" [70,",screens[6]);
		}

		[Fact]
		public void ASelectedVideoPlaysInNowPlaying()
		{
			// in Video Play Mode (the list plays, repeating), Video library -> City Lights, the last:
			// Now Playing shows the player's video; paused, the skin's clock and title; Next plays the first
			string script=ToPictures+"wheel +1\nSelect\nwait 2500\nwheel +1\nSelect\nwait 4000\nscreen\nPlayPause\nwait 2000\nscreen\n"
				+"Next\nwait 2000\nPlayPause\nwait 2000\nscreen\n";
			DeviceRun run=DeviceRun.Start(script,"MediaBrowser.Videos.Playlist=true\n",quit: false,timeoutMs: 90000);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			Assert.Contains("player: playing",run.Output);
			Assert.Contains("screen Valrolio.NowPlaying",screens[0]);
			Assert.Contains("resource ZAP.Graphics.ZVideo",screens[0]);
			Assert.Contains("PlayPointPause.png",screens[1]);
			Assert.Contains("text \"Paused\"",screens[1]);
			// the top bar over the video's top only
			Assert.Contains("colour 0xFF111111 [0,0 480x70]",screens[1]);
			// the position's digits, one text each: past 00:00
			string clock=string.Concat(System.Text.RegularExpressions.Regex.Matches(screens[1],"text \"([0-9:])\" \\[").Select(m => m.Groups[1].Value));
			Assert.Matches("^[0-9]{2}:[0-9]{2}$",clock);
			Assert.NotEqual("00:00",clock);
			Assert.Contains("text \"City Lights\" [10,30",screens[1]);
			Assert.Contains("text \"Boat Trip\" [10,30",screens[2]);
		}

		[Fact]
		public void TheVideosAreListedAndARemovedVideoIsGone()
		{
			// Video library; the drawer's Remove video on the first (Boat Trip); City Lights played
			// alone, paused, Now Playing's Remove video, back to the Video library
			string script=ToPictures+"wheel +1\nSelect\nwait 2000\nscreen\nLeft\nwait 1000\nSelect\nwait 2000\nscreen\n"
				+"Select\nwait 4000\nPlayPause\nwait 2000\nscreen\nLeft\nwait 1000\nSelect\nwait 2000\nBack\nwait 2000\nscreen\n";
			DeviceRun run=DeviceRun.Start(script,quit: false,timeoutMs: 90000);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			Assert.Contains("text \"Boat Trip\"",screens[0]);
			Assert.Contains("text \"City Lights\"",screens[0]);
			Assert.DoesNotContain("text \"Boat Trip\"",screens[1]);
			Assert.Contains("text \"City Lights\"",screens[1]);
			Assert.Contains("text \"City Lights\" [10,30",screens[2]);
			Assert.Contains("text \"[MediaBrowser.zsb #3]\" [0,0",screens[3]);
			Assert.DoesNotContain("text \"City Lights\"",screens[3]);
		}
	}
}
