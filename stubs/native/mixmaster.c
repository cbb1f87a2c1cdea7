/*
 * Stand-in for the device firmware (lib__Internal.so), not the real firmware.
 * Area: MixMaster, the music download service's state (NZMixMaster_*, ZMixMasterRequest_*,
 * ZMixMasterPendingRequest_*, ZMixMasterFailedRequest_*, NZMixMasterObject_* but Promote) and
 * the data tree's MixMaster folder (MixMaster/{Download,Pending}/{Explicit,Recommendation,
 * MixList}, MixMaster/Failures), which media.c's tree takes from zmixmaster_tree().
 *
 * The database is SQLite in <root>/zsm/state/mixmaster.db, opened with sqlite.c's SQLite_open_uri;
 * the managed code gets the same handle (NZMixMaster_DB) and runs its own SQL on it, so the
 * stand-in's statements and the code's share one connection. The plainest schema that SQL reads:
 *   request (rowid, type, obj, value, title, artist, album, recommendationType, recommender,
 *            source, realm, touched (unix seconds; negative: put first), pending)
 *            the queue of the worker's requests (TrackRequest, AlbumRequest, SimilarTrack,
 *            SimilarArtist, AddPlaylist, and the rating and licence requests)
 *   failure (rowid, requestType, errorType, resultCode, title, artist, album, savedType,
 *            savedObj, savedValue, realm): the requests that failed; a retry queues savedType,
 *            savedObj, savedValue as a request again
 *   track (rowid, trackID, uri, title, artist, album, trackNumber, duration, realm,
 *          libraryID): the tracks the worker added (NZMixMasterObject_Add); libraryID is their
 *          media row once the download is in the library
 * At the first start (no database yet) the request queue gets the pending requests of the sample
 * content <root>/sample/downloads.txt (stubs/device/downloads.txt; its format is told there).
 *
 * Mix media objects (ZMixMediaObject) are kept for the run, one per track, so the worker's
 * lookups by track ID or URI find the same object with the fields it set. A finished download of
 * such an object (download.c calls zmixmaster_download_done) becomes a song of the library
 * through media.c's zmedia_add_song, before the Done event reaches the worker.
 *
 * The MixMaster lists are kept up to date in place (the same list objects) on every change of
 * the queue, the failures or the downloads; a list read after a change has its new items.
 */
#define _GNU_SOURCE
#include "zobj.h"

#include <limits.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>

#define SQLITE_ROW 100
#define SQLITE_DONE 101

/* sqlite.c (declared by the managed code with these signatures) */
int32_t SQLite_open_uri(void *uri, int32_t safe, int32_t check, int32_t delete_old, void **db);
int32_t SQLite_prepare(void *db, void *sql, void **st);
int32_t SQLite_exec(void *db, void *sql);
int32_t SQLite_bind_zstring(void *st, int32_t i, void *value);
int32_t SQLite_bind_int(void *st, int32_t i, int32_t value);
int32_t SQLite_bind_int64(void *st, int32_t i, int64_t value);
int32_t SQLite_step(void *st);
void *SQLite_column_zstring(void *st, int32_t i);
int32_t SQLite_column_int(void *st, int32_t i);
int64_t SQLite_column_int64(void *st, int32_t i);
int64_t SQLite_last_insert_rowid(void *db);
void *SQLite_db_errmsg(void *db);
/* xml.c */
ZObj *NZXMLNode_FindChild(ZObj *node, ZObj *name);
ZObj *NZXMLNode_GetValue(ZObj *node);
ZObj *NZXMLNode_GetAttrValue(ZObj *node, ZObj *name);
/* download.c: the downloads of a type (+1 list) */
void *NZDownloadManager_GetTasksByType(void *mgr, void *type);
int32_t NZMediaList_Clear(void *list);
/* media.c: a downloaded song's row in the library */
int64_t zmedia_add_song(const char *title, const char *artist, const char *album, int track,
	int seconds);
/* media.c: a friend's recommendation joins Library/Music/Recommendations */
void zmedia_add_recommendation(ZObj *o);

/* ZMixMaster.UserRequestType, ZMixMasterFailedRequest.RequestType, ZMixMasterItem.State,
 * ZMixMetaData.RecommendType */
enum { UR_TRACK = 0, UR_ALBUM = 1, UR_MIXLIST = 2, UR_PLAYLIST = 3 };
enum { ST_PENDING = 0, ST_QUEUED = 1, ST_ERROR = 2 };
#define RECOMMEND_FRIEND 1

static pthread_mutex_t mm_lock;
static pthread_once_t mm_once = PTHREAD_ONCE_INIT;
static ZObj *g_mm;                              /* the NZMixMaster_Instance handle */
static ZObj *g_db;                              /* SQLiteDatabase of mixmaster.db */
static ZObj **g_tracks;                         /* the mix media objects of the run */
static int g_ntracks;
/* the tree's items of the lists: Download Explicit, Recommendation, MixList, Pending the same,
 * Failures (a ZMixMasterFailuresItem) */
enum { L_DOWNLOAD = 0, L_PENDING = 3, L_FAILURES = 6, L_COUNT = 7 };
static ZObj *g_leaf[L_COUNT];

static const char SCHEMA[] =
	"CREATE TABLE IF NOT EXISTS request (type TEXT, obj TEXT, value TEXT, title TEXT,"
	" artist TEXT, album TEXT, recommendationType INTEGER DEFAULT 0, recommender TEXT,"
	" source TEXT, realm TEXT, touched INTEGER, pending INTEGER DEFAULT 0);"
	"CREATE TABLE IF NOT EXISTS failure (requestType INTEGER, errorType INTEGER,"
	" resultCode INTEGER, title TEXT, artist TEXT, album TEXT, savedType TEXT, savedObj TEXT,"
	" savedValue TEXT, realm TEXT);"
	"CREATE TABLE IF NOT EXISTS track (trackID TEXT, uri TEXT, title TEXT, artist TEXT,"
	" album TEXT, trackNumber INTEGER, duration INTEGER, realm TEXT, libraryID INTEGER);";

/* ------------------------------------------------------------------------------------------ */
/* the database                                                                                 */

/* a statement of sql with its arguments bound by fmt: 's' a string atom (NULL binds NULL), 'c' a
 * C string, 'i' an int32, 'l' an int64 (+1, NULL on error) */
static ZObj *mm_prepare(const char *sql, const char *fmt, ...)
{
	ZObj *st = NULL;
	if (!g_db || SQLite_prepare(g_db, zstr(sql), (void **)&st) != 0) {
		zlog("mixmaster: %s: %s", sql, zstr_c(SQLite_db_errmsg(g_db)));
		return NULL;
	}
	va_list ap;
	va_start(ap, fmt);
	for (int i = 0; fmt[i]; i++) {
		if (fmt[i] == 's') {
			SQLite_bind_zstring(st, i, va_arg(ap, ZObj *));
		} else if (fmt[i] == 'c') {
			const char *c = va_arg(ap, const char *);
			SQLite_bind_zstring(st, i, c ? zstr(c) : NULL);
		} else if (fmt[i] == 'i') {
			SQLite_bind_int(st, i, va_arg(ap, int32_t));
		} else {
			SQLite_bind_int64(st, i, va_arg(ap, int64_t));
		}
	}
	va_end(ap);
	return st;
}

/* steps a statement to its end and lets go of it: Z_OK or Z_FAIL */
static int mm_done(ZObj *st)
{
	int rc = st ? SQLite_step(st) : 0;
	zderef(st);
	return rc == SQLITE_DONE || rc == SQLITE_ROW ? Z_OK : Z_FAIL;
}

static int64_t now_s(void)
{
	return (int64_t)time(NULL);
}

/* the sample content: tab-separated lines
 *   request <type> <obj> <value> <title> <artist> <album> <source> <realm>
 *   failure <requestType> <errorType> <resultCode> <title> <artist> <album> <type> <obj> <value>
 *           <realm>  */
static void load_sample(void)
{
	char path[PATH_MAX], line[1024];
	int n = 0, failed = 0;
	snprintf(path, sizeof path, "%s/sample/downloads.txt", zroot());
	FILE *f = fopen(path, "r");
	if (!f)
		return;
	while (fgets(line, sizeof line, f)) {
		char *col[11] = { 0 };
		int k = ztab_split(line, col, 11);
		const char *v[11];
		for (int i = 1; i < k; i++)
			v[i] = col[i][0] ? col[i] : NULL;
		if (!strcmp(col[0], "request") && k >= 9) {
			mm_done(mm_prepare("INSERT INTO request (type, obj, value, title, artist, album,"
				" source, realm, touched) VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?)", "ccccccccl", v[1],
				v[2], v[3], v[4], v[5], v[6], v[7], v[8], now_s()));
			n++;
		} else if (!strcmp(col[0], "failure") && k >= 11) {
			mm_done(mm_prepare("INSERT INTO failure (requestType, errorType, resultCode, title,"
				" artist, album, savedType, savedObj, savedValue, realm)"
				" VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", "iiiccccccc", atoi(col[1]), atoi(col[2]),
				atoi(col[3]), v[4], v[5], v[6], v[7], v[8], v[9], v[10]));
			failed++;
		}
	}
	fclose(f);
	zlog("mixmaster: %d pending requests, %d failures from %s", n, failed, path);
}

static void mm_init(void)
{
	char path[PATH_MAX];
	struct stat sb;
	pthread_mutexattr_t a;
	pthread_mutexattr_init(&a);
	pthread_mutexattr_settype(&a, PTHREAD_MUTEX_RECURSIVE);
	pthread_mutex_init(&mm_lock, &a);
	pthread_mutexattr_destroy(&a);
	snprintf(path, sizeof path, "%s/zsm/state/mixmaster.db", zroot());
	int fresh = stat(path, &sb) != 0;
	if (SQLite_open_uri(zstr("zsm:/state/mixmaster.db"), 0, 0, 0, (void **)&g_db) != 0) {
		zlog("mixmaster: cannot open %s", path);
		return;
	}
	SQLite_exec(g_db, zstr(SCHEMA));
	if (fresh)
		load_sample();
	g_mm = zobj_new(ZK_OTHER, "ZAP.MixMaster.ZMixMaster", NULL, NULL);
}

static void mm(void)
{
	pthread_once(&mm_once, mm_init);
}

/* ------------------------------------------------------------------------------------------ */
/* the tree's lists                                                                             */

static ZObj *metadata(ZObj *title, ZObj *artist, ZObj *album, int recommend, ZObj *recommender)
{
	ZObj *md = zobj_new(ZK_OTHER, "ZAP.MixMaster.ZMixMetaData", NULL, NULL);
	if (title)
		zset_str(md, "title", title);
	if (artist)
		zset_str(md, "artist", artist);
	if (album)
		zset_str(md, "album", album);
	zset_i32(md, "RecommendationType", recommend);
	if (recommender)
		zset_str(md, "Recommender", recommender);
	return md;
}

/* a tree item's content: its list (made at the first call) refilled in place with the given
 * items (taken over), and the page that reads it told */
static void list_set(ZObj *leaf, ZObj **items, int n)
{
	ZObj *list = zget_obj(leaf, "content");
	if (!list) {
		list = zlist_new("ZAP.Core.ZDataListProxy");
		zset_obj(leaf, "content", list);
	}
	int before = zlist_of(list)->n;
	NZMediaList_Clear(list);
	for (int i = 0; i < n; i++) {
		zlist_add(list, items[i]);
		zderef(items[i]);
	}
	free(items);
	if (before)
		zdatalist_changed(list, 1, 0, before);
	if (n)
		zdatalist_changed(list, 0, 0, n);
	zderef(list);
}

typedef struct Items { ZObj **v; int n; } Items;

static void items_add(Items *it, ZObj *o)
{
	it->v = realloc(it->v, (size_t)(it->n + 1) * sizeof *it->v);
	it->v[it->n++] = o;
}

static int user_type(const char *type)
{
	if (!strcmp(type, "TrackRequest"))
		return UR_TRACK;
	if (!strcmp(type, "AlbumRequest"))
		return UR_ALBUM;
	if (!strcmp(type, "SimilarTrack") || !strcmp(type, "SimilarArtist"))
		return UR_MIXLIST;
	return -1;
}

/* the request object of a row of the queue (+1), NULL if there is none */
static ZObj *request_object(int64_t rowid)
{
	ZObj *st = mm_prepare("SELECT type, title, artist, album, recommendationType, recommender"
		" FROM request WHERE rowid = ?", "l", rowid), *o = NULL;
	if (st && SQLite_step(st) == SQLITE_ROW) {
		o = zobj_new(ZK_OTHER, "ZAP.MixMaster.ZMixMasterPendingRequest", NULL, NULL);
		zset_i64(o, "rowid", rowid);
		zset_i32(o, "RequestType", user_type(zstr_c(SQLite_column_zstring(st, 0))));
		ZObj *md = metadata(SQLite_column_zstring(st, 1), SQLite_column_zstring(st, 2),
			SQLite_column_zstring(st, 3), SQLite_column_int(st, 4), SQLite_column_zstring(st, 5));
		zset_obj(o, "MetaDataField", md);
		zderef(md);
	}
	zderef(st);
	return o;
}

static ZObj *failure_object(int64_t rowid)
{
	ZObj *st = mm_prepare("SELECT requestType, errorType, resultCode, title, artist, album"
		" FROM failure WHERE rowid = ?", "l", rowid), *o = NULL;
	if (st && SQLite_step(st) == SQLITE_ROW) {
		o = zobj_new(ZK_OTHER, "ZAP.MixMaster.ZMixMasterFailedRequest", NULL, NULL);
		zset_i64(o, "rowid", rowid);
		zset_i32(o, "RequestType", SQLite_column_int(st, 0));
		zset_i32(o, "ErrorType", SQLite_column_int(st, 1));
		zset_i32(o, "ResultCode", SQLite_column_int(st, 2));
		ZObj *md = metadata(SQLite_column_zstring(st, 3), SQLite_column_zstring(st, 4),
			SQLite_column_zstring(st, 5), 0, NULL);
		zset_obj(o, "MetaDataField", md);
		zderef(md);
	}
	zderef(st);
	return o;
}

static ZObj *list_item(const char *type, const char *field, ZObj *request, int state)
{
	ZObj *item = zobj_new(ZK_OTHER, type, NULL, NULL);
	ZField *f = zget(request, zstr("MetaDataField"));
	ZField *t = f && f->type == ZF_OBJ ? zget(f->v.o, zstr("title")) : NULL;
	if (t && t->type == ZF_STR)
		zset_str(item, "label", t->v.s);
	zset_i32(item, "DownloadStatus", state);
	zset_obj(item, field, request);
	return item;
}

/* reads the queue, the failures and the downloads into the tree's lists */
static void refresh(void)
{
	static const char *const pending_type[] = { "ZAP.MixMaster.ZMixMasterPendingTrackItem",
		"ZAP.MixMaster.ZMixMasterPendingAlbumItem", "ZAP.MixMaster.ZMixMasterPendingMixListItem" };
	static const char *const failed_type[] = { "ZAP.MixMaster.ZMixMasterFailedTrackItem",
		"ZAP.MixMaster.ZMixMasterFailedAlbumItem", "ZAP.MixMaster.ZMixMasterFailedMixListItem",
		"ZAP.MixMaster.ZMixMasterFailedPlaylistItem" };
	Items lists[L_COUNT] = { { 0 } };
	if (!g_leaf[0])
		return;
	pthread_mutex_lock(&mm_lock);
	ZObj *st = mm_prepare("SELECT rowid, type, recommendationType FROM request ORDER BY touched",
		"");
	while (st && SQLite_step(st) == SQLITE_ROW) {
		int type = user_type(zstr_c(SQLite_column_zstring(st, 1)));
		if (type < 0)
			continue;
		ZObj *r = request_object(SQLite_column_int64(st, 0));
		int which = type == UR_MIXLIST ? 2 : SQLite_column_int(st, 2) == RECOMMEND_FRIEND;
		items_add(&lists[L_PENDING + which], list_item(pending_type[type], "PendingRequest", r,
			ST_PENDING));
		zderef(r);
	}
	zderef(st);
	st = mm_prepare("SELECT rowid, requestType FROM failure ORDER BY rowid", "");
	while (st && SQLite_step(st) == SQLITE_ROW) {
		int type = SQLite_column_int(st, 1);
		ZObj *r = failure_object(SQLite_column_int64(st, 0));
		items_add(&lists[L_FAILURES], list_item(failed_type[type >= 0 && type <= 3 ? type : 0],
			"FailedRequest", r, ST_ERROR));
		zderef(r);
	}
	zderef(st);
	ZObj *downloads = NZDownloadManager_GetTasksByType(NULL, zstr("MixMaster"));
	ZList *dl = zlist_of(downloads);
	for (int i = 0; dl && i < dl->n; i++) {
		/* a download's list: friend recommendations, mixes, the rest explicit */
		int32_t recommend = 0;
		ZObj *mo = NULL, *md = NULL;
		int which = 0;
		pthread_mutex_lock(&dl->items[i]->lock);
		ZField *f = zget(dl->items[i], zstr("MediaObject"));
		mo = f && f->type == ZF_OBJ ? zref(f->v.o) : NULL;
		pthread_mutex_unlock(&dl->items[i]->lock);
		if (!mo)
			continue;               /* listed once its media object is linked */
		pthread_mutex_lock(&mo->lock);
		f = zget(mo, zstr("metaData"));
		md = f && f->type == ZF_OBJ ? zref(f->v.o) : NULL;
		pthread_mutex_unlock(&mo->lock);
		if (md) {
			zget_i32(md, "RecommendationType", &recommend);
			pthread_mutex_lock(&md->lock);
			f = zget(md, zstr("MixListName"));
			which = recommend == RECOMMEND_FRIEND ? 1 : f && f->type == ZF_STR &&
				*zstr_c(f->v.s) ? 2 : 0;
			pthread_mutex_unlock(&md->lock);
		}
		items_add(&lists[L_DOWNLOAD + which], zref(dl->items[i]));
		zderef(md);
		zderef(mo);
	}
	zderef(downloads);
	zset_i32(g_leaf[L_FAILURES], "FailureCount", lists[L_FAILURES].n);
	for (int i = 0; i < L_COUNT; i++)
		list_set(g_leaf[i], lists[i].v, lists[i].n);
	pthread_mutex_unlock(&mm_lock);
}

/* download.c: the downloads changed */
void zmixmaster_downloads_changed(void)
{
	refresh();
}

static ZObj *folder(const char *name, ZObj **leaves)
{
	static const char *kinds[] = { "Explicit", "Recommendation", "MixList" };
	ZObj *content = zlist_new("ZAP.Core.ZDataListProxy");
	for (int i = 0; i < 3; i++) {
		leaves[i] = ztree_item("ZAP.Core.ZDataItem", kinds[i], NULL);
		zlist_add(content, leaves[i]);
	}
	ZObj *o = ztree_item("ZAP.Core.ZDataItem", name, content);
	zderef(content);
	return o;
}

/* the data tree's MixMaster folder (+1), for media.c's tree */
ZObj *zmixmaster_tree(void)
{
	static ZObj *tree;
	mm();
	pthread_mutex_lock(&mm_lock);
	if (tree) {
		pthread_mutex_unlock(&mm_lock);
		return zref(tree);
	}
	ZObj *items[] = { folder("Download", g_leaf + L_DOWNLOAD),
		folder("Pending", g_leaf + L_PENDING),
		g_leaf[L_FAILURES] = ztree_item("ZAP.MixMaster.ZMixMasterFailuresItem", "Failures", NULL) };
	zref(items[2]);
	pthread_mutex_unlock(&mm_lock);
	refresh();
	ZObj *content = zlist_new("ZAP.Core.ZDataListProxy");
	for (int i = 0; i < 3; i++) {
		zlist_add(content, items[i]);
		zderef(items[i]);
	}
	pthread_mutex_lock(&mm_lock);
	tree = ztree_item("ZAP.Core.ZDataItem", "MixMaster", content);
	pthread_mutex_unlock(&mm_lock);
	zderef(content);
	return zref(tree);
}

/* ------------------------------------------------------------------------------------------ */
/* NZMixMaster_*                                                                               */

void *NZMixMaster_Instance(void)
{
	mm();
	return zref(g_mm);
}

void *NZMixMaster_DB(void *mixmaster)
{
	(void)mixmaster;
	mm();
	return zref(g_db);
}

static ZObj *track_object(ZObj *st);

/* the tracks added before this run, with their objects */
int32_t NZMixMaster_PreloadCache(void *mixmaster)
{
	(void)mixmaster;
	mm();
	pthread_mutex_lock(&mm_lock);
	if (!g_ntracks) {
		ZObj *st = mm_prepare("SELECT rowid, trackID, uri, title, artist, album, trackNumber,"
			" duration, realm, libraryID FROM track", "");
		while (st && SQLite_step(st) == SQLITE_ROW) {
			g_tracks = realloc(g_tracks, (size_t)(g_ntracks + 1) * sizeof *g_tracks);
			g_tracks[g_ntracks++] = track_object(st);
		}
		zderef(st);
	}
	pthread_mutex_unlock(&mm_lock);
	return Z_OK;
}

/* a download and its media object: the download's MediaObject (ZMixMasterDownload) */
int32_t NZMixMaster_AddToCache(void *mixmaster, void *download, void *media)
{
	(void)mixmaster;
	if (!zvalid(download))
		return Z_FAIL;
	zset_obj(download, "MediaObject", media);
	refresh();
	return Z_OK;
}

/* a download that ends without a song in the library: the object is forgotten, so a new
 * request for its track is downloaded again */
int32_t NZMixMaster_RemoveFromCache(void *mixmaster, void *download, void *media)
{
	ZObj *o = media;
	int64_t rowid = 0, library = 0;
	(void)mixmaster;
	(void)download;
	if (!zvalid(o))
		return Z_OK;
	pthread_mutex_lock(&o->lock);
	ZField *f = zget(o, zstr("mixmaster.rowid"));
	rowid = f && f->type == ZF_I64 ? f->v.i64 : 0;
	f = zget(o, zstr("libraryID"));
	library = f && f->type == ZF_I64 ? f->v.i64 : 0;
	pthread_mutex_unlock(&o->lock);
	if (library)
		return Z_OK;
	pthread_mutex_lock(&mm_lock);
	for (int i = 0; i < g_ntracks; i++) {
		if (g_tracks[i] == o) {
			g_tracks[i] = g_tracks[--g_ntracks];
			zderef(o);
			break;
		}
	}
	mm_done(mm_prepare("DELETE FROM track WHERE rowid = ?", "l", rowid));
	pthread_mutex_unlock(&mm_lock);
	return Z_OK;
}

int32_t NZMixMaster_ValidateMixLists(void *mixmaster)
{
	(void)mixmaster;
	return Z_OK;
}

/* ------------------------------------------------------------------------------------------ */
/* the request queue and the failures                                                          */

int32_t ZMixMasterPendingRequest_Create(void *type, void *obj, void *value, void *title,
	void *artist, void *album, int32_t recommendation, void *recommender, void *source,
	void *realm)
{
	mm();
	if (!type)
		return Z_FAIL;
	int rc = mm_done(mm_prepare("INSERT INTO request (type, obj, value, title, artist, album,"
		" recommendationType, recommender, source, realm, touched)"
		" VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", "ssssssisssl", type, obj, value, title,
		artist, album, recommendation, recommender, source, realm, now_s()));
	refresh();
	return rc;
}

void *ZMixMasterRequest_Create(int64_t rowid, void *type)
{
	mm();
	pthread_mutex_lock(&mm_lock);
	ZObj *o = request_object(rowid);
	pthread_mutex_unlock(&mm_lock);
	if (!o) {
		o = zobj_new(ZK_OTHER, "ZAP.MixMaster.ZMixMasterPendingRequest", NULL, NULL);
		zset_i64(o, "rowid", rowid);
		zset_i32(o, "RequestType", type ? user_type(zstr_c(type)) : -1);
		ZObj *md = metadata(NULL, NULL, NULL, 0, NULL);
		zset_obj(o, "MetaDataField", md);
		zderef(md);
	}
	return o;
}

static int64_t rowid_of(void *o)
{
	ZObj *r = o;
	int64_t id = 0;
	if (!zvalid(r))
		return 0;
	pthread_mutex_lock(&r->lock);
	ZField *f = zget(r, zstr("rowid"));
	if (f && f->type == ZF_I64)
		id = f->v.i64;
	pthread_mutex_unlock(&r->lock);
	return id;
}

/* the request first in the queue: its touched time negative, the latest one first */
int32_t ZMixMasterRequest_PrioritzeRequest(void *request)
{
	mm();
	int rc = mm_done(mm_prepare("UPDATE request SET touched = ? WHERE rowid = ?", "ll",
		-now_s(), rowid_of(request)));
	refresh();
	return rc;
}

int32_t ZMixMasterPendingRequest_Remove(int64_t rowid);

int32_t ZMixMasterRequest_Delete(void *request)
{
	return ZMixMasterPendingRequest_Remove(rowid_of(request));
}

int32_t ZMixMasterPendingRequest_Remove(int64_t rowid)
{
	mm();
	int rc = mm_done(mm_prepare("DELETE FROM request WHERE rowid = ?", "l", rowid));
	refresh();
	return rc;
}

/* the rows the code's SELECT gives in its first column */
int32_t ZMixMasterPendingRequest_RemoveBySql(void *sql)
{
	ZObj *st = NULL;
	mm();
	if (!sql || SQLite_prepare(g_db, sql, (void **)&st) != 0)
		return Z_FAIL;
	int64_t *ids = NULL;
	int n = 0;
	while (SQLite_step(st) == SQLITE_ROW) {
		ids = realloc(ids, (size_t)(n + 1) * sizeof *ids);
		ids[n++] = SQLite_column_int64(st, 0);
	}
	zderef(st);
	for (int i = 0; i < n; i++)
		mm_done(mm_prepare("DELETE FROM request WHERE rowid = ?", "l", ids[i]));
	free(ids);
	refresh();
	return Z_OK;
}

int32_t ZMixMasterFailedRequest_Create(int32_t requestType, int32_t errorType, int32_t result,
	void *title, void *artist, void *album, void *savedType, void *savedObj, void *savedValue,
	void *realm)
{
	mm();
	int rc = mm_done(mm_prepare("INSERT INTO failure (requestType, errorType, resultCode, title,"
		" artist, album, savedType, savedObj, savedValue, realm)"
		" VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", "iiisssssss", requestType, errorType, result, title, artist, album, savedType, savedObj,
		savedValue, realm));
	zlog("mixmaster: failed %s %s \"%s\" (error %d, result %d)", zstr_c(savedType),
		zstr_c(savedObj), zstr_c(title), errorType, result);
	refresh();
	return rc;
}

/* the failure's request queued again (touched now, so the worker asks for it as the user's) */
int32_t ZMixMasterFailedRequest_Retry(void *request)
{
	mm();
	int64_t id = rowid_of(request);
	pthread_mutex_lock(&mm_lock);
	int rc = mm_done(mm_prepare("INSERT INTO request (type, obj, value, title, artist, album,"
		" realm, touched) SELECT savedType, savedObj, savedValue, title, artist, album, realm, ?"
		" FROM failure WHERE rowid = ?", "ll", now_s(), id));
	if (rc == Z_OK)
		rc = mm_done(mm_prepare("DELETE FROM failure WHERE rowid = ?", "l", id));
	pthread_mutex_unlock(&mm_lock);
	zlog("mixmaster: retry of failure %lld queued", (long long)id);
	refresh();
	return rc;
}

int32_t ZMixMasterFailedRequest_Delete(void *request)
{
	mm();
	int rc = mm_done(mm_prepare("DELETE FROM failure WHERE rowid = ?", "l", rowid_of(request)));
	refresh();
	return rc;
}

int32_t ZMixMasterFailedRequest_DeleteAll(void)
{
	mm();
	int rc = mm_done(mm_prepare("DELETE FROM failure", ""));
	refresh();
	return rc;
}

/* ------------------------------------------------------------------------------------------ */
/* mix media objects (NZMixMasterObject_*)                                                      */

static const char *text_of(ZObj *o, const char *field)
{
	ZField *f = zget(o, zstr(field));
	return f && f->type == ZF_STR ? zstr_c(f->v.s) : NULL;
}

static ZObj *md_of(ZObj *o)
{
	ZField *f = zget(o, zstr("metaData"));
	return f && f->type == ZF_OBJ ? f->v.o : NULL;
}

void *NZMixMasterObject_Create(void *impl)
{
	ZObj *o = zobj_new(ZK_OTHER, "ZAP.MixMaster.ZMixMediaObject", NULL, NULL);
	zset_str(o, "implementationName", impl ? impl : zstr("mixmaster"));
	zset_str(o, "mimeType", zstr("audio/mpeg"));
	zset_i32(o, "permissions", 0x7ffffffe);         /* ZMediaPermission.Everything */
	ZObj *md = metadata(NULL, NULL, NULL, 0, NULL);
	zset_obj(o, "metaData", md);
	zderef(md);
	return o;
}

/* a track row's object (+1): the object as Add left it */
static ZObj *track_object(ZObj *st)
{
	ZObj *o = NZMixMasterObject_Create(zstr("mixmaster")), *md = md_of(o);
	zset_i64(o, "mixmaster.rowid", SQLite_column_int64(st, 0));
	zset_str(md, "trackID", SQLite_column_zstring(st, 1));
	if (SQLite_column_zstring(st, 2))
		zset_str(o, "uri", SQLite_column_zstring(st, 2));
	if (SQLite_column_zstring(st, 3)) {
		zset_str(md, "title", SQLite_column_zstring(st, 3));
		zset_str(o, "label", SQLite_column_zstring(st, 3));
	}
	if (SQLite_column_zstring(st, 4))
		zset_str(md, "artist", SQLite_column_zstring(st, 4));
	if (SQLite_column_zstring(st, 5))
		zset_str(md, "album", SQLite_column_zstring(st, 5));
	zset_i32(md, "trackNumber", SQLite_column_int(st, 6));
	zset_i32(o, "duration", SQLite_column_int(st, 7));
	if (SQLite_column_zstring(st, 8))
		zset_str(o, "serviceURI", SQLite_column_zstring(st, 8));
	if (SQLite_column_int64(st, 9))
		zset_i64(o, "libraryID", SQLite_column_int64(st, 9));
	return o;
}

static ZObj *child(ZObj *node, const char *name)
{
	return NZXMLNode_FindChild(node, zstr(name));
}

/* a zsi:Track: zsi:Song (ID, Duration in seconds, TrackNumber, URI the file is downloaded
 * from) with its zsi:Title, zsi:Artist (Name), zsi:Album (Name) */
int32_t NZMixMasterObject_ParseXML(void *object, void *xml, void *albumArt)
{
	ZObj *o = object, *md = zvalid(o) ? md_of(o) : NULL;
	ZObj *song = xml ? child(xml, "zsi:Song") : NULL;
	ZObj *id = song ? NZXMLNode_GetAttrValue(song, zstr("ID")) : NULL;
	ZObj *uri = song ? NZXMLNode_GetAttrValue(song, zstr("URI")) : NULL;
	if (!md || !id || !uri) {
		zderef(song);
		return Z_FAIL;
	}
	ZObj *title = child(song, "zsi:Title"), *artist = child(xml, "zsi:Artist");
	ZObj *album = child(xml, "zsi:Album");
	ZObj *v;
	zset_str(md, "trackID", id);
	zset_str(md, "RemoteURI", uri);
	zset_str(o, "uri", uri);
	if (title && (v = NZXMLNode_GetValue(title))) {
		zset_str(md, "title", v);
		zset_str(o, "label", v);
	}
	if (artist && (v = NZXMLNode_GetAttrValue(artist, zstr("Name"))))
		zset_str(md, "artist", v);
	if (album && (v = NZXMLNode_GetAttrValue(album, zstr("Name"))))
		zset_str(md, "album", v);
	if ((v = NZXMLNode_GetAttrValue(song, zstr("TrackNumber"))))
		zset_i32(md, "trackNumber", atoi(zstr_c(v)));
	if ((v = NZXMLNode_GetAttrValue(song, zstr("Duration"))))
		zset_i32(o, "duration", atoi(zstr_c(v)) * 1000);
	if (albumArt)
		zset_str(md, "albumArtURI", albumArt);
	zderef(title);
	zderef(artist);
	zderef(album);
	zderef(song);
	return Z_OK;
}

static void copy_str(ZObj *to, ZObj *from, const char *field)
{
	ZField *f = zget(from, zstr(field));
	if (f && f->type == ZF_STR)
		zset_str(to, field, f->v.s);
}

static void copy_i32(ZObj *to, ZObj *from, const char *field)
{
	int32_t v;
	if (zget_i32(from, field, &v))
		zset_i32(to, field, v);
}

/* another provider's media object (a catalog track) as a mix object: its uri (the file is
 * downloaded from it), label, duration, mime type and file name (the given one first), and its
 * metaData's title, artist, album, albumID, trackID (else the file name), trackNumber, year */
int32_t NZMixMasterObject_Import(void *object, void *mediaObject, void *fileName)
{
	ZObj *o = object, *item = mediaObject, *md = zvalid(o) ? md_of(o) : NULL;
	ZObj *from = zvalid(item) ? md_of(item) : NULL;
	if (!md || !from || !text_of(item, "uri"))
		return Z_FAIL;
	copy_str(o, item, "uri");
	copy_str(o, item, "label");
	copy_str(o, item, "mimeType");
	copy_i32(o, item, "duration");
	if (fileName)
		zset_str(o, "fileName", fileName);
	else
		copy_str(o, item, "fileName");
	static const char *strs[] = { "title", "artist", "album", "albumID", "trackID" };
	for (size_t i = 0; i < sizeof strs / sizeof *strs; i++)
		copy_str(md, from, strs[i]);
	copy_i32(md, from, "trackNumber");
	copy_i32(md, from, "year");
	if (!text_of(md, "trackID") && text_of(o, "fileName"))
		zset_str(md, "trackID", zstr(text_of(o, "fileName")));
	return text_of(md, "trackID") ? Z_OK : Z_FAIL;
}

/* where the library keeps the song: zsm:/media/<artist>/<album>/<track> <title>.mp3, as media.c
 * names its songs */
void *NZMixMasterObject_GenerateLocalURI(void *object)
{
	ZObj *o = object, *md = zvalid(o) ? md_of(o) : NULL;
	char uri[1024];
	int32_t track = 0;
	if (!md || !text_of(md, "title"))
		return NULL;
	zget_i32(md, "trackNumber", &track);
	snprintf(uri, sizeof uri, "zsm:/media/%s/%s/%02d %s.mp3", text_of(md, "artist") ?
		text_of(md, "artist") : "", text_of(md, "album") ? text_of(md, "album") : "", track,
		text_of(md, "title"));
	return zstr(uri);
}

/* the object of the run whose field (of its metaData if md) equals value (+1), or NULL */
static ZObj *lookup(const char *field, int in_md, void *value)
{
	ZObj *found = NULL;
	if (!value)
		return NULL;
	mm();
	NZMixMaster_PreloadCache(NULL);
	pthread_mutex_lock(&mm_lock);
	for (int i = 0; i < g_ntracks && !found; i++) {
		ZObj *o = in_md ? md_of(g_tracks[i]) : g_tracks[i];
		const char *t = o ? text_of(o, field) : NULL;
		if (t && !strcmp(t, zstr_c(value)))
			found = zref(g_tracks[i]);
	}
	pthread_mutex_unlock(&mm_lock);
	return found;
}

void *NZMixMasterObject_Lookup(void *trackId)
{
	return lookup("trackID", 1, trackId);
}

void *NZMixMasterObject_LookupByURI(void *uri)
{
	return lookup("uri", 0, uri);
}

void *NZMixMasterObject_LookupByMediaLicenseID(void *id)
{
	return lookup("MediaLicenseID", 1, id);
}

/* the track kept by MixMaster (its table and the objects of the run) */
int32_t NZMixMasterObject_Add(void *object)
{
	ZObj *o = object, *md = zvalid(o) ? md_of(o) : NULL;
	int32_t track = 0, duration = 0;
	if (!md || !text_of(md, "trackID"))
		return Z_FAIL;
	mm();
	NZMixMaster_PreloadCache(NULL);
	zget_i32(md, "trackNumber", &track);
	zget_i32(o, "duration", &duration);
	pthread_mutex_lock(&mm_lock);
	int rc = mm_done(mm_prepare("INSERT INTO track (trackID, uri, title, artist, album,"
		" trackNumber, duration, realm) VALUES (?, ?, ?, ?, ?, ?, ?, ?)", "ccccciic",
		text_of(md, "trackID"), text_of(o, "uri"), text_of(md, "title"), text_of(md, "artist"),
		text_of(md, "album"), track, duration, text_of(o, "serviceURI")));
	if (rc == Z_OK) {
		zset_i64(o, "mixmaster.rowid", SQLite_last_insert_rowid(g_db));
		g_tracks = realloc(g_tracks, (size_t)(g_ntracks + 1) * sizeof *g_tracks);
		g_tracks[g_ntracks++] = zref(o);
	}
	pthread_mutex_unlock(&mm_lock);
	zlog("mixmaster: added track %s \"%s\"", text_of(md, "trackID"), text_of(md, "title"));
	return rc;
}

/* download.c: a download finished; its mix object's song goes into the library */
void zmixmaster_download_done(ZObj *download)
{
	ZObj *o = NULL, *md;
	int32_t track = 0, duration = 0;
	pthread_mutex_lock(&download->lock);
	ZField *f = zget(download, zstr("MediaObject"));
	if (f && f->type == ZF_OBJ)
		o = zref(f->v.o);
	f = zget(download, zstr("name"));
	const char *name = f && f->type == ZF_STR ? zstr_c(f->v.s) : "";
	pthread_mutex_unlock(&download->lock);
	/* the worker links a download to its object when it sees it added, which may come later:
	 * MixMaster names its downloads "MixMaster:<track ID>" */
	if (!o && !strncmp(name, "MixMaster:", 10) && (o = lookup("trackID", 1, zstr(name + 10))))
		zset_obj(download, "MediaObject", o);
	if (!o || !(md = md_of(o))) {
		zderef(o);
		return;
	}
	zget_i32(md, "trackNumber", &track);
	zget_i32(o, "duration", &duration);
	int64_t row = zmedia_add_song(text_of(md, "title"), text_of(md, "artist"),
		text_of(md, "album"), track, duration > 0 ? (duration + 999) / 1000 : 1);
	if (row > 0) {
		zset_i64(o, "libraryID", row);
		pthread_mutex_lock(&mm_lock);
		int64_t id = 0;
		f = zget(o, zstr("mixmaster.rowid"));
		if (f && f->type == ZF_I64)
			id = f->v.i64;
		mm_done(mm_prepare("UPDATE track SET libraryID = ? WHERE rowid = ?", "ll", row, id));
		pthread_mutex_unlock(&mm_lock);
		zlog("mixmaster: \"%s\" is in the library (media row %lld)", text_of(md, "title"),
			(long long)row);
		int32_t recommend = 0;
		zget_i32(md, "RecommendationType", &recommend);
		if (recommend == RECOMMEND_FRIEND)
			zmedia_add_recommendation(o);
	}
	zderef(o);
}

/* the licence ID a downloaded song's file carries: the stand-in's files carry none (Z_ENOENT),
 * so a download keeps the licence ID its track had */
int32_t NZMimeTypes_GetLicenseIdFromSong(void *uri, void **licenseID)
{
	(void)uri;
	if (licenseID)
		*licenseID = NULL;
	return Z_ENOENT;
}
