/*
 * Tests ZFixed arithmetic, using two-argument construction as a fraction (3, 4 gives "0.75") and
 * checking each result through ToString or the equality operators. The tests cover construction,
 * mixing ZFixed with int operands in + - * /, and equality between values.
 */
namespace ZAP.Core
{
    [ZAP.Tests.TestFixture] public class ZFixedTests
    {
        [ZAP.Tests.Test] public void BasicConstruction()
        {
            ZFixed fixed1 = new ZFixed(1);
            ZAP.Tests.Assert.IsTrue(fixed1 == 1);

            ZFixed fixed2 = new ZFixed(3, 4);
            ZAP.Tests.Assert.IsTrue(fixed2.ToString() == "0.75");

            ZFixed fixed3 = new ZFixed(-3, 4);
            ZAP.Tests.Assert.IsTrue(fixed3.ToString() == "-0.75");

            // A negative numerator with a denominator that does not divide it evenly: -90 / 8 =
            // -11.25.
            ZFixed fixed4 = new ZFixed(-90, 8);
            ZAP.Tests.Assert.IsTrue(fixed4.ToString() == "-11.25");
        }

        [ZAP.Tests.Test] public void AdditionSubtraction()
        {
            ZFixed fixed1 = new ZFixed(1, 2);
            ZAP.Tests.Assert.IsTrue(fixed1.ToString() == "0.5");

            ZFixed fixed2 = fixed1 + 3;
            ZAP.Tests.Assert.IsTrue(fixed2.ToString() == "3.5");

            ZFixed fixed3 = fixed2 + 1;
            ZAP.Tests.Assert.IsTrue(fixed3.ToString() == "4.5");

            ZFixed fixed4 = fixed3 - 3;
            ZAP.Tests.Assert.IsTrue(fixed4.ToString() == "1.5");

            ZFixed fixed5 = new ZFixed(1, 4);
            ZFixed fixed6 = fixed4 + fixed5;
            ZAP.Tests.Assert.IsTrue(fixed6.ToString() == "1.75");

            // Subtracting the larger value from the smaller gives a negative result: 0.25 - 1.5 =
            // -1.25.
            ZFixed fixed7 = fixed5 - fixed4;
            ZAP.Tests.Assert.IsTrue(fixed7.ToString() == "-1.25");
        }

        [ZAP.Tests.Test] public void MultiplyDivide()
        {
            ZFixed fixed1 = new ZFixed(1, 4);
            ZAP.Tests.Assert.IsTrue(fixed1.ToString() == "0.25");
            ZFixed fixed2 = fixed1 * 2;
            ZAP.Tests.Assert.IsTrue(fixed2.ToString() == "0.5");
            // Dividing by an int: 0.25 / 2 = 0.125.
            fixed2 = fixed1 / 2;
            ZAP.Tests.Assert.IsTrue(fixed2.ToString() == "0.125");

            ZFixed fixed3 = new ZFixed(1, 2);
            fixed2 = fixed1 * fixed3;
            ZAP.Tests.Assert.IsTrue(fixed2.ToString() == "0.125");
            // Dividing by a fraction: 0.25 / 0.5 = 0.5.
            fixed2 = fixed1 / fixed3;
            ZAP.Tests.Assert.IsTrue(fixed2.ToString() == "0.5");
        }

        [ZAP.Tests.Test] public void Comparision()
        {
            ZFixed fixed1 = new ZFixed(1, 4);
            ZFixed fixed2 = new ZFixed(2, 8);
            ZFixed fixed3 = new ZFixed(1, 8);
            // 1/4 and 2/8 compare equal, so == compares the values and not the numerator and
            // denominator that were passed in.
            ZAP.Tests.Assert.IsTrue(fixed1 == fixed2);
            ZAP.Tests.Assert.IsFalse(fixed1 == fixed3);
            ZAP.Tests.Assert.IsTrue(fixed1 != fixed3);
            ZAP.Tests.Assert.IsFalse(fixed1 != fixed2);
        }
    }
}
