/*
 * Stand-in for the device firmware (lib__Internal.so), not the real firmware.
 * Area: the media library (NZMediaLibrary_*, NZMediaObject_*) and the data tree the applets
 * browse (NZData_GetRoot, NZDataItem_*).
 *
 * The library is SQLite (libsqlite3) in <root>/zsm/state/media.db, with the plainest schema the
 * code's own SQL reads:
 *   media (rowid, uri, title, artist, album, albumID, genre, trackNumber, duration (ms),
 *          implementationName, visibleAudioPolicy, visibleImagesPolicy, videoPolicy, playcount,
 *          added, trackID (the online store's, of a song bought there))
 *   collections (list_rowid, item_rowid, position): the items of a playlist or mix
 * Library songs are implementationName 'file' with visibleAudioPolicy 1; a mix ('mixplaylist')
 * holds its own songs ('mixlist', visibleAudioPolicy NULL, not in the library); a playlist is
 * 'playlist'. Photos have visibleImagesPolicy 1, videos videoPolicy 1. At the first start (no
 * database yet) it is filled from the sample content <root>/sample/music.txt
 * (stubs/device/music.txt; its format is told there). The songs and photos it marks as on the SD
 * card (implementationName 'card') are in the library only while the card is in: a scan of the
 * card (zmedia_card, for notices.c) adds them, its removal takes them out.
 *
 * A row is one media object (kept for the run, so the same row is the same handle), of the
 * managed type its implementationName names, with the fields ZMediaObject and ZMetaData read.
 * The data tree is built from the database: Library/Music/{Songs, Artists, Albums, Genres,
 * Playlists, Mixlists, MixAndPlayLists, Recent, Recommendations}, each a playlist-like media
 * object whose "list" is a media list (artists, albums and genres are media objects with their
 * own lists); Photos/{All, SDCard} (the photo stores: every photo, those on the SD card) and
 * Videos. Every list is Ready when read.
 *
 * Changes (a deleted object, a mix song kept, a mix saved as a playlist, a mix MixMaster made
 * (GetMixlist, Persist: its songs not yet downloaded, their uri remote), all media erased) go to
 * the database and then into the lists already handed out, in place, so the pages that hold them
 * see the change. The tree's folders that are media objects have metadata titled by their name.
 */
#define _GNU_SOURCE
#include "zobj.h"

#include <errno.h>
#include <limits.h>
#include <sqlite3.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <unistd.h>

/* medialist.c and sqlite.c (declared by the managed code with these signatures) */
void *NZMediaList_New(void);
int32_t NZMediaList_Add(void *list, void *item);
int32_t NZMediaList_Clear(void *list);
int32_t SQLite_open_uri(void *uri, int32_t safe, int32_t check, int32_t delete_old, void **db);
int32_t SQLite_prepare(void *db, void *sql, void **st);
/* mixmaster.c */
ZObj *zmixmaster_tree(void);

#define ZDATA_READY 3

static pthread_mutex_t m_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_once_t m_once = PTHREAD_ONCE_INIT;
static sqlite3 *g_db;
static ZObj *g_library;                         /* the NZMediaLibrary_Instance handle */
static ZObj *g_sqldb;                           /* the same database as a SQLiteDatabase */
static ZObj **g_rows;                           /* media objects by rowid */
static int64_t g_nrows;
static ZObj *g_root;                            /* the data tree */
static ZObj *g_recs;                            /* the friends' recommendations downloaded */
static char g_errmsg[256];

static const char SCHEMA[] =
	"CREATE TABLE IF NOT EXISTS media (uri TEXT, title TEXT, artist TEXT, album TEXT,"
	" albumID TEXT, genre TEXT, trackNumber INTEGER, duration INTEGER,"
	" implementationName TEXT, visibleAudioPolicy INTEGER, visibleImagesPolicy INTEGER,"
	" videoPolicy INTEGER, playcount INTEGER DEFAULT 0, added TEXT DEFAULT CURRENT_TIMESTAMP,"
	" trackID TEXT);"
	"CREATE TABLE IF NOT EXISTS collections (list_rowid INTEGER, item_rowid INTEGER,"
	" position INTEGER);";

/* ------------------------------------------------------------------------------------------ */
/* the database and its sample content                                                          */

static int64_t insert_media(const char *title, const char *artist, const char *album,
	const char *genre, int track, int seconds, const char *impl, int visible)
{
	sqlite3_stmt *st;
	char uri[512];
	snprintf(uri, sizeof uri, "zsm:/media/%s/%s/%02d %s.mp3", artist ? artist : "",
		album ? album : "", track, title);
	sqlite3_prepare_v2(g_db, "INSERT INTO media (uri, title, artist, album, albumID, genre,"
		" trackNumber, duration, implementationName, visibleAudioPolicy)"
		" VALUES (?, ?, ?, ?, ?, ?, ?, ?, ?, ?)", -1, &st, NULL);
	sqlite3_bind_text(st, 1, seconds > 0 ? uri : NULL, -1, SQLITE_TRANSIENT);
	sqlite3_bind_text(st, 2, title, -1, SQLITE_TRANSIENT);
	sqlite3_bind_text(st, 3, artist, -1, SQLITE_TRANSIENT);
	sqlite3_bind_text(st, 4, album, -1, SQLITE_TRANSIENT);
	sqlite3_bind_text(st, 5, album, -1, SQLITE_TRANSIENT);
	sqlite3_bind_text(st, 6, genre, -1, SQLITE_TRANSIENT);
	sqlite3_bind_int(st, 7, track);
	sqlite3_bind_int(st, 8, seconds * 1000);
	sqlite3_bind_text(st, 9, impl, -1, SQLITE_STATIC);
	if (visible)
		sqlite3_bind_int(st, 10, 1);
	else
		sqlite3_bind_null(st, 10);
	sqlite3_step(st);
	sqlite3_finalize(st);
	return sqlite3_last_insert_rowid(g_db);
}

static int64_t find_row(const char *sql, const char *a, const char *b)
{
	sqlite3_stmt *st;
	int64_t id = 0;
	sqlite3_prepare_v2(g_db, sql, -1, &st, NULL);
	sqlite3_bind_text(st, 1, a, -1, SQLITE_TRANSIENT);
	if (b)
		sqlite3_bind_text(st, 2, b, -1, SQLITE_TRANSIENT);
	if (sqlite3_step(st) == SQLITE_ROW)
		id = sqlite3_column_int64(st, 0);
	sqlite3_finalize(st);
	return id;
}

static void add_to_collection(int64_t list, int64_t item)
{
	sqlite3_stmt *st;
	sqlite3_prepare_v2(g_db, "INSERT INTO collections (list_rowid, item_rowid, position)"
		" VALUES (?1, ?2, (SELECT COUNT(*) FROM collections WHERE list_rowid = ?1))", -1, &st,
		NULL);
	sqlite3_bind_int64(st, 1, list);
	sqlite3_bind_int64(st, 2, item);
	sqlite3_step(st);
	sqlite3_finalize(st);
}

/* a photo (in an album, on the SD card or not) or a video (seconds long) of the sample content,
 * its file in <root>/sample/media/; the device's own photos are linked into its state,
 * zsm:/media/Photos/ */
static void insert_visual(int photo, const char *title, const char *file, const char *album,
	int seconds, int card)
{
	sqlite3_stmt *st;
	char uri[PATH_MAX + 16], from[PATH_MAX], to[PATH_MAX];
	snprintf(uri, sizeof uri, "file:///sample/media/%s", file);
	if (photo && !card) {
		snprintf(to, sizeof to, "%s/zsm/media", zroot());
		mkdir(to, 0755);
		snprintf(to, sizeof to, "%s/zsm/media/Photos", zroot());
		mkdir(to, 0755);
		snprintf(from, sizeof from, "%s/sample/media/%s", zroot(), file);
		snprintf(to, sizeof to, "%s/zsm/media/Photos/%s", zroot(), file);
		link(from, to);
		snprintf(uri, sizeof uri, "zsm:/media/Photos/%s", file);
	}
	sqlite3_prepare_v2(g_db, "INSERT INTO media (uri, title, album, duration, implementationName,"
		" visibleImagesPolicy, videoPolicy) VALUES (?, ?, ?, ?, ?, ?, ?)", -1, &st, NULL);
	sqlite3_bind_text(st, 1, uri, -1, SQLITE_TRANSIENT);
	sqlite3_bind_text(st, 2, title, -1, SQLITE_TRANSIENT);
	sqlite3_bind_text(st, 3, album, -1, SQLITE_TRANSIENT);
	sqlite3_bind_int(st, 4, seconds * 1000);
	sqlite3_bind_text(st, 5, card ? "card" : "file", -1, SQLITE_STATIC);
	if (photo)
		sqlite3_bind_int(st, 6, 1);
	else
		sqlite3_bind_int(st, 7, 1);
	sqlite3_step(st);
	sqlite3_finalize(st);
}

/* the sample content: tab-separated lines
 *   song <title> <artist> <album> <genre> <track> <seconds> [<mix name>] [card] [<track ID>]
 *   photo <title> <file> <album> [card]
 *   video <title> <file> <seconds>
 *   playlist <name> <title>|<title>|...
 * card 0: the library's lines; card 1: those marked card, the SD card's media, as a scan of the
 * card finds them (implementationName 'card') */
static void load_sample(int card)
{
	char path[PATH_MAX], line[1024];
	int songs = 0, lists = 0;
	snprintf(path, sizeof path, "%s/sample/music.txt", zroot());
	FILE *f = fopen(path, "r");
	if (!f) {
		zlog("media: no sample content %s", path);
		return;
	}
	sqlite3_exec(g_db, "BEGIN", NULL, NULL, NULL);
	while (fgets(line, sizeof line, f)) {
		char *col[10] = { 0 };
		int n = ztab_split(line, col, 10);
		if (!col[0][0] || col[0][0] == '#')
			continue;
		int oncard = !strcmp(col[0], "song") ? n >= 9 && !strcmp(col[8], "card")
			: !strcmp(col[0], "photo") && n >= 5 && !strcmp(col[4], "card");
		if (oncard != card)
			continue;
		if (!strcmp(col[0], "song") && n >= 7) {
			int mix = !card && n >= 8 && col[7][0];
			int64_t id = insert_media(col[1], col[2], col[3], col[4], atoi(col[5]), atoi(col[6]),
				card ? "card" : mix ? "mixlist" : "file", !mix);
			if (n >= 10 && col[9][0])
				find_row("UPDATE media SET trackID = ? WHERE rowid = last_insert_rowid()", col[9],
					NULL);
			if (mix) {
				int64_t list = find_row("SELECT rowid FROM media WHERE implementationName ="
					" 'mixplaylist' AND title = ?", col[7], NULL);
				if (!list)
					list = insert_media(col[7], NULL, NULL, NULL, 0, 0, "mixplaylist", 0);
				add_to_collection(list, id);
			}
			songs++;
		} else if ((!strcmp(col[0], "photo") || !strcmp(col[0], "video")) && n >= 4) {
			int photo = col[0][1] == 'h';
			insert_visual(photo, col[1], col[2], photo ? col[3] : NULL, photo ? 0 : atoi(col[3]),
				card);
		} else if (!strcmp(col[0], "playlist") && n >= 3) {
			int64_t list = insert_media(col[1], NULL, NULL, NULL, 0, 0, "playlist", 0);
			for (char *t = strtok(col[2], "|"); t; t = strtok(NULL, "|")) {
				int64_t id = find_row("SELECT rowid FROM media WHERE title = ? AND"
					" implementationName = 'file'", t, NULL);
				if (id)
					add_to_collection(list, id);
			}
			lists++;
		}
	}
	fclose(f);
	sqlite3_exec(g_db, "COMMIT", NULL, NULL, NULL);
	if (card)
		zlog("media: card scanned: %d songs", songs);
	else
		zlog("media: library filled from %s: %d songs, %d playlists", path, songs, lists);
}

/* the SD card's media leave the library (and the collections they were put in) */
static void card_out(void)
{
	sqlite3_exec(g_db, "DELETE FROM collections WHERE item_rowid IN (SELECT rowid FROM media"
		" WHERE implementationName = 'card'); DELETE FROM media WHERE implementationName ="
		" 'card';", NULL, NULL, NULL);
}

static void media_init(void)
{
	char path[PATH_MAX];
	struct stat sb;
	snprintf(path, sizeof path, "%s/zsm/state", zroot());
	mkdir(path, 0755);
	snprintf(path, sizeof path, "%s/zsm/state/media.db", zroot());
	int fresh = stat(path, &sb) != 0;
	if (sqlite3_open(path, &g_db) != SQLITE_OK) {
		zlog("media: cannot open %s: %s", path, sqlite3_errmsg(g_db));
		return;
	}
	sqlite3_exec(g_db, SCHEMA, NULL, NULL, NULL);
	if (fresh)
		load_sample(0);
	card_out();             /* no card is in the slot at the start */
	g_library = zobj_new(ZK_OTHER, "ZAP.MediaLibrary.ZMediaLibrary", NULL, NULL);
}

static void media(void)
{
	pthread_once(&m_once, media_init);
}

/* ------------------------------------------------------------------------------------------ */
/* media objects                                                                                */

static void set_text(ZObj *o, const char *field, const unsigned char *v)
{
	if (v)
		zset_str(o, field, zstr((const char *)v));
}

static ZObj *new_list(void)
{
	return NZMediaList_New();
}

/* a data list (what ZData and a data item's Model read) of a media list's items (+1) */
static ZObj *data_list(ZObj *medialist)
{
	ZObj *d = zlist_new("ZAP.Core.ZDataListProxy");
	ZList *l = zlist_of(medialist);
	for (int i = 0; l && i < l->n; i++)
		zlist_add(d, l->items[i]);
	return d;
}

/* a collection's items: "list" the media list its player and List read, "content" the same items
 * as a data list */
static void set_items(ZObj *o, ZObj *medialist)
{
	ZObj *d = data_list(medialist);
	zset_obj(o, "list", medialist);
	zset_obj(o, "content", d);
	zset_i32(o, "TrackCount", zlist_of(medialist) ? zlist_of(medialist)->n : 0);
	zset_i32(o, "isCollection", 1);
	zderef(d);
}

/* the items of a playlist or mix, in order (+1) */
static ZObj *collection_list(int64_t rowid);

static const char *type_of(const char *impl)
{
	if (!strcmp(impl, "mixlist"))
		return "ZAP.MixMaster.ZMixMediaObject";
	if (!strcmp(impl, "playlist"))
		return "ZAP.Playlist.ZLibraryPlaylistMediaObject";
	if (!strcmp(impl, "mixplaylist"))
		return "ZAP.MixMaster.ZMixlistMediaObject";
	return "ZAP.MediaUtils.ZMediaObject";
}

/* a metaData object with the given texts (+1) */
static ZObj *metadata(const char *title, const char *artist, const char *album,
	const char *genre, int track)
{
	ZObj *md = zobj_new(ZK_OTHER, "ZAP.MediaUtils.ZMetaData", NULL, NULL);
	set_text(md, "title", (const unsigned char *)title);
	set_text(md, "artist", (const unsigned char *)artist);
	set_text(md, "album", (const unsigned char *)album);
	set_text(md, "albumID", (const unsigned char *)album);
	set_text(md, "genre", (const unsigned char *)genre);
	if (track)
		zset_i32(md, "trackNumber", track);
	return md;
}

/* the media object of a row (borrowed: kept for the run), NULL if there is none; caller holds
 * m_lock */
static ZObj *row_object(int64_t rowid)
{
	sqlite3_stmt *st;
	ZObj *o = NULL;
	if (rowid <= 0)
		return NULL;
	if (rowid < g_nrows && g_rows[rowid])
		return g_rows[rowid];
	sqlite3_prepare_v2(g_db, "SELECT uri, title, artist, album, genre, trackNumber, duration,"
		" implementationName, playcount, visibleImagesPolicy, videoPolicy, trackID FROM media"
		" WHERE rowid = ?", -1, &st, NULL);
	sqlite3_bind_int64(st, 1, rowid);
	if (sqlite3_step(st) == SQLITE_ROW) {
		const char *impl = (const char *)sqlite3_column_text(st, 7);
		impl = impl ? impl : "file";
		o = zobj_new(ZK_OTHER, type_of(impl), NULL, NULL);
		zset_i64(o, "libraryID", rowid);
		set_text(o, "uri", sqlite3_column_text(st, 0));
		set_text(o, "label", sqlite3_column_text(st, 1));
		zset_str(o, "implementationName", zstr(impl));
		zset_i32(o, "duration", sqlite3_column_int(st, 6));
		zset_i32(o, "playCount", sqlite3_column_int(st, 8));
		zset_i32(o, "isPersistent", 1);
		zset_i32(o, "permissions", 0x7ffffffe);         /* ZMediaPermission.Everything */
		ZObj *md = metadata((const char *)sqlite3_column_text(st, 1),
			(const char *)sqlite3_column_text(st, 2), (const char *)sqlite3_column_text(st, 3),
			(const char *)sqlite3_column_text(st, 4), sqlite3_column_int(st, 5));
		set_text(md, "trackID", sqlite3_column_text(st, 11));
		if (!strcmp(impl, "mixlist"))
			md->type = zstr("ZAP.MixMaster.ZMixMetaData");
		zset_obj(o, "metaData", md);
		zderef(md);
		if (strstr(impl, "playlist")) {
			zset_i32(o, "isCollection", 1);
		} else {
			zset_str(o, "mimeType", zstr(sqlite3_column_type(st, 9) != SQLITE_NULL ? "image/png" :
				sqlite3_column_type(st, 10) != SQLITE_NULL ? "video/mp4" : "audio/mpeg"));
		}
		if (rowid >= g_nrows) {
			int64_t n = rowid + 64;
			g_rows = realloc(g_rows, (size_t)n * sizeof *g_rows);
			memset(g_rows + g_nrows, 0, (size_t)(n - g_nrows) * sizeof *g_rows);
			g_nrows = n;
		}
		g_rows[rowid] = o;
	}
	sqlite3_finalize(st);
	if (o && zget_i32(o, "isCollection", &(int32_t){ 0 })) {
		ZObj *items = collection_list(rowid);
		set_items(o, items);
		zderef(items);
	}
	return o;
}

/* a media list of the rows a query gives in its first column (+1); caller holds m_lock */
static ZObj *query_list(sqlite3_stmt *st)
{
	ZObj *list = new_list();
	while (sqlite3_step(st) == SQLITE_ROW) {
		ZObj *o = row_object(sqlite3_column_int64(st, 0));
		if (o)
			NZMediaList_Add(list, o);
	}
	sqlite3_finalize(st);
	return list;
}

static ZObj *collection_list(int64_t rowid)
{
	sqlite3_stmt *st;
	sqlite3_prepare_v2(g_db, "SELECT item_rowid FROM collections WHERE list_rowid = ?"
		" ORDER BY position", -1, &st, NULL);
	sqlite3_bind_int64(st, 1, rowid);
	return query_list(st);
}

/* ------------------------------------------------------------------------------------------ */
/* the library natives                                                                          */

void *NZMediaLibrary_Instance(void)
{
	media();
	return zref(g_library);
}

void *NZMediaLibrary_GetMediaObject(void *library, int64_t id, void *impl)
{
	(void)library;
	(void)impl;
	media();
	pthread_mutex_lock(&m_lock);
	ZObj *o = zref(row_object(id));
	pthread_mutex_unlock(&m_lock);
	return o;
}

/* "SELECT media.rowid FROM " + the helper's sql, its arguments bound by the "keys" types */
void *NZMediaLibrary_ListSelectFrom(void *helper)
{
	sqlite3_stmt *st;
	char *sql;
	ZObj *h = helper, *list;
	media();
	ZField *f;
	pthread_mutex_lock(&h->lock);
	f = zget(h, zstr("sql"));
	const char *from = f && f->type == ZF_STR ? zstr_c(f->v.s) : "media";
	f = zget(h, zstr("keys"));
	const char *keys = f && f->type == ZF_STR ? zstr_c(f->v.s) : "";
	pthread_mutex_unlock(&h->lock);
	if (asprintf(&sql, "SELECT media.rowid FROM %s", from) < 0)
		return NULL;
	pthread_mutex_lock(&m_lock);
	if (sqlite3_prepare_v2(g_db, sql, -1, &st, NULL) != SQLITE_OK) {
		snprintf(g_errmsg, sizeof g_errmsg, "%s", sqlite3_errmsg(g_db));
		zlog("media: %s: %s", sql, g_errmsg);
		pthread_mutex_unlock(&m_lock);
		free(sql);
		return new_list();
	}
	free(sql);
	for (int i = 0; keys[i]; i++) {
		char name[16];
		snprintf(name, sizeof name, "%d", i);
		pthread_mutex_lock(&h->lock);
		f = zget(h, zstr(name));
		if (keys[i] == 'n' || !f)
			sqlite3_bind_null(st, i + 1);
		else if (f->type == ZF_STR)
			sqlite3_bind_text(st, i + 1, zstr_c(f->v.s), -1, SQLITE_TRANSIENT);
		else if (f->type == ZF_I64)
			sqlite3_bind_int64(st, i + 1, f->v.i64);
		else
			sqlite3_bind_int(st, i + 1, f->v.i32);
		pthread_mutex_unlock(&h->lock);
	}
	list = query_list(st);
	pthread_mutex_unlock(&m_lock);
	return list;
}

/* the code's own SQL, as a SQLiteStatement over the same database file (+1) */
void *NZMediaLibrary_Prepare(void *library, void *sql)
{
	void *st = NULL;
	(void)library;
	media();
	pthread_mutex_lock(&m_lock);
	if (!g_sqldb)
		SQLite_open_uri(zstr("zsm:/state/media.db"), 0, 0, 0, (void **)&g_sqldb);
	pthread_mutex_unlock(&m_lock);
	if (SQLite_prepare(g_sqldb, sql, &st) != 0)
		zlog("media: cannot prepare %s", zstr_c(sql));
	return st;
}

void *NZMediaLibrary_Select(void *library, void *sql)
{
	return NZMediaLibrary_Prepare(library, sql);
}

int32_t NZMediaLibrary_Begin(void *library)
{
	(void)library;
	media();
	return sqlite3_exec(g_db, "BEGIN", NULL, NULL, NULL) == SQLITE_OK ? Z_OK : Z_FAIL;
}

int32_t NZMediaLibrary_Commit(void *library)
{
	(void)library;
	media();
	return sqlite3_exec(g_db, "COMMIT", NULL, NULL, NULL) == SQLITE_OK ? Z_OK : Z_FAIL;
}

void *NZMediaLibrary_ErrorMessage(void *library)
{
	(void)library;
	return g_errmsg[0] ? g_errmsg : NULL;
}

/* ------------------------------------------------------------------------------------------ */
/* the data tree                                                                                */

static ZObj *tree_item(const char *type, const char *name, ZObj *list)
{
	ZObj *o = zobj_new(ZK_OTHER, type, NULL, NULL);
	zset_str(o, "name", zstr(name));
	zset_str(o, "label", zstr(name));
	if (strcmp(type, "ZAP.Core.ZDataItem")) {     /* a media object: titled by its name */
		ZObj *md = metadata(name, NULL, NULL, NULL, 0);
		zset_obj(o, "metaData", md);
		zderef(md);
	}
	if (list)
		set_items(o, list);
	return o;
}

/* a folder of the tree: a data item whose content is a data list of the given items */
static ZObj *tree_folder(const char *type, const char *name, ZObj **items, int n)
{
	ZObj *list = zlist_new("ZAP.Core.ZDataListProxy");
	for (int i = 0; i < n; i++) {
		zlist_add(list, items[i]);
		zderef(items[i]);
	}
	ZObj *o = tree_item(type, name, NULL);
	zset_obj(o, "content", list);
	zderef(list);
	return o;
}

static ZObj *select_list(const char *sql)
{
	sqlite3_stmt *st;
	if (sqlite3_prepare_v2(g_db, sql, -1, &st, NULL) != SQLITE_OK)
		return new_list();
	return query_list(st);
}

/* artists, albums or genres: one media object per distinct value of a column, each with the
 * songs that have it (+1 list) */
static ZObj *group_list(const char *column, const char *type)
{
	sqlite3_stmt *st, *songs;
	char sql[512];
	ZObj *list = new_list();
	snprintf(sql, sizeof sql, "SELECT DISTINCT %s, artist, genre FROM media WHERE"
		" visibleAudioPolicy NOT NULL AND %s NOT NULL GROUP BY %s ORDER BY %s", column,
		column, column, column);
	sqlite3_prepare_v2(g_db, sql, -1, &st, NULL);
	while (sqlite3_step(st) == SQLITE_ROW) {
		const char *value = (const char *)sqlite3_column_text(st, 0);
		snprintf(sql, sizeof sql, "SELECT rowid FROM media WHERE visibleAudioPolicy NOT NULL"
			" AND %s = ? ORDER BY album, trackNumber, title", column);
		sqlite3_prepare_v2(g_db, sql, -1, &songs, NULL);
		sqlite3_bind_text(songs, 1, value, -1, SQLITE_TRANSIENT);
		ZObj *tracks = query_list(songs);
		ZObj *o = tree_item(type, value, tracks);
		ZObj *md = metadata(value,
			strcmp(column, "genre") ? (const char *)sqlite3_column_text(st, 1) : NULL,
			strcmp(column, "album") ? NULL : value,
			strcmp(column, "genre") ? NULL : value, 0);
		zset_obj(o, "metaData", md);
		zderef(md);
		if (!strcmp(column, "artist")) {
			/* an artist's albums (the albums list of the tree, filtered) and songs */
			sqlite3_stmt *al;
			ZObj *albums = new_list();
			sqlite3_prepare_v2(g_db, "SELECT DISTINCT album FROM media WHERE visibleAudioPolicy"
				" NOT NULL AND artist = ? ORDER BY album", -1, &al, NULL);
			sqlite3_bind_text(al, 1, value, -1, SQLITE_TRANSIENT);
			while (sqlite3_step(al) == SQLITE_ROW) {
				sqlite3_stmt *at;
				const char *album = (const char *)sqlite3_column_text(al, 0);
				sqlite3_prepare_v2(g_db, "SELECT rowid FROM media WHERE visibleAudioPolicy"
					" NOT NULL AND artist = ? AND album = ? ORDER BY trackNumber", -1, &at, NULL);
				sqlite3_bind_text(at, 1, value, -1, SQLITE_TRANSIENT);
				sqlite3_bind_text(at, 2, album, -1, SQLITE_TRANSIENT);
				ZObj *atracks = query_list(at);
				ZObj *a = tree_item("ZAP.MediaUtils.ZAlbumMediaObject", album, atracks);
				ZObj *amd = metadata(album, value, album, NULL, 0);
				zset_obj(a, "metaData", amd);
				zderef(amd);
				NZMediaList_Add(albums, a);
				zderef(a);
				zderef(atracks);
			}
			sqlite3_finalize(al);
			ZObj *album_data = data_list(albums), *track_data = data_list(tracks);
			zset_obj(o, "Albums", album_data);
			zset_i32(o, "AlbumCount", zlist_of(albums) ? zlist_of(albums)->n : 0);
			zset_obj(o, "Tracks", track_data);
			zderef(album_data);
			zderef(track_data);
			zderef(albums);
		}
		NZMediaList_Add(list, o);
		zderef(o);
		zderef(tracks);
	}
	sqlite3_finalize(st);
	return list;
}

/* the media library's items of the tree's root: Library, Photos, Videos (+1 list) */
static ZObj *media_tree(void)
{
	const char *P = "ZAP.MediaUtils.ZPlaylistMediaObject";
	ZObj *songs = select_list("SELECT rowid FROM media WHERE visibleAudioPolicy NOT NULL"
		" ORDER BY title");
	ZObj *artists = group_list("artist", "ZAP.MediaUtils.ZArtistMediaObject");
	ZObj *albums = group_list("album", "ZAP.MediaUtils.ZAlbumMediaObject");
	ZObj *genres = group_list("genre", "ZAP.MediaUtils.ZGenreMediaObject");
	ZObj *playlists = select_list("SELECT rowid FROM media WHERE implementationName ="
		" 'playlist' ORDER BY title");
	ZObj *mixlists = select_list("SELECT rowid FROM media WHERE implementationName ="
		" 'mixplaylist' ORDER BY title");
	ZObj *both = select_list("SELECT rowid FROM media WHERE implementationName IN"
		" ('playlist', 'mixplaylist') ORDER BY title");
	ZObj *recent = select_list("SELECT rowid FROM media WHERE visibleAudioPolicy NOT NULL"
		" ORDER BY added DESC, rowid DESC LIMIT 25");
	ZObj *none = new_list();
	ZObj *music[] = {
		tree_item(P, "Songs", songs), tree_item(P, "Artists", artists),
		tree_item(P, "Albums", albums), tree_item(P, "Genres", genres),
		tree_item(P, "Playlists", playlists), tree_item(P, "Mixlists", mixlists),
		tree_item(P, "MixAndPlayLists", both), tree_item(P, "Recent", recent),
		tree_item(P, "Recommendations", none),
	};
	/* Recommendations: the mix objects of the friends' recommendations downloaded this run, but
	 * those removed */
	int unplayed = 0;
	for (int i = 0; g_recs && i < zlist_of(g_recs)->n; i++) {
		int32_t plays = 0, deleted = 0;
		if (zget_i32(zlist_of(g_recs)->items[i], "deleted", &deleted) && deleted)
			continue;
		NZMediaList_Add(none, zlist_of(g_recs)->items[i]);
		zget_i32(zlist_of(g_recs)->items[i], "playCount", &plays);
		unplayed += plays == 0;
	}
	set_items(music[8], none);
	zset_i32(music[8], "UnplayedTrackCount", unplayed);
	ZObj *lists[] = { songs, artists, albums, genres, playlists, mixlists, both, recent, none };
	for (size_t i = 0; i < sizeof lists / sizeof lists[0]; i++)
		zderef(lists[i]);
	ZObj *library[] = {
		tree_folder("ZAP.Core.ZDataItem", "Music", music, sizeof music / sizeof music[0])
	};
	ZObj *all = select_list("SELECT rowid FROM media WHERE visibleImagesPolicy NOT NULL"
		" ORDER BY album, title");
	ZObj *card = select_list("SELECT rowid FROM media WHERE visibleImagesPolicy NOT NULL AND"
		" implementationName = 'card' ORDER BY album, title");
	ZObj *videos = select_list("SELECT rowid FROM media WHERE videoPolicy NOT NULL ORDER BY title");
	ZObj *stores[] = { tree_item(P, "All", all), tree_item(P, "SDCard", card) };
	ZObj *photos = tree_folder(P, "Photos", stores, 2);
	zset_i32(photos, "TrackCount", zlist_of(all)->n);
	ZObj *top[] = {
		tree_folder("ZAP.Core.ZDataItem", "Library", library, 1), photos,
		tree_item(P, "Videos", videos)
	};
	zderef(all);
	zderef(card);
	zderef(videos);
	ZObj *root = zlist_new("ZAP.Core.ZDataListProxy");
	for (size_t i = 0; i < sizeof top / sizeof top[0]; i++) {
		zlist_add(root, top[i]);
		zderef(top[i]);
	}
	return root;
}

static ZObj *tree_build(void)
{
	ZObj *root = media_tree();
	ZObj *mixmaster = zmixmaster_tree();    /* mixmaster.c: MixMaster/... */
	zlist_add(root, mixmaster);
	zderef(mixmaster);
	ZObj *catalog = zcatalog_tree();        /* catalog.c: Catalog/Music */
	zlist_add(root, catalog);
	zderef(catalog);
	zlist_add(root, zradio_tree());         /* radio.c: Radio/... */
	ZObj *community = zcommunity_tree();    /* community.c: Community/... */
	zlist_add(root, community);
	zderef(community);
	return root;
}

/* ------------------------------------------------------------------------------------------ */
/* changes                                                                                      */

/* the item of a list at i (+1) */
static ZObj *item_at(ZObj *list, int i)
{
	ZObj *v = NULL;
	ZList *l = zlist_of(list);
	pthread_mutex_lock(&list->lock);
	if (l && i < l->n)
		v = zref(l->items[i]);
	pthread_mutex_unlock(&list->lock);
	return v;
}

/* dst's "list" and "content" get the items of the media list items, in place */
static void refill(ZObj *dst, ZObj *items)
{
	const char *names[] = { "list", "content" };
	ZList *l = zlist_of(items);
	for (int k = 0; k < 2; k++) {
		ZObj *list = zget_obj(dst, names[k]);
		if (!list)
			continue;
		int before = zlist_of(list) ? zlist_of(list)->n : 0;
		NZMediaList_Clear(list);
		for (int i = 0; l && i < l->n; i++)
			NZMediaList_Add(list, l->items[i]);
		if (k) {
			zdatalist_changed(list, 1, 0, before);
			zdatalist_changed(list, 0, 0, l ? l->n : 0);
		}
		zderef(list);
	}
	zset_i32(dst, "TrackCount", l ? l->n : 0);
	zitem_changed(dst);
}

/* an item's name (a string atom), NULL if it has none */
static ZObj *name_of(ZObj *o)
{
	pthread_mutex_lock(&o->lock);
	ZField *f = zget(o, zstr("name"));
	ZObj *name = f && f->type == ZF_STR ? f->v.s : NULL;
	pthread_mutex_unlock(&o->lock);
	return name;
}

/* the item of a list with that name (+1), NULL if there is none */
static ZObj *item_named(ZObj *list, ZObj *name)
{
	for (int i = 0; name; i++) {
		ZObj *o = item_at(list, i);
		if (!o || name_of(o) == name)
			return o;
		zderef(o);
	}
	return NULL;
}

/* the old tree's lists (of a data list old) get the items of the fresh tree's lists by name, in
 * place: a collection its items, a folder its items' lists and its count */
static void refresh(ZObj *old, ZObj *fresh)
{
	for (int i = 0; ; i++) {
		ZObj *n = item_at(fresh, i);
		if (!n)
			break;
		ZObj *o = item_named(old, name_of(n));
		ZObj *items = zget_obj(n, "list"), *content = zget_obj(n, "content");
		int32_t count;
		if (o && items) {
			if (zget_i32(n, "UnplayedTrackCount", &count))
				zset_i32(o, "UnplayedTrackCount", count);
			refill(o, items);
		} else if (o && content) {
			ZObj *oc = zget_obj(o, "content");
			if (oc)
				refresh(oc, content);
			zderef(oc);
			if (zget_i32(n, "TrackCount", &count)) {
				zset_i32(o, "TrackCount", count);
				zitem_changed(o);
			}
		}
		zderef(items);
		zderef(content);
		zderef(o);
		zderef(n);
	}
}

/* after a change: the kept objects of rows that are gone are marked deleted and dropped, those
 * of the given rows dropped (made again with their new kind when next read), the collections
 * and the tree's music lists read again; caller holds m_lock */
static void changed(int64_t drop_list)
{
	sqlite3_stmt *st, *in;
	sqlite3_prepare_v2(g_db, "SELECT rowid FROM media WHERE rowid = ?", -1, &st, NULL);
	sqlite3_prepare_v2(g_db, "SELECT 1 FROM collections WHERE list_rowid = ? AND item_rowid = ?",
		-1, &in, NULL);
	for (int64_t i = 1; i < g_nrows; i++) {
		if (!g_rows[i])
			continue;
		sqlite3_reset(st);
		sqlite3_bind_int64(st, 1, i);
		int gone = sqlite3_step(st) != SQLITE_ROW;
		sqlite3_reset(in);
		sqlite3_bind_int64(in, 1, drop_list);
		sqlite3_bind_int64(in, 2, i);
		int moved = sqlite3_step(in) == SQLITE_ROW;
		if (gone)
			zset_i32(g_rows[i], "deleted", 1);
		if (gone || moved) {
			zderef(g_rows[i]);
			g_rows[i] = NULL;
		}
	}
	sqlite3_finalize(st);
	sqlite3_finalize(in);
	for (int64_t i = 1; i < g_nrows; i++) {
		if (g_rows[i] && zget_i32(g_rows[i], "isCollection", &(int32_t){ 0 })) {
			ZObj *items = collection_list(i);
			refill(g_rows[i], items);
			zderef(items);
		}
	}
	if (!g_root)
		return;
	ZObj *fresh = media_tree();
	refresh(g_root, fresh);
	zderef(fresh);
}

static void exec_row(const char *sql, int64_t a, int64_t b)
{
	sqlite3_stmt *st;
	sqlite3_prepare_v2(g_db, sql, -1, &st, NULL);
	sqlite3_bind_int64(st, 1, a);
	if (b)
		sqlite3_bind_int64(st, 2, b);
	sqlite3_step(st);
	sqlite3_finalize(st);
}

/* a row and what it holds: a mix takes its own songs with it, a collection its entries, a song
 * leaves the collections it was in */
static int delete_row(int64_t id)
{
	exec_row("DELETE FROM media WHERE implementationName = 'mixlist' AND rowid IN (SELECT"
		" item_rowid FROM collections WHERE list_rowid = ?1) AND (SELECT implementationName"
		" FROM media WHERE rowid = ?1) = 'mixplaylist'", id, 0);
	exec_row("DELETE FROM media WHERE rowid = ?", id, 0);
	int n = sqlite3_changes(g_db);
	exec_row("DELETE FROM collections WHERE list_rowid = ?1 OR item_rowid = ?1 OR item_rowid NOT IN"
		" (SELECT rowid FROM media)", id, 0);
	return n;
}

/* a media object's row; an artist, album or genre (no row of its own) deletes its songs */
int32_t NZMediaObject_Delete(void *obj)
{
	ZObj *o = obj;
	int32_t id = 0;
	int n = 0;
	if (!zvalid(o))
		return Z_FAIL;
	media();
	pthread_mutex_lock(&m_lock);
	if (zget_i32(o, "libraryID", &id) && id > 0) {
		n = delete_row(id);
		zset_i32(o, "deleted", 1);
	} else {
		ZObj *list = zget_obj(o, "list");
		for (int i = 0; list; i++) {
			ZObj *item = item_at(list, i);
			if (!item)
				break;
			if (zget_i32(item, "libraryID", &id) && id > 0)
				n += delete_row(id);
			zderef(item);
		}
		zderef(list);
	}
	if (n)
		changed(0);
	pthread_mutex_unlock(&m_lock);
	return n ? Z_OK : Z_ENOENT;
}

/* a mix song kept: it leaves its mix and becomes a song of the library */
int32_t NZMixMasterObject_Promote(void *obj)
{
	int32_t id = 0;
	if (!zvalid(obj) || !zget_i32(obj, "libraryID", &id) || id <= 0)
		return Z_FAIL;
	media();
	pthread_mutex_lock(&m_lock);
	exec_row("UPDATE media SET implementationName = 'file', visibleAudioPolicy = 1 WHERE"
		" rowid = ? AND implementationName = 'mixlist'", id, 0);
	int n = sqlite3_changes(g_db);
	if (n) {
		exec_row("DELETE FROM collections WHERE item_rowid = ?", id, 0);
		zset_str(obj, "implementationName", zstr("file"));
		if (id < g_nrows && g_rows[id] == obj) {
			g_rows[id] = NULL;
			zderef(obj);
		}
		changed(0);
	}
	pthread_mutex_unlock(&m_lock);
	return n ? Z_OK : Z_ENOENT;
}

/* a playlist of a mix's songs, which become songs of the library (+1) */
void *NZMixMediaObject_CreatePlaylist(void *mix, void *name)
{
	int32_t id = 0;
	if (!zvalid(mix) || !zget_i32(mix, "libraryID", &id) || id <= 0)
		return NULL;
	media();
	pthread_mutex_lock(&m_lock);
	int64_t list = insert_media(zstr_c(name), NULL, NULL, NULL, 0, 0, "playlist", 0);
	exec_row("UPDATE media SET implementationName = 'file', visibleAudioPolicy = 1 WHERE"
		" implementationName = 'mixlist' AND rowid IN (SELECT item_rowid FROM collections"
		" WHERE list_rowid = ?)", id, 0);
	exec_row("INSERT INTO collections (list_rowid, item_rowid, position) SELECT ?2, item_rowid,"
		" position FROM collections WHERE list_rowid = ?1", id, list);
	changed(list);
	ZObj *o = zref(row_object(list));
	pthread_mutex_unlock(&m_lock);
	return o;
}

void *NZPlaylistMediaImpl_Instance(void)
{
	static ZObj *impl;
	media();
	pthread_mutex_lock(&m_lock);
	if (!impl)
		impl = zobj_new(ZK_OTHER, "ZAP.Playlist.ZPlaylistMediaImpl", NULL, NULL);
	pthread_mutex_unlock(&m_lock);
	return zref(impl);
}

/* the library's collection of that kind (implementationName) and name, made if asked (+1);
 * caller holds m_lock */
static ZObj *named_collection_locked(const char *kind, void *name, int32_t create)
{
	int64_t id = find_row("SELECT rowid FROM media WHERE implementationName = ? AND title = ?",
		kind, zstr_c(name));
	if (!id && create) {
		id = insert_media(zstr_c(name), NULL, NULL, NULL, 0, 0, kind, 0);
		changed(0);
	}
	return zref(row_object(id));
}

/* the library's playlist of that name, made if asked (+1) */
void *NZPlaylistMediaImpl_GetPlaylist(void *impl, void *name, int32_t create)
{
	(void)impl;
	media();
	pthread_mutex_lock(&m_lock);
	ZObj *o = named_collection_locked("playlist", name, create);
	pthread_mutex_unlock(&m_lock);
	return o;
}

/* the library's mix of that name, made if asked (+1); its "fulllist" is its list of songs */
void *NZMixlistMediaImpl_GetMixlist(void *impl, void *name, int32_t create)
{
	(void)impl;
	media();
	pthread_mutex_lock(&m_lock);
	ZObj *o = named_collection_locked("mixplaylist", name, create);
	if (o) {
		ZObj *list = zget_obj(o, "list");
		zset_obj(o, "fulllist", list);
		zderef(list);
	}
	pthread_mutex_unlock(&m_lock);
	return o;
}

/* a mix's full list kept as its songs: its old songs go, each item becomes a mix song of it (not
 * in the library; its uri the file it is downloaded from); persisted: the mix (+1) */
int32_t NZMixlistMediaObject_Persist(void *mix, void **persisted)
{
	int32_t id = 0;
	if (persisted)
		*persisted = NULL;
	if (!zvalid(mix) || !zget_i32(mix, "libraryID", &id) || id <= 0)
		return Z_FAIL;
	media();
	ZObj *full = zget_obj(mix, "fulllist");
	pthread_mutex_lock(&m_lock);
	exec_row("DELETE FROM media WHERE implementationName = 'mixlist' AND rowid IN (SELECT"
		" item_rowid FROM collections WHERE list_rowid = ?)", id, 0);
	exec_row("DELETE FROM collections WHERE list_rowid = ?", id, 0);
	int n = 0;
	for (int i = 0; full; i++) {
		ZObj *item = item_at(full, i), *md = item ? zget_obj(item, "metaData") : NULL;
		if (!item)
			break;
		int32_t track = 0, duration = 0;
		if (md)
			zget_i32(md, "trackNumber", &track);
		zget_i32(item, "duration", &duration);
		ZObj *title = md ? zget_str(md, "title") : NULL, *artist = md ? zget_str(md, "artist") : NULL;
		ZObj *album = md ? zget_str(md, "album") : NULL, *uri = zget_str(item, "uri");
		ZObj *trackID = md ? zget_str(md, "trackID") : NULL;
		int64_t row = insert_media(zstr_c(title), artist ? zstr_c(artist) : NULL,
			album ? zstr_c(album) : NULL, NULL, track, (duration + 999) / 1000, "mixlist", 0);
		find_row("UPDATE media SET uri = ?, trackID = ? WHERE rowid = last_insert_rowid()",
			zstr_c(uri), trackID ? zstr_c(trackID) : NULL);
		add_to_collection(id, row);
		n++;
		zderef(md);
		zderef(item);
	}
	zderef(full);
	changed(0);
	if (persisted)
		*persisted = zref(row_object(id));
	pthread_mutex_unlock(&m_lock);
	zlog("media: mix %s of %d songs", zstr_c(zget_str(mix, "label")), n);
	return Z_OK;
}

void *NZData_GetRoot(void)
{
	media();
	pthread_mutex_lock(&m_lock);
	if (!g_root && g_db)
		g_root = tree_build();
	ZObj *r = zref(g_root);
	pthread_mutex_unlock(&m_lock);
	return r;
}

/* a data item's content: its "content" list, else the media list it holds */
void *NZDataItem_GetContent(void *item)
{
	ZObj *o = item, *c = NULL;
	if (!zvalid(o))
		return NULL;
	pthread_mutex_lock(&o->lock);
	ZField *f = zget(o, zstr("content"));
	if (!f || f->type != ZF_OBJ || !f->v.o)
		f = zget(o, zstr("list"));
	if (f && f->type == ZF_OBJ)
		c = zref(f->v.o);
	pthread_mutex_unlock(&o->lock);
	return c;
}

/* the context that follows an item's changes (one: the last to ask) */
int32_t NZDataItem_AddObserver(void *item, void *context)
{
	if (!zvalid(item))
		return Z_FAIL;
	zset_obj(item, "_observer", context);
	return Z_OK;
}

int32_t NZDataItem_RemoveObserver(void *item, void *context)
{
	(void)context;
	if (!zvalid(item))
		return Z_FAIL;
	zset_obj(item, "_observer", NULL);
	return Z_OK;
}

/* the changed item (borrowed: the managed event keeps the pointer only to compare it) */
void *NZDataChangedEvent_GetTarget(void *event)
{
	ZField *f = zvalid(event) ? zget(event, zstr("target")) : NULL;
	return f && f->type == ZF_OBJ ? f->v.o : NULL;
}

int32_t NZDataItem_GetDataState(void *item)
{
	(void)item;
	return ZDATA_READY;
}

/* ------------------------------------------------------------------------------------------ */
/* for mixmaster.c                                                                              */

/* a downloaded song's row in the library (its uri as load_sample's songs have it): the rowid;
 * the lists already handed out get the song, as after any change */
int64_t zmedia_add_song(const char *title, const char *artist, const char *album, int track,
	int seconds)
{
	media();
	pthread_mutex_lock(&m_lock);
	int64_t id = g_db ? insert_media(title, artist, album, NULL, track, seconds, "file", 1) : 0;
	if (id)
		changed(0);
	pthread_mutex_unlock(&m_lock);
	return id;
}

/* all media erased (NZMediaManager_DeleteAllMedia, device.c): the library emptied but for the
 * SD card's photos, the lists already handed out told */
void zmedia_erase_all(void)
{
	media();
	pthread_mutex_lock(&m_lock);
	sqlite3_exec(g_db, "DELETE FROM media WHERE implementationName IS NOT 'card';"
		" DELETE FROM collections;", NULL, NULL, NULL);
	changed(0);
	pthread_mutex_unlock(&m_lock);
	zlog("media: library erased");
}

/* for notices.c: a scan of the SD card, in or out: its media come into the library or leave it;
 * the lists already handed out follow, as after any change */
void zmedia_card(int present)
{
	media();
	pthread_mutex_lock(&m_lock);
	if (g_db) {
		card_out();
		if (present)
			load_sample(1);
		changed(0);
	}
	pthread_mutex_unlock(&m_lock);
}

/* a friend's recommendation, downloaded (a mix object), joins Recommendations */
void zmedia_add_recommendation(ZObj *o)
{
	media();
	pthread_mutex_lock(&m_lock);
	if (!g_recs)
		g_recs = new_list();
	NZMediaList_Add(g_recs, o);
	changed(0);
	pthread_mutex_unlock(&m_lock);
}
