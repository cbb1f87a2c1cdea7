/*
 * Stand-in for the device firmware (lib__Internal.so), not the real firmware.
 * Area: SQLite (SQLite_*), handing on to the system's libsqlite3, one call for one call.
 *
 * Results are the SQLITE_* codes (SQLiteResult) and column types the SQLITE_* types
 * (SQLiteType). Text goes in and out as ZString atoms. A database and a statement are ZObj
 * handles (kind ZK_OTHER, "ZAP.Core.SQLiteDatabase" / "ZAP.Core.SQLiteStatement"); a statement
 * holds a reference on its database, and the last Deref finalizes or closes. Other areas may call
 * these functions from C with the declared signatures.
 *
 * Parameter indexes are counted from 0 (the managed BindArgs passes the array position), so
 * index i binds SQLite's parameter i + 1; column indexes are counted from 0 as in SQLite.
 * A bound text is the atom itself (atoms are immortal), a bound blob is copied. A column's text
 * is returned as an atom (NULL for a NULL value), a column's blob as SQLite's own buffer, valid
 * until the next step, reset or finalize. SQL with no statement in it (blank or only comments)
 * gives a statement whose step is DONE at once.
 *
 * Opening: SQLite_open_uri maps an asset:/ (read-only), zsm:/ or file:/// URI to its file, and
 * creates the missing folders of a zsm:/ one; SQLite_open takes a file name as SQLite does
 * (":memory:" included). The flags:
 *     safe                 the schema is read at once, so a file that is not a database fails
 *                          the open, and writes are synced to storage (synchronous=FULL)
 *     forceIntegrityCheck  PRAGMA integrity_check runs; unless it says "ok" the open fails
 *                          (SQLITE_CORRUPT, or the check's own error)
 *     deletePreExisting    the file and its -journal, -wal and -shm files are removed first
 *                          (SQLITE_READONLY for an asset:/ URI)
 * When an open fails no handle is left and *out is NULL.
 */
#include "zobj.h"

#include <errno.h>
#include <sqlite3.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

typedef struct Stmt { sqlite3_stmt *st; ZObj *db; } Stmt;

static void db_free(ZObj *o)
{
	sqlite3_close_v2(o->data);
	o->data = NULL;
}

static void stmt_free(ZObj *o)
{
	Stmt *s = o->data;
	if (!s)
		return;
	sqlite3_finalize(s->st);
	zderef(s->db);
	free(s);
	o->data = NULL;
}

/* the connection of a database handle, or NULL */
static sqlite3 *db_of(void *h)
{
	ZObj *o = h;
	return zvalid(o) && o->free_fn == db_free ? o->data : NULL;
}

static Stmt *stmt_data(void *h)
{
	ZObj *o = h;
	return zvalid(o) && o->free_fn == stmt_free ? o->data : NULL;
}

/* the statement of a statement handle, or NULL (SQLite's column calls take NULL as no row) */
static sqlite3_stmt *st_of(void *h)
{
	Stmt *s = stmt_data(h);
	return s ? s->st : NULL;
}

static ZObj *errmsg(sqlite3 *db)
{
	if (!db)
		return zstr(sqlite3_errstr(SQLITE_MISUSE));
	sqlite3_mutex_enter(sqlite3_db_mutex(db));
	ZObj *m = zstr(sqlite3_errmsg(db));
	sqlite3_mutex_leave(sqlite3_db_mutex(db));
	return m;
}

/* ------------------------------------------------------------------------------------------ */
/* opening                                                                                     */

static void make_parents(const char *path)
{
	char *p = strdup(path);
	for (char *s = p ? p + 1 : NULL; s && *s; s++) {
		if (*s != '/')
			continue;
		*s = 0;
		if (mkdir(p, 0777) != 0 && errno != EEXIST)
			zlog("sqlite: mkdir %s: %s", p, strerror(errno));
		*s = '/';
	}
	free(p);
}

static void remove_db_files(const char *path)
{
	static const char *const ext[] = { "", "-journal", "-wal", "-shm" };
	for (int i = 0; i < 4; i++) {
		char *f = sqlite3_mprintf("%s%s", path, ext[i]);
		if (f && unlink(f) != 0 && errno != ENOENT)
			zlog("sqlite: remove %s: %s", f, strerror(errno));
		sqlite3_free(f);
	}
}

/* SQLITE_OK if PRAGMA integrity_check says "ok"; *msg (if given) gets its lines or the error */
static int check_integrity(sqlite3 *db, ZObj **msg)
{
	sqlite3_stmt *st;
	int rc = sqlite3_prepare_v2(db, "PRAGMA integrity_check", -1, &st, NULL);
	char *text = sqlite3_mprintf("%s", "");
	int ok = 0;
	while (rc == SQLITE_OK && sqlite3_step(st) == SQLITE_ROW) {
		const char *line = (const char *)sqlite3_column_text(st, 0);
		ok = !*text && line && strcmp(line, "ok") == 0;
		char *t = sqlite3_mprintf("%s%s%s", text, *text ? "\n" : "", line ? line : "");
		sqlite3_free(text);
		text = t;
	}
	if (rc == SQLITE_OK)
		rc = sqlite3_finalize(st);
	if (msg)
		*msg = rc == SQLITE_OK ? zstr(text) : errmsg(db);
	if (rc == SQLITE_OK && !ok)
		rc = SQLITE_CORRUPT;
	sqlite3_free(text);
	return rc;
}

static int db_open(const char *path, int readonly, int safe, int check, int del, void **out)
{
	if (del)
		remove_db_files(path);
	sqlite3 *db = NULL;
	int flags = (readonly ? SQLITE_OPEN_READONLY : SQLITE_OPEN_READWRITE | SQLITE_OPEN_CREATE)
		| SQLITE_OPEN_FULLMUTEX;
	int rc = sqlite3_open_v2(path, &db, flags, NULL);
	if (rc == SQLITE_OK && safe) {
		rc = sqlite3_exec(db, "SELECT count(*) FROM sqlite_master", NULL, NULL, NULL);
		if (rc == SQLITE_OK && !readonly)
			rc = sqlite3_exec(db, "PRAGMA synchronous=FULL", NULL, NULL, NULL);
	}
	if (rc == SQLITE_OK && check)
		rc = check_integrity(db, NULL);
	if (rc != SQLITE_OK) {
		zlog("sqlite: open %s: %s", path, sqlite3_errstr(rc));
		sqlite3_close_v2(db);
		return rc;
	}
	*out = zobj_new(ZK_OTHER, "ZAP.Core.SQLiteDatabase", db, db_free);
	return SQLITE_OK;
}

int32_t SQLite_open_uri(void *uri, int32_t safe, int32_t forceIntegrityCheck, int32_t deletePreExisting,
	void **out)
{
	if (!out)
		return SQLITE_MISUSE;
	*out = NULL;
	const char *u = zstr_c(uri);
	char *path = zuri_path(u);
	if (!path)
		return SQLITE_CANTOPEN;
	int asset = strncmp(u, "asset:", 6) == 0;
	int rc = SQLITE_READONLY;
	if (!asset || !deletePreExisting) {
		if (strncmp(u, "zsm:", 4) == 0)
			make_parents(path);
		rc = db_open(path, asset, safe, forceIntegrityCheck, deletePreExisting, out);
	}
	free(path);
	return rc;
}

int32_t SQLite_open(void *name, int32_t safe, int32_t forceIntegrityCheck, int32_t deletePreExisting,
	void **out)
{
	if (!out)
		return SQLITE_MISUSE;
	*out = NULL;
	return db_open(zstr_c(name), 0, safe, forceIntegrityCheck, deletePreExisting, out);
}

int32_t SQLite_open_memory(void **out)
{
	if (!out)
		return SQLITE_MISUSE;
	*out = NULL;
	return db_open(":memory:", 0, 0, 0, 0, out);
}

/* ------------------------------------------------------------------------------------------ */
/* database                                                                                    */

void *SQLite_db_errmsg(void *db)
{
	return errmsg(db_of(db));
}

int32_t SQLite_prepare(void *db, void *sql, void **out)
{
	if (!out)
		return SQLITE_MISUSE;
	*out = NULL;
	sqlite3 *c = db_of(db);
	ZStr *s = zstr_data(sql);
	if (!c || !s)
		return SQLITE_MISUSE;
	sqlite3_stmt *st = NULL;
	int rc = sqlite3_prepare_v2(c, s->utf8, (int)s->bytes, &st, NULL);
	if (rc != SQLITE_OK)
		return rc;
	Stmt *d = malloc(sizeof *d);
	if (!d) {
		sqlite3_finalize(st);
		return SQLITE_NOMEM;
	}
	d->st = st;
	d->db = zref(db);
	*out = zobj_new(ZK_OTHER, "ZAP.Core.SQLiteStatement", d, stmt_free);
	return SQLITE_OK;
}

int32_t SQLite_exec(void *db, void *sql)
{
	sqlite3 *c = db_of(db);
	if (!c || !zstr_data(sql))
		return SQLITE_MISUSE;
	return sqlite3_exec(c, zstr_c(sql), NULL, NULL, NULL);
}

int32_t SQLite_begin(void *db)
{
	sqlite3 *c = db_of(db);
	return c ? sqlite3_exec(c, "BEGIN", NULL, NULL, NULL) : SQLITE_MISUSE;
}

int32_t SQLite_rollback(void *db)
{
	sqlite3 *c = db_of(db);
	return c ? sqlite3_exec(c, "ROLLBACK", NULL, NULL, NULL) : SQLITE_MISUSE;
}

int32_t SQLite_commit(void *db)
{
	sqlite3 *c = db_of(db);
	return c ? sqlite3_exec(c, "COMMIT", NULL, NULL, NULL) : SQLITE_MISUSE;
}

int64_t SQLite_last_insert_rowid(void *db)
{
	sqlite3 *c = db_of(db);
	return c ? sqlite3_last_insert_rowid(c) : 0;
}

/* a ZResultCode: 0 when the check says "ok", else Z_FAIL; *msg gets the check's lines or error */
int32_t SQLite_integrity_check(void *db, void **msg)
{
	sqlite3 *c = db_of(db);
	ZObj *m = NULL;
	int rc = c ? check_integrity(c, &m) : SQLITE_MISUSE;
	if (msg)
		*msg = m ? m : errmsg(c);
	return rc == SQLITE_OK ? Z_OK : Z_FAIL;
}

/* ------------------------------------------------------------------------------------------ */
/* statements                                                                                  */

void *SQLite_statement_errmsg(void *st)
{
	Stmt *s = stmt_data(st);
	return errmsg(s ? db_of(s->db) : NULL);
}

int32_t SQLite_clear_bindings(void *st)
{
	Stmt *s = stmt_data(st);
	if (!s)
		return SQLITE_MISUSE;
	return s->st ? sqlite3_clear_bindings(s->st) : SQLITE_OK;
}

int32_t SQLite_bind_null(void *st, int32_t i)
{
	return stmt_data(st) ? sqlite3_bind_null(st_of(st), i + 1) : SQLITE_MISUSE;
}

int32_t SQLite_bind_zstring(void *st, int32_t i, void *value)
{
	if (!stmt_data(st))
		return SQLITE_MISUSE;
	if (!value)
		return sqlite3_bind_null(st_of(st), i + 1);
	ZStr *s = zstr_data(value);
	if (!s)
		return SQLITE_MISUSE;
	return sqlite3_bind_text(st_of(st), i + 1, s->utf8, (int)s->bytes, SQLITE_STATIC);
}

int32_t SQLite_bind_int(void *st, int32_t i, int32_t value)
{
	return stmt_data(st) ? sqlite3_bind_int(st_of(st), i + 1, value) : SQLITE_MISUSE;
}

int32_t SQLite_bind_int64(void *st, int32_t i, int64_t value)
{
	return stmt_data(st) ? sqlite3_bind_int64(st_of(st), i + 1, value) : SQLITE_MISUSE;
}

/* the bytes are copied; a NULL buffer binds NULL */
int32_t SQLite_bind_blob(void *st, int32_t i, void *value, int32_t byteLen)
{
	if (!stmt_data(st) || byteLen < 0)
		return SQLITE_MISUSE;
	return sqlite3_bind_blob(st_of(st), i + 1, value, byteLen, SQLITE_TRANSIENT);
}

int32_t SQLite_reset(void *st)
{
	return stmt_data(st) ? sqlite3_reset(st_of(st)) : SQLITE_MISUSE;
}

int32_t SQLite_step(void *st)
{
	Stmt *s = stmt_data(st);
	if (!s)
		return SQLITE_MISUSE;
	return s->st ? sqlite3_step(s->st) : SQLITE_DONE;
}

/* steps the statement from its start to its end and resets it: the number of rows */
int32_t SQLite_count_rows(void *st, int32_t *count)
{
	int n = 0, rc = SQLITE_MISUSE;
	Stmt *s = stmt_data(st);
	if (s) {
		sqlite3_reset(s->st);
		while ((rc = SQLite_step(st)) == SQLITE_ROW)
			n++;
		sqlite3_reset(s->st);
	}
	if (count)
		*count = n;
	return rc == SQLITE_DONE ? SQLITE_OK : rc;
}

int32_t SQLite_column_count(void *st)
{
	return sqlite3_column_count(st_of(st));
}

int32_t SQLite_column_type(void *st, int32_t i)
{
	return sqlite3_column_type(st_of(st), i);
}

/* the index of the result column with that name (ASCII case ignored, as in SQL), or -1 */
int32_t SQLite_column_index(void *st, void *name)
{
	sqlite3_stmt *s = st_of(st);
	const char *want = zstr_c(name);
	int n = sqlite3_column_count(s);
	for (int i = 0; i < n; i++) {
		const char *col = sqlite3_column_name(s, i);
		if (col && sqlite3_stricmp(col, want) == 0)
			return i;
	}
	return -1;
}

void *SQLite_column_zstring(void *st, int32_t i)
{
	sqlite3_stmt *s = st_of(st);
	const char *text = (const char *)sqlite3_column_text(s, i);
	return text ? zstr_n(text, sqlite3_column_bytes(s, i)) : NULL;
}

int32_t SQLite_column_int(void *st, int32_t i)
{
	return sqlite3_column_int(st_of(st), i);
}

int64_t SQLite_column_int64(void *st, int32_t i)
{
	return sqlite3_column_int64(st_of(st), i);
}

void *SQLite_column_blob(void *st, int32_t i)
{
	return (void *)sqlite3_column_blob(st_of(st), i);
}

void *SQLite_column_blob_len(void *st, int32_t i, int32_t *byteLen)
{
	sqlite3_stmt *s = st_of(st);
	const void *p = sqlite3_column_blob(s, i);
	if (byteLen)
		*byteLen = sqlite3_column_bytes(s, i);
	return (void *)p;
}

int32_t SQLite_column_byteLen(void *st, int32_t i)
{
	return sqlite3_column_bytes(st_of(st), i);
}
