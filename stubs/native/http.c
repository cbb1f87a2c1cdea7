/*
 * Stand-in for the device firmware (lib__Internal.so), not the real firmware.
 * Area: HTTP and service requests — NZHTTPRequest_*, NZHTTPResponse_*, NZHTTPSession_*,
 * NZCookieJar_*, NZServiceRequest_*, NZServiceResponse_* and NZResponseEvent_*. The requests are
 * real HTTP, done with libcurl.
 *
 * Requests (ZHTTPRequest, ZServiceRequest) are plain objects; every send builds its own curl
 * handle from the request's settings at that moment. SendSync runs the transfer on the calling
 * thread and gives the response (+1); SendAsync runs it on a worker thread, which holds its own
 * reference to the request, and posts the response with zqueue_post as an event without a
 * context, so ZEventDistributor hands it to the contexts that requested ZHTTPResponse. Responses
 * are events of managed type ZAP.Network.ZHTTPResponse, or ZAP.Service.ZServiceResponse for a
 * service request, with the field "time"; they keep the status, the headers of the last response
 * of a redirect chain and the body in memory, until NZHTTPResponse_Close.
 *
 * Service requests: "svc://<realm>/<path>" goes to "<Service.Primary><realm>/<path>", where the
 * registry key Service.Primary holds a base URL such as "http://127.0.0.1:8020/" (an empty realm
 * is "Yahoo"). With no Service.Primary the send fails with SERVICENOTREACHABLE. The service's
 * own error comes from the response header X-ZSI-Result (a number, decimal or 0x hex; negative
 * decimals are taken as their 32-bit pattern); a 4xx/5xx without that header counts as
 * UnspecifiedError (0xBEAD0001).
 *
 * Result codes (ZResultCode, ZNetworkResultCode, ZServiceResultCode):
 *   - a transfer that fails in curl: CURL_BASE (-2500) - CURLcode, e.g. COULDNT_CONNECT -2507,
 *     COULDNT_RESOLVE_HOST -2506, OPERATION_TIMEDOUT -2528, GOT_NOTHING -2552; a cancelled one
 *     CANCELLED (-16). SendSync returns it (and no response); an async send posts a response
 *     whose Error is that code and whose HTTPResult is 0 (a cancelled async send posts nothing).
 *   - an answer that arrived: SendSync returns OK. The response's Error is OK for a status below
 *     400, HTTPERROR (-2005) from 400 on, SERVICEERROR (-3004) for a service response with a
 *     service error.
 * Timeouts are seconds: the connect timeout bounds connecting, the transfer timeout bounds a
 * stall (no byte received for that long). Redirects are followed unless turned off. Cookies are
 * kept in memory, shared by all requests (NZCookieJar_DeleteAll drops them). The retry interval,
 * network check, session cache, interface and session pooling are recorded only: there is no
 * device network to check or pick here. A service answer whose error needs the user posts its
 * event and may send the request again (service_ask, at the end): sign-in needed or refused
 * (unless the auth prompt is turned off), partner service unavailable, too many devices, version
 * not supported.
 *
 * NZResponseEvent_Complete / _WaitComplete work on any event object: the first completion wins
 * and is kept in the fields "response.done" / "response.result"; WaitComplete blocks until then.
 * A service login (svc://Auth/Login) that succeeds records its time in the registry's
 * Service.connect.last, as the device's service manager does; the account's capabilities that a
 * service's GetInfo answers (svc://<realm>/<app>/GetInfo: <Capabilities><Name>n</Name>...) are
 * kept as Service.Capabilities.<app>.<Name>, which MixMaster reads.
 */
#define _GNU_SOURCE
#include "zobj.h"

#include <ctype.h>
#include <curl/curl.h>
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <strings.h>

#define R_OUTOFMEMORY (-3)
#define R_INVALIDARG (-4)
#define R_NOTINITIALIZED (-5)
#define R_CANCELLED (-16)
#define R_EBUSY (-1016)
#define NET_HTTPERROR (-2005)
#define NET_CURL_BASE (-2500)
#define SVC_SERVICEERROR (-3004)
#define SVC_SERVICENOTREACHABLE (-3007)
#define SVC_UNSPECIFIEDERROR 0xBEAD0001u
/* the service errors that ask the user (ErrorCode of ZAP.Service) */
#define SVC_PARTNERSERVICEERROR 0xBEAD0E01u
#define SVC_PARTNERMAXDEVICES 0xBEAD0E0Au
#define SVC_LOGINREQUIRED 0xBEAD1101u
#define SVC_LOGINFAILED 0xBEAD1104u
#define SVC_VERSIONNOTSUPPORTED 0xBEAD1114u
#define SVC_PROMPT_SECONDS 600

#define HTTP_RESPONSE_TYPE "ZAP.Network.ZHTTPResponse"
#define SERVICE_RESPONSE_TYPE "ZAP.Service.ZServiceResponse"
#define DEFAULT_REALM "Yahoo"
#define DEFAULT_CONNECT_TIMEOUT 30
#define DEFAULT_TRANSFER_TIMEOUT 60

/* the registry (store.c, core.c) */
ZObj *NZRegistry_GetRegistry(void);
int NZObject_SetTimeField(ZObj *o, ZObj *name, uint32_t v);
int NZRegistry_SetLongField(ZObj *o, ZObj *field, int32_t value, int lazy);
ZObj *NZXMLNode_GetName(ZObj *node);
ZObj *NZXMLNode_Child(ZObj *node);
ZObj *NZXMLNode_Next(ZObj *node);
ZObj *NZXMLNode_GetValue(ZObj *node);
uint8_t NZObject_GetStringField(ZObj *o, ZObj *name, ZObj **out);

/* ------------------------------------------------------------------------------------------ */
/* small helpers                                                                               */

typedef struct Buf { char *p; size_t n, cap; } Buf;

static int buf_add(Buf *b, const void *s, size_t n)
{
	if (b->n + n + 1 > b->cap) {
		size_t cap = b->cap ? b->cap : 1024;
		while (cap < b->n + n + 1)
			cap *= 2;
		char *p = realloc(b->p, cap);
		if (!p)
			return 0;
		b->p = p;
		b->cap = cap;
	}
	memcpy(b->p + b->n, s, n);
	b->n += n;
	b->p[b->n] = 0;
	return 1;
}

typedef struct Header { char *name, *value; } Header;
typedef struct Headers { Header *h; int n, cap; } Headers;

static Header *headers_find(Headers *hs, const char *name)
{
	for (int i = 0; i < hs->n; i++)
		if (strcasecmp(hs->h[i].name, name) == 0)
			return &hs->h[i];
	return NULL;
}

static void headers_add(Headers *hs, const char *name, size_t nlen, const char *value, size_t vlen)
{
	if (hs->n == hs->cap) {
		int cap = hs->cap ? hs->cap * 2 : 8;
		Header *h = realloc(hs->h, cap * sizeof *h);
		if (!h)
			return;
		hs->h = h;
		hs->cap = cap;
	}
	char *n = strndup(name, nlen), *v = strndup(value, vlen);
	if (!n || !v) {
		free(n);
		free(v);
		return;
	}
	hs->h[hs->n].name = n;
	hs->h[hs->n].value = v;
	hs->n++;
}

static void headers_remove(Headers *hs, const char *name)
{
	Header *h = headers_find(hs, name);
	if (!h)
		return;
	free(h->name);
	free(h->value);
	*h = hs->h[--hs->n];
}

static void headers_clear(Headers *hs)
{
	for (int i = 0; i < hs->n; i++) {
		free(hs->h[i].name);
		free(hs->h[i].value);
	}
	free(hs->h);
	memset(hs, 0, sizeof *hs);
}

static char *strdup0(const char *s)
{
	return s ? strdup(s) : NULL;
}

/* ------------------------------------------------------------------------------------------ */
/* libcurl set-up: one share for cookies and DNS                                               */

static pthread_once_t http_once = PTHREAD_ONCE_INIT;
static CURLSH *http_share;
static pthread_mutex_t http_share_mu[CURL_LOCK_DATA_LAST];
static int http_pooling = 1;        /* NZHTTPSession_EnableSessionPooling, recorded only */
static uint32_t http_next_id;       /* request ids, atomic */

static void share_lock(CURL *h, curl_lock_data data, curl_lock_access access, void *u)
{
	(void)h;
	(void)access;
	(void)u;
	pthread_mutex_lock(&http_share_mu[data]);
}

static void share_unlock(CURL *h, curl_lock_data data, void *u)
{
	(void)h;
	(void)u;
	pthread_mutex_unlock(&http_share_mu[data]);
}

static void http_init(void)
{
	curl_global_init(CURL_GLOBAL_DEFAULT);
	for (int i = 0; i < CURL_LOCK_DATA_LAST; i++)
		pthread_mutex_init(&http_share_mu[i], NULL);
	http_share = curl_share_init();
	if (!http_share)
		return;
	curl_share_setopt(http_share, CURLSHOPT_LOCKFUNC, share_lock);
	curl_share_setopt(http_share, CURLSHOPT_UNLOCKFUNC, share_unlock);
	curl_share_setopt(http_share, CURLSHOPT_SHARE, CURL_LOCK_DATA_COOKIE);
	curl_share_setopt(http_share, CURLSHOPT_SHARE, CURL_LOCK_DATA_DNS);
}

/* ------------------------------------------------------------------------------------------ */
/* svc:// URIs                                                                                 */

/* the registry's Service.Primary as a base URL ending in '/' (malloc'd), or NULL if unset */
static char *service_base(void)
{
	ZObj *reg = NZRegistry_GetRegistry();
	ZObj *v = NULL;
	NZObject_GetStringField(reg, zstr("Service.Primary"), &v);
	zderef(reg);
	const char *s = zstr_c(v);
	while (isspace((unsigned char)*s))
		s++;
	size_t n = strlen(s);
	while (n && isspace((unsigned char)s[n - 1]))
		n--;
	if (!n)
		return NULL;
	Buf b = {0};
	if (!strstr(s, "://"))
		buf_add(&b, "http://", 7);
	buf_add(&b, s, n);
	if (s[n - 1] != '/')
		buf_add(&b, "/", 1);
	return b.p;
}

/* the URL a URI is sent to (malloc'd): svc://<realm>/<path> becomes <base><realm>/<path>; any
 * other URI is sent as it is. NULL with *rc set when no service is configured. */
static char *resolve_uri(const char *uri, int *rc)
{
	*rc = Z_OK;
	if (strncasecmp(uri, "svc://", 6) != 0)
		return strdup(uri);
	const char *realm = uri + 6;
	size_t rlen = strcspn(realm, "/?#");
	const char *path = realm + rlen;
	if (*path == '/')
		path++;
	char *base = service_base();
	if (!base) {
		zlog("http: %s: no service configured (registry Service.Primary)", uri);
		*rc = SVC_SERVICENOTREACHABLE;
		return NULL;
	}
	Buf b = {0};
	buf_add(&b, base, strlen(base));
	if (rlen)
		buf_add(&b, realm, rlen);
	else
		buf_add(&b, DEFAULT_REALM, strlen(DEFAULT_REALM));
	buf_add(&b, "/", 1);
	buf_add(&b, path, strlen(path));
	free(base);
	if (!b.p)
		*rc = R_OUTOFMEMORY;
	return b.p;
}

/* the realm of a svc:// URI (malloc'd), NULL for another URI */
static char *uri_realm(const char *uri)
{
	if (strncasecmp(uri, "svc://", 6) != 0)
		return NULL;
	size_t n = strcspn(uri + 6, "/?#");
	return n ? strndup(uri + 6, n) : strdup(DEFAULT_REALM);
}

/* the user's sign-in of one realm, the last one given at a service's prompt */
static pthread_mutex_t login_mu = PTHREAD_MUTEX_INITIALIZER;
static char *login_realm, *login_user, *login_password;

/* sends the saved sign-in of the realm (HTTP Basic), if any */
static void login_apply(CURL *c, const char *realm)
{
	pthread_mutex_lock(&login_mu);
	if (c && login_realm && strcmp(login_realm, realm) == 0) {
		curl_easy_setopt(c, CURLOPT_HTTPAUTH, (long)CURLAUTH_BASIC);
		curl_easy_setopt(c, CURLOPT_USERNAME, login_user);
		curl_easy_setopt(c, CURLOPT_PASSWORD, login_password);
	}
	pthread_mutex_unlock(&login_mu);
}

/* ------------------------------------------------------------------------------------------ */
/* requests                                                                                    */

typedef struct HttpReq {
	pthread_mutex_t mu;
	int service;                /* made by NZServiceRequest_Create */
	uint32_t id;
	char *method, *uri;
	Headers headers;
	int has_post;
	char *post;
	size_t post_len;
	char *post_type;
	int has_range;
	uint32_t range_start, range_end;
	int connect_timeout, transfer_timeout, retry_interval;
	int follow, wait, ignore_check, cache_session, allow_auth, force;
	char *intf;
	char *effective;            /* the URL the last transfer ended at */
	int busy;                   /* a transfer runs */
	int cancel;                 /* atomic; set by Cancel / Close while busy */
	int closed;
} HttpReq;

static void req_free(ZObj *o)
{
	HttpReq *r = o->data;
	if (!r)
		return;
	free(r->method);
	free(r->uri);
	headers_clear(&r->headers);
	free(r->post);
	free(r->post_type);
	free(r->intf);
	free(r->effective);
	pthread_mutex_destroy(&r->mu);
	free(r);
	o->data = NULL;
}

static HttpReq *req_of(ZObj *o)
{
	return (zvalid(o) && o->free_fn == req_free) ? o->data : NULL;
}

static ZObj *req_new(ZObj *method, ZObj *uri, int service)
{
	HttpReq *r = calloc(1, sizeof *r);
	if (!r)
		return NULL;
	pthread_mutex_init(&r->mu, NULL);
	r->service = service;
	r->id = __atomic_add_fetch(&http_next_id, 1, __ATOMIC_SEQ_CST);
	r->method = strdup(method ? zstr_c(method) : "GET");
	r->uri = uri ? strdup(zstr_c(uri)) : NULL;
	r->follow = 1;
	r->wait = 1;
	r->allow_auth = 1;
	r->connect_timeout = DEFAULT_CONNECT_TIMEOUT;
	r->transfer_timeout = DEFAULT_TRANSFER_TIMEOUT;
	return zobj_new(ZK_OTHER, service ? "ZAP.Service.ZServiceRequest" : "ZAP.Network.ZHTTPRequest",
		r, req_free);
}

ZObj *NZHTTPRequest_Create(ZObj *method, ZObj *uri)
{
	return req_new(method, uri, 0);
}

ZObj *NZServiceRequest_Create(ZObj *method, ZObj *uri)
{
	return req_new(method, uri, 1);
}

uint32_t NZHTTPRequest_GetRequestID(ZObj *o)
{
	HttpReq *r = req_of(o);
	return r ? r->id : 0;
}

uint32_t NZHTTPRequest_GetEffectiveUri(ZObj *o, ZObj **out)
{
	if (out)
		*out = NULL;
	HttpReq *r = req_of(o);
	if (!r || !out)
		return (uint32_t)R_INVALIDARG;
	pthread_mutex_lock(&r->mu);
	if (r->effective) {
		*out = zstr(r->effective);
	} else if (r->uri) {
		int rc;
		char *url = resolve_uri(r->uri, &rc);
		*out = zstr(url ? url : r->uri);
		free(url);
	}
	pthread_mutex_unlock(&r->mu);
	return *out ? Z_OK : (uint32_t)Z_ENOENT;
}

/* a NULL value removes the header */
void NZHTTPRequest_SetHeader(ZObj *o, ZObj *name, ZObj *value)
{
	HttpReq *r = req_of(o);
	if (!r || !name || !*zstr_c(name))
		return;
	const char *n = zstr_c(name);
	pthread_mutex_lock(&r->mu);
	headers_remove(&r->headers, n);
	if (value)
		headers_add(&r->headers, n, strlen(n), zstr_c(value), strlen(zstr_c(value)));
	pthread_mutex_unlock(&r->mu);
}

/* bytes start..end as HTTP counts them (end inclusive); an end of 0, ~0 or below start leaves
 * the range open ("start-") */
void NZHTTPRequest_SetByteRange(ZObj *o, uint32_t start, uint32_t end)
{
	HttpReq *r = req_of(o);
	if (!r)
		return;
	pthread_mutex_lock(&r->mu);
	r->has_range = 1;
	r->range_start = start;
	r->range_end = end;
	pthread_mutex_unlock(&r->mu);
}

static void req_set_int(ZObj *o, size_t offset, int32_t v)
{
	HttpReq *r = req_of(o);
	if (!r)
		return;
	pthread_mutex_lock(&r->mu);
	*(int *)((char *)r + offset) = v;
	pthread_mutex_unlock(&r->mu);
}

void NZHTTPRequest_SetRetryInterval(ZObj *o, int32_t seconds)
{
	req_set_int(o, offsetof(HttpReq, retry_interval), seconds);
}

void NZHTTPRequest_SetConnectTimeout(ZObj *o, int32_t seconds)
{
	req_set_int(o, offsetof(HttpReq, connect_timeout), seconds);
}

void NZHTTPRequest_SetTransferTimeout(ZObj *o, int32_t seconds)
{
	req_set_int(o, offsetof(HttpReq, transfer_timeout), seconds);
}

void NZHTTPRequest_SetFollowRedirects(ZObj *o, int32_t follow)
{
	req_set_int(o, offsetof(HttpReq, follow), follow);
}

void NZHTTPRequest_IgnoreNetworkCheck(ZObj *o, int32_t ignore)
{
	req_set_int(o, offsetof(HttpReq, ignore_check), ignore);
}

void NZHTTPRequest_SetCacheSession(ZObj *o, int32_t cache)
{
	req_set_int(o, offsetof(HttpReq, cache_session), cache);
}

/* SendSync always returns once the transfer is over; the flag is kept as given */
void NZHTTPRequest_WaitUntilComplete(ZObj *o, int32_t wait)
{
	req_set_int(o, offsetof(HttpReq, wait), wait);
}

void NZServiceRequest_SetAllowAuthPrompt(ZObj *o, int32_t allow)
{
	req_set_int(o, offsetof(HttpReq, allow_auth), allow);
}

void NZServiceRequest_SetForce(ZObj *o, int32_t force)
{
	req_set_int(o, offsetof(HttpReq, force), force);
}

void NZHTTPRequest_SetInterface(ZObj *o, ZObj *intf)
{
	HttpReq *r = req_of(o);
	if (!r)
		return;
	pthread_mutex_lock(&r->mu);
	free(r->intf);
	r->intf = intf ? strdup(zstr_c(intf)) : NULL;
	pthread_mutex_unlock(&r->mu);
}

/* the body (taken over) and its content type */
static void req_set_post(HttpReq *r, char *body, size_t len, ZObj *ctype)
{
	pthread_mutex_lock(&r->mu);
	free(r->post);
	free(r->post_type);
	r->has_post = 1;
	r->post = body;
	r->post_len = len;
	r->post_type = ctype && *zstr_c(ctype) ? strdup(zstr_c(ctype)) : NULL;
	pthread_mutex_unlock(&r->mu);
}

void NZHTTPRequest_SetPostString(ZObj *o, ZObj *str, ZObj *ctype)
{
	HttpReq *r = req_of(o);
	if (!r)
		return;
	ZStr *s = str ? zstr_data(str) : NULL;
	size_t len = s ? s->bytes : 0;
	char *body = malloc(len + 1);
	if (!body)
		return;
	if (len)
		memcpy(body, s->utf8, len);
	body[len] = 0;
	req_set_post(r, body, len, ctype);
}

/* reads the body now: clen bytes from the stream's position (to its end if clen < 0) */
void NZHTTPRequest_SetPostStream(ZObj *o, ZObj *stream, int32_t clen, ZObj *ctype)
{
	HttpReq *r = req_of(o);
	if (!r)
		return;
	Buf b = {0};
	buf_add(&b, "", 0);
	char chunk[16384];
	while (stream && (clen < 0 || b.n < (size_t)clen)) {
		int want = sizeof chunk;
		if (clen >= 0 && (size_t)clen - b.n < (size_t)want)
			want = (int)((size_t)clen - b.n);
		int got = zstream_read(stream, chunk, want);
		if (got <= 0) {
			if (got < 0)
				zlog("http: post stream read failed (%d)", got);
			break;
		}
		if (!buf_add(&b, chunk, (size_t)got))
			break;
	}
	if (clen >= 0 && b.n < (size_t)clen)
		zlog("http: post stream gave %zu of %d bytes", b.n, clen);
	req_set_post(r, b.p, b.n, ctype);
}

/* ------------------------------------------------------------------------------------------ */
/* transfers                                                                                   */

typedef struct Transfer {
	ZObj *req_obj;              /* our own reference */
	HttpReq *req;
	int service;
	uint32_t id;
	char *method, *url;
	int rc;                     /* a failure found before sending (no curl handle then) */
	CURL *curl;
	struct curl_slist *hdrs;
	Headers resp_headers;
	Buf body;
	char errbuf[CURL_ERROR_SIZE];
} Transfer;

static size_t on_body(char *p, size_t size, size_t n, void *u)
{
	Transfer *t = u;
	return buf_add(&t->body, p, size * n) ? size * n : 0;
}

/* keeps the headers of the last response of a redirect chain */
static size_t on_header(char *p, size_t size, size_t n, void *u)
{
	Transfer *t = u;
	size_t len = size * n;
	if (len >= 5 && strncmp(p, "HTTP/", 5) == 0) {
		headers_clear(&t->resp_headers);
		return len;
	}
	const char *colon = memchr(p, ':', len);
	if (!colon || colon == p || *p == ' ' || *p == '\t')
		return len;
	const char *v = colon + 1, *end = p + len;
	while (v < end && (*v == ' ' || *v == '\t'))
		v++;
	while (end > v && (end[-1] == '\r' || end[-1] == '\n' || end[-1] == ' ' || end[-1] == '\t'))
		end--;
	headers_add(&t->resp_headers, p, (size_t)(colon - p), v, (size_t)(end - v));
	return len;
}

static int on_progress(void *u, curl_off_t dt, curl_off_t dn, curl_off_t ut, curl_off_t un)
{
	(void)dt;
	(void)dn;
	(void)ut;
	(void)un;
	Transfer *t = u;
	return __atomic_load_n(&t->req->cancel, __ATOMIC_SEQ_CST) ? 1 : 0;
}

static void transfer_free(Transfer *t)
{
	if (t->curl)
		curl_easy_cleanup(t->curl);
	curl_slist_free_all(t->hdrs);
	headers_clear(&t->resp_headers);
	free(t->body.p);
	free(t->method);
	free(t->url);
	free(t);
}

/* builds the curl handle from the request's settings (r->mu held) */
static void transfer_setup(Transfer *t, HttpReq *r)
{
	CURL *c = t->curl = curl_easy_init();
	if (!c) {
		t->rc = R_OUTOFMEMORY;
		return;
	}
	curl_easy_setopt(c, CURLOPT_URL, t->url);
	curl_easy_setopt(c, CURLOPT_NOSIGNAL, 1L);
	if (http_share)
		curl_easy_setopt(c, CURLOPT_SHARE, http_share);
	curl_easy_setopt(c, CURLOPT_COOKIEFILE, "");
	curl_easy_setopt(c, CURLOPT_ERRORBUFFER, t->errbuf);
	curl_easy_setopt(c, CURLOPT_FOLLOWLOCATION, r->follow ? 1L : 0L);
	curl_easy_setopt(c, CURLOPT_MAXREDIRS, 10L);
	if (r->connect_timeout > 0)
		curl_easy_setopt(c, CURLOPT_CONNECTTIMEOUT, (long)r->connect_timeout);
	if (r->transfer_timeout > 0) {
		curl_easy_setopt(c, CURLOPT_LOW_SPEED_LIMIT, 1L);
		curl_easy_setopt(c, CURLOPT_LOW_SPEED_TIME, (long)r->transfer_timeout);
	}
	if (r->has_range) {
		char range[32];
		if (r->range_end == 0 || r->range_end == 0xFFFFFFFFu || r->range_end < r->range_start)
			snprintf(range, sizeof range, "%u-", r->range_start);
		else
			snprintf(range, sizeof range, "%u-%u", r->range_start, r->range_end);
		curl_easy_setopt(c, CURLOPT_RANGE, range);
	}

	const char *m = t->method;
	if (r->has_post || strcasecmp(m, "POST") == 0) {
		curl_easy_setopt(c, CURLOPT_POST, 1L);
		curl_easy_setopt(c, CURLOPT_POSTFIELDSIZE_LARGE, (curl_off_t)(r->has_post ? r->post_len : 0));
		curl_easy_setopt(c, CURLOPT_COPYPOSTFIELDS, r->has_post && r->post ? r->post : "");
		if (strcasecmp(m, "POST") != 0)
			curl_easy_setopt(c, CURLOPT_CUSTOMREQUEST, m);
	} else if (strcasecmp(m, "HEAD") == 0) {
		curl_easy_setopt(c, CURLOPT_NOBODY, 1L);
	} else if (strcasecmp(m, "GET") == 0) {
		curl_easy_setopt(c, CURLOPT_HTTPGET, 1L);
	} else {
		curl_easy_setopt(c, CURLOPT_CUSTOMREQUEST, m);
	}

	Buf line = {0};
	for (int i = 0; i < r->headers.n; i++) {
		line.n = 0;
		buf_add(&line, r->headers.h[i].name, strlen(r->headers.h[i].name));
		buf_add(&line, ": ", 2);
		buf_add(&line, r->headers.h[i].value, strlen(r->headers.h[i].value));
		if (line.p)
			t->hdrs = curl_slist_append(t->hdrs, line.p);
	}
	if (r->post_type && !headers_find(&r->headers, "Content-Type")) {
		line.n = 0;
		buf_add(&line, "Content-Type: ", 14);
		buf_add(&line, r->post_type, strlen(r->post_type));
		if (line.p)
			t->hdrs = curl_slist_append(t->hdrs, line.p);
	}
	free(line.p);
	/* a service request told to confirm with the service asks past any cache */
	if (r->force && !headers_find(&r->headers, "Cache-Control"))
		t->hdrs = curl_slist_append(t->hdrs, "Cache-Control: no-cache");
	if (t->service) {
		char *realm = uri_realm(r->uri);
		if (realm)
			login_apply(c, realm);
		free(realm);
	}
	t->hdrs = curl_slist_append(t->hdrs, "Expect:");
	curl_easy_setopt(c, CURLOPT_HTTPHEADER, t->hdrs);

	curl_easy_setopt(c, CURLOPT_WRITEFUNCTION, on_body);
	curl_easy_setopt(c, CURLOPT_WRITEDATA, t);
	curl_easy_setopt(c, CURLOPT_HEADERFUNCTION, on_header);
	curl_easy_setopt(c, CURLOPT_HEADERDATA, t);
	curl_easy_setopt(c, CURLOPT_XFERINFOFUNCTION, on_progress);
	curl_easy_setopt(c, CURLOPT_XFERINFODATA, t);
	curl_easy_setopt(c, CURLOPT_NOPROGRESS, 0L);
}

/* marks the request busy and snapshots it into a transfer; NULL with *rc on failure */
static Transfer *transfer_begin(ZObj *o, int *rc)
{
	HttpReq *r = req_of(o);
	*rc = Z_OK;
	if (!r) {
		*rc = R_INVALIDARG;
		return NULL;
	}
	pthread_once(&http_once, http_init);
	pthread_mutex_lock(&r->mu);
	if (r->closed)
		*rc = R_NOTINITIALIZED;
	else if (r->busy)
		*rc = R_EBUSY;
	else if (!r->uri || !*r->uri)
		*rc = R_INVALIDARG;
	Transfer *t = *rc ? NULL : calloc(1, sizeof *t);
	if (!*rc && !t)
		*rc = R_OUTOFMEMORY;
	if (t) {
		t->req_obj = zref(o);
		t->req = r;
		t->service = r->service;
		t->id = r->id;
		t->method = strdup(r->method ? r->method : "GET");
		t->url = resolve_uri(r->uri, &t->rc);
		if (t->url && t->method)
			transfer_setup(t, r);
		else if (!t->rc)
			t->rc = R_OUTOFMEMORY;
		r->busy = 1;
		__atomic_store_n(&r->cancel, 0, __ATOMIC_SEQ_CST);
	}
	pthread_mutex_unlock(&r->mu);
	return t;
}

/* the request is free again; drops the transfer */
static void transfer_end(Transfer *t)
{
	HttpReq *r = t->req;
	pthread_mutex_lock(&r->mu);
	r->busy = 0;
	pthread_mutex_unlock(&r->mu);
	ZObj *o = t->req_obj;
	transfer_free(t);
	zderef(o);
}

/* ------------------------------------------------------------------------------------------ */
/* responses                                                                                   */

typedef struct HttpResp {
	pthread_mutex_t mu;
	uint32_t id;
	int status;
	int error;
	uint32_t service_error;
	Headers headers;
	char *body;
	size_t len;
	int closed;
} HttpResp;

static void resp_free(ZObj *o)
{
	HttpResp *d = o->data;
	if (!d)
		return;
	headers_clear(&d->headers);
	free(d->body);
	pthread_mutex_destroy(&d->mu);
	free(d);
	o->data = NULL;
}

static HttpResp *resp_of(ZObj *o)
{
	return (zvalid(o) && o->free_fn == resp_free) ? o->data : NULL;
}

/* X-ZSI-Result: decimal (a negative one as its 32-bit pattern) or 0x hex; bare hex too */
static uint32_t parse_service_error(const char *v)
{
	char *end;
	while (isspace((unsigned char)*v))
		v++;
	long long n = strtoll(v, &end, 0);
	if (end == v) {
		n = strtoll(v, &end, 16);
		if (end == v)
			return SVC_UNSPECIFIEDERROR;
	}
	return (uint32_t)n;
}

/* runs the transfer; *rc is OK when an answer arrived, else the failure. Gives the response
 * (+1, an event) in every case but running out of memory. */

/* keeps each <Capabilities> child of a GetInfo answer as Service.Capabilities.<app>.<name>, where
 * <app> is the path segment before /GetInfo */
static void store_capabilities(const char *url, const char *body, size_t len)
{
	const char *end = strstr(url, "/GetInfo"), *app = end;
	while (app > url && app[-1] != '/')
		app--;
	int rc;
	ZObj *root = zxml_parse_mem(body, len, &rc), *reg = NZRegistry_GetRegistry();
	for (ZObj *c = root ? NZXMLNode_Child(root) : NULL, *next; c; c = next) {
		ZObj *name = NZXMLNode_GetName(c), *value = NZXMLNode_GetValue(c);
		char key[160];
		snprintf(key, sizeof key, "Service.Capabilities.%.*s.%s", (int)(end - app), app,
			zstr_c(name));
		NZRegistry_SetLongField(reg, zstr(key), atoi(zstr_c(value)), 0);
		zlog("http: %s=%s", key, zstr_c(value));
		zderef(name);
		zderef(value);
		next = NZXMLNode_Next(c);
		zderef(c);
	}
	zderef(root);
	zderef(reg);
}

static ZObj *transfer_run(Transfer *t, int *rc)
{
	long status = 0;
	*rc = t->rc;
	if (!*rc) {
		CURLcode c = curl_easy_perform(t->curl);
		curl_easy_getinfo(t->curl, CURLINFO_RESPONSE_CODE, &status);
		char *eff = NULL;
		curl_easy_getinfo(t->curl, CURLINFO_EFFECTIVE_URL, &eff);
		HttpReq *r = t->req;
		pthread_mutex_lock(&r->mu);
		free(r->effective);
		r->effective = strdup0(eff ? eff : t->url);
		pthread_mutex_unlock(&r->mu);
		if (c == CURLE_ABORTED_BY_CALLBACK) {
			*rc = R_CANCELLED;
			zlog("http: %s %s cancelled", t->method, t->url);
		} else if (c != CURLE_OK) {
			*rc = NET_CURL_BASE - (int)c;
			zlog("http: %s %s failed: %s (%d)", t->method, t->url,
				t->errbuf[0] ? t->errbuf : curl_easy_strerror(c), *rc);
		} else {
			zlog("http: %s %s -> %ld", t->method, t->url, status);
		}
	}

	HttpResp *d = calloc(1, sizeof *d);
	if (!d)
		return NULL;
	pthread_mutex_init(&d->mu, NULL);
	d->id = t->id;
	if (!*rc) {
		d->status = (int)status;
		d->headers = t->resp_headers;
		memset(&t->resp_headers, 0, sizeof t->resp_headers);
		d->body = t->body.p;
		d->len = t->body.n;
		memset(&t->body, 0, sizeof t->body);
		Header *h = headers_find(&d->headers, "X-ZSI-Result");
		if (h)
			d->service_error = parse_service_error(h->value);
		else if (t->service && status >= 400)
			d->service_error = SVC_UNSPECIFIEDERROR;
		if (t->service && d->service_error)
			d->error = SVC_SERVICEERROR;
		else if (status >= 400)
			d->error = NET_HTTPERROR;
	} else {
		d->error = *rc;
	}
	/* the service manager keeps the time of the device's last service login (ZServiceManager
	 * reads it to space the next) */
	if (t->service && !*rc && !d->error && strstr(t->url, "/Auth/Login")) {
		ZObj *reg = NZRegistry_GetRegistry();
		NZObject_SetTimeField(reg, zstr("Service.connect.last"), (uint32_t)time(NULL));
		zderef(reg);
	}
	if (t->service && !*rc && !d->error && d->body && strstr(t->url, "/GetInfo"))
		store_capabilities(t->url, d->body, d->len);
	ZObj *o = zobj_new(ZK_EVENT, t->service ? SERVICE_RESPONSE_TYPE : HTTP_RESPONSE_TYPE, d,
		resp_free);
	if (o)
		zset_i64(o, "time", znow_ms());
	return o;
}

/* ------------------------------------------------------------------------------------------ */
/* sending                                                                                     */

static int service_ask(Transfer *t, ZObj *resp, int wait);

/* a transfer failure gives no response: ZHTTPRequest.SendSync throws with the code */
int NZHTTPRequest_SendSync(ZObj *o, ZObj **out)
{
	int rc;
	if (out)
		*out = NULL;
	Transfer *t = transfer_begin(o, &rc);
	if (!t)
		return rc;
	ZObj *resp = transfer_run(t, &rc);
	/* a sync send on a context's thread does not wait for the prompt its thread shows */
	while (resp && !rc && service_ask(t, resp, !zcontext_current())) {
		zderef(resp);
		resp = transfer_run(t, &rc);
	}
	transfer_end(t);
	if (!resp && !rc)
		rc = R_OUTOFMEMORY;
	if (rc || !out) {
		zderef(resp);
		return rc;
	}
	*out = resp;
	return Z_OK;
}

static void *async_main(void *arg)
{
	Transfer *t = arg;
	int rc;
	ZObj *resp = transfer_run(t, &rc);
	while (resp && !rc && service_ask(t, resp, 1)) {
		zderef(resp);
		resp = transfer_run(t, &rc);
	}
	/* the request is free again before its response is handled (a handler may send it anew) */
	transfer_end(t);
	if (rc == R_CANCELLED)
		zderef(resp);
	else if (resp)
		zqueue_post(resp);
	return NULL;
}

int NZHTTPRequest_SendAsync(ZObj *o)
{
	int rc;
	Transfer *t = transfer_begin(o, &rc);
	if (!t)
		return rc;
	pthread_attr_t a;
	pthread_t th;
	pthread_attr_init(&a);
	pthread_attr_setdetachstate(&a, PTHREAD_CREATE_DETACHED);
	int e = pthread_create(&th, &a, async_main, t);
	pthread_attr_destroy(&a);
	if (e) {
		transfer_end(t);
		return -1000 - e;
	}
	return Z_OK;
}

/* stops a running transfer (an async one then posts no response) */
void NZHTTPRequest_Cancel(ZObj *o)
{
	HttpReq *r = req_of(o);
	if (!r)
		return;
	pthread_mutex_lock(&r->mu);
	if (r->busy)
		__atomic_store_n(&r->cancel, 1, __ATOMIC_SEQ_CST);
	pthread_mutex_unlock(&r->mu);
}

/* cancels a running transfer and drops the body and headers; later sends fail with
 * NOTINITIALIZED. The object lives on until its last Deref. */
void NZHTTPRequest_Close(ZObj *o)
{
	HttpReq *r = req_of(o);
	if (!r)
		return;
	pthread_mutex_lock(&r->mu);
	if (r->busy)
		__atomic_store_n(&r->cancel, 1, __ATOMIC_SEQ_CST);
	r->closed = 1;
	headers_clear(&r->headers);
	free(r->post);
	free(r->post_type);
	r->post = r->post_type = NULL;
	r->has_post = 0;
	r->post_len = 0;
	pthread_mutex_unlock(&r->mu);
}

void NZHTTPSession_EnableSessionPooling(int32_t enable)
{
	__atomic_store_n(&http_pooling, enable ? 1 : 0, __ATOMIC_SEQ_CST);
}

void NZCookieJar_DeleteAll(void)
{
	pthread_once(&http_once, http_init);
	CURL *c = curl_easy_init();
	if (!c)
		return;
	if (http_share)
		curl_easy_setopt(c, CURLOPT_SHARE, http_share);
	curl_easy_setopt(c, CURLOPT_COOKIELIST, "ALL");
	curl_easy_cleanup(c);
}

/* ------------------------------------------------------------------------------------------ */
/* response natives                                                                            */

uint32_t NZHTTPResponse_GetRequestID(ZObj *o)
{
	HttpResp *d = resp_of(o);
	return d ? d->id : 0;
}

int NZHTTPResponse_GetHeader(ZObj *o, ZObj *name, ZObj **out)
{
	if (out)
		*out = NULL;
	HttpResp *d = resp_of(o);
	if (!d || !name || !out)
		return R_INVALIDARG;
	pthread_mutex_lock(&d->mu);
	Header *h = headers_find(&d->headers, zstr_c(name));
	if (h)
		*out = zstr(h->value);
	pthread_mutex_unlock(&d->mu);
	return h ? Z_OK : Z_ENOENT;
}

/* the body parsed as XML: its +1 root node */
int NZHTTPResponse_GetXml(ZObj *o, ZObj **out)
{
	if (out)
		*out = NULL;
	HttpResp *d = resp_of(o);
	if (!d || !out)
		return R_INVALIDARG;
	int rc = Z_FAIL;
	pthread_mutex_lock(&d->mu);
	if (d->closed)
		rc = R_NOTINITIALIZED;
	else if (d->len)
		*out = zxml_parse_mem(d->body, d->len, &rc);
	pthread_mutex_unlock(&d->mu);
	if (!*out && rc == Z_OK)
		rc = Z_FAIL;
	return rc;
}

/* the body as a +1 read-only stream of its own */
int NZHTTPResponse_GetStream(ZObj *o, ZObj **out)
{
	if (out)
		*out = NULL;
	HttpResp *d = resp_of(o);
	if (!d || !out)
		return R_INVALIDARG;
	int rc = Z_OK;
	pthread_mutex_lock(&d->mu);
	if (d->closed)
		rc = R_NOTINITIALIZED;
	else if (!(*out = zstream_new_mem(d->body ? d->body : "", d->len)))
		rc = R_OUTOFMEMORY;
	pthread_mutex_unlock(&d->mu);
	return rc;
}

/* drops the body and headers; status, error and id stay. The object lives on until its last
 * Deref (the managed finalizer may close it again). */
void NZHTTPResponse_Close(ZObj *o)
{
	HttpResp *d = resp_of(o);
	if (!d)
		return;
	pthread_mutex_lock(&d->mu);
	d->closed = 1;
	headers_clear(&d->headers);
	free(d->body);
	d->body = NULL;
	d->len = 0;
	pthread_mutex_unlock(&d->mu);
}

int NZHTTPResponse_GetError(ZObj *o)
{
	HttpResp *d = resp_of(o);
	return d ? d->error : R_INVALIDARG;
}

int NZHTTPResponse_GetHTTPResult(ZObj *o)
{
	HttpResp *d = resp_of(o);
	return d ? d->status : 0;
}

/* ErrorCode (uint): 0 NoError */
uint32_t NZServiceResponse_GetServiceError(ZObj *o)
{
	HttpResp *d = resp_of(o);
	return d ? d->service_error : SVC_UNSPECIFIEDERROR;
}

/* ------------------------------------------------------------------------------------------ */
/* response events                                                                             */

static pthread_mutex_t respev_mu = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t respev_cv = PTHREAD_COND_INITIALIZER;

/* the first completion wins; later ones (e.g. the Dispose after a Complete) are OK and ignored */
int NZResponseEvent_Complete(ZObj *o, int32_t result)
{
	if (!zvalid(o))
		return R_INVALIDARG;
	int32_t done;
	pthread_mutex_lock(&respev_mu);
	if (!zget_i32(o, "response.done", &done) || !done) {
		zset_i32(o, "response.result", result);
		zset_i32(o, "response.done", 1);
		pthread_cond_broadcast(&respev_cv);
	}
	pthread_mutex_unlock(&respev_mu);
	return Z_OK;
}

/* blocks until the event is completed; its result (CANCELLED when it was disposed first) */
int NZResponseEvent_WaitComplete(ZObj *o)
{
	if (!zvalid(o))
		return R_INVALIDARG;
	int32_t done = 0, result = 0;
	zref(o);
	pthread_mutex_lock(&respev_mu);
	while (!zget_i32(o, "response.done", &done) || !done)
		pthread_cond_wait(&respev_cv, &respev_mu);
	zget_i32(o, "response.result", &result);
	pthread_mutex_unlock(&respev_mu);
	zderef(o);
	return result;
}

/* ------------------------------------------------------------------------------------------ */
/* the service's questions to the user                                                         */

/* An answer whose service error needs the user posts its event (realm: the svc realm): sign-in
 * needed or refused a ZLoginEvent (username: the saved one, failed: 1 after a refusal), the
 * partner service unavailable a ZPartnerServiceUnavailableEvent, too many devices a
 * ZMaxDevicesEvent, an old version a ZServiceVersionNotSupportedEvent. With wait, the first two
 * are waited for (at most SVC_PROMPT_SECONDS): a Complete gives 1, to send again (with the
 * sign-in given, which is kept for the realm); anything else 0, the answer stands. */
static int service_ask(Transfer *t, ZObj *resp, int wait)
{
	HttpResp *d = resp_of(resp);
	uint32_t e = t->service && d ? d->service_error : 0;
	int login = e == SVC_LOGINREQUIRED || e == SVC_LOGINFAILED;
	const char *type = login ? "ZAP.Service.ZLoginEvent"
		: e == SVC_PARTNERSERVICEERROR ? "ZAP.Service.ZPartnerServiceUnavailableEvent"
		: e == SVC_PARTNERMAXDEVICES ? "ZAP.Service.ZMaxDevicesEvent"
		: e == SVC_VERSIONNOTSUPPORTED ? "ZAP.Service.ZServiceVersionNotSupportedEvent" : NULL;
	pthread_mutex_lock(&t->req->mu);
	char *realm = type && !(login && !t->req->allow_auth) ? uri_realm(t->req->uri) : NULL;
	pthread_mutex_unlock(&t->req->mu);
	ZObj *ev = realm ? zevent_new(type) : NULL;
	if (!ev) {
		free(realm);
		return 0;
	}
	zset_str(ev, "realm", zstr(realm));
	if (login) {
		pthread_mutex_lock(&login_mu);
		int saved = login_user && login_realm && strcmp(login_realm, realm) == 0;
		zset_str(ev, "username", zstr(saved ? login_user : ""));
		pthread_mutex_unlock(&login_mu);
		zset_i32(ev, "verified", 0);
		zset_i32(ev, "failed", e == SVC_LOGINFAILED);
	}
	wait = wait && (login || e == SVC_PARTNERSERVICEERROR);
	zlog("http: %s: service error 0x%08X, %s%s", t->url, e, type + 12, wait ? ", waiting" : "");
	zqueue_post(zref(ev));

	int32_t done = 0, result = R_CANCELLED;
	if (wait) {
		struct timespec until;
		clock_gettime(CLOCK_REALTIME, &until);
		until.tv_sec += SVC_PROMPT_SECONDS;
		pthread_mutex_lock(&respev_mu);
		while ((!zget_i32(ev, "response.done", &done) || !done)
			&& pthread_cond_timedwait(&respev_cv, &respev_mu, &until) != ETIMEDOUT)
			;
		if (done)
			zget_i32(ev, "response.result", &result);
		pthread_mutex_unlock(&respev_mu);
	}
	if (login && result == Z_OK) {
		ZObj *user = NULL, *password = NULL;
		NZObject_GetStringField(ev, zstr("username"), &user);
		NZObject_GetStringField(ev, zstr("password"), &password);
		pthread_mutex_lock(&login_mu);
		free(login_realm);
		free(login_user);
		free(login_password);
		login_realm = strdup(realm);
		login_user = strdup(zstr_c(user));
		login_password = strdup(zstr_c(password));
		pthread_mutex_unlock(&login_mu);
		login_apply(t->curl, realm);
	}
	zlog("http: %s: %s", t->url, result == Z_OK ? "sent again" : "not sent again");
	zderef(ev);
	free(realm);
	return result == Z_OK;
}
