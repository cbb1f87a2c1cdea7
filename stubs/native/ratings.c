/*
 * Stand-in for the device firmware (lib__Internal.so), not the real firmware.
 * Area: the rating store (NZRatingManager_*), which ZRatingStore reads and writes: one rating
 * for each property ("trackID", "artistID", "albumID") and value (the item's id), on the
 * internal scale (-10 banned .. 10 four stars, 0 unrated).
 *
 * The ratings are SQLite (libsqlite3) in zsm:/state/Ratings.db (<root>/zsm/state/Ratings.db),
 * opened at the first NZRatingManager_Instance, with the plainest schema:
 *   ratings (property, value, rating, data1, data2, data3), one row a property and value
 * A rating set again replaces the row. GetRating of an item with no row gives 0 (unrated).
 * BeginTransaction and CommitTransaction are SQLite's BEGIN and COMMIT.
 */
#include "zobj.h"

#include <limits.h>
#include <sqlite3.h>
#include <stdio.h>
#include <sys/stat.h>

static pthread_mutex_t r_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_once_t r_once = PTHREAD_ONCE_INIT;
static sqlite3 *g_db;
static ZObj *g_manager;                         /* the NZRatingManager_Instance handle */

static const char SCHEMA[] =
	"CREATE TABLE IF NOT EXISTS ratings (property TEXT NOT NULL, value TEXT NOT NULL,"
	" rating INTEGER, data1 TEXT, data2 TEXT, data3 TEXT, PRIMARY KEY (property, value));";

static void ratings_init(void)
{
	char path[PATH_MAX];
	snprintf(path, sizeof path, "%s/zsm", zroot());
	mkdir(path, 0755);
	snprintf(path, sizeof path, "%s/zsm/state", zroot());
	mkdir(path, 0755);
	snprintf(path, sizeof path, "%s/zsm/state/Ratings.db", zroot());
	if (sqlite3_open(path, &g_db) != SQLITE_OK ||
		sqlite3_exec(g_db, SCHEMA, NULL, NULL, NULL) != SQLITE_OK) {
		zlog("ratings: cannot open %s: %s", path, sqlite3_errmsg(g_db));
		sqlite3_close(g_db);
		g_db = NULL;
	}
	g_manager = zobj_new(ZK_OTHER, "ZAP.Ratings.ZRatingManager", NULL, NULL);
}

static void ratings(void)
{
	pthread_once(&r_once, ratings_init);
}

/* binds a string handle's text, or NULL */
static void bind_str(sqlite3_stmt *st, int i, ZObj *s)
{
	if (s)
		sqlite3_bind_text(st, i, zstr_c(s), -1, SQLITE_TRANSIENT);
	else
		sqlite3_bind_null(st, i);
}

void *NZRatingManager_Instance(void)
{
	ratings();
	return zref(g_manager);
}

int32_t NZRatingManager_SetRating(void *manager, void *property, void *value, int32_t rating,
	void *data1, void *data2, void *data3)
{
	(void)manager;
	sqlite3_stmt *st;
	ratings();
	if (!property || !value)
		return -4;                              /* ZResultCode.INVALIDARG */
	if (!g_db)
		return Z_FAIL;
	pthread_mutex_lock(&r_lock);
	int rc = sqlite3_prepare_v2(g_db, "INSERT OR REPLACE INTO ratings (property, value, rating,"
		" data1, data2, data3) VALUES (?, ?, ?, ?, ?, ?)", -1, &st, NULL);
	if (rc == SQLITE_OK) {
		bind_str(st, 1, property);
		bind_str(st, 2, value);
		sqlite3_bind_int(st, 3, rating);
		bind_str(st, 4, data1);
		bind_str(st, 5, data2);
		bind_str(st, 6, data3);
		rc = sqlite3_step(st);
	}
	sqlite3_finalize(st);
	pthread_mutex_unlock(&r_lock);
	if (rc != SQLITE_DONE) {
		zlog("ratings: cannot store %s %s: %s", zstr_c(property), zstr_c(value),
			sqlite3_errmsg(g_db));
		return Z_FAIL;
	}
	zlog("ratings: %s %s rated %d", zstr_c(property), zstr_c(value), rating);
	return Z_OK;
}

int32_t NZRatingManager_GetRating(void *manager, void *property, void *value, int32_t *rating)
{
	(void)manager;
	sqlite3_stmt *st;
	if (rating)
		*rating = 0;
	ratings();
	if (!property || !value || !rating)
		return -4;
	if (!g_db)
		return Z_FAIL;
	pthread_mutex_lock(&r_lock);
	int rc = sqlite3_prepare_v2(g_db, "SELECT rating FROM ratings WHERE property = ? AND"
		" value = ?", -1, &st, NULL);
	if (rc == SQLITE_OK) {
		bind_str(st, 1, property);
		bind_str(st, 2, value);
		rc = sqlite3_step(st);
		if (rc == SQLITE_ROW)
			*rating = sqlite3_column_int(st, 0);
	}
	sqlite3_finalize(st);
	pthread_mutex_unlock(&r_lock);
	return rc == SQLITE_ROW || rc == SQLITE_DONE ? Z_OK : Z_FAIL;
}

static int32_t exec(const char *sql)
{
	ratings();
	if (!g_db)
		return Z_FAIL;
	pthread_mutex_lock(&r_lock);
	int rc = sqlite3_exec(g_db, sql, NULL, NULL, NULL);
	pthread_mutex_unlock(&r_lock);
	return rc == SQLITE_OK ? Z_OK : Z_FAIL;
}

int32_t NZRatingManager_BeginTransaction(void *manager)
{
	(void)manager;
	return exec("BEGIN");
}

int32_t NZRatingManager_CommitTransaction(void *manager)
{
	(void)manager;
	return exec("COMMIT");
}
