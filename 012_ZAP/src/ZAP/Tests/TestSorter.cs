/*
 * Orders tests by Name using a case-sensitive, culture-aware string comparison, for sorting child
 * lists.
 */
using System.Collections;

namespace ZAP.Tests
{
	public class TestSorter : IComparer
	{
		public TestSorter()
		{
		}

		public int Compare(object x, object y)
		{
			ZTestBase o1 = x as ZTestBase;
			ZTestBase o2 = y as ZTestBase;
			return string.Compare((string)o1.Name, (string)o2.Name, false);
		}
	}
}
