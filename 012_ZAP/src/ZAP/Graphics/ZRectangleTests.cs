using System;

using ZAP.Core;
using ZAP.Graphics;
using ZAP.Tests;


namespace ZAP.Graphics {
	[TestFixture]
	public class ZRectangleTests
	{
		
		//hacking together a list of useful align types
		private static ZAlign[] basicAlignments = {
			ZAlign.Left | ZAlign.Top, 
			ZAlign.Right | ZAlign.Top, 
			ZAlign.Left | ZAlign.Bottom, 
			ZAlign.Right | ZAlign.Bottom, 
			ZAlign.Center, 
			ZAlign.Center | ZAlign.Top, 
			ZAlign.Left | ZAlign.Center,
			ZAlign.Top,
			ZAlign.Left,
			ZAlign.Right,
			ZAlign.Bottom};

		/// <summary>
		/// This compares all four fields exactly, so negative or zero sizes must match as given.
		/// </summary>
		private bool verifyDimensions (ZRectangle rect, int x, int y, int width, int height)
		{
			if (rect.X == x && rect.Y == y &&
			    rect.Width == width && rect.Height == height) {
			    	return true;
			}
			
			return false;
		}
		
		[Test]
		public void BasicConstruction ()
		{
			ZPoint p1 = new ZPoint(1, 2);
			ZPoint p2 = new ZPoint(3, 4);
			
			// The two-point constructor takes the second point as width and height, not as a far
			// corner: (1,2),(3,4) gives width 3, height 4.
			ZRectangle rect = new ZRectangle(p1, p2);
			
			Assert.IsTrue (verifyDimensions (rect, 1, 2, 3, 4));
			
			rect = new ZRectangle(p1, 50, 50);
			
			Assert.IsTrue (verifyDimensions (rect, 1, 2, 50, 50));
			
			rect = new ZRectangle(11, 22, 33, 44);
			
			Assert.IsTrue (verifyDimensions (rect, 11, 22, 33, 44));
			
		}
		
		[Test]
		public void PropertyConsistency ()
		{
			int rectX = 11;
			int rectY = 22;
			int rectWidth = 44;
			int rectHeight = 88;
			
			ZRectangle rect = new ZRectangle (rectX, rectY, rectWidth, rectHeight);
			
			Assert.IsTrue (verifyDimensions (rect, 
				rectX, rectY, rectWidth, rectHeight));
				
			Assert.AreEqual (rectX, rect.X);
			Assert.AreEqual (rect.X, rect.Left);
			Assert.AreEqual (rectY, rect.Y);
			Assert.AreEqual (rect.Y, rect.Top);
			Assert.AreEqual (rectWidth, rect.Width);
			// Right and Bottom are derived as X+Width and Y+Height, so here Right is 55 and Bottom
			// is 110.
			Assert.AreEqual (rectX + rectWidth, rect.Right);
			Assert.AreEqual (rectHeight, rect.Height);
			Assert.AreEqual (rectY + rectHeight, rect.Bottom);
			
			ZPoint p = new ZPoint (rectX, rectY);
			Assert.AreEqual (p, rect.TopLeft);
			Assert.AreEqual(rect.TopLeft, rect.Location);
			
			ZPoint p2 = new ZPoint (rectWidth, rectHeight);
			Assert.AreEqual(p2, rect.Size);
			
		}
		
		[Test]
		public void Emptyness ()
		{
			//Positive width and height
			ZRectangle rect = new ZRectangle (0, 0, 3, 4);
			
			Assert.IsFalse (rect.IsEmpty);
			Assert.IsFalse ((rect as object).Equals(ZRectangle.Empty));
			
			//Zero width and height and x and y
			rect = new ZRectangle (1, 2, 0, 0);
			
			// IsEmpty depends only on size; Equals(Empty) also needs X and Y to be zero.
			Assert.IsTrue (rect.IsEmpty);
			Assert.IsFalse ((rect as object).Equals(ZRectangle.Empty));
			
			rect = new ZRectangle (0, 0, 0, 0);
			
			Assert.IsTrue (rect.IsEmpty);
			Assert.IsTrue ((rect as object).Equals(ZRectangle.Empty));
			
			//Negative width and height
			rect = new ZRectangle (1, 2, -1, -1);
			
			// A negative width or height also counts as empty.
			Assert.IsTrue (rect.IsEmpty);
			Assert.IsFalse ((rect as object).Equals(ZRectangle.Empty));
		}
		
		[Test]
		public void Inflate ()
		{
			// 1. Tests on Inflate
			
			//Test the Inflate method
			int rectX1 = 10;
			int rectY1 = 20;
			int rectWidth1 = 30;
			int rectHeight1 = 40;
			int inflation = 6;
			ZRectangle rect = new ZRectangle (rectX1, rectY1, rectWidth1, rectHeight1);
			
			// Inflating by 6 turns (10,20,30,40) into (4,14,42,52): each side moves out by 6.
			rect.Inflate (inflation);
			
			//X and Y should decrease by inflation factor
			//Width and Height should increase twice inflation factor
			
			Assert.IsTrue (verifyDimensions 
				(rect, 
				rectX1-inflation, 
				rectY1-inflation,
				rectWidth1 + inflation*2,
				rectHeight1 + inflation*2));
			
			rect = new ZRectangle (rectX1, rectY1, rectWidth1, rectHeight1);
			
			int xInflation = 6; int yInflation = 12;
			
			rect.Inflate (xInflation, yInflation);
			
			Assert.IsTrue (verifyDimensions (rect, 
				rectX1-xInflation, 
				rectY1-yInflation,
				rectWidth1 + xInflation*2,
				rectHeight1 + yInflation*2));
			
			rect = new ZRectangle (rectX1, rectY1, rectWidth1, rectHeight1);
			
			int leftInflation = 3; int topInflation = 6;
			int rightInflation = 9; int bottomInflation = 12;
			
			// Per-side inflation of 3,6,9,12 gives (7,14,42,58).
			rect.Inflate (leftInflation, topInflation, rightInflation, bottomInflation);
			
			Assert.IsTrue (verifyDimensions (rect, 
				rectX1-leftInflation, 
				rectY1-topInflation,
				rectWidth1 + rightInflation + leftInflation,
				rectHeight1 + bottomInflation + topInflation));
			
			rect = new ZRectangle (rectX1, rectY1, rectWidth1, rectHeight1);
			
			// The static form returns a new value and leaves rect unchanged, which the inequality
			// check below confirms.
			ZRectangle rect2 = ZRectangle.Inflate (rect, xInflation, yInflation);
			
			Assert.IsTrue (verifyDimensions (rect2, 
				rectX1-xInflation, 
				rectY1-yInflation,
				rectWidth1 + xInflation*2,
				rectHeight1 + yInflation*2));
			
			Assert.IsFalse((rect as Object).Equals(rect2));
			
			rect = new ZRectangle (rectX1, rectY1, rectWidth1, rectHeight1);
			
			rect2 = ZRectangle.Inflate (rect, leftInflation, topInflation, rightInflation, bottomInflation);
			
			Assert.IsTrue (verifyDimensions (rect2, 
				rectX1-leftInflation, 
				rectY1-topInflation,
				rectWidth1 + rightInflation + leftInflation,
				rectHeight1 + bottomInflation + topInflation));
			
			Assert.IsFalse((rect as Object).Equals(rect2));
			
			// 3. Tests on the Inset Method
			//Test Inset -- same as Inflate with negated values
			rect = new ZRectangle (rectX1, rectY1, rectWidth1, rectHeight1);
			
			// Inset with 3,6,9,12 gives (13,26,18,22), the reverse of per-side Inflate.
			rect.Inset (leftInflation, topInflation, rightInflation, bottomInflation);
			
			Assert.IsTrue (verifyDimensions (rect, 
				rectX1+leftInflation, 
				rectY1+topInflation,
				rectWidth1 - rightInflation - leftInflation,
				rectHeight1 - bottomInflation - topInflation));
		}
		
		[Test]
		public void Offset ()
		{
			//2. Tests on the Offset method
			ZRectangle rect = new ZRectangle (1, 2, 3, 4);
			ZPoint p = new ZPoint (-10, -20);
			
			rect.Offset (10, 20);
			
			ZRectangle offsetRect = new ZRectangle (11, 22, 3, 4);
			Assert.AreEqual (offsetRect, rect);
			
			rect.Offset (p);
			
			ZRectangle offsetRect2 = new ZRectangle (1, 2, 3, 4);
			Assert.AreEqual (offsetRect2, rect);
			
		}
		
		[Test]
		public void Center ()
		{
			ZPoint p = new ZPoint (100, 200);
			int x, y, width, height;
			x = 100;
			y = 20;
			width = 50;
			height = 200;
			
			ZRectangle rect = new ZRectangle (x, y, width, height);
			
			
			// Center uses integer halving: width 50, height 200 about (100,200) gives (75,100).
			rect.Center (p);
			
			ZRectangle desiredRect = new ZRectangle (p.X - width/2, p.Y - height/2,
								 width, height);
			
			Assert.AreEqual(desiredRect, rect);
			
			rect.Center (0, 0);
			
			ZRectangle desiredRect2 = new ZRectangle (-width/2, -height/2, width, height);
			Assert.AreEqual(desiredRect2, rect);
			
			//do odd values
			width = 101;
			height = 333;
			
			rect = new ZRectangle (x, y, width, height);
			
			
			// With odd sizes, division truncates: 101/2 is 50 and 333/2 is 166, so the centre
			// point lands just right of and below the true middle.
			rect.Center (p);
			
			ZRectangle desiredRect3 = 
				new ZRectangle (p.X - width/2, p.Y - height/2, width, height);
			
			Assert.AreEqual(desiredRect3, rect);
			
			rect.Center (0, 0);
			
			ZRectangle desiredRect4 = new ZRectangle (-width/2, -height/2, width, height);
			Assert.AreEqual(desiredRect4, rect);
			
		}
		
		[Test]
		public void Union_Intersection ()
		{
			// Test Union and Intersect
			ZRectangle r1 = new ZRectangle (1, 2, 15, 20);
			
			// r2 contained to the lower-right of r1
			ZRectangle r2 = new ZRectangle (3, 4, 6, 8);
			
			//test instance intersection
			ZRectangle r3 = r2;
			r3.Intersect (r1);
			
			//smaller rectangle completely inside larger
			//Thus intersection should be smaller rectangle
			Assert.AreEqual (r2, r3);
			
			//test static intersection 
			r3 = ZRectangle.Intersect (r1, r2);
			Assert.AreEqual (r2, r3);
			
			//test union
			//Union should be the large rectangle
			r3 = ZRectangle.Union (r1, r2);
			Assert.AreEqual (r1, r3);
			
			//2. do intersect with overlapping rectangles
			r2 = new ZRectangle (r1.Right - 10, r1.Bottom - 10,
				101, 102);
				
			r3 = ZRectangle.Intersect (r1, r2);
			ZRectangle r4 = new ZRectangle (r1.Right - 10, r1.Bottom - 10,
							10, 10);
			Assert.AreEqual (r4, r3);
			
			//flip argument order
			r3 = ZRectangle.Intersect (r2, r1);
			
			ZRectangle r5 = new ZRectangle (r1.Right - 10, r1.Bottom - 10,
							10, 10);
			Assert.AreEqual (r5, r3);
			
			//3. Test nonintersecting rectangles
			r2 = new ZRectangle (100, 200, 50, 60);
			
			r3 = ZRectangle.Intersect (r1, r2);
			
			Assert.IsTrue(r3.IsEmpty);
			
			//test union
			r3 = ZRectangle.Union (r1, r2);
			// The union of disjoint rectangles spans from r1's corner to r2's far corner: (1,2)
			// with size 149 by 258.
			ZRectangle r6 = new ZRectangle (r1.TopLeft, r2.Right - r1.Left, r2.Bottom - r1.Top);
			
			Assert.AreEqual (r6, r3);
			
			//show containment of r1 and r2 in r3
			Assert.AreEqual (ZRectangle.Intersect (r3, r1), r1);
			Assert.AreEqual (ZRectangle.Intersect (r3, r2), r2);
			
			//4. Test adjacent rectangles
			
			//x adjacent
			r2 = new ZRectangle (r1.Right, r1.Top, r1.Width, r1.Height);
			
			r3 = ZRectangle.Intersect (r1, r2);
			
			Assert.IsTrue (r3.IsEmpty);
			
			//corner-adjacent
			r2 = new ZRectangle (r1.Right, r1.Bottom, r1.Width, r1.Height);
			r3 = ZRectangle.Intersect (r1, r2);
			
			Assert.IsTrue (r3.IsEmpty);
			
		}
		
		/// <summary>
		/// Make sure each alignment results in either a match along the
		/// specified axis or along the center point along that axis
		/// depending on whether the axis is specified or not
		/// </summary>
		/// <param name="a">
		/// The <see cref="ZRectangle"/> to align a rectangle inside of
		/// </param>
		/// <param name="b">
		/// The <see cref="ZRectangle"/> to align inside of a rectangle
		/// </param>
		/// <param name="alignment">
		/// The <see cref="ZAlign"/>
		/// </param>
		/// <returns>
		/// A <see cref="System.Boolean"/> representing whether the test passed or not
		/// </returns>
		private bool CheckInsideAlignment (ZRectangle a, ZRectangle b, ZAlign alignment)
		{
			bool success = true;
			
			//check bottom
			if ((alignment & ZAlign.Bottom) != 0 &&
			    a.Bottom != b.Bottom) {
				
				success = false;
			}
			
			//check top
			if ((alignment & ZAlign.Top) != 0 &&
			    a.Top != b.Top) {
				
				success = false;
			}
			
			//check left
			if ((alignment & ZAlign.Left) != 0 &&
			    a.Left != b.Left) {
				
				success = false;
			}
			
			//check right
			if ((alignment & ZAlign.Right) != 0 &&
			    a.Right != b.Right) {
				
				success = false;
			}
			
			//check center
			if ((alignment & ZAlign.Center) != 0){
				
				int ax = a.X + a.Width / 2; 
				int ay = a.Y + a.Height / 2;
				int bx = b.X + b.Width / 2;
				int by = b.Y + b.Height / 2;
				
				// Passes when either axis centre matches; both must differ to fail, because
				// alignments such as Center|Top fix only one axis.
				if (ax != bx && ay != by) {
					success = false;
				}
			}
			
			//check fill
			if ((alignment & ZAlign.Fill) != 0) {
				// Fill passes if b spans a exactly along at least one axis.
				bool intersectsWidth = (a.X == b.X && a.Width == b.Width);
				bool intersectsHeight = (a.Y == b.Y && a.Height == b.Height);
				
				if (!(intersectsWidth || intersectsHeight))
					success = false;
			}
			
			return success;
		}
		
		private bool CheckOutsideAlignment (ZRectangle a, ZRectangle b, ZAlign alignment)
		{
			bool success = true;
			
			//check bottom
			if ((alignment & ZAlign.Bottom) != 0 &&
			    a.Bottom != b.Top) {
				
				success = false;
			}
			
			//check top
			if ((alignment & ZAlign.Top) != 0 &&
			    a.Top != b.Bottom) {
				
				success = false;
			}
			
			//check left
			if ((alignment & ZAlign.Left) != 0 &&
			    a.Left != b.Right) {
				
				success = false;
			}
			
			//check right
			if ((alignment & ZAlign.Right) != 0 &&
			    a.Right != b.Left) {
				
				success = false;
			}
			
			//check center -- Should always be the same as inside
			if ((alignment & ZAlign.Center) != 0){
				
				int ax = a.X + a.Width / 2; 
				int ay = a.Y + a.Height / 2;
				int bx = b.X + b.Width / 2;
				int by = b.Y + b.Height / 2;
				
				if (ax != bx && ay != by) {
					success = false;
				}
			}
			
			//check fill
			if ((alignment & ZAlign.Fill) != 0) {
				bool intersectsWidth = (a.X == b.X && a.Width == b.Width);
				bool intersectsHeight = (a.Y == b.Y && a.Height == b.Height);
				
				if (!(intersectsWidth || intersectsHeight))
					success = false;
			}
			
			return success;
		}
		
		private string ZAlign_toString (ZAlign align)
		{
			string s = "";
			
			string[] strings = {"ZAlign.Top", "ZAlign.Bottom", 
					"ZAlign.Left", "ZAlign.Right", 
					"ZAlign.Center", "ZAlign.Fill", "ZAlign.Wrap"};
					
			// Flags are listed in the same order as their names, so strings[i] names aligns[i].
			ZAlign[] aligns = {ZAlign.Top, ZAlign.Bottom, ZAlign.Left,
					ZAlign.Right, ZAlign.Center, ZAlign.Fill, ZAlign.Wrap};
			
			for (int i = 0; i < aligns.Length; i++) {
				if ((align & aligns[i]) != 0) {
					if (s.Length > 0) s += " | ";
					s += strings[i];
				}
					
			}
			
			return s;
		}
		
		
		[Test]
		public void AlignInside ()
		{
			ZRectangle a = new ZRectangle (0, 0, 10, 10); //to align inside of
			ZRectangle b = new ZRectangle (2, 2, 4, 4);  //to be compared against a
			ZRectangle tmp = b;
			
			foreach (ZAlign align in basicAlignments) {
				
				//reset the rectangle to the original dimensions
				b = tmp;
				
				b.AlignInside (a, align);
				
				//check dimensional invariance
				Assert.AreEqual (tmp.Width, b.Width);
				Assert.AreEqual (tmp.Height, b.Height);
				
				bool success = CheckInsideAlignment (a, b, align);
				
				Assert.IsTrue(success, ZAlign_toString(align));
			}
			// b is not reset here, so each Fill alignment starts from where the previous alignment
			// left it.
			foreach (ZAlign align in basicAlignments) {
				
				//Filling
				
				b.AlignInside (a, align | ZAlign.Fill);
				
				//check dimensional invariance -- nothing should change
				Assert.AreEqual (tmp.Width, b.Width);
				Assert.AreEqual (tmp.Height, b.Height);
				
				bool success = CheckInsideAlignment (a, b, align);
				
				Assert.IsTrue(success, ZAlign_toString(align));
			}
			
			//test zero-width rectangle
			b = tmp;
			b.Width = 0;
			
			// Filling a zero-width rectangle should take a's X and width while the height stays
			// unchanged.
			b.AlignInside (a, ZAlign.Fill);
			
			//nothing should have moved
			Assert.AreEqual(a.X, b.X);
			Assert.AreEqual(a.Width, b.Width);
			Assert.AreEqual(tmp.Height, b.Height);
			
			//test zero-height rectangle
			b = tmp;
			b.Height = 0;
			
			b.AlignInside (a, ZAlign.Fill);
			
			//nothing_should have moved
			Assert.AreEqual(a.Y, b.Y);
			Assert.AreEqual(a.Height, b.Height);
			Assert.AreEqual(tmp.Width, b.Width);
		}
		
		[Test]
		public void AlignInsideOrder ()
		{
			ZRectangle a = new ZRectangle (0, 0, 10, 10); //to align inside of
			ZRectangle b = new ZRectangle (2, 2, 4, 4);  //to be compared against a
			ZRectangle tmp = b;
			
			for (int i = 0; i < basicAlignments.Length; i++) {
				for (int j = 0; j < basicAlignments.Length; j++) {
					//reset the rectangle to the original dimensions
					b = tmp;
					b.AlignInside (a, basicAlignments[i]);
					
					Assert.IsTrue(CheckInsideAlignment (a, b, basicAlignments[i]));
					
					// Running the second alignment on an already aligned rectangle should give the
					// same result as running it alone.
					b.AlignInside (a, basicAlignments[j]);
					if (!CheckInsideAlignment (a, b, basicAlignments[j])) {
						string err = string.Format("Check failed for alignment {0} followed by {1}", 
							basicAlignments[i], basicAlignments[j]);
						
						Assert.IsTrue(false, err);
					}
				}
			}
			
		}
		
		[Test]
		public void AlignOutside ()
		{
			ZRectangle a = new ZRectangle (0, 0, 10, 10); //to align inside of
			ZRectangle b = new ZRectangle (2, 2, 4, 4);  //to be compared against a
			ZRectangle tmp = b;
			
			foreach (ZAlign align in basicAlignments) {
				//reset the rectangle to the original dimensions
				b = tmp;
				
				b.AlignOutside (a, align);
				
				//check dimensional invariance
				Assert.AreEqual (tmp.Width, b.Width);
				Assert.AreEqual (tmp.Height, b.Height);
				
				bool success = CheckOutsideAlignment (a, b, align);
				
				Assert.IsTrue(success, ZAlign_toString(align));
			}
			foreach (ZAlign align in basicAlignments) {
				//Filling
				
				b.AlignOutside (a, align | ZAlign.Fill);
				
				//check dimensional invariance -- nothing should change
				Assert.AreEqual (tmp.Width, b.Width);
				Assert.AreEqual (tmp.Height, b.Height);
				
				bool success = CheckOutsideAlignment (a, b, align);
				
				Assert.IsTrue(success, ZAlign_toString(align));
			}
			
			//test zero-width rectangle
			b = tmp;
			b.Width = 0;
			
			b.AlignOutside (a, ZAlign.Fill);
			
			//nothing should have moved
			Assert.AreEqual(a.X, b.X);
			Assert.AreEqual(a.Width, b.Width);
			Assert.AreEqual(tmp.Height, b.Height);
			
			//test zero-height rectangle
			b = tmp;
			b.Height = 0;
			
			b.AlignOutside (a, ZAlign.Fill);
			
			//nothing_should have moved
			Assert.AreEqual(a.Y, b.Y);
			Assert.AreEqual(a.Height, b.Height);
			Assert.AreEqual(tmp.Width, b.Width);
		}
		
		[Test]
		public void ToString_Parse ()
		{
			//plain
			ZRectangle r1 = new ZRectangle (2, 3, 5, 7);
			
			string rs = r1.ToString ();
			
			ZRectangle r2 = ZRectangle.Parse ((ZString)rs);
			
			Assert.AreEqual (r1, r2);
		}
		
		/// <summary>
		/// Only the first Parse has to throw; later lines after it never run.
		/// </summary>
		[ExpectedException (typeof(ArgumentException))]
		[Test]
		public void ParseBad ()
		{
			string bad = "This is not a rectangle";
			
			ZRectangle r = ZRectangle.Parse ((ZString)bad);
			
			//should throw an exception

			Assert.AreEqual (r, ZRectangle.Empty);
			
			bad = "Lah, Dee, Dah, Foo";
			r = ZRectangle.Parse ((ZString)bad);
			
			Assert.AreEqual (r, ZRectangle.Empty);
		}
	}
}
