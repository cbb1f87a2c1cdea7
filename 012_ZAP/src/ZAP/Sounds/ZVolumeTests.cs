/*
 * Tests ZVolume through its public Level and Muted properties against the real native volume.
 * Setup and teardown both set the level to 80% of MaxLevel and unmute, so each test starts and
 * ends in a known state.
 */
using ZAP;
using ZAP.Core;
using ZAP.Tests;

namespace ZAP.Sounds
{
   [TestFixture]
   public class ZVolumeTests
   {
      [SetUp]
      public void TestSetUp()
      {
         // Example: a MaxLevel of 100 gives 100*80/100 = 80.
         ZVolume.Level = ZVolume.MaxLevel * 80/100;
         ZVolume.Muted = false;
      }

      [TearDown]
      public void TestTearDown()
      {
         ZVolume.Level = ZVolume.MaxLevel * 80/100;
         ZVolume.Muted = false;
      }

      [Test]
      public void Muted()
      {
         // Flips mute and checks the read-back, then restores it and checks again.
         bool wasMuted = ZVolume.Muted;
         ZVolume.Muted = !wasMuted;
         Assert.AreNotEqual(wasMuted, ZVolume.Muted, "Changing muted status did not work");
         ZVolume.Muted = wasMuted;
         Assert.AreEqual(wasMuted, ZVolume.Muted, "Changing muted status back did not work");
      }

      [Test]
      public void BadValues()
      {
         // There is no assertion here: the test passes as long as setting a negative level and
         // then restoring it throws nothing.
         ZVolume.Level = -10;
         ZVolume.Level = ZVolume.MaxLevel * 80/100;
         ZVolume.Muted = false;
      }
   }
}
