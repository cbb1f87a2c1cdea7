/*
 * Wraps an existing native object pointer as a ZObject and adds no members of its own.
 */
using System;
using ZAP.Core;
namespace ZAP.LicenseDownload
{
	public class ZLicenseDownload : ZObject
	{
		public ZLicenseDownload(IntPtr obj) : base(obj)
		{}
	}
}
