namespace NowPlaying
{
    /// <summary>
    /// Enum for skin updates.
    /// </summary>
    public enum UpdateType
    {
        /// <summary>
        /// Update nowplaying and controls.
        /// </summary>
        UpdateAll = 0,

        /// <summary>
        /// Update nowplaying only.
        /// </summary>
        UpdateDifferences = 1
    }
}
