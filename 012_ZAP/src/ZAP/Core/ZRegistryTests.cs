namespace ZAP.Core
{
    /// <summary>
    /// These tests share the single ZRegistry.Instance and the "unittest.*" key space, so each one
    /// clears that pattern before relying on counts.
    /// </summary>
    [ZAP.Tests.TestFixture] 
    public class ZRegistryTests
    {
        [ZAP.Tests.Test] public void RegistrySetGet()
        {
            // Get the registry for this application.
            ZRegistry reg = ZRegistry.Instance;

            // clean your room before you go out.
            reg.Delete("unittest.*");

            ZString key1 = new ZString("unittest.abc");
            ZString val1 = new ZString("abc");
            ZString val2 = new ZString("cde");

            // Set registry entry -- this should work.
            reg.Set(key1, val1);

            // Verify that we can get the registry entry back (that it is present).
            ZString val = reg.Get(key1);
            ZAP.Tests.Assert.IsTrue(val == val1);

            // Set registry entry -- this should work.
            reg.Set(key1, val2);

            // Verify that we can get the registry entry back (that it has been changed).
            val = reg.Get(key1);
            ZAP.Tests.Assert.IsFalse(val == val1);
            ZAP.Tests.Assert.IsTrue(val == val2);
        }

        [ZAP.Tests.Test] public void RegistryEnumerate()
        {
            // Get the registry for this application.
            ZRegistry reg = ZRegistry.Instance;

            // clean your room before you go out.
            reg.Delete("unittest.*");

            // Create registry entries.
            reg.Set("unittest.a", "a");
            // Setting "unittest.a" again replaces its value, so only three distinct keys exist and
            // the count must be 3, not 4.
            reg.Set("unittest.b", "b");
            reg.Set("unittest.c", "c");
            reg.Set("unittest.a", "d");

            // Count the entries.
            int count = 0;
            foreach (ZString key in reg.Keys("unittest.*"))
            {
                count++;
            }

            // Check count.
            ZAP.Tests.Assert.IsTrue(count == 3);
        }

        /// <summary>
        /// Sets an entry without first deleting, so the wildcard Delete is checked against data
        /// that is actually present.
        /// </summary>
        [ZAP.Tests.Test] public void RegistryDelete()
        {
            // Get the registry for this application.
            ZRegistry reg = ZRegistry.Instance;

            // Set registry entry.
            reg.Set("unittest.a", "a");

            // Delete them -- this should work.
            reg.Delete("unittest.*");

            // Check to see if they are still there.
            int count = 0;
            foreach (ZString key in reg.Keys("unittest.*"))
            {
                count++;
            }

            // Check count.
            ZAP.Tests.Assert.IsTrue(count == 0);
        }
    }
}
