/*
 * Test fixture that calls ZLicenseManager's static methods against the native layer. Only
 * CleanLicenseStore and CanFetchNumLicenses assert anything. The other tests pass unless a call
 * throws, because the asynchronous requests return without waiting for any result.
 */
using ZAP.Core;
using ZAP.Tests;

namespace ZAP.LicenseManager
{
	[TestFixture]
	public class ZLicenseManagerTests
	{
		[Test]
		public void CleanLicenseStore()
		{
			ZResultCode retVal = ZLicenseManager.CleanLicenseStore();
			Assert.IsTrue(retVal==ZResultCode.OK);
		}
		
		[Test]
		public void LowLevelLicenseRequestYahoo()
		{

			ZString trackId = new ZString("3773751");
			ZString provider = new ZString("Yahoo");
			ZLicenseManager.GetTrackLicenseAsync(trackId, provider);
		}

		[Test]
		public void SideLoadedFetch()
		{

			// The track ID here is a semicolon-separated list of key=value pairs instead of a
			// plain number, and it is passed through unchanged.
			ZString trackId = new ZString("ymp:albumID=144006;ymp:artistID=269241;ymp:genreID=7318636;ymp:songID=429532;");
			ZString provider = new ZString("Yahoo");
			ZLicenseManager.GetTrackLicenseAsync(trackId, provider);
		}

		[Test]
		public void LowLevelLicenseRequestReal()
		{
			ZString trackId = new ZString("3773751");
			ZString provider = new ZString("Real");
			ZLicenseManager.GetTrackLicenseAsync(trackId, provider);
		}
		
		[Test]
		public void RootLicense_Fetch_Yahoo()
		{
			ZString provider = new ZString("Yahoo");
			ZLicenseManager.RefreshRootLicense(provider);
		}
		
		[Test]
		public void RootLicense_Fetch_Real()
		{
			ZString provider = new ZString("Real");
			ZLicenseManager.RefreshRootLicense(provider);
		}

		[Test]
		public void SecureClockFetch()
		{
			ZLicenseManager.FetchSecureClock();
		}

		[Test]
		public void CanFetchNumLicenses()
		{
			int num = ZLicenseManager.GetNumLicensesInStore();
			// Checks only that the count is not negative, so an empty store with 0 licenses
			// passes.
			Assert.IsTrue( (0 <= num) );
		}
	}
}
