using System;
using System.Runtime.InteropServices;
using ZAP.Core;

namespace ZAP.Network
{
	/// <summary>
	/// The preferred network list kept by the native WiFi layer. Changes made through this wrapper
	/// are stored at once.
	/// </summary>
	public sealed class ZWiFiNetworkList : ZObject
	{
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern int NZWiFiNetworkList_Count(IntPtr list);

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern IntPtr NZWiFiNetworkList_Get(IntPtr list, int index);

		/// <summary>
		/// Index of the entry that describes the same network (same ESSID and kind of security),
		/// or -1.
		/// </summary>
		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern int NZWiFiNetworkList_IndexOf(IntPtr list, IntPtr network);

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZWiFiNetworkList_Add(IntPtr list, IntPtr network);

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZWiFiNetworkList_RemoveAt(IntPtr list, int index);

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZWiFiNetworkList_Clear(IntPtr list);

		[DllImport("__Internal", CharSet = CharSet.Ansi)]
		private static extern ZResultCode NZWiFiNetworkList_Succeeded(IntPtr list, IntPtr accessPoint);

		public ZWiFiNetworkList(IntPtr obj) : base(obj)
		{
		}

		public int Count
		{
			get { return NZWiFiNetworkList_Count(_obj); }
		}

		public ZWiFiNetwork this[int index]
		{
			get
			{
				IntPtr obj = NZWiFiNetworkList_Get(_obj, index);
				if (obj == IntPtr.Zero)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				return new ZWiFiNetwork(obj);
			}
		}

		/// <summary>
		/// The first saved network the access point belongs to, or null.
		/// </summary>
		public ZWiFiNetwork Match(ZWiFiAccessPoint ap)
		{
			int count = Count;
			for (int i = 0; i < count; i++)
			{
				ZWiFiNetwork network = this[i];
				if (network.Match(ap))
				{
					return network;
				}
			}
			return null;
		}

		/// <summary>
		/// The saved entry for the same network, or null.
		/// </summary>
		public ZWiFiNetwork Match(ZWiFiNetwork network)
		{
			int index = NZWiFiNetworkList_IndexOf(_obj, network._obj);
			return (index < 0) ? null : this[index];
		}

		public void Add(ZWiFiNetwork network)
		{
			ZResultCode result = NZWiFiNetworkList_Add(_obj, network._obj);
			if (result != ZResultCode.OK)
			{
				throw new ZException(result, "{0}.Add({1})", this, network);
			}
		}

		public void RemoveAt(int index)
		{
			ZResultCode result = NZWiFiNetworkList_RemoveAt(_obj, index);
			if (result != ZResultCode.OK)
			{
				throw new ZException(result, "{0}.RemoveAt({1})", this, index);
			}
		}

		public void Clear()
		{
			ZResultCode result = NZWiFiNetworkList_Clear(_obj);
			if (result != ZResultCode.OK)
			{
				throw new ZException(result, "{0}.Clear()", this);
			}
		}

		/// <summary>
		/// Records a successful connection through the access point: its network is saved, or
		/// updated if already saved, with the key and credentials used.
		/// </summary>
		public void Succeeded(ZWiFiAccessPoint ap)
		{
			ZResultCode result = NZWiFiNetworkList_Succeeded(_obj, ap._obj);
			if (result != ZResultCode.OK)
			{
				throw new ZException(result, "{0}.Succeeded({1})", this, ap);
			}
		}
	}
}
