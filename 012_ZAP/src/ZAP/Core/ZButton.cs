using System;

namespace ZAP.Core
{
    /// <summary>
    /// Physical and Virtual ZButtons which can be represent on the DRE remote and 
    /// platform.
    /// </summary>
    public enum ZButton
    {
        /// <summary>
        /// An unknown/None/Init value
        /// Keep the value zero to identify Unintialized/No buttons
        /// </summary>
        None = 0x00,
        /// <summary>
        /// Values 0x01 to 0x0f are the core navigation buttons.
        /// </summary>
        Select = 0x01,
        Up = 0x02,
        Down = 0x03,
        Left = 0x04,
        Right = 0x05,
        Back=0x06,
        Next=0x07,
        Previous=0x08,
        Home=0x09,
        PlayPause=0x0a,
        Record=0x0b,
        Options=0x0c,
        Replay=0x0d,
        Display=0x0e,
        /// <summary>
        /// Unknown (0xff) is declared out of order; the values are explicit, so moving entries does
        /// not change any number.
        /// </summary>
        Power=0x0f,
        /// <summary>
        /// Unknown key pressed
        /// </summary>
        Unknown=0xff,


        /// <summary>Constant value for the Num0 button.</summary>
        Num0 = 0x10,
        /// <summary>Constant value for the Num1 button.</summary>
        Num1 = 0x11,
        /// <summary>Constant value for the Num2 button.</summary>
        Num2 = 0x12,
        /// <summary>Constant value for the Num3 button.</summary>
        Num3 = 0x13,
        /// <summary>Constant value for the Num4 button.</summary>
        Num4 = 0x14,
        /// <summary>Constant value for the Num5 button.</summary>
        Num5 = 0x15,
        /// <summary>Constant value for the Num6 button.</summary>
        Num6 = 0x16,
        /// <summary>Constant value for the Num7 button.</summary>
        Num7 = 0x17,
        /// <summary>Constant value for the Num8 button.</summary>
        Num8 = 0x18,
        /// <summary>Constant value for the Num9 button.</summary>
        Num9 = 0x19,
        /// <summary>Constant value for the 'radio preset' button.</summary>
        Preset = 0x1a,
        /// <summary>Constant value for the 'jump' button.</summary>
        Jump = 0x1b,
        /// <summary>Constant value for the 'radio FM' button.</summary>
        FM = 0x1c,
        /// <summary>Constant value for the 'tune' button.</summary>
        Tune = 0x1D,
        /// <summary>Constant value for the 'sync' button.</summary>
        Sync = 0x1e,
        /// <summary>Constant value for the 'hold' button.</summary>
        Hold = 0x1f,
        /// <summary>Constant value for the 'mute' button.</summary>
        Mute = 0x20,
        /// <summary>Constant value for the 'louder' button.</summary>
        Louder = 0x21,
        /// <summary>Constant value for the 'quieter' button.</summary>
        Quieter = 0x22,
        /// <summary>Constant value for the 'preset up' button.</summary>
        PresetUp = 0x23,
        /// <summary>Constant value for the 'preset down' button.</summary>
        PresetDown = 0x24,
        /// <summary>Constant value for the 'power on' button.</summary>
        PowerOn = 0x25,
        /// <summary>Constant value for the 'power off' button.</summary>
        PowerOff = 0x26,
        /// <summary>Constant value for the 'memory' button.</summary>
        Memory = 0x27
    }
}
