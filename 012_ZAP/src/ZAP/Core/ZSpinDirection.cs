namespace ZAP.Core
{
    /// <summary>
    /// Defines the spin direction possibilities
    /// </summary>
    public enum ZSpinDirection
    {
        /// <summary>
        /// This is the default direction.
        /// </summary>
        None = 0x00,

        /// <summary>
        /// This rotation should be performed in a clockwise fashion.
        /// </summary>
        Clockwise = 0x01,

        /// <summary>
        /// This rotation should be performed in a counter-clockwise fashion.
        /// </summary>
        Counterclockwise = 0x02
    }
}
