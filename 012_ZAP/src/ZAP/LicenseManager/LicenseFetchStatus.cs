namespace ZAP.LicenseManager
{
	/// <summary>
    /// Describes the status of a license fetch request.
    /// </summary>
    public enum LicenseFetchStatus
    {
        /// <summary>
        /// The license fetch completed successfully.
        /// </summary>
        Complete = 0,

        /// <summary>
        /// The license fetch failed.
        /// </summary>
        Failed = 1
    }
}
