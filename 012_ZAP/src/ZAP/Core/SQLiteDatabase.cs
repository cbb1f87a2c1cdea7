/*
 * Wraps a native SQLite connection handle, reached through P/Invoke into the process's own binary
 * ("__Internal"), in a ZObject. Static factories open a database from a URI, a name or memory and
 * throw SQLiteException on any result other than OK. Instance methods pass the stored handle to
 * native calls for preparing statements, running SQL, transactions, row IDs and integrity checks.
 */
using System;
using System.Runtime.InteropServices;

namespace ZAP.Core
{
	public class SQLiteDatabase : ZObject
	{
		[DllImport("__Internal", CharSet = CharSet.Ansi)] private static extern SQLiteResult SQLite_open_uri(IntPtr uri, int safe, int forceIntegrityCheck, int deletePreExisting, out IntPtr _obj);
		[DllImport("__Internal", CharSet = CharSet.Ansi)] private static extern SQLiteResult SQLite_open(IntPtr name, int safe, int forceIntegrityCheck, int deletePreExisting, out IntPtr _obj);
		[DllImport("__Internal", CharSet = CharSet.Ansi)] private static extern SQLiteResult SQLite_open_memory(out IntPtr _obj);
		[DllImport("__Internal", CharSet = CharSet.Ansi)] private static extern IntPtr SQLite_db_errmsg(IntPtr obj);
		
		[DllImport("__Internal", CharSet = CharSet.Ansi)] private static extern SQLiteResult SQLite_prepare(IntPtr db, IntPtr sql, out IntPtr st);
		[DllImport("__Internal", CharSet = CharSet.Ansi)] private static extern SQLiteResult SQLite_exec(IntPtr db, IntPtr sql);
		[DllImport("__Internal", CharSet = CharSet.Ansi)] private static extern SQLiteResult SQLite_begin(IntPtr db);
		[DllImport("__Internal", CharSet = CharSet.Ansi)] private static extern SQLiteResult SQLite_rollback(IntPtr db);
		[DllImport("__Internal", CharSet = CharSet.Ansi)] private static extern SQLiteResult SQLite_commit(IntPtr db);
		[DllImport("__Internal", CharSet = CharSet.Ansi)] private static extern Int64 SQLite_last_insert_rowid(IntPtr db);

		[DllImport("__Internal", CharSet = CharSet.Ansi)] private static extern ZResultCode SQLite_integrity_check(IntPtr db, out IntPtr errorMessage);

		public SQLiteDatabase(IntPtr obj) : base(obj) { }

		public ZString ErrorMessage
		{
			get
			{
				// Each read wraps the connection's current native message in a new ZString, so it
				// only describes the latest failing call when read straight after it.
				return new ZString(SQLite_db_errmsg(_obj));
			}
		}

		public static SQLiteDatabase SafeOpen(ZUri uri, bool forceIntegrityCheck, bool deletePreExisting)
		{
			IntPtr obj;
			// The safe overloads pass 1 as the safe flag and map each bool to 1 or 0; the plain
			// Open overloads pass 0 for all three flags.
			SQLiteResult sqr = SQLite_open_uri(uri.URI._obj, 1, forceIntegrityCheck ? 1 : 0, deletePreExisting ? 1 : 0, out obj);
			if (sqr != SQLiteResult.OK)
			{
				// No connection handle exists yet to read a message from, so the exception carries
				// a null message and only the result code.
				throw new SQLiteException(null, sqr);
			}
			return new SQLiteDatabase(obj);
		}
		public static SQLiteDatabase SafeOpen(ZString name, bool forceIntegrityCheck, bool deletePreExisting)
		{
			IntPtr obj;
			SQLiteResult sqr = SQLite_open(name._obj, 1, forceIntegrityCheck ? 1 : 0, deletePreExisting ? 1 : 0, out obj);
			if (sqr != SQLiteResult.OK)
			{
				throw new SQLiteException(null, sqr);
			}
			return new SQLiteDatabase(obj);
		}
		public static SQLiteDatabase Open(ZUri uri)
		{
			IntPtr obj;
			SQLiteResult sqr = SQLite_open_uri(uri.URI._obj, 0, 0, 0, out obj);
			if (sqr != SQLiteResult.OK)
			{
				throw new SQLiteException(null, sqr);
			}
			return new SQLiteDatabase(obj);
		}
		public static SQLiteDatabase Open(ZString name)
		{
			IntPtr obj;
			SQLiteResult sqr = SQLite_open(name._obj, 0, 0, 0, out obj);
			if (sqr != SQLiteResult.OK)
			{
				throw new SQLiteException(null, sqr);
			}
			return new SQLiteDatabase(obj);
		}
		public static SQLiteDatabase OpenMemory()
		{
			IntPtr obj;
			SQLiteResult sqr = SQLite_open_memory(out obj);
			if (sqr != SQLiteResult.OK)
			{
				throw new SQLiteException(null, sqr);
			}
			return new SQLiteDatabase(obj);
		}

		public SQLiteStatement Prepare(ZString sql)
		{
			IntPtr obj;
			SQLiteResult sqr = SQLite_prepare(this._obj, sql._obj, out obj);
			if (sqr != SQLiteResult.OK)
			{
				// The message is read right after the failed prepare, before any other native call
				// on this connection can replace it.
				throw new SQLiteException(this.ErrorMessage, sqr);
			}
			return new SQLiteStatement(obj, sql);
		}
		public void Exec(ZString sql)
		{
			SQLiteResult sqr = SQLite_exec(this._obj, sql._obj);
			if (sqr != SQLiteResult.OK)
			{
				throw new SQLiteException(this.ErrorMessage, sqr);
			}
		}
		/// <summary>
		/// Prepares the SQL, binds the arguments without clearing earlier bindings and runs it with
		/// one Step; the statement is disposed even when Step throws.
		/// </summary>
		public void Exec(ZString sql, params object[] args)
		{
			SQLiteStatement st = Prepare(sql);
			st.BindArgsNoClear(args);

			try
			{
				st.Step();
			}
			finally
			{
				st.Dispose();
			}
		}
		/// <summary>
		/// Begin, Rollback and Commit each throw with the connection's message on any result other
		/// than OK.
		/// </summary>
		public void Begin()
		{
			SQLiteResult sqr = SQLite_begin(this._obj);
			if (sqr != SQLiteResult.OK)
			{
				throw new SQLiteException(this.ErrorMessage, sqr);
			}
		}
		public void Rollback()
		{
			SQLiteResult sqr = SQLite_rollback(this._obj);
			if (sqr != SQLiteResult.OK)
			{
				throw new SQLiteException(this.ErrorMessage, sqr);
			}
		}
		public void Commit()
		{
			SQLiteResult sqr = SQLite_commit(this._obj);
			if (sqr != SQLiteResult.OK)
			{
				throw new SQLiteException(this.ErrorMessage, sqr);
			}
		}
		
		/// <summary>
		/// The native value is returned as is, with no result check.
		/// </summary>
		public Int64 GetLastInsertRowID()
		{
			return SQLite_last_insert_rowid(this._obj);
		}

		/// <summary>
		/// This overload drops the message and returns only whether the check passed.
		/// </summary>
		public bool IntegrityCheck()
		{
			ZString errorMessage;
			return this.IntegrityCheck(out errorMessage);
		}
		/// <summary>
		/// Unlike the other methods, this never throws on a failed check: it returns false when the
		/// native call does not give ZResultCode.OK, and it wraps the returned message pointer
		/// whatever the result.
		/// </summary>
		public bool IntegrityCheck(out ZString errorMessage)
		{
			IntPtr errorMessagePtr;
			bool isOK = (SQLite_integrity_check(this._obj, out errorMessagePtr) == ZResultCode.OK);
			errorMessage = new ZString(errorMessagePtr);
			return isOK;
		}
	}
}
