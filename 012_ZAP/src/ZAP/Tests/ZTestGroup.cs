// ZTestGroup.cs
using System;
using System.Collections;

namespace ZAP.Tests {
	/// <summary>
	/// A test group: a named test node that keeps child tests in the children list it inherits from
	/// ZTestBase.
	/// </summary>
	public class ZTestGroup : ZTestBase {
		public ZTestGroup(string myName, ZTestBase myParent, ZTestBase[] myChildren) : base(myName, null, myParent) {
			children = new ArrayList(myChildren);
		}

		public ZTestGroup(string myName, ZTestBase myParent) : base(myName, null, myParent) {
			children = new ArrayList();
		}

		public void AddChild(ZTestBase child) {
			children.Add(child);
			// Setting Parent links the child back to the group that now lists it.
			child.Parent = this;
		}
	}
}
