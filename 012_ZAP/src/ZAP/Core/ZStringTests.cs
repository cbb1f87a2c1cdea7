/*
 * Unit tests for ZString's public behaviour: construction, implicit conversion from string,
 * formatting, length, equality, prefix and suffix checks, character search, substrings, number and
 * boolean parsing, concatenation, non-ASCII round-tripping, URL encoding and trimming. Each test
 * builds its own values and asserts on the results. The tests share no state, so they can run in
 * any order.
 */
using System;
using ZAP.Core;
using ZAP.Tests;

namespace ZAP.Core
{
	[TestFixture]
	public class ZStringTests
	{
		[Test]
		public void StringCreate()
		{
			ZString empty = ZStrings.Empty;
			Assert.IsNotNull(empty);
			ZString abc   = new ZString("abc");
			Assert.IsNotNull(abc);
		}

		[Test]
		public void StringFormat()
		{
			ZString foo = ZString.Format("abc{0}def", "XXX");
			// The test depends on == comparing contents, because foo and bar are built separately
			// from different inputs.
			ZString bar = "abcXXXdef";
			Assert.IsTrue(foo == bar);
		}

		[Test]
		public void StringLength()
		{
			ZString empty = ZStrings.Empty;
			Assert.IsTrue(empty.Length == 0);
			ZString abc   = new ZString("abc");
			Assert.IsTrue(abc.Length == 3);
		}

		[Test]
		public void StringCompare()
		{
			ZString empty = ZStrings.Empty;
			ZString abc   = new ZString("abc");
			Assert.IsFalse(abc == empty);

			ZString foo   = new ZString("cde");
			Assert.IsTrue(abc != foo);
			Assert.IsFalse(abc == foo);

			ZString cde   = new ZString("cde");
			Assert.IsTrue(foo == cde);
		}

		[Test]
		public void StringLots()
		{
			for (int i = 0; i < 1000; ++i)
			{
				// The results are thrown away. The loop only checks that formatting a thousand
				// distinct strings completes without throwing.
				ZString.Format("this is a unique string {0}", i);
			}
		}

		[Test]
		public void StringFix()
		{
			ZString str = new ZString("abcdef");
			ZString pre = new ZString("abc");
			ZString post = new ZString("def");

			// A string counts as both its own prefix and its own suffix.
			Assert.IsTrue(str.StartsWith(str));
			Assert.IsTrue(str.EndsWith(str));

			Assert.IsTrue(str.StartsWith(pre));
			Assert.IsTrue(str.EndsWith(post));

			Assert.IsFalse(str.StartsWith(post));
			// A shorter string cannot end with a longer one: pre has 3 characters and str has 6.
			Assert.IsFalse(pre.EndsWith(str));
			Assert.IsFalse(post.StartsWith(str));
		}

		[Test]
		public void StringIndex()
		{
			ZString str = new ZString("abcdefabcdef");

			Assert.IsTrue(str.IndexOf('a') == 0);
			Assert.IsTrue(str.IndexOf('b') == 1);
			Assert.IsTrue(str.IndexOf('f') == 5);
			Assert.IsTrue(str.IndexOf('g') < 0);

			// LastIndexOf still counts from the start of the string, so the second 'a' in
			// "abcdefabcdef" is at 6, not 0.
			Assert.IsTrue(str.LastIndexOf('a') == 6);
			Assert.IsTrue(str.LastIndexOf('b') == 7);
			Assert.IsTrue(str.LastIndexOf('f') == 11);
			Assert.IsTrue(str.LastIndexOf('g') < 0);

			ZString str2 = new ZString("blah,blah,blah");

			Assert.IsTrue(str2.IndexOf(',') == 4);
			Assert.IsTrue(str2.LastIndexOf(',') == 9);
		}

		[Test]
		public void SubString()
		{
			ZString str = new ZString("abcdefabcdef");

			// The second argument is an end index, not a length. (0, 3) gives 3 characters here
			// only because the start is 0.
			ZString foo = str.Substring(0, 3);
			Assert.IsTrue(foo.Length == 3);
			Assert.IsTrue(foo.Equals(new ZString("abc")));

			ZString bar = str.Substring(2, 5);  // inclusive of 'c', 'd', 'e', exclusive of end index, exclusive of 'f'
			Assert.IsTrue(bar.Length == 3);
			Assert.IsTrue(bar.Equals(new ZString("cde")));

			// With one argument the substring runs to the end: 12 - 9 = 3 characters, "def".
			ZString baz = str.Substring(9);
			Assert.IsTrue(baz.Length == 3);
			Assert.IsTrue(baz.Equals(new ZString("def")));
		}

		[Test]
		public void ParseNumbers()
		{
			// A "0x" prefix selects hexadecimal. 0xABCD = 10*4096 + 11*256 + 12*16 + 13 = 43981.
			ZString foo = new ZString("0xFF");
			byte b1 = foo.ParseByte();
			Assert.IsTrue(b1 == 255);

			ZString baz = new ZString("0xFFFF");
			int ibaz = baz.ParseInt();
			Assert.IsTrue(ibaz == 65535);

			baz = new ZString("0xABCD");
			ibaz = baz.ParseInt();
			Assert.IsTrue(ibaz == 43981);

			baz = new ZString("123");
			ibaz = baz.ParseInt();
			Assert.IsTrue(ibaz == 123);

			baz = new ZString("-123");
			ibaz = baz.ParseInt();
			Assert.IsTrue(ibaz == -123);

			// This value is larger than the int range, which is why ParseLong is used.
			ZString fancybar = new ZString("123456789123456789");
			long lfancybar = fancybar.ParseLong();
			Assert.IsTrue(lfancybar == 123456789123456789);
			
			ZString one = new ZString("true");
			ZString zero = new ZString("false");

			bool bone = one.ParseBoolean();
			Assert.IsTrue(bone);
			bone = zero.ParseBoolean();
			Assert.IsFalse(bone);
		}

		[Test]
        public void Concat()
        {
            ZString a = new ZString("a");
            ZString b = new ZString("b");

            ZString c = a + b;
            Assert.IsTrue(c == new ZString("ab"));

            ZString d = new ZString("c");
            // The + operators chain left to right as (a + b) + d, so each intermediate result must
            // itself be a ZString.
            ZString e = a + b + d;
            Assert.IsTrue(e == new ZString("abc"));
        }
        
        [Test]
        public void Unicode()
        {
            // Most of these values set a single bit from 0x0001 up to 0x8000, and 0xFFFF sets all
            // of them, so every bit of a 16-bit char passes through the conversion.
            char[] unicodeChars = {'\u0001', '\u0002', '\u0004', '\u0008', '\u0010', ' ', '@', '\u0080', '\u0100',
                    '\u0200', '\u0400', '\u0800', '\u1000', '\u2000', '\u4000', '\u8000', '\u1234', '\u2222',
                    '\u4321', '\u4444', '\uFFFF'};

            int i;
            
            string unicodeString = new string(unicodeChars);
            ZString zUnicodeString = unicodeString;
            
            // Only the first 16 of the 21 characters are compared through the indexer.
            for (i = 0; i < 16; i++)
            {
                int foo = zUnicodeString[i];
                Assert.IsTrue(foo == unicodeChars[i]);
            }
            
            // The explicit cast back to string, compared as a whole, covers all 21 characters.
            string echo = (string)zUnicodeString;
            Assert.IsTrue(unicodeString == echo);
        }

		[Test]
		public void UrlEncoding()
		{
			// Only the round trip is checked, not the encoded text. Decode must undo Encode for
			// punctuation, '%', '+', spaces and control characters.
			ZString pre = new ZString("!@AS)D(A()(Q)($)#@$%");
			ZString post = pre.UrlEncode();
			ZString echo = post.UrlDecode();
			Assert.IsTrue(pre == echo);

			pre = new ZString("a + b %%% asdasd\n\r");
			post = pre.UrlEncode();
			echo = post.UrlDecode();
			Assert.IsTrue(pre == echo);
		}

        [Test]
        public void Trim()
        {
            ZString normal = "foo";
            ZString trimmed;
            
            Assert.AreEqual(normal, normal.Trim());
            
            trimmed = " foo";
            Assert.AreEqual(normal, trimmed.Trim());
            
            trimmed = "foo ";
            Assert.AreEqual(normal, trimmed.Trim());
            
            trimmed = "         foo          ";
            Assert.AreEqual(normal, trimmed.Trim());
            
            ZString unicode = (ZString)"Beyonc\u00e9";
            Assert.AreEqual(unicode, unicode.Trim());
            
            ZString trimmedUnicode = (ZString)"Beyonc\u00e9 ";
            Assert.AreEqual(unicode, trimmedUnicode.Trim());
            
            trimmedUnicode = (ZString)" Beyonc\u00e9 ";
            Assert.AreEqual(unicode, trimmedUnicode.Trim());
        }
	}
}
