/*
 * Wraps one test fixture class. Init reflects over its methods, turns each Test-attributed method
 * into a child ZTestMethod sorted by name, and gives each child the per-test setup, teardown and
 * event-handler methods found by attribute. The fixture object is built lazily through its
 * parameterless constructor on first use of Instance. If construction fails, the error is stored
 * in exception rather than thrown. SetUp and TearDown run the fixture-level methods on that shared
 * instance and track setUpState, so each runs at most once per cycle.
 */
using System;
using System.Reflection;
using System.Collections;
using ZAP.Core;

namespace ZAP.Tests
{
	/// <summary>
	/// Implements NUnit TestFixtureAttributes.
	/// </summary>
	public class ZTestFixture : ZTestBase
	{
		public ZTestFixture(Type testType, ZTestBase myParent) : base(testType.FullName, testType.FullName, myParent)
		{
			myType = testType;
		}

		internal Type myType;
		protected MethodInfo setUpMethod = null;		// not abstract
		protected MethodInfo tearDownMethod = null;		// not abstract

		protected object instance;

		public object Instance
		{
			get 
			{
				if (instance == null)
				{
					try
					{
						// With no parameterless constructor ci is null, and the failed call is
						// caught below as well; instance then stays null, so the next access tries
						// again.
						ConstructorInfo ci = myType.GetConstructor(Type.EmptyTypes);
						instance = ci.Invoke(null);
					}
					catch (Exception e)
					{
						// Invoke wraps anything the constructor throws in
						// TargetInvocationException, so the inner exception is kept as the real
						// cause.
						TargetInvocationException tie = e as TargetInvocationException;

						if (tie != null)
						{
							exception = tie.InnerException;
						}
						else
						{
							exception = e;
						}
					}
				}
				return instance;
			}
		}

		/// <summary>
		/// Performs _all_ reflection on the compilation unit. Don't nest test fixtures.
		/// </summary>
		public void Init()
		{
			MethodInfo setUp = null;
			MethodInfo tearDown = null;

			children = new ArrayList();
			ArrayList handlers = new ArrayList();
			ArrayList setupHandlers = new ArrayList();

			// GetMethods returns only public methods, inherited ones included, so attributes on
			// non-public methods are never seen.
			MethodInfo[] methods = myType.GetMethods();

			foreach(MethodInfo m in methods)
			{
				object[] attributes = m.GetCustomAttributes(false);

				foreach (object attr in attributes)
				{
					if (attr is TestAttribute)
					{
						ZTestMethod method = new ZTestMethod(m,this);
						children.Add(method);
					}
					else if (attr is EventHandlerAttribute)
					{
						EventHandlerAttribute eh = attr as EventHandlerAttribute;
						handlers.Add(new HandlerMethod(m, eh.myMethod));
					}
					else if (attr is SetUpEventAttribute)
					{
						SetUpEventAttribute su = attr as SetUpEventAttribute;
						setupHandlers.Add(new HandlerMethod(m, su.myMethod));
					}	
					else if (attr is TestFixtureSetUpAttribute)
					{
						// If several methods carry the same setup or teardown attribute, the last
						// one enumerated wins.
						setUpMethod = m;
					}	
					else if (attr is TestFixtureTearDownAttribute)
					{
						tearDownMethod = m;
					}				
					else if (attr is SetUpAttribute)
					{
						setUp = m;
					}	
					else if (attr is TearDownAttribute)
					{
						tearDown = m;
					}				
				}
			}
			children.Sort(new TestSorter());

			foreach(ZTestMethod method in children)
			{
				method.SetUpMethod = setUp;
				method.TearDownMethod = tearDown;

				// now find the closure for the event handler methods
				foreach(HandlerMethod h in handlers)
				{
					// Handlers are matched by the test name given in the attribute; a handler
					// naming no test is never attached.
					if ((ZString)h.name == method.Name)
					{
						method.EventHandlerMethod = h.eventHandler; 
						method.handlesEvents = true;
					}
				}				
				foreach(HandlerMethod h in setupHandlers)
				{
					if ((ZString)h.name == method.Name)
					{
						method.GetEventsMethod = h.eventHandler;
					}
				}

			}
		}
		
		public override void SetUp()
		{
			if (setUpState == ZTestSetUp.NotSetUp) 
			{
				if (setUpMethod != null) 
				{
					// Going through Instance builds the fixture object here if it does not exist
					// yet.
					setUpMethod.Invoke(Instance, null);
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
			// Teardown runs only after a setup, then resets the state so SetUp can run again.
			if (setUpState != ZTestSetUp.NotSetUp) 
			{
				if (tearDownMethod != null) 
				{
					tearDownMethod.Invoke(Instance, null);
				}
				setUpState = ZTestSetUp.NotSetUp;
			}
		}

		// wrapper for our metadata
		private class HandlerMethod
		{
			public MethodInfo eventHandler;
			public string name;
				
			public HandlerMethod(MethodInfo evHandler, string handlerName)
			{
				eventHandler = evHandler;
				name = handlerName;
			}
		}
	}
}
