using System;
using Xunit;

namespace DeviceTests
{
	/// <summary>
	/// ServiceAccessHelper FindUserPack, run as a process against the service replacement.
	/// </summary>
	public class ServiceAccessHelperTests : IClassFixture<ServiceReplacementFixture>
	{
		private ServiceReplacementFixture _services;

		public ServiceAccessHelperTests(ServiceReplacementFixture services)
		{
			_services=services;
		}

		// {base} is the replacement's URL. The last column is a line the replacement must have logged.
		[Theory]
		[InlineData("FindUserPack ZDEV00000001 x false {base}", "<Result code=\"0\" />", "<BaseUrl>{base}portal/ZDEV00000001/default.aspx</BaseUrl>", "GET /portal/ZDEV00000001/default.aspx?pack=1 -> 200")]
		[InlineData("FindUserPack ZNONE0000009 x false {base}", "<Result code=\"-1100\" />", "A service error has occurred: -1100", "d%3DZNONE0000009 -> 500")]
		[InlineData("", "Usage:", "ServiceAccessHelper.exe FindUserPack DeviceID {ignored} security [ServiceBaseUrl]", null)]
		[InlineData("FindUserPack ZDEV00000001 x", "<Result code=\"-1\" />", "FindUserPack requires a 'security' parameter!", null)]
		public void FindUserPack(string args, string result, string text, string logged)
		{
			string output=ServiceReplacementFixture.Run("ServiceAccessHelper.dll",args.Replace("{base}",_services.BaseURL).Split(' ',StringSplitOptions.RemoveEmptyEntries));
			Assert.Contains(result,output);
			Assert.Contains(text.Replace("{base}",_services.BaseURL),output);
			if (logged!=null) Assert.Contains(logged,_services.Log);
		}
	}
}
