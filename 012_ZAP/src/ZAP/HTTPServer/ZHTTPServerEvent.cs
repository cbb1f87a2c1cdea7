/*
 * Wraps a native event handle as an HTTP request event. URI, method, body data, content type and
 * any named header are read as string fields through keys cached once as static ZStrings. Data and
 * ContentType pass null as a second argument to GetStringField, while URI and Method do not.
 */
using System;

using ZAP.Core;

namespace ZAP.HTTPServer {
	public class ZHTTPServerEvent : ZEvent {
        internal ZHTTPServerEvent(IntPtr _obj) : base(_obj) { }
		
		public ZString URI { get { return GetStringField(sURI); }}
		public ZString Method { get { return GetStringField(sMethod); }}
		public ZString Data { get { return GetStringField(sData, null); }}
		public ZString ContentType { get { return GetStringField(sContentType, null); }}
		public ZString GetHeader(ZString header) { return GetStringField(header); }

        public override string ToParamString() {
            return String.Format("method={0}, uri={1}, data={2}, type={3}", Method, URI, Data, ContentType);
        }

		private static readonly ZString sURI  = (ZString) "uri";
        private static readonly ZString sMethod = (ZString) "method";
        private static readonly ZString sData = (ZString) "data";
        private static readonly ZString sContentType = (ZString) "content-type";
	}
}
