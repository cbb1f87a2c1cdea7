/*
 * Stand-in for the device firmware (lib__Internal.so), not the real firmware.
 * Area: storage — the registry (NZRegistry_*), URIs (NZUri_*), streams (NZStream_*) and string
 * tables (NZStringTable_Load).
 *
 * Registry: one object of kind ZK_REGISTRY whose fields are its keys, with text values. Defaults
 * come from <root>/assets/System/registry.txt, then the persisted changes from
 * <root>/zsm/registry.txt override them. Both files have one entry a line:
 *     key=value      the key holds value (an empty value is null)
 *     !key           (persisted file only) the key was deleted
 *     # ...          comment; blank lines are ignored
 * In keys and values a backslash escapes the next character ("\n" and "\r" give a line feed and
 * carriage return, anything else stands for itself), so "\\", "\=", "\!" and "\#" are literal.
 * Changes are written back to <root>/zsm/registry.txt as the difference from the defaults: keys
 * whose value differs from (or is absent in) the defaults, and "!key" for deleted defaults. A
 * lazy set marks the registry dirty and is written at the next non-lazy change, Commit, or exit.
 *
 * Streams wrap a POSIX file descriptor (kind ZK_STREAM). Errors are -1000 - errno, as in
 * ZResultCode (ENOENT -1002, EPERM -1001, EBADF -1009, ...).
 *
 * String tables: the .zsb files are not read; each slot gets a neutral placeholder naming its
 * table and slot number, e.g. "[ValrolioGizmoStrings.zsb #3]".
 */
#define _GNU_SOURCE
#include "zobj.h"

#include <errno.h>
#include <fcntl.h>
#include <fnmatch.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/mman.h>
#include <sys/stat.h>
#include <sys/types.h>
#include <unistd.h>

#define ZERR(e) (-1000 - (e))
#define Z_EINVALARG (-4)

/* ------------------------------------------------------------------------------------------ */
/* small text buffer                                                                           */

typedef struct Buf { char *p; size_t n, cap; } Buf;

static void buf_add(Buf *b, const char *s, size_t n)
{
	if (b->n + n + 1 > b->cap) {
		size_t cap = b->cap ? b->cap : 256;
		while (cap < b->n + n + 1)
			cap *= 2;
		char *p = realloc(b->p, cap);
		if (!p)
			return;
		b->p = p;
		b->cap = cap;
	}
	memcpy(b->p + b->n, s, n);
	b->n += n;
	b->p[b->n] = 0;
}

static void buf_adds(Buf *b, const char *s) { buf_add(b, s, strlen(s)); }

/* ------------------------------------------------------------------------------------------ */
/* directories                                                                                 */

/* creates every missing parent directory of path */
static void make_parents(const char *path)
{
	char *p = strdup(path);
	if (!p)
		return;
	for (char *s = p + 1; *s; s++) {
		if (*s != '/')
			continue;
		*s = 0;
		if (mkdir(p, 0777) != 0 && errno != EEXIST)
			zlog("store: mkdir %s: %s", p, strerror(errno));
		*s = '/';
	}
	free(p);
}

/* ------------------------------------------------------------------------------------------ */
/* registry                                                                                    */

typedef struct RegDefault { ZObj *key; ZObj *value; } RegDefault;

static pthread_once_t reg_once = PTHREAD_ONCE_INIT;
static ZObj *reg_obj;                /* the single registry; holds our own reference */
static RegDefault *reg_defs;         /* defaults as loaded (written once, then read-only) */
static int reg_ndefs;
static char *reg_saved_path;         /* <root>/zsm/registry.txt */
static pthread_mutex_t reg_file_mu = PTHREAD_MUTEX_INITIALIZER;  /* guards the file, reg_dirty */
static int reg_dirty;

/* parses one line "key=value" or "!key"; returns 1 for an entry, 0 to skip; *deleted for "!key".
 * Key and value are malloc'd (value NULL when empty). */
static int reg_parse_line(char *line, char **key, char **value, int *deleted)
{
	size_t len = strlen(line);
	while (len && (line[len - 1] == '\n' || line[len - 1] == '\r'))
		line[--len] = 0;
	char *s = line;
	while (*s == ' ' || *s == '\t')
		s++;
	if (!*s || *s == '#')
		return 0;
	*deleted = 0;
	if (*s == '!') {
		*deleted = 1;
		s++;
	}
	Buf k = {0}, v = {0};
	int in_value = 0;
	for (; *s; s++) {
		char c = *s;
		Buf *b = in_value ? &v : &k;
		if (c == '\\' && s[1]) {
			s++;
			c = *s == 'n' ? '\n' : *s == 'r' ? '\r' : *s;
			buf_add(b, &c, 1);
		} else if (c == '=' && !in_value) {
			in_value = 1;
		} else {
			buf_add(b, &c, 1);
		}
	}
	/* trailing blanks of a key are not part of it */
	while (k.n && (k.p[k.n - 1] == ' ' || k.p[k.n - 1] == '\t'))
		k.p[--k.n] = 0;
	if (!k.n || (!in_value && !*deleted)) {
		if (k.n)
			zlog("store: registry line without '=' ignored: %s", line);
		free(k.p);
		free(v.p);
		return 0;
	}
	*key = k.p;
	*value = v.n ? v.p : NULL;
	if (!v.n)
		free(v.p);
	return 1;
}

/* removes the fields of o whose names match pattern (fnmatch), or the one named exact; returns
 * how many */
static int reg_remove_matching(ZObj *o, const char *pattern, const char *exact)
{
	ZField *gone = NULL;
	int removed = 0;
	pthread_mutex_lock(&o->lock);
	ZField **pp = &o->fields;
	while (*pp) {
		ZField *f = *pp;
		const char *name = zstr_c(f->name);
		int hit = exact ? strcmp(name, exact) == 0 : fnmatch(pattern, name, 0) == 0;
		if (!hit) {
			pp = &f->next;
			continue;
		}
		*pp = f->next;
		f->next = gone;
		gone = f;
		removed++;
	}
	pthread_mutex_unlock(&o->lock);
	while (gone) {
		ZField *f = gone;
		gone = f->next;
		if (f->type == ZF_OBJ)
			zderef(f->v.o);
		free(f);
	}
	return removed;
}

static void reg_load_file(const char *path, int is_defaults)
{
	FILE *f = fopen(path, "r");
	if (!f) {
		if (is_defaults)
			zlog("store: no registry defaults at %s", path);
		return;
	}
	char *line = NULL;
	size_t cap = 0;
	int n = 0;
	while (getline(&line, &cap, f) >= 0) {
		char *key, *value;
		int deleted;
		if (!reg_parse_line(line, &key, &value, &deleted))
			continue;
		if (deleted) {
			if (!is_defaults)
				reg_remove_matching(reg_obj, NULL, key);
		} else {
			ZObj *v = value ? zstr(value) : NULL;
			zset_str(reg_obj, key, v);
			if (is_defaults) {
				RegDefault *d = realloc(reg_defs, sizeof *d * (reg_ndefs + 1));
				if (d) {
					reg_defs = d;
					int found = 0;
					ZObj *k = zstr(key);
					for (int i = 0; i < reg_ndefs; i++)
						if (reg_defs[i].key == k) {
							reg_defs[i].value = v;
							found = 1;
						}
					if (!found) {
						reg_defs[reg_ndefs].key = k;
						reg_defs[reg_ndefs].value = v;
						reg_ndefs++;
					}
				}
			}
		}
		n++;
		free(key);
		free(value);
	}
	free(line);
	fclose(f);
	zlog("store: registry: %d entries from %s", n, path);
}

static void buf_escaped(Buf *b, const char *s, int is_key)
{
	for (int first = 1; *s; s++, first = 0) {
		char c = *s;
		if (c == '\n')
			buf_adds(b, "\\n");
		else if (c == '\r')
			buf_adds(b, "\\r");
		else if (c == '\\' || (is_key && c == '=') ||
			 (is_key && first && (c == '!' || c == '#' || c == ' ' || c == '\t'))) {
			buf_add(b, "\\", 1);
			buf_add(b, &c, 1);
		} else
			buf_add(b, &c, 1);
	}
}

/* the text form of a field's value; NULL for a null string. Returns a static or given buffer. */
static const char *field_text(ZField *f, char *tmp, size_t n)
{
	switch (f->type) {
	case ZF_STR: return f->v.s ? zstr_c(f->v.s) : NULL;
	case ZF_I32: snprintf(tmp, n, "%d", (int)f->v.i32); return tmp;
	case ZF_I64: snprintf(tmp, n, "%lld", (long long)f->v.i64); return tmp;
	case ZF_TIME: snprintf(tmp, n, "%u", (unsigned)f->v.t); return tmp;
	default: return NULL;
	}
}

/* writes the changes since the defaults; caller holds reg_file_mu */
static int reg_write_locked(void)
{
	if (!reg_obj || !reg_saved_path)
		return Z_FAIL;
	Buf b = {0};
	buf_adds(&b, "# Registry changes over assets/System/registry.txt (key=value; !key = deleted).\n");
	char *seen = calloc(reg_ndefs + 1, 1);
	pthread_mutex_lock(&reg_obj->lock);
	for (ZField *f = reg_obj->fields; f; f = f->next) {
		char tmp[32];
		const char *val = field_text(f, tmp, sizeof tmp);
		int found = 0;
		ZObj *def = NULL;
		for (int i = 0; i < reg_ndefs; i++)
			if (reg_defs[i].key == f->name) {
				found = 1;
				def = reg_defs[i].value;
				if (seen)
					seen[i] = 1;
				break;
			}
		if (found) {
			const char *dv = def ? zstr_c(def) : NULL;
			int same = (!dv || !*dv) ? (!val || !*val) : (val && strcmp(dv, val) == 0);
			if (same)
				continue;
		}
		buf_escaped(&b, zstr_c(f->name), 1);
		buf_add(&b, "=", 1);
		if (val)
			buf_escaped(&b, val, 0);
		buf_add(&b, "\n", 1);
	}
	pthread_mutex_unlock(&reg_obj->lock);
	for (int i = 0; i < reg_ndefs; i++) {
		if (seen && seen[i])
			continue;
		buf_add(&b, "!", 1);
		buf_escaped(&b, zstr_c(reg_defs[i].key), 1);
		buf_add(&b, "\n", 1);
	}
	free(seen);

	int rc = Z_OK;
	size_t plen = strlen(reg_saved_path);
	char *tmp = malloc(plen + 8);
	if (!tmp) {
		free(b.p);
		return Z_FAIL;
	}
	snprintf(tmp, plen + 8, "%s.new", reg_saved_path);
	make_parents(reg_saved_path);
	FILE *f = fopen(tmp, "w");
	if (!f) {
		rc = ZERR(errno);
		zlog("store: cannot write %s: %s", tmp, strerror(errno));
	} else {
		if (b.n)
			fwrite(b.p, 1, b.n, f);
		if (fclose(f) != 0 || rename(tmp, reg_saved_path) != 0) {
			rc = ZERR(errno);
			zlog("store: cannot save %s: %s", reg_saved_path, strerror(errno));
		} else
			reg_dirty = 0;
	}
	free(tmp);
	free(b.p);
	return rc;
}

/* records a change: written now, or (lazy) at the next write, Commit or exit. A failed write is
 * logged and retried with the next change: the value stays set, so the setter still succeeds. */
static int reg_changed(int lazy)
{
	pthread_mutex_lock(&reg_file_mu);
	reg_dirty = 1;
	if (!lazy)
		reg_write_locked();
	pthread_mutex_unlock(&reg_file_mu);
	return Z_OK;
}

static void reg_at_exit(void)
{
	pthread_mutex_lock(&reg_file_mu);
	if (reg_dirty)
		reg_write_locked();
	pthread_mutex_unlock(&reg_file_mu);
}

/* NZObject_Set*Field on the registry (core) ends here */
static void reg_field_hook(ZObj *o, ZObj *name)
{
	(void)name;
	if (o == reg_obj)
		reg_changed(0);
}

static void reg_init(void)
{
	reg_obj = zobj_new(ZK_REGISTRY, "ZAP.Core.ZRegistry", NULL, NULL);
	char *defaults = zuri_path("asset:/System/registry.txt");
	reg_saved_path = zuri_path("zsm:/registry.txt");
	if (defaults)
		reg_load_file(defaults, 1);
	if (reg_saved_path)
		reg_load_file(reg_saved_path, 0);
	free(defaults);
	zfield_changed_hook = reg_field_hook;
	atexit(reg_at_exit);
}

static ZObj *registry(void)
{
	pthread_once(&reg_once, reg_init);
	return reg_obj;
}


ZObj *NZRegistry_GetRegistry(void)
{
	return zref(registry());
}

/* field names on the registry are keys; a registry-kind check keeps other objects usable */
static int reg_set(ZObj *o, ZObj *field, int lazy, int type, ZObj *s, int64_t n)
{
	ZObj *reg = registry();
	if (!o || !field)
		return Z_EINVALARG;
	if (!zvalid(o))
		return Z_EINVALARG;
	char tmp[32];
	switch (type) {
	case ZF_STR:
		zset_str(o, zstr_c(field), s);
		break;
	case ZF_TIME:
		snprintf(tmp, sizeof tmp, "%u", (unsigned)n);
		zset_str(o, zstr_c(field), zstr(tmp));
		break;
	default:
		snprintf(tmp, sizeof tmp, "%lld", (long long)n);
		zset_str(o, zstr_c(field), zstr(tmp));
		break;
	}
	return o == reg ? reg_changed(lazy) : Z_OK;
}

int NZRegistry_SetStringField(ZObj *o, ZObj *field, ZObj *value, int lazy)
{
	return reg_set(o, field, lazy, ZF_STR, value, 0);
}

int NZRegistry_SetLongField(ZObj *o, ZObj *field, int32_t value, int lazy)
{
	return reg_set(o, field, lazy, ZF_I32, NULL, value);
}

int NZRegistry_SetLongLongField(ZObj *o, ZObj *field, int64_t value, int lazy)
{
	return reg_set(o, field, lazy, ZF_I64, NULL, value);
}

int NZRegistry_SetTimeField(ZObj *o, ZObj *field, uint32_t value, int lazy)
{
	return reg_set(o, field, lazy, ZF_TIME, NULL, value);
}

/* patterns: "*" every key, "prefix.*" (any fnmatch pattern), else one exact key */
int NZRegistry_Delete(ZObj *o, ZObj *pattern)
{
	ZObj *reg = registry();
	if (!o || !pattern || !zvalid(o))
		return Z_EINVALARG;
	if (reg_remove_matching(o, zstr_c(pattern), NULL) && o == reg)
		return reg_changed(0);
	return Z_OK;
}

int NZRegistry_Commit(ZObj *o)
{
	(void)o;
	registry();
	pthread_mutex_lock(&reg_file_mu);
	if (reg_dirty)
		reg_write_locked();     /* a failure is logged; the values stay in memory */
	pthread_mutex_unlock(&reg_file_mu);
	return Z_OK;
}

/* puts the keys matching the pattern back to their initial state: the default value, or absent
 * when the defaults do not have the key */
int NZRegistry_SetInitial(ZObj *o, ZObj *pattern)
{
	ZObj *reg = registry();
	if (!o || !pattern || !zvalid(o))
		return Z_EINVALARG;
	if (o != reg)
		return Z_OK;
	const char *pat = zstr_c(pattern);
	reg_remove_matching(reg, pat, NULL);
	for (int i = 0; i < reg_ndefs; i++)
		if (fnmatch(pat, zstr_c(reg_defs[i].key), 0) == 0)
			zset_str(reg, zstr_c(reg_defs[i].key), reg_defs[i].value);
	return reg_changed(0);
}

static int cmp_atoms(const void *a, const void *b)
{
	return strcmp(zstr_c(*(ZObj *const *)a), zstr_c(*(ZObj *const *)b));
}

int NZRegistry_Keys(ZObj *o, ZObj *pattern, ZObj **out)
{
	registry();
	if (out)
		*out = NULL;
	if (!out || !o || !zvalid(o))
		return Z_EINVALARG;
	const char *pat = pattern ? zstr_c(pattern) : "*";
	int n = 0, cap = 16;
	ZObj **keys = malloc(sizeof *keys * cap);
	if (!keys)
		return Z_FAIL;
	pthread_mutex_lock(&o->lock);
	for (ZField *f = o->fields; f; f = f->next) {
		if (fnmatch(pat, zstr_c(f->name), 0) != 0)
			continue;
		if (n == cap) {
			ZObj **k = realloc(keys, sizeof *keys * cap * 2);
			if (!k)
				break;
			keys = k;
			cap *= 2;
		}
		keys[n++] = f->name;
	}
	pthread_mutex_unlock(&o->lock);
	qsort(keys, n, sizeof *keys, cmp_atoms);
	*out = zenum_new("ZAP.Core.ZString", keys, n);
	free(keys);
	return *out ? Z_OK : Z_FAIL;
}

/* ------------------------------------------------------------------------------------------ */
/* streams                                                                                     */

typedef struct ZStreamData { int fd; int access; } ZStreamData;

static void stream_free(ZObj *o)
{
	ZStreamData *d = o->data;
	if (!d)
		return;
	if (d->fd >= 0)
		close(d->fd);
	free(d);
	o->data = NULL;
}

static ZStreamData *stream_of(ZObj *o)
{
	if (!o || !zvalid(o) || o->kind != ZK_STREAM)
		return NULL;
	return o->data;
}

/* a +1 stream over fd, which it takes over; access 1 read, 2 write, 3 both */
ZObj *zstream_new_fd(int fd, int access)
{
	ZStreamData *d = malloc(sizeof *d);
	if (!d) {
		close(fd);
		return NULL;
	}
	d->fd = fd;
	d->access = access;
	return zobj_new(ZK_STREAM, "ZAP.Core.ZStream", d, stream_free);
}

/* a +1 read-only stream over a copy of len bytes */
ZObj *zstream_new_mem(const void *buf, size_t len)
{
	int fd = memfd_create("zstream", MFD_CLOEXEC);
	if (fd < 0)
		return NULL;
	const char *p = buf;
	size_t done = 0;
	while (done < len) {
		ssize_t w = write(fd, p + done, len - done);
		if (w <= 0) {
			if (w < 0 && errno == EINTR)
				continue;
			close(fd);
			return NULL;
		}
		done += (size_t)w;
	}
	lseek(fd, 0, SEEK_SET);
	return zstream_new_fd(fd, 1);
}

/* opens the file behind a URI; returns an fd, or a negative result code */
int zuri_open_fd(const char *uri, int access)
{
	if (!uri)
		return Z_ENOENT;
	if (access < 1 || access > 3)
		access = 1;
	char *path = zuri_path(uri);
	if (!path)
		return Z_ENOENT;
	if ((access & 2) && strncasecmp(uri, "asset:", 6) == 0) {
		free(path);
		return ZERR(EPERM);
	}
	int flags = access == 1 ? O_RDONLY : access == 2 ? (O_WRONLY | O_CREAT | O_TRUNC)
		: (O_RDWR | O_CREAT);
	if (access & 2)
		make_parents(path);
	int fd = open(path, flags | O_CLOEXEC, 0666);
	int rc = fd >= 0 ? fd : ZERR(errno);
	if (fd >= 0) {
		struct stat st;
		if (fstat(fd, &st) == 0 && S_ISDIR(st.st_mode)) {
			close(fd);
			rc = ZERR(EISDIR);
		}
	}
	free(path);
	return rc;
}

/* reads up to n bytes; the count, 0 at the end, or a negative result code */
int zstream_read(ZObj *o, void *buf, int n)
{
	ZStreamData *d = stream_of(o);
	if (!d)
		return ZERR(EBADF);
	if (n <= 0)
		return 0;
	if (!buf)
		return ZERR(EFAULT);
	pthread_mutex_lock(&o->lock);
	ssize_t r;
	if (d->fd < 0 || !(d->access & 1))
		r = ZERR(EBADF);
	else {
		do
			r = read(d->fd, buf, (size_t)n);
		while (r < 0 && errno == EINTR);
		if (r < 0)
			r = ZERR(errno);
	}
	pthread_mutex_unlock(&o->lock);
	return (int)r;
}

/* writes all n bytes; the count written, or a negative result code */
int zstream_write(ZObj *o, const void *buf, int n)
{
	ZStreamData *d = stream_of(o);
	if (!d)
		return ZERR(EBADF);
	if (n <= 0)
		return 0;
	if (!buf)
		return ZERR(EFAULT);
	pthread_mutex_lock(&o->lock);
	int done = 0, rc = 0;
	if (d->fd < 0 || !(d->access & 2))
		rc = ZERR(EBADF);
	while (!rc && done < n) {
		ssize_t w = write(d->fd, (const char *)buf + done, (size_t)(n - done));
		if (w < 0 && errno == EINTR)
			continue;
		if (w <= 0) {
			rc = w < 0 ? ZERR(errno) : ZERR(EIO);
			break;
		}
		done += (int)w;
	}
	pthread_mutex_unlock(&o->lock);
	return done ? done : rc;
}

int64_t NZStream_Length(ZObj *o)
{
	ZStreamData *d = stream_of(o);
	if (!d)
		return ZERR(EBADF);
	int64_t len;
	pthread_mutex_lock(&o->lock);
	struct stat st;
	if (d->fd < 0)
		len = ZERR(EBADF);
	else if (fstat(d->fd, &st) != 0)
		len = ZERR(errno);
	else if (S_ISREG(st.st_mode))
		len = st.st_size;
	else
		len = -1;               /* unknown length */
	pthread_mutex_unlock(&o->lock);
	return len;
}

static int stream_seekable(ZStreamData *d)
{
	return d->fd >= 0 && lseek(d->fd, 0, SEEK_CUR) >= 0;
}

int NZStream_CanRead(ZObj *o)
{
	ZStreamData *d = stream_of(o);
	return d && d->fd >= 0 && (d->access & 1) ? 1 : 0;
}

int NZStream_CanWrite(ZObj *o)
{
	ZStreamData *d = stream_of(o);
	return d && d->fd >= 0 && (d->access & 2) ? 1 : 0;
}

int NZStream_CanSeek(ZObj *o)
{
	ZStreamData *d = stream_of(o);
	if (!d)
		return 0;
	pthread_mutex_lock(&o->lock);
	int r = stream_seekable(d);
	pthread_mutex_unlock(&o->lock);
	return r;
}

/* origin: SeekOrigin Begin 0, Current 1, End 2; returns the new position or a result code */
int64_t NZStream_Seek(ZObj *o, int64_t pos, int origin)
{
	ZStreamData *d = stream_of(o);
	if (!d)
		return ZERR(EBADF);
	int whence = origin == 1 ? SEEK_CUR : origin == 2 ? SEEK_END : SEEK_SET;
	if (origin < 0 || origin > 2)
		return ZERR(EINVAL);
	pthread_mutex_lock(&o->lock);
	int64_t r;
	if (d->fd < 0)
		r = ZERR(EBADF);
	else {
		off_t p = lseek(d->fd, (off_t)pos, whence);
		r = p < 0 ? ZERR(errno) : (int64_t)p;
	}
	pthread_mutex_unlock(&o->lock);
	return r;
}

/* buf is the pinned managed byte[] (element 0) */
int NZStream_Read(ZObj *o, uint8_t *buf, int off, int len)
{
	if (off < 0 || len < 0)
		return ZERR(EINVAL);
	return zstream_read(o, buf ? buf + off : NULL, len);
}

int NZStream_Write(ZObj *o, const uint8_t *buf, int off, int len)
{
	if (off < 0 || len < 0)
		return ZERR(EINVAL);
	return zstream_write(o, buf ? buf + off : NULL, len);
}

/* closes the file; the object lives on until its last Deref */
void NZStream_Close(ZObj *o)
{
	ZStreamData *d = stream_of(o);
	if (!d)
		return;
	pthread_mutex_lock(&o->lock);
	if (d->fd >= 0)
		close(d->fd);
	d->fd = -1;
	pthread_mutex_unlock(&o->lock);
}

/* ------------------------------------------------------------------------------------------ */
/* URIs                                                                                        */

uint8_t NZUri_Exists(ZObj *uri)
{
	if (!uri)
		return 0;
	/* a service URI names an answer of the service (http.c sends it): it exists */
	if (strncasecmp(zstr_c(uri), "svc://", 6) == 0)
		return 1;
	char *path = zuri_path(zstr_c(uri));
	if (!path)
		return 0;
	struct stat st;
	int r = stat(path, &st) == 0;
	free(path);
	return r ? 1 : 0;
}

/* mode: FileAccess Read 1, Write 2 (created, truncated), ReadWrite 3 (created if absent) */
int NZUri_Open(ZObj **out, ZObj *uri, int mode)
{
	if (out)
		*out = NULL;
	if (!out)
		return Z_EINVALARG;
	if (!uri)
		return Z_ENOENT;
	if (mode < 1 || mode > 3)
		return ZERR(EINVAL);
	int fd = zuri_open_fd(zstr_c(uri), mode);
	if (fd < 0)
		return fd;
	*out = zstream_new_fd(fd, mode);
	return *out ? Z_OK : Z_FAIL;
}

/* removes a file (or an empty directory); ENOENT when there is nothing there */
int NZUri_Remove(ZObj *uri)
{
	if (!uri)
		return Z_ENOENT;
	const char *u = zstr_c(uri);
	char *path = zuri_path(u);
	if (!path)
		return Z_ENOENT;
	int rc = Z_OK;
	struct stat st;
	if (lstat(path, &st) != 0)
		rc = ZERR(errno);
	else if (strncasecmp(u, "asset:", 6) == 0)
		rc = ZERR(EPERM);
	else if (remove(path) != 0)
		rc = ZERR(errno);
	free(path);
	return rc;
}

/* ------------------------------------------------------------------------------------------ */
/* string tables                                                                               */

int NZStringTable_Load(ZObj *source, int version, int length, ZObj **strings)
{
	(void)version;          /* any version is accepted */
	if (length <= 0)
		return Z_OK;
	if (!strings)
		return Z_EINVALARG;
	const char *src = source ? zstr_c(source) : "";
	const char *name = strrchr(src, '/');
	name = name ? name + 1 : (strchr(src, ':') ? strchr(src, ':') + 1 : src);
	if (!*name)
		name = "strings";
	size_t cap = strlen(name) + 32;
	char *text = malloc(cap);
	if (!text)
		return Z_FAIL;
	for (int i = 0; i < length; i++) {
		snprintf(text, cap, "[%s #%d]", name, i);
		strings[i] = zref(zstr(text));
	}
	free(text);
	return Z_OK;
}
