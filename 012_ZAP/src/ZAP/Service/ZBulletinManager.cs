/*
 * Exposes one static call that resets bulletins in native code. Its nested component declares
 * dependencies on the log and storage components, but its Init and Shutdown do nothing.
 */
using ZAP.Core;

using System;
using System.Runtime.InteropServices;
using ZAP.Storage;
using System.Xml.XPath;

namespace ZAP.Service
{
	public class ZBulletinManager : ZObject
	{
		[DllImport ("__Internal", CharSet=CharSet.Ansi)]
		private static extern void NZBulletinManager_ResetBulletins();

		public class Component : ZComponent
		{
			private static readonly Type[] dependencies = new Type[] {
				typeof (ZLog.Component),
				typeof (ZStorageManager.Component),
			};
			public override Type[] Dependencies {
				get {
					return dependencies;
				}
			}

			public override void Init ()
			{
			}
			
			public override void Shutdown ()
			{
			}
		}
		
		public ZBulletinManager() {}
		
		/// <summary>
		/// Static, so no ZBulletinManager instance is needed to reset bulletins.
		/// </summary>
		public static void ResetBulletins()
		{
			NZBulletinManager_ResetBulletins();
		}
	}
}
