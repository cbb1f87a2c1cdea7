namespace ZAP.Utils
{
	/// <summary>
	/// Result of waiting for the user to respond to an alert:
	/// OK, Cancel, Timeout, or Error.
	/// </summary>
	public enum ZAlertResult
	{
		/// <summary>
		/// OK is zero, so a default value reads as OK, not as Error.
		/// </summary>
		Error = 3,
		OK = 0,
		Cancel = 1,
		Timeout = 2,
	}
}
