/*
 * Stand-in for the device firmware (lib__Internal.so), not the real firmware.
 * Area: the editorial music catalog of Get More Music (the data tree's Catalog folder, whose lists
 * hold Editorial.MediaProvider ECategory and EMediaObject items), the media search
 * (NZMediaSearch_AlbumsByArtist) and the word dictionaries (NZDictionary_*, NZDictionaryList_*).
 *
 * Catalog lists are filled from the service (svc:// requests, http.c) when they are refreshed: a
 * list starts Expired; its Refresh answers Loading, and a worker thread GETs the list's svc://
 * URI, puts the answer's items in the list, makes it Ready (Error when no XML came) and tells the
 * page that reads it (zdatalist_changed). The answers are plain XML:
 *   svc://Yahoo/Music/GetCategory?id=<id>: <category> with its items, each
 *     <category id name description [image] [album="1"] [playlist="1"] [year]>: an ECategory
 *       (LongName name, Description: an album's artist), its own list fetched by its id, or
 *     <track id title artist album [number] [year] seconds uri>: an EMediaObject to stream.
 *   svc://Yahoo/Music/SearchAlbums?artist=<name>&exact=<0|1>: <albums> of album categories with
 *     their tracks, which become ZAlbumMediaObjects (title, artist, year; their tracks' list).
 * The Catalog folder: Catalog/Music, the list of the category "music".
 *
 * A dictionary is the file its URI names, one entry a line (blank lines and '#' lines left out).
 * A match lists the entries one of whose words starts with the text, in any case, as
 * ZDictionaryEntry items (label; startindex where the match starts, endindex its length, as
 * TextMatchGizmo reads it); narrowing keeps the entries of a match that match the longer text.
 */
#define _GNU_SOURCE
#include "zobj.h"

#include <ctype.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* http.c and xml.c (declared by the managed code with these signatures) */
ZObj *NZServiceRequest_Create(ZObj *method, ZObj *uri);
int NZHTTPRequest_SendSync(ZObj *o, ZObj **out);
void NZHTTPRequest_Close(ZObj *o);
int NZHTTPResponse_GetXml(ZObj *o, ZObj **out);
void NZHTTPResponse_Close(ZObj *o);
ZObj *NZXMLNode_GetName(ZObj *node);
ZObj *NZXMLNode_Child(ZObj *node);
ZObj *NZXMLNode_Next(ZObj *node);
ZObj *NZXMLNode_GetAttrValue(ZObj *node, ZObj *name);
/* medialist.c */
void *NZMediaList_New(void);
int32_t NZMediaList_Add(void *list, void *item);

/* ZDataStatus */
enum { DS_ERROR, DS_LOADING, DS_EXPIRED, DS_READY };
#define LIST_TYPE "ZAP.Core.ZDataListProxy"

/* ------------------------------------------------------------------------------------------ */
/* items of the answers                                                                        */

/* an attribute of an XML node ("" when absent) */
static const char *attr(ZObj *node, const char *name)
{
	ZObj *v = NZXMLNode_GetAttrValue(node, zstr(name));
	return zstr_c(v);               /* strings are immortal atoms */
}

static void set_attr(ZObj *o, const char *field, ZObj *node, const char *name)
{
	if (*attr(node, name))
		zset_str(o, field, zstr(attr(node, name)));
}

static ZObj *loading_list(const char *uri);
static ZObj *answer_list(ZObj *node, int albums);

/* a track to stream (+1) */
static ZObj *track_new(ZObj *node)
{
	ZObj *o = zobj_new(ZK_OTHER, "Editorial.MediaProvider.EMediaObject", NULL, NULL);
	ZObj *md = zobj_new(ZK_OTHER, "Editorial.MediaProvider.EMetaData", NULL, NULL);
	set_attr(o, "uri", node, "uri");
	set_attr(o, "label", node, "title");
	set_attr(o, "name", node, "title");
	set_attr(o, "fileName", node, "id");
	zset_str(o, "mimeType", zstr("audio/mpeg"));
	zset_i32(o, "duration", atoi(attr(node, "seconds")) * 1000);
	zset_i32(o, "permissions", 0x7ffffffe);         /* ZMediaPermission.Everything */
	set_attr(md, "title", node, "title");
	set_attr(md, "artist", node, "artist");
	set_attr(md, "album", node, "album");
	set_attr(md, "albumID", node, "album");
	set_attr(md, "trackID", node, "id");
	zset_i32(md, "trackNumber", atoi(attr(node, "number")));
	zset_i32(md, "year", atoi(attr(node, "year")));
	zset_obj(o, "metaData", md);
	zderef(md);
	return o;
}

/* a category (+1), whose list is fetched by its id when refreshed */
static ZObj *category_new(ZObj *node)
{
	char uri[512];
	ZObj *o = zobj_new(ZK_OTHER, "Editorial.MediaProvider.ECategory", NULL, NULL);
	set_attr(o, "ID", node, "id");
	set_attr(o, "name", node, "id");
	set_attr(o, "label", node, "name");
	set_attr(o, "ShortName", node, "name");
	set_attr(o, "LongName", node, "name");
	set_attr(o, "Description", node, "description");
	set_attr(o, "SmallLogoURI", node, "image");
	zset_i32(o, "IsAlbum", atoi(attr(node, "album")));
	zset_i32(o, "IsPlaylist", atoi(attr(node, "playlist")));
	zset_i32(o, "Actionable", 1);
	snprintf(uri, sizeof uri, "svc://Yahoo/Music/GetCategory?id=%s", attr(node, "id"));
	ZObj *list = loading_list(uri);
	zset_obj(o, "content", list);
	zderef(list);
	return o;
}

/* an album of a search with its tracks (+1) */
static ZObj *album_new(ZObj *node)
{
	ZObj *o = zobj_new(ZK_OTHER, "ZAP.MediaUtils.ZAlbumMediaObject", NULL, NULL);
	ZObj *md = zobj_new(ZK_OTHER, "Editorial.MediaProvider.EMetaData", NULL, NULL);
	set_attr(o, "label", node, "name");
	set_attr(o, "name", node, "id");
	zset_i32(o, "isCollection", 1);
	set_attr(md, "title", node, "name");
	set_attr(md, "album", node, "name");
	set_attr(md, "albumID", node, "id");
	set_attr(md, "artist", node, "description");
	zset_i32(md, "year", atoi(attr(node, "year")));
	zset_obj(o, "metaData", md);
	zderef(md);
	ZObj *tracks = answer_list(node, 0), *media = NZMediaList_New();
	ZList *l = zlist_of(tracks);
	for (int i = 0; l && i < l->n; i++)
		NZMediaList_Add(media, l->items[i]);
	zset_obj(o, "content", tracks);
	zset_obj(o, "list", media);
	zset_i32(o, "TrackCount", l ? l->n : 0);
	zderef(tracks);
	zderef(media);
	return o;
}

/* the items of an answer's node as a data list (+1); albums: album categories are albums */
static ZObj *answer_list(ZObj *node, int albums)
{
	ZObj *list = zlist_new(LIST_TYPE);
	for (ZObj *c = NZXMLNode_Child(node), *next; c; c = next) {
		const char *name = zstr_c(NZXMLNode_GetName(c));
		ZObj *item = NULL;
		if (!strcmp(name, "track"))
			item = track_new(c);
		else if (!strcmp(name, "category"))
			item = albums && atoi(attr(c, "album")) ? album_new(c) : category_new(c);
		if (item) {
			zlist_add(list, item);
			zderef(item);
		}
		next = NZXMLNode_Next(c);
		zderef(c);
	}
	return list;
}

/* ------------------------------------------------------------------------------------------ */
/* lists loaded from the service                                                               */

/* a list's ZDataStatus (its field "_status", which device.c reads) */
static int status_of(ZObj *list)
{
	int32_t s;
	return zget_i32(list, "_status", &s) ? s : DS_READY;
}

/* the worker: GETs the list's URI, then its items replace the list's, and its reader hears it */
static void *load_main(void *arg)
{
	ZObj *list = arg, *resp = NULL, *root = NULL, *uri = NULL;
	ZField *f;
	pthread_mutex_lock(&list->lock);
	if ((f = zget(list, zstr("_uri"))) && f->type == ZF_STR)
		uri = f->v.s;
	pthread_mutex_unlock(&list->lock);
	ZObj *req = NZServiceRequest_Create(zstr("GET"), uri);
	int rc = NZHTTPRequest_SendSync(req, &resp);
	if (!rc && resp)
		NZHTTPResponse_GetXml(resp, &root);
	if (resp) {
		NZHTTPResponse_Close(resp);
		zderef(resp);
	}
	NZHTTPRequest_Close(req);
	zderef(req);
	int ok = root != NULL;
	ZObj *fresh = ok ? answer_list(root, strstr(zstr_c(uri), "/Music/SearchAlbums?") != NULL)
		: zlist_new(LIST_TYPE);
	zderef(root);
	ZList *l = zlist_of(list), *n = zlist_of(fresh), old;
	pthread_mutex_lock(&list->lock);
	old = *l;
	*l = *n;
	*n = old;
	pthread_mutex_unlock(&list->lock);
	zderef(fresh);                  /* the old items */
	zset_i32(list, "_status", ok ? DS_READY : DS_ERROR);
	zlog("catalog: %s: %d items%s", zstr_c(uri), l->n, ok ? "" : ", no answer");
	if (old.n)
		zdatalist_changed(list, 1, 0, old.n);
	zdatalist_changed(list, 0, 0, l->n);
	zderef(list);
	return NULL;
}

/* NZDataListProxy_Refresh of a catalog list: loads it unless it is loading */
static void load(ZObj *list)
{
	pthread_mutex_lock(&list->lock);
	int busy = status_of(list) == DS_LOADING;
	pthread_mutex_unlock(&list->lock);
	if (busy)
		return;
	zset_i32(list, "_status", DS_LOADING);
	pthread_attr_t a;
	pthread_t th;
	pthread_attr_init(&a);
	pthread_attr_setdetachstate(&a, PTHREAD_CREATE_DETACHED);
	if (pthread_create(&th, &a, load_main, zref(list))) {
		zderef(list);
		zset_i32(list, "_status", DS_ERROR);
	}
	pthread_attr_destroy(&a);
}

/* an empty Expired list that loads from a svc:// URI (+1) */
static ZObj *loading_list(const char *uri)
{
	ZObj *list = zlist_new(LIST_TYPE);
	zset_str(list, "_uri", zstr(uri));
	zset_i32(list, "_status", DS_EXPIRED);
	zdatalist_loads(list, load);            /* device.c calls it on Refresh */
	return list;
}

/* the data tree's Catalog folder, made once (+1) */
ZObj *zcatalog_tree(void)
{
	static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
	static ZObj *catalog;
	pthread_mutex_lock(&lock);
	if (!catalog) {
		ZObj *music = zobj_new(ZK_OTHER, "ZAP.Core.ZDataItem", NULL, NULL), *top, *list;
		zset_str(music, "name", zstr("Music"));
		zset_str(music, "label", zstr("Music"));
		list = loading_list("svc://Yahoo/Music/GetCategory?id=music");
		zset_obj(music, "content", list);
		zderef(list);
		catalog = zobj_new(ZK_OTHER, "ZAP.Core.ZDataItem", NULL, NULL);
		zset_str(catalog, "name", zstr("Catalog"));
		zset_str(catalog, "label", zstr("Catalog"));
		top = zlist_new(LIST_TYPE);
		zlist_add(top, music);
		zderef(music);
		zset_obj(catalog, "content", top);
		zderef(top);
	}
	pthread_mutex_unlock(&lock);
	return zref(catalog);
}

/* ------------------------------------------------------------------------------------------ */
/* the media search                                                                            */

/* the albums of an artist, an Expired list that loads when refreshed (+1) */
void *NZMediaSearch_AlbumsByArtist(void *provider, void *artist, int32_t exact)
{
	char uri[1024];
	const unsigned char *s = (const unsigned char *)zstr_c(artist);
	size_t n = (size_t)snprintf(uri, sizeof uri, "svc://%s/Music/SearchAlbums?artist=",
		*zstr_c(provider) ? zstr_c(provider) : "Yahoo");
	for (; *s && n + 8 < sizeof uri; s++)
		n += isalnum(*s) ? (size_t)sprintf(uri + n, "%c", *s) : (size_t)sprintf(uri + n, "%%%02X", *s);
	snprintf(uri + n, sizeof uri - n, "&exact=%d", exact ? 1 : 0);
	return loading_list(uri);
}

/* ------------------------------------------------------------------------------------------ */
/* dictionaries                                                                                */

/* where a word of text starts with pattern (any case): its index, or -1 */
static int word_match(const char *text, const char *pattern)
{
	size_t n = strlen(pattern);
	for (int i = 0; text[i]; i++)
		if ((i == 0 || text[i - 1] == ' ') && !strncasecmp(text + i, pattern, n))
			return i;
	return -1;
}

/* the entries of a list (labels) that match pattern, as a new list (+1) */
static ZObj *match_list(ZObj *entries, ZObj *pattern)
{
	ZObj *list = zlist_new(LIST_TYPE);
	ZList *l = zlist_of(entries);
	const char *p = zstr_c(pattern);
	for (int i = 0; l && i < l->n; i++) {
		ZField *f = zget(l->items[i], zstr("label"));
		const char *label = f && f->type == ZF_STR ? zstr_c(f->v.s) : "";
		int at = word_match(label, p);
		if (at < 0)
			continue;
		ZObj *e = zobj_new(ZK_OTHER, "ZAP.Dictionary.ZDictionaryEntry", NULL, NULL);
		zset_str(e, "label", zstr(label));
		zset_str(e, "name", zstr(label));
		zset_i32(e, "startindex", at);
		zset_i32(e, "endindex", (int32_t)zstr_data(pattern)->len);
		zlist_add(list, e);
		zderef(e);
	}
	return list;
}

void *NZDictionary_Create(void *name, void *uri)
{
	ZObj *d = zlist_new("ZAP.Dictionary.ZDictionary");
	zset_str(d, "name", name);
	zset_str(d, "uri", uri);
	return d;
}

/* reads the entries of the dictionary's file */
int32_t NZDictionary_Load(void *dict)
{
	char line[512];
	ZField *f = zvalid(dict) ? zget(dict, zstr("uri")) : NULL;
	char *path = f && f->type == ZF_STR ? zuri_path(zstr_c(f->v.s)) : NULL;
	FILE *in = path ? fopen(path, "r") : NULL;
	free(path);
	if (!in)
		return Z_ENOENT;
	while (fgets(line, sizeof line, in)) {
		line[strcspn(line, "\r\n")] = 0;
		if (!line[0] || line[0] == '#')
			continue;
		ZObj *e = zobj_new(ZK_OTHER, NULL, NULL, NULL);
		zset_str(e, "label", zstr(line));
		zlist_add(dict, e);
		zderef(e);
	}
	fclose(in);
	return Z_OK;
}

void *NZDictionary_Match(void *dict, void *str)
{
	return zlist_of(dict) ? match_list(dict, str) : NULL;
}

void *NZDictionaryList_Narrow(void *match, void *str)
{
	return zlist_of(match) ? match_list(match, str) : NULL;
}
