/*
 * Runs one test method of a fixture inside its own applet context, with a ZAlarm as the timeout.
 * RunNextTest records a baseline of memory and time, creates that context around an
 * EventHandlerRunner, arms the alarm and starts the context. The runner registers for its events,
 * runs set-up and posts a StartEvent to itself; its HandleEvent then invokes the test body through
 * RunThisTest. Tests that handle events stay WaitingOnEvent until a TestStatusEvent, the fixture's
 * event handler method or the alarm decides the outcome. Every path ends in TimeoutDelegate, which
 * settles the state, posts a StatusEvent to the parent context and kills the runner's context.
 * runLock is shared with the runner, and alarmLock guards the alarm fields.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Threading;
using System.IO;
using ZAP.Core;

namespace ZAP.Tests
{
  public class ZTestMethod : ZTestBase
  {
    protected MethodInfo        setUpMethod;
    protected MethodInfo        tearDownMethod;
    protected MethodInfo        testMethod;
    protected MethodInfo        eventMethod;
    protected MethodInfo        getEventsMethod;
    protected ExceptionExpected expectedException;
    protected bool              shouldIgnore;
    protected bool              expectedToFail;
    protected string            ignoreReason;
    protected string            failureReason;
    /// <summary>
    /// Timeout in milliseconds; the alarm fires at this value plus 1000.
    /// </summary>
    protected int               timeout;
    /// <summary>
    /// The same object is handed to the runner. Its HandleEvent locks it while RunNextTest holds it
    /// during setup.
    /// </summary>
    protected object            runLock;
    protected object            alarmLock;
    protected EventHandlerRunner evRunner;
    /// <summary>
    /// Context that hosts the runner; it is created anew on each RunNextTest.
    /// </summary>
    protected ZContext          evContext;
    /// <summary>
    /// Context that was current when the alarm was armed; TimeoutDelegate cancels the alarm in it.
    /// </summary>
    protected ZContext          thisContext;
    protected bool              passOnTimeout;
    protected bool              mustStartTimer;
    /// <summary>
    /// Set once TimeoutDelegate has torn down a run. Later calls for the same run then return
    /// without doing anything.
    /// </summary>
    protected bool              cancelledAlarm;
    public    bool              handlesEvents;
    public    ZAlarm            timeoutAlarm;
    /// <summary>
    /// Event types taken from ExpectedEvent attributes. The runner receives this list unless the
    /// fixture supplies a GetEventsMethod.
    /// </summary>
    public    ArrayList         posEvents;

    #region Constructor

      public ZTestMethod(MethodInfo method, ZTestBase myParent)
        : base(method.Name, (string)(myParent.Name + "." + method.Name), myParent)
      { 
        runLock = new Object();
        alarmLock = new Object();
        evRunner = new EventHandlerRunner();
        evRunner.runLock = this.runLock;
        evRunner.caller = this;
        posEvents = new ArrayList();
        expectedException = new ExceptionExpected();
        timeout = 60000;


        if (method == null)
        {
          throw new ArgumentNullException("method");
        }

        this.testMethod = method;

        /*
          Search through the attribute list and set the 
          test method's mods accordingly.   
        */
        foreach (Attribute a in method.GetCustomAttributes(false))
        {
          ExpectedExceptionAttribute eAttr = a as ExpectedExceptionAttribute;
          TestIgnoreAttribute        tiAttr = a as TestIgnoreAttribute;
          ExpectedFailureAttribute   efAttr = a as ExpectedFailureAttribute;
          ExpectedEventAttribute     eeAttr = a as ExpectedEventAttribute;
          TimeoutAttribute           tAttr  = a as TimeoutAttribute;
          PassOnTimeoutAttribute     potAttr = a as PassOnTimeoutAttribute;
          StartTimerEventAttribute   steAttr = a as StartTimerEventAttribute;
          HandlesEventsAttribute     heAttr  = a as HandlesEventsAttribute;
          if (eAttr != null)
          {
            expectedException.name     = eAttr.exceptionName;
            expectedException.exceptionType = eAttr.exceptionType;
          }
          else if (tiAttr != null)
          {
            shouldIgnore = true;
            ignoreReason = tiAttr.reason;
          }
          else if (efAttr != null)
          {
            expectedToFail = true;
            failureReason  = efAttr.reason;
          }
          else if (eeAttr != null && eeAttr.expectedEvent != null)
          {
            posEvents.Add(eeAttr.expectedEvent);
          }
          else if (tAttr != null)
          {
            timeout = tAttr.timeOut;
          }
          else if (potAttr != null)
          {
            passOnTimeout = true;
          }
          else if (steAttr != null)
          {
            mustStartTimer = true;
          }
          else if (heAttr != null)
          {
            handlesEvents = true;
          }
        }
      }

    #endregion

    #region Properties

      public MethodInfo SetUpMethod
      {
        get { return setUpMethod; }
        set { setUpMethod = value; }
      }


      public MethodInfo TearDownMethod
      {
        get { return tearDownMethod; }
        set { tearDownMethod= value; }
      }


      public MethodInfo TestMethod
      {
        get { return testMethod; }
      }


      /// <summary>
      /// The value is stored only on the runner, which invokes it for each event while the test is
      /// WaitingOnEvent.
      /// </summary>
      public MethodInfo EventHandlerMethod
      {
        set { evRunner.eventMethod = value; }
      }


      public MethodInfo GetEventsMethod
      {
        get { return getEventsMethod; }
        set { getEventsMethod = value; }
      }


      public bool ShouldIgnore
      {
        get { return shouldIgnore; }
      }


      public bool ExpectedToFail
      {
        get { return expectedToFail; }
      }


      public string IgnoreReason
      {
        get { return ignoreReason; }
      }


      public string FailureReason
      {
        get { return failureReason; }
      }

    #endregion


    /// <summary>
    /// Called by the alarm when it goes off, and by the runner with (timeoutAlarm, 0) to finish a
    /// test early. Only the first call of a run passes the check below, because it nulls
    /// timeoutAlarm and sets cancelledAlarm. A later call, such as the alarm firing after the
    /// runner has already finished, returns at once.
    /// </summary>
    public void TimeoutDelegate(ZAlarm alarm, long time)
    {
      lock (alarmLock)
      {
        if ((alarm == timeoutAlarm) && (timeoutAlarm != null)
             && !cancelledAlarm)
        {
          // Failures while cancelling or disposing the alarm are swallowed, so teardown of the run
          // still goes ahead.
          try {
            alarm.Cancel(thisContext);
            alarm.Dispose();
          } 
          catch (Exception) {
          }
          timeoutAlarm = null;
          cancelledAlarm = true;
        }
        else
        {
          return;
        }

        // A test still WaitingOnEvent here becomes Passed or TimedOut; end memory and time are
        // recorded.
        CheckState();

        ZAppletStatus status = evContext.Status;
        // If the runner's context has already left these states, any result other than Failed
        // becomes a failure with reason EventRunnerCrashed (ExpectedFailure when the test is
        // expected to fail).
        if ((status == ZAppletStatus.Running) 
            || (status == ZAppletStatus.Suspended) 
            || (status == ZAppletStatus.Starting))
        {
          evContext.Stop();
        }
        else if (state != ZTestState.Failed)
        {
          SetFailedState();
          this.WhyFailed = ZTestFailedReason.EventRunnerCrashed;
        }
        // Reports the final state to the parent context. The runner's context is then
        // exterminated, whether or not a parent context exists.
        StatusEvent evt = new StatusEvent(state, whyFailed);
        evt.testName = (string) Name;
        if (ZTestBase.ParentContext != null)
        {
          ZTestBase.ParentContext.PostEvent(evt);
        }
        evContext.Exterminate(0);
      }
    }

    /// <summary>
    /// Takes the outcome from a StatusEvent only when it differs from the current state, and then
    /// records end memory and time. It returns true either way.
    /// </summary>
    public override bool AreDone(StatusEvent evt)
    {
      if (state != evt.testState)
      {
        State = evt.testState;
        WhyFailed = evt.testFailedReason;
        whySkipped = evt.testSkippedReason;
        if (evt.testFailedReason == ZTestFailedReason.AssertionFailed)
        {
          // For an assertion failure, the reason text becomes an Exception, so ToXMLNode writes it
          // as the failure message.
          this.exception = new Exception(evt.reason);
        }
        GC.WaitForPendingFinalizers();
        GC.Collect();
        ZMemory.MemoryInfo after = ZMemory.GetMemoryStats();
        endManagedTotal = after.ManagedTotal;
        endCommittedAS  = after.Committed_AS;
        endMemFree      = after.MemFree;
        endTime         = DateTime.Now;
      }
      return true;
    }

    /// <summary>
    /// Ends at once for tests already skipped or marked ignored. Otherwise it starts an
    /// asynchronous run whose result arrives later through TimeoutDelegate.
    /// </summary>
    public override void RunNextTest()
    {
      StatusEvent evt;
      if (state == ZTestState.Skipped) 
      {
        evt = new StatusEvent(whySkipped);
        ZContext.Context.PostEvent(evt);
        return;
      }
      string update = System.String.Format("Running Unit Test \"{0}\"", name);
      if (ZTestBase.ztestStatus != null) ZTestBase.ztestStatus(update);
      if (shouldIgnore) 
      {
        state = ZTestState.Skipped;
        whySkipped = ZTestSkippedReason.Ignored;
        evt = new StatusEvent(state, whyFailed);
        evt.testName = (string) Name;
        ZContext.Context.PostEvent(evt);
        return;
      }

      // Pending finalizers and a collection run first, so that the baseline does not count garbage
      // left by earlier tests.
      GC.WaitForPendingFinalizers();
      GC.Collect();
      ZMemory.MemoryInfo before = ZMemory.GetMemoryStats();
      startManagedTotal = before.ManagedTotal;
      startCommittedAS  = before.Committed_AS;
      startMemFree      = before.MemFree;
      startTime         = DateTime.Now;
      // The state is set before the runner starts; CheckState treats a test still in this state
      // when the alarm fires as timed out.
      state = ZTestState.WaitingOnEvent;
      // HandleEvent takes runLock, so the runner cannot handle StartEvent until timeoutAlarm and
      // thisContext are assigned below.
      lock (runLock)
      {
        evRunner.instanceMaker = parent as ZTestFixture;
        evRunner.caller = this;
        evRunner.posEvents = posEvents;
        evContext = new ZContext( ZContext.Context,
                                  new ZString("EventRunner"),
                                  evRunner,
                                  ThreadPriority.Normal,
                                  null );
        cancelledAlarm = false;
        thisContext = ZContext.Context;
        DateTime now = System.DateTime.UtcNow;
        // Example: the default timeout of 60000 ms gives an alarm 61 seconds after UtcNow.
        TimeSpan addTime = new TimeSpan( 0, 0, 0, 0, timeout + 1000);
        DateTime soon = now + addTime;
        timeoutAlarm = new ZAlarm(soon, new ZAlarm.AlarmWentOffDelegate(TimeoutDelegate));
        evContext.Start();
      }
    }

    /// <summary>
    /// Decides the outcome for a test that never reported one. Exceptions here are swallowed, and
    /// the memory and time snapshot is always taken.
    /// </summary>
    protected void CheckState()
    {
      try  {
        if (state == ZTestState.WaitingOnEvent)
        {
          if (passOnTimeout)
          {
            state = ZTestState.Passed;
          }
          else
          {
            SetFailedState();
            this.WhyFailed = ZTestFailedReason.TimedOut;
          }
        }
      }
      catch (Exception) {
      }
      GC.WaitForPendingFinalizers();
      GC.Collect();
      ZMemory.MemoryInfo after = ZMemory.GetMemoryStats();
      endManagedTotal = after.ManagedTotal;
      endCommittedAS  = after.Committed_AS;
      endMemFree      = after.MemFree;
      endTime         = DateTime.Now;
    }


    /// <summary>
    /// Routes every ordinary failure. A test marked ExpectedFailure that fails is recorded as
    /// ExpectedFailure, not Failed.
    /// </summary>
    private void SetFailedState()
    {
      if (expectedToFail)
      {
        state = ZTestState.ExpectedFailure;
      }
      else
      {
        state = ZTestState.Failed;
      }
    }


    /// <summary>
    /// Runs the test body on the fixture instance and works out the result from what it threw,
    /// compared with what ExpectedException asked for.
    /// </summary>
    public void RunThisTest(ZTestFixture runFixture)
    {
      ZStreamStream ioStream;
      StreamWriter  writeTo;
      // Writes "<name> has started" to startedURI before the method is invoked.
      ioStream = new ZStreamStream(ZUri.Open(startedURI, FileAccess.Write));
      writeTo  = new StreamWriter(ioStream);
      writeTo.WriteLine("{0} has started", this.Name);
      writeTo.Flush();
      writeTo.Close();
      try
      {
        exception = null;
        testMethod.Invoke(runFixture.Instance, null);
        state = ZTestState.WaitingOnEvent;
      }
      catch (Exception e) 
      {
        if (e is TargetInvocationException)
        {
          // Reflection wraps exceptions thrown by the test in TargetInvocationException; the inner
          // exception is the one that is judged.
          exception = ((TargetInvocationException) e).InnerException;
        }
        else
        {
          exception = e;
        }
      }

      if (exception == null) 
      {
        if (!expectedException.IsDefined())
        {
          state = ZTestState.WaitingOnEvent;
        }
        else
        {
          // The test returned normally but an exception was expected, so it fails with
          // DidNotThrowExpectedException.
          SetFailedState();
          this.whyFailed = ZTestFailedReason.DidNotThrowExpectedException;
        }
      } 
      else 
      {
        if (expectedException.IsDefined() &&
            expectedException.exceptionType == null)
        {
          // We cannot do the GetType() in the temporal assert
          // exception because at the time the test is run from
          // the command line, the environment is different and
          // you end up with incorrect exceptions being thrown
          expectedException.exceptionType = GetTypeInAnyAssembly(expectedException.name);
        }
        // Assertions are checked first. An AssertionException therefore fails the test even under
        // ExpectedException(typeof(Exception)).
        if (exception is AssertionException)
        {
          SetFailedState();
          whyFailed = ZTestFailedReason.AssertionFailed;
        }
        else if (expectedException.exceptionType == null)
        {
          SetFailedState();
          whyFailed = ZTestFailedReason.ThrewException;
        }
        else if (expectedException.exceptionType.IsInstanceOfType(exception))
        {
          state = ZTestState.WaitingOnEvent;
          whyFailed = ZTestFailedReason.Passed;
        }
        else
        {
          SetFailedState();
          whyFailed = ZTestFailedReason.ThrewWrongException;
        }
      }
      if (handlesEvents)
      {
        // We dont want to do anything in this function if the method
        // handles its own events, even if it doesn't hang on an event.
        // The primary reason is that the method's setup needs to be run,
        // (which was done before this), but not teardown.
        return;
      }
      // A test that does not handle events and reached this point without a failure passes at
      // once.
      if (state == ZTestState.WaitingOnEvent)
      {
        state = ZTestState.Passed;
      }
    }


    /// <summary>
    /// With no set-up method, set-up still counts as passed. An exception from Invoke propagates to
    /// the runner, which records a failure.
    /// </summary>
    public override void SetUp()
    {
      ZTestFixture mySiblingParent = parent as ZTestFixture;
      if (setUpMethod != null)
      {
        setUpMethod.Invoke(mySiblingParent.Instance, null);
        setUpState = ZTestSetUp.SetUpPassed;
      }
      else
      {
        setUpState = ZTestSetUp.SetUpPassed;
      }
    }


    /// <summary>
    /// setUpState is reset only if the tear-down method returns. If it throws, the exception
    /// propagates and the state stays as it was.
    /// </summary>
    public override void TearDown()
    {
      ZTestFixture mySiblingParent = parent as ZTestFixture;
      if (tearDownMethod != null)
      {
        tearDownMethod.Invoke(mySiblingParent.Instance, null);
      }
      setUpState = ZTestSetUp.NotSetUp;
    }


    public override ZXMLNode ToXMLNode( ZXMLNode XMLParent)
    {
      // Prefixes the names of every ancestor, so method "Add" under fixture "Math" under root
      // "All" is reported as "All.Math.Add".
      string mystuff = (string) name;
      ZTestBase nparent = parent;
      while (nparent != null)
      {
        mystuff = (string)(nparent.Name + "." + mystuff);
        nparent = nparent.Parent;
      }
      ZXMLNode child = XMLParent.AddChild(stestcase);
      child.SetAttributeValue(sname, ZString.Create(mystuff));
      child.SetAttributeValue(sasserts, s0);
      PopulateXMLNode(child);
      switch (state)
      {
        // An expected failure and an unexpected pass are both reported as successful executions,
        // told apart by expandedResults.
        case ZTestState.ExpectedFailure:
          child.SetAttributeValue(ssuccess, sTrue);
          child.SetAttributeValue(sexecuted, sTrue);
          child.SetAttributeValue(sexpandedResults, sexpectedFailure);
          break;

        case ZTestState.UnexpectedPass:
          child.SetAttributeValue(ssuccess, sTrue);
          child.SetAttributeValue(sexecuted, sTrue);
          child.SetAttributeValue(sexpandedResults, sunexpectedSuccess);
          break;

        case ZTestState.Passed:
          child.SetAttributeValue(ssuccess, sTrue);
          child.SetAttributeValue(sexecuted, sTrue);
          child.SetAttributeValue(sexpandedResults, spass);
          break;

        case ZTestState.Failed:
          child.SetAttributeValue(ssuccess, sFalse);
          child.SetAttributeValue(sexecuted, sTrue);
          ZXMLNode child2 = child.AddChild(sfailure);
          // Without an exception, the failure reason's enum name is the message, e.g. "TimedOut",
          // and the stack trace is snone.
          if (exception != null)
          {
            ZXMLNode child2b = child2.AddChild(smessage);
            child2b.Value = ZString.Create(exception.Message);
            ZXMLNode child2c = child2.AddChild(sstacktrace);
            child2c.Value = ZString.Create((exception.StackTrace == null) ? "" : exception.StackTrace);
          }
          else
          {
            ZXMLNode child2d = child2.AddChild(smessage);
            child2d.Value = ZString.Create(whyFailed.ToString());
            ZXMLNode child2e = child2.AddChild(sstacktrace);
            child2e.Value = snone;
          }
          break;

        // A reason element is added only when a skip reason was recorded. States not listed here
        // get only the name, asserts and populated attributes.
        case ZTestState.NotRun:
        case ZTestState.Skipped:
          child.SetAttributeValue(sexecuted, sFalse);
          child.SetAttributeValue(ssuccess, sFalse);
          if (WhySkipped != ZTestSkippedReason.NotSkipped)
          {
            ZXMLNode child2f = child.AddChild(sreason);
            ZXMLNode child2g = child2f.AddChild(smessage);
            child2g.Value = ZString.Create(whySkipped.ToString());
          }
          break;
      }
      return child;
    }
    #region Local Classes

      /// <summary>
      /// ExpectedException settings for a test. An empty name together with a null type means no
      /// exception is expected.
      /// </summary>
      protected class ExceptionExpected
      {
        public string name;
        public Type   exceptionType;

        public ExceptionExpected()
        {
          name = "";
          exceptionType = null;
        }

        public bool IsDefined()
        {
          return (name != "") || (exceptionType != null);
        }
      }

      /// <summary>
      /// Faceless applet that runs in the test's own context. It receives that context's events and
      /// forwards the results to its caller ZTestMethod.
      /// </summary>
      protected class EventHandlerRunner : ZFacelessApplet, IZEventHandler
      {
        public object       runLock;
        public MethodInfo   eventMethod;
        public ZTestFixture instanceMaker;
        protected Exception exception ;
        public ZTestMethod  caller;
        public ZContext     myContext;
        public ArrayList    posEvents = new ArrayList();

        public EventHandlerRunner()
        {
        }

        /// <summary>
        /// Registration happens before set-up and before StartEvent is posted, so the events the
        /// test is waiting for cannot be missed.
        /// </summary>
        public override void Start(params Object[] args)
        {
          exception = null;
          ZContext.Context.RegisterEventHandler((IZEventHandler) this, typeof(TestStatusEvent));
          ZContext.Context.RegisterEventHandler((IZEventHandler) this, typeof(StartEvent));
          if ( (caller != null) && (caller.GetEventsMethod != null))
          {
            // A GetEventsMethod on the fixture replaces the attribute-derived list with the
            // ArrayList it returns; null entries are skipped below.
            this.posEvents = (ArrayList) caller.GetEventsMethod.Invoke(instanceMaker.Instance, null);
          }
          foreach (Type t in this.posEvents)
          {
            if (t == null) continue;
            ZContext.Context.RegisterEventHandler((IZEventHandler) this, t);
            ZEventDistributor.Instance.RequestEvent(t);
          }
          if (caller != null)
          {
            try
            {
              caller.DoSetUp();
              // Failed set-up marks the test Skipped with reason SetupFailed and ends the run
              // through TimeoutDelegate.
              if (caller.setUpState != ZTestSetUp.SetUpPassed)
              {
                caller.state = ZTestState.Skipped;
                caller.whySkipped = ZTestSkippedReason.SetupFailed;
                caller.TimeoutDelegate(caller.timeoutAlarm, 0);
              }
            }
            catch (Exception e)
            {
              this.HandleException(e);
              caller.TimeoutDelegate(caller.timeoutAlarm, 0);
              return;
            }
          }
          if (caller != null)
          {
            // The test body runs later, when HandleEvent receives this StartEvent, and not inside
            // Start.
            StartEvent evt = new StartEvent();
            ZContext.Context.PostEvent(evt);
          }
          if ((caller != null) && caller.mustStartTimer)
          {
            ZContext.Context.RegisterEventHandler((IZEventHandler) this, typeof(StartTimerEvent));
            ZEventDistributor.Instance.RequestEvent(typeof(StartTimerEvent));
            StartTimerEvent evt2 = new StartTimerEvent();
            ZContext.Context.PostEvent(evt2);
          }
        }

        /// <summary>
        /// Runs tear-down, then undoes each registration and request made in Start. A tear-down
        /// exception becomes TearDownFailed unless the test has already failed.
        /// </summary>
        public override void Stop()
        {
          if (caller != null)
          {
            try
            {
              caller.DoTearDown();
            }
            catch (Exception)
            {
              if (caller.state != ZTestState.Failed)
              {
                caller.SetFailedState();
                caller.WhyFailed = ZTestFailedReason.TearDownFailed;
              }
            }
          }
          foreach (Type t in this.posEvents)
          {
            if (t == null) continue;
            ZEventDistributor.Instance.UnrequestEvent(t);
            ZContext.Context.UnregisterEventHandler((IZEventHandler) this, t);
          }
          if ((caller != null) && caller.mustStartTimer)
          {
            ZContext.Context.UnregisterEventHandler((IZEventHandler) this, typeof (StartTimerEvent));
            ZEventDistributor.Instance.UnrequestEvent(typeof(StartTimerEvent));
          }
          ZContext.Context.UnregisterEventHandler((IZEventHandler) this, typeof(TestStatusEvent));
          ZContext.Context.UnregisterEventHandler((IZEventHandler) this, typeof(StartEvent));
        }

        /// <summary>
        /// Every event is handled under runLock. A return of true marks the event as consumed;
        /// false lets other handlers see it too.
        /// </summary>
        public bool HandleEvent(ZEvent evt)
        {
          lock (runLock)
          {
            if (caller != null)
            {
              StartEvent sevt = evt as StartEvent;
              if (sevt != null)
              {
                try
                {
                  caller.RunThisTest(instanceMaker);
                }
                catch (Exception e)
                {
                  // Catches failures outside the test body itself, such as writing the "has
                  // started" line, and records them as ThrewException.
                  caller.exception = e;
                  caller.SetFailedState();
                  caller.whyFailed = ZTestFailedReason.ThrewException;
                }
                // Tests that handle events, and have not failed, fall through. This StartEvent
                // then reaches the checks below and can be passed to the event handler method.
                if (!caller.handlesEvents || (caller.state == ZTestState.Failed))
                {
                  if (caller.state == ZTestState.WaitingOnEvent)
                  {
                    caller.state = ZTestState.Passed;
                  }
                  caller.TimeoutDelegate(caller.timeoutAlarm, 0);
                  return true;  // event is consumed
                }
              }

              TestStatusEvent tevt = evt as TestStatusEvent;
              AssertionException ae;
              if (tevt != null)
              {
                // A status event with an empty testName applies to whichever test is running. Any
                // other name must equal the caller's name.
                if ( (tevt.testName != "") && 
                     ((ZString) tevt.testName != caller.Name))
                {
                  return false;  // someone else's event
                }
                else if (caller.State == ZTestState.WaitingOnEvent)
                {
                  caller.state = tevt.testState;
                  caller.whySkipped = tevt.testSkippedReason;
                  caller.WhyFailed = tevt.testFailedReason;
                  if (tevt.testFailedReason == ZTestFailedReason.AssertionFailed)
                  {
                    ae = new AssertionException(tevt.reason);
                    caller.exception = ae;
                  }
                }
                // Even a status event that arrives after the test has stopped waiting ends the
                // run.
                caller.TimeoutDelegate(caller.timeoutAlarm, 0);
                return true;  // event is consumed
              }

              object[] pass;
              ZEventResults stat;
              if ( (eventMethod != null) && (caller.State == ZTestState.WaitingOnEvent) )
              {
                try 
                {
                  exception = null;
                  pass = new object[] { evt };
                  // The handler's ZEventResults decides the outcome. Passed or Failed ends the
                  // run; any other value keeps the test waiting for more events.
                  stat = (ZEventResults) eventMethod.Invoke(instanceMaker.Instance, pass);
                  if (caller != null)  // might return here with caller == null
                  {
                    if (stat == ZEventResults.Passed)
                    {
                      caller.State = ZTestState.Passed;
                      caller.TimeoutDelegate(caller.timeoutAlarm, 0);
                      // Returns false even after deciding the test, so other handlers still
                      // receive the event.
                      return false;
                    }
                    else if (stat == ZEventResults.Failed)
                    {
                      caller.State = ZTestState.Failed;
                      caller.WhyFailed = ZTestFailedReason.EventFailure;
                      caller.TimeoutDelegate(caller.timeoutAlarm, 0);
                      return false;
                    }
                  }
                }
                catch (Exception e) 
                {
                  HandleException(e);
                  caller.TimeoutDelegate(caller.timeoutAlarm, 0);
                }
              }
            }
          }
          return false;  // event isn't consumed
        }


        /// <summary>
        /// Unwraps reflection exceptions and classifies them as AssertionFailed or
        /// EventThrewException. An earlier Failed state and an earlier recorded exception are both
        /// kept, so the first failure is the one reported.
        /// </summary>
        private void HandleException(Exception e)
        {
          if (e is TargetInvocationException)
          {
            exception = ((TargetInvocationException) e).InnerException;
          }
          else
          {
            exception = e;
          }

          if (exception is AssertionException)
          {
            if (caller.state != ZTestState.Failed)
            {
              caller.state = ZTestState.Failed;
              caller.WhyFailed = ZTestFailedReason.AssertionFailed;
            }
          }
          else 
          {
            if (caller.state != ZTestState.Failed)
            {
              caller.state = ZTestState.Failed;
              caller.WhyFailed = ZTestFailedReason.EventThrewException;
            }
          }
          if (caller.exception == null)
          {
            caller.exception = exception;
          }
        }


        /// <summary>
        /// Explicit IZEventHandler member; it returns the applet's own Name.
        /// </summary>
        ZString IZEventHandler.Name 
        {
          get {
            return Name;
          }
        }
      }

    #endregion
  }
}
