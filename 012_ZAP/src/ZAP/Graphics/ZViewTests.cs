/*
 * NUnit fixtures that exercise the ZAP graphics classes: ZText construction and measured bounds,
 * the ZView tree (scale, translation, bounds, attaching children, lookup by name, sibling order
 * and resources), and the construction and argument checks of the native-backed ZVisualizer. Each
 * test builds its own objects, so tests share no state. The ZView tests measure the tree through a
 * recursive CountChildren helper. The visualizer tests release their native object with Dispose,
 * inside a finally block wherever construction is meant to throw. Several expected-exception tests
 * catch the exception, assert its exact message and rethrow it, so they pass only when both the
 * type and the text match.
 */
using ZAP.Graphics;
using ZAP.Tests;
using System.Collections;

using ZAP.Graphics;
using ZAP.Core;

namespace ZAP.Graphics
{
	[TestFixture]
	public class ZTextTests
	{
        [Test]
        public void BasicConstruction()
        {
            // The first case passes a raw ARGB value and expects Color to read back the same
            // number that ZColors.Parse("Black") yields for it.
            ZText t = new ZText("This is a test", "default", 10, 0xff000000);

            Assert.AreEqual(t.ARGB, 0xff000000, "argb was munged");
            Assert.AreEqual((uint) t.Color, (uint) ZColors.Parse("Black"), "Color was munged");
            Assert.IsTrue(t.Text == "This is a test", "Text was munged");
            Assert.IsTrue(t.Font == "default", "Font was munged");

            // ZColors.Purple is cast to uint here, and both ARGB and Color are expected to read
            // back 0xffff00ff, so this case also pins that palette entry.
            t = new ZText("This is a test", "TradeGothic", 12, (uint) ZColors.Purple);
            Assert.AreEqual(t.ARGB, 0xffff00ff, "argb was munged");
            Assert.AreEqual((uint) t.Color, (uint) 0xffff00ff, "Color was munged");
            Assert.IsTrue(t.Text == "This is a test", "Text was munged");
            Assert.IsTrue(t.Font == "TradeGothic", "Font was munged");
        }

		[Test]
		public void GetBounds()
		{
			// Three texts that differ only in point size; the checks below need each measured
			// height to be at least its point size, and both width and height to shrink strictly
			// from 11 to 10 to 9.
			ZText t1 = new ZText("This is a test", "TradeGothic", 11, 0xff000000);
			ZText t2 = new ZText("This is a test", "TradeGothic", 10, 0xffff0000);
			ZText t3 = new ZText("This is a test", "TradeGothic",  9, 0xff00ff00);
			
			ZRectangle b1 = t1.GetBounds();
			Assert.IsTrue(b1.Height >= 11);
			ZRectangle b2 = t2.GetBounds();
			Assert.IsTrue(b2.Height >= 10);
			ZRectangle b3 = t3.GetBounds();
			Assert.IsTrue(b3.Height >= 9);
			
			Assert.IsTrue(t1.GetBounds().Height > t2.GetBounds().Height, "Height1 <= Height2");
			Assert.IsTrue(t2.GetBounds().Height > t3.GetBounds().Height, "Height2 <= Height3");
			Assert.IsTrue(t1.GetBounds().Width > t2.GetBounds().Width, "Width1 <= Width2");
			Assert.IsTrue(t2.GetBounds().Width > t3.GetBounds().Width, "Width2 <= Width3");
			
			// GetBounds with an argument is expected to cap the width at that value, here 40,
			// whatever the unconstrained width was.
			Assert.IsTrue(t1.GetBounds(40).Width <= 40, "Width is wider than set");
			Assert.IsTrue(t2.GetBounds(40).Width <= 40, "Width is wider than set");
			Assert.IsTrue(t3.GetBounds(40).Width <= 40, "Width is wider than set");
		}
	}

	[TestFixture]
	public class ZViewTests
	{
		/// <summary>
		/// Counts the descendants of view. Each child adds one, and when recurse is true its own
		/// subtree count is added as well; a null view yields 0. With three children under the root
		/// and one more under the third child, recurse true gives 4 and false gives 3.
		/// </summary>
		int CountChildren(ZView view, bool recurse)
		{
			int count = 0;
			if(view == null)
				return count;
			
			foreach(ZView child in view.Children)
			{
				count++;
				if(recurse)
					count += this.CountChildren(child, recurse);
			}

			return count;
		}
		
        [Test]
		public void BasicConstruction()
		{
			// A fresh view must have empty bounds, unit scale (ZFixed.ONE), zero translation and
			// full opacity of 255.
			ZView view = new ZView();
			Assert.AreEqual(view.Bounds, ZRectangle.Empty, "Bounds not empty");
			Assert.AreEqual(view.SX, ZFixed.ONE, "SX not zero");
			Assert.AreEqual(view.SY, ZFixed.ONE, "SY not zero");
			Assert.AreEqual(view.TX, 0, "TX not zero");
			Assert.AreEqual(view.TY, 0, "TY not zero");
			Assert.AreEqual(view.Transparency, (byte) 255, "Transparency not 255");
		}
	
        [Test]
		public void Name()
		{
			ZView view = new ZView();
			view.Name = "Test0";
			Assert.IsTrue(view.Name == "Test0", "Name not set");
		}
	
        [Test]
		public void SetGetSX()
		{
			ZView view = new ZView();
			view.Name = "Test0";
			// Translation is set after scale, so the scale assertions also confirm that
			// SetTranslation leaves SX and SY untouched.
			view.SetScale(5, 10);
			view.SetTranslation(-3, 17);
			Assert.AreEqual(view.SX, 5, "SX not set");
			Assert.AreEqual(view.SY, 10, "SY not set");
		}
	
        [Test]
		public void SetGetTranslation()
		{
			ZView view = new ZView();
			view.SetScale(5, 10);
			view.SetTranslation(-3, 17);
			Assert.AreEqual(view.TX, -3, "TX not set");
			Assert.AreEqual(view.TY, 17, "TY not set");
		}
		
        [Test]
		public void SetGetVisible()
		{
			ZView view = new ZView();
			Assert.IsTrue(view.Visible, "Visible defaults to true");
			view.Visible = false;
			Assert.IsFalse(view.Visible, "Setting visible to false failed");
			view.Visible = true;
			Assert.IsTrue(view.Visible, "Setting visible to true failed");
		}
		
        [Test]
		public void SetGetTransparency()
		{
			ZView view = new ZView();
			view.SetTransparency(103);
			Assert.AreEqual(view.Transparency, (byte) 103, "Transparency not set");
		}
		
        [Test]
		public void Bounds()
		{
			ZView view = new ZView();
			// The rectangle is built from a location point (2,-5) and a size point (-7,3); the
			// OffsetBounds test reads these back as X 2 and width -7, so a negative size is kept
			// as given.
			ZRectangle r = new ZRectangle(new ZPoint(2, -5), new ZPoint(-7, 3));
			view.SetBounds(r);
			// Each edge the view derives must equal the one the rectangle derives from the same
			// values.
			Assert.AreEqual(view.X, r.X, "Bounds X value is wrong");
			Assert.AreEqual(view.Y, r.Y, "Bounds Y value is wrong");
			Assert.AreEqual(view.Width, r.Width, "Bounds width value is wrong");
			Assert.AreEqual(view.Height, r.Height, "Bounds height value is wrong");
			Assert.AreEqual(view.Left, r.Left, "Bounds Left value is wrong");
			Assert.AreEqual(view.Right, r.Right, "Bounds Right value is wrong");
			Assert.AreEqual(view.Top, r.Top, "Bounds Top value is wrong");
			Assert.AreEqual(view.Bottom, r.Bottom, "Bounds Bottom value is wrong");
		}
		
        [Test]
		public void RootRectangle()
		{
			ZView view = new ZView();
			ZRectangle view_bounds = new ZRectangle(new ZPoint(2, -5), new ZPoint(-7, 3));
			ZRectangle r = new ZRectangle(-4, 16, 8, -5);
			
			// Bounds is assigned through the property here rather than through SetBounds; TX and
			// TY stay at their default of 0.
			view.Bounds = view_bounds;
			
			// The expected result moves r by the view's location minus its translation and keeps
			// r's size; with TX at 0, the expected X is the view's X of 2 plus r.X.
			ZRectangle game_bounds = view.GetRootRectangle(r);
			Assert.AreEqual(game_bounds.X, view_bounds.X - view.TX + r.X, "Calculation of root rectangle X");
			Assert.AreEqual(game_bounds.Y, view_bounds.Y - view.TY + r.Y, "Calculation of root rectangle Y");
			Assert.AreEqual(game_bounds.Width, r.Width, "Root rectangle width");
			Assert.AreEqual(game_bounds.Height, r.Height, "Root rectangle height");
			Assert.IsFalse(view.Apparated, "View should not be Apparated");
		}
			
        [Test]
		public void CountChildren()
		{
			ZView view = new ZView();
			ZView child1 = new ZView();
			ZView child2 = new ZView();
			ZView child3 = new ZView();
			ZView child3_child = new ZView();

			// Views are attached one at a time, including a grandchild under child3, to show that
			// the recursive count grows by exactly one per attach.
			Assert.AreEqual(this.CountChildren(view, true), 0, "No. children should be 0");
			child1.AttachTo(view);
			Assert.AreEqual(this.CountChildren(view, true), 1, "No. children should be 1");
			child2.AttachTo(view);
			Assert.AreEqual(this.CountChildren(view, true), 2, "No. children should be 2");
			child3.AttachTo(view);
			Assert.AreEqual(this.CountChildren(view, true), 3, "No. children should be 3");
			child3_child.AttachTo(child3);
			Assert.AreEqual(this.CountChildren(view, true), 4, "No. children should be 4");
		}
	
        [Test]
		public void CountImmediateChildren()
		{
			ZView view = new ZView();
			ZView child1 = new ZView();
			ZView child2 = new ZView();
			ZView child3 = new ZView();
			ZView child3_child = new ZView();

			child1.AttachTo(view);
			child2.AttachTo(view);
			child3.AttachTo(view);
			child3_child.AttachTo(child3);

			Assert.AreEqual(this.CountChildren(view, false), 3, "No. children should be 3");
			// Counting from child3 recursively sees only its single child.
			Assert.AreEqual(this.CountChildren(child3, true), 1, "No. children should be 0");
		}
				
        [Test]
		public void GetParentGetChildren()
		{
			ZView view = new ZView();
			ZView child1 = new ZView();
			ZView child2 = new ZView();
			ZView child3 = new ZView();
			ZView child3_child = new ZView();

			child1.AttachTo(view);
			child2.AttachTo(view);
			child3.AttachTo(view);
			child3_child.AttachTo(child3);
			
			Assert.AreEqual(child2.Parent, view, "Parent not set correctly");
			// child3 has exactly one child, so the loop body runs once and checks both that
			// child's parent link and its identity.
			foreach(ZView child in child3.Children)
			{
				Assert.AreEqual(child.Parent, child3, "Parent not set correctly");
				Assert.AreEqual(child, child3_child, "Unknown child");
			}
		}
			
        [Test]
		public void FindChildren()
		{
			ZView view = new ZView();
			ZView child1 = new ZView();
			ZView child2 = new ZView();
			ZView child3 = new ZView();
			ZView child3_child = new ZView();

			child1.AttachTo(view);
			child2.AttachTo(view);
			child3.AttachTo(view);
			child3_child.AttachTo(child3);

			view.Name = "parent";
			child1.Name = "child1";
			child2.Name = "child2";
			child3.Name = "child3";
			child3_child.Name = "child of child3";
			// Find searches below the view it is called on and reaches a grandchild from the root;
			// the root and child3 must return the same object for that name.
			Assert.AreEqual(view.Find("child1"), child1, "Found wrong child1");
			Assert.AreEqual(view.Find("child of child3"), child3.Find("child of child3"), "Mishap in finding child of child3");
			Assert.AreEqual(child3.Find("child of child3"), child3_child, "Mishap in finding child of child3");
		}
		
		/// <summary>
		/// The test passes only if the final Find, called with true, throws ViewNotFoundException;
		/// a failing assertion earlier raises a different exception type and fails the test.
		/// </summary>
		[Test, ExpectedException(typeof(ViewNotFoundException))]
		public void MissingChildren()
		{
			ZView view = new ZView();
			ZView child1 = new ZView();
			ZView child2 = new ZView();
			ZView child3 = new ZView();
			ZView child3_child = new ZView();

			child1.AttachTo(view);
			child2.AttachTo(view);
			// child3 is never attached to view; only its own child is attached to it, so view
			// cannot reach child3 or anything below it.
			child3_child.AttachTo(child3);

			view.Name = "parent";
			child1.Name = "child1";
			child2.Name = "child2";
			child3.Name = "child3";
			child3_child.Name = "child of child3";
			
			// Shouldn't throw
			ZView found = view.Find("child3", false);
			// With false as the second argument, a miss returns null instead of throwing.
			Assert.IsTrue(found == null,"Should not find child3");
			
			// Should find it.
			Assert.AreEqual(child3_child, child3.Find("child of child3"), "Should have found child of child3");
			
			// Should throw exception
			found = view.Find("child3", true);
		}

        [Test]
		public void MoveWithNoParent()
		{
            ZView child1 = new ZView();
			// There is no assertion: the test passes as long as MoveToFront on a view without a
			// parent does not throw.
			child1.MoveToFront();
		}
		
		[Test]
		public void MoveToFront()
		{
			ZView view = new ZView();
			ZView child1 = new ZView();
			ZView child2 = new ZView();
			ZView child3 = new ZView();
			ZView child3_child = new ZView();

			child1.AttachTo(view);
			child2.AttachTo(view);
			child3.AttachTo(view);
			child3_child.AttachTo(child3);
			
			child1.MoveToFront();
			// Children is cast to ArrayList, so the test depends on that runtime type; front is
			// taken to mean a larger index than every sibling.
			ArrayList childrenInOrder = (ArrayList)view.Children;
			Assert.IsTrue(childrenInOrder.IndexOf(child1) > childrenInOrder.IndexOf(child2));
			Assert.IsTrue(childrenInOrder.IndexOf(child1) > childrenInOrder.IndexOf(child3));
		}
		
		[Test]
		public void MoveToBack()
		{
			ZView view = new ZView();
			ZView child1 = new ZView();
			ZView child2 = new ZView();
			ZView child3 = new ZView();
			ZView child3_child = new ZView();

			child1.AttachTo(view);
			child2.AttachTo(view);
			child3.AttachTo(view);
			child3_child.AttachTo(child3);
			
			child3.MoveToBack();
			ArrayList childrenInOrder = (ArrayList)view.Children;
			// Back is the opposite end: a smaller index than every sibling.
			Assert.IsTrue(childrenInOrder.IndexOf(child1) > childrenInOrder.IndexOf(child3));
			Assert.IsTrue(childrenInOrder.IndexOf(child2) > childrenInOrder.IndexOf(child3));
		}
		
        [Test]
		public void GetSetResource()
		{
			ZView view = new ZView();
			ZColor red = new ZColor((uint) ZColors.Red);
			view.Resource = red;
			Assert.AreEqual(view.Resource, red, "Didn't set resource properly");
		}
		
        [Test]
		public void OffsetBounds()
		{
			ZView view = new ZView();
			ZRectangle r = new ZRectangle(new ZPoint(2, -5), new ZPoint(-7, 3));
			view.SetBounds(r);
			// Offsetting (2,-5) by (-2,7) gives the location (0,2), and the size stays (-7,3).
			view.OffsetBounds(-2, 7);
			
			Assert.AreEqual(view.X, 0, "Offset bounds misbehaved in the x direction");
			Assert.AreEqual(view.Y, 2, "Offset bounds misbehaved in the y direction");
			Assert.AreEqual(view.Width, -7, "Offset bounds should not change width");
			Assert.AreEqual(view.Height, 3, "Offset bounds should not change height");
		}
        [Test]
		public void EmptyChildren()
		{
			ZView view = new ZView();
			// Count is read with no null check, so a view without children must still expose an
			// empty list rather than null.
			ArrayList childrenInOrder = (ArrayList)view.Children;
			Assert.IsTrue(childrenInOrder.Count == 0);
		}
		
        [Test]
		public void NullResource()
		{
			ZView view = new ZView();
			// A null resource, passed along with an alignment, must be accepted and leave Resource
			// null.
			view.SetResource((ZResource) null, ZAlign.Right|ZAlign.Bottom);
			Assert.IsTrue(view.Resource == null, "Setting null resource failed");
		}
		
        [Test]
		public void ResetBoundsToEmpty()
		{
			ZView view = new ZView();
			view.SetBounds(ZRectangle.Empty);
			Assert.AreEqual(view.X, 0, "Reset of X didn't work");
			Assert.AreEqual(view.Y, 0, "Reset of Y didn't work");
			Assert.AreEqual(view.Width, 0, "Reset of Width didn't work");
			Assert.AreEqual(view.Height, 0, "Reset of Height didn't work");
		}

		[Test, ExpectedException(typeof(System.ArgumentException))]
		public void NegativeScale()
		{
			ZView view = new ZView();
			try
			{
				// SetScale rejects a negative scale with ArgumentException whose message echoes
				// the arguments; the catch checks that text and then rethrows so the test
				// attribute sees the exception.
				view.SetScale(-5, 3);
			}
			catch(System.ArgumentException e)
			{
				Assert.IsTrue(e.Message == "ZView.SetScale(-5, 3, ...) invalid scale", "Wrong exception thrown");
				throw;
			}
		}

		[Test]
		public void OffsetBoundsMax()
		{
			ZView view = new ZView();
			ZRectangle r = new ZRectangle(new ZPoint(2, -5), new ZPoint(-7, 3));
			view.SetBounds(r);
			// Only Y and the size are checked; X, which would be 2 plus int.MaxValue, is left
			// unasserted.
			view.OffsetBounds(int.MaxValue, 7);
			
			Assert.AreEqual(view.Y, 2, "Y bound was incorrectly offset");
			Assert.AreEqual(view.Width, -7, "Width bound should not change with offset");
			Assert.AreEqual(view.Height, 3, "Height bound should not change with offset");
		}
	}
	
    [TestFixture]
    public class ZVisualizerTests
    {		
		/// <summary>
		/// A zero Obj means no native object was created behind the wrapper.
		/// </summary>
		public bool ValidVisualizer(ZVisualizer vis)
		{
			if(vis.Obj == (System.IntPtr) 0)
				return false;
			
			return true;
		}
		
		[Test]
        [ExpectedFailure("Bug 9140")]
    	public void BasicConstruction1()
    	{
    		// The short constructor takes a width, a height and a name string; GetSetSuspendTrue
    		// expects Suspend to start false after this form.
    		ZVisualizer vis = new ZVisualizer(3, 5, "proc");
    		Assert.IsTrue(this.ValidVisualizer(vis), "Zero int pointer for zobject, NOT A REAL VISUALIZER");
    		Assert.AreEqual(vis.Width, 3, "Width was incorrectly set up");
    		Assert.AreEqual(vis.Height, 5, "Height was incorrectly set up");
    		vis.Dispose();
    	}

		[Test]
        [ExpectedFailure("Bug 9140")]
    	public void BasicConstruction2()
    	{
    		// The longer form adds two flags, and the first one sets Suspend, as vis (false) and
    		// vis2 (true) show.
    		ZVisualizer vis = new ZVisualizer(1, 17, false, false, "proc");
    		Assert.IsTrue(this.ValidVisualizer(vis), "Zero int pointer for zobject, NOT A REAL VISUALIZER");
    		Assert.AreEqual(vis.Width, 1, "Width was incorrectly set up");
    		Assert.AreEqual(vis.Height, 17, "Height was incorrectly set up");
    		Assert.IsFalse(vis.Suspend, "Suspend was not set to false");
    		
    		ZVisualizer vis2 = new ZVisualizer(89, 3, true, false, "newproc");
    		Assert.IsTrue(this.ValidVisualizer(vis2), "Zero int pointer for zobject, NOT A REAL VISUALIZER");
    		Assert.AreEqual(vis2.Width, 89, "Width was incorrectly set up");
    		Assert.AreEqual(vis2.Height, 3, "Height was incorrectly set up");
    		Assert.IsTrue(vis2.Suspend, "Suspend was not set to true");
    		vis.Dispose();
    		vis2.Dispose();
    	}
    
		[Test]
		[ExpectedFailure("Bug 9140")]
		public void GetSetSuspendTrue()
		{
			ZVisualizer vis = new ZVisualizer(3, 5, "proc1");
			Assert.IsTrue(this.ValidVisualizer(vis), "Zero int pointer for zobject, NOT A REAL VISUALIZER");
			Assert.IsFalse(vis.Suspend, "Suspend not set to false");
			
			vis.Suspend = true;
			Assert.IsTrue(vis.Suspend, "Suspend not set to true");
			vis.Dispose();
		}

		/// <summary>
		/// The size-only constructors report a location of 0,0 in the message ahead of width and
		/// height, so width 0 with height 17 yields "(0,0,0,17, ...)".
		/// </summary>
		[Test, ExpectedException(typeof(System.ArgumentException))]
		public void ZeroWidthConstructor1()
		{
			ZVisualizer vis = null;
			try
			{
				vis = new ZVisualizer(0, 17, "proc");
			}
			catch(System.ArgumentException e)
			{
				Assert.AreEqual(e.Message, "ZVisualizer(0,0,0,17, ...) invalid visualizer dimension", "Wrong exception thrown");
				throw;
			}
			finally
			{
				// Dispose runs only if construction unexpectedly succeeded, so no native object is
				// left behind when the test fails.
				if(vis != null)
					vis.Dispose();
			}
		}
		
		[Test, ExpectedException(typeof(System.ArgumentException))]
		public void ZeroWidthConstructor2()
		{
			ZVisualizer vis = null;
			try
			{
				vis = new ZVisualizer(0, 17, true, false, "proc");
			}
			catch(System.ArgumentException e)
			{
				Assert.AreEqual(e.Message, "ZVisualizer(0,0,0,17, ...) invalid visualizer dimension", "Wrong exception thrown");
				throw;
			}
			finally
			{
				if(vis != null)
					vis.Dispose();
			}
		}
		
		[Test, ExpectedException(typeof(System.ArgumentException))]
		public void ZeroHeightConstructor1()
		{
			ZVisualizer vis = null;
			try
			{
				vis = new ZVisualizer(89, 0, "proc");
			}
			catch(System.ArgumentException e)
			{
				Assert.AreEqual(e.Message, "ZVisualizer(0,0,89,0, ...) invalid visualizer dimension", "Wrong exception thrown");
				throw;
			}
			finally
			{
				if(vis != null)
					vis.Dispose();
			}
		}
		
		[Test, ExpectedException(typeof(System.ArgumentException))]
		public void ZeroHeightConstructor2()
		{
			ZVisualizer vis = null;
			try
			{
				vis = new ZVisualizer(213, 0, true, false, "proc");
			}
			catch(System.ArgumentException e)
			{
				Assert.AreEqual(e.Message, "ZVisualizer(0,0,213,0, ...) invalid visualizer dimension", "Wrong exception thrown");
				throw;
			}
			finally
			{
				if(vis != null)
					vis.Dispose();
			}
		}
		
		[Test, ExpectedException(typeof(System.ArgumentException))]
		public void NegativeWidthConstructor1()
		{
			ZVisualizer vis = null;
			try
			{
				// A negative width is rejected just like a zero width, with the same message
				// layout.
				vis = new ZVisualizer(-17, 17, "proc");
			}
			catch(System.ArgumentException e)
			{
				Assert.AreEqual(e.Message, "ZVisualizer(0,0,-17,17, ...) invalid visualizer dimension", "Wrong exception thrown");
				throw;
			}
			finally
			{
				if(vis != null)
					vis.Dispose();
			}
		}
		
		[Test, ExpectedException(typeof(System.ArgumentException))]
		public void NegativeWidthConstructor2()
		{
			ZVisualizer vis = null;
			try
			{
				vis = new ZVisualizer(-17, 17, true, false, "proc");
			}
			catch(System.ArgumentException e)
			{
				Assert.AreEqual(e.Message, "ZVisualizer(0,0,-17,17, ...) invalid visualizer dimension", "Wrong exception thrown");
				throw;
			}
			finally
			{
				if(vis != null)
					vis.Dispose();
			}
		}
		
		[Test, ExpectedException(typeof(System.ArgumentException))]
		public void NegativeHeightConstructor1()
		{
			ZVisualizer vis = null;
			try
			{
				// A negative height is rejected the same way, with the height echoed fourth.
				vis = new ZVisualizer(89, -17, "proc");
			}
			catch(System.ArgumentException e)
			{
				Assert.AreEqual(e.Message, "ZVisualizer(0,0,89,-17, ...) invalid visualizer dimension", "Wrong exception thrown");
				throw;
			}
			finally
			{
				if(vis != null)
					vis.Dispose();
			}
		}
		
		[Test, ExpectedException(typeof(System.ArgumentException))]
		public void NegativeHeightConstructor2()
		{
			ZVisualizer vis = null;
			try
			{
				vis = new ZVisualizer(213, -17, true, false, "proc");
			}
			catch(System.ArgumentException e)
			{
				Assert.AreEqual(e.Message, "ZVisualizer(0,0,213,-17, ...) invalid visualizer dimension", "Wrong exception thrown");
				throw;
			}
			finally
			{
				if(vis != null)
					vis.Dispose();
			}
		}

		[Test, ExpectedException(typeof(System.ArgumentException)), ExpectedFailure("Bug 10707")]
		public void NegativeLocationConstructor1()
		{
			ZVisualizer vis = null;
			try
			{
				// The seven-argument form takes the location first; a negative or very large X or
				// Y is expected to be rejected, with the full location echoed in the message.
				vis = new ZVisualizer(-12, 0, 213, 27, true, false, "proc");
			}
			catch(System.ArgumentException e)
			{
				Assert.AreEqual(e.Message, "ZVisualizer(-12,0,213,27, ...) invalid visualizer dimension", "Wrong exception thrown");
				throw;
			}
			finally
			{
				if(vis != null)
					vis.Dispose();
			}
		}
		
		[Test, ExpectedException(typeof(System.ArgumentException)), ExpectedFailure("Bug 10707")]
		public void NegativeLocationConstructor2()
		{
			ZVisualizer vis = null;
			try
			{
				vis = new ZVisualizer(0, -12, 213, 27, true, false, "proc");
			}
			catch(System.ArgumentException e)
			{
				Assert.AreEqual(e.Message, "ZVisualizer(0,-12,213,27, ...) invalid visualizer dimension", "Wrong exception thrown");
				throw;
			}
			finally
			{
				if(vis != null)
					vis.Dispose();
			}
		}
		
		[Test, ExpectedException(typeof(System.ArgumentException)), ExpectedFailure("Bug 10707")]
		public void LargeLocationConstructor1()
		{
			ZVisualizer vis = null;
			try
			{
				vis = new ZVisualizer(0, 100000, 213, 27, true, false, "proc");
			}
			catch(System.ArgumentException e)
			{
				Assert.AreEqual(e.Message, "ZVisualizer(0,100000,213,27, ...) invalid visualizer dimension", "Wrong exception thrown");
				throw;
			}
			finally
			{
				if(vis != null)
					vis.Dispose();
			}
		}
		
		[Test, ExpectedException(typeof(System.ArgumentException)), ExpectedFailure("Bug 10707")]
		public void LargeLocationConstructor2()
		{
			ZVisualizer vis = null;
			try
			{
				vis = new ZVisualizer(100000, 0, 213, 27, true, false, "proc");
			}
			catch(System.ArgumentException e)
			{
				Assert.AreEqual(e.Message, "ZVisualizer(100000,0,213,27, ...) invalid visualizer dimension", "Wrong exception thrown");
				throw;
			}
			finally
			{
				if(vis != null)
					vis.Dispose();
			}
		}
    }
};
