namespace ZAP.Core
{
    /// <summary>
    /// All Button events state which are encoded into the button single
    /// or their combination
    /// </summary>
    public enum ZButtonState
    {
        /// <summary>
        /// Pressed, Held and Repeat are distinct values (1 to 3), not bit flags.
        /// </summary>
        Released = 0x00, // This needs to be zero for proper initialization
        Pressed = 0x01,
        Held = 0x02,
        Repeat = 0x03
    }
}
