/*
 * Checks that ZColor values agree with the named colors from ZColors.Parse, whether they are built
 * from a name, a packed uint, hex text or separate bytes. The expected packing is 0xAARRGGBB, and
 * ColorPieces checks that Alpha, Red, Green and Blue read each byte back out of it. BadValues
 * covers names that ZColors.Parse may reject by throwing ArgumentException.
 */
using System;

using ZAP.Core;
using ZAP.Graphics;
using ZAP.Tests;

namespace ZAP.Graphics {
	[TestFixture]
	public class ZColorTests
	{
		
		[Test]
		public void BasicConstruction ()
		{
			// Each construction route below must produce the same packed value as the parsed name
			// it is later compared with.
			ZColor d1 = ZColors.Parse("Blue");
			ZColor d2 = new ZColor(0xff00ff00);
			// The hex text is expected to give the same value as the uint 0xFFFF0000, which the
			// test matches with Red.
			ZColor d3 = new ZColor(new ZString("0xFFFF0000"));
			// Matching this with Purple (0xFFFF00FF) fixes the argument order as alpha, red,
			// green, blue: 255, 255, 0, 255 gives A=FF, R=FF, G=00, B=FF, whereas red, green,
			// blue, alpha would give yellow.
			ZColor d4 = new ZColor ((byte)255, (byte)255, 0, 255);
			
			Assert.IsTrue (d1 == 0xFF0000FF, "Blue is not equal to blue");
			Assert.AreEqual ((uint)d2, (uint)ZColors.Parse ("Green"), "Color should be green");
			Assert.AreEqual ((uint)d3, (uint)ZColors.Parse ("Red"), "Color should be red");
			Assert.AreEqual ((uint)d4, (uint)ZColors.Parse ("Purple"));
			
		}
		
		[Test]
		public void BasicColors ()
		{
			ZColor c1 = ZColors.Parse ("Black");
			ZColor c2 = ZColors.Parse ("White");
			ZColor c3 = ZColors.Parse ("Orange");
			ZColor c4 = ZColors.Parse ("Red");
			ZColor c5 = ZColors.Parse ("Blue");
			ZColor c6 = ZColors.Parse ("Green");
			ZColor c7 = ZColors.Parse ("Purple");
			ZColor c8 = ZColors.Parse ("Yellow");

			// Every expected value has FF as its top byte, so every named color here is fully
			// opaque.
			Assert.AreEqual ((uint)c1, 0xff000000, "Color should be Black");
			Assert.AreEqual ((uint)c2, 0xffffffff, "Color should be White");
			Assert.AreEqual ((uint)c3, 0xfff0840e, "Color should be Orange");
			Assert.AreEqual ((uint)c4, 0xffff0000, "Color should be Red");
			Assert.AreEqual ((uint)c5, 0xff0000ff, "Color should be Blue");
			Assert.AreEqual ((uint)c6, 0xff00ff00, "Color should be Green");
			Assert.AreEqual ((uint)c7, 0xffff00ff, "Color should be Purple");
			Assert.AreEqual ((uint)c8, 0xffffff00, "Color should be Yellow");
		}
		
		[Test]
		public void ColorPieces()
		{
			ZColor c1 = ZColors.Parse ("Black");
			ZColor c2 = ZColors.Parse ("White");
			ZColor c3 = ZColors.Parse ("Orange");
			ZColor c4 = ZColors.Parse ("Red");
			ZColor c5 = ZColors.Parse ("Blue");
			ZColor c6 = ZColors.Parse ("Green");
			ZColor c7 = ZColors.Parse ("Purple");
			ZColor c8 = ZColors.Parse ("Yellow");
			ZColor c9 = ZColors.Parse ("Grey");

			// These bytes mirror the packed values in BasicColors; for example, orange 0xfff0840e
			// splits into alpha FF, red F0, green 84 and blue 0E.
			Assert.AreEqual (c1.Alpha, (byte)255,   "Alpha should be opaque in black");
			Assert.AreEqual (c1.Red,   (byte)0,     "No red in black");
			Assert.AreEqual (c1.Green, (byte)0,     "No green in black");
			Assert.AreEqual (c1.Blue,  (byte)0,     "No blue in black");
			
			Assert.AreEqual (c2.Alpha, (byte)255,   "Alpha should be opaque in white");
			Assert.AreEqual (c2.Red,   (byte)255,   "Full red in white");
			Assert.AreEqual (c2.Green, (byte)255,   "Full green in white");
			Assert.AreEqual (c2.Blue,  (byte)255,   "Full blue in white");
			
			Assert.AreEqual (c3.Alpha, (byte)255,   "Alpha should be opaque in orange");
			Assert.AreEqual (c3.Red,   (byte)0xf0,  "Some red in orange");
			Assert.AreEqual (c3.Green, (byte)0x84,  "Some green in orange");
			Assert.AreEqual (c3.Blue,  (byte)0x0e,  "Some blue in orange");
			
			Assert.AreEqual (c4.Alpha, (byte)255,   "Alpha should be opaque in red");
			Assert.AreEqual (c4.Red,   (byte)255,   "Full red in red");
			Assert.AreEqual (c4.Green, (byte)0,     "No green in red");
			Assert.AreEqual (c4.Blue,  (byte)0,     "No blue in red");
			
			Assert.AreEqual (c5.Alpha, (byte)255,   "Alpha should be opaque in blue");
			Assert.AreEqual (c5.Red,   (byte)0,     "No red in blue");
			Assert.AreEqual (c5.Green, (byte)0,     "No green in blue");
			Assert.AreEqual (c5.Blue,  (byte)255,   "Full blue in blue");
			
			Assert.AreEqual (c6.Alpha, (byte)255,   "Alpha should be opaque in green");
			Assert.AreEqual (c6.Red,   (byte)0,     "No red in green");
			Assert.AreEqual (c6.Green, (byte)255,   "Full green in green");
			Assert.AreEqual (c6.Blue,  (byte)0,     "No blue in green");
			
			Assert.AreEqual (c7.Alpha, (byte)255,   "Alpha should be opaque in purple");
			Assert.AreEqual (c7.Red,   (byte)255,   "Full red in purple");
			Assert.AreEqual (c7.Green, (byte)0,     "No green in purple");
			Assert.AreEqual (c7.Blue,  (byte)255,   "Full blue in purple");
			
			Assert.AreEqual (c8.Alpha, (byte)255,   "Alpha should be opaque in yellow");
			Assert.AreEqual (c8.Red,   (byte)255,   "Full red in yellow");
			Assert.AreEqual (c8.Green, (byte)255,   "Full green in yellow");
			Assert.AreEqual (c8.Blue,  (byte)0,     "No blue in yellow");
			
			Assert.AreEqual (c9.Alpha, (byte)255,   "Alpha should be opaque in black");
			Assert.AreEqual (c9.Red,   (byte)128,   "Some red in black");
			Assert.AreEqual (c9.Green, (byte)128,   "Some green in black");
			Assert.AreEqual (c9.Blue,  (byte)128,   "Some blue in black");
		}
		
		[Test]
		public void BadValues ()
		{
			ZColor d1;
			d1 = ZColors.Parse ("Red");
			// d1 is set to Red first, so if Parse throws, the value left behind is known and is
			// not black.
			try {
				d1 = ZColors.Parse ("xFF00FF00");
			} catch (ArgumentException) {
			}
			// This passes when Parse threw and d1 stayed Red, or when Parse returned anything
			// other than black; only a silent fallback to black fails.
			Assert.IsFalse (d1 == ZColors.Parse ("Black"), "Mistakenly spelled colors should not turn black");
			d1 = ZColors.Parse ("Red");
			try {
				// Lower-case input is held to the same rule: Parse may reject it or match it, but
				// the result must not be black.
				d1 = ZColors.Parse ("red");
			} catch (ArgumentException) {
			}
			
			Assert.IsFalse (d1 == ZColors.Parse ("Black"), "Mistakenly spelled colors should not turn black");
		}
		
	}
}
