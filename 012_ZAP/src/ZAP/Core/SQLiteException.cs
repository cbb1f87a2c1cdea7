/*
 * Carries a failing SQLite status as an exception, storing it in HResult and prefixing it to the
 * message.
 */
using System;

namespace ZAP.Core
{
	public class SQLiteException : Exception
	{
		public SQLiteException(ZString message, SQLiteResult result)
			: base(string.Format("{0}: {1}", result, message))
		{
			HResult = (int)result;
		}

		public SQLiteResult ErrorCode
		{
			get { return (SQLiteResult)HResult; }
		}
	}
}
