/*
 * Stand-in for the device firmware (lib__Internal.so), not the real firmware.
 * Area: the download manager (NZDownloadManager_*, NZDownload_*): a queue of downloads, each
 * fetched over HTTP with libcurl into the file of its local URI, one at a time by one worker
 * thread, the highest priority first.
 *
 * A download is an object (kind ZK_OTHER) of managed type ZAP.MixMaster.ZMixMasterDownload for
 * the type "MixMaster" (its MediaObject field set by mixmaster.c), else ZAP.Download.ZDownload;
 * it stays in the queue (with a reference) until it is done, failed or cancelled. Its remote URI
 * is a svc://<realm>/<path> URI, sent to the registry's Service.Primary as http.c sends service
 * requests, or a URL. The file is written beside its place as "<file>.part" and renamed at the
 * end; a file larger than the free space of its folder, or a write that finds the device full,
 * fails with ENOSPC (-1028); an HTTP status from 400 on fails with HTTPERROR (-2005), a transfer
 * that fails in curl with CURL_BASE (-2500) - CURLcode.
 *
 * Every change posts a ZDownloadProgressEvent (fields transferred, total, status: the
 * DownloadState number, download) with zqueue_post: Added at the start, then Starting,
 * Connecting, Connected (the answer's first bytes), Running (at most every half second), and
 * Done, Fail or Cancelled; Paused and Resumed; PrioChanged. A paused download stops its transfer
 * and starts again from its beginning on resume. Order: the foreground class first, then the
 * higher PrioOrder (GetMaxPrio gives the highest of a class), then the higher priority, then
 * the earlier download. GetFgPrio / GetBgPrio give a priority of the foreground / background
 * class (the top bit marks the foreground).
 * The stand-in logs "download: <name> started", "download: <name> done <bytes>" and
 * "download: <name> failed <code>".
 */
#define _GNU_SOURCE
#include "zobj.h"

#include <ctype.h>
#include <curl/curl.h>
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/statvfs.h>
#include <unistd.h>

#define R_CANCELLED (-16)
#define R_ENOSPC (-1028)
#define NET_HTTPERROR (-2005)
#define NET_CURL_BASE (-2500)
#define FG_BIT 0x80000000u

/* ZDownload.DownloadState */
enum { S_INIT, S_STARTING, S_CONNECTING, S_CONNECTED, S_RUNNING, S_PAUSED, S_RESUMED,
	S_CANCELLED, S_ERR, S_FAIL, S_DONE, S_ADDED, S_REMOVED, S_PRIOCHANGED = 14 };

ZObj *NZRegistry_GetRegistry(void);
uint8_t NZObject_GetStringField(ZObj *o, ZObj *name, ZObj **out);
/* mixmaster.c */
void zmixmaster_downloads_changed(void);
void zmixmaster_download_done(ZObj *download);

typedef struct Dl {
	struct Dl *next;
	ZObj *obj;
	ZObj *name, *type, *remote, *local;     /* atoms */
	uint32_t prio, order;
	int64_t seq;
	int state, paused, cancel, active;
	int32_t transferred, total, error;
	int64_t last_event;
} Dl;

static pthread_mutex_t dl_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t dl_cond = PTHREAD_COND_INITIALIZER;
static Dl *g_queue;
static int64_t g_seq;
static int g_worker;
static ZObj *g_manager;

static void dl_free(ZObj *o)
{
	free(o->data);
	o->data = NULL;
}

static Dl *dl_of(void *o)
{
	ZObj *z = o;
	return zvalid(z) && z->free_fn == dl_free ? z->data : NULL;
}

/* posts the download's progress event in its state */
static void post(Dl *d, int state)
{
	ZObj *e = zevent_new("ZAP.Download.ZDownloadProgressEvent");
	pthread_mutex_lock(&dl_lock);
	if (state != S_PRIOCHANGED)
		d->state = state;
	zset_i32(e, "transferred", d->transferred);
	zset_i32(e, "total", d->total);
	pthread_mutex_unlock(&dl_lock);
	zset_i32(e, "status", state);
	zset_obj(e, "download", d->obj);
	zqueue_post(e);
}

/* takes the download out of the queue (its reference goes to the caller) */
static void unqueue(Dl *d)
{
	for (Dl **p = &g_queue; *p; p = &(*p)->next) {
		if (*p == d) {
			*p = d->next;
			d->next = NULL;
			return;
		}
	}
}

static int before(Dl *a, Dl *b)
{
	if ((a->prio & FG_BIT) != (b->prio & FG_BIT))
		return (a->prio & FG_BIT) != 0;
	if (a->order != b->order)
		return a->order > b->order;
	if (a->prio != b->prio)
		return a->prio > b->prio;
	return a->seq < b->seq;
}

/* ------------------------------------------------------------------------------------------ */
/* the transfer                                                                                 */

/* the URL of a remote URI (malloc'd): svc://<realm>/<path> on Service.Primary, NULL if unset */
static char *url_of(const char *uri)
{
	if (strncasecmp(uri, "svc://", 6) != 0)
		return strdup(uri);
	ZObj *reg = NZRegistry_GetRegistry(), *v = NULL;
	NZObject_GetStringField(reg, zstr("Service.Primary"), &v);
	zderef(reg);
	const char *base = zstr_c(v);
	while (isspace((unsigned char)*base))
		base++;
	size_t n = strlen(base);
	while (n && isspace((unsigned char)base[n - 1]))
		n--;
	if (!n)
		return NULL;
	char *url = NULL;
	if (asprintf(&url, "%s%.*s%s%s", strstr(base, "://") ? "" : "http://", (int)n, base,
		base[n - 1] == '/' ? "" : "/", uri + 6) < 0)
		return NULL;
	return url;
}

typedef struct Xfer { Dl *d; FILE *f; int full; int connected; } Xfer;

static size_t on_write(char *p, size_t size, size_t n, void *u)
{
	Xfer *x = u;
	if (!x->connected) {
		x->connected = 1;
		post(x->d, S_CONNECTED);
	}
	size_t w = fwrite(p, size, n, x->f);
	if (w != n) {
		x->full = errno == ENOSPC;
		return 0;
	}
	pthread_mutex_lock(&dl_lock);
	x->d->transferred += (int32_t)(size * n);
	pthread_mutex_unlock(&dl_lock);
	return w * size;
}

/* the transfer's progress: the total, a Running event now and then, a stop when asked */
static int on_progress(void *u, curl_off_t dt, curl_off_t dn, curl_off_t ut, curl_off_t un)
{
	Xfer *x = u;
	Dl *d = x->d;
	(void)dn;
	(void)ut;
	(void)un;
	pthread_mutex_lock(&dl_lock);
	int stop = d->paused || d->cancel;
	if (dt > 0)
		d->total = (int32_t)dt;
	int run = x->connected && znow_ms() - d->last_event >= 500;
	if (run)
		d->last_event = znow_ms();
	pthread_mutex_unlock(&dl_lock);
	if (run)
		post(d, S_RUNNING);
	return stop;
}

/* room for the answer in the file's folder */
static size_t on_header(char *p, size_t size, size_t n, void *u)
{
	Xfer *x = u;
	if (!strncasecmp(p, "Content-Length:", 15)) {
		long long len = atoll(p + 15);
		struct statvfs vfs;
		char *path = zuri_path(zstr_c(x->d->local)), *slash = path ? strrchr(path, '/') : NULL;
		if (slash)
			*slash = 0;
		if (path && statvfs(path, &vfs) == 0 && (long long)vfs.f_bavail * vfs.f_frsize < len) {
			x->full = 1;
			free(path);
			return 0;
		}
		free(path);
		pthread_mutex_lock(&dl_lock);
		x->d->total = (int32_t)len;
		pthread_mutex_unlock(&dl_lock);
	}
	return size * n;
}

/* fetches the download into its file: Z_OK, or the result code of the failure */
static int fetch(Dl *d)
{
	char *url = url_of(zstr_c(d->remote));
	char *path = zuri_path(zstr_c(d->local)), *part = NULL;
	int rc = Z_OK, fd;
	if (!url || !path || asprintf(&part, "%s.part", path) < 0) {
		free(url);
		free(path);
		return url ? Z_ENOENT : NET_CURL_BASE - CURLE_COULDNT_CONNECT;
	}
	/* zuri_open_fd makes the file's folders */
	fd = zuri_open_fd(zstr_c(d->local), 2);
	if (fd >= 0) {
		close(fd);
		unlink(path);
	}
	Xfer x = { d, fopen(part, "wb"), 0, 0 };
	if (!x.f) {
		rc = errno == ENOSPC ? R_ENOSPC : -1000 - errno;
	} else {
		CURL *c = curl_easy_init();
		long status = 0;
		curl_easy_setopt(c, CURLOPT_URL, url);
		curl_easy_setopt(c, CURLOPT_FOLLOWLOCATION, 1L);
		curl_easy_setopt(c, CURLOPT_NOSIGNAL, 1L);
		curl_easy_setopt(c, CURLOPT_CONNECTTIMEOUT, 30L);
		curl_easy_setopt(c, CURLOPT_LOW_SPEED_LIMIT, 1L);
		curl_easy_setopt(c, CURLOPT_LOW_SPEED_TIME, 60L);
		curl_easy_setopt(c, CURLOPT_WRITEFUNCTION, on_write);
		curl_easy_setopt(c, CURLOPT_WRITEDATA, &x);
		curl_easy_setopt(c, CURLOPT_HEADERFUNCTION, on_header);
		curl_easy_setopt(c, CURLOPT_HEADERDATA, &x);
		curl_easy_setopt(c, CURLOPT_XFERINFOFUNCTION, on_progress);
		curl_easy_setopt(c, CURLOPT_XFERINFODATA, &x);
		curl_easy_setopt(c, CURLOPT_NOPROGRESS, 0L);
		curl_easy_setopt(c, CURLOPT_FAILONERROR, 1L);
		CURLcode cc = curl_easy_perform(c);
		curl_easy_getinfo(c, CURLINFO_RESPONSE_CODE, &status);
		curl_easy_cleanup(c);
		if (fclose(x.f) != 0 && errno == ENOSPC)
			x.full = 1;
		if (x.full)
			rc = R_ENOSPC;
		else if (cc == CURLE_ABORTED_BY_CALLBACK)
			rc = R_CANCELLED;
		else if (cc == CURLE_HTTP_RETURNED_ERROR || status >= 400)
			rc = NET_HTTPERROR;
		else if (cc != CURLE_OK)
			rc = NET_CURL_BASE - (int)cc;
		if (rc == Z_OK && rename(part, path) != 0)
			rc = -1000 - errno;
		if (rc != Z_OK)
			unlink(part);
		if (rc == Z_OK && !x.connected)
			post(d, S_CONNECTED);
	}
	free(url);
	free(path);
	free(part);
	return rc;
}

static void *worker(void *arg)
{
	(void)arg;
	for (;;) {
		pthread_mutex_lock(&dl_lock);
		Dl *d = NULL;
		while (!d) {
			for (Dl *q = g_queue; q; q = q->next)
				if (!q->paused && (!d || before(q, d)))
					d = q;
			if (!d)
				pthread_cond_wait(&dl_cond, &dl_lock);
		}
		d->active = 1;
		d->transferred = 0;
		zref(d->obj);
		pthread_mutex_unlock(&dl_lock);
		zlog("download: %s started", zstr_c(d->name));
		post(d, S_STARTING);
		post(d, S_CONNECTING);
		int rc = fetch(d);
		pthread_mutex_lock(&dl_lock);
		d->active = 0;
		int paused = d->paused && !d->cancel, cancel = d->cancel;
		if (!paused)
			unqueue(d);
		d->error = rc;
		pthread_mutex_unlock(&dl_lock);
		if (rc == Z_OK) {
			zlog("download: %s done %d", zstr_c(d->name), d->transferred);
			zmixmaster_download_done(d->obj);
			post(d, S_DONE);
		} else if (cancel) {
			zlog("download: %s cancelled", zstr_c(d->name));
			post(d, S_CANCELLED);
		} else if (paused) {
			zlog("download: %s paused", zstr_c(d->name));
			post(d, S_PAUSED);
		} else {
			zlog("download: %s failed %d", zstr_c(d->name), rc);
			post(d, S_FAIL);
		}
		if (!paused)
			zderef(d->obj);         /* the queue's reference */
		zderef(d->obj);
		zmixmaster_downloads_changed();
	}
	return NULL;
}

/* ------------------------------------------------------------------------------------------ */
/* NZDownloadManager_*                                                                          */

void *NZDownloadManager_Instance(void)
{
	pthread_mutex_lock(&dl_lock);
	if (!g_manager)
		g_manager = zobj_new(ZK_OTHER, "ZAP.Download.ZDownloadManager", NULL, NULL);
	ZObj *m = zref(g_manager);
	pthread_mutex_unlock(&dl_lock);
	return m;
}

void *NZDownloadManager_StartDownload(void *mgr, void *name, void *type, void *remote,
	void *local, uint32_t prio)
{
	(void)mgr;
	if (!name || !remote || !local)
		return NULL;
	Dl *d = calloc(1, sizeof *d);
	int mix = type && !strcmp(zstr_c(type), "MixMaster");
	d->obj = zobj_new(ZK_OTHER, mix ? "ZAP.MixMaster.ZMixMasterDownload" :
		"ZAP.Download.ZDownload", d, dl_free);
	d->name = name;
	d->type = type ? type : zstr("");
	d->remote = remote;
	d->local = local;
	d->prio = prio;
	zset_str(d->obj, "name", name);
	zset_str(d->obj, "label", name);
	pthread_mutex_lock(&dl_lock);
	d->seq = ++g_seq;
	Dl **p = &g_queue;
	while (*p)
		p = &(*p)->next;
	*p = d;                                 /* the queue's reference */
	if (!g_worker) {
		pthread_t t;
		curl_global_init(CURL_GLOBAL_DEFAULT);
		g_worker = pthread_create(&t, NULL, worker, NULL) == 0;
		if (g_worker)
			pthread_detach(t);
	}
	pthread_mutex_unlock(&dl_lock);
	zlog("download: %s queued (%s)", zstr_c(name), zstr_c(remote));
	post(d, S_ADDED);
	pthread_mutex_lock(&dl_lock);
	pthread_cond_signal(&dl_cond);
	pthread_mutex_unlock(&dl_lock);
	zmixmaster_downloads_changed();
	return zref(d->obj);
}

/* the queue's downloads (+1 each), those of a type if given */
static int tasks(ZObj *type, ZObj ***out)
{
	int n = 0;
	*out = NULL;
	pthread_mutex_lock(&dl_lock);
	for (Dl *d = g_queue; d; d = d->next) {
		if (type && d->type != type)
			continue;
		*out = realloc(*out, (size_t)(n + 1) * sizeof **out);
		(*out)[n++] = zref(d->obj);
	}
	pthread_mutex_unlock(&dl_lock);
	return n;
}

void *NZDownloadManager_GetEnumerator(void *mgr)
{
	ZObj **items;
	(void)mgr;
	int n = tasks(NULL, &items);
	ZObj *e = zenum_new("ZAP.Download.ZDownload", items, n);
	free(items);
	return e;
}

void *NZDownloadManager_GetTasksByType(void *mgr, void *type)
{
	ZObj **items;
	(void)mgr;
	int n = tasks(type ? type : zstr(""), &items);
	ZObj *l = zlist_new("ZAP.Core.ZList");
	for (int i = 0; i < n; i++) {
		zlist_add(l, items[i]);
		zderef(items[i]);
	}
	free(items);
	return l;
}

int32_t NZDownloadManager_GetNumTasksByType(void *mgr, void *type)
{
	ZObj **items;
	(void)mgr;
	int n = tasks(type ? type : zstr(""), &items);
	for (int i = 0; i < n; i++)
		zderef(items[i]);
	free(items);
	return n;
}

uint32_t NZDownloadManager_GetMaxPrio(void *mgr, uint8_t fg)
{
	uint32_t max = 0;
	(void)mgr;
	pthread_mutex_lock(&dl_lock);
	for (Dl *d = g_queue; d; d = d->next)
		if (!(d->prio & FG_BIT) == !fg && d->order > max)
			max = d->order;
	pthread_mutex_unlock(&dl_lock);
	return max;
}

int32_t NZDownloadManager_HasFgTasks(void *mgr)
{
	int fg = 0;
	(void)mgr;
	pthread_mutex_lock(&dl_lock);
	for (Dl *d = g_queue; d; d = d->next)
		fg |= (d->prio & FG_BIT) != 0;
	pthread_mutex_unlock(&dl_lock);
	return fg;
}

/* applies an action to every download of the queue */
static int32_t all(int32_t (*action)(void *))
{
	ZObj **items;
	int n = tasks(NULL, &items);
	for (int i = 0; i < n; i++) {
		action(items[i]);
		zderef(items[i]);
	}
	free(items);
	return Z_OK;
}

int32_t NZDownload_Pause(void *download);
int32_t NZDownload_Resume(void *download);
int32_t NZDownload_Cancel(void *download);

int32_t NZDownloadManager_PauseAll(void *mgr)
{
	(void)mgr;
	return all(NZDownload_Pause);
}

int32_t NZDownloadManager_ResumeAll(void *mgr)
{
	(void)mgr;
	return all(NZDownload_Resume);
}

int32_t NZDownloadManager_CancelAll(void *mgr)
{
	(void)mgr;
	return all(NZDownload_Cancel);
}

/* ------------------------------------------------------------------------------------------ */
/* NZDownload_*                                                                                 */

int32_t NZDownload_Pause(void *download)
{
	Dl *d = dl_of(download);
	if (!d)
		return Z_FAIL;
	pthread_mutex_lock(&dl_lock);
	int was = d->paused, active = d->active;
	d->paused = 1;
	pthread_mutex_unlock(&dl_lock);
	if (!was && !active)
		post(d, S_PAUSED);              /* a running one posts it when its transfer stops */
	return Z_OK;
}

int32_t NZDownload_Resume(void *download)
{
	Dl *d = dl_of(download);
	if (!d)
		return Z_FAIL;
	pthread_mutex_lock(&dl_lock);
	int was = d->paused;
	d->paused = 0;
	pthread_cond_signal(&dl_cond);
	pthread_mutex_unlock(&dl_lock);
	if (was)
		post(d, S_RESUMED);
	return Z_OK;
}

int32_t NZDownload_Cancel(void *download)
{
	Dl *d = dl_of(download);
	if (!d)
		return Z_FAIL;
	pthread_mutex_lock(&dl_lock);
	int queued = 0;
	for (Dl *q = g_queue; q; q = q->next)
		queued |= q == d;
	d->cancel = 1;
	int active = d->active;
	if (queued && !active)
		unqueue(d);
	pthread_mutex_unlock(&dl_lock);
	if (queued && !active) {
		zlog("download: %s cancelled", zstr_c(d->name));
		post(d, S_CANCELLED);
		zderef(d->obj);                 /* the queue's reference */
		zmixmaster_downloads_changed();
	}
	return Z_OK;
}

void *NZDownload_GetName(void *download)
{
	Dl *d = dl_of(download);
	return d ? d->name : NULL;
}

void *NZDownload_GetType(void *download)
{
	Dl *d = dl_of(download);
	return d ? d->type : NULL;
}

void *NZDownload_GetRemoteURI(void *download)
{
	Dl *d = dl_of(download);
	return d ? d->remote : NULL;
}

void *NZDownload_GetLocalURI(void *download)
{
	Dl *d = dl_of(download);
	return d ? d->local : NULL;
}

static int32_t get(void *download, size_t offset)
{
	Dl *d = dl_of(download);
	int32_t v = 0;
	if (!d)
		return 0;
	pthread_mutex_lock(&dl_lock);
	v = *(int32_t *)((char *)d + offset);
	pthread_mutex_unlock(&dl_lock);
	return v;
}

int32_t NZDownload_GetTransferred(void *download)
{
	return get(download, offsetof(Dl, transferred));
}

int32_t NZDownload_GetTotal(void *download)
{
	return get(download, offsetof(Dl, total));
}

int32_t NZDownload_GetError(void *download)
{
	return get(download, offsetof(Dl, error));
}

int32_t NZDownload_GetServiceError(void *download)
{
	(void)download;
	return 0;
}

uint32_t NZDownload_GetPrio(void *download)
{
	return (uint32_t)get(download, offsetof(Dl, prio));
}

uint8_t NZDownload_GetPrioClass(void *download)
{
	return (NZDownload_GetPrio(download) & FG_BIT) != 0;
}

uint32_t NZDownload_GetPrioOrder(void *download)
{
	return (uint32_t)get(download, offsetof(Dl, order));
}

static void set_prio(void *download, int what, uint32_t v)
{
	Dl *d = dl_of(download);
	if (!d)
		return;
	pthread_mutex_lock(&dl_lock);
	if (what == 0)
		d->prio = v;
	else if (what == 1)
		d->prio = v ? d->prio | FG_BIT : d->prio & ~FG_BIT;
	else
		d->order = v;
	pthread_mutex_unlock(&dl_lock);
	post(d, S_PRIOCHANGED);
	zmixmaster_downloads_changed();
}

void NZDownload_SetPrio(void *download, uint32_t value)
{
	set_prio(download, 0, value);
}

void NZDownload_SetPrioClass(void *download, uint8_t fg)
{
	set_prio(download, 1, fg);
}

void NZDownload_SetPrioOrder(void *download, uint32_t order)
{
	set_prio(download, 2, order);
}

uint32_t NZDownload_GetFgPrio(uint32_t value)
{
	return value | FG_BIT;
}

uint32_t NZDownload_GetBgPrio(uint32_t value)
{
	return value & ~FG_BIT;
}

int32_t NZDownload_IsPaused(void *download)
{
	Dl *d = dl_of(download);
	return d ? get(download, offsetof(Dl, paused)) : 0;
}

int32_t NZDownload_IsRunning(void *download)
{
	Dl *d = dl_of(download);
	return d ? get(download, offsetof(Dl, active)) : 0;
}

int32_t NZDownload_IsCancelled(void *download)
{
	Dl *d = dl_of(download);
	return d ? get(download, offsetof(Dl, cancel)) : 0;
}

/* Running events are posted anyway (at most every half second) */
void NZDownload_SetSendRunEvents(void *download)
{
	(void)download;
}
