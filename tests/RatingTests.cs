using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Xunit;
using ZAP.Core;
using ZAP.MixMaster;
using ZAP.Ratings;

namespace DeviceTests
{
	/// <summary>
	/// Rating a track and the MixMaster rating sync, with the service replacement as
	/// the device's service: the rating stored in zsm:/state/Ratings.db and queued for upload as a
	/// rating change is (in this process, on the device root), uploaded by the device's MixMaster
	/// worker once it is joined to WiFi, and the ratings the service keeps come back and are stored
	/// (and read back: Now Playing shows a song's).
	/// </summary>
	[Collection("device")]
	public class RatingTests : IClassFixture<ServiceReplacementFixture>
	{
		// the stand-in in this process finds the device root through the C environment
		[DllImport("libc")] static extern int setenv(string name,string value,int overwrite);
		[DllImport("libc")] static extern int unsetenv(string name);

		private ServiceReplacementFixture _services;

		public RatingTests(ServiceReplacementFixture services)
		{
			_services=services;
		}

		// a track rated four stars: stored by the rating manager, queued as the MixMaster worker's
		// AddRatingChange queues it (type "Rating:Track", the track's id, the internal rating)
		private static void RateTrack(string root,string trackID)
		{
			setenv("MEDIAROOT",root,1);
			ZRatingManager.Init();
			int fourStars=ZRatingConverter.UiToInternal(4);
			ZRatingStore.SetRating("trackID",trackID,fourStars);
			MethodInfo addPending=typeof(ZMixMasterPendingRequest).GetMethod("AddPending",BindingFlags.Static | BindingFlags.NonPublic);
			addPending.Invoke(null,new object[] { (ZString)"Rating:Track",(ZString)trackID,(ZString)fourStars.ToString(),null,null,null,ZMixMetaData.RecommendType.None,null,null,null });
			Assert.True(File.Exists(Path.Combine(root,"zsm","state","Ratings.db")));
			Assert.Equal(fourStars,ZRatingStore.GetRating("trackID",trackID));
		}

		[Fact]
		public void ARatedTrackIsUploadedByTheMixMasterWorkerAndTheServicesRatingsAreStored()
		{
			// joins the open network CafeFree; the worker syncs a minute after the connect; then
			// Music: Artists, Mira Vale, City Sleep, Neon Avenue (the store's T2001) plays
			string script="wait 3000\nHome\nwait 500\nwheel +1\nwheel +1\nwait 300\nSelect\nwait 3000\nwheel +1\nSelect\nwait 6000\nscreen\nwait 90000\nscreen\n"
				+"Home\nwait 1000\nwheel -2\nSelect\nwait 2000\nwheel +2\nSelect\nwait 1500\nSelect\nwait 1500\nwheel +1\nSelect\nwait 1500\nSelect\nwait 2500\nscreen\n";
			int albumRating=-1;
			string mediaRoot=Environment.GetEnvironmentVariable("MEDIAROOT");
			DeviceRun run;
			try
			{
				run=DeviceRun.Start(script,"Service.Primary="+_services.BaseURL+"\n",quit: false,timeoutMs: 180000,
					prepare: root => RateTrack(root,"NeonAvenue-1"),
					inspect: root => albumRating=ZRatingStore.GetRating("albumID","City Sleep"));
			}
			finally
			{
				if (mediaRoot!=null) setenv("MEDIAROOT",mediaRoot,1); else unsetenv("MEDIAROOT");
			}
			Assert.DoesNotContain("exception",run.Output);
			Assert.Contains("wifi: joined CafeFree",run.Output);
			string log=_services.Log;
			// the ratings download, then the upload of the queued rating on the service's scale
			Assert.Contains("GET /Yahoo/Music/GetRatings?incremental=false -> 200",log);
			Assert.Contains("POST /Yahoo/Music/SetRatings body: <?xml version=\"1.0\" encoding=\"utf-8\"?><zsi:Ratings xmlns:zsi=\"http://webservices.example/\"><zsi:Track ID=\"NeonAvenue-1\">90</zsi:Track></zsi:Ratings>",log);
			Assert.Contains("POST /Yahoo/Music/SetRatings -> 200",log);
			// the service's album rating (70: three stars) stored by the worker in Ratings.db
			Assert.Contains("ratings: albumID City Sleep rated 7",run.Output);
			Assert.Equal(ZRatingConverter.UiToInternal(3),albumRating);
			// the service's four stars of Neon Avenue, shown by Now Playing (four stars wide)
			Assert.Contains("ratings: trackID T2001 rated 10",run.Output);
			Assert.Contains("text \"Neon Avenue\"",run.Screens[2]);
			Assert.Matches(@"StarSelected\.png.* \[80,25 136x40\]",run.Screens[2]);
		}
	}
}
