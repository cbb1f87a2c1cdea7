namespace ZAP.Core
{
    /// <summary>
    /// Key values.
    /// </summary>
    public enum ZKey
    {
        /// <summary>
        /// The only defined keys: Unknown (0) and Invalid (1).
        /// </summary>
        Unknown = 0,
        Invalid = 1
    }
}
