/*
 * Records an applet file's config number, name and timestamp, and supplies three comparers so
 * lists of these entries can be sorted by config, by time or by name; the built-in comparison also
 * orders by name.
 */
using System;
using System.Collections;

namespace ZAP.Core
{
public class ZAppletFile : IComparable
{
	int config;
	string name;
	DateTime time;

	public ZAppletFile(int config, string name, DateTime time)
	{
		this.config = config;
		this.name = name;
		this.time = time;
	}

	public string BaseName {
		get {
			int pos = name.LastIndexOf('.');
			// Cuts at the last dot, so "a.b.dll" gives "a.b"; a name with no dot comes back whole.
			return pos < 0 ? name : name.Substring(0, pos);
		}
	}


	public class SortByConfigClass : IComparer
	{
		public int Compare(object obj1, object obj2)
		{
			ZAppletFile f1 = obj1 as ZAppletFile;
			ZAppletFile f2 = obj2 as ZAppletFile;
			return (f1.config - f2.config);
		}
	}

	public class SortByTimeClass : IComparer
	{
		public int Compare(object obj1, object obj2)
		{
			ZAppletFile f1 = obj1 as ZAppletFile;
			ZAppletFile f2 = obj2 as ZAppletFile;
			// Negated so that newer times sort first.
			return - DateTime.Compare(f1.time, f2.time);
		}
	}

	public class SortByNameClass : IComparer
	{
		public int Compare(object obj1, object obj2)
		{
			ZAppletFile f1 = obj1 as ZAppletFile;
			ZAppletFile f2 = obj2 as ZAppletFile;
			return string.Compare(f1.name, f2.name);
		}
	}

	#region IComparable Members

	int IComparable.CompareTo(object obj)
	{
		ZAppletFile f = obj as ZAppletFile;
		return string.Compare(this.name, f.name);
	}

	#endregion
}



} // namespace ZAP.Core
