using ZAP.Graphics;

namespace Valrolio.Gizmos
{
    /// <summary>
    /// Bounds for the parts of a one-line list row (ListItemHeight high, as wide as the list).
    /// </summary>
    public static class Rects
    {
        public static readonly ZRectangle FullSize = new ZRectangle(0, 0, 237, 23);

        /// <summary>
        /// 0 signal image, 1 text without a type icon, 2 divider, 3 text beside the type icon,
        /// 4 type icon cell, 5 type icon.
        /// </summary>
        public static readonly ZRectangle[] HalfSize = new ZRectangle[]
        {
            new ZRectangle(214, 0, 23, 23),
            new ZRectangle(4, 0, 206, 23),
            new ZRectangle(0, 22, 237, 1),
            new ZRectangle(4, 0, 184, 23),
            new ZRectangle(190, 0, 24, 23),
            new ZRectangle(192, 2, 20, 19),
        };
    }
}
