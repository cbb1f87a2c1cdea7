/*
 * Why a test failed; the zero default, Passed, names no failure reason.
 */
namespace ZAP.Tests
{
	public enum ZTestFailedReason
	{
		Passed,
		AssertionFailed,
		ThrewException,
		ThrewWrongException,
		DidNotThrowExpectedException,
		ChildrenFailed,
		EventFailure,
		EventThrewException,
		TearDownFailed,
		TimedOut,
		EventRunnerCrashed
	}
}
