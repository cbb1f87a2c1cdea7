/*
 * Mirrors SQLite's primary result codes as an enum, so a native integer result can be cast
 * straight to it.
 */
namespace ZAP.Core
{
    /// <summary>
    /// Result codes of SQLite calls.
    /// </summary>
    public enum SQLiteResult
    {
        OK = 0,
        ERROR = 1,
        INTERNAL = 2,
        PERM = 3,
        ABORT = 4,
        BUSY = 5,
        LOCKED = 6,
        NOMEM = 7,
        READONLY = 8,
        INTERRUPT = 9,
        IOERR = 10,
        CORRUPT = 11,
        NOTFOUND = 12,
        FULL = 13,
        CANTOPEN = 14,
        PROTOCOL = 15,
        EMPTY = 16,
        SCHEMA = 17,
        TOOBIG = 18,
        CONSTRAINT = 19,
        MISMATCH = 20,
        MISUSE = 21,
        NOLFS = 22,
        AUTH = 23,
        FORMAT = 24,
        RANGE = 25,
        NOTADB = 26,
        /// <summary>
        /// ROW and DONE are step outcomes rather than errors, hence the gap up to 100 and 101.
        /// </summary>
        ROW = 100,
        DONE = 101
    }
}
