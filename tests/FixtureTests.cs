using System;
using System.Collections.Generic;
using System.Reflection;
using Xunit;

// Runs the first commit's own fixtures (its ZAP.Tests framework) through the real classes and the
// firmware stand-in: the geometry every view's layout rests on, strings (equal text is the same
// atom), property bags, fixed point, colours and locale formatting.
public class FixtureTests
{
	public static IEnumerable<object[]> Cases()
	{
		Type[] fixtures = { typeof(ZAP.Graphics.ZRectangleTests), typeof(ZAP.Graphics.ZPointTests),
			typeof(ZAP.Graphics.ZColorTests), typeof(ZAP.Core.ZStringTests), typeof(ZAP.Core.ZHashtableTests),
			typeof(ZAP.Core.ZFixedTests), typeof(ZAP.Utils.ZI18NTests) };
		foreach (Type fixture in fixtures)
			foreach (MethodInfo method in fixture.GetMethods())
				if (method.GetCustomAttribute<ZAP.Tests.TestAttribute>()!=null)
					yield return new object[] { fixture, method.Name };
	}

	[Theory]
	[MemberData(nameof(Cases))]
	public void FixturePasses(Type fixture, string test)
	{
		MethodInfo method = fixture.GetMethod(test);
		ZAP.Tests.ExpectedExceptionAttribute expected = method.GetCustomAttribute<ZAP.Tests.ExpectedExceptionAttribute>();
		try
		{
			method.Invoke(Activator.CreateInstance(fixture), null);
		}
		catch (TargetInvocationException e)
		{
			if (expected!=null && expected.exceptionType.IsInstanceOfType(e.InnerException)) return;
			throw new Xunit.Sdk.XunitException(fixture.Name + "." + test + ": " + e.InnerException);
		}
		Assert.True(expected==null, fixture.Name + "." + test + ": no " + expected?.exceptionType);
	}
}
