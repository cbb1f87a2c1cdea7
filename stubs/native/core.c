/*
 * Stand-in for the device firmware (lib__Internal.so): not the real firmware.
 * Area: the core object model of zobj.h (interned string atoms, refcounted objects, fields with
 * coercion, time, events, device root and URI mapping, logging), and the natives of ZString,
 * ZObject, ZEnumerator, ZAP (start-up, exit, sleep), ZComponent, ZDebug, ZFixed, ZI18N, ZTime,
 * ZAlarm, ZHashtable, ZList, ZLog and ZLocale.
 */
#define _GNU_SOURCE
#include "zobj.h"

#include <ctype.h>
#include <errno.h>
#include <math.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define Z_INVALIDARG (-4)

void (*zfield_changed_hook)(ZObj *o, ZObj *name) = NULL;
void (*zlog_upload_hook)(ZObj *log, ZObj *line) = NULL;
void (*zreset_defaults_hook)(void) = NULL;

/* ------------------------------------------------------------------------------------------ */
/* logging                                                                                      */
/* ------------------------------------------------------------------------------------------ */

static pthread_mutex_t g_log_lock = PTHREAD_MUTEX_INITIALIZER;

void zlog(const char *fmt, ...)
{
	char buf[2048];
	va_list ap;
	va_start(ap, fmt);
	vsnprintf(buf, sizeof buf, fmt, ap);
	va_end(ap);
	size_t n = strlen(buf);
	while (n > 0 && (buf[n - 1] == '\n' || buf[n - 1] == '\r'))
		buf[--n] = 0;
	pthread_mutex_lock(&g_log_lock);
	fprintf(stderr, "[native] %s\n", buf);
	fflush(stderr);
	pthread_mutex_unlock(&g_log_lock);
}

/* ------------------------------------------------------------------------------------------ */
/* UTF-8 (WTF-8: lone surrogates as 3-byte sequences) <-> UTF-16                                */
/* ------------------------------------------------------------------------------------------ */

/* decodes bytes into UTF-16 units; returns a malloc'd array (never NULL) and its length */
static uint16_t *utf8_to_u16(const char *s, size_t n, int *out_len)
{
	uint16_t *u = malloc((n + 1) * sizeof *u);
	int len = 0;
	const unsigned char *p = (const unsigned char *)s, *e = p + n;
	while (p < e) {
		unsigned c = *p;
		uint32_t cp;
		int need;
		if (c < 0x80) { u[len++] = c; p++; continue; }
		else if (c >= 0xC2 && c <= 0xDF) { cp = c & 0x1F; need = 1; }
		else if (c >= 0xE0 && c <= 0xEF) { cp = c & 0x0F; need = 2; }
		else if (c >= 0xF0 && c <= 0xF4) { cp = c & 0x07; need = 3; }
		else { u[len++] = 0xFFFD; p++; continue; }
		int ok = (e - p) > need;
		for (int i = 1; ok && i <= need; i++)
			if ((p[i] & 0xC0) != 0x80) ok = 0;
		if (!ok) { u[len++] = 0xFFFD; p++; continue; }
		for (int i = 1; i <= need; i++)
			cp = (cp << 6) | (p[i] & 0x3F);
		if ((need == 2 && cp < 0x800) || (need == 3 && (cp < 0x10000 || cp > 0x10FFFF))) {
			u[len++] = 0xFFFD; p++; continue;
		}
		p += need + 1;
		if (cp >= 0x10000) {
			cp -= 0x10000;
			u[len++] = 0xD800 | (cp >> 10);
			u[len++] = 0xDC00 | (cp & 0x3FF);
		} else {
			u[len++] = (uint16_t)cp;
		}
	}
	*out_len = len;
	return u;
}

/* encodes UTF-16 units as UTF-8 (lone surrogates as 3 bytes); malloc'd, NUL-terminated */
static char *u16_to_utf8(const uint16_t *u, int len, size_t *out_bytes)
{
	char *s = malloc((size_t)len * 3 + 1);
	size_t b = 0;
	for (int i = 0; i < len; i++) {
		uint32_t c = u[i];
		if (c >= 0xD800 && c <= 0xDBFF && i + 1 < len && u[i + 1] >= 0xDC00 && u[i + 1] <= 0xDFFF) {
			c = 0x10000 + ((c - 0xD800) << 10) + (u[i + 1] - 0xDC00);
			i++;
		}
		if (c < 0x80) s[b++] = (char)c;
		else if (c < 0x800) {
			s[b++] = (char)(0xC0 | (c >> 6));
			s[b++] = (char)(0x80 | (c & 0x3F));
		} else if (c < 0x10000) {
			s[b++] = (char)(0xE0 | (c >> 12));
			s[b++] = (char)(0x80 | ((c >> 6) & 0x3F));
			s[b++] = (char)(0x80 | (c & 0x3F));
		} else {
			s[b++] = (char)(0xF0 | (c >> 18));
			s[b++] = (char)(0x80 | ((c >> 12) & 0x3F));
			s[b++] = (char)(0x80 | ((c >> 6) & 0x3F));
			s[b++] = (char)(0x80 | (c & 0x3F));
		}
	}
	s[b] = 0;
	*out_bytes = b;
	return s;
}

/* ------------------------------------------------------------------------------------------ */
/* interned string atoms                                                                        */
/* ------------------------------------------------------------------------------------------ */

static pthread_mutex_t g_str_lock = PTHREAD_MUTEX_INITIALIZER;
static ZObj **g_tab;            /* open addressing, power-of-two size */
static size_t g_tab_cap, g_tab_cnt;
static ZObj *g_zstring_type;    /* "ZAP.Core.ZString" */

static uint64_t hash_bytes(const char *s, size_t n)
{
	uint64_t h = 1469598103934665603ull;
	for (size_t i = 0; i < n; i++) {
		h ^= (unsigned char)s[i];
		h *= 1099511628211ull;
	}
	return h;
}

static void tab_grow(void)
{
	size_t ncap = g_tab_cap ? g_tab_cap * 2 : 4096;
	ZObj **nt = calloc(ncap, sizeof *nt);
	for (size_t i = 0; i < g_tab_cap; i++) {
		ZObj *o = g_tab[i];
		if (!o) continue;
		ZStr *d = o->data;
		size_t j = hash_bytes(d->utf8, d->bytes) & (ncap - 1);
		while (nt[j]) j = (j + 1) & (ncap - 1);
		nt[j] = o;
	}
	free(g_tab);
	g_tab = nt;
	g_tab_cap = ncap;
}

static ZObj *new_atom_obj(char *utf8, size_t bytes, uint16_t *u16, int len)
{
	ZObj *o = calloc(1, sizeof *o);
	ZStr *d = malloc(sizeof *d);
	d->utf8 = utf8;
	d->bytes = bytes;
	d->u16 = u16;
	d->len = len;
	o->magic = ZMAGIC;
	o->kind = ZK_STRING;
	o->refs = 1;
	o->type = g_zstring_type;
	pthread_mutexattr_t a;
	pthread_mutexattr_init(&a);
	pthread_mutexattr_settype(&a, PTHREAD_MUTEX_RECURSIVE);
	pthread_mutex_init(&o->lock, &a);
	pthread_mutexattr_destroy(&a);
	o->data = d;
	return o;
}

/* looks up canonical bytes; takes ownership of utf8/u16 (frees them if the atom exists) */
static ZObj *intern_locked(char *utf8, size_t bytes, uint16_t *u16, int len)
{
	if (g_tab_cnt * 2 >= g_tab_cap)
		tab_grow();
	size_t j = hash_bytes(utf8, bytes) & (g_tab_cap - 1);
	while (g_tab[j]) {
		ZStr *d = g_tab[j]->data;
		if (d->bytes == bytes && memcmp(d->utf8, utf8, bytes) == 0) {
			free(utf8);
			free(u16);
			return g_tab[j];
		}
		j = (j + 1) & (g_tab_cap - 1);
	}
	ZObj *o = new_atom_obj(utf8, bytes, u16, len);
	g_tab[j] = o;
	g_tab_cnt++;
	return o;
}

static void ensure_string_type_locked(void)
{
	if (g_zstring_type) return;
	const char *n = "ZAP.Core.ZString";
	int len;
	uint16_t *u = utf8_to_u16(n, strlen(n), &len);
	g_zstring_type = intern_locked(strdup(n), strlen(n), u, len);
	g_zstring_type->type = g_zstring_type;
}

ZObj *zstr_u16(const uint16_t *u16, int len)
{
	if (len < 0) len = 0;
	uint16_t *u = malloc(((size_t)len + 1) * sizeof *u);
	if (len) memcpy(u, u16, (size_t)len * sizeof *u);
	size_t bytes;
	char *s = u16_to_utf8(u, len, &bytes);
	pthread_mutex_lock(&g_str_lock);
	ensure_string_type_locked();
	ZObj *o = intern_locked(s, bytes, u, len);
	pthread_mutex_unlock(&g_str_lock);
	return o;
}

ZObj *zstr_n(const char *utf8, size_t bytes)
{
	if (!utf8) bytes = 0;
	int len;
	uint16_t *u = utf8_to_u16(utf8 ? utf8 : "", bytes, &len);
	size_t nb;
	char *s = u16_to_utf8(u, len, &nb);
	pthread_mutex_lock(&g_str_lock);
	ensure_string_type_locked();
	ZObj *o = intern_locked(s, nb, u, len);
	pthread_mutex_unlock(&g_str_lock);
	return o;
}

ZObj *zstr(const char *utf8)
{
	return zstr_n(utf8 ? utf8 : "", utf8 ? strlen(utf8) : 0);
}

int zvalid(ZObj *o)
{
	return o && o->magic == ZMAGIC;
}

ZStr *zstr_data(ZObj *s)
{
	if (!zvalid(s) || s->kind != ZK_STRING) return NULL;
	return s->data;
}

const char *zstr_c(ZObj *s)
{
	ZStr *d = zstr_data(s);
	return d ? d->utf8 : "";
}

/* ------------------------------------------------------------------------------------------ */
/* objects                                                                                      */
/* ------------------------------------------------------------------------------------------ */

ZObj *zobj_new(int kind, const char *managed_type, void *data, ZFreeFn free_fn)
{
	ZObj *o = calloc(1, sizeof *o);
	o->magic = ZMAGIC;
	o->kind = kind;
	o->refs = 1;
	o->type = managed_type ? zstr(managed_type) : NULL;
	pthread_mutexattr_t a;
	pthread_mutexattr_init(&a);
	pthread_mutexattr_settype(&a, PTHREAD_MUTEX_RECURSIVE);
	pthread_mutex_init(&o->lock, &a);
	pthread_mutexattr_destroy(&a);
	o->free_fn = free_fn;
	o->data = data;
	return o;
}

ZObj *zref(ZObj *o)
{
	if (zvalid(o) && o->kind != ZK_STRING)
		__atomic_add_fetch(&o->refs, 1, __ATOMIC_SEQ_CST);
	return o;
}

static void free_fields(ZField *f)
{
	while (f) {
		ZField *n = f->next;
		if (f->type == ZF_OBJ) zderef(f->v.o);
		free(f);
		f = n;
	}
}

int zderef(ZObj *o)
{
	if (!zvalid(o) || o->kind == ZK_STRING)
		return 0;
	int n = __atomic_sub_fetch(&o->refs, 1, __ATOMIC_SEQ_CST);
	if (n > 0) return 0;
	if (n < 0) {
		zlog("zderef: object %p (kind %d) released too often", (void *)o, o->kind);
		return 0;
	}
	if (o->free_fn) o->free_fn(o);
	pthread_mutex_lock(&o->lock);
	ZField *f = o->fields;
	o->fields = NULL;
	pthread_mutex_unlock(&o->lock);
	free_fields(f);
	o->magic = 0xDEADDEADu;
	pthread_mutex_destroy(&o->lock);
	free(o);
	return 1;
}

/* ------------------------------------------------------------------------------------------ */
/* fields                                                                                       */
/* ------------------------------------------------------------------------------------------ */

ZField *zget(ZObj *o, ZObj *name_atom)
{
	if (!zvalid(o) || !name_atom) return NULL;
	for (ZField *f = o->fields; f; f = f->next)
		if (f->name == name_atom) return f;
	return NULL;
}

/* finds or appends the field; the old value is cleared (an old object is returned for deref) */
static ZField *field_slot(ZObj *o, ZObj *name, ZObj **old_obj)
{
	ZField **pp = &o->fields;
	for (; *pp; pp = &(*pp)->next) {
		if ((*pp)->name == name) {
			if ((*pp)->type == ZF_OBJ) *old_obj = (*pp)->v.o;
			memset(&(*pp)->v, 0, sizeof (*pp)->v);
			return *pp;
		}
	}
	ZField *f = calloc(1, sizeof *f);
	f->name = name;
	*pp = f;
	return f;
}

static void set_str_a(ZObj *o, ZObj *name, ZObj *s)
{
	if (!zvalid(o) || !name) return;
	ZObj *old = NULL;
	pthread_mutex_lock(&o->lock);
	ZField *f = field_slot(o, name, &old);
	if (s && zvalid(s) && s->kind != ZK_STRING) {
		f->type = ZF_OBJ;
		f->v.o = zref(s);
	} else {
		f->type = ZF_STR;
		f->v.s = zvalid(s) ? s : NULL;
	}
	pthread_mutex_unlock(&o->lock);
	zderef(old);
}

static void set_i32_a(ZObj *o, ZObj *name, int32_t v)
{
	if (!zvalid(o) || !name) return;
	ZObj *old = NULL;
	pthread_mutex_lock(&o->lock);
	ZField *f = field_slot(o, name, &old);
	f->type = ZF_I32;
	f->v.i32 = v;
	pthread_mutex_unlock(&o->lock);
	zderef(old);
}

static void set_i64_a(ZObj *o, ZObj *name, int64_t v)
{
	if (!zvalid(o) || !name) return;
	ZObj *old = NULL;
	pthread_mutex_lock(&o->lock);
	ZField *f = field_slot(o, name, &old);
	f->type = ZF_I64;
	f->v.i64 = v;
	pthread_mutex_unlock(&o->lock);
	zderef(old);
}

static void set_time_a(ZObj *o, ZObj *name, uint32_t v)
{
	if (!zvalid(o) || !name) return;
	ZObj *old = NULL;
	pthread_mutex_lock(&o->lock);
	ZField *f = field_slot(o, name, &old);
	f->type = ZF_TIME;
	f->v.t = v;
	pthread_mutex_unlock(&o->lock);
	zderef(old);
}

static void set_obj_a(ZObj *o, ZObj *name, ZObj *v)
{
	if (!zvalid(o) || !name) return;
	if (zvalid(v) && v->kind == ZK_STRING) { set_str_a(o, name, v); return; }
	ZObj *old = NULL;
	zref(v);
	pthread_mutex_lock(&o->lock);
	ZField *f = field_slot(o, name, &old);
	f->type = ZF_OBJ;
	f->v.o = zvalid(v) ? v : NULL;
	pthread_mutex_unlock(&o->lock);
	zderef(old);
}

void zset_str(ZObj *o, const char *name, ZObj *s) { set_str_a(o, zstr(name), s); }
void zset_i32(ZObj *o, const char *name, int32_t v) { set_i32_a(o, zstr(name), v); }
void zset_i64(ZObj *o, const char *name, int64_t v) { set_i64_a(o, zstr(name), v); }
void zset_obj(ZObj *o, const char *name, ZObj *v) { set_obj_a(o, zstr(name), v); }

/* parses decimal (with sign), 0x hex, true/false; surrounding white space allowed */
static int parse_number_text(const char *s, int64_t *out)
{
	while (*s && isspace((unsigned char)*s)) s++;
	size_t n = strlen(s);
	while (n && isspace((unsigned char)s[n - 1])) n--;
	if (n == 4 && strncasecmp(s, "true", 4) == 0) { *out = 1; return 1; }
	if (n == 5 && strncasecmp(s, "false", 5) == 0) { *out = 0; return 1; }
	int neg = 0;
	size_t i = 0;
	if (i < n && (s[i] == '-' || s[i] == '+')) { neg = s[i] == '-'; i++; }
	uint64_t v = 0;
	size_t start;
	if (i + 1 < n && s[i] == '0' && (s[i + 1] == 'x' || s[i + 1] == 'X')) {
		i += 2;
		start = i;
		for (; i < n && isxdigit((unsigned char)s[i]); i++)
			v = v * 16 + (uint64_t)(isdigit((unsigned char)s[i]) ? s[i] - '0' : (tolower((unsigned char)s[i]) - 'a' + 10));
	} else {
		start = i;
		for (; i < n && isdigit((unsigned char)s[i]); i++)
			v = v * 10 + (uint64_t)(s[i] - '0');
	}
	if (i == start || i != n) return 0;
	*out = neg ? -(int64_t)v : (int64_t)v;
	return 1;
}

/* reads a field as a 64-bit number; 1 if it has a numeric value */
static int field_as_i64(ZField *f, int64_t *out)
{
	*out = 0;
	switch (f->type) {
	case ZF_I32: *out = f->v.i32; return 1;
	case ZF_I64: *out = f->v.i64; return 1;
	case ZF_TIME: *out = f->v.t; return 1;
	case ZF_STR:
		if (!f->v.s) return 1;      /* a NULL text reads as 0 (booleans store NULL for false) */
		return parse_number_text(zstr_c(f->v.s), out);
	case ZF_OBJ:
		if (!f->v.o) return 1;
		if (f->v.o->kind == ZK_STRING) return parse_number_text(zstr_c(f->v.o), out);
		return 0;
	}
	return 0;
}

/* reads a field as a string atom (NULL allowed) */
static ZObj *field_as_str(ZField *f)
{
	char buf[32];
	switch (f->type) {
	case ZF_STR: return f->v.s;
	case ZF_I32: snprintf(buf, sizeof buf, "%d", (int)f->v.i32); return zstr(buf);
	case ZF_I64: snprintf(buf, sizeof buf, "%lld", (long long)f->v.i64); return zstr(buf);
	case ZF_TIME: snprintf(buf, sizeof buf, "%u", (unsigned)f->v.t); return zstr(buf);
	case ZF_OBJ: return (zvalid(f->v.o) && f->v.o->kind == ZK_STRING) ? f->v.o : NULL;
	}
	return NULL;
}

int zget_i32(ZObj *o, const char *name, int32_t *out)
{
	int64_t v = 0;
	int found = 0;
	if (zvalid(o)) {
		pthread_mutex_lock(&o->lock);
		ZField *f = zget(o, zstr(name));
		found = f && field_as_i64(f, &v);
		pthread_mutex_unlock(&o->lock);
	}
	*out = found ? (int32_t)v : 0;
	return found;
}

ZObj *zget_obj(ZObj *o, const char *name)
{
	ZObj *v = NULL;
	if (zvalid(o)) {
		pthread_mutex_lock(&o->lock);
		ZField *f = zget(o, zstr(name));
		if (f && f->type == ZF_OBJ)
			v = zref(f->v.o);
		pthread_mutex_unlock(&o->lock);
	}
	return v;
}

ZObj *zget_str(ZObj *o, const char *name)
{
	ZObj *v = NULL;
	if (zvalid(o)) {
		pthread_mutex_lock(&o->lock);
		ZField *f = zget(o, zstr(name));
		if (f && f->type == ZF_STR)
			v = f->v.s;
		pthread_mutex_unlock(&o->lock);
	}
	return v;
}

/* a data-tree item (kind ZK_OTHER, managed type) named and labelled name, with its content */
ZObj *ztree_item(const char *type, const char *name, ZObj *content)
{
	ZObj *o = zobj_new(ZK_OTHER, type, NULL, NULL);
	zset_str(o, "name", zstr(name));
	zset_str(o, "label", zstr(name));
	if (content)
		zset_obj(o, "content", content);
	return o;
}

/* an item changed: the context that follows it (its _observer) hears a ZDataChangedEvent */
void zitem_changed(ZObj *o)
{
	ZObj *ctx = zget_obj(o, "_observer");
	if (ctx) {
		ZObj *ev = zevent_new("ZAP.Core.ZDataChangedEvent");
		zset_obj(ev, "target", o);
		zset_obj(ev, "context", ctx);
		zqueue_post(ev);
		zderef(ctx);
	}
}

/* ------------------------------------------------------------------------------------------ */
/* time, events, root, URIs                                                                     */
/* ------------------------------------------------------------------------------------------ */

int64_t znow_ms(void)
{
	struct timespec ts;
	clock_gettime(CLOCK_MONOTONIC, &ts);
	return (int64_t)ts.tv_sec * 1000 + ts.tv_nsec / 1000000;
}

ZObj *zevent_new(const char *managed_type)
{
	ZObj *e = zobj_new(ZK_EVENT, managed_type, NULL, NULL);
	zset_i64(e, "time", znow_ms());
	return e;
}

const char *zroot(void)
{
	const char *r = getenv("MEDIAROOT");
	return (r && *r) ? r : "..";
}

int ztab_split(char *line, char **col, int max)
{
	int n = 0;
	line[strcspn(line, "\r\n")] = 0;
	for (char *p = line; p && n < max; n++) {
		col[n] = p;
		p = strchr(p, '\t');
		if (p)
			*p++ = 0;
	}
	return n;
}

char *zuri_path(const char *uri)
{
	if (!uri) return NULL;
	const char *rest;
	const char *sub;
	/* an applet's folder put before a full asset URI ("asset:/A/asset:/B/x.png") names that one */
	if (strncmp(uri, "asset:", 6) == 0 && strstr(uri + 6, "asset:/")) uri = strstr(uri + 6, "asset:/");
	if (strncmp(uri, "asset:", 6) == 0) { rest = uri + 6; sub = "assets/"; }
	else if (strncmp(uri, "zsm:", 4) == 0) { rest = uri + 4; sub = "zsm/"; }
	else if (strncmp(uri, "file:", 5) == 0) { rest = uri + 5; sub = ""; }
	else return NULL;
	while (*rest == '/') rest++;
	/* refuse ".." segments: every mapped path stays under the device root */
	for (const char *p = rest; *p; ) {
		const char *q = strchr(p, '/');
		size_t n = q ? (size_t)(q - p) : strlen(p);
		if (n == 2 && p[0] == '.' && p[1] == '.') return NULL;
		if (!q) break;
		p = q + 1;
	}
	const char *root = zroot();
	size_t len = strlen(root) + 1 + strlen(sub) + strlen(rest) + 1;
	char *out = malloc(len);
	snprintf(out, len, "%s/%s%s", root, sub, rest);
	return out;
}

/* ------------------------------------------------------------------------------------------ */
/* enumerators and lists                                                                        */
/* ------------------------------------------------------------------------------------------ */

typedef struct ZEnumData {
	ZObj **items;
	int n, pos;
	ZObj *item_type;
} ZEnumData;

static void enum_free(ZObj *o)
{
	ZEnumData *d = o->data;
	if (!d) return;
	for (int i = 0; i < d->n; i++) zderef(d->items[i]);
	free(d->items);
	free(d);
	o->data = NULL;
}

ZObj *zenum_new(const char *item_type, ZObj **items, int n)
{
	ZEnumData *d = calloc(1, sizeof *d);
	if (n < 0) n = 0;
	d->items = calloc((size_t)n + 1, sizeof *d->items);
	if (n && items) memcpy(d->items, items, (size_t)n * sizeof *items);
	d->n = n;
	d->pos = -1;
	d->item_type = item_type ? zstr(item_type) : NULL;
	return zobj_new(ZK_ENUM, "ZAP.Core.ZEnumerator", d, enum_free);
}

static void list_free(ZObj *o)
{
	ZList *l = o->data;
	if (!l) return;
	for (int i = 0; i < l->n; i++) zderef(l->items[i]);
	free(l->items);
	free(l);
	o->data = NULL;
}

ZObj *zlist_new(const char *managed_type)
{
	ZList *l = calloc(1, sizeof *l);
	return zobj_new(ZK_OTHER, managed_type, l, list_free);
}

ZList *zlist_of(ZObj *o)
{
	if (!zvalid(o) || o->free_fn != list_free) return NULL;
	return o->data;
}

void zlist_add(ZObj *list, ZObj *item)
{
	ZList *l = zlist_of(list);
	if (!l) return;
	pthread_mutex_lock(&list->lock);
	if (l->n == l->cap) {
		l->cap = l->cap ? l->cap * 2 : 8;
		l->items = realloc(l->items, (size_t)l->cap * sizeof *l->items);
	}
	l->items[l->n++] = zref(item);
	pthread_mutex_unlock(&list->lock);
}

/* ------------------------------------------------------------------------------------------ */
/* NZObject_* (Core/ZObject.cs, MediaUtils/ZMediaObject.cs)                                     */
/* ------------------------------------------------------------------------------------------ */

static ZObj *g_hashtable_type;  /* "ZAP.Core.ZHashtable" */

/* The registry, events and hash tables answer honestly about absent fields; other objects
 * answer "found, 0/NULL" for fields they do not know. */
static int answers_honestly(ZObj *o)
{
	if (o->kind == ZK_REGISTRY || o->kind == ZK_EVENT) return 1;
	if (!g_hashtable_type) g_hashtable_type = zstr("ZAP.Core.ZHashtable");
	return o->type == g_hashtable_type;
}

static void field_changed(ZObj *o, ZObj *name)
{
	if (o->kind == ZK_REGISTRY && zfield_changed_hook)
		zfield_changed_hook(o, name);
	ZField *f = o->kind == ZK_OTHER ? zget(o, zstr("_onset")) : NULL;
	if (f && f->type == ZF_OBJ && f->v.o && f->v.o->data)
		((ZFieldSetFn)f->v.o->data)(o, name);
}

void zwatch_fields(ZObj *o, ZFieldSetFn fn)
{
	ZObj *w = zobj_new(ZK_OTHER, NULL, (void *)fn, NULL);
	zset_obj(o, "_onset", w);
	zderef(w);
}

void NZObject_Ref(ZObj *o)
{
	zref(o);
}

uint8_t NZObject_Deref(ZObj *o)
{
	return (uint8_t)(zderef(o) ? 1 : 0);
}

ZObj *NZObject_GetManagedType(ZObj *o)
{
	if (!zvalid(o)) return NULL;
	if (o->kind == ZK_STRING && !o->type) return zstr("ZAP.Core.ZString");
	return o->type;
}

uint8_t NZObject_GetStringField(ZObj *o, ZObj *name, ZObj **out)
{
	ZObj *v = NULL;
	int found = 0;
	if (zvalid(o) && name) {
		pthread_mutex_lock(&o->lock);
		ZField *f = zget(o, name);
		if (f) { v = field_as_str(f); found = 1; }
		else if (!answers_honestly(o)) found = 1;
		pthread_mutex_unlock(&o->lock);
	}
	if (out) *out = v;
	return (uint8_t)found;
}

int NZObject_SetStringField(ZObj *o, ZObj *name, ZObj *s)
{
	if (!zvalid(o) || !name) return Z_INVALIDARG;
	set_str_a(o, name, s);
	field_changed(o, name);
	return Z_OK;
}

/* a numeric field read, coerced; found as the Get*Field natives answer */
static int get_number(ZObj *o, ZObj *name, int64_t *v)
{
	int found = 0;
	*v = 0;
	if (zvalid(o) && name) {
		pthread_mutex_lock(&o->lock);
		ZField *f = zget(o, name);
		if (f) found = field_as_i64(f, v);
		else if (!answers_honestly(o)) found = 1;
		pthread_mutex_unlock(&o->lock);
	}
	return found;
}

uint8_t NZObject_GetLongField(ZObj *o, ZObj *name, int32_t *out)
{
	int64_t v;
	int found = get_number(o, name, &v);
	if (out) *out = found ? (int32_t)v : 0;
	return (uint8_t)found;
}

int NZObject_SetLongField(ZObj *o, ZObj *name, int32_t v)
{
	if (!zvalid(o) || !name) return Z_INVALIDARG;
	set_i32_a(o, name, v);
	field_changed(o, name);
	return Z_OK;
}

uint8_t NZObject_GetLongLongField(ZObj *o, ZObj *name, int64_t *out)
{
	int64_t v;
	int found = get_number(o, name, &v);
	if (out) *out = found ? v : 0;
	return (uint8_t)found;
}

int NZObject_SetLongLongField(ZObj *o, ZObj *name, int64_t v)
{
	if (!zvalid(o) || !name) return Z_INVALIDARG;
	set_i64_a(o, name, v);
	field_changed(o, name);
	return Z_OK;
}

uint8_t NZObject_GetNZObjectField(ZObj *o, ZObj *name, ZObj **out)
{
	ZObj *v = NULL;
	int found = 0;
	if (zvalid(o) && name) {
		pthread_mutex_lock(&o->lock);
		ZField *f = zget(o, name);
		if (f) {
			found = 1;
			if (f->type == ZF_OBJ) v = zref(f->v.o);
			else if (f->type == ZF_STR) v = f->v.s;   /* atoms are objects too */
		} else if (!answers_honestly(o)) {
			found = 1;
		}
		pthread_mutex_unlock(&o->lock);
	}
	if (out) *out = v;
	return (uint8_t)found;
}

int NZObject_SetNZObjectField(ZObj *o, ZObj *name, ZObj *v)
{
	if (!zvalid(o) || !name) return Z_INVALIDARG;
	set_obj_a(o, name, v);
	field_changed(o, name);
	return Z_OK;
}

uint8_t NZObject_GetTimeField(ZObj *o, ZObj *name, uint32_t *out)
{
	int64_t v;
	int found = get_number(o, name, &v);
	if (out) *out = found ? (uint32_t)v : 0;
	return (uint8_t)found;
}

int NZObject_SetTimeField(ZObj *o, ZObj *name, uint32_t v)
{
	if (!zvalid(o) || !name) return Z_INVALIDARG;
	set_time_a(o, name, v);
	field_changed(o, name);
	return Z_OK;
}

/* ------------------------------------------------------------------------------------------ */
/* NZString_* (Core/ZString.cs): indices are UTF-16 code units, results are atoms               */
/* ------------------------------------------------------------------------------------------ */

static const uint16_t g_empty_u16[1];

/* the string data of a handle; NULL handles and non-strings read as the empty string */
static const uint16_t *SU(ZObj *h, int *len)
{
	ZStr *d = zstr_data(h);
	if (!d) { *len = 0; return g_empty_u16; }
	*len = d->len;
	return d->u16;
}

ZObj *NZString_Create(const char *utf8)
{
	return zstr(utf8 ? utf8 : "");
}

ZObj *NZString_CreateFromInt(int32_t n)
{
	char buf[16];
	snprintf(buf, sizeof buf, "%d", (int)n);
	return zstr(buf);
}

int32_t NZString_GetLength(ZObj *h)
{
	int n;
	SU(h, &n);
	return n;
}

int32_t NZString_CharAt(ZObj *h, int32_t i)
{
	int n;
	const uint16_t *u = SU(h, &n);
	if (i < 0 || i >= n) return -1;
	return u[i];
}

int32_t NZString_StartsWith(ZObj *h, ZObj *prefix)
{
	if (!zstr_data(h) || !zstr_data(prefix)) return 0;
	int n, m;
	const uint16_t *a = SU(h, &n), *b = SU(prefix, &m);
	return m <= n && memcmp(a, b, (size_t)m * 2) == 0;
}

int32_t NZString_EndsWith(ZObj *h, ZObj *suffix)
{
	if (!zstr_data(h) || !zstr_data(suffix)) return 0;
	int n, m;
	const uint16_t *a = SU(h, &n), *b = SU(suffix, &m);
	return m <= n && memcmp(a + (n - m), b, (size_t)m * 2) == 0;
}

static int find_units(const uint16_t *a, int n, const uint16_t *b, int m, int last)
{
	if (m > n) return -1;
	if (!last) {
		for (int i = 0; i + m <= n; i++)
			if (memcmp(a + i, b, (size_t)m * 2) == 0) return i;
	} else {
		for (int i = n - m; i >= 0; i--)
			if (memcmp(a + i, b, (size_t)m * 2) == 0) return i;
	}
	return -1;
}

static int index_of_char(ZObj *h, int32_t ch, int last)
{
	int n;
	const uint16_t *a = SU(h, &n);
	uint16_t b[2];
	int m;
	if (ch < 0 || ch > 0x10FFFF) return -1;
	if (ch >= 0x10000) {
		b[0] = (uint16_t)(0xD800 | ((ch - 0x10000) >> 10));
		b[1] = (uint16_t)(0xDC00 | ((ch - 0x10000) & 0x3FF));
		m = 2;
	} else {
		b[0] = (uint16_t)ch;
		m = 1;
	}
	return find_units(a, n, b, m, last);
}

int32_t NZString_IndexOfChar(ZObj *h, int32_t ch) { return index_of_char(h, ch, 0); }
int32_t NZString_LastIndexOfChar(ZObj *h, int32_t ch) { return index_of_char(h, ch, 1); }

int32_t NZString_IndexOfString(ZObj *h, ZObj *needle)
{
	if (!zstr_data(needle)) return -1;
	int n, m;
	const uint16_t *a = SU(h, &n), *b = SU(needle, &m);
	return find_units(a, n, b, m, 0);
}

int32_t NZString_LastIndexOfString(ZObj *h, ZObj *needle)
{
	if (!zstr_data(needle)) return -1;
	int n, m;
	const uint16_t *a = SU(h, &n), *b = SU(needle, &m);
	return find_units(a, n, b, m, 1);
}

ZObj *NZString_Substring(ZObj *h, int32_t start, int32_t end)
{
	int n;
	const uint16_t *a = SU(h, &n);
	if (!zstr_data(h) || start < 0 || end < start || end > n) return NULL;
	return zstr_u16(a + start, end - start);
}

ZObj *NZString_Concat(ZObj *s1, ZObj *s2, ZObj *s3, ZObj *s4, ZObj *s5, ZObj *s6)
{
	ZObj *parts[6] = { s1, s2, s3, s4, s5, s6 };
	int total = 0, k;
	for (k = 0; k < 6 && parts[k]; k++) {
		int n;
		SU(parts[k], &n);
		total += n;
	}
	uint16_t *u = malloc(((size_t)total + 1) * 2);
	int pos = 0;
	for (int i = 0; i < k; i++) {
		int n;
		const uint16_t *a = SU(parts[i], &n);
		memcpy(u + pos, a, (size_t)n * 2);
		pos += n;
	}
	ZObj *r = zstr_u16(u, total);
	free(u);
	return r;
}

static uint16_t lower_unit(uint16_t c)
{
	if (c < 0x80) return (c >= 'A' && c <= 'Z') ? c + 32 : c;
	if ((c >= 0xC0 && c <= 0xDE && c != 0xD7)) return c + 0x20;
	if (c >= 0x100 && c <= 0x137 && !(c & 1)) return c + 1;
	if (c >= 0x139 && c <= 0x148 && (c & 1)) return c + 1;
	if (c >= 0x14A && c <= 0x177 && !(c & 1)) return c + 1;
	if (c == 0x178) return 0xFF;
	if ((c == 0x179 || c == 0x17B || c == 0x17D)) return c + 1;
	if (c >= 0x391 && c <= 0x3AB && c != 0x3A2) return c + 0x20;
	if (c >= 0x410 && c <= 0x42F) return c + 0x20;
	if (c >= 0x400 && c <= 0x40F) return c + 0x50;
	return c;
}

static uint16_t upper_unit(uint16_t c)
{
	if (c < 0x80) return (c >= 'a' && c <= 'z') ? c - 32 : c;
	if ((c >= 0xE0 && c <= 0xFE && c != 0xF7)) return c - 0x20;
	if (c == 0xFF) return 0x178;
	if (c >= 0x101 && c <= 0x137 && (c & 1)) return c - 1;
	if (c >= 0x13A && c <= 0x148 && !(c & 1)) return c - 1;
	if (c >= 0x14B && c <= 0x177 && (c & 1)) return c - 1;
	if ((c == 0x17A || c == 0x17C || c == 0x17E)) return c - 1;
	if (c >= 0x3B1 && c <= 0x3CB && c != 0x3C2) return c - 0x20;
	if (c >= 0x430 && c <= 0x44F) return c - 0x20;
	if (c >= 0x450 && c <= 0x45F) return c - 0x50;
	return c;
}

static ZObj *map_units(ZObj *h, uint16_t (*fn)(uint16_t))
{
	int n;
	const uint16_t *a = SU(h, &n);
	uint16_t *u = malloc(((size_t)n + 1) * 2);
	for (int i = 0; i < n; i++) u[i] = fn(a[i]);
	ZObj *r = zstr_u16(u, n);
	free(u);
	return r;
}

ZObj *NZString_ToLower(ZObj *h) { return map_units(h, lower_unit); }
ZObj *NZString_ToUpper(ZObj *h) { return map_units(h, upper_unit); }

static int compare_units(ZObj *x, ZObj *y, int caseless)
{
	if (!zstr_data(x) || !zstr_data(y)) return zstr_data(x) ? 1 : (zstr_data(y) ? -1 : 0);
	int n, m;
	const uint16_t *a = SU(x, &n), *b = SU(y, &m);
	int k = n < m ? n : m;
	for (int i = 0; i < k; i++) {
		uint16_t c = a[i], d = b[i];
		if (caseless) { c = lower_unit(c); d = lower_unit(d); }
		if (c != d) return c < d ? -1 : 1;
	}
	return n < m ? -1 : (n > m ? 1 : 0);
}

int32_t NZString_CompareTo(ZObj *a, ZObj *b) { return compare_units(a, b, 0); }
int32_t NZString_CaselessCompareTo(ZObj *a, ZObj *b) { return compare_units(a, b, 1); }

static int is_space_unit(uint16_t c)
{
	return (c >= 0x09 && c <= 0x0D) || c == 0x20 || c == 0x85 || c == 0xA0 || c == 0x1680 ||
		(c >= 0x2000 && c <= 0x200A) || c == 0x2028 || c == 0x2029 || c == 0x202F ||
		c == 0x205F || c == 0x3000;
}

ZObj *NZString_Trim(ZObj *h)
{
	int n;
	const uint16_t *a = SU(h, &n);
	int s = 0, e = n;
	while (s < e && is_space_unit(a[s])) s++;
	while (e > s && is_space_unit(a[e - 1])) e--;
	return zstr_u16(a + s, e - s);
}

ZObj *NZString_UrlEncode(ZObj *h)
{
	ZStr *d = zstr_data(h);
	if (!d) return zstr("");
	static const char hex[] = "0123456789ABCDEF";
	char *out = malloc(d->bytes * 3 + 1);
	size_t k = 0;
	for (size_t i = 0; i < d->bytes; i++) {
		unsigned char c = (unsigned char)d->utf8[i];
		if (isalnum(c) || c == '-' || c == '_' || c == '.' || c == '~') {
			out[k++] = (char)c;
		} else {
			out[k++] = '%';
			out[k++] = hex[c >> 4];
			out[k++] = hex[c & 15];
		}
	}
	ZObj *r = zstr_n(out, k);
	free(out);
	return r;
}

static int hexval(int c)
{
	if (c >= '0' && c <= '9') return c - '0';
	if (c >= 'a' && c <= 'f') return c - 'a' + 10;
	if (c >= 'A' && c <= 'F') return c - 'A' + 10;
	return -1;
}

ZObj *NZString_UrlDecode(ZObj *h)
{
	ZStr *d = zstr_data(h);
	if (!d) return zstr("");
	char *out = malloc(d->bytes + 1);
	size_t k = 0;
	for (size_t i = 0; i < d->bytes; i++) {
		char c = d->utf8[i];
		if (c == '+') out[k++] = ' ';
		else if (c == '%' && i + 2 < d->bytes && hexval(d->utf8[i + 1]) >= 0 &&
			 hexval(d->utf8[i + 2]) >= 0) {
			out[k++] = (char)(hexval(d->utf8[i + 1]) * 16 + hexval(d->utf8[i + 2]));
			i += 2;
		} else out[k++] = c;
	}
	ZObj *r = zstr_n(out, k);
	free(out);
	return r;
}

/* reads an optionally signed decimal or 0x hex number from UTF-8 text */
static int parse_long_text(const char *s, int64_t *out, int whole)
{
	const char *p = s;
	while (*p && isspace((unsigned char)*p)) p++;
	int neg = 0;
	if (*p == '-' || *p == '+') { neg = *p == '-'; p++; }
	uint64_t v = 0;
	const char *start;
	if (p[0] == '0' && (p[1] == 'x' || p[1] == 'X') && isxdigit((unsigned char)p[2])) {
		p += 2;
		start = p;
		while (isxdigit((unsigned char)*p)) { v = v * 16 + (uint64_t)hexval(*p); p++; }
	} else {
		start = p;
		while (isdigit((unsigned char)*p)) { v = v * 10 + (uint64_t)(*p - '0'); p++; }
	}
	if (p == start) { *out = 0; return 0; }
	if (whole) {
		while (*p && isspace((unsigned char)*p)) p++;
		if (*p) { *out = 0; return 0; }
	}
	*out = neg ? -(int64_t)v : (int64_t)v;
	return 1;
}

int NZString_ParseLong(ZObj *h, int64_t *out, int32_t whole)
{
	int64_t v = 0;
	int ok = zstr_data(h) && parse_long_text(zstr_c(h), &v, whole);
	if (out) *out = v;
	return ok ? Z_OK : Z_FAIL;
}

int NZString_ParseHex(ZObj *h, int32_t limit, int64_t *out, int32_t whole)
{
	uint64_t v = 0;
	int ok = 0;
	if (zstr_data(h)) {
		const char *p = zstr_c(h);
		while (*p && isspace((unsigned char)*p)) p++;
		if (p[0] == '0' && (p[1] == 'x' || p[1] == 'X') && isxdigit((unsigned char)p[2])) p += 2;
		if (limit <= 0 || limit > 16) limit = 16;
		int k = 0;
		while (k < limit && isxdigit((unsigned char)*p)) { v = v * 16 + (uint64_t)hexval(*p); p++; k++; }
		ok = k > 0;
		if (ok && whole) {
			while (*p && isspace((unsigned char)*p)) p++;
			if (*p) ok = 0;
		}
	}
	if (out) *out = ok ? (int64_t)v : 0;
	return ok ? Z_OK : Z_FAIL;
}

int NZString_ParseFixed(ZObj *h, int32_t *out)
{
	int ok = 0;
	int64_t result = 0;
	if (zstr_data(h)) {
		const char *p = zstr_c(h);
		while (*p && isspace((unsigned char)*p)) p++;
		int neg = 0;
		if (*p == '-' || *p == '+') { neg = *p == '-'; p++; }
		int64_t ip = 0;
		int digits = 0;
		while (isdigit((unsigned char)*p)) { ip = ip * 10 + (*p - '0'); p++; digits++; }
		int64_t fnum = 0, fden = 1;
		if (*p == '.') {
			p++;
			while (isdigit((unsigned char)*p)) {
				if (fden < 1000000000LL) { fnum = fnum * 10 + (*p - '0'); fden *= 10; }
				p++;
				digits++;
			}
		}
		while (*p && isspace((unsigned char)*p)) p++;
		if (digits > 0 && !*p) {
			ok = 1;
			result = ip * 256 + (fnum * 256 + fden / 2) / fden;
			if (neg) result = -result;
		}
	}
	if (out) *out = ok ? (int32_t)result : 0;
	return ok ? Z_OK : Z_FAIL;
}

char *NZString_ToString(ZObj *h)
{
	ZStr *d = zstr_data(h);
	if (!d) return NULL;
	char *s = malloc(d->bytes + 1);
	memcpy(s, d->utf8, d->bytes + 1);
	return s;
}

void NZString_Release(char *p)
{
	free(p);
}

void NZString_Cleanup(void)
{
	/* atoms are immortal: nothing to collect */
}

/* ------------------------------------------------------------------------------------------ */
/* NZEnumerator_* (Core/Core.cs)                                                                */
/* ------------------------------------------------------------------------------------------ */

static ZEnumData *enum_of(ZObj *e)
{
	if (!zvalid(e) || e->free_fn != enum_free) return NULL;
	return e->data;
}

ZObj *NZEnumerator_GetManagedItemType(ZObj *e)
{
	ZEnumData *d = enum_of(e);
	return d ? d->item_type : NULL;
}

void NZEnumerator_Reset(ZObj *e)
{
	ZEnumData *d = enum_of(e);
	if (!d) return;
	pthread_mutex_lock(&e->lock);
	d->pos = -1;
	pthread_mutex_unlock(&e->lock);
}

uint8_t NZEnumerator_MoveNext(ZObj *e)
{
	ZEnumData *d = enum_of(e);
	if (!d) return 0;
	pthread_mutex_lock(&e->lock);
	if (d->pos < d->n) d->pos++;
	int more = d->pos < d->n;
	pthread_mutex_unlock(&e->lock);
	return (uint8_t)more;
}

ZObj *NZEnumerator_Current(ZObj *e)
{
	ZEnumData *d = enum_of(e);
	if (!d) return NULL;
	ZObj *r = NULL;
	pthread_mutex_lock(&e->lock);
	if (d->pos >= 0 && d->pos < d->n) r = zref(d->items[d->pos]);
	pthread_mutex_unlock(&e->lock);
	return r;
}

/* ------------------------------------------------------------------------------------------ */
/* NZList_* (Core/ZList.cs): any object with a ZList payload                                   */
/* ------------------------------------------------------------------------------------------ */

int32_t NZList_Count(ZObj *list)
{
	ZList *l = zlist_of(list);
	if (!l) return 0;
	pthread_mutex_lock(&list->lock);
	int n = l->n;
	pthread_mutex_unlock(&list->lock);
	return n;
}

ZObj *NZList_Item(ZObj *list, int32_t index)
{
	ZList *l = zlist_of(list);
	if (!l) return NULL;
	ZObj *r = NULL;
	pthread_mutex_lock(&list->lock);
	if (index >= 0 && index < l->n) r = zref(l->items[index]);
	pthread_mutex_unlock(&list->lock);
	return r;
}

/* the item type for an enumerator over items: their common type, else NULL (each item is then
 * inflated by its own type) */
static const char *common_type(ZObj **items, int n)
{
	ZObj *t = NULL;
	for (int i = 0; i < n; i++) {
		ZObj *it = items[i];
		ZObj *ty = zvalid(it) ? it->type : NULL;
		if (!ty) return NULL;
		if (t && ty != t) return NULL;
		t = ty;
	}
	return t ? zstr_c(t) : NULL;
}

ZObj *NZList_GetEnumerator(ZObj *list)
{
	ZList *l = zlist_of(list);
	ZObj **items = NULL;
	int n = 0;
	if (l) {
		pthread_mutex_lock(&list->lock);
		n = l->n;
		items = malloc(((size_t)n + 1) * sizeof *items);
		for (int i = 0; i < n; i++) items[i] = zref(l->items[i]);
		pthread_mutex_unlock(&list->lock);
	}
	ZObj *e = zenum_new(common_type(items, n), items, n);
	free(items);
	return e;
}

/* ------------------------------------------------------------------------------------------ */
/* NZHashtable_* (Core/ZHashtable.cs): entries are the object's ordinary fields                */
/* ------------------------------------------------------------------------------------------ */

ZObj *NZHashtable_Create(int32_t capacity)
{
	(void)capacity;     /* a hint only */
	return zobj_new(ZK_OTHER, "ZAP.Core.ZHashtable", NULL, NULL);
}

ZObj *NZHashtable_Copy(ZObj *other)
{
	ZObj *t = NZHashtable_Create(0);
	if (!zvalid(other)) return t;
	pthread_mutex_lock(&other->lock);
	ZField **tail = &t->fields;
	for (ZField *f = other->fields; f; f = f->next) {
		ZField *c = calloc(1, sizeof *c);
		c->name = f->name;
		c->type = f->type;
		c->v = f->v;
		if (f->type == ZF_OBJ) zref(f->v.o);
		*tail = c;
		tail = &c->next;
	}
	pthread_mutex_unlock(&other->lock);
	return t;
}

int32_t NZHashtable_Count(ZObj *t)
{
	if (!zvalid(t)) return 0;
	int n = 0;
	pthread_mutex_lock(&t->lock);
	for (ZField *f = t->fields; f; f = f->next) n++;
	pthread_mutex_unlock(&t->lock);
	return n;
}

void NZHashtable_Clear(ZObj *t)
{
	if (!zvalid(t)) return;
	pthread_mutex_lock(&t->lock);
	ZField *f = t->fields;
	t->fields = NULL;
	pthread_mutex_unlock(&t->lock);
	free_fields(f);
}

void NZHashtable_RemoveField(ZObj *t, ZObj *name)
{
	if (!zvalid(t) || !name) return;
	ZField *gone = NULL;
	pthread_mutex_lock(&t->lock);
	for (ZField **pp = &t->fields; *pp; pp = &(*pp)->next) {
		if ((*pp)->name == name) {
			gone = *pp;
			*pp = gone->next;
			gone->next = NULL;
			break;
		}
	}
	pthread_mutex_unlock(&t->lock);
	free_fields(gone);
}

ZObj *NZHashtable_GetEnumerator(ZObj *t)
{
	int n = NZHashtable_Count(t);
	ZObj **items = calloc((size_t)n + 1, sizeof *items);
	int k = 0;
	if (zvalid(t)) {
		pthread_mutex_lock(&t->lock);
		for (ZField *f = t->fields; f && k < n; f = f->next) items[k++] = f->name;
		pthread_mutex_unlock(&t->lock);
	}
	ZObj *e = zenum_new("ZAP.Core.ZString", items, k);
	free(items);
	return e;
}

ZObj *NZHashtable_GetValuesEnumerator(ZObj *t)
{
	int n = NZHashtable_Count(t);
	ZObj **items = calloc((size_t)n + 1, sizeof *items);
	int k = 0, all_text = 1;
	if (zvalid(t)) {
		pthread_mutex_lock(&t->lock);
		for (ZField *f = t->fields; f && k < n; f = f->next) {
			if (f->type == ZF_OBJ && zvalid(f->v.o) && f->v.o->kind != ZK_STRING) {
				items[k++] = zref(f->v.o);
				all_text = 0;
			} else {
				items[k++] = field_as_str(f);
			}
		}
		pthread_mutex_unlock(&t->lock);
	}
	ZObj *e = zenum_new(all_text ? "ZAP.Core.ZString" : NULL, items, k);
	free(items);
	return e;
}

/* ------------------------------------------------------------------------------------------ */
/* start-up, NZAP_*, NZ_Load, NZComponent_*                                                     */
/* ------------------------------------------------------------------------------------------ */

static pthread_once_t g_init_once = PTHREAD_ONCE_INIT;

static void init_statics(void)
{
	zstr("ZAP.Core.ZString");
	g_hashtable_type = zstr("ZAP.Core.ZHashtable");
}

void NZAP_InitStatics(void)
{
	pthread_once(&g_init_once, init_statics);
}

void NZ_Load(void)
{
	pthread_once(&g_init_once, init_statics);
	zlog("stand-in firmware loaded; device root %s", zroot());
}

void NZAP_LogStartupInfo(void)
{
	zlog("startup: device root %s, %zu string atoms, clock %lld ms", zroot(), g_tab_cnt,
	     (long long)znow_ms());
}

void NZAP_Exit(int32_t code)
{
	zlog("exit(%d)", (int)code);
	fflush(NULL);
	exit(code);
}

int32_t NZAP_DeviceInDevMode(void)
{
	return 0;
}

void NZAP_GetTime(int32_t id, int32_t *min, int32_t *max, int32_t *avg, int32_t *count)
{
	(void)id;           /* no timing statistics are kept */
	if (min) *min = 0;
	if (max) *max = 0;
	if (avg) *avg = 0;
	if (count) *count = 0;
}

void NZAP_Sync(void)
{
	fflush(NULL);
}

/* notices.c */
int zsleep_until_power(void);

void NZAP_Sleep(int32_t *wakeReason)
{
	/* the device sleeps until the power button is pressed (or a WiFi scan wakes it) */
	zlog("sleep: asleep until the power button is pressed");
	int reason = zsleep_until_power();
	zlog("sleep: woken by %s", reason == 10 ? "WiFi" : "the power button");
	if (wakeReason) *wakeReason = reason;   /* WakeReason: 4 power button, 10 WiFi */
}

/* coma: the device powers down; here the program ends */
void NZAP_EnterComaMode(void)
{
	zlog("coma mode: powering down, ending the process");
	fflush(NULL);
	exit(0);
}

void NZAP_Reboot(void)
{
	zlog("reboot requested: ending the process");
	fflush(NULL);
	exit(0);
}

void NZAP_ResetAllDefaults(void)
{
	zlog("reset to defaults requested");
	if (zreset_defaults_hook) zreset_defaults_hook();
}

static pthread_mutex_t g_run_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t g_run_cond = PTHREAD_COND_INITIALIZER;
static int g_running;

int NZComponent_InitAllNative(void)
{
	pthread_once(&g_init_once, init_statics);
	return Z_OK;
}

int NZComponent_ShutdownAllNative(void)
{
	return Z_OK;
}

void NZComponent_WaitForRunning(int32_t sleepInterval)
{
	(void)sleepInterval;
	pthread_mutex_lock(&g_run_lock);
	while (!g_running)
		pthread_cond_wait(&g_run_cond, &g_run_lock);
	pthread_mutex_unlock(&g_run_lock);
}

void NZComponent_NotifyRunning(void)
{
	pthread_mutex_lock(&g_run_lock);
	g_running = 1;
	pthread_cond_broadcast(&g_run_cond);
	pthread_mutex_unlock(&g_run_lock);
}

/* ------------------------------------------------------------------------------------------ */
/* NZDebug_* (Core/Core.cs)                                                                     */
/* ------------------------------------------------------------------------------------------ */

void NZDebug_WriteLine(ZObj *msg)
{
	zlog("debug: %s", zstr_c(msg));
}

void NZDebug_Panic(ZObj *msg)
{
	zlog("PANIC: %s", zstr_c(msg));
	fflush(NULL);
	abort();
}

void NZDebug_DumpStackTrace(void)
{
	zlog("stack trace requested (the stand-in has no native stacks to show)");
}

void NZDebug_DumpStackTraces(void)
{
	zlog("stack traces requested (the stand-in has no native stacks to show)");
}

ZObj *NZDebug_RegisterManagedCommand(ZObj *name, ZObj *desc)
{
	ZObj *c = zobj_new(ZK_OTHER, NULL, NULL, NULL);
	zset_str(c, "name", name);
	zset_str(c, "desc", desc);
	return c;
}

void NZDebugVariable_SetLong(ZObj *var, int64_t v)
{
	if (zvalid(var)) zset_i64(var, "value", v);
}

void NZDebugVariable_SetString(ZObj *var, ZObj *v)
{
	if (zvalid(var)) zset_str(var, "value", v);
}

/* ------------------------------------------------------------------------------------------ */
/* NZFixed_* (Core/Core.cs): 8.8 fixed point, angles in 256 units per turn                      */
/* ------------------------------------------------------------------------------------------ */

int32_t NZFixed_Sine(int32_t angle)
{
	return (int32_t)lround(sin((double)(angle & 255) * (2.0 * M_PI / 256.0)) * 256.0);
}

int32_t NZFixed_SquareRoot(int32_t v)
{
	if (v <= 0) return 0;
	uint64_t x = (uint64_t)v << 8, r = 0, bit = 1ull << 62;
	while (bit > x) bit >>= 2;
	while (bit) {
		if (x >= r + bit) { x -= r + bit; r = (r >> 1) + bit; }
		else r >>= 1;
		bit >>= 2;
	}
	return (int32_t)r;
}

/* exact decimal text of an 8.8 value, trailing fraction zeros dropped */
static void fixed_text(int32_t v, char *buf, size_t cap)
{
	int64_t a = v < 0 ? -(int64_t)v : v;
	int64_t ip = a >> 8;
	int64_t frac = (a & 255) * 390625;          /* eight decimal digits */
	if (!frac) {
		snprintf(buf, cap, "%s%lld", v < 0 ? "-" : "", (long long)ip);
		return;
	}
	char f[16];
	snprintf(f, sizeof f, "%08lld", (long long)frac);
	size_t n = strlen(f);
	while (n > 1 && f[n - 1] == '0') f[--n] = 0;
	snprintf(buf, cap, "%s%lld.%s", v < 0 ? "-" : "", (long long)ip, f);
}

ZObj *NZFixed_ToString(int32_t v)
{
	char buf[48];
	fixed_text(v, buf, sizeof buf);
	return zstr(buf);
}

/* ------------------------------------------------------------------------------------------ */
/* NZI18N_* (Core/ZI18N.cs): plain formatting with '.' and ',' as the separators                */
/* ------------------------------------------------------------------------------------------ */

typedef struct SBuf { char *p; size_t n, cap; } SBuf;

static void sb_putn(SBuf *b, const char *s, size_t n)
{
	if (b->n + n + 1 > b->cap) {
		b->cap = (b->n + n + 1) * 2 + 32;
		b->p = realloc(b->p, b->cap);
	}
	memcpy(b->p + b->n, s, n);
	b->n += n;
	b->p[b->n] = 0;
}

static void sb_puts(SBuf *b, const char *s) { sb_putn(b, s, strlen(s)); }

static void sb_printf(SBuf *b, const char *fmt, ...)
{
	char tmp[256];
	va_list ap;
	va_start(ap, fmt);
	vsnprintf(tmp, sizeof tmp, fmt, ap);
	va_end(ap);
	sb_puts(b, tmp);
}

static ZObj *sb_atom(SBuf *b)
{
	ZObj *r = zstr_n(b->p ? b->p : "", b->n);
	free(b->p);
	return r;
}

typedef struct NumSpec {
	int left, zero, plus, space, group;
	int width;
	int prec;           /* -1 when absent */
	int prec_forced;    /* precision written with a leading zero: exactly that many digits */
} NumSpec;

/* parses flags, width and precision after '%'; returns the position of the conversion char */
static const char *parse_numspec(const char *p, NumSpec *ns)
{
	memset(ns, 0, sizeof *ns);
	ns->prec = -1;
	for (;; p++) {
		if (*p == '-') ns->left = 1;
		else if (*p == '0') ns->zero = 1;
		else if (*p == '+') ns->plus = 1;
		else if (*p == ' ') ns->space = 1;
		else if (*p == ',' || *p == '\'') ns->group = 1;
		else if (*p == '#') ;
		else break;
	}
	while (isdigit((unsigned char)*p)) ns->width = ns->width * 10 + (*p++ - '0');
	if (*p == '.') {
		p++;
		ns->prec_forced = (*p == '0' && isdigit((unsigned char)p[1]));
		ns->prec = 0;
		while (isdigit((unsigned char)*p)) ns->prec = ns->prec * 10 + (*p++ - '0');
		if (ns->prec > 8) ns->prec = 8;
	}
	while (*p == 'l' || *p == 'h' || *p == 'L' || *p == 'q') p++;
	return p;
}

/* lays out sign, integer digits and fraction per the spec: with zero padding the width counts
 * the digits, point and fraction (not the sign or separators); otherwise the whole text */
static void put_number(SBuf *b, const NumSpec *ns, int neg, const char *idigits, const char *frac)
{
	size_t flen = frac && *frac ? strlen(frac) + 1 : 0;
	size_t ilen = strlen(idigits);
	int zpad = ns->zero && !ns->left;
	size_t want = 0;
	if (zpad && (size_t)ns->width > flen) want = (size_t)ns->width - flen;
	char *digits = malloc(ilen + want + 2);
	size_t pad = want > ilen ? want - ilen : 0;
	memset(digits, '0', pad);
	memcpy(digits + pad, idigits, ilen + 1);
	size_t dlen = pad + ilen;
	SBuf t = {0};
	if (neg) sb_puts(&t, "-");
	else if (ns->plus) sb_puts(&t, "+");
	else if (ns->space) sb_puts(&t, " ");
	for (size_t i = 0; i < dlen; i++) {
		sb_putn(&t, digits + i, 1);
		size_t rest = dlen - i - 1;
		if (ns->group && rest > 0 && rest % 3 == 0) sb_puts(&t, ",");
	}
	if (flen) { sb_puts(&t, "."); sb_puts(&t, frac); }
	free(digits);
	size_t tl = t.n;
	if (!zpad && (size_t)ns->width > tl && !ns->left)
		for (size_t i = tl; i < (size_t)ns->width; i++) sb_puts(b, " ");
	sb_putn(b, t.p ? t.p : "", tl);
	if (!zpad && (size_t)ns->width > tl && ns->left)
		for (size_t i = tl; i < (size_t)ns->width; i++) sb_puts(b, " ");
	free(t.p);
}

ZObj *NZI18N_FormatLongLong(ZObj *format, int64_t value)
{
	SBuf b = {0};
	const char *p = zstr_c(format);
	while (*p) {
		if (*p != '%') { sb_putn(&b, p++, 1); continue; }
		if (p[1] == '%') { sb_puts(&b, "%"); p += 2; continue; }
		NumSpec ns;
		const char *c = parse_numspec(p + 1, &ns);
		char digits[32];
		uint64_t a = value < 0 ? (uint64_t)0 - (uint64_t)value : (uint64_t)value;
		if (*c == 'd' || *c == 'i' || *c == 'u') {
			snprintf(digits, sizeof digits, "%llu", (unsigned long long)a);
			put_number(&b, &ns, value < 0, digits, NULL);
		} else if (*c == 'x' || *c == 'X') {
			snprintf(digits, sizeof digits, *c == 'x' ? "%llx" : "%llX", (unsigned long long)value);
			put_number(&b, &ns, 0, digits, NULL);
		} else {
			sb_putn(&b, p, (size_t)(c - p) + (*c ? 1 : 0));
			p = *c ? c + 1 : c;
			continue;
		}
		p = c + 1;
	}
	return sb_atom(&b);
}

ZObj *NZI18N_FormatNZFixed(ZObj *format, int32_t fixedValue)
{
	SBuf b = {0};
	const char *p = zstr_c(format);
	while (*p) {
		if (*p != '%') { sb_putn(&b, p++, 1); continue; }
		if (p[1] == '%') { sb_puts(&b, "%"); p += 2; continue; }
		NumSpec ns;
		const char *c = parse_numspec(p + 1, &ns);
		if (*c != 'f' && *c != 'd') {
			sb_putn(&b, p, (size_t)(c - p) + (*c ? 1 : 0));
			p = *c ? c + 1 : c;
			continue;
		}
		int64_t a = fixedValue < 0 ? -(int64_t)fixedValue : fixedValue;
		int digits = ns.prec < 0 ? 8 : ns.prec;
		int64_t scale = 1;
		for (int i = 0; i < digits; i++) scale *= 10;
		int64_t scaled = (a * scale * 2 + 256) / 512;      /* rounded half up */
		int64_t ip = scaled / scale, fp = scaled % scale;
		char idig[32], frac[16] = "";
		snprintf(idig, sizeof idig, "%lld", (long long)ip);
		if (digits > 0 && *c == 'f') {
			for (int i = digits - 1; i >= 0; i--) { frac[i] = (char)('0' + fp % 10); fp /= 10; }
			frac[digits] = 0;
			if (!ns.prec_forced) {
				size_t n = strlen(frac);
				while (n > 0 && frac[n - 1] == '0') frac[--n] = 0;
			}
		}
		put_number(&b, &ns, fixedValue < 0 && scaled, idig, frac);
		p = c + 1;
	}
	return sb_atom(&b);
}

ZObj *NZI18N_FormatPosition(ZObj *format, ZObj **args)
{
	SBuf b = {0};
	const char *p = zstr_c(format);
	while (*p) {
		if (p[0] == '%' && isdigit((unsigned char)p[1])) {
			int i = p[1] - '0';
			if (args) sb_puts(&b, zstr_c(args[i]));
			p += 2;
		} else if (p[0] == '%' && p[1] == '%') {
			sb_puts(&b, "%");
			p += 2;
		} else {
			sb_putn(&b, p++, 1);
		}
	}
	return sb_atom(&b);
}

static const char *const g_wday[] = { "Sunday", "Monday", "Tuesday", "Wednesday", "Thursday",
	"Friday", "Saturday" };
static const char *const g_month[] = { "January", "February", "March", "April", "May", "June",
	"July", "August", "September", "October", "November", "December" };

static const char *ordinal_suffix(int d)
{
	if (d % 100 >= 11 && d % 100 <= 13) return "th";
	switch (d % 10) {
	case 1: return "st";
	case 2: return "nd";
	case 3: return "rd";
	default: return "th";
	}
}

static void format_time(SBuf *b, const char *p, const struct tm *tm, int depth)
{
	int h12 = tm->tm_hour % 12 ? tm->tm_hour % 12 : 12;
	for (; *p; p++) {
		if (*p != '%' || !p[1]) { sb_putn(b, p, 1); continue; }
		p++;
		switch (*p) {
		case 'a': sb_printf(b, "%.3s", g_wday[tm->tm_wday]); break;
		case 'A': sb_puts(b, g_wday[tm->tm_wday]); break;
		case 'b': case 'h': sb_printf(b, "%.3s", g_month[tm->tm_mon]); break;
		case 'B': sb_puts(b, g_month[tm->tm_mon]); break;
		case 'c': if (depth < 2) format_time(b, "%m/%d/%y %I:%M:%S%p", tm, depth + 1); break;
		case 'C': if (depth < 2) format_time(b, "%I:%M:%S%p %A %B %O, %Y", tm, depth + 1); break;
		case 'x': if (depth < 2) format_time(b, "%m/%d/%y", tm, depth + 1); break;
		case 'X': if (depth < 2) format_time(b, "%A %B %O, %Y", tm, depth + 1); break;
		case 'd': sb_printf(b, "%02d", tm->tm_mday); break;
		case 'e': sb_printf(b, "%d", tm->tm_mday); break;
		case 'O': sb_printf(b, "%d%s", tm->tm_mday, ordinal_suffix(tm->tm_mday)); break;
		case 'H': sb_printf(b, "%02d", tm->tm_hour); break;
		case 'k': sb_printf(b, "%d", tm->tm_hour); break;
		case 'I': sb_printf(b, "%02d", h12); break;
		case 'i': case 'l': sb_printf(b, "%d", h12); break;
		case 'j': sb_printf(b, "%03d", tm->tm_yday + 1); break;
		case 'm': sb_printf(b, "%02d", tm->tm_mon + 1); break;
		case 'n': sb_printf(b, "%d", tm->tm_mon + 1); break;
		case 'M': sb_printf(b, "%02d", tm->tm_min); break;
		case 'p': sb_puts(b, tm->tm_hour < 12 ? "am" : "pm"); break;
		case 'P': sb_puts(b, tm->tm_hour < 12 ? "AM" : "PM"); break;
		case 'S': sb_printf(b, "%02d", tm->tm_sec); break;
		case 'u': sb_printf(b, "%d", tm->tm_wday ? tm->tm_wday : 7); break;
		case 'w': sb_printf(b, "%d", tm->tm_wday); break;
		case 'y': sb_printf(b, "%02d", tm->tm_year % 100); break;
		case 'Y': sb_printf(b, "%d", tm->tm_year + 1900); break;
		case '%': sb_puts(b, "%"); break;
		default: sb_putn(b, p - 1, 2); break;
		}
	}
}

ZObj *NZI18N_FormatTimeInSeconds(ZObj *format, uint32_t t)
{
	time_t tt = (time_t)t;
	struct tm tm;
	gmtime_r(&tt, &tm);
	SBuf b = {0};
	format_time(&b, zstr_c(format), &tm, 0);
	return sb_atom(&b);
}

/* durations: %h hours, %m / %M minutes of the hour (plain / two digits), %s / %S seconds of the
 * minute (plain / two digits), %t total minutes, %T total seconds, %f tenths, %% */
ZObj *NZI18N_FormatDuration(ZObj *format, int32_t ms)
{
	int neg = ms < 0;
	int64_t a = neg ? -(int64_t)ms : ms;
	int64_t secs = a / 1000;
	SBuf b = {0};
	const char *p = zstr_c(format);
	if (neg) sb_puts(&b, "-");
	for (; *p; p++) {
		if (*p != '%' || !p[1]) { sb_putn(&b, p, 1); continue; }
		p++;
		switch (*p) {
		case 'h': case 'H': sb_printf(&b, "%lld", (long long)(secs / 3600)); break;
		case 'm': sb_printf(&b, "%lld", (long long)(secs / 60 % 60)); break;
		case 'M': sb_printf(&b, "%02lld", (long long)(secs / 60 % 60)); break;
		case 's': sb_printf(&b, "%lld", (long long)(secs % 60)); break;
		case 'S': sb_printf(&b, "%02lld", (long long)(secs % 60)); break;
		case 't': sb_printf(&b, "%lld", (long long)(secs / 60)); break;
		case 'T': sb_printf(&b, "%lld", (long long)secs); break;
		case 'f': sb_printf(&b, "%lld", (long long)(a / 100 % 10)); break;
		case '%': sb_puts(&b, "%"); break;
		default: sb_putn(&b, p - 1, 2); break;
		}
	}
	return sb_atom(&b);
}

/* ------------------------------------------------------------------------------------------ */
/* NZTime_* (Core/ZTime.cs): a real millisecond clock; wall time may be set                    */
/* ------------------------------------------------------------------------------------------ */

static pthread_mutex_t g_time_lock = PTHREAD_MUTEX_INITIALIZER;
static int64_t g_wall_offset;   /* seconds added to the host clock by NZTime_SetTime */
static ZObj *g_timezone;

static int64_t wall_now(void)
{
	pthread_mutex_lock(&g_time_lock);
	int64_t off = g_wall_offset;
	pthread_mutex_unlock(&g_time_lock);
	return (int64_t)time(NULL) + off;
}

int64_t NZTime_Now(void)
{
	return znow_ms();
}

int32_t NZTime_IsValid(void)
{
	return 1;
}

static void alarm_wake(void);

int NZTime_SetTime(uint32_t utc)
{
	pthread_mutex_lock(&g_time_lock);
	g_wall_offset = (int64_t)utc - (int64_t)time(NULL);
	pthread_mutex_unlock(&g_time_lock);
	zlog("time set to %u", (unsigned)utc);
	zqueue_post(zevent_new("ZAP.Core.ZTimeSetEvent"));
	alarm_wake();
	return Z_OK;
}

ZObj *NZTime_GetTimeZone(void)
{
	pthread_mutex_lock(&g_time_lock);
	if (!g_timezone) {
		const char *tz = getenv("ZTIMEZONE");
		g_timezone = zstr(tz && *tz ? tz : "UTC0");
	}
	ZObj *r = g_timezone;
	pthread_mutex_unlock(&g_time_lock);
	return r;
}

int NZTime_SetTimeZone(ZObj *tz)
{
	if (!zstr_data(tz)) return Z_INVALIDARG;
	pthread_mutex_lock(&g_time_lock);
	g_timezone = tz;
	pthread_mutex_unlock(&g_time_lock);
	return Z_OK;
}

/* ------------------------------------------------------------------------------------------ */
/* NZAlarm* (Core/ZAlarm.cs): a timer thread posts ZAlarmWentOffEvent with alarm and context   */
/* ------------------------------------------------------------------------------------------ */

typedef struct ZAlarmData { ZObj *ctx; int64_t when; } ZAlarmData;

static pthread_mutex_t g_alarm_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t g_alarm_cond;
static int g_alarm_thread_started;
static ZObj **g_alarms;         /* pending alarms, each holding one reference */
static int g_alarm_n, g_alarm_cap;

static void alarm_free(ZObj *o)
{
	ZAlarmData *d = o->data;
	if (!d) return;
	zderef(d->ctx);
	free(d);
	o->data = NULL;
}

static void alarm_wake(void)
{
	pthread_mutex_lock(&g_alarm_lock);
	if (g_alarm_thread_started) pthread_cond_broadcast(&g_alarm_cond);
	pthread_mutex_unlock(&g_alarm_lock);
}

static void *alarm_thread(void *arg)
{
	(void)arg;
	pthread_mutex_lock(&g_alarm_lock);
	for (;;) {
		int64_t now = wall_now();
		int due = -1;
		int64_t next = INT64_MAX;
		for (int i = 0; i < g_alarm_n; i++) {
			ZAlarmData *d = g_alarms[i]->data;
			if (d->when <= now) { due = i; break; }
			if (d->when < next) next = d->when;
		}
		if (due >= 0) {
			ZObj *a = g_alarms[due];
			g_alarms[due] = g_alarms[--g_alarm_n];
			pthread_mutex_unlock(&g_alarm_lock);
			ZAlarmData *d = a->data;
			ZObj *ev = zevent_new("ZAP.Core.ZAlarmWentOffEvent");
			zset_obj(ev, "alarm", a);
			if (d->ctx) zset_obj(ev, "context", d->ctx);
			zderef(a);
			zqueue_post(ev);
			pthread_mutex_lock(&g_alarm_lock);
			continue;
		}
		/* wait at most a second at a time, so a changed wall clock is noticed */
		struct timespec ts;
		clock_gettime(CLOCK_MONOTONIC, &ts);
		ts.tv_sec += 1;
		pthread_cond_timedwait(&g_alarm_cond, &g_alarm_lock, &ts);
	}
	return NULL;
}

ZObj *NZAlarmManager_CreateAlarm(ZObj *ctx, uint32_t utc)
{
	ZAlarmData *d = calloc(1, sizeof *d);
	d->ctx = zvalid(ctx) ? zref(ctx) : NULL;
	d->when = utc;
	ZObj *a = zobj_new(ZK_OTHER, "ZAP.Core.ZAlarm", d, alarm_free);
	pthread_mutex_lock(&g_alarm_lock);
	if (!g_alarm_thread_started) {
		pthread_condattr_t ca;
		pthread_condattr_init(&ca);
		pthread_condattr_setclock(&ca, CLOCK_MONOTONIC);
		pthread_cond_init(&g_alarm_cond, &ca);
		pthread_condattr_destroy(&ca);
		pthread_t th;
		pthread_attr_t at;
		pthread_attr_init(&at);
		pthread_attr_setdetachstate(&at, PTHREAD_CREATE_DETACHED);
		pthread_create(&th, &at, alarm_thread, NULL);
		pthread_attr_destroy(&at);
		g_alarm_thread_started = 1;
	}
	if (g_alarm_n == g_alarm_cap) {
		g_alarm_cap = g_alarm_cap ? g_alarm_cap * 2 : 16;
		g_alarms = realloc(g_alarms, (size_t)g_alarm_cap * sizeof *g_alarms);
	}
	g_alarms[g_alarm_n++] = zref(a);
	pthread_cond_broadcast(&g_alarm_cond);
	pthread_mutex_unlock(&g_alarm_lock);
	return a;
}

int NZAlarm_Cancel(ZObj *a)
{
	if (!zvalid(a)) return Z_INVALIDARG;
	int found = 0;
	pthread_mutex_lock(&g_alarm_lock);
	for (int i = 0; i < g_alarm_n; i++) {
		if (g_alarms[i] == a) {
			g_alarms[i] = g_alarms[--g_alarm_n];
			found = 1;
			break;
		}
	}
	pthread_mutex_unlock(&g_alarm_lock);
	if (!found) return Z_ENOENT;
	zderef(a);
	return Z_OK;
}

/* ------------------------------------------------------------------------------------------ */
/* NZLog_* (Core/ZLog.cs): lines to stderr with the log ID                                      */
/* ------------------------------------------------------------------------------------------ */

static const char *const g_log_ids[] = { "GenericDebug", "Error", "Performance", "ZAppletError",
	"PowerManagement", "PowerManagerVerbose", "OppConnection", "IP", "DockVerbose", "MixMaster",
	"MixMaster_Verbose", "DRMVerbose", "UserSelection", "Preload", "PlaybackStarted",
	"PlaybackEnded", "VALROLIO_UPGRADE" };
#define LOG_ID_COUNT ((int)(sizeof g_log_ids / sizeof g_log_ids[0]))

static int32_t g_log_dest[64];
static int g_log_dest_init;
static pthread_mutex_t g_logdest_lock = PTHREAD_MUTEX_INITIALIZER;

static int32_t log_dest(int32_t id)
{
	pthread_mutex_lock(&g_logdest_lock);
	if (!g_log_dest_init) {
		for (int i = 0; i < 64; i++) g_log_dest[i] = 1;    /* Destination.Debug */
		g_log_dest_init = 1;
	}
	int32_t d = (id >= 0 && id < 64) ? g_log_dest[id] : 1;
	pthread_mutex_unlock(&g_logdest_lock);
	return d;
}

static void log_id_name(int32_t id, char *buf, size_t cap)
{
	if (id >= 0 && id < LOG_ID_COUNT) snprintf(buf, cap, "%s", g_log_ids[id]);
	else snprintf(buf, cap, "%d", (int)id);
}

ZObj *NZLog_Create(ZObj *name, int32_t upload, ZObj *uploadUri)
{
	ZObj *l = zobj_new(ZK_OTHER, NULL, NULL, NULL);
	zset_str(l, "name", zstr_data(name) ? name : zstr(""));
	zset_i32(l, "upload", upload);
	zset_str(l, "uploadUri", uploadUri);
	return l;
}

void NZLog_Clear(ZObj *log)
{
	(void)log;          /* nothing is kept: lines go straight to stderr */
}

void NZLog_Post(ZObj *log, int32_t id, ZObj *message)
{
	char idn[32];
	log_id_name(id, idn, sizeof idn);
	ZObj *name = NULL;
	if (zvalid(log)) NZObject_GetStringField(log, zstr("name"), &name);
	zlog("log %s [%s] %s", zstr_c(name), idn, zstr_c(message));
	int32_t upload = 0;
	if (zlog_upload_hook && zget_i32(log, "upload", &upload) && upload)
		zlog_upload_hook(log, message);
}

void NZLog_Log(int32_t id, ZObj *message)
{
	if (!log_dest(id)) return;
	char idn[32];
	log_id_name(id, idn, sizeof idn);
	zlog("log [%s] %s", idn, zstr_c(message));
}

int32_t NZLog_GetDestination(int32_t id)
{
	return log_dest(id);
}

void NZLog_SetDestination(int32_t id, int32_t destination)
{
	log_dest(0);
	pthread_mutex_lock(&g_logdest_lock);
	if (id >= 0 && id < 64) g_log_dest[id] = destination;
	pthread_mutex_unlock(&g_logdest_lock);
}

/* ------------------------------------------------------------------------------------------ */
/* NZLocale_* (Core/ZLocale.cs)                                                                 */
/* ------------------------------------------------------------------------------------------ */

static pthread_mutex_t g_locale_lock = PTHREAD_MUTEX_INITIALIZER;
static ZObj *g_locale_obj;
static ZObj *g_locale_code;

static const char *const g_locales[] = { "en-US" };

ZObj *NZLocale_Instance(void)
{
	pthread_mutex_lock(&g_locale_lock);
	if (!g_locale_obj) {
		g_locale_obj = zobj_new(ZK_OTHER, NULL, NULL, NULL);   /* kept for good */
		g_locale_code = zstr(g_locales[0]);
	}
	ZObj *r = zref(g_locale_obj);
	pthread_mutex_unlock(&g_locale_lock);
	return r;
}

ZObj *NZLocale_GetLocaleList(ZObj *locale)
{
	(void)locale;
	int n = (int)(sizeof g_locales / sizeof g_locales[0]);
	ZObj *items[8];
	int k = 0;
	for (int i = 0; i < n; i++) items[k++] = zstr(g_locales[i]);
	pthread_mutex_lock(&g_locale_lock);
	ZObj *cur = g_locale_code;
	pthread_mutex_unlock(&g_locale_lock);
	int known = 0;
	for (int i = 0; i < k; i++) if (items[i] == cur) known = 1;
	if (cur && !known) items[k++] = cur;
	return zenum_new("ZAP.Core.ZString", items, k);
}

ZObj *NZLocale_GetLocale(ZObj *locale)
{
	(void)locale;
	pthread_mutex_lock(&g_locale_lock);
	ZObj *r = g_locale_code ? g_locale_code : zstr(g_locales[0]);
	pthread_mutex_unlock(&g_locale_lock);
	return r;
}

int NZLocale_SetLocale(ZObj *locale, ZObj *code)
{
	(void)locale;
	ZStr *d = zstr_data(code);
	if (!d || d->len == 0) return Z_INVALIDARG;
	pthread_mutex_lock(&g_locale_lock);
	g_locale_code = code;
	pthread_mutex_unlock(&g_locale_lock);
	zlog("locale set to %s", zstr_c(code));
	return Z_OK;
}
