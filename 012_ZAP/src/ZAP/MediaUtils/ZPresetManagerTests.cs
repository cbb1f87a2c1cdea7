/*
 * Tests ZPresetManager.Instance on preset slots 0 to 2: setting and reading presets, finding a
 * slot by provider and URI, clearing, marking a preferred slot, and reading the PresetList data
 * list. OneTimeSetUp saves what the three slots held and OneTimeTearDown writes it back. Each slot
 * stores a provider name and a URI, and the tests show that a null provider is accepted.
 */
using System;

using ZAP.Core;
using ZAP.MediaUtils;
using ZAP.Tests;

namespace ZAP.MediaUtils
{
	[TestFixture]
	public class ZPresetManagerTests
	{
		static ZString[] oldMPs;
		static ZString[] oldURIs;

		static ZString testMP;
		static ZString testURI;
		static ZString testURI2;

		public ZPresetManagerTests ()
		{
		}

		[TestFixtureSetUp]
		public void OneTimeSetUp ()
		{
			// Construct some strings we can use in the tests
			testMP = new ZString ("testMediaProvider");
			testURI = new ZString ("testPreset:/1/test1");
			testURI2 = new ZString ("testPreset:/2/test2");

			// Hold onto the current Presets, so we can restore the Preset Manager
			oldMPs = new ZString [3];
			oldURIs = new ZString [3];
			// Each slot's provider and URI are copied into the saved arrays through GetPreset's
			// out parameters.
			for (int slot = 0; slot < 3; ++slot)
				ZPresetManager.Instance.GetPreset (slot, out oldMPs [slot], out oldURIs [slot]);
		}

		[TestFixtureTearDown]
		public void OneTimeTearDown ()
		{
			// Clear our strings, restore Preset Manager
			testMP = null;
			testURI = null;
			testURI2 = null;

			for (int slot = 0; slot < 3; ++slot) {
				// A slot is set back only when both its provider and its URI were saved; otherwise
				// it is cleared, so a saved preset with a null provider is cleared rather than
				// restored.
				if ((oldMPs [slot] != null) && (oldURIs [slot] != null))
					ZPresetManager.Instance.SetPreset (slot, oldMPs [slot], oldURIs [slot]);
				else
					ZPresetManager.Instance.ClearPreset (slot);
			}

			oldMPs = null;
			oldURIs = null;
		}

		[SetUp]
		public void SetUp ()
		{
		}

		[TearDown]
		public void TestTearDown ()
		{
		}

		[Test]
		public void TestSetGetPreset ()
		{
			ZPresetManager.Instance.SetPreset (0, testMP, testURI);
			ZPresetManager.Instance.SetPreset (1, null, testURI2);

			ZString mps, uris;
			bool success = ZPresetManager.Instance.GetPreset (0, out mps, out uris);
			Assert.IsTrue (success);
			Assert.IsTrue (mps.Equals (testMP));
			Assert.IsTrue (uris.Equals (testURI));

			success = ZPresetManager.Instance.GetPreset (1, out mps, out uris);
			Assert.IsTrue (success);
			Assert.IsNull (mps);
			Assert.IsTrue (uris.Equals (testURI2));

			// Expects GetPreset to return false for a slot holding no preset.
			success = ZPresetManager.Instance.GetPreset (2, out mps, out uris);
			Assert.IsFalse (success);

			ZPresetManager.Instance.ClearPreset (0);
			ZPresetManager.Instance.ClearPreset (1);
		}

		[Test]
		public void TestIsPreset ()
		{
			ZPresetManager.Instance.SetPreset (0, testMP, testURI);
			ZPresetManager.Instance.SetPreset (1, null, testURI2);
			ZPresetManager.Instance.SetPreset (2, testMP, testURI);

			int slot;
			bool success = ZPresetManager.Instance.IsPreset (testMP, testURI, out slot);
			Assert.IsTrue (success);
			Assert.AreEqual (slot, 0);
			success = ZPresetManager.Instance.IsPreset (null, testURI2, out slot);
			Assert.IsTrue (success);
			Assert.AreEqual (slot, 1);

			// Slots 0 and 2 both hold testMP and testURI; with the extra argument 1 the test
			// expects slot 2, so the match in slot 0 is passed over.
			success = ZPresetManager.Instance.IsPreset (testMP, testURI, out slot, 1);
			Assert.IsTrue (success);
			Assert.AreEqual (slot, 2);
		}

		[Test]
		public void TestClearPreset ()
		{
			ZPresetManager.Instance.SetPreset (0, testMP, testURI);
			ZPresetManager.Instance.SetPreset (1, testMP, testURI2);
			ZPresetManager.Instance.SetPreset (2, testMP, testURI);

			ZPresetManager.Instance.ClearPreset (0);
			// Clearing a slot that is already empty is expected not to throw.
			ZPresetManager.Instance.ClearPreset (0);	// also test clearing empty slot

			int slot;
			// Slot 0 has been cleared, so the remaining match for testMP and testURI is slot 2.
			bool success = ZPresetManager.Instance.IsPreset (testMP, testURI, out slot);
			Assert.IsTrue (success);
			Assert.AreEqual (slot, 2);

			ZPresetManager.Instance.ClearPreset (1);
			ZPresetManager.Instance.ClearPreset (2);
		}

		[Test]
		public void TestMarkPreset ()
		{
			ZPresetManager.Instance.SetPreset (0, testMP, testURI);
			ZPresetManager.Instance.SetPreset (1, testMP, testURI2);
			ZPresetManager.Instance.SetPreset (2, testMP, testURI);

			// mark preset 2, see that it is preferred
			bool success = ZPresetManager.Instance.MarkPreset (2);
			Assert.IsTrue (success);
			int slot;
			// Slots 0 and 2 both match; once slot 2 is marked, the test expects 2 rather than the
			// lower slot 0, even with 0 passed as the extra argument.
			success = ZPresetManager.Instance.IsPreset (testMP, testURI, out slot);
			Assert.IsTrue (success);
			Assert.AreEqual (slot, 2);

			success = ZPresetManager.Instance.IsPreset (testMP, testURI, out slot, 0);
			Assert.IsTrue (success);
			Assert.AreEqual (slot, 2);

			// mark preset 1, see that it is preferred
			success = ZPresetManager.Instance.MarkPreset (1);
			Assert.IsTrue (success);
			// Marking slot 1, which holds testURI2, is expected to take the preference away from
			// slot 2, so the lowest match, slot 0, is found again.
			success = ZPresetManager.Instance.IsPreset (testMP, testURI, out slot);
			Assert.IsTrue (success);
			Assert.AreEqual (slot, 0);

			success = ZPresetManager.Instance.MarkPreset (2);
			Assert.IsTrue (success);

			// clear preset 2, see that preset 0 is now picked
			ZPresetManager.Instance.ClearPreset (2);
			success = ZPresetManager.Instance.IsPreset (testMP, testURI, out slot);
			Assert.IsTrue (success);
			Assert.AreEqual (slot, 0);

			ZPresetManager.Instance.ClearPreset (0);
			ZPresetManager.Instance.ClearPreset (1);

			// ask to mark a preset that isn't set.  nothing should happen.
			success = ZPresetManager.Instance.MarkPreset (1);
			Assert.IsFalse (success);
		}

		[Test]
		public void TestDataList ()
		{
			// Test the ZPresetManager DataList interface
			ZPresetManager.Instance.SetPreset (0, testMP, testURI);
			ZPresetManager.Instance.SetPreset (1, testMP, testURI2);
			ZPresetManager.Instance.SetPreset (2, testMP, testURI);

			IZDataList list = ZPresetManager.Instance.PresetList;
			Assert.IsNotNull (list);
			// The list may hold more entries than the three slots written here; only items 0 to 2
			// are checked, each against its slot number.
			Assert.IsTrue (list.Count >= 3);

			ZPreset preset = (ZPreset) list [0];
			Assert.AreEqual (preset.Slot, 0);
			Assert.AreEqual (preset.MediaProviderName, testMP);
			Assert.AreEqual (preset.ServiceURI, testURI);

			preset = (ZPreset) list [1];
			Assert.AreEqual (preset.Slot, 1);
			Assert.AreEqual (preset.MediaProviderName, testMP);
			Assert.AreEqual (preset.ServiceURI, testURI2);

			preset = (ZPreset) list [2];
			Assert.AreEqual (preset.Slot, 2);
			Assert.AreEqual (preset.MediaProviderName, testMP);
			Assert.AreEqual (preset.ServiceURI, testURI);

			// Clear the presets
			ZPresetManager.Instance.ClearPreset (0);
			ZPresetManager.Instance.ClearPreset (1);
			ZPresetManager.Instance.ClearPreset (2);
		}
	}
}
