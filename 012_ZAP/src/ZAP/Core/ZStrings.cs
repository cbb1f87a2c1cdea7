/*
 * Shared ZString constants that are created once and reused, so callers avoid building new native
 * strings for common text. ZRegistry uses True when storing and reading booleans, and Star as the
 * default key prefix.
 */
namespace ZAP.Core
{
    public class ZStrings
    {
        public static readonly ZString Empty = new ZString("");
        public static readonly ZString Space = new ZString(" ");
        public static readonly ZString Star = new ZString("*");
        public static readonly ZString True = new ZString("true");
        public static readonly ZString False = new ZString("false");
        public static readonly ZString Default = new ZString("default");
        public static readonly ZString Null = new ZString("null");
        public static readonly ZString LeftParen = new ZString("(");
        public static readonly ZString RightParen = new ZString(")");
        public static readonly ZString LeftBracket = new ZString("[");
        public static readonly ZString RightBracket = new ZString("]");
    }
}
