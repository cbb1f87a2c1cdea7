/*
 * Event outcome: Passed, the zero default, Failed or Unknown.
 */
namespace ZAP.Tests
{
	public enum ZEventResults
	{
		Passed,
		Failed,
		Unknown
	}
}
