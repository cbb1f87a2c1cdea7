using System;
using System.Reflection;
using System.Threading;
using ZAP.Core;

namespace ZAP.Tests
{
	/// <summary>
	/// Container for TestFixtures; implements ZTest.
	/// </summary>
	public class ZTestAssembly : ZTestBase
	{
		protected MethodInfo setUpMethod = null;	// set up method in fixture, not abstract!
		protected MethodInfo tearDownMethod = null;	// tear down method in fixture, not abstract!
		
		/// <summary>
		/// ctor. Performs _all_ reflection on the compilation unit. Don't nest test fixtures.
		/// 
		/// I realize this is somewhat orthogonal to the whole idea of the framework, but this is
		/// a debugging library, and as such is built around the concept of, first -- convenience. If
		/// the framework were built specifically to support just one platform (like with a stub list of methods
		/// to call), you wouldn't need a reflection-based discovery mechanism at all, but then that would 
		/// defeat the purpose of having a superclass framework to begin with. Irony forgive me.
		/// </summary>
		public ZTestAssembly(Assembly testAssembly, string moduleName, string fixtureName) : 
			base(moduleName == null ? testAssembly.GetName().Name : moduleName, testAssembly.GetName().Name, null)
		{
			// GetTypes throws if any type in the library cannot be loaded.
			Type[] types = testAssembly.GetTypes();
			foreach (Type t in types)
			{
				// A null module name takes every type; otherwise this is a plain prefix match, so
				// "Foo" also selects types under "FooBar".
				if (moduleName == null || t.FullName.StartsWith(moduleName))
				{
					object[] attributes = t.GetCustomAttributes(false);

					foreach (object attr in attributes)
					{
						if (attr is TestFixtureAttribute)
						{
							if (fixtureName == null || t.Name == fixtureName)
							{
								ZTestFixture fixture = new ZTestFixture(t, this);
								fixture.Init();
								children.Add(fixture);
							}
							// Stop after the first fixture attribute so a type carrying it twice
							// is added only once.
							break;
						}
					}
				}
			}
			// Fixtures run in name order regardless of reflection order.
			children.Sort(new TestSorter());
		}
		
		public override void SetUp()
		{
			if (setUpState == ZTestSetUp.NotSetUp) 
			{
				if (setUpMethod != null) 
				{
					// Invoked with a null target, so the method must be static.
					setUpMethod.Invoke(null, null);
					// A throwing setup leaves the state NotSetUp, so a later call retries it.
					setUpState = ZTestSetUp.SetUpPassed;
				}
				else
				{
					setUpState = ZTestSetUp.SetUpPassed;
				}
			}
		}
		
		public override void TearDown()
		{
			// Teardown runs only after a setup, and resets the state so it can run once per setup.
			if (setUpState != ZTestSetUp.NotSetUp) 
			{
				if (tearDownMethod != null) 
				{
					tearDownMethod.Invoke(null, null);
				}
				setUpState = ZTestSetUp.NotSetUp;
			}
		}	
		
		/// <summary>
		/// Start the test code running.
		/// </summary>
		public void RunTests()
		{
			ZTestBase.ZTestRunner testRunner = new ZTestBase.ZTestRunner(this, false);

			// create a ztest runner context all for itself. Okay, okay, this is so it works without the hosting class.
			ZContext z = new ZContext(ZContext.Context, new ZString("ZTestRunner"), testRunner, 
				ThreadPriority.Normal, null);
			// Set before Start so code on the new context finds it.
			ZTestBase.ParentContext = z;
			z.Start();
			z.PostEvent(new ZTestRunner.ZStartTestsEvent());
			// Waits at most 600000 ms, ten minutes; on timeout the context is stopped anyway.
			testDone.WaitOne(600000, false);
			z.Stop();
		}
	}
}
