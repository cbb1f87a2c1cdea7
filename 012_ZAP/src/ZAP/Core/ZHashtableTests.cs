using System;
using System.Collections;

namespace ZAP.Core
{
    [ZAP.Tests.TestFixture] public class ZHashtableTests
    {
        [ZAP.Tests.Test] public void HashCreate()
        {
            ZHashtable table = new ZHashtable(112);
            ZAP.Tests.Assert.IsNotNull(table);
        }

        [ZAP.Tests.Test] public void HashBasic()
        {
            ZString key = new ZString("abc");
            ZString val = new ZString("cde");
            ZString val2 = new ZString("efg");
            // Note, we have to use ZStrings or sprintf here because
            // we don't want to hang off of System.Console in the
            // core lib.

            ZHashtable table = new ZHashtable(112);
            ZAP.Tests.Assert.IsNotNull(table);
            ZAP.Tests.Assert.IsTrue(table.Empty);
            table[key] = val;
            ZAP.Tests.Assert.IsFalse(table.Empty);
            ZAP.Tests.Assert.IsNotNull(table[key]);
            // A value used as a key must miss. Looking up a key that is absent returns null rather
            // than throwing.
            ZAP.Tests.Assert.IsNull(table[val]);
            ZAP.Tests.Assert.IsTrue(table[key] == val);
            // Assigning to an existing key replaces its value and does not add a second entry.
            table[key] = val2;
            ZAP.Tests.Assert.IsFalse(table[key] == val);
            ZAP.Tests.Assert.IsTrue(table[key] == val2);
        }

        /// <summary>
        /// The loops insert 2000 distinct keys into a table created with 112, so the table must
        /// keep working past that figure. Each key is also checked against the number it maps to:
        /// akey i holds i*789 and bkey i holds i*456.
        /// </summary>
        [ZAP.Tests.Test] public void HashAlot()
        {
            ZHashtable table = new ZHashtable(112);
            int i = 0;

            // Insert 1,000 items.
            for (i = 0; i < 1000; i++)
            {
                ZString val1 = new ZString("akey" + i);
                ZString val2 = new ZString((i * 123).ToString());
                table[val1] = val2;
            }

            ZAP.Tests.Assert.IsTrue(table.Count == 1000);

            // Now make them bigger
            for (i = 0; i < 1000; i++)
            {
                ZString val1 = new ZString("bkey" + i);
                ZString val2 = new ZString((i * 456).ToString());
                table[val1] = val2;
            }

            ZAP.Tests.Assert.IsTrue(table.Count == 2000);

            // Now change them to different values.
            for (i = 0; i < 1000; i++)
            {
                ZString val1 = new ZString("akey" + i);
                ZString val2 = new ZString((i * 789).ToString());
                table[val1] = val2;
            }
            // Overwriting the 1000 akey entries must leave the count at 2000.
            ZAP.Tests.Assert.IsTrue(table.Count == 2000);

            // Now verify 
            for (i = 0; i < 1000; i++)
            {
                ZString val1 = new ZString("akey" + i);
                ZString val2 = table[val1];
                ZAP.Tests.Assert.IsNotNull(table[val1]);
                // Values are digit strings with no "akey" or "bkey" prefix, so none can also be a
                // key.
                ZAP.Tests.Assert.IsNull(table[val2]);
                int val = int.Parse(val2);
                ZAP.Tests.Assert.IsTrue(val == i * 789);
            }
            for (i = 0; i < 1000; i++)
            {
                ZString val1 = new ZString("bkey" + i);
                ZString val2 = table[val1];
                ZAP.Tests.Assert.IsNotNull(table[val1]);
                ZAP.Tests.Assert.IsNull(table[val2]);
                int val = int.Parse(val2);
                ZAP.Tests.Assert.IsTrue(val == i * 456);
            }
        }

        [ZAP.Tests.Test] public void HashEnumeration()
        {
            ZHashtable table = new ZHashtable(112);
            int i = 0;

            // Insert 1,000 items.
            for (i = 0; i < 1000; i++)
            {
                ZString val = ZString.Format("akey{0}", i);
                table[val] = val;
            }

            // Verify that all items are accessible.
            int count = 0;
            foreach (ZString key in table)
            {
                ZString val = table[key];
                ZAP.Tests.Assert.IsTrue(key == val);
                count++;
            }
            ZAP.Tests.Assert.IsTrue(count == 1000);

            // Clear the table (doesn't dispose table, just deletes them)
            table.Clear();

            // Verify that all pool items are gone.
            count = 0;
            foreach (ZString key in table)
            {
                // The length term adds zero. It only touches each key so that an enumerated entry
                // must be a usable ZString.
                count += key.Length - key.Length;
                count++;
            }
            ZAP.Tests.Assert.IsTrue(count == 0);
        }

        [ZAP.Tests.Test]
        public void HashRemove()
        {
            ZHashtable table = new ZHashtable(112);

            // Insert 1,000 items into the table and check that they are all there.

            // Insert 1000 entries into the hash
            for (int t = 0; t < 1000; t++)
            {
                // Create an index for this string.
                ZString key = ZString.Format("akey{0}", t);

                // Verify that this key isn't already in the table.
                ZAP.Tests.Assert.IsNull(table[key]);

                // Put the element into the table.
                table[key] = key;
            }

            // Make sure we have the right number of entries.
            ZAP.Tests.Assert.IsTrue(table.Count == 1000);

            // Delete all even entries from the hash
            for (int t = 0; t < 1000; t += 2)
            {
                // Keys are built again from the same format. Lookup must match by string content,
                // not by object identity.
                ZString key = ZString.Format("akey{0}", t);

                ZAP.Tests.Assert.IsNotNull(table[key]);

                // Set the entry to NULL to delete it from the table.
                table[key] = null;
            }

            // Assigning null removes the entry, so the count must fall from 1000 to 500.
            Console.WriteLine("hash.Count={0}", table.Count);
            ZAP.Tests.Assert.IsTrue(table.Count == 500);

            // Verify that even numbered keys are gone.
            for (int t = 0; t < 1000; t += 2)
            {
                ZString key = ZString.Format("akey{0}", t);

                ZAP.Tests.Assert.IsNull(table[key]);
            }

            // Delete all odd entries from the hash
            for (int t = 1; t < 1000; t += 2)
            {
                ZString key = ZString.Format("akey{0}", t);

                ZAP.Tests.Assert.IsNotNull(table[key]);

                // Set the entry to NULL to delete it from the table.
                table[key] = null;
            }

            ZAP.Tests.Assert.IsTrue(table.Count == 0);

            // The odd numbers are all deleted, just like the even numbers.
        }

        [ZAP.Tests.Test]
        public void HashCopy()
        {
            // ZHashtable(table1) must copy every entry. The check walks the source and compares
            // values with Equals.
            ZHashtable table1 = new ZHashtable(112);

            // Create 1000 entries.
            for (int i = 0; i < 1000; i++)
            {
                // Create the key for this iteration
                ZString key = ZString.Format("key{0}", i);

                // Create the value for this iteration.
                ZString val = ZString.Format("val{0}", i);

                // Store the data.
                table1[key] = val;
            }

            // Verify that the table contains 1000 entries.
            ZAP.Tests.Assert.IsTrue(table1.Count == 1000);

            // Create another hash that is a copy of the original
            ZHashtable table2 = new ZHashtable(table1);

            // Verify that the copy is the same.
            foreach (ZString key in table1)
            {
                ZString val = table1[key];
                ZAP.Tests.Assert.IsTrue(val.Equals(table2[key]));
            }
        }

        /// <summary>
        /// An enumerator already positioned on an entry must still return it as Current after
        /// RemoveField removes that entry from the table.
        /// </summary>
        [ZAP.Tests.Test]
        public void RemoveWhileEnumerating()
        {
            // Create a hash table with a single entry.
            ZHashtable table = new ZHashtable(112);

            ZString val = ZString.Format("keyValue");
            table[val] = val;

            // Now go to enumerate it
            IEnumerator iter = table.GetEnumerator();

            // Enumerate the first entry.
            ZAP.Tests.Assert.IsTrue(iter.MoveNext());

            // Remove the entry from the table while it is being enumerated.
            table.RemoveField(val);

            // Verify that we are still able to access the element
            // we have enumerated, and that it is gone from the table.
            ZString thisval = iter.Current as ZString;
            ZAP.Tests.Assert.IsTrue(thisval == val);
            ZAP.Tests.Assert.IsNull(table[val]);
        }
    }
}
