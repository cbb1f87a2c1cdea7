/*
 * Data item pairing a label with a value string; assigning Value calls DataChanged.
 */
using System;
using ZAP.Core;

namespace Products.Settings
{
	public class SettingsInfo : ZDataItem
	{
		public SettingsInfo()
		{
			Label = ZStrings.Empty;
			Value = ZStrings.Empty;
		}

		public SettingsInfo(ZString l)
		{
			Label = l;
			Value = ZStrings.Empty;
		}

		public SettingsInfo(ZString l, ZString v)
		{
			Label = l;
			Value = v;
		}

		public ZString Value
		{
			set
			{
				val = value;
				DataChanged();
			}

			get
			{
				return val;
				
			}
		}

		/// <summary>
		/// Upper-cases s and inserts the separator after every fourth character, at most three
		/// times: with "-", "abcdefghijklmnopqrst" becomes "ABCD-EFGH-IJKL-MNOPQRST". The step of 5
		/// counts four characters plus a one-character separator.
		/// </summary>
		public static ZString Chunkify(string s, string separator)
		{
			for (int i = 4; i < s.Length; i+= 5 )
				if(i <= 16)
					s = s.ToUpper().Insert(i, separator);

			return new ZString(s);
		}

		private ZString val;
	}
}
