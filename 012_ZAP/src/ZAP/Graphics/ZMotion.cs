using System;

namespace ZAP.Graphics
{
    /// <summary>Animation Motion Types</summary>
    [FlagsAttribute]
    public enum ZMotion
    {
        /// <summary>
        /// LINEAR is 0, so it cannot be tested as a bit; it means no other motion flags are set.
        /// </summary>
        LINEAR = 0x00,       //Default linear transition
        REPEATING = 0x01,       //Repeating
        OSCILLATING = 0x02,       //Runs in reverse when it completes
        /// <summary>
        /// The ease flags sit in a different nibble from the repeat flags, so both kinds can be
        /// combined, for example REPEATING | EASE_IN = 0x11.
        /// </summary>
        EASE_IN = 0x10,       //Linear start ease into Motion
        EASE_OUT = 0x20        //Linear end to exit motion graceful
    }
}
