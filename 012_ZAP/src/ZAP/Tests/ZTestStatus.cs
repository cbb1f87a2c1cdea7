#region

using System;

#endregion

namespace ZAP.Tests
{
	/// <summary>
	/// Receives test status messages as plain strings.
	/// </summary>
	public delegate void ZTestStatus(String status);
}
