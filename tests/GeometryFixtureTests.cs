using System;
using System.Reflection;
using Xunit;

// Runs the first commit's own geometry fixtures (ZAP.Tests framework) through the real
// ZRectangle and ZPoint, which every view's layout rests on. The Parse cases need the device's
// strings and run once the native stand-in is there.
public class GeometryFixtureTests
{
	[Theory]
	[InlineData(typeof(ZAP.Graphics.ZRectangleTests), "BasicConstruction")]
	[InlineData(typeof(ZAP.Graphics.ZRectangleTests), "PropertyConsistency")]
	[InlineData(typeof(ZAP.Graphics.ZRectangleTests), "Emptyness")]
	[InlineData(typeof(ZAP.Graphics.ZRectangleTests), "Inflate")]
	[InlineData(typeof(ZAP.Graphics.ZRectangleTests), "Offset")]
	[InlineData(typeof(ZAP.Graphics.ZRectangleTests), "Center")]
	[InlineData(typeof(ZAP.Graphics.ZRectangleTests), "Union_Intersection")]
	[InlineData(typeof(ZAP.Graphics.ZRectangleTests), "AlignInside")]
	[InlineData(typeof(ZAP.Graphics.ZRectangleTests), "AlignInsideOrder")]
	[InlineData(typeof(ZAP.Graphics.ZRectangleTests), "AlignOutside")]
	[InlineData(typeof(ZAP.Graphics.ZPointTests), "BasicOperations")]
	public void FixturePasses(Type fixture, string test)
	{
		MethodInfo method = fixture.GetMethod(test);
		Assert.NotNull(method.GetCustomAttribute<ZAP.Tests.TestAttribute>());
		try
		{
			method.Invoke(Activator.CreateInstance(fixture), null);
		}
		catch (TargetInvocationException e)
		{
			throw new Xunit.Sdk.XunitException(fixture.Name + "." + test + ": " + e.InnerException.Message);
		}
	}
}
