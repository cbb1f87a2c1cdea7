using System;
using System.Linq;
using Xunit;

namespace DeviceTests
{
	/// <summary>
	/// WiFi and the online services, with the service replacement as the device's service
	/// (registry Service.Primary): joining a network, the service login, the location
	/// lookup, signing in to the service account when it asks.
	/// </summary>
	[Collection("device")]
	public class NetworkTests : IClassFixture<ServiceReplacementFixture>
	{
		private ServiceReplacementFixture _services;

		public NetworkTests(ServiceReplacementFixture services)
		{
			_services=services;
		}

		/// <returns>the script lines that type a word on the network key's wheel keyboard (it starts on "a")</returns>
		internal static string Type(string word)
		{
			string script="";
			char at='a';
			foreach (char c in word)
			{
				script+="wheel "+(c-at>0 ? "+" : "")+(c-at)+"\nSelect\n";
				at=c;
			}
			return script.Replace("wheel 0\n","");
		}

		[Fact]
		public void GetMoreMusicJoinsANetworkAfterAWrongKey()
		{
			// Get More Music asks for a network: the list, HomeNet's key wrong, then right
			string script="wait 3000\nHome\nwait 500\nwheel +1\nwheel +1\nwait 300\nSelect\nwait 3000\nscreen\nSelect\nwait 2000\n"
				+Type("sun")+"Right\nwait 2000\nscreen\nSelect\nwait 1500\nBack\nBack\nBack\n"+Type("sunflower")+"Right\nwait 3000\nscreen\n";
			DeviceRun run=DeviceRun.Start(script,"Service.Primary="+_services.BaseURL+"\n",quit: false);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			// the sample networks in range; the hidden one listed without its name (Hidden network)
			Assert.Contains("text \"HomeNet\"",screens[0]);
			Assert.Contains("text \"CafeFree\"",screens[0]);
			Assert.Contains("text \"[ValrolioGizmoStrings.zsb #6]\"",screens[0]);
			Assert.DoesNotContain("Attic",screens[0]);
			// a wrong key fails, and the failure is shown with its choices
			Assert.Contains("wifi: cannot join HomeNet (cause 1)",run.Output);
			Assert.Contains("text \"[NetworkSetup.zsb #11]\"",screens[1]);
			// the right key joins, the network check reaches the service, the app goes on
			Assert.Contains("wifi: joined HomeNet",run.Output);
			Assert.Contains("GET /WiFi/Check -> 200",_services.Log);
			Assert.Contains("ZNetworkConnectedEvent",run.Output);
			Assert.Contains("screen Valrolio.GetMoreMusic",screens[2]);
			Assert.DoesNotContain("NetworkSetup.zsb",screens[2]);
			Assert.DoesNotContain("Network_RIM_Key",screens[2]);
		}

		[Fact]
		public void AJoinedNetworkLogsInToTheServiceAndLooksUpItsLocation()
		{
			// the hidden network (third in the list, no name): its name Attic typed (Left: upper
			// case, then back to lower case), then its key on the digits (Left twice, from 0)
			string script="wait 3000\nHome\nwait 500\nwheel +1\nwheel +1\nwait 300\nSelect\nwait 3000\nwheel +2\nSelect\nwait 1500\n"
				+"Left\nwait 500\nSelect\nLeft\nwait 500\nLeft\nwait 500\n"+Type("ttic")+"wait 500\nscreen\nRight\nwait 3000\n"
				+"Left\nwait 500\nLeft\nwait 500\n"+string.Concat(Enumerable.Repeat("wheel +1\nSelect\n",9))+"wheel -9\nSelect\nRight\nwait 6000\nscreen\n";
			DeviceRun run=DeviceRun.Start(script,"Service.Primary="+_services.BaseURL+"\nService.connect.delay=2\n",quit: false);
			Assert.DoesNotContain("exception",run.Output);
			// the name entry (its title), five letters typed (the last one shown), the keyboard
			Assert.Contains("text \"[ValrolioGizmoStrings.zsb #7]\"",run.Screens[0]);
			Assert.Contains("text \"••••c|\"",run.Screens[0]);
			Assert.Contains("Network_RIM_Key_BUTTON_blur.png",run.Screens[0]);
			Assert.Contains("wifi: joined Attic",run.Output);
			string log=_services.Log;
			// the access points seen, the joined one selected, posted to the location service
			Assert.Matches("POST /WiFi/GetLocation body: .*<AccessPoint selected=\"true\"><MacAddress>[0-9a-f]{12}</MacAddress><SSID>Attic</SSID><SignalStrength>-?[0-9]+</SignalStrength>",log);
			Assert.Contains("POST /WiFi/GetLocation -> 200",log);
			// the service login after Service.connect.delay seconds; with no sign-in given
			// the service asks for one
			Assert.Contains("GET /Auth/Login -> 401",log);
			Assert.Contains("service error 0xBEAD1101, ZLoginEvent",run.Output);
		}

		[Fact]
		public void TheServiceLoginAsksToSignInAndAcceptsTheAccountAfterAWrongPassword()
		{
			// CafeFree as above; the login's 401 asks to sign in: "Sign in now", user id and a wrong
			// password, "Try to sign in again" (the user id is kept), the right password
			string script="wait 3000\nHome\nwait 500\nwheel +1\nwheel +1\nwait 300\nSelect\nwait 3000\nwheel +1\nSelect\nwait 8000\nscreen\n"
				+"Select\nwait 2500\nscreen\n"+Type("robin")+"Right\nwait 2500\n"+Type("tulp")+"Right\nwait 4000\nscreen\n"
				+"Select\nwait 2500\nscreen\nRight\nwait 2500\n"+Type("tulip")+"Right\nwait 4000\nscreen\n";
			DeviceRun run=DeviceRun.Start(script,"Service.Primary="+_services.BaseURL+"\nService.connect.delay=2\n",quit: false,timeoutMs: 120000);
			Assert.DoesNotContain("exception",run.Output);
			string[] screens=run.Screens;
			// "Please sign in" (#0) with "Sign in now" (#4) and "Cancel" (#6), then the user id page (#15)
			Assert.Contains("service error 0xBEAD1101, ZLoginEvent, waiting",run.Output);
			Assert.Contains("text \"[ServiceRequest.zsb #0]\"",screens[0]);
			Assert.Contains("text \"[ServiceRequest.zsb #4]\"",screens[0]);
			Assert.Contains("text \"[ServiceRequest.zsb #15]\"",screens[1]);
			// the wrong password is refused: "Sign-in failed" (#1), "Try to sign in again" (#5)
			Assert.Contains("service error 0xBEAD1104, ZLoginEvent, waiting",run.Output);
			Assert.Contains("text \"[ServiceRequest.zsb #1]\"",screens[2]);
			Assert.Contains("text \"[ServiceRequest.zsb #5]\"",screens[2]);
			Assert.Contains("text \"robin|\"",screens[3]);
			// the account's password signs in: the login is sent again and accepted
			Assert.Contains("GET /Auth/Login -> 200",_services.Log);
			Assert.DoesNotContain("ServiceRequest.zsb",screens[4]);
		}
	}
}
