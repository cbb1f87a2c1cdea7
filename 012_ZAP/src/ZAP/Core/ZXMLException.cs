/*
 * XML-specific ZException subtype whose constructors pass result codes, messages or format
 * arguments unchanged to the matching base constructors, letting callers catch XML failures
 * separately.
 */
using System;

namespace ZAP.Core
{
    public class ZXMLException : ZException
    {
        public ZXMLException(ZResultCode resultCode, String message) : base(resultCode, message)
        {
            // empty
        }

        public ZXMLException(string format, params object[] args) : base(format, args)
        {
            // empty
        }

        public ZXMLException(ZResultCode resultCode) : base(resultCode)
        {
            // empty
        }

        public ZXMLException(ZResultCode resultCode, string format, params object[] args) : base(resultCode, format, args)
        {
            // empty
        }
    }
}
