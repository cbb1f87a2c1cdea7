/*
 * Runs a tree of tests one child at a time, driven by events posted to the current context rather
 * than by a loop. RunNextTest walks down to the current leaf, and the leaf posts a StatusEvent.
 * HandleEvent then passes that event to AreDone, which records the result, moves currentChild
 * forward and either starts the next child or posts a FinishedEvent. The nested ZTestRunner applet
 * registers for these events, starts a run from a ZStartTestsEvent and passes StatusEvents to the
 * root test. On FinishedEvent it either notifies its parent context or writes an XML report and
 * signals testDone. ResetState must run before the first RunNextTest so that firstTime is true and
 * childrenCopy gets built. The status callback, random seed, parent context and done signal are
 * static and shared by every test.
 */
using System;
using System.Reflection;
using System.Diagnostics;
using System.Collections;
using System.Threading;
using ZAP.Core;

namespace ZAP.Tests {
    // ------ ZTestBase ------
    //
    // This is the data that describes the test.
    // It also can run the test.  (Currently no separation between test data and test running)
    //
    public abstract class ZTestBase: ZDataItem, IZEventHandler {
        /// <summary>
        /// zdStatus is a debug channel named "ZUnitTest" for a null full name, or
        /// "ZUnitTest.&lt;fullName&gt;" otherwise.
        /// </summary>
        public ZTestBase(string myName, string myFullName, ZTestBase myParent): base(myName) {
            name = myName;
            parent = myParent;
            if(myFullName == null) {
                zdStatus = new ZDebugString("ZUnitTest");
            }
            else {
                zdStatus = new ZDebugString("ZUnitTest." + myFullName);
            }
            // This assignment goes through the state setter, so a status callback that is already
            // registered may be told about the new test.
            state = ZTestState.NotRun;
            setUpState = ZTestSetUp.NotSetUp;
            children = new ArrayList();
        }

        public ZString Name {
            get { return name; }
        }
        /// <summary>
        /// Shared by all tests. ZTestRunner.RunNextTest sets it to the runner's own context before
        /// it starts the root test.
        /// </summary>
        public static ZContext ParentContext {
            get { return parentContext; }
            set { parentContext = value; }
        }
        /// <summary>
        /// The setter goes through the lower-case state property, so the Failed latch and the
        /// status report apply here too.
        /// </summary>
        public ZTestState State {
            get { return _state; }
            set { state = value; }
        }

        protected static readonly ZString startedURI = new ZString("zsm:/log/UnitTests.txt");
        /// <summary>
        /// Static and shared by all tests. A runner with no parent sets it when its whole tree
        /// finishes, or when starting the tree throws.
        /// </summary>
        protected static AutoResetEvent testDone = new AutoResetEvent(false);
        /// <summary>
        /// Read by RunNextTest when it builds childrenCopy. Set it through RandomizeOrder so that a
        /// fresh seed is drawn.
        /// </summary>
        protected static bool randomizeOrder = false;
        protected static int randomSeed = 0;
        /// <summary>
        /// A multicast delegate called with a short text message on each reported state change.
        /// Change it through SetTestStatus and RemoveTestStatus.
        /// </summary>
        protected static ZTestStatus ztestStatus = null;
        protected static ZContext parentContext = null;

        /// <summary>
        /// Attribute and element names used when writing the XML report in ToXML, ToXMLNode and
        /// PopulateXMLNode.
        /// </summary>
        static protected readonly ZString sname = "name";
        static protected readonly ZString stotal = "total";
        static protected readonly ZString sfailures = "failures";
        static protected readonly ZString snotrun = "not-run";
        static protected readonly ZString stestsuite = "test-suite";
        static protected readonly ZString sresults = "results";
        static protected readonly ZString sexpandedResults = "expandedResults";
        static protected readonly ZString ssuccess = "success";
        static protected readonly ZString sexpectedFailure = "expectedFailure";
        static protected readonly ZString sunexpectedSuccess = "unexpectedSuccess";
        static protected readonly ZString spass = "pass";
        static protected readonly ZString sTrue = "True";
        static protected readonly ZString sFalse = "False";
        static protected readonly ZString stime = "time";
        static protected readonly ZString swhySkipped = "whySkipped";
        static protected readonly ZString smessage = "message";
        static protected readonly ZString sstacktrace = "stack-trace";
        static protected readonly ZString stestcase = "test-case";
        static protected readonly ZString sasserts = "asserts";
        static protected readonly ZString s0 = "0";
        static protected readonly ZString sexecuted = "executed";
        static protected readonly ZString sfailure = "failure";
        static protected readonly ZString snone = "none";
        static protected readonly ZString sreason = "reason";
        static protected readonly ZString smanagedTotal = "managedTotal";
        static protected readonly ZString scommittedAS = "committedAS";
        static protected readonly ZString smemFree = "memFree";

        static public ZDebugString ZDebugOutput = new ZDebugString("ZUnitTest");

        protected ZString name;
        protected ZTestState _state;
        protected ZDebugString zdStatus;
        protected ZTestFailedReason whyFailed;
        protected ZTestSetUp setUpState;
        protected ZTestSkippedReason whySkipped;
        protected ZTestBase parent;
        /// <summary>
        /// Set when DoSetUp had to set up the parent first, so that DoTearDown knows to tear that
        /// parent down again.
        /// </summary>
        protected bool setUpMyParent;
        protected ArrayList children;
        /// <summary>
        /// The order snapshot of children for the current run, built on the first RunNextTest and
        /// shuffled when randomizing. currentChild, AreDone and CalculateState all index this list,
        /// not children.
        /// </summary>
        protected ArrayList childrenCopy;
        /// <summary>
        /// Index into childrenCopy of the child now running. ResetState sets it to 0, and only
        /// AreDone moves it forward.
        /// </summary>
        protected int currentChild;
        protected Exception exception;
        protected DateTime startTime;
        protected DateTime endTime;
        /// <summary>
        /// Memory figures taken after a forced collection at the start and end of a suite's run.
        /// PopulateXMLNode reports the end value minus the start value.
        /// </summary>
        protected int startManagedTotal;
        protected int startCommittedAS;
        protected int startMemFree;
        protected int endManagedTotal;
        protected int endCommittedAS;
        protected int endMemFree;
        /// <summary>
        /// True until RunNextTest has done the one-time setup for this run. ResetState sets it back
        /// to true.
        /// </summary>
        protected bool firstTime = true;
        protected bool firstChild;
        /// <summary>
        /// Set by SetStopingTests. HandleEvent checks it before starting the next child, so the
        /// child already running still finishes.
        /// </summary>
        protected bool stopTests;

        public ZTestState state {
            get { return _state; }
            set {
                // Make sure that once a test is in the failed state, it only
                // leaves the failed state when it is reset.
                if(_state == ZTestState.Failed && value != ZTestState.NotRun) {
                    return;
                }
                // Only inform the handler when the state actually changes.
                if(_state == ZTestState.WaitingOnEvent && value == ZTestState.WaitingOnEvent) {
                    return;
                }
                // The state is stored before the message is built, so the callback sees a test
                // that is already in its new state.
                _state = value;
                string stateString;
                switch (value) {
                    case ZTestState.NotRun:
                        stateString = "not run";
                        break;
                    case ZTestState.WaitingOnEvent:
                        stateString = "running";
                        break;
                    case ZTestState.Passed:
                        stateString = "PASSED";
                        break;
                    case ZTestState.Failed:
                        stateString = "FAILED";
                        break;
                    // Mixed is reported with the same text as Passed.
                    case ZTestState.Mixed:
                        stateString = "PASSED";
                        break;
                    case ZTestState.Skipped:
                        stateString = "skipped";
                        break;
                    case ZTestState.ExpectedFailure:
                        stateString = "expected failure";
                        break;
                    case ZTestState.UnexpectedPass:
                        stateString = "unexpected pass";
                        break;
                    default:
                        stateString = "not run";
                        break;
                }

                // The message is the quoted name followed by the state text, for example a test
                // named Foo that fails reports ` "Foo" FAILED`.
                if (ztestStatus != null) {
                    string msg = String.Format(" \"{0}\" {1}", name, stateString);
                    ztestStatus(msg);
                }
            }
        }
        /// <summary>
        /// Summarizes the leaf results of the whole subtree. Leaves {Passed:3, ExpectedFailure:1}
        /// give ExpectedFailure, {Passed:2, Skipped:1} give Mixed, and {Failed:1, Passed:5} give
        /// Failed.
        /// </summary>
        public ZTestState SummaryState {
            get {
                if (children.Count > 0) {
                    // Only leaves are counted, keyed by state, so suites inside the subtree add
                    // nothing of their own.
                    Hashtable counts = AccumulatedStatus();
                    int numDifferent = counts.Count;
                    // Every leaf shares one state, so asking the first child gives that same
                    // state, recursing down to a leaf if needed.
                    if(numDifferent == 1) {
                        ZTestBase child = (ZTestBase)children[0];
                        return child.SummaryState;
                    }
                    // For mixed, explictly check for failure first.  Failure
                    // overrules all.
                    else if(counts[ZTestState.Failed] != null) {
                        return ZTestState.Failed;
                    }

                    // With exactly two kinds of result, Passed mixed with only ExpectedFailure, or
                    // with only UnexpectedPass, is summarized as the special kind.
                    if(numDifferent == 2) {
                        object passedChildren = counts[ZTestState.Passed];
                        object unexpectedPassChildren = counts[ZTestState.UnexpectedPass];
                        object expectedFailureChildren = counts[ZTestState.ExpectedFailure];

                        if(passedChildren != null
                                && expectedFailureChildren != null
                                && unexpectedPassChildren == null) {
                            return ZTestState.ExpectedFailure;
                        }
                        else if(passedChildren != null
                                && expectedFailureChildren == null
                                && unexpectedPassChildren != null) {
                            return ZTestState.UnexpectedPass;
                        }
                    }
                    return ZTestState.Mixed;
                }
                else {
                    // A leaf reports its own state unchanged.
                    return state;
                }
            }
        }
        public ZTestFailedReason WhyFailed {
            get { return whyFailed; }
            set { whyFailed = value; }
        }
        public ZTestSetUp SetUpState {
            get { return setUpState; }
            set { setUpState = value; }
        }
        public ZTestSkippedReason WhySkipped {
            get { return whySkipped; }
            set { whySkipped = value; }
        }
        public ZTestBase Parent {
            get { return parent; }
            set { parent = value; }
        }
        public ArrayList Children {
            get { return children; }
        }
        public Exception Exception {
            get { return exception; }
        }
        /// <summary>
        /// Only suites set startTime and endTime, in RunNextTest and AreDone. A leaf that uses the
        /// base RunNextTest keeps both at their default, so this is zero.
        /// </summary>
        public TimeSpan ElapsedTime {
            get { return endTime - startTime; }
        }
        public static bool RandomizeOrder {
            get { return randomizeOrder; }
            set {
                randomizeOrder = value;
                if (randomizeOrder) {
                    // Ticks are cast to int, so only the low bits form the seed. Shuffle reuses
                    // this one seed, so lists of the same length get the same permutation
                    // throughout a run.
                    randomSeed = (int)DateTime.Now.Ticks;
                }
            }
        }

        /// <summary>
        /// Caches only successful lookups from GetTypeInAnyAssembly, keyed by the name exactly as
        /// passed.
        /// </summary>
        private static Hashtable typeHash = new Hashtable();

        /// <summary>
        /// Calls a method through reflection and returns the exception instead of throwing it, or
        /// null on success. A TargetInvocationException is unwrapped, so the caller sees the
        /// exception the method itself threw.
        /// </summary>
        public static Exception Invoke(MethodBase method, object obj, params object[] args) {
            Exception theException = null;
            try {
                method.Invoke(obj, args);
            }
            catch (Exception exc) {
                if (exc is TargetInvocationException) {
                    theException = exc.InnerException;
                }
                else {
                    theException = exc;
                }
            }
            return theException;
        }

        /// <summary>
        /// Counts leaf states recursively into counts, where each key is a ZTestState and each
        /// value a boxed int. A suite with leaf A Passed and a child suite holding two Failed
        /// leaves gives {Passed:1, Failed:2}.
        /// </summary>
        internal static void accumulateStatus(ZTestBase test, Hashtable counts) {
            if (test.Children.Count == 0) {
                if (counts[test.State] != null) {
                    int i = (int)counts[test.State];
                    counts[test.State] = i + 1;
                }
                else {
                    counts[test.State] = 1;
                }
            }
            else {
                foreach (ZTestBase child in test.Children) {
                    accumulateStatus(child, counts);
                }
            }
        }

        /// <summary>
        /// childrenCopy must already be built by RunNextTest. An index outside 0..Count-1 gives
        /// null, which AreDone treats as the end of the run.
        /// </summary>
        protected ZTestBase GetChildCopy(int num) {
            if (num < childrenCopy.Count && num >= 0) {
                return childrenCopy[num] as ZTestBase;
            }
            // no such test, or invalid index.
            return null;
        }

        /// <summary>
        /// Returns a new table on each call, so callers may keep or change it freely.
        /// </summary>
        public Hashtable AccumulatedStatus() {
            Hashtable counts = new Hashtable();
            accumulateStatus(this, counts);
            return counts;
        }

        /// <summary>
        /// Works on a clone, so the order of the children list itself never changes.
        /// </summary>
        public ArrayList Shuffle(ArrayList children) {
            // A new Random is built from the shared seed on each call, so the same seed and the
            // same list length always give the same order.
            Random rand = new Random(randomSeed);

            ArrayList tmpChildren = (ArrayList)children.Clone();
            for (int i = 0; i < tmpChildren.Count; ++i) {
                // The swap partner is drawn from the whole list, not just the part not yet
                // visited.
                int r = rand.Next(tmpChildren.Count);
                ZTestBase t = tmpChildren[i] as ZTestBase;
                tmpChildren[i] = tmpChildren[r];
                tmpChildren[r] = t;
            }
            return tmpChildren;
        }

        public override void HandleSelect() {
        }

        /// <summary>
        /// The base setup only marks success. Overrides can throw, and DoSetUp turns a throw into
        /// SetUpFailed.
        /// </summary>
        public virtual void SetUp() {
            setUpState = ZTestSetUp.SetUpPassed;
        }
        public virtual void TearDown() {
            setUpState = ZTestSetUp.NotSetUp;
        }
        /// <summary>
        /// Resets this test and every descendant so the tree can run again. setUpState is left as
        /// it is, and childrenCopy is rebuilt on the next first RunNextTest.
        /// </summary>
        public virtual void ResetState() {
            stopTests = false;
            firstTime = true;
            currentChild = 0;

            // Going through the setter with NotRun is the only way a test leaves the Failed state.
            state = ZTestState.NotRun;
            exception = null;

            foreach (ZTestBase test in children) {
                test.ResetState();
            }
        }

        // Called to break out of running the test loop.
        public void SetStopingTests() {
            stopTests = true;
        }
        /// <summary>
        /// Called on the root for every StatusEvent, and follows the currentChild path down to the
        /// leaf that just reported. It returns true only when this test has no more children to
        /// run. A child suite that is still busy returns false without moving currentChild.
        /// </summary>
        public virtual bool AreDone(StatusEvent evt) {
            // Always calls here to determine if all children have finished.
            if (children.Count == 0) {
                return true;
            }

            ZTestBase test = GetChildCopy(currentChild);
            // If this happens, we must have set stopTests.
            if (test == null) {
                return true;
            }

            if (test.Children.Count > 0) {
                if (!test.AreDone(evt)) {
                    return false;
                }
            }
            // Pick out the proper child.
            else if (evt.testName == "" || test.Name == evt.testName) {
                // The result is stored through the State setter, so a leaf that is already Failed
                // stays Failed. When testName is set and does not match, nothing is recorded, but
                // currentChild still moves on.
                test.State = evt.testState;
                test.WhyFailed = evt.testFailedReason;
                test.whySkipped = evt.testSkippedReason;
            }

            // For example, with three leaf children the three StatusEvents move currentChild to 1,
            // 2 and 3, and the third call returns true.
            ++currentChild;

            // All children have finished.
            if (currentChild >= childrenCopy.Count) {
                // Finalizers run and memory is collected before the end snapshot, the same way
                // RunNextTest did before the start snapshot, so the two figures can be compared.
                GC.WaitForPendingFinalizers();
                GC.Collect();

                ZMemory.MemoryInfo memInfo = ZMemory.GetMemoryStats();
                endManagedTotal = memInfo.ManagedTotal;
                endCommittedAS = memInfo.Committed_AS;
                endMemFree = memInfo.MemFree;

                endTime = DateTime.Now;

                // With all children done, the suite's own state is worked out from childrenCopy.
                CalculateState();

                return true;
            }
            return false;
        }
        /// <summary>
        /// Folds the children's states in childrenCopy order into one suite state. [Passed,
        /// Skipped] gives Passed, [Skipped, Passed] gives Skipped, and [Skipped, Passed, Failed]
        /// gives Failed. An empty or unbuilt childrenCopy leaves the state as it was.
        /// </summary>
        public void CalculateState() {
            if(childrenCopy == null || childrenCopy.Count == 0) {
                return;
            }
            // If a test case fails, the suite of all test case
            // fails.  If all test cases pass, the suite passes.
            ZTestState currentState = GetChildCopy(0).State;

            // First child.  Say it passed?  It did not fail, anyway.
            if(currentState == ZTestState.ExpectedFailure
                    ||  currentState == ZTestState.UnexpectedPass) {
                currentState = ZTestState.Passed;
            }

            // Once currentState is Failed it stays Failed. A child state equal to the running
            // state changes nothing.
            for (int i = 1; i < childrenCopy.Count; ++i) {
                ZTestState testState = GetChildCopy(i).State;
                // States not listed in the switch, such as NotRun or WaitingOnEvent, also leave
                // currentState unchanged.
                if (currentState == testState || currentState == ZTestState.Failed) {
                    continue;
                }
                else {
                    switch (testState) {
                        case ZTestState.Skipped:
                            continue;

                        case ZTestState.Passed:
                            continue;

                        // ExpectedFailure and UnexpectedPass reset the running state to Passed,
                        // even when it was Mixed or Skipped.
                        case ZTestState.ExpectedFailure:
                            currentState = ZTestState.Passed;
                            continue;

                        case ZTestState.UnexpectedPass:
                            currentState = ZTestState.Passed;
                            continue;

                        case ZTestState.Failed:
                            currentState = testState;
                            continue;

                        // A Mixed child makes the running state Mixed, until a later
                        // ExpectedFailure, UnexpectedPass or Failed child replaces it.
                        case ZTestState.Mixed:
                            currentState = testState;
                            break;
                    }
                }
            }
            // Goes through the setter, so the result is reported, and a suite already marked
            // Failed keeps Failed.
            State = currentState;
        }
        /// <summary>
        /// Each call adds another handler to the shared delegate. A handler added twice is called
        /// twice for each message until it is removed.
        /// </summary>
        public static void SetTestStatus(ZTestStatus updater) {
            ztestStatus += updater;
        }
        public static void RemoveTestStatus(ZTestStatus updater) {
            ztestStatus -= updater;
        }

        /// <summary>
        /// Starts the current step of this test. The first call on a suite does its setup and runs
        /// child 0. Later calls, made from HandleEvent after AreDone has moved currentChild
        /// forward, run the next child.
        /// </summary>
        public virtual void RunNextTest() {
            // A test that is already WaitingOnEvent is not reported again, so a suite shows
            // "running" once no matter how many children it starts.
            State = ZTestState.WaitingOnEvent;
            // A base leaf passes at once. If the leaf is already latched Failed, the event carries
            // Failed with AssertionFailed instead.
            if (children.Count == 0) {
                state = ZTestState.Passed;
                // The posted event comes back through the runner into HandleEvent and AreDone,
                // which finishes this step.
                StatusEvent passEvent = new StatusEvent(state);
                ZContext.Context.PostEvent(passEvent);
                return;
            }

            if (firstTime) {
                firstTime = false;

                // Finalizers run and memory is collected before the start snapshot, so the end
                // snapshot in AreDone measures the same way.
                GC.WaitForPendingFinalizers();
                GC.Collect();

                ZMemory.MemoryInfo memInfo = ZMemory.GetMemoryStats();
                startManagedTotal = memInfo.ManagedTotal;
                startCommittedAS = memInfo.Committed_AS;
                startMemFree = memInfo.MemFree;

                startTime = DateTime.Now;

                // DoSetUp may first set up parents that are not set up yet.
                DoSetUp();
                if (setUpState != ZTestSetUp.SetUpPassed) {
                    state = ZTestState.Skipped;
                    whySkipped = ZTestSkippedReason.SetupFailed;

                    // We need to handle a failed parent.
                    foreach (ZTestBase child in children) {
                        // Only direct children are marked. Running still goes on to the first
                        // child after a failed setup.
                        child.setUpState = ZTestSetUp.ParentSetUpFailed;
                        child.state = ZTestState.Skipped;
                        child.whySkipped = ZTestSkippedReason.SetupFailed;
                    }
                }

                // childrenCopy is rebuilt for each run from the current children, so children
                // added before a run take part in it.
                if (randomizeOrder) {
                    childrenCopy = Shuffle(children);
                }
                else {
                    childrenCopy = (ArrayList)children.Clone();
                }
                firstChild = true;
                // currentChild is 0 here after ResetState, so the first child in the copied order
                // starts.
                GetChildCopy(currentChild).RunNextTest();
            }
            else {
                // AreDone ends the run when currentChild passes the end, so reaching this point
                // means RunNextTest was called again after the run was done.
                if (currentChild >= childrenCopy.Count) {
                    FailedEvent failEvent = new FailedEvent("Tried to run non-existent child",
                        ZTestFailedReason.ChildrenFailed);
                    ZContext.Context.PostEvent(failEvent);
                    return;
                }
                // For a child suite whose firstTime is already false, this continues at that
                // child's own currentChild.
                GetChildCopy(currentChild).RunNextTest();
            }
        }

        public virtual void Run() {
            RunNextTest();
        }
        /// <summary>
        /// Sets up the parent chain first, from the top down, then this test. Any failure is
        /// recorded in setUpState instead of being thrown.
        /// </summary>
        protected void DoSetUp() {
            // A parent set up here is marked with setUpMyParent, so DoTearDown later tears it down
            // in reverse order.
            if (parent != null && parent.SetUpState == ZTestSetUp.NotSetUp) {
                parent.DoSetUp();
                setUpMyParent = true;
                if (parent.SetUpState != ZTestSetUp.SetUpPassed) {
                    setUpState = ZTestSetUp.ParentSetUpFailed;
                    return;
                }
            }

            // An exception from SetUp is unwrapped from TargetInvocationException and kept in
            // exception, and the test is marked SetUpFailed.
            try {
                SetUp();
            }
            catch (Exception excep) {
                if (excep is TargetInvocationException) {
                    exception = ((TargetInvocationException)excep).InnerException;
                }
                else {
                    exception = excep;
                }
                setUpState = ZTestSetUp.SetUpFailed;
            }
        }

        /// <summary>
        /// Tears this test down, then any parent that DoSetUp set up on its behalf. An exception
        /// from TearDown is kept only if no earlier exception was recorded.
        /// </summary>
        protected void DoTearDown() {
            try {
                TearDown();
            }
            catch (Exception excep) {
                // Set the first exception that we got.
                if (exception == null) {
                    if (excep is TargetInvocationException) {
                        exception = ((TargetInvocationException)excep).InnerException;
                    }
                    else {
                        exception = excep;
                    }
                }
            }
            finally {
                // This test will no longer be set up.
                setUpState = ZTestSetUp.NotSetUp;
            }

            // The flag is cleared before recursing, so a second call does not tear the same parent
            // down twice.
            if (setUpMyParent) {
                setUpMyParent = false;
                parent.DoTearDown();
            }
        }

        /// <summary>
        /// Returns true for events it handled. Idle events are absorbed, and any event type other
        /// than StatusEvent returns false.
        /// </summary>
        public bool HandleEvent(ZEvent evt) {
            if (evt is ZIdleEvent) {
                return true;
            }
            else if (evt is StatusEvent) {
                // A finished tree posts FinishedEvent. Otherwise the next child starts unless
                // SetStopingTests was called.
                if (AreDone(evt as StatusEvent)) {
                    ZContext.Context.PostEvent(new FinishedEvent());
                }
                else {
                    if (stopTests) {
                        return true;
                    }
                    RunNextTest();
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds the whole report. The root carries a name made from a registry device type, with
        /// a default, and the word "Release". The test-results node holds totals over all leaves,
        /// and the test-suite tree is added under root.Root.
        /// </summary>
        public ZXML ToXML() {
            ZXML root = new ZXML();

            // Assemble a name
            ZString name = ZString.Format("ZAP_{0}_{1}", ZRegistry.Instance.Get("ZAP.Config.DeviceType", "Katana"), "Release");

            ZXMLNode results = root.Create("test-results");
            root.Root.SetAttributeValue(sname, name);

            // Totals count leaves only. {Passed:4, Failed:1, Skipped:2, NotRun:1} gives total 5,
            // failures 1 and not-run 2.
            Hashtable accumStatus = AccumulatedStatus();
            int count = 0;

            // A state with no leaves has no key in the table, so 0 is used for it.
            object fails = accumStatus[ZTestState.Failed];
            if (fails == null)
                fails = 0;
            object skips = accumStatus[ZTestState.Skipped];
            if (skips == null)
                skips = 0;

            // Sums all status that aren't ZTestState.Skipped or ZTestState.NotRun
            foreach (ZTestState state in accumStatus.Keys) {
                if (state != ZTestState.Skipped && state != ZTestState.NotRun) {
                    count += (int)accumStatus[state];
                }
            }

            results.SetAttributeValue(stotal, ZString.Create(count));
            results.SetAttributeValue(sfailures, ZString.Create(fails.ToString()));
            // The not-run attribute reports the Skipped count. NotRun leaves appear in none of the
            // three totals.
            results.SetAttributeValue(snotrun, ZString.Create(skips.ToString()));

            ToXMLNode(root.Root);
            return root;
        }

        /// <summary>
        /// Writes this test as a test-suite element with its stats, then its children under a
        /// results element, recursively. Subclasses can override this to write a different shape.
        /// </summary>
        public virtual ZXMLNode ToXMLNode(ZXMLNode parent) {
            ZXMLNode node = parent.AddChild(stestsuite);
            node.SetAttributeValue(sname, ZString.Create((string)name));
            PopulateXMLNode(node);

            ZXMLNode resultsNode = node.AddChild(sresults);
            foreach (ZTestBase test in children) {
                test.ToXMLNode(resultsNode);
            }

            return node;
        }

        /// <summary>
        /// success is True only for exactly Passed, so Mixed, ExpectedFailure, UnexpectedPass and
        /// Skipped all write False.
        /// </summary>
        public virtual void PopulateXMLNode(ZXMLNode node) {
            if (state == ZTestState.Passed) {
                node.SetAttributeValue(ssuccess, sTrue);
            }
            else {
                node.SetAttributeValue(ssuccess, sFalse);
            }
            node.SetAttributeValue(stime, ZString.Create(ElapsedTime.ToString()));

            // Each memory attribute is the end snapshot minus the start one, so it stays 0 for
            // tests that never took snapshots.
            node.SetAttributeValue(smanagedTotal, ZString.Create((endManagedTotal - startManagedTotal).ToString()));
            node.SetAttributeValue(scommittedAS, ZString.Create((endCommittedAS - startCommittedAS).ToString()));
            node.SetAttributeValue(smemFree, ZString.Create((endMemFree - startMemFree).ToString()));
        }

        /// <summary>
        /// For suites this recomputes the state from childrenCopy first, which can also report the
        /// change through the status callback.
        /// </summary>
        public virtual string NameState() {
            if (children.Count > 0)
                CalculateState();
            string ret = string.Format("{0} {1}", name, state);
            return ret;
        }
        /// <summary>
        /// Failed and Passed each get their own value. Every other state gets the third value.
        /// </summary>
        public uint StateColor() {
            if (state == ZTestState.Failed) {
                return 0xffff0000;
            }
            else if (state == ZTestState.Passed) {
                return 0xff00ff00;
            }
            else {
                return 0xffffffff;
            }
        }

        /// <summary>
        /// Builds a multi-line text. Reason lines appear only when they apply: a failure reason
        /// only when it is not Passed, a skip reason only when Skipped.
        /// </summary>
        public override string ToString() {
            string rep = string.Format("Name: {0}\nState: {1}", name, state);
            if (state == ZTestState.Failed && whyFailed != ZTestFailedReason.Passed) {
                rep += string.Format("\nReason for failure: {0}", whyFailed);
            }
            if (state == ZTestState.Skipped) {
                rep += string.Format("\nReason skipped: {0}", whySkipped);
            }
            if (setUpState == ZTestSetUp.ParentSetUpFailed) {
                rep += string.Format("\nParent {0} failed SetUp", parent.Name);
            }
            if (exception != null) {
                rep += string.Format("\nException: {0}\nStackTrace: {1}", exception.Message, exception.StackTrace);
            }
            return rep;
        }

        /// <summary>
        /// Looks in the cache first, then for "ZAP.Core.&lt;name&gt;" in the assembly that defines
        /// ZEvent, then for the name as given in every loaded assembly.
        /// </summary>
        public static Type GetTypeInAnyAssembly(string name) {
            Type type = (Type)typeHash[name];
            if (type == null) {
                Assembly zapAssembly = Assembly.GetAssembly(typeof(ZEvent));
                string fullName = string.Format("ZAP.Core.{0}", name);
                // The lookup ignores case, so names differing only in case find the same type but
                // are cached under separate keys.
                type = zapAssembly.GetType(fullName, false, true);
                if (type == null) {
                    Assembly[] asms = AppDomain.CurrentDomain.GetAssemblies();
                    foreach (Assembly asm in asms) {
                        type = asm.GetType(name, false, true);
                        if (type != null) {
                            break;
                        }
                    }
                }
                // A miss is not cached, so an unknown name searches every assembly again on each
                // call.
                if (type != null) {
                    typeHash.Add(name, type);
                }
            }
            return type;
        }

        //
        // This is a Component.
        //
        public class Component : ZComponent {
            public Component() {
            }

            /// <summary>
            /// The component framework is told that this component depends on the ZAPManager
            /// component. Init and Shutdown do nothing.
            /// </summary>
            static private readonly Type[] dependencies = { typeof(ZAPManager.Component) };
            public override Type[] Dependencies {
                get { return dependencies; }
            }

            public override void Init() {
            }
            public override void Shutdown() {
            }
        }

        // ------ Test Runner --------
        //
        // This is a class that runs tests.  It inherits from applet because we would
        // really like it to be able to continue to run tests in the background.
        // This seems hard to do, now, so it fakes it.
        //
        public class ZTestRunner : ZFacelessApplet, IZEventHandler {
            /// <summary>
            /// hasParent decides how the end of a run is signalled. With a parent,
            /// ZTestsFinishedEvent and status events go to Context.Parent. Without one, results are
            /// written to a file and testDone is set.
            /// </summary>
            public ZTestRunner(ZTestBase tests, bool hasParent) {
                MyTests = tests;
                this.hasParent = hasParent;
            }

            // ZTestRunnerEvents return and call PostEvent instead of DispatchEvent.
            public class ZTestRunnerEvent : ZEvent {
                /// <summary>
                /// The runner registers for this base type in Start, and every runner control event
                /// derives from it.
                /// </summary>
                public ZTestRunnerEvent() {
                }
            }
            public class ZTestStatusEvent : ZTestRunnerEvent {
                public ZTestStatusEvent(string what) { Status = what; }
                /// <summary>
                /// The status message passed on by UpdateStatus to the parent context.
                /// </summary>
                public readonly string Status;
            }
            public class ZTestsFinishedEvent : ZTestRunnerEvent {
                public ZTestsFinishedEvent() {
                }
            }
            public class ZStartTestsEvent : ZTestRunnerEvent {
                public ZStartTestsEvent() {
                }
            }
            internal class ZReallyStartTestsEvent : ZTestRunnerEvent {
                public ZReallyStartTestsEvent() {
                }
            }
            public class ZStopTestsEvent : ZTestRunnerEvent {
                public ZStopTestsEvent() {
                }
            }

            /// <summary>
            /// The root of the test tree this runner drives.
            /// </summary>
            ZTestBase MyTests;
            bool running;
            bool hasParent;
            /// <summary>
            /// Kept so that the handler built in ReallyStartTests is the one handed to
            /// SetTestStatus.
            /// </summary>
            ZTestStatus theTestStatus;

            /// <summary>
            /// Reads and writes take a lock on the runner, so the flag can be read from another
            /// thread.
            /// </summary>
            public bool TestsAreRunning {
                get {
                    lock (this) {
                        return running;
                    }
                }
                set {
                    lock (this) {
                        running = value;
                    }
                }
            }

            /// <summary>
            /// Registers for runner control events, StatusEvent and FinishedEvent, so that posted
            /// test events reach HandleEvent.
            /// </summary>
            public override void Start(params object[] args) {
                // Don't throw away exceptions because we are being called by a channel.
                ZContext.Context.PreventBlockingExceptions = true;
                Context.RegisterEventHandler(this, typeof(ZTestRunnerEvent));
                Context.RegisterEventHandler(this, typeof(StatusEvent));
                Context.RegisterEventHandler(this, typeof(FinishedEvent));
            }
            /// <summary>
            /// Unregisters the same three event types that Start registered, then stops the applet.
            /// </summary>
            public override void Stop() {
                Context.UnregisterEventHandler(this, typeof(ZTestRunnerEvent));
                Context.UnregisterEventHandler(this, typeof(StatusEvent));
                Context.UnregisterEventHandler(this, typeof(FinishedEvent));
                base.Stop();
            }

            /// <summary>
            /// Writes the report to a file named after the root test under the UnitTests results
            /// folder, replacing any earlier file of that name.
            /// </summary>
            public void WriteResults() {
                string rtFILENAME = string.Format("zsm:/log/testresults/UnitTests/{0}.xml", MyTests.Name);
                ZUri uri = new ZUri(rtFILENAME);
                // FileNotFoundException is ignored, so a file that vanishes between the Exists
                // check and the removal does no harm.
                if (uri.Exists()) {
                    try {
                        uri.Remove();
                    }
                    catch (System.IO.FileNotFoundException) {
                    }
                }
                ZXML testResults = MyTests.ToXML();
                testResults.ToXML(rtFILENAME);
            }

            /// <summary>
            /// Returns true for events it handles fully. A FinishedEvent is acted on and still
            /// returns false.
            /// </summary>
            public bool HandleEvent(ZEvent evt) {
                if (evt is ZIdleEvent) {
                    return true;
                }
                else if (evt is ZStartTestsEvent) {
                    TestsAreRunning = true;
                    ReallyStartTests();
                    return true;
                }
                else if (evt is ZStopTestsEvent) {
                    // Only sets the flag on the root test. Suites deeper in the tree check their
                    // own flag in HandleEvent and AreDone and are not told.
                    MyTests.SetStopingTests();
                    return true;
                }
                else if (evt is StatusEvent || evt is ZAppletStatusEvent) {
                    // Test progress is driven here: the root test records each result and starts
                    // the next step.
                    return MyTests.HandleEvent(evt);
                }
                else if (evt is FinishedEvent) {
                    // We've finished all the tests.  Write out the results to a file.
                    if (hasParent) {
                        // A nested runner does not write a file. It tells its parent context that
                        // the tests are finished.
                        Context.Parent.PostEvent(new ZTestsFinishedEvent());
                    }
                    else {
                        WriteResults();
                        testDone.Set();
                    }
                }
                return false;
            }
            /// <summary>
            /// Publishes this runner's context as the shared ParentContext, adds the status handler
            /// and starts the root test. A synchronous exception ends the run without writing
            /// results.
            /// </summary>
            public void RunNextTest() {
                try {
                    ParentContext = Context;
                    SetTestStatus(theTestStatus);
                    MyTests.RunNextTest();
                }
                catch (System.Exception) {
                    // Signals completion the same way FinishedEvent does, so a waiter on testDone
                    // or on the parent is not left hanging.
                    TestsAreRunning = false;
                    if (hasParent) {
                        Context.Parent.PostEvent(new ZTestsFinishedEvent());
                    }
                    else {
                        ZTestBase.testDone.Set();
                    }
                }
            }
            /// <summary>
            /// ResetState runs first so that every test is NotRun and firstTime is true.
            /// RunNextTest then builds the child order and does setup.
            /// </summary>
            public void ReallyStartTests() {
                theTestStatus = new ZTestStatus(UpdateStatus);
                MyTests.ResetState();
                RunNextTest();
            }
            /// <summary>
            /// The event handler's name is the applet's own Name.
            /// </summary>
            ZString IZEventHandler.Name { get { return Name; } }
            ~ZTestRunner() {
                MyTests = null;
            }
            /// <summary>
            /// Passes state messages to the parent context as ZTestStatusEvents. A runner without a
            /// parent drops them.
            /// </summary>
            private void UpdateStatus(string status) {
                if (hasParent) {
                    Context.Parent.PostEvent(new ZTestStatusEvent(status));
                }
            }
        }	// End of ZTestRunner class
    }	// End of ZTestBase class


    //
    // This event is used to correctly set the start time.
    //
    public class StartTimerEvent : ZEvent {
        /// <summary>
        /// Carries no data; the event type alone is the signal.
        /// </summary>
        public StartTimerEvent() { }
    }

    //
    // This event describes the state of a ZTest.
    // 
    public class StatusEvent : ZEvent {
        /// <summary>
        /// The default event reports the current leaf as Passed with no reason. An empty testName
        /// makes AreDone apply it to whichever leaf is current.
        /// </summary>
        public StatusEvent() {
            reason = "";
            testFailedReason = ZTestFailedReason.Passed;
            testSkippedReason = ZTestSkippedReason.NotSkipped;
            testState = ZTestState.Passed;
            testName = "";
        }
        /// <summary>
        /// Any state other than Passed gets AssertionFailed as its failure reason, so
        /// StatusEvent(Skipped) carries AssertionFailed and NotSkipped.
        /// </summary>
        public StatusEvent(ZTestState testState) {
            reason = "";
            if (testState == ZTestState.Passed) {
                testFailedReason = ZTestFailedReason.Passed;
                testSkippedReason = ZTestSkippedReason.NotSkipped;
            }
            else {
                testFailedReason = ZTestFailedReason.AssertionFailed;
                testSkippedReason = ZTestSkippedReason.NotSkipped;
            }
            this.testState = testState;
        }
        /// <summary>
        /// A passing result that carries a text message.
        /// </summary>
        public StatusEvent(string reason) {
            this.reason = reason;
            testFailedReason = ZTestFailedReason.Passed;
            testSkippedReason = ZTestSkippedReason.NotSkipped;
            testState = ZTestState.Passed;
        }
        /// <summary>
        /// Constructors that take a failure reason always set the state to Failed.
        /// </summary>
        public StatusEvent(string reason, ZTestFailedReason testFailedReason) {
            this.reason = reason;
            this.testFailedReason = testFailedReason;
            testSkippedReason = ZTestSkippedReason.NotSkipped;
            testState = ZTestState.Failed;
        }
        public StatusEvent(ZTestFailedReason testFailedReason) {
            reason = "";
            this.testFailedReason = testFailedReason;
            testSkippedReason = ZTestSkippedReason.NotSkipped;
            testState = ZTestState.Failed;
        }
        /// <summary>
        /// A skip result. The failure reason stays Passed, so ToString shows only the skip reason.
        /// </summary>
        public StatusEvent(ZTestSkippedReason testSkippedReason) {
            reason = "";
            testFailedReason = ZTestFailedReason.Passed;
            this.testSkippedReason = testSkippedReason;
            testState = ZTestState.Skipped;
        }
        /// <summary>
        /// Sets the state and failure reason exactly as given, with no check that they agree.
        /// </summary>
        public StatusEvent(ZTestState testState, ZTestFailedReason testFailedReason) {
            reason = "";
            this.testFailedReason = testFailedReason;
            testSkippedReason = ZTestSkippedReason.NotSkipped;
            this.testState = testState;
        }

        public ZTestState testState;
        /// <summary>
        /// The field initializer also covers constructors that do not set testName, so every event
        /// is matched by AreDone to the current leaf unless a name is set after construction.
        /// </summary>
        public string testName = "";
        public string reason;
        public ZTestFailedReason testFailedReason;
        public ZTestSkippedReason testSkippedReason;
    }


    // 
    // Since both the Game and ZTest need to listen for successful inits
    // of objects, need a bit of generic event handling
    //
    public class TestStatusEvent : ZEvent {
        /// <summary>
        /// Has the same fields and constructor rules as StatusEvent but is a separate type.
        /// HandleEvent checks for StatusEvent, so this event does not drive the test loop.
        /// </summary>
        public TestStatusEvent() {
            reason = "";
            testFailedReason = ZTestFailedReason.Passed;
            testSkippedReason = ZTestSkippedReason.NotSkipped;
            testState = ZTestState.Passed;
            testName = "";
        }
        /// <summary>
        /// As in StatusEvent, any state other than Passed is given AssertionFailed as its failure
        /// reason.
        /// </summary>
        public TestStatusEvent(ZTestState testState) {
            reason = "";
            if (testState == ZTestState.Passed) {
                testFailedReason = ZTestFailedReason.Passed;
                testSkippedReason = ZTestSkippedReason.NotSkipped;
            }
            else {
                testFailedReason = ZTestFailedReason.AssertionFailed;
                testSkippedReason = ZTestSkippedReason.NotSkipped;
            }
            this.testState = testState;
        }
        public TestStatusEvent(string reason) {
            this.reason = reason;
            testFailedReason = ZTestFailedReason.Passed;
            testSkippedReason = ZTestSkippedReason.NotSkipped;
            testState = ZTestState.Passed;
        }
        public TestStatusEvent(string reason, ZTestFailedReason testFailedReason) {
            this.reason = reason;
            this.testFailedReason = testFailedReason;
            testSkippedReason = ZTestSkippedReason.NotSkipped;
            testState = ZTestState.Failed;
        }
        public TestStatusEvent(ZTestFailedReason testFailedReason) {
            reason = "";
            this.testFailedReason = testFailedReason;
            testSkippedReason = ZTestSkippedReason.NotSkipped;
            testState = ZTestState.Failed;
        }
        public TestStatusEvent(ZTestSkippedReason testSkippedReason) {
            reason = "";
            testFailedReason = ZTestFailedReason.Passed;
            this.testSkippedReason = testSkippedReason;
            testState = ZTestState.Skipped;
        }
        public TestStatusEvent(ZTestState testState, ZTestFailedReason testFailedReason) {
            reason = "";
            this.testFailedReason = testFailedReason;
            testSkippedReason = ZTestSkippedReason.NotSkipped;
            this.testState = testState;
        }

        public ZTestState testState;
        public string testName = "";
        public string reason;
        public ZTestFailedReason testFailedReason;
        public ZTestSkippedReason testSkippedReason;
    }
}	// End of namespace ZAP.Tests
