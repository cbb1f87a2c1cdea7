/*
 * Exception that pairs a ZResultCode with an optional message, so catch sites can branch on the
 * numeric code rather than the text.
 */
using System;

namespace ZAP.Core
{
    public class ZException : Exception
    {
        public ZResultCode ResultCode { get; protected set; }

        public ZException(ZResultCode resultCode)
        {
            this.ResultCode = resultCode;
        }

        public ZException(ZResultCode resultCode, string message) : base(message)
        {
            this.ResultCode = resultCode;
        }
    }
}
