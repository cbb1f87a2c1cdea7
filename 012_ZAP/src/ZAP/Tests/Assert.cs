/*
 * Static checks for test methods: each one returns quietly when its condition holds and otherwise
 * throws AssertionException. The message names the check and its argument or arguments, and adds "
 * : message" only when a caller message is given. The overloads without a message forward null, so
 * that suffix is left off.
 */
using System;

namespace ZAP.Tests
{
  public class Assert
  {

    public Assert() {
    }

    public static void Fail(string message)
    {
      // Throws every time it is called. ZTestMethod's RunThisTest and HandleException record any
      // AssertionException as AssertionFailed, not as an unexpected exception.
      throw new AssertionException("Assert.Fail(\"{0}\")", message);
    }

    public static void AreEqual(object obj1, object obj2)
    {
      AreEqual(obj1, obj2, null);
    }

    public static void AreEqual(object obj1, object obj2, string message)
    {
      // object.Equals treats two nulls as equal and a single null as unequal; otherwise it calls
      // obj1.Equals(obj2). So AreEqual(null, null) passes, and AreEqual(null, 0) throws.
      if ( ! object.Equals(obj1, obj2) )
	{
	  throw new AssertionException(FormatMessageTwoArgs("Assert.AreEqual", obj1, obj2, message));
	}
    }

    public static void AreNotEqual(object obj1, object obj2)
    {
      AreNotEqual(obj1, obj2, null);
    }

    public static void AreNotEqual(object obj1, object obj2, string message)
    {
      if ( object.Equals(obj1, obj2) )
	{
	  throw new AssertionException(FormatMessageTwoArgs("Assert.AreNotEqual", obj1, obj2, message));
	}
    }

    public static void IsNull(object obj1)
    {
      IsNull(obj1, null);
    }

    public static void IsNull(object obj1, string message)
    {
      if ( obj1 != null )
	{
	  throw new AssertionException(FormatMessageOneArg("Assert.IsNull", obj1, message));
	}
    }

    public static void IsNotNull(object obj1)
    {
      IsNotNull(obj1, null);
    }

    public static void IsNotNull(object obj1, string message)
    {
      if ( obj1 == null )
	{
	  throw new AssertionException(FormatMessageOneArg("Assert.IsNotNull", obj1, message));
	}
    }

    public static void IsTrue(bool cond)
    {
      IsTrue(cond, null);
    }

    public static void IsTrue(bool cond, string message)
    {
      if ( !cond )
	{
	  throw new AssertionException(FormatMessageOneArg("Assert.IsTrue", cond, message));
	}
    }

    public static void IsFalse(bool cond)
    {
      IsFalse(cond, null);
    }

    public static void IsFalse(bool cond, string message)
    {
      if ( cond )
	{
	  throw new AssertionException(FormatMessageOneArg("Assert.IsFalse", cond, message));
	}
    }

    protected static string FormatMessageTwoArgs(string assertName,
						 object obj1,
						 object obj2,
						 string message)
    {
      // Worked example: AreEqual(1, 2, "sum") gives "Assert.AreEqual(1, 2) : sum", and with a null
      // message it gives "Assert.AreEqual(1, 2)".
      if ( message != null )
	return string.Format("{0}({1}, {2}) : {3}", assertName, obj1, obj2, message);
      return string.Format("{0}({1}, {2})", assertName, obj1, obj2);
    }

    protected static string FormatMessageOneArg(string assertName,
						object obj1,
						string message)
    {
      // Worked example: IsTrue(false, "ready") gives "Assert.IsTrue(False) : ready", since bool
      // formats as False.
      if ( message != null )
	return string.Format("{0}({1}) : {2}", assertName, obj1, message);
      return string.Format("{0}({1})", assertName, obj1);
    }

  }
}
