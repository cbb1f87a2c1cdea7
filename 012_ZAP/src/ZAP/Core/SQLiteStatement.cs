/*
 * Wraps a native SQLite prepared statement, reached through P/Invoke into functions linked into
 * the running process, with binding, stepping and column reading. Each bind, clear, reset and
 * count call checks the returned status and throws SQLiteException with the statement's error
 * message on anything but OK. Callers typically bind with BindArgs, then advance with Step or
 * foreach, reading columns between steps. Enumeration resets the statement first and hands out one
 * shared SQLiteRow that reads through to the statement, so a row must be read before the next
 * step.
 */
using System;

namespace ZAP.Core
{
	public class SQLiteStatement : ZObject, System.Collections.IEnumerable
	{
		// Statement Management Functions //

		[System.Runtime.InteropServices.DllImport("__Internal")]
		static extern IntPtr SQLite_statement_errmsg(IntPtr st);

		[System.Runtime.InteropServices.DllImport("__Internal")]
		static extern SQLiteResult SQLite_clear_bindings(IntPtr st);

		[System.Runtime.InteropServices.DllImport("__Internal")]
		static extern SQLiteResult SQLite_bind_null(IntPtr st, int i);

		[System.Runtime.InteropServices.DllImport("__Internal")]
		static extern SQLiteResult SQLite_bind_zstring(IntPtr st, int i, IntPtr value);

		[System.Runtime.InteropServices.DllImport("__Internal")]
		static extern SQLiteResult SQLite_bind_int(IntPtr st, int i, int value);

		[System.Runtime.InteropServices.DllImport("__Internal")]
		static extern SQLiteResult SQLite_bind_int64(IntPtr st, int i, long value);

		[System.Runtime.InteropServices.DllImport("__Internal")]
		static extern SQLiteResult SQLite_bind_blob(IntPtr st, int i, IntPtr value, int byteLen);

		[System.Runtime.InteropServices.DllImport("__Internal")]
		static extern SQLiteResult SQLite_reset(IntPtr st);

		[System.Runtime.InteropServices.DllImport("__Internal")]
		static extern SQLiteResult SQLite_step(IntPtr st);

		[System.Runtime.InteropServices.DllImport("__Internal")]
		static extern SQLiteResult SQLite_count_rows(IntPtr st, out int count);

		[System.Runtime.InteropServices.DllImport("__Internal")]
		static extern int SQLite_column_count(IntPtr st);

		[System.Runtime.InteropServices.DllImport("__Internal")]
		static extern SQLiteType SQLite_column_type(IntPtr st, int i);

		[System.Runtime.InteropServices.DllImport("__Internal")]
		static extern int SQLite_column_index(IntPtr st, IntPtr name);

		[System.Runtime.InteropServices.DllImport("__Internal")]
		static extern IntPtr SQLite_column_zstring(IntPtr st, int i);

		[System.Runtime.InteropServices.DllImport("__Internal")]
		static extern int SQLite_column_int(IntPtr st, int i);

		[System.Runtime.InteropServices.DllImport("__Internal")]
		static extern long SQLite_column_int64(IntPtr st, int i);

		[System.Runtime.InteropServices.DllImport("__Internal")]
		static extern IntPtr SQLite_column_blob(IntPtr st, int i);

		[System.Runtime.InteropServices.DllImport("__Internal")]
		static extern IntPtr SQLite_column_blob_len(IntPtr st, int i, out int byteLen);

		[System.Runtime.InteropServices.DllImport("__Internal")]
		static extern int SQLite_column_byteLen(IntPtr st, int i);

		public SQLiteStatement(IntPtr obj) : 
				base(obj)
		{
		}

		internal SQLiteStatement(IntPtr obj, ZString sql) : 
				base(obj)
		{
		}

		public int Count
		{
			get 
			{
				int count;
				// Any non-OK status from the native count becomes an exception instead of a count
				// being returned.
				SQLiteResult status = SQLite_count_rows(_obj, out count);
				if (status != SQLiteResult.OK) throw new SQLiteException(ErrorMessage, status);
				return count;
			}
		}
		
		public ZString ErrorMessage
		{
			get { return new ZString(SQLite_statement_errmsg(_obj)); }
		}
		
		public void ClearBindings()
		{
			SQLiteResult status = SQLite_clear_bindings(_obj);
			if (status != SQLiteResult.OK) throw new SQLiteException(ErrorMessage, status);
		}
		
		public void BindNull(int i)
		{
			SQLiteResult status = SQLite_bind_null(_obj, i);
			if (status != SQLiteResult.OK) throw new SQLiteException(ErrorMessage, status);
		}

		public void BindText(int i, ZString value)
		{
			SQLiteResult status;
			// A null value passes a zero pointer to the native binder instead of reading
			// value._obj.
			if (value == null)
				status = SQLite_bind_zstring(_obj, i, IntPtr.Zero);
			else
				status = SQLite_bind_zstring(_obj, i, value._obj);
			if (status != SQLiteResult.OK) throw new SQLiteException(ErrorMessage, status);
		}

        public void BindDateTime(int i, DateTime value)
        {
			SQLiteResult status;
            // DateTime.MinValue is the null marker: it binds SQL NULL, and ColumnValueDateTime
            // returns MinValue when it reads NULL back, so the round trip keeps it.
            if (value == DateTime.MinValue)
            {
                status = SQLite_bind_null(_obj, i);
            }
            else
            {
                // Stores the time as text in the same pattern ColumnValueDateTime parses;
                // fractions of a second and the DateTime kind are not kept.
                ZString zvalue = new ZString(value.ToString("yyyy-MM-dd HH:mm:ss"));
                status = SQLite_bind_zstring(_obj, i, zvalue._obj);
            }
			if (status != SQLiteResult.OK) throw new SQLiteException(ErrorMessage, status);
		}
		
		public void BindInt(int i, int value)
		{
			SQLiteResult status = SQLite_bind_int(_obj, i, value);
			if (status != SQLiteResult.OK) throw new SQLiteException(ErrorMessage, status);
		}
	
		public void BindLong(int i, long value)
		{
			SQLiteResult status = SQLite_bind_int64(_obj, i, value);
			if (status != SQLiteResult.OK) throw new SQLiteException(ErrorMessage, status);
		}
		
		public void BindBlob(int i, IntPtr data, int byteLen)
		{
			SQLiteResult status = SQLite_bind_blob(_obj, i, data, byteLen);
			if (status != SQLiteResult.OK) throw new SQLiteException(ErrorMessage, status);
		}
		
		public void BindArgs(params object[] args)
		{
			// Clearing first keeps values from an earlier call out of parameters that args does
			// not reach.
			ClearBindings();
			BindArgsNoClear(args);
		}
		
		public void BindArgsNoClear(params object[] args)
		{
			// Argument i is bound to parameter index i, starting at zero, and each argument's type
			// is tested in order: null, string, ZString, DateTime, int, long.
			for (int i=0; i<args.Length; i++)
			{
				object arg = args[i];
				
				// Any other type, such as a bool or double, throws ArgumentException naming the
				// index and type; parameters bound before that index stay bound.
				if (arg == null)
					BindNull(i);
				else if (arg is string)
					BindText(i, ZString.Create((string)arg));
				else if (arg is ZString)
					BindText(i, (ZString)arg);
				else if (arg is DateTime)
					BindDateTime(i, (DateTime)arg);
				else if (arg is int)
					BindInt(i, (int)arg);
				else if (arg is long)
					BindLong(i, (long)arg);
				else
					throw new ArgumentException(string.Format("{0}.BindArgsNoClear at index {1}, type {2}", this, i, arg.GetType()));
			}
		}

		public void Reset()
		{
			SQLiteResult status = SQLite_reset(_obj);
			if (status != SQLiteResult.OK) throw new SQLiteException(ErrorMessage, status);
		}
		
		public bool Step()
		{
			// Loops only on BUSY, sleeping 100 ms between tries with no retry limit; ROW returns
			// true, DONE returns false, and any other status throws SQLiteException.
			while (true)
			{
				SQLiteResult result = SQLite_step(_obj);
				switch (result)
				{
					case SQLiteResult.ROW:
						return true;
					case SQLiteResult.DONE:
						return false;
					case SQLiteResult.BUSY:
						System.Threading.Thread.Sleep(100);
						continue;
				}
				throw new SQLiteException(ErrorMessage, result);
			}
		}
		
		public int GetColumnCount()
		{
			return SQLite_column_count(_obj);
		}
		
		public SQLiteType GetColumnType(int i)
		{
			return SQLite_column_type(_obj, i);
		}

		public int GetColumnIndex(ZString name)
		{
			// A negative index from the native lookup means no such column and becomes
			// IndexOutOfRangeException carrying the name; name must not be null, since its pointer
			// is read directly.
			int index = SQLite_column_index(this._obj, name._obj);
			if (index < 0)
				throw new IndexOutOfRangeException(name.ToString());

			return index;
		}
		
		public object GetColumnValue(int i)
		{
			// Chooses the reader from the column's runtime type: NULL gives null, INTEGER a boxed
			// long even for small values, TEXT a ZString or null, and BLOB a bare pointer with no
			// length, so use ColumnValueBlob(i, out byteLen) when the size matters. Any other type
			// throws InvalidOperationException.
			switch (GetColumnType(i))
			{
				case SQLiteType.NULL:
					return null;

				case SQLiteType.INTEGER:
					return SQLite_column_int64(_obj, i);

				case SQLiteType.TEXT:
					IntPtr cval = SQLite_column_zstring(_obj, i);
					if (cval == IntPtr.Zero)
						return null;
					return new ZString(cval);
				case SQLiteType.BLOB:
					IntPtr bval = SQLite_column_blob(_obj, i);
					return bval;

				default:
					throw new InvalidOperationException(string.Format("{0}.GetColumnValue{1} unknown column type {2}", this, i, GetColumnType(i)));
			}
		}

		public ZString ColumnValueText(int i)
		{
			IntPtr cval = SQLite_column_zstring(_obj, i);
			if (cval == IntPtr.Zero)
				return null;
			return new ZString(cval);
		}

		public int ColumnValueInt(int i)
		{
			// No type check happens here; converting a non-integer column is left to the native
			// reader.
			return SQLite_column_int(_obj, i);
		}

		public long ColumnValueLong(int i)
		{
			return SQLite_column_int64(_obj, i);
		}

        public DateTime ColumnValueDateTime(int i)
        {
            // NULL and empty text both read as DateTime.MinValue; other text must match yyyy-MM-dd
            // HH:mm:ss exactly, or ParseExact throws FormatException, and with a null provider it
            // uses the current culture.
            IntPtr cval = SQLite_column_zstring(_obj, i);
            if (cval == IntPtr.Zero)
            {
                return DateTime.MinValue;
            }
            ZString zval = new ZString(cval);
            if (zval != null && zval.Length > 0)
                return DateTime.ParseExact(zval.ToString(), "yyyy-MM-dd HH:mm:ss", null);
            else
                return DateTime.MinValue;
        }

		public IntPtr ColumnValueBlob(int i)
		{
			return SQLite_column_blob(_obj, i);
		}

		/// <summary>
		/// Returns the blob pointer and fills byteLen from one native call, unlike the one-argument
		/// overload, which gives no size.
		/// </summary>
		public IntPtr ColumnValueBlob(int i, out int byteLen)
		{
			return SQLite_column_blob_len(_obj, i, out byteLen);
		}

		public int ColumnValueByteLen(int i)
		{
			return SQLite_column_byteLen(_obj, i);
		}
		
		/// <summary>
		/// Holds the enumerator that GetEnumerator made last; that enumerator's Dispose sets this
		/// back to null.
		/// </summary>
		private SQLiteStatementEnumerator enumerator;

		/// <summary>
		/// Adapts the statement to foreach: creating it resets the statement, MoveNext calls Step,
		/// and Current is always the same SQLiteRow bound to the statement.
		/// </summary>
		private class SQLiteStatementEnumerator : System.Collections.IEnumerator, IDisposable
		{
			private SQLiteStatement statement;
			private SQLiteRow current;
			
			public SQLiteStatementEnumerator(SQLiteStatement statement)
			{
				this.statement = statement;
				current = new SQLiteRow(statement);
				statement.Reset();
			}
			
			public object Current
			{
				get { return current; }
			}
			
			/// <summary>
			/// foreach calls this when the loop ends because the type implements IDisposable; after
			/// that, MoveNext or Reset on this enumerator fails with NullReferenceException.
			/// </summary>
			public void Dispose()
			{
				statement.enumerator = null;
				current = null;
				statement = null;
			}
			
			public void Reset()
			{
				statement.Reset();
			}
			
			public bool MoveNext()
			{
				return statement.Step();
			}
		}

		/// <summary>
		/// Each call builds a new enumerator, which resets the statement, so starting a second
		/// foreach restarts the query from the first row.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			enumerator = new SQLiteStatementEnumerator(this);
			return enumerator;
		}
	}
}
