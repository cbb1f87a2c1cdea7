/*
 * Declares the attributes that mark test fixtures and test methods and their options. Several
 * option attributes only store constructor arguments in public fields. ZTestMethod's constructor
 * reads ExpectedException, TestIgnore, ExpectedFailure, ExpectedEvent, Timeout, PassOnTimeout,
 * StartTimerEvent and HandlesEvents from each test method and copies them into its own run
 * settings.
 */
using System;

namespace ZAP.Tests
{
  [AttributeUsage(AttributeTargets.Method, AllowMultiple=false)]
  public class TestAttribute: System.Attribute
  {
    public TestAttribute()
    {
    }
  }

  /// <summary>
  /// Repeatable, so one method can carry several of these, each with its own method name.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method, AllowMultiple=true)]
  public class EventHandlerAttribute: System.Attribute
  {
    public string myMethod;
    public EventHandlerAttribute( string methodName )
    {
      myMethod = methodName;
    }
  }

  [AttributeUsage(AttributeTargets.Method, AllowMultiple=true)]
  public class SetUpEventAttribute : System.Attribute
  {
    public string myMethod;
    public SetUpEventAttribute( string methodName )
    {
      myMethod = methodName;
    }
  }

  [AttributeUsage(AttributeTargets.Class, AllowMultiple=false)]
  public class TestFixtureAttribute: System.Attribute
  {
    public TestFixtureAttribute()
    {
    }
  }

  [AttributeUsage(AttributeTargets.Method, AllowMultiple=false)]
  public class SetUpAttribute: System.Attribute
  {
    
  }

  [AttributeUsage(AttributeTargets.Method, AllowMultiple=false)]
  public class TearDownAttribute: System.Attribute
  {
    
  }

  /// <summary>
  /// Without this attribute ZTestMethod waits 60000 ms. Its alarm fires at the timeout plus 1000
  /// ms, so Timeout(5000) gives 6 seconds.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method, AllowMultiple=false)]
  public class TimeoutAttribute: System.Attribute
  {
    public int timeOut;

    public TimeoutAttribute( int milliseconds )
    {
      timeOut = milliseconds;
    }
  }

  [AttributeUsage(AttributeTargets.Method, AllowMultiple=false)]
  public class TestFixtureSetUpAttribute: System.Attribute
  {
    
  }

  [AttributeUsage(AttributeTargets.Method, AllowMultiple=false)]
  public class TestFixtureTearDownAttribute: System.Attribute
  {
    
  }

  /// <summary>
  /// A test passes on a throw when the exception is an instance of the expected type, so subclasses
  /// also match. An AssertionException still counts as a failure.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method, AllowMultiple=false)]
  public class ExpectedExceptionAttribute: System.Attribute
  {
    public string exceptionName;
    public Type   exceptionType;
    public bool   isTypeDefined;
    /// <summary>
    /// Only the name is kept here. ZTestMethod resolves it to a Type with GetTypeInAnyAssembly only
    /// once the test has thrown.
    /// </summary>
    public ExpectedExceptionAttribute(string s) 
    {
      exceptionName = s;
      exceptionType = null;
    }

    /// <summary>
    /// The name is set to "" so that ExceptionExpected.IsDefined depends only on the type.
    /// </summary>
    public ExpectedExceptionAttribute(Type t)
    {
      exceptionType = t;
      exceptionName = "";
    }

    /// <summary>
    /// Expects typeof(Exception), so any thrown exception other than an AssertionException lets the
    /// test pass.
    /// </summary>
    public ExpectedExceptionAttribute() : this(typeof(Exception))
    {
    }
  }

  /// <summary>
  /// An ignored test is marked Skipped with reason Ignored and is never invoked. Its reason string
  /// is stored as IgnoreReason.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method, AllowMultiple=false)]
  public class TestIgnoreAttribute: System.Attribute
  {
    public string reason;
    public TestIgnoreAttribute(string r) 
    {
      reason = r;
    }

    public TestIgnoreAttribute() : this("Ignored.")
    {
    }
  }

  /// <summary>
  /// Makes ZTestMethod record ExpectedFailure in place of Failed, through SetFailedState.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method, AllowMultiple=false)]
  public class ExpectedFailureAttribute: System.Attribute
  {
    public string reason;
    public ExpectedFailureAttribute(string r) 
    {
      reason = r;
    }

    public ExpectedFailureAttribute() : this("Expected to fail - see testcase for details")
    {
    }
  }

  /// <summary>
  /// Repeatable. Each non-null type is added to the test's list of event types, which the runner
  /// registers for and requests before set-up.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method, AllowMultiple=true)]
  public class ExpectedEventAttribute: System.Attribute
  {
    public Type expectedEvent;
    public ExpectedEventAttribute(Type e) 
    {
      expectedEvent = e;
    }
  }

  /// <summary>
  /// If the alarm fires while the test is still WaitingOnEvent, the test is recorded as Passed, not
  /// as failed with TimedOut.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method, AllowMultiple=false)]
  public class PassOnTimeoutAttribute : System.Attribute
  {
    public PassOnTimeoutAttribute() 
    {
    }
  }

  /// <summary>
  /// Makes the runner register for and request StartTimerEvent, then post one after it posts
  /// StartEvent.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method, AllowMultiple=false)]
  public class StartTimerEventAttribute : System.Attribute
  {
    public StartTimerEventAttribute() 
    {
    }

  }

  /// <summary>
  /// After the test body returns, the test is left WaitingOnEvent. Its outcome then comes from a
  /// TestStatusEvent, the event handler method or the timeout alarm.
  /// </summary>
  [AttributeUsage(AttributeTargets.Method, AllowMultiple=false)]
  public class HandlesEventsAttribute : System.Attribute
  {
    public HandlesEventsAttribute() 
    {
    }

  }
}
