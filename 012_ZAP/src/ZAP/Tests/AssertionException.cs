/*
 * Exception type whose message is given as is, built from a format string, or left unset.
 */
using System;

namespace ZAP.Tests
{
    
    public class AssertionException : Exception
    {
        public AssertionException (string msg) : base (msg)
        {
        }
        
        /// <summary>
        /// String.Format runs before the base constructor; a placeholder index beyond args throws
        /// FormatException instead.
        /// </summary>
        public AssertionException (string fmt, params object[] args) : base (String.Format (fmt, args))
        {
        }
        
        public AssertionException ()
        {
        }
    }
}
