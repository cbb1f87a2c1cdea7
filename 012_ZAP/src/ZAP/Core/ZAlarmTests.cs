/*
 * Tests for ZAlarm callbacks: four alarms set in the past must all fire, and an alarm cancelled
 * before it is due must not. The tests share the fields testAlarm1 to testAlarm4 and alarmCounter.
 * Per-test setup and teardown, and fixture teardown, cancel and dispose any alarms still held, and
 * setup also resets the counter to zero. A result is reported by posting a PassedEvent or
 * FailedEvent to ZContext.Context, and each test is bounded by its Timeout attribute.
 */
using System;

namespace ZAP.Core
{
    [ZAP.Tests.TestFixture] 
    public class ZAlarmTests
    {
        private ZAlarm testAlarm1;
        private ZAlarm testAlarm2;
        private ZAlarm testAlarm3;
        private ZAlarm testAlarm4;
        private int alarmCounter;

        [ZAP.Tests.TestFixtureSetUp]
        public void OneTimeSetUp()
        {
        }

        [ZAP.Tests.TestFixtureTearDown]
        public void OneTimeTearDown()
        {
            CleanUpAlarm(testAlarm1);
            CleanUpAlarm(testAlarm2);
            CleanUpAlarm(testAlarm3);
            CleanUpAlarm(testAlarm4);
        }


        [ZAP.Tests.SetUp]
        public void ZAlarmEventSetUp()
        {
            CleanUpAlarm(testAlarm1);
            CleanUpAlarm(testAlarm2);
            CleanUpAlarm(testAlarm3);
            CleanUpAlarm(testAlarm4);
            alarmCounter = 0;
        }

        [ZAP.Tests.TearDown]
        public void ZAlarmEventTearDown()
        {
            CleanUpAlarm(testAlarm1);
            CleanUpAlarm(testAlarm2);
            CleanUpAlarm(testAlarm3);
            CleanUpAlarm(testAlarm4);
        }

        /// <summary>
        /// Cancel and Dispose run in that order inside one try, and an InvalidOperationException
        /// from either is swallowed; if Cancel throws, Dispose is skipped for that alarm.
        /// </summary>
        public void CleanUpAlarm(ZAlarm toClean)
        {
            if (toClean != null)
            {
                try
                {
                    toClean.Cancel();
                    toClean.Dispose();
                }
                catch (InvalidOperationException)
                {
                }
                finally
                {
                    toClean = null;
                }
            }
        }

        /// <summary>
        /// All four backdated callbacks must arrive within 1000 ms for the PassedEvent to be posted
        /// in time.
        /// </summary>
        [ZAP.Tests.Timeout(1000)]
        [ZAP.Tests.HandlesEvents]
        [ZAP.Tests.Test]
        public void BackdatedAlarmTests()
        {
            DateTime dtNow = DateTime.UtcNow;

            // Offsets in the past are 5000 ms, 5 minutes, 5 hours and 5 days, so each alarm is
            // already overdue when it is created.
            DateTime date1 = dtNow - new TimeSpan(0 /*days*/, 0 /*hours*/, 0 /*minutes*/, 0 /*seconds*/, 5000 /*milliseconds*/);
            DateTime date2 = dtNow - new TimeSpan(0 /*days*/, 0 /*hours*/, 5 /*minutes*/, 0 /*seconds*/, 0 /*milliseconds*/);
            DateTime date3 = dtNow - new TimeSpan(0 /*days*/, 5 /*hours*/, 0 /*minutes*/, 0 /*seconds*/, 0 /*milliseconds*/);
            DateTime date4 = dtNow - new TimeSpan(5 /*days*/, 0 /*hours*/, 0 /*minutes*/, 0 /*seconds*/, 0 /*milliseconds*/);

            try
            {
                testAlarm1 = new ZAlarm(date1, new ZAlarm.AlarmWentOffDelegate(this.BackdatedAlarmDelegate));
                testAlarm2 = new ZAlarm(date2, new ZAlarm.AlarmWentOffDelegate(this.BackdatedAlarmDelegate));
                testAlarm3 = new ZAlarm(date3, new ZAlarm.AlarmWentOffDelegate(this.BackdatedAlarmDelegate));
                testAlarm4 = new ZAlarm(date4, new ZAlarm.AlarmWentOffDelegate(this.BackdatedAlarmDelegate));
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// All four backdated alarms share this delegate, and setup resets the counter to zero. The
        /// fourth call therefore takes alarmCounter from 3 to 4 and posts the PassedEvent; the
        /// first three calls post nothing.
        /// </summary>
        public void BackdatedAlarmDelegate(ZAlarm alarm, long time)
        {
            alarmCounter++;

            if (alarmCounter >= 4)
            {
                // We haven't timed out, that means that all of our backdated alarms went off.
                ZContext.Context.PostEvent(new ZAP.Tests.PassedEvent());
            }
        }

        /// <summary>
        /// This test carries PassOnTimeout with a 1500 ms timeout, so the only failure signals it
        /// can post come from the delegate firing or from Cancel throwing.
        /// </summary>
        [ZAP.Tests.PassOnTimeout]
        [ZAP.Tests.Timeout(1500)]
        [ZAP.Tests.Test, ZAP.Tests.HandlesEvents] 
        public void CanceledAlarmTest()
        {
            DateTime dtNow = DateTime.UtcNow;

            // The alarm is due 1000 ms from now and is cancelled at once. The 1500 ms timeout
            // leaves 500 ms past the due time for a wrongly fired callback to post its failure.
            DateTime pendingDate = dtNow + new TimeSpan(0 /*days*/, 0 /*hours*/, 0 /*minutes*/, 0 /*seconds*/, 1000 /*milliseconds*/);

            try
            {
                testAlarm1 = new ZAlarm(pendingDate, new ZAlarm.AlarmWentOffDelegate(this.CanceledAlarmDelegate));
            }
            catch (InvalidOperationException e)
            {
                throw e;
            }

            // Cancel the alarm and check that it did not go off.
            try
            {
                testAlarm1.Cancel();
            }
            catch (InvalidOperationException)
            {
                ZContext.Context.PostEvent(new ZAP.Tests.FailedEvent("Failed to Cancel the Alarm in CanceledAlarmTest!"));
            }
        }

        /// <summary>
        /// Any call to this delegate means the cancelled alarm fired anyway, so it always reports
        /// failure.
        /// </summary>
        public void CanceledAlarmDelegate(ZAlarm alarm, long time)
        {
            ZContext.Context.PostEvent(new ZAP.Tests.FailedEvent("Canceled Alarm went off in CanceledAlarmTests"));
        }
    }
}
