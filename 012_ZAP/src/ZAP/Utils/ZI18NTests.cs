/*
 * Unit tests for ZI18N's positional substitution, strftime-style date formatting, printf-style
 * integer formatting and fixed-point formatting. Each test feeds fixed inputs and compares the
 * exact ZString result with Equals. The actual output is passed as the assertion message, so a
 * failure shows what was produced. The expected strings record the padding, sign, grouping and
 * precision rules these formatters keep.
 */
using ZAP.Core; using ZAP.Utils; using ZAP.Tests;

namespace ZAP.Utils {
	[TestFixture] public class ZI18NTests {
		[Test] public void TestFormatPosition() {
			ZString one = new ZString("1");
			ZString two = new ZString("2");
			ZString three = new ZString("3");
			ZString four = new ZString("4");
			// The same four values are used twice per case, once through this shared array and
			// once through an array built inline at the call, and both must give the same output.
			ZString[] args = new ZString[] { one, two, three, four };

			ZString s;
			// Each %N is replaced by args[N], so "%0%1%2%3" over "1","2","3","4" concatenates to
			// "1234" with no other text.
			s = ZI18N.FormatPosition((ZString) "%0%1%2%3", args);
			Assert.IsTrue(s.Equals((ZString)"1234"), (string) s);
			s = ZI18N.FormatPosition((ZString) "%0%1%2%3", new ZString[] { one, two, three, four });
			Assert.IsTrue(s.Equals((ZString)"1234"), (string) s);
			s = ZI18N.FormatPosition((ZString) "There are %0 of %1 and %2/%3.", args);
			Assert.IsTrue(s.Equals((ZString)"There are 1 of 2 and 3/4."), (string) s);
			s = ZI18N.FormatPosition((ZString) "There are %0 of %1 and %2/%3.", new ZString[] { one, two, three, four });
			Assert.IsTrue(s.Equals((ZString)"There are 1 of 2 and 3/4."), (string) s);

			// Placeholders may appear in any order; here %2 comes first and yields "3", showing
			// substitution is by index and not by position in the pattern.
			s = ZI18N.FormatPosition((ZString) "Also %2 over %3 and %1 total %0 complete.", args);
			Assert.IsTrue(s.Equals((ZString)"Also 3 over 4 and 2 total 1 complete."), (string) s);
			s = ZI18N.FormatPosition((ZString) "Also %2 over %3 and %1 total %0 complete.", new ZString[] { one, two, three, four });
			Assert.IsTrue(s.Equals((ZString)"Also 3 over 4 and 2 total 1 complete."), (string) s);
		}
		
		[Test] public void TestFormatTime() {
			// The ZTime.Managed value is the only input for every date directive below; each
			// expected string was worked out from that one instant.
			System.DateTime dt = ZTime.Managed(1147953162);
			// Thu May 18 11:52:42 2006

			ZString s;
			// Literal text around the directives, including the trailing "!!!", passes through
			// unchanged while %A, %Y, %m, %d, %H, %M and %S are expanded in place.
			s = ZI18N.FormatDateTime((ZString) "Mira was born %A, %Y-%m-%d %H:%M:%S!!!", dt);
			Assert.IsTrue(s.Equals((ZString) "Mira was born Thursday, 2006-05-18 11:52:42!!!"), (string) s);
			s = ZI18N.FormatDateTime((ZString) "%a",    dt); Assert.IsTrue(s.Equals((ZString) "Thu"),                         (string) s);
			s = ZI18N.FormatDateTime((ZString) "%A",    dt); Assert.IsTrue(s.Equals((ZString) "Thursday"),                    (string) s);
			s = ZI18N.FormatDateTime((ZString) "%b",    dt); Assert.IsTrue(s.Equals((ZString) "May"),                         (string) s);
			s = ZI18N.FormatDateTime((ZString) "%B",    dt); Assert.IsTrue(s.Equals((ZString) "May"),                         (string) s);
			// %c gives a short numeric date followed by the time with a lowercase suffix, while %C
			// below puts the time first and then the long date form that %X also returns.
			s = ZI18N.FormatDateTime((ZString) "%c",    dt); Assert.IsTrue(s.Equals((ZString) "05/18/06 11:52:42am"),         (string) s);
			s = ZI18N.FormatDateTime((ZString) "%C",    dt); Assert.IsTrue(s.Equals((ZString) "11:52:42am Thursday May 18th, 2006"), (string) s);
			s = ZI18N.FormatDateTime((ZString) "%d",    dt); Assert.IsTrue(s.Equals((ZString) "18"),                          (string) s);
			s = ZI18N.FormatDateTime((ZString) "%e",    dt); Assert.IsTrue(s.Equals((ZString) "18"),                          (string) s);
			s = ZI18N.FormatDateTime((ZString) "%H",    dt); Assert.IsTrue(s.Equals((ZString) "11"),                          (string) s);
			s = ZI18N.FormatDateTime((ZString) "%I",    dt); Assert.IsTrue(s.Equals((ZString) "11"),                          (string) s);
			// %j is the day of the year: 31 + 28 + 31 + 30 days for January to April plus 18 gives
			// 138.
			s = ZI18N.FormatDateTime((ZString) "%j",    dt); Assert.IsTrue(s.Equals((ZString) "138"),                         (string) s);
			s = ZI18N.FormatDateTime((ZString) "%m",    dt); Assert.IsTrue(s.Equals((ZString) "05"),                          (string) s);
			s = ZI18N.FormatDateTime((ZString) "%M",    dt); Assert.IsTrue(s.Equals((ZString) "52"),                          (string) s);
			// %O adds an ordinal suffix to the day of month, so 18 becomes "18th".
			s = ZI18N.FormatDateTime((ZString) "%O",    dt); Assert.IsTrue(s.Equals((ZString) "18th"),                        (string) s);
			s = ZI18N.FormatDateTime((ZString) "%p",    dt); Assert.IsTrue(s.Equals((ZString) "am"),                          (string) s);
			s = ZI18N.FormatDateTime((ZString) "%S",    dt); Assert.IsTrue(s.Equals((ZString) "42"),                          (string) s);
			// %u and %w both give 4 for a Thursday; the two only differ on a Sunday, which this
			// instant does not cover.
			s = ZI18N.FormatDateTime((ZString) "%u",    dt); Assert.IsTrue(s.Equals((ZString) "4"),                           (string) s);
			s = ZI18N.FormatDateTime((ZString) "%w",    dt); Assert.IsTrue(s.Equals((ZString) "4"),                           (string) s);
			s = ZI18N.FormatDateTime((ZString) "%x",    dt); Assert.IsTrue(s.Equals((ZString) "05/18/06"),                    (string) s);
			s = ZI18N.FormatDateTime((ZString) "%X",    dt); Assert.IsTrue(s.Equals((ZString) "Thursday May 18th, 2006"),     (string) s);
			s = ZI18N.FormatDateTime((ZString) "%y",    dt); Assert.IsTrue(s.Equals((ZString) "06"),                          (string) s);
			s = ZI18N.FormatDateTime((ZString) "%Y",    dt); Assert.IsTrue(s.Equals((ZString) "2006"),                        (string) s);
			// "%%" is the escape for a literal percent sign.
			s = ZI18N.FormatDateTime((ZString) "%%",    dt); Assert.IsTrue(s.Equals((ZString) "%"),                           (string) s);
		}

		[Test] public void TestFormatLong() {
			// The positive value has eight digits, so any width of ten adds exactly two pad
			// characters.
			long n = 76543210;

			ZString s;
			s = ZI18N.FormatLong((ZString) "%d",     n); Assert.IsTrue(s.Equals((ZString) "76543210"),         (string) s);
			// A plain width pads with spaces on the left; a leading minus in %-10d moves the
			// padding to the right.
			s = ZI18N.FormatLong((ZString) "%10d",   n); Assert.IsTrue(s.Equals((ZString) "  76543210"),       (string) s);
			s = ZI18N.FormatLong((ZString) "%-10d",  n); Assert.IsTrue(s.Equals((ZString) "76543210  "),       (string) s);
			// A leading zero pads with zeros instead of spaces.
			s = ZI18N.FormatLong((ZString) "%010d",  n); Assert.IsTrue(s.Equals((ZString) "0076543210"),       (string) s);
			// A width smaller than the number's length never truncates; the full value is kept.
			s = ZI18N.FormatLong((ZString) "%02d",   n); Assert.IsTrue(s.Equals((ZString) "76543210"),         (string) s);
			// A plus flag forces a sign on a positive value, and a space flag puts a space where
			// the sign would go.
			s = ZI18N.FormatLong((ZString) "%+d",    n); Assert.IsTrue(s.Equals((ZString) "+76543210"),        (string) s);
			s = ZI18N.FormatLong((ZString) "% d",    n); Assert.IsTrue(s.Equals((ZString) " 76543210"),        (string) s);
			s = ZI18N.FormatLong((ZString) "%,d",    n); Assert.IsTrue(s.Equals((ZString) "76,543,210"),       (string) s);
			// With grouping, the zero-padded width counts digits only: 76543210 is padded to the
			// ten digits "0076543210" before commas are inserted, giving thirteen characters.
			s = ZI18N.FormatLong((ZString) "%,010d", n); Assert.IsTrue(s.Equals((ZString) "0,076,543,210"),    (string) s);
		}

		[Test] public void TestFormatLongNegative() {
			// Six digits plus a minus sign, used to check how the sign interacts with each flag.
			long n = -789012;

			ZString s;
			s = ZI18N.FormatLong((ZString) "%d",     n); Assert.IsTrue(s.Equals((ZString) "-789012"),          (string) s);
			// With space padding the sign counts toward the width: "-789012" is seven characters,
			// so three spaces reach ten.
			s = ZI18N.FormatLong((ZString) "%10d",   n); Assert.IsTrue(s.Equals((ZString) "   -789012"),       (string) s);
			s = ZI18N.FormatLong((ZString) "%-10d",  n); Assert.IsTrue(s.Equals((ZString) "-789012   "),       (string) s);
			// With zero padding the sign is not counted: ten digits "0000789012" follow the minus,
			// eleven characters in all.
			s = ZI18N.FormatLong((ZString) "%010d",  n); Assert.IsTrue(s.Equals((ZString) "-0000789012"),      (string) s);
			s = ZI18N.FormatLong((ZString) "%02d",   n); Assert.IsTrue(s.Equals((ZString) "-789012"),          (string) s);
			// The plus and space flags have no effect on a negative value; the minus sign is
			// always used.
			s = ZI18N.FormatLong((ZString) "%+d",    n); Assert.IsTrue(s.Equals((ZString) "-789012"),          (string) s);
			s = ZI18N.FormatLong((ZString) "% d",    n); Assert.IsTrue(s.Equals((ZString) "-789012"),          (string) s);
			s = ZI18N.FormatLong((ZString) "%,d",    n); Assert.IsTrue(s.Equals((ZString) "-789,012"),         (string) s);
			// Grouping also applies to the zero-padded digits, and the sign stays before the first
			// group.
			s = ZI18N.FormatLong((ZString) "%,010d", n); Assert.IsTrue(s.Equals((ZString) "-0,000,789,012"),   (string) s);
		}
		
		[Test] public void TestFormatLongThousands() {
			ZString format = (ZString) "%,d";
			long n;
			ZString s;

			// Values under 1000 get no separator, and a comma is inserted every three digits from
			// the right above that, e.g. 1234567 becomes "1,234,567".
			n = 0; s = ZI18N.FormatLong(format, n); Assert.IsTrue(s.Equals((ZString) "0"),              (string) s);
			n = 1; s = ZI18N.FormatLong(format, n); Assert.IsTrue(s.Equals((ZString) "1"),              (string) s);
			n = 12; s = ZI18N.FormatLong(format, n); Assert.IsTrue(s.Equals((ZString) "12"),            (string) s);
			n = 123; s = ZI18N.FormatLong(format, n); Assert.IsTrue(s.Equals((ZString) "123"),          (string) s);
			n = 1234; s = ZI18N.FormatLong(format, n); Assert.IsTrue(s.Equals((ZString) "1,234"),       (string) s);
			n = 12345; s = ZI18N.FormatLong(format, n); Assert.IsTrue(s.Equals((ZString) "12,345"),     (string) s);
			n = 123456; s = ZI18N.FormatLong(format, n); Assert.IsTrue(s.Equals((ZString) "123,456"),   (string) s);
			n = 1234567; s = ZI18N.FormatLong(format, n); Assert.IsTrue(s.Equals((ZString) "1,234,567"),(string) s);
			n = 12345678; s = ZI18N.FormatLong(format, n); Assert.IsTrue(s.Equals((ZString) "12,345,678"),(string) s);
			n = 123456789; s = ZI18N.FormatLong(format, n); Assert.IsTrue(s.Equals((ZString) "123,456,789"),(string) s);
			n = 1234567890; s = ZI18N.FormatLong(format, n); Assert.IsTrue(s.Equals((ZString) "1,234,567,890"),(string) s);

			// Negative values group the same way with the minus outside the groups, so -1234 gives
			// "-1,234" and never "-,1234".
			n = -1; s = ZI18N.FormatLong(format, n); Assert.IsTrue(s.Equals((ZString) "-1"),              (string) s);
			n = -12; s = ZI18N.FormatLong(format, n); Assert.IsTrue(s.Equals((ZString) "-12"),            (string) s);
			n = -123; s = ZI18N.FormatLong(format, n); Assert.IsTrue(s.Equals((ZString) "-123"),          (string) s);
			n = -1234; s = ZI18N.FormatLong(format, n); Assert.IsTrue(s.Equals((ZString) "-1,234"),       (string) s);
			n = -12345; s = ZI18N.FormatLong(format, n); Assert.IsTrue(s.Equals((ZString) "-12,345"),     (string) s);
			n = -123456; s = ZI18N.FormatLong(format, n); Assert.IsTrue(s.Equals((ZString) "-123,456"),   (string) s);
			n = -1234567; s = ZI18N.FormatLong(format, n); Assert.IsTrue(s.Equals((ZString) "-1,234,567"),(string) s);
			n = -12345678; s = ZI18N.FormatLong(format, n); Assert.IsTrue(s.Equals((ZString) "-12,345,678"),(string) s);
			n = -123456789; s = ZI18N.FormatLong(format, n); Assert.IsTrue(s.Equals((ZString) "-123,456,789"),(string) s);
			n = -1234567890; s = ZI18N.FormatLong(format, n); Assert.IsTrue(s.Equals((ZString) "-1,234,567,890"),(string) s);
		}

		[Test] public void TestFormatFixed() {
            // The expected strings show this value printing as "123456" with no fractional digits
            // under plain %f.
            ZFixed n = new ZFixed(123456);

			ZString s;
			// Without a precision, %f takes the same width, justification, zero, sign and grouping
			// flags as %d with matching results.
			s = ZI18N.FormatZFixed((ZString) "%f",     n); Assert.IsTrue(s.Equals((ZString) "123456"),         (string) s);
			s = ZI18N.FormatZFixed((ZString) "%10f",   n); Assert.IsTrue(s.Equals((ZString) "    123456"),     (string) s);
			s = ZI18N.FormatZFixed((ZString) "%-10f",  n); Assert.IsTrue(s.Equals((ZString) "123456    "),     (string) s);
			s = ZI18N.FormatZFixed((ZString) "%010f",  n); Assert.IsTrue(s.Equals((ZString) "0000123456"),     (string) s);
			s = ZI18N.FormatZFixed((ZString) "%02f",   n); Assert.IsTrue(s.Equals((ZString) "123456"),         (string) s);
			s = ZI18N.FormatZFixed((ZString) "%+f",    n); Assert.IsTrue(s.Equals((ZString) "+123456"),        (string) s);
			s = ZI18N.FormatZFixed((ZString) "% f",    n); Assert.IsTrue(s.Equals((ZString) " 123456"),        (string) s);
			s = ZI18N.FormatZFixed((ZString) "%,f",    n); Assert.IsTrue(s.Equals((ZString) "123,456"),        (string) s);
			s = ZI18N.FormatZFixed((ZString) "%,010f", n); Assert.IsTrue(s.Equals((ZString) "0,000,123,456"),  (string) s);

			// A precision written without a leading zero (".2") adds no fractional digits here,
			// whereas ".02" below appends two zeros.
			s = ZI18N.FormatZFixed((ZString) "%.2f",   n); Assert.IsTrue(s.Equals((ZString) "123456"),         (string) s);
			s = ZI18N.FormatZFixed((ZString) "%.02f",  n); Assert.IsTrue(s.Equals((ZString) "123456.00"),      (string) s);
			s = ZI18N.FormatZFixed((ZString) "%10.2f",   n); Assert.IsTrue(s.Equals((ZString) "    123456"),     (string) s);
			s = ZI18N.FormatZFixed((ZString) "%-10.2f",  n); Assert.IsTrue(s.Equals((ZString) "123456    "),     (string) s);
			// The zero-padded width counts the point and the fractional digits: "123456.00" is
			// nine characters, so one zero is added to reach ten.
			s = ZI18N.FormatZFixed((ZString) "%010.02f", n); Assert.IsTrue(s.Equals((ZString) "0123456.00"),     (string) s);
			s = ZI18N.FormatZFixed((ZString) "%02.02f",  n); Assert.IsTrue(s.Equals((ZString) "123456.00"),      (string) s);
			s = ZI18N.FormatZFixed((ZString) "%+.02f",   n); Assert.IsTrue(s.Equals((ZString) "+123456.00"),     (string) s);
			s = ZI18N.FormatZFixed((ZString) "% .02f",   n); Assert.IsTrue(s.Equals((ZString) " 123456.00"),     (string) s);
			// Grouping applies only to the integer part; the four fractional zeros after the point
			// stay ungrouped.
			s = ZI18N.FormatZFixed((ZString) "%,.04f",   n); Assert.IsTrue(s.Equals((ZString) "123,456.0000"),   (string) s);
			// Width 11 is met by the seven digits "0123456" plus ".000"; the two commas are not
			// counted, giving "0,123,456.000".
			s = ZI18N.FormatZFixed((ZString) "%,011.03f",n); Assert.IsTrue(s.Equals((ZString) "0,123,456.000"),  (string) s);
		}
	}
}
