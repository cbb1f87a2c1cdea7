using System;
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.Network
{
	/// <summary>
	/// One access point seen by a scan, or the one joined. Every property reads or writes the
	/// native object's fields on each access. Access points sort by signal, strongest first.
	/// </summary>
	public sealed class ZWiFiAccessPoint : ZObject, IComparable
	{
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZWiFiAccessPoint_Configure(IntPtr ap, IntPtr network);

		private static readonly ZString sESSID = "essid";
		private static readonly ZString sName = "name";
		private static readonly ZString sMACAddress = "macAddress";
		private static readonly ZString sIPAddress = "ipAddress";
		private static readonly ZString sSignal = "signal";
		private static readonly ZString sdBm = "dBm";
		private static readonly ZString sCipher = "cipher";
		private static readonly ZString sAuth = "auth";
		private static readonly ZString sCanConnect = "canConnect";
		private static readonly ZString sHidden = "hidden";
		private static readonly ZString sProvider = "provider";
		private static readonly ZString sKey = "key";
		private static readonly ZString sUsername = "username";
		private static readonly ZString sPassword = "password";
		private static readonly ZString sCredentials = "credentials";

		public ZWiFiAccessPoint(IntPtr obj) : base(obj)
		{
		}

		/// <summary>
		/// The network name broadcast by the access point; empty for a hidden network.
		/// </summary>
		public ZString ESSID
		{
			get { return GetStringField(sESSID); }
		}

		/// <summary>
		/// The name shown to the user for this network.
		/// </summary>
		public ZString Name
		{
			get { return GetStringField(sName); }
		}

		/// <summary>
		/// The BSSID of the access point, as "00:1a:2b:3c:4d:5e".
		/// </summary>
		public ZString MACAddress
		{
			get { return GetStringField(sMACAddress); }
		}

		/// <summary>
		/// The device's address on this network, while joined.
		/// </summary>
		public ZString IPAddress
		{
			get { return GetStringField(sIPAddress); }
		}

		/// <summary>
		/// The signal strength percentage. 0 = no signal, 100 = best signal.
		/// </summary>
		public int Signal
		{
			get { return GetIntField(sSignal); }
		}

		/// <summary>
		/// The signal strength in dBm.
		/// </summary>
		public int dBm
		{
			get { return GetIntField(sdBm); }
		}

		public ZWiFiCipher Cipher
		{
			get { return (ZWiFiCipher)GetIntField(sCipher); }
		}

		public ZWiFiAuth Auth
		{
			get { return (ZWiFiAuth)GetIntField(sAuth); }
			set { SetIntField(sAuth, (int)value); }
		}

		/// <summary>
		/// False when the device does not support the access point's security.
		/// </summary>
		public bool CanConnect
		{
			get { return (GetIntField(sCanConnect) != 0); }
		}

		public bool Hidden
		{
			get { return (GetIntField(sHidden) != 0); }
			set { SetIntField(sHidden, value ? 1 : 0); }
		}

		/// <summary>
		/// The hotspot provider that runs this network, or null for none.
		/// </summary>
		public ZString Provider
		{
			get { return GetStringField(sProvider, null); }
		}

		/// <summary>
		/// The network key used to join an encrypted network.
		/// </summary>
		public ZString Key
		{
			get { return GetStringField(sKey, ZStrings.Empty); }
			set { SetStringField(sKey, value); }
		}

		/// <summary>
		/// Hotspot sign-in name and password.
		/// </summary>
		public ZString Username
		{
			get { return GetStringField(sUsername, null); }
			set { SetStringField(sUsername, value); }
		}

		public ZString Password
		{
			get { return GetStringField(sPassword, null); }
			set { SetStringField(sPassword, value); }
		}

		/// <summary>
		/// The hotspot credentials handed to the provider script, keyed by input name. The table is
		/// held by the native object, so entries written through it stay.
		/// </summary>
		public ZHashtable Credentials
		{
			get { return (ZHashtable)GetZObjectField(sCredentials); }
		}

		/// <summary>
		/// Copies the key and credentials saved for the network onto this access point.
		/// </summary>
		public void Configure(ZWiFiNetwork network)
		{
			ZResultCode result = NZWiFiAccessPoint_Configure(_obj, network._obj);
			if (result != ZResultCode.OK)
			{
				throw new ZException(result, "{0}.Configure({1})", this, network);
			}
		}

		public int CompareTo(object other)
		{
			return ((ZWiFiAccessPoint)other).Signal.CompareTo(Signal);
		}

		public override string ToParamString()
		{
			return string.Format("essid={0}, mac={1}, signal={2}", ESSID, MACAddress, Signal);
		}
	}
}
