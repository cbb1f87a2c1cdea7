/*
 * Defines the framework exception, which carries a result code beside its message, and a sealed
 * subtype for threads blocked too long; every constructor ends in the code-and-message one, which
 * stores both.
 */
using System;

namespace ZAP.Core
{
	/// <summary>
	/// Exceptions raised when a thread is deemed blocked for too long.
	/// </summary>
	public sealed class ZExcessiveBlockageException : ZException
	{
		internal ZExcessiveBlockageException(string msg) : base (msg)
		{
		}
	}

	/// <summary>
	/// Standard ZAP Exception
	/// </summary>
	public class ZException : Exception
	{
		public readonly ZResultCode ResultCode;
		public readonly string ErrorMessage;

		/// <summary>
		/// Defaults to FAIL with no message.
		/// </summary>
		public ZException() : this (ZResultCode.FAIL, (string)null)
		{
		}

		public ZException(ZResultCode resultCode, string message) : base(message)
		{
			ResultCode = resultCode;
			ErrorMessage = message;
		}

		public ZException(string format, params object[] args) : this(
			ZResultCode.FAIL,
			string.Format(format, args))
		{
		}

		public ZException(ZResultCode resultCode) : 
			this(resultCode, string.Format("Error {0}", resultCode))
		{
		}

		/// <summary>
		/// With format "bad {0}" and argument 5 the message reads "Error &lt;code&gt;: bad 5".
		/// </summary>
		public ZException(ZResultCode resultCode, string format, params object[] args) : 
			this (resultCode, string.Format("Error {0}: {1}", resultCode, string.Format(format, args)))
		{
		}
	}
}
