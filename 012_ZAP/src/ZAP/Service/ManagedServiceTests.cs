/*
 * Holds a single test whose assertion is always true, so it always passes.
 */
using ZAP.Storage;
using ZAP.Core;
using ZAP.Tests;


namespace ZAP.Service
{
	[TestFixture]
	public class ManagedServiceTests
	{
		[Test]
		public void SampleTest()
		{
			Assert.IsTrue (true);
		}
	}
}
