/*
 * Turns a native event object into a typed mirror-connection event. Each value is read once, in
 * the constructor, from string fields whose keys are built once and shared by every instance.
 */
using ZAP.Core;

namespace ZAP.Mirror
{
    public class ZMirrorEvent : ZEvent
    {
        public readonly ZString Name;
        public readonly ZString Address;
        public readonly int Port;
        public readonly bool Connected;
        public readonly ZString Error;

        private static readonly ZString sName = (ZString)"name";
        private static readonly ZString sAddress = (ZString)"address";
        private static readonly ZString sPort = (ZString)"port";
        private static readonly ZString sConnected = (ZString)"connected";
        private static readonly ZString sError = (ZString)"error";

        public ZMirrorEvent(System.IntPtr obj) : base(obj)
        {
            Name = GetStringField(sName);
            Address = GetStringField(sAddress);
            // Port is parsed from the string in the port field. Connected is true only when that
            // field equals ZStrings.True.
            Port = GetStringField(sPort).ParseInt();
            Connected = GetStringField(sConnected).Equals(ZStrings.True);
            // The error field is read with null as the second argument, so Error may be null.
            Error = GetStringField(sError, null);
        }

        public override string ToParamString()
        {
            return string.Format("name={0}, address={1}:{2}, connected={3}, error={4}",
                Name, Address, Port, Connected, Error);
        }
    }
}
