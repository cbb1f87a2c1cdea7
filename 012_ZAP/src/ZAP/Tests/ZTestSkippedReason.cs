/*
 * Why a test was skipped; NotSkipped is the zero default.
 */
namespace ZAP.Tests
{
	public enum ZTestSkippedReason
	{
		NotSkipped,
		SetupFailed,
		UserSkipped,
		Ignored
	}
}
