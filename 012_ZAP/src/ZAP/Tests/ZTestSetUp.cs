/*
 * Test setup outcome, including failure of a parent's setup; NotSetUp is the default.
 */
namespace ZAP.Tests
{
	public enum ZTestSetUp
	{
		NotSetUp,
		SetUpPassed,
		SetUpFailed,
		ParentSetUpFailed
	}
}
