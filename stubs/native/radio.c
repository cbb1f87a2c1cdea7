/*
 * Stand-in for the device firmware (lib__Internal.so), not the real firmware.
 * Area: internet radio — the LaunchCast media provider (NLCMediaProvider_Instance,
 * NZMediaProvider_*, NZMediaProviderManager_GetMediaProvider), its categories and channels
 * (NZCategory_*, NZChannel_*), its streamer (NZMediaProviderStreamer_*) and the data tree's folder
 * Radio; beside it the upload of the logs made with upload on (the partner play log).
 *
 * The lineup comes from the service: GET svc://Yahoo/Radio/GetStations answers
 *   <stations><category id= name= description=><station id= number= name= description=
 *   title= artist= featured="1" stream=/>...</category>...</stations>
 * (title and artist: what is on air). It is asked for when the data tree is first read and on
 * each Refresh of a radio list (the lineup, Featured, a category's channels: Refresh all) or
 * RefreshLineup; lists are filled again in place. While it is asked the radio lists
 * are Loading, then Ready, or Expired when the service gave no lineup (no Service.Primary, no
 * answer), which the app refreshes once the network is up.
 *
 * The folder Radio: LaunchCast (the favourites category "favorite_stations", then the service's
 * categories, each a ZCategory whose content is its channels), Featured (the channels marked
 * featured) and Favorites (the channels whose Preferred is above 0: setting ZChannel.Preferred
 * adds a channel to it or takes it out, and the pages that read it hear it). Categories and
 * channels are kept by ID for the run, so a reload keeps them (and their Preferred).
 *
 * Tuning (NZMediaProviderStreamer_Connect): the tune list holds one live item of the station (a
 * ZBufferedMediaObject without duration, its metadata what is on air, ServiceID the station's ID);
 * the player plays it from the live point. The station's stream URL is then fetched once (HTTP
 * GET) and a ZTuneStatusEvent tells Successful, or Failed with the transfer's result. Channels are
 * not subscribed (Subscribed 0): there is no subscription here.
 *
 * Logs made with upload on (ZLog.Create(name, true, uri)): their lines are collected and POSTed
 * (text/plain, one line each) to the log's upload URI a moment after the first one not yet sent;
 * a failed upload keeps them for the next try.
 */
#define _GNU_SOURCE
#include "zobj.h"

#include <stdlib.h>
#include <string.h>
#include <unistd.h>

/* http.c, xml.c, medialist.c (declared by the managed code with these signatures) */
ZObj *NZServiceRequest_Create(ZObj *method, ZObj *uri);
ZObj *NZHTTPRequest_Create(ZObj *method, ZObj *uri);
int NZHTTPRequest_SendSync(ZObj *o, ZObj **out);
void NZHTTPRequest_SetPostStream(ZObj *o, ZObj *stream, int32_t clen, ZObj *ctype);
int NZHTTPResponse_GetXml(ZObj *o, ZObj **out);
int NZHTTPResponse_GetError(ZObj *o);
void NZHTTPResponse_Close(ZObj *o);
ZObj *NZXMLNode_GetName(ZObj *node);
ZObj *NZXMLNode_Child(ZObj *node);
ZObj *NZXMLNode_Next(ZObj *node);
ZObj *NZXMLNode_GetAttrValue(ZObj *node, ZObj *name);
void *NZMediaList_New(void);
int32_t NZMediaList_Add(void *list, void *item);

/* ZDataStatus, ZDataListUpdate, SPTuneStatus */
enum { DS_ERROR, DS_LOADING, DS_EXPIRED, DS_READY };
enum { UPD_INSERT, UPD_DELETE, UPD_REPLACE };
enum { TUNE_CONNECTING, TUNE_SUCCESSFUL, TUNE_FAILED };

#define LINEUP_URI "svc://Yahoo/Radio/GetStations"
#define PROVIDER_NAME "launchcast"
#define FAVORITES_ID "favorite_stations"
#define CATEGORY_TYPE "ZAP.MediaProvider.ZCategory"
#define CHANNEL_TYPE "ZAP.MediaProvider.ZChannel"
#define LIST_TYPE "ZAP.Core.ZDataListProxy"

static pthread_mutex_t r_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_once_t r_once = PTHREAD_ONCE_INIT;
static ZObj *g_provider, *g_streamer;
static ZObj *g_radio;                   /* the folder Radio */
static ZObj *g_lineup, *g_featured, *g_faves;   /* its data lists */
static ZObj *g_favecat;                 /* the favourites category, first of the lineup */
static ZObj **g_cats, **g_chans;        /* kept by ID for the run */
static int g_ncats, g_nchans;
static int g_loading;

/* ------------------------------------------------------------------------------------------ */
/* data lists                                                                                   */

static int list_count(ZObj *list)
{
	ZList *l = zlist_of(list);
	pthread_mutex_lock(&list->lock);
	int n = l ? l->n : 0;
	pthread_mutex_unlock(&list->lock);
	return n;
}

/* the index of an item in a list's items, -1 if absent; caller holds the list's lock */
static int index_locked(ZList *l, ZObj *item)
{
	for (int i = 0; l && i < l->n; i++)
		if (l->items[i] == item)
			return i;
	return -1;
}

static int list_index(ZObj *list, ZObj *item)
{
	pthread_mutex_lock(&list->lock);
	int at = index_locked(zlist_of(list), item);
	pthread_mutex_unlock(&list->lock);
	return at;
}

/* takes the items from index from on out of a list: the reader hears it */
static void list_cut(ZObj *list, int from)
{
	ZList *l = zlist_of(list);
	ZObj **gone = NULL;
	int n = 0;
	pthread_mutex_lock(&list->lock);
	if (l && l->n > from) {
		n = l->n - from;
		gone = malloc((size_t)n * sizeof *gone);
		memcpy(gone, l->items + from, (size_t)n * sizeof *gone);
		l->n = from;
	}
	pthread_mutex_unlock(&list->lock);
	for (int i = 0; i < n; i++)
		zderef(gone[i]);
	free(gone);
	if (n)
		zdatalist_changed(list, UPD_DELETE, from, n);
}

static void list_remove(ZObj *list, ZObj *item)
{
	ZList *l = zlist_of(list);
	pthread_mutex_lock(&list->lock);
	int at = index_locked(l, item);
	if (at >= 0)
		memmove(l->items + at, l->items + at + 1, (size_t)(l->n-- - at - 1) * sizeof *l->items);
	pthread_mutex_unlock(&list->lock);
	if (at < 0)
		return;
	zderef(item);
	zdatalist_changed(list, UPD_DELETE, at, 1);
}

static void list_append(ZObj *list, ZObj *item)
{
	zlist_add(list, item);
	zdatalist_changed(list, UPD_INSERT, list_count(list) - 1, 1);
}

/* a list's status changed: its reader reads it again */
static void list_status(ZObj *list, int status)
{
	zset_i32(list, "_status", status);
	zdatalist_changed(list, UPD_REPLACE, 0, 0);
}

/* ------------------------------------------------------------------------------------------ */
/* categories and channels                                                                      */

static ZObj *find_id(ZObj **arr, int n, const char *id)
{
	ZObj *atom = zstr(id);
	for (int i = 0; i < n; i++) {
		ZField *f = zget(arr[i], zstr("ID"));
		if (f && f->type == ZF_STR && f->v.s == atom)
			return arr[i];
	}
	return NULL;
}

static void set_attr(ZObj *o, const char *field, ZObj *node, const char *attr)
{
	ZObj *v = NZXMLNode_GetAttrValue(node, zstr(attr));
	if (v)
		zset_str(o, field, v);
}

/* a text field's UTF-8, "" if there is none */
static const char *field_c(ZObj *o, const char *name)
{
	ZField *f = zget(o, zstr(name));
	return f && f->type == ZF_STR ? zstr_c(f->v.s) : "";
}

static const char *attr_c(ZObj *node, const char *attr)
{
	ZObj *v = NZXMLNode_GetAttrValue(node, zstr(attr));
	return v ? zstr_c(v) : "";
}

/* a channel's Preferred set by the code: the favourites follow it */
static void channel_set(ZObj *chan, ZObj *name)
{
	int32_t preferred = 0;
	if (name != zstr("Preferred"))
		return;
	zget_i32(chan, "Preferred", &preferred);
	pthread_mutex_lock(&r_lock);
	int in = list_index(g_faves, chan) >= 0;
	if (preferred > 0 && !in)
		list_append(g_faves, chan);
	else if (preferred <= 0 && in)
		list_remove(g_faves, chan);
	pthread_mutex_unlock(&r_lock);
	zlog("radio: %s %s favourites", field_c(chan, "LongName"),
		preferred > 0 ? "in" : "out of");
}

static ZObj *new_list(void)
{
	return zlist_new(LIST_TYPE);
}

static ZObj *new_category(const char *id)
{
	ZObj *cat = zobj_new(ZK_OTHER, CATEGORY_TYPE, NULL, NULL);
	zset_str(cat, "ID", zstr(id));
	zset_i32(cat, "Hidden", 0);
	zset_i32(cat, "Preferred", 0);
	zset_i32(cat, "Locked", 0);
	zset_i32(cat, "Actionable", 1);
	zset_obj(cat, "MediaProvider", g_provider);
	return cat;
}

static void load(ZObj *list);

/* a <category> of the lineup: the kept category of its ID, filled anew (borrowed) */
static ZObj *read_category(ZObj *node)
{
	const char *id = attr_c(node, "id");
	ZObj *cat = find_id(g_cats, g_ncats, id);
	if (!cat) {
		cat = new_category(id);
		g_cats = realloc(g_cats, (size_t)(g_ncats + 1) * sizeof *g_cats);
		g_cats[g_ncats++] = cat;
	}
	set_attr(cat, "name", node, "name");
	set_attr(cat, "label", node, "name");
	set_attr(cat, "ShortName", node, "name");
	set_attr(cat, "LongName", node, "name");
	set_attr(cat, "Description", node, "description");
	/* its channel list is filled again in place: the pages that read it hear it */
	ZField *f = zget(cat, zstr("content"));
	ZObj *chans = f && f->type == ZF_OBJ ? zref(f->v.o) : NULL;
	if (chans) {
		list_cut(chans, 0);
	} else {
		chans = new_list();
		zdatalist_loads(chans, load);
		zset_obj(cat, "content", chans);
	}
	int n = 0;
	for (ZObj *s = NZXMLNode_Child(node), *next; s; s = next) {
		next = NZXMLNode_Next(s);
		if (NZXMLNode_GetName(s) != zstr("station")) {
			zderef(s);
			continue;
		}
		const char *sid = attr_c(s, "id");
		ZObj *chan = find_id(g_chans, g_nchans, sid);
		if (!chan) {
			char uri[256];
			chan = zobj_new(ZK_OTHER, CHANNEL_TYPE, NULL, NULL);
			zset_str(chan, "ID", zstr(sid));
			snprintf(uri, sizeof uri, PROVIDER_NAME "://station/%s", sid);
			zset_str(chan, "ServiceURI", zstr(uri));
			zset_i32(chan, "Subscribed", 0);
			zset_i32(chan, "Recordable", 0);
			zset_i32(chan, "Actionable", 1);
			zset_i32(chan, "Hidden", 0);
			zset_i32(chan, "Preferred", 0);
			zset_i32(chan, "Locked", 0);
			zset_obj(chan, "MediaProvider", g_provider);
			zwatch_fields(chan, channel_set);
			g_chans = realloc(g_chans, (size_t)(g_nchans + 1) * sizeof *g_chans);
			g_chans[g_nchans++] = chan;
		}
		set_attr(chan, "name", s, "name");
		set_attr(chan, "label", s, "name");
		set_attr(chan, "ShortName", s, "name");
		set_attr(chan, "LongName", s, "name");
		set_attr(chan, "Description", s, "description");
		set_attr(chan, "_stream", s, "stream");
		set_attr(chan, "_title", s, "title");
		set_attr(chan, "_artist", s, "artist");
		zset_i32(chan, "Number", atoi(attr_c(s, "number")));
		zset_i32(chan, "_featured", atoi(attr_c(s, "featured")));
		zset_obj(chan, "Category", cat);
		list_append(chans, chan);
		n++;
		zderef(s);
	}
	zset_i32(cat, "Number", n);
	zderef(chans);
	return cat;
}

/* ------------------------------------------------------------------------------------------ */
/* the lineup                                                                                   */

/* the service's lineup (+1 root node), NULL if it gave none */
static ZObj *fetch_lineup(void)
{
	ZObj *req = NZServiceRequest_Create(zstr("GET"), zstr(LINEUP_URI)), *resp = NULL, *root = NULL;
	int rc = NZHTTPRequest_SendSync(req, &resp);
	if (rc == Z_OK && resp && NZHTTPResponse_GetError(resp) == Z_OK)
		NZHTTPResponse_GetXml(resp, &root);
	else
		zlog("radio: no lineup from %s (%d)", LINEUP_URI, rc != Z_OK ? rc :
			resp ? NZHTTPResponse_GetError(resp) : Z_FAIL);
	if (resp)
		NZHTTPResponse_Close(resp);
	zderef(resp);
	zderef(req);
	return root;
}

static void *load_main(void *arg)
{
	(void)arg;
	ZObj *root = fetch_lineup();
	pthread_mutex_lock(&r_lock);
	if (root) {
		int ncats = 0, nchans = 0;
		list_cut(g_lineup, 1);
		list_cut(g_featured, 0);
		for (ZObj *c = NZXMLNode_Child(root), *next; c; c = next) {
			next = NZXMLNode_Next(c);
			if (NZXMLNode_GetName(c) == zstr("category")) {
				ZObj *cat = read_category(c);
				list_append(g_lineup, cat);
				ncats++;
			}
			zderef(c);
		}
		for (int i = 0; i < g_nchans; i++) {
			int32_t featured = 0;
			zget_i32(g_chans[i], "_featured", &featured);
			if (featured)
				list_append(g_featured, g_chans[i]);
			nchans += featured;
		}
		zlog("radio: lineup of %d categories, %d featured stations", ncats, nchans);
		zderef(root);
	}
	g_loading = 0;
	list_status(g_lineup, root ? DS_READY : DS_EXPIRED);
	list_status(g_featured, root ? DS_READY : DS_EXPIRED);
	pthread_mutex_unlock(&r_lock);
	return NULL;
}

/* asks the service for the lineup (once at a time): the lists are Loading until it answers */
static void load(ZObj *list)
{
	pthread_t t;
	(void)list;
	pthread_mutex_lock(&r_lock);
	if (!g_loading) {
		g_loading = 1;
		list_status(g_lineup, DS_LOADING);
		list_status(g_featured, DS_LOADING);
		if (pthread_create(&t, NULL, load_main, NULL) == 0)
			pthread_detach(t);
		else
			g_loading = 0;
	}
	pthread_mutex_unlock(&r_lock);
}

static ZObj *folder_item(const char *name, ZObj *content)
{
	ZObj *o = zobj_new(ZK_OTHER, "ZAP.Core.ZDataItem", NULL, NULL);
	zset_str(o, "name", zstr(name));
	zset_str(o, "label", zstr(name));
	zset_obj(o, "content", content);
	return o;
}

static void radio_init(void)
{
	g_provider = zobj_new(ZK_OTHER, "WELROFEN.MediaProvider.LCMediaProvider", NULL, NULL);
	zset_str(g_provider, "name", zstr(PROVIDER_NAME));
	g_streamer = zobj_new(ZK_OTHER, "ZAP.MediaProvider.ZMediaProviderStreamer", NULL, NULL);
	g_lineup = new_list();
	g_featured = new_list();
	g_faves = new_list();
	zset_i32(g_lineup, "_status", DS_EXPIRED);
	zset_i32(g_featured, "_status", DS_EXPIRED);
	zdatalist_loads(g_lineup, load);
	zdatalist_loads(g_featured, load);
	g_favecat = new_category(FAVORITES_ID);
	zset_str(g_favecat, "name", zstr("Favorites"));
	zset_str(g_favecat, "label", zstr("Favorites"));
	zset_str(g_favecat, "ShortName", zstr("Favorites"));
	zset_str(g_favecat, "LongName", zstr("Favorite stations"));
	zset_str(g_favecat, "EmptyText", zstr("No favorite stations yet"));
	zset_obj(g_favecat, "content", g_faves);
	zlist_add(g_lineup, g_favecat);
	ZObj *items[] = { folder_item("LaunchCast", g_lineup), folder_item("Featured", g_featured),
		folder_item("Favorites", g_faves) };
	ZObj *folder = new_list();
	for (size_t i = 0; i < sizeof items / sizeof items[0]; i++) {
		zlist_add(folder, items[i]);
		zderef(items[i]);
	}
	g_radio = folder_item("Radio", folder);
	zderef(folder);
}

static void radio(void)
{
	pthread_once(&r_once, radio_init);
}

ZObj *zradio_tree(void)
{
	static int asked;
	radio();
	if (!__atomic_exchange_n(&asked, 1, __ATOMIC_SEQ_CST))
		load(g_lineup);
	return g_radio;
}

/* ------------------------------------------------------------------------------------------ */
/* the provider                                                                                 */

void *NLCMediaProvider_Instance(void)
{
	radio();
	return zref(g_provider);
}

void *NZMediaProviderManager_GetMediaProvider(void *uri)
{
	radio();
	return zstr_data(uri) && !strcmp(zstr_c(uri), PROVIDER_NAME) ? zref(g_provider) : NULL;
}

void *NZMediaProvider_Name(void *provider)
{
	ZField *f = zvalid(provider) ? zget(provider, zstr("name")) : NULL;
	return f && f->type == ZF_STR ? f->v.s : NULL;
}

int32_t NZMediaProvider_StreamerCount(void *provider)
{
	return provider == g_provider ? 1 : 0;
}

void *NZMediaProvider_GetStreamer(void *provider, int32_t index)
{
	return provider == g_provider && index == 0 ? zref(g_streamer) : NULL;
}

void NZMediaProvider_RefreshLineup(void *provider)
{
	if (provider == g_provider)
		load(g_lineup);
}

void *NZMediaProvider_CategoryFromID(void *provider, void *id)
{
	(void)provider;
	radio();
	pthread_mutex_lock(&r_lock);
	ZObj *c = !strcmp(zstr_c(id), FAVORITES_ID) ? g_favecat : find_id(g_cats, g_ncats, zstr_c(id));
	zref(c);
	pthread_mutex_unlock(&r_lock);
	return c;
}

void *NZMediaProvider_ChannelFromID(void *provider, void *id)
{
	(void)provider;
	radio();
	pthread_mutex_lock(&r_lock);
	ZObj *c = zref(find_id(g_chans, g_nchans, zstr_c(id)));
	pthread_mutex_unlock(&r_lock);
	return c;
}

void *NZChannel_ChannelFromServiceURI(void *uri)
{
	ZObj *c = NULL;
	radio();
	pthread_mutex_lock(&r_lock);
	for (int i = 0; i < g_nchans && !c; i++) {
		ZField *f = zget(g_chans[i], zstr("ServiceURI"));
		if (f && f->type == ZF_STR && f->v.s == uri)
			c = zref(g_chans[i]);
	}
	pthread_mutex_unlock(&r_lock);
	return c;
}

int32_t NZChannel_Equals(void *channel, void *other)
{
	return channel && channel == other;
}

/* ------------------------------------------------------------------------------------------ */
/* categories: their channels (Preferred at least minPreferred; hidden ones if asked) and their
 * sub-categories (none here)                                                                   */

static ZObj *category_channels(ZObj *cat, int hidden, int min_preferred)
{
	ZObj *out = new_list();
	ZField *f = zvalid(cat) ? zget(cat, zstr("content")) : NULL;
	ZList *l = f && f->type == ZF_OBJ ? zlist_of(f->v.o) : NULL;
	if (!l)
		return out;
	pthread_mutex_lock(&f->v.o->lock);
	for (int i = 0; i < l->n; i++) {
		int32_t h = 0, p = 0;
		zget_i32(l->items[i], "Hidden", &h);
		zget_i32(l->items[i], "Preferred", &p);
		if ((hidden || !h) && p >= min_preferred)
			zlist_add(out, l->items[i]);
	}
	pthread_mutex_unlock(&f->v.o->lock);
	return out;
}

void NZCategory_Channels(void *cat, int32_t hidden, int32_t min_preferred, void **proxy)
{
	*proxy = category_channels(cat, hidden, min_preferred);
}

int32_t NZCategory_ChannelCount(void *cat, int32_t hidden, int32_t min_preferred)
{
	ZObj *l = category_channels(cat, hidden, min_preferred);
	int n = list_count(l);
	zderef(l);
	return n;
}

void NZCategory_Children(void *cat, int32_t hidden, int32_t min_preferred, void **proxy)
{
	(void)cat;
	(void)hidden;
	(void)min_preferred;
	*proxy = new_list();
}

int32_t NZCategory_ChildCount(void *cat, int32_t hidden, int32_t min_preferred)
{
	(void)cat;
	(void)hidden;
	(void)min_preferred;
	return 0;
}

/* ------------------------------------------------------------------------------------------ */
/* the streamer                                                                                 */

static void post_tune(int status, int error)
{
	ZObj *ev = zevent_new("ZAP.MediaProvider.ZTuneStatusEvent");
	zset_i32(ev, "status", status);
	zset_i32(ev, "errorCode", error);
	zqueue_post(ev);
}

/* the station's stream opened: Successful, or Failed with the transfer's result */
static void *open_stream(void *arg)
{
	ZObj *chan = arg, *resp = NULL;
	ZField *f = zget(chan, zstr("_stream"));
	ZObj *req = NZHTTPRequest_Create(zstr("GET"), f && f->type == ZF_STR ? f->v.s : zstr(""));
	int rc = NZHTTPRequest_SendSync(req, &resp);
	if (rc == Z_OK && resp)
		rc = NZHTTPResponse_GetError(resp);
	zlog("radio: stream of %s %s (%d)", field_c(chan, "LongName"),
		rc == Z_OK ? "open" : "failed", rc);
	post_tune(rc == Z_OK ? TUNE_SUCCESSFUL : TUNE_FAILED, rc);
	if (resp)
		NZHTTPResponse_Close(resp);
	zderef(resp);
	zderef(req);
	zderef(chan);
	return NULL;
}

/* the tune list of a station: its live item */
int32_t NZMediaProviderStreamer_Connect(void *streamer, void *channel, void **media_list)
{
	ZObj *chan = channel;
	pthread_t t;
	*media_list = NULL;
	if (streamer != g_streamer || !zvalid(chan))
		return Z_FAIL;
	ZField *name = zget(chan, zstr("LongName")), *title = zget(chan, zstr("_title"));
	ZField *artist = zget(chan, zstr("_artist")), *stream = zget(chan, zstr("_stream"));
	ZField *id = zget(chan, zstr("ID"));
	ZObj *md = zobj_new(ZK_OTHER, "ZAP.MediaUtils.ZServiceMetaData", NULL, NULL);
	zset_str(md, "title", title ? title->v.s : name ? name->v.s : NULL);
	zset_str(md, "artist", artist ? artist->v.s : NULL);
	zset_str(md, "ServiceID", id ? id->v.s : NULL);
	zset_str(md, "MediaContentID", title ? title->v.s : NULL);
	ZObj *item = zobj_new(ZK_OTHER, "ZAP.BufferedMedia.ZBufferedMediaObject", NULL, NULL);
	zset_str(item, "uri", stream ? stream->v.s : NULL);
	zset_str(item, "label", title ? title->v.s : name ? name->v.s : NULL);
	zset_str(item, "mimeType", zstr("audio/mpeg"));
	zset_i32(item, "duration", 0);
	zset_i32(item, "live", 1);
	zset_obj(item, "metaData", md);
	zderef(md);
	ZObj *list = NZMediaList_New();
	NZMediaList_Add(list, item);
	zderef(item);
	zlog("radio: tuned %s", name ? zstr_c(name->v.s) : "");
	zref(chan);
	if (pthread_create(&t, NULL, open_stream, chan) == 0)
		pthread_detach(t);
	else
		zderef(chan);
	*media_list = list;
	return Z_OK;
}

int32_t NZMediaProviderStreamer_Disconnect(void *streamer)
{
	if (streamer != g_streamer)
		return Z_FAIL;
	zlog("radio: disconnected");
	return Z_OK;
}

/* ------------------------------------------------------------------------------------------ */
/* the upload of logs made with upload on                                                       */

typedef struct Pending { ZObj *uri; char *text; size_t len; } Pending;
static pthread_mutex_t u_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t u_cond = PTHREAD_COND_INITIALIZER;
static Pending g_pending[4];
static int g_uploader;

#define UPLOAD_DELAY_S 2
#define UPLOAD_RETRY_S 15

/* POSTs a log's lines; 1 if the service took them */
static int upload(ZObj *uri, const char *text, size_t len)
{
	ZObj *req = NZServiceRequest_Create(zstr("POST"), uri), *resp = NULL;
	ZObj *body = zstream_new_mem(text, len);
	NZHTTPRequest_SetPostStream(req, body, -1, zstr("text/plain"));
	int rc = NZHTTPRequest_SendSync(req, &resp);
	if (rc == Z_OK && resp)
		rc = NZHTTPResponse_GetError(resp);
	zlog("log upload to %s: %s (%d)", zstr_c(uri), rc == Z_OK ? "sent" : "failed", rc);
	if (resp)
		NZHTTPResponse_Close(resp);
	zderef(resp);
	zderef(body);
	zderef(req);
	return rc == Z_OK;
}

static void *uploader(void *arg)
{
	(void)arg;
	for (;;) {
		pthread_mutex_lock(&u_lock);
		Pending p = { 0 };
		while (!p.uri) {
			for (int i = 0; i < 4 && !p.uri; i++)
				if (g_pending[i].len) {
					p = g_pending[i];
					g_pending[i].text = NULL;
					g_pending[i].len = 0;
				}
			if (!p.uri)
				pthread_cond_wait(&u_cond, &u_lock);
		}
		pthread_mutex_unlock(&u_lock);
		sleep(UPLOAD_DELAY_S);
		/* the lines that came meanwhile go along */
		pthread_mutex_lock(&u_lock);
		for (int i = 0; i < 4; i++)
			if (g_pending[i].uri == p.uri && g_pending[i].len) {
				p.text = realloc(p.text, p.len + g_pending[i].len + 1);
				memcpy(p.text + p.len, g_pending[i].text, g_pending[i].len + 1);
				p.len += g_pending[i].len;
				free(g_pending[i].text);
				g_pending[i].text = NULL;
				g_pending[i].len = 0;
			}
		pthread_mutex_unlock(&u_lock);
		if (upload(p.uri, p.text, p.len)) {
			free(p.text);
			continue;
		}
		/* kept (before what came since) for the next try */
		sleep(UPLOAD_RETRY_S);
		pthread_mutex_lock(&u_lock);
		for (int i = 0; i < 4; i++)
			if (g_pending[i].uri == p.uri) {
				p.text = realloc(p.text, p.len + g_pending[i].len + 1);
				if (g_pending[i].len)
					memcpy(p.text + p.len, g_pending[i].text, g_pending[i].len + 1);
				free(g_pending[i].text);
				g_pending[i].text = p.text;
				g_pending[i].len = p.len + g_pending[i].len;
				p.text = NULL;
			}
		pthread_mutex_unlock(&u_lock);
		free(p.text);
		pthread_cond_signal(&u_cond);
	}
	return NULL;
}

static void log_line(ZObj *log, ZObj *line)
{
	ZField *f = zget(log, zstr("uploadUri"));
	ZObj *uri = f && f->type == ZF_STR ? f->v.s : NULL;
	const char *s = zstr_c(line);
	size_t n = strlen(s);
	pthread_t t;
	if (!uri || !*zstr_c(uri))
		return;
	pthread_mutex_lock(&u_lock);
	int at = -1;
	for (int i = 0; i < 4 && at < 0; i++)
		if (g_pending[i].uri == uri || !g_pending[i].uri)
			at = i;
	if (at >= 0) {
		Pending *p = &g_pending[at];
		p->uri = uri;
		p->text = realloc(p->text, p->len + n + 2);
		memcpy(p->text + p->len, s, n);
		p->len += n;
		p->text[p->len++] = '\n';
		p->text[p->len] = 0;
		if (!g_uploader && pthread_create(&t, NULL, uploader, NULL) == 0) {
			pthread_detach(t);
			g_uploader = 1;
		}
		pthread_cond_signal(&u_cond);
	}
	pthread_mutex_unlock(&u_lock);
}

__attribute__((constructor)) static void radio_hooks(void)
{
	zlog_upload_hook = log_line;
}
