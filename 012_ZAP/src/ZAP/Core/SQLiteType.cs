using System;

namespace ZAP.Core
{
    /// <summary>
    /// Type of the value of a particular column.
    /// </summary>
    public enum SQLiteType
    {
        // Types borrowed from SQLite interface (see sqlite.h)
        /// <summary>
        /// Invalid, should crash in native code if something goes wrong.
        /// </summary>
        INVALID = 0,

        /// <summary>
        /// Integer value (use GetInt()).
        /// </summary>
        INTEGER = 1, // SQLITE_INTEGER

        /// <summary>
        /// Floating point value (use GetFloat()).
        /// </summary>
        FLOAT = 2, // SQLITE_FLOAT

        /// <summary>
        /// Text or string (use GetString()).
        /// </summary>
        TEXT = 3, // SQLITE_TEXT 

        /// <summary>
        /// Binary Large Object.
        /// </summary>
        BLOB = 4, // SQLITE_BLOB 

        /// <summary>
        /// Null -- no information (error).
        /// </summary>
        NULL = 5  // SQLITE_NULL 
    }
}
