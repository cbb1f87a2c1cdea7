using System;

namespace OBLAVAN.Matterhorn.Build.VersionInfo
{
	/// <summary>
	/// The version of this build, taken from the assembly it is built into.
	/// </summary>
	public static class BuildVersion
	{
		public static Version Version
		{
			get { return typeof(BuildVersion).Assembly.GetName().Version; }
		}
	}
}
