using System;
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.Network
{
	/// <summary>
	/// A saved (preferred) WiFi network: what is needed to join it again, such as its key and
	/// hotspot credentials. Properties read the native object's fields on each access.
	/// </summary>
	public sealed class ZWiFiNetwork : ZObject
	{
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern IntPtr NZWiFiNetwork_Create(IntPtr accessPoint);

		/// <summary>
		/// Returns NULL when the config document does not describe a network.
		/// </summary>
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern IntPtr NZWiFiNetwork_CreateFromMtpConfig(IntPtr root);

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern int NZWiFiNetwork_Match(IntPtr network, IntPtr accessPoint);

		private static readonly ZString sName = "name";
		private static readonly ZString sProvider = "provider";
		private static readonly ZString sAuth = "auth";

		public ZWiFiNetwork(IntPtr obj) : base(obj)
		{
		}

		/// <summary>
		/// Describes the network of the access point, with the key and credentials set on it.
		/// </summary>
		public ZWiFiNetwork(ZWiFiAccessPoint ap) : base(NZWiFiNetwork_Create(ap._obj))
		{
		}

		/// <summary>
		/// Builds a network from a WiFi config file copied over MTP, or returns null if the file
		/// does not describe one.
		/// </summary>
		public static ZWiFiNetwork CreateFromMtpConfig(ZXMLNode root)
		{
			IntPtr obj = NZWiFiNetwork_CreateFromMtpConfig(root._obj);
			if (obj == IntPtr.Zero)
			{
				return null;
			}
			return new ZWiFiNetwork(obj);
		}

		public ZString Name
		{
			get { return GetStringField(sName); }
		}

		/// <summary>
		/// The hotspot provider that runs this network, or null for none.
		/// </summary>
		public ZString Provider
		{
			get { return GetStringField(sProvider, null); }
		}

		public ZWiFi.EAuthType Auth
		{
			get { return (ZWiFi.EAuthType)GetIntField(sAuth); }
		}

		/// <summary>
		/// True when the access point belongs to this network: same ESSID and same kind of
		/// security.
		/// </summary>
		public bool Match(ZWiFiAccessPoint ap)
		{
			return (NZWiFiNetwork_Match(_obj, ap._obj) != 0);
		}
	}
}
