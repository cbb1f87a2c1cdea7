/*
 * Sends strings containing literal %s sequences, with no arguments, through both the static
 * ZLog.Log and an instance Post. Fixture setup saves the GenericDebug destination, points it at
 * Debug and creates the instance log. Fixture teardown restores the saved destination and disposes
 * the log. Neither test asserts anything, so each passes unless the call throws.
 */
namespace ZAP.Core
{
    using ZAP.Tests;

    [ZAP.Tests.TestFixture] 
    public class ZLogTests
    {         
        ZLog.Destination DebugDest;
        ZLog MyLog;

        [ZAP.Tests.TestFixtureSetUp]
        public void BeforeTests()
        {
            DebugDest = ZLog.GetDestination(ZLog.ID.GenericDebug);
            ZLog.SetDestination(ZLog.ID.GenericDebug, ZLog.Destination.Debug);

            MyLog = ZLog.Create("ZLogTests", false);
        }

        [ZAP.Tests.TestFixtureTearDown]
        public void AfterTests()
        {
            ZLog.SetDestination(ZLog.ID.GenericDebug, DebugDest);
            MyLog.Dispose();
        }

        [Test]
        public void Printf_formatting_Log()
        {
            ZLog.Log(ZLog.ID.GenericDebug, "This line should end with a bunch of percent signs and 's' characters - %s%s%s%s%s");
        }

        [Test]
        public void Printf_formatting_Post()
        {
            MyLog.Post(ZLog.ID.GenericDebug, "This line should end with a bunch of percent signs and 's' characters - %s%s%s%s%s");
        }

    }
}
