/*
 * Wraps an image-cache event object and reads its result code and remote URI once, in the
 * constructor, into readonly fields, so later reads and ToParamString do not query the underlying
 * event again.
 */
using System;
using ZAP.Core;
namespace ZAP.ImageCache
{
    public class ZImageCacheEvent : ZEvent
    {
        private static readonly ZString sResultCode = new ZString("resultcode");
        private static readonly ZString sRemote = new ZString("remote");

        public readonly ZResultCode ResultCode;
        public readonly ZString RemoteURI;

        public ZImageCacheEvent(IntPtr obj) : base(obj)
        {
            ResultCode = (ZResultCode)GetIntField(sResultCode);
            RemoteURI = GetStringField(sRemote);
        }

        public override string ToParamString()
        {
            return string.Format("{0}, result={1}, remote={2}", base.ToParamString(), ResultCode, RemoteURI);
        }
    }
}
