using System;
using System.Collections;
using ZAP.Core;

namespace ZAP.Graphics
{
	/// <summary>
	/// Font names for TextStyle and ZText.
	/// </summary>
	public class Font
	{
		public static readonly ZString PLAIN = ZStrings.Default;
		public static readonly ZString BOLD_SYSTEM_FONT = new ZString("system-bold");
	}
}
