using System;
using System.IO;
using Xunit;

namespace DeviceTests
{
	/// <summary>
	/// Community with the messenger stand-in's people (stubs/device/community.txt): signing in and
	/// the friends, the users nearby, invitations, recommendations, a
	/// friend's song got and rated.
	/// </summary>
	[Collection("device")]
	public class CommunityTests : IClassFixture<ServiceReplacementFixture>
	{
		/// <value>Community from the launcher; it asks for a network: CafeFree joined (Nearby signs in)</value>
		const string ToCommunity="wait 3000\nHome\nwait 500\nwheel +4\nSelect\nwait 3000\nwheel +1\nSelect\nwait 6000\n";
		/// <value>Messenger: it signs in, then lists the groups</value>
		const string SignIn="Select\nwait 3000\n";

		private ServiceReplacementFixture _services;

		public CommunityTests(ServiceReplacementFixture services)
		{
			_services=services;
		}

		private DeviceRun Run(string script,Action<string> prepare=null,string registry="",string restart=null)
		{
			return DeviceRun.Start(script,"Service.Primary="+_services.BaseURL+"\n"+registry,quit: false,timeoutMs: 120000,prepare: prepare,restart: restart);
		}

		[Fact]
		public void MessengerSignsInAndListsTheGroupsAndTheFriendsWithTheirSongs()
		{
			// then Sam comes online
			DeviceRun run=Run(ToCommunity+SignIn+"screen\nSelect\nwait 3000\nscreen\nonline sam\nwait 1500\nscreen\n");
			Assert.DoesNotContain("exception",run.Output);
			Assert.Contains("community: Messenger signed in as robin, 5 buddies",run.Output);
			string[] screens=run.Screens;
			// the groups with their friends online and in all; the account's name
			Assert.Contains("text \"Robin Hale\"",screens[0]);
			Assert.Contains("text \"Friends\"",screens[0]);
			Assert.Contains("text \"2 [Community.zsb #12]\"",screens[0]);
			Assert.Contains("text \"3 [Community.zsb #13]\"",screens[0]);
			Assert.Contains("text \"Family\"",screens[0]);
			// Friends: Dana plays a song, Lee is online, Sam offline
			Assert.Contains("text \"Dana Reyes\"",screens[1]);
			Assert.Contains("text \"Glass Garden\"",screens[1]);
			Assert.Contains("text \"Mira Vale\"",screens[1]);
			Assert.Contains("text \"Lee Park\"",screens[1]);
			Assert.Contains("text \"Sam Ortiz\"",screens[1]);
			Assert.True(screens[1].IndexOf("Dana Reyes")<screens[1].IndexOf("Lee Park")
				&& screens[1].IndexOf("Lee Park")<screens[1].IndexOf("Sam Ortiz"));
			Assert.DoesNotContain("Ruth Hale",screens[1]);
			Assert.Contains("text \"[Community.zsb #16]\"",screens[1]);
			Assert.Contains("community: sam is online",run.Output);
			Assert.Contains("text \"Sam Ortiz\"",screens[2]);
			Assert.DoesNotContain("text \"[Community.zsb #16]\"",screens[2]);
		}

		[Fact]
		public void AutoSignInSignsInWithTheNetworkAndSignOutLeaves()
		{
			// OBLAVAN.MsgAutoSignIn: signed in as the network comes up; Messenger opens the groups;
			// the left drawer's Sign out
			DeviceRun run=Run(ToCommunity+"screen\nSelect\nwait 2500\nscreen\nLeft\nwait 1500\nwheel +1\nSelect\nwait 2500\nscreen\n",
				registry: "OBLAVAN.MsgAutoSignIn=true\n");
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			Assert.Contains("community: Messenger signed in as robin",run.Output);
			// the status, and the friends online beside it
			Assert.Contains("text \"[Community.zsb #5] robin\" [55,125 230x20]",screens[0]);
			Assert.Contains("text \"3 [Community.zsb #10]\" [285,125 200x20]",screens[0]);
			Assert.Contains("text \"Friends\"",screens[1]);
			Assert.Contains("community: Messenger signed out",run.Output);
			Assert.Contains("text \"[Community.zsb #7]\"",screens[2]);
			Assert.DoesNotContain("text \"Friends\"",screens[2]);
		}

		[Fact]
		public void OthersNearbySignsInWhenTheNetworkIsAlreadyUp()
		{
			// Get More Music joins CafeFree, so Community starts with the network up and Nearby not
			// signed in; Others nearby signs in and opens
			string network="wait 3000\nHome\nwait 500\nwheel +2\nSelect\nwait 3000\nwheel +1\nSelect\nwait 4000\n";
			DeviceRun run=Run(network+"Home\nwait 500\nwheel +2\nSelect\nwait 3000\nwheel +1\nSelect\nwait 3000\nscreen\n");
			Assert.DoesNotContain("exception",run.Output);
			Assert.Contains("community: Nearby signed in, 2 buddies",run.Output);
			Assert.Contains("text \"Kim Novak\"",run.Screens[0]);
		}

		[Fact]
		public void AWrongPasswordIsRefusedAndNoGroupsOpen()
		{
			DeviceRun run=Run(ToCommunity+SignIn+"screen\n",prepare: root => {
				string people=Path.Combine(root,"sample","community.txt");
				File.WriteAllText(people,File.ReadAllText(people).Replace("login\trobin\ttulip","login\trobin\ttulips"));
			});
			Assert.DoesNotContain("exception",run.Output);
			Assert.Contains("community: Messenger refused the sign-in of robin: wrong ID or password",run.Output);
			Assert.DoesNotContain("Messenger signed in",run.Output);
			// still the main page, not signed in
			string screen=run.Screens[0];
			Assert.Contains("text \"[Community.zsb #7]\"",screen);
			Assert.DoesNotContain("text \"Friends\"",screen);
		}

		[Fact]
		public void AnInvitationIsAcceptedIntoAGroupOrDeclined()
		{
			// pat's invitation: Add to Friends; jo's: Decline (after the two groups)
			DeviceRun run=Run(ToCommunity+SignIn+"invite pat\nwait 2000\nscreen\nSelect\nwait 2000\nscreen\n"
				+"invite jo\nwait 2000\nwheel +2\nSelect\nwait 2000\nscreen\n");
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			// the alert: from pat, one option a group and Decline
			Assert.Contains("text \"pat\"",screens[0]);
			Assert.Contains("text \"[Community.zsb #26] Friends\"",screens[0]);
			Assert.Contains("text \"[Community.zsb #26] Family\"",screens[0]);
			Assert.Contains("text \"[Community.zsb #27]\"",screens[0]);
			// accepted into Friends: 3 online of 4
			Assert.Contains("community: Messenger accepted pat into Friends",run.Output);
			Assert.Contains("text \"3 [Community.zsb #12]\"",screens[1]);
			Assert.Contains("text \"4 [Community.zsb #13]\"",screens[1]);
			Assert.DoesNotContain("text \"pat\"",screens[1]);
			Assert.Contains("community: Messenger declined jo",run.Output);
			Assert.DoesNotContain("accepted jo",run.Output);
			Assert.Contains("text \"4 [Community.zsb #13]\"",screens[2]);
		}

		[Fact]
		public void ANearbyUserIsAddedToTheMessengerList()
		{
			// signed in; Others nearby; on Kim the right drawer's Add to Messenger list, Add to
			// Friends; then Messenger's Friends
			string add="Back\nwait 1500\nwheel +1\nSelect\nwait 3000\nscreen\nRight\nwait 1500\nSelect\nwait 2000\nscreen\nSelect\nwait 3000\n";
			string friends="Back\nwait 1500\nwheel -1\nSelect\nwait 2500\nSelect\nwait 2500\nscreen\n";
			DeviceRun run=Run(ToCommunity+SignIn+add+friends);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			// the nearby users, Kim with his song
			Assert.Contains("community: Nearby signed in, 2 buddies",run.Output);
			Assert.Contains("text \"Kim Novak\"",screens[0]);
			Assert.Contains("text \"Porch Light\"",screens[0]);
			Assert.Contains("text \"Ari Lund\"",screens[0]);
			// the alert: Kim, to one group or the other, or not
			Assert.Contains("text \"[Community.zsb #44]Kim Novak\"",screens[1]);
			Assert.Contains("text \"[Community.zsb #26] Friends\"",screens[1]);
			Assert.Contains("text \"[Community.zsb #46]\"",screens[1]);
			// added by his messenger id, listed among the Friends
			Assert.Contains("community: Messenger added kim.novak to Friends",run.Output);
			Assert.Contains("text \"Kim Novak\"",screens[2]);
			Assert.Contains("text \"Dana Reyes\"",screens[2]);
		}

		[Fact]
		public void NoOneNearbyIsSeenWhileAnonymous()
		{
			// anonymous to non-friends: no sign-in to the local network, Others nearby refused
			DeviceRun run=Run(ToCommunity+"wheel +1\nSelect\nwait 3000\nscreen\n",registry: "OBLAVAN.VisibleToNonFriends=anon\n");
			Assert.DoesNotContain("exception",run.Output);
			Assert.DoesNotContain("community: Nearby signed in",run.Output);
			Assert.DoesNotContain("Kim Novak",run.Screens[0]);
			Assert.Contains("text \"[Community.zsb #2]\"",run.Screens[0]);
		}

		[Fact]
		public void AFriendsRecommendationIsDownloadedAndLeavesAgainWhenItsLicenceIsRefused()
		{
			// Ruth recommends Copper Sky: it downloads as her recommendation; the licence service
			// refuses its licence, so it leaves the library and Recommendations shows its empty text
			string receive="recommend ruth T1003\nwait 10000\nBack\nwait 1500\nwheel +2\nSelect\nwait 3000\nscreen\n";
			DeviceRun run=Run(ToCommunity+SignIn+receive);
			Assert.DoesNotContain("exception",run.Output);
			Assert.Contains("GET /Yahoo/Music/GetDownloadableTrack?trackId=T1003&src=frps -> 200",_services.Log);
			Assert.Contains("mixmaster: \"Copper Sky\" is in the library",run.Output);
			Assert.Contains("GET /Yahoo/License/Track?trackId=T1003 -> 403",_services.Log);
			Assert.Contains("mixmaster: failed TrackRequest T1003 \"Copper Sky\" (error 1, result -10)",run.Output);
			Assert.DoesNotContain("Copper Sky",run.Screens[0]);
			Assert.Contains("text \"[Community.zsb #22]\"",run.Screens[0]);
		}

		[Fact]
		public void ThePlayingSongIsRecommendedToAFriend()
		{
			// Music: Artists, Mira Vale, City Sleep, Neon Avenue (the store's track T2001) plays;
			// Home: the launcher, Now Playing now before Music; Community, signed in; Friends, on
			// Dana the right drawer's Recommend (after Get song, Get album, Get mix), Send
			string play="wait 3000\nHome\nwait 500\nSelect\nwait 2000\nwheel +2\nSelect\nwait 1500\nSelect\nwait 1500\nwheel +1\nSelect\nwait 1500\nSelect\nwait 2500\n";
			string community="Home\nwait 500\nwheel +5\nSelect\nwait 3000\nwheel +1\nSelect\nwait 6000\n"+SignIn;
			string recommend="Select\nwait 2500\nRight\nwait 1500\nwheel +3\nSelect\nwait 2000\nSelect\nwait 500\nscreen\n";
			DeviceRun run=Run(play+community+recommend);
			Assert.DoesNotContain("exception",run.Output);
			Assert.Contains("community: Messenger shares Neon Avenue / Mira Vale",run.Output);
			Assert.Contains("community: recommended Neon Avenue (T2001) to dana",run.Output);
			Assert.Contains("text \"[Recommendation.zsb #1]\"",run.Screens[0]);
		}

		[Fact]
		public void AFriendsSongIsGotAsSongAlbumOrMixUnlessTheAccountMayNotDownloadAndItsRatingReadsBack()
		{
			// Dana's right drawer: Get song (if available), with and without the capability
			string script=ToCommunity+SignIn+"Select\nwait 2500\nRight\nwait 1500\nSelect\nwait 6000\nscreen\n";
			// then Get album (if available) and Get mix; the left drawer's Rate: the track rated
			// twice (two stars), the drawer closed and opened again; again after a restart
			string album="Right\nwait 1500\nwheel +1\nSelect\nwait 6000\n";
			string mix="Right\nwait 1500\nwheel +2\nSelect\nwait 8000\n";
			string rate="Left\nwait 1500\nSelect\nwait 1500\nSelect\nwait 500\nSelect\nwait 1000\nBack\nwait 1000\nBack\nwait 1000\n";
			string ratings="Left\nwait 1500\nSelect\nwait 1500\nscreen\n";
			int before=_services.Log.Length;
			DeviceRun run=Run(script+album+mix+rate+ratings,restart: ToCommunity+SignIn+"Select\nwait 2500\n"+ratings);
			Assert.DoesNotContain("exception",run.Output);
			string log=_services.Log.Substring(before);
			Assert.Contains("GET /Yahoo/Music/GetDownloadableTrack?trackId=T1001&src=frs -> 200",log);
			Assert.DoesNotContain("[UIManager.zsb #4]",run.Screens[0]);
			// the album's tracks (Rooftops besides Glass Garden), each refused its licence
			Assert.Contains("GET /Yahoo/Music/GetAlbum?albumId=City%20Sleep&trackId=T1001&src=fra -> 200",log);
			Assert.Contains("GET /Yahoo/Music/GetTrackFile?trackId=T1004&src=fra -> 200",log);
			Assert.Contains("GET /Yahoo/License/Track?trackId=T1004 -> 403",log);
			Assert.Contains("mixmaster: failed TrackRequest T1004 \"Rooftops\" (error 1, result -10)",run.Output);
			// the mix like Glass Garden: the service's Copper Sky, downloaded, refused its licence
			Assert.Contains("GET /Yahoo/Music/GetPlaylistLikeTrack?trackId=T1001&count=100&src=frm -> 200",log);
			Assert.Contains("media: mix Like Glass Garden of 1 songs",run.Output);
			Assert.Contains("GET /Yahoo/Music/GetTrackFile?trackId=T1003&src=frm -> 200",log);
			Assert.Contains("mixmaster: failed TrackRequest T1003 \"Copper Sky\" (error 1, result -10)",run.Output);
			// two stars stored, uploaded (50 on the service's scale), read back, also after the restart
			Assert.Contains("ratings: trackID T1001 rated 3",run.Output);
			Assert.Contains("<zsi:Track ID=\"T1001\">50</zsi:Track>",log);
			Assert.Contains("rating_stars-off_afib.png [1844,258 42x15]",run.Screens[1]);
			Assert.Contains("rating_stars-off_afib.png [1844,258 42x15]",run.Screens[2]);
			before=_services.Log.Length;
			run=Run(script,registry: "Service.Capabilities.Music.DownloadMusic=0\n");
			Assert.DoesNotContain("exception",run.Output);
			// denied: ZenraNix's Request denied alert, nothing asked of the track service
			Assert.DoesNotContain("src=frs",_services.Log.Substring(before));
			Assert.Contains("text \"[UIManager.zsb #4]\"",run.Screens[0]);
		}
	}
}
