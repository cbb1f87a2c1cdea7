/*
 * A live view of the statement's current row that copies nothing and forwards every call to the
 * statement, so its values change after each Step.
 */
using System;

namespace ZAP.Core
{
	public class SQLiteRow
	{
		private SQLiteStatement statement;
		
		public SQLiteRow(SQLiteStatement statement)
		{
			this.statement = statement;
		}
		
		/// <summary>
		/// Returns the loosely typed value from GetColumnValue, for example a boxed long for an
		/// INTEGER column.
		/// </summary>
		public object this[int i]
		{
			get { return statement.GetColumnValue(i); }
		}
		/// <summary>
		/// Looks the name up on every access; an unknown name throws IndexOutOfRangeException from
		/// GetColumnIndex.
		/// </summary>
		public object this[ZString name]
		{
			get { return statement.GetColumnValue(GetColumnIndex(name)); }
		}
		
		public int GetColumnCount()
		{
			return statement.GetColumnCount();
		}
		
		public SQLiteType GetColumnType(int i)
		{
			return statement.GetColumnType(i);
		}

		public int GetColumnIndex(ZString name)
		{
			return statement.GetColumnIndex(name);
		}
		
		public object GetColumnValue(int i)
		{
			return statement.GetColumnValue(i);
		}

		public ZString ColumnValueText(int i)
		{
			return statement.ColumnValueText(i);
		}

		public int ColumnValueInt(int i)
		{
			return statement.ColumnValueInt(i);
		}

		public long ColumnValueLong(int i)
		{
			return statement.ColumnValueLong(i);
		}

		public DateTime ColumnValueDateTime(int i)
		{
			return statement.ColumnValueDateTime(i);
		}
	}
}
