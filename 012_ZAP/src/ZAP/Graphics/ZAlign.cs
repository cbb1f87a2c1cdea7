using System;

namespace ZAP.Graphics
{
    /// <summary>Alignment Options</summary>
    [FlagsAttribute]
    public enum ZAlign
    {
        /// <summary>
        /// These are bit flags meant to be combined; for example, Left | Top = 0x09.
        /// </summary>
        None       = 0x00,
        Left       = 0x01,
        Center     = 0x02,
        Right      = 0x04,
        Top        = 0x08,
        Bottom     = 0x10,
        Fill       = 0x20,   //Fill along h/v based on code
        Wrap       = 0x40,   //General Wrapping
        Tile       = 0x80,   //Repeat Up to fill area in each direction
        Segment    = 0x100   //Track along edge, VTiling for Horizontal segments, tiling for vertical segments, requires two images at 90degrees in difference
    }
}
