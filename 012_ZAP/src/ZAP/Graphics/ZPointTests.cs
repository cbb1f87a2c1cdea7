/*
 * Checks that ZPoint keeps X and Y as given, including negatives, and that Offset moves the point
 * in place.
 */
namespace ZAP.Graphics {
	using ZAP.Tests;
	
	[TestFixture]
	public class ZPointTests
	{
	
		[Test]
		public void BasicOperations ()
		{
			ZPoint p0 = new ZPoint(3,5);
			ZPoint pEmpty = ZPoint.Empty;
			ZPoint pn1 = new ZPoint(-3,4);
			ZPoint pn2 = new ZPoint(3,-4);
			
			Assert.AreEqual (p0.X, 3, "x value should be 3");
			Assert.AreEqual (p0.Y, 5, "y value should be 5");
			Assert.AreEqual (pn1.X, -pn2.X, "x values should be negatives of each other");
			Assert.AreEqual (pn1.Y, -pn2.Y, "y values should be negatives of each other");
			
			// Offsetting (3,5) by (-3,-5) lands on (0,0), which must equal ZPoint.Empty.
			p0.Offset(-3, -5);
			Assert.AreEqual(p0, pEmpty);
		}
	}
}
