/*
 * Text style flags that combine: Bold | Italic gives 0x03, and Plain (zero) means no flags set.
 */
using System;
using ZAP.Gizmos;

namespace ZAP.Graphics
{
    /// <summary>The drawing styles supported.</summary>
    [FlagsAttribute]
    public enum ZStyle
    {
        Plain = 0x00,
        Bold = 0x01,
        Italic = 0x02
    }
}
