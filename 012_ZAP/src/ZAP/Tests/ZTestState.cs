/*
 * Overall test result states; NotRun is the zero default value.
 */
namespace ZAP.Tests
{
	public enum ZTestState
	{
		NotRun,
		Passed,
		Failed,
		Mixed,
		Skipped,
		ExpectedFailure,
		UnexpectedPass,
		WaitingOnEvent
	}
}
