/*
 * Round-trips values through an in-memory database. It binds integers, a long, a ZString, a null
 * and a pinned blob, reads them back with the typed column getters, and checks that failures raise
 * SQLiteException with the engine's code and message.
 */
using System;
using System.Runtime.InteropServices;
using Xunit;
using ZAP.Core;

// The SQLite natives of the firmware stand-in (stubs/native/sqlite.c) through the managed
// SQLiteDatabase and SQLiteStatement, in this process, on an in-memory database.
public class SQLiteTests
{
	[Fact]
	public void BoundValuesComeBackWithTheirTypes()
	{
		using SQLiteDatabase db = SQLiteDatabase.OpenMemory();
		db.Exec("CREATE TABLE t(i INTEGER, l INTEGER, s TEXT, n TEXT, b BLOB)");
		byte[] blob = { 1, 2, 0, 255 };
		using (SQLiteStatement insert = db.Prepare("INSERT INTO t VALUES(?, ?, ?, ?, ?)"))
		{
			// BindArgs fills parameters 0 to 3 in order, zero-based, as the BindBlob call at index
			// 4 shows, and the null argument binds NULL.
			insert.BindArgs(7, 1L << 40, new ZString("héllo"), null);
			// The array is pinned so that AddrOfPinnedObject gives a fixed address for the bind
			// call.
			GCHandle pin = GCHandle.Alloc(blob, GCHandleType.Pinned);
			insert.BindBlob(4, pin.AddrOfPinnedObject(), blob.Length);
			pin.Free();
			// Step returns false for an INSERT, because it yields no row.
			Assert.False(insert.Step());
		}
		// Exec takes its bind values after the SQL. Columns l, n and b of this row stay NULL.
		db.Exec("INSERT INTO t(i, s) VALUES(?, ?)", -1, "second");
		Assert.Equal(2, db.GetLastInsertRowID());

		using SQLiteStatement select = db.Prepare("SELECT i, l, s, n, b FROM t ORDER BY rowid");
		// Count is 2, the number of rows inserted, and it is read before the first Step.
		Assert.Equal(2, select.Count);
		Assert.True(select.Step());
		Assert.Equal(new[] { SQLiteType.INTEGER, SQLiteType.INTEGER, SQLiteType.TEXT, SQLiteType.NULL, SQLiteType.BLOB },
			new[] { select.GetColumnType(0), select.GetColumnType(1), select.GetColumnType(2), select.GetColumnType(3), select.GetColumnType(4) });
		// Integer columns come back boxed as long, so 7 is compared as 7L.
		Assert.Equal(7L, select.GetColumnValue(0));
		Assert.Equal(1L << 40, select.ColumnValueLong(1));
		Assert.Equal(new ZString("héllo"), select.GetColumnValue(2)); // the same atom
		Assert.Null(select.GetColumnValue(3));
		// The buffer is sized from the column's byte length, which is 4 here. ColumnValueBlob
		// returns the pointer and its length for Marshal.Copy.
		byte[] back = new byte[select.ColumnValueByteLen(4)];
		Marshal.Copy(select.ColumnValueBlob(4, out int len), back, 0, len);
		Assert.Equal(blob, back);
		// Looking up a column by name ignores case, so S finds column s at index 2.
		Assert.Equal(2, select.GetColumnIndex("S"));
		Assert.True(select.Step());
		Assert.Equal(-1, select.ColumnValueInt(0));
		Assert.Equal("second", select.ColumnValueText(2).ToString());
		Assert.False(select.Step());
	}

	[Fact]
	public void ErrorsCarrySQLitesCodeAndMessage()
	{
		using SQLiteDatabase db = SQLiteDatabase.OpenMemory();
		// The misspelled keyword fails at Prepare with the generic ERROR code.
		SQLiteException e = Assert.Throws<SQLiteException>(() => db.Prepare("SELEC 1"));
		Assert.Equal(SQLiteResult.ERROR, e.ErrorCode);
		Assert.Contains("syntax error", e.Message);

		e = Assert.Throws<SQLiteException>(() => db.Exec("INSERT INTO missing VALUES(1)"));
		Assert.Contains("no such table: missing", e.Message);

		db.Exec("CREATE TABLE t(a NOT NULL)");
		// The array wrapper passes one null value rather than a null argument array.
		e = Assert.Throws<SQLiteException>(() => db.Exec("INSERT INTO t VALUES(?)", new object[] { null }));
		Assert.Equal(SQLiteResult.CONSTRAINT, e.ErrorCode);
		Assert.Contains("NOT NULL constraint failed: t.a", e.Message);
	}
}
