/*
 * Stand-in for the device firmware (lib__Internal.so): not the real firmware. It gives the
 * managed code the natives it declares with [DllImport("__Internal")], doing real work where the
 * managed logic depends on it and keeping plain values elsewhere. This header is the common
 * object model every area file builds on.
 */
#ifndef ZOBJ_H
#define ZOBJ_H

#include <stdint.h>
#include <stddef.h>
#include <stdio.h>
#include <pthread.h>

#define Z_OK 0
#define Z_FAIL (-1)
#define Z_ENOENT (-1002)

typedef struct ZObj ZObj;
typedef void (*ZFreeFn)(ZObj *o);

enum ZKind { ZK_STRING = 1, ZK_PLAIN, ZK_REGISTRY, ZK_EVENT, ZK_CONTEXT, ZK_STREAM, ZK_XML,
	ZK_XMLNODE, ZK_ENUM, ZK_VIEW, ZK_TEXT, ZK_IMAGE, ZK_COLOR, ZK_SCREEN, ZK_ANIM, ZK_OTHER };

enum ZFieldType { ZF_STR = 1, ZF_I32, ZF_I64, ZF_OBJ, ZF_TIME };

typedef struct ZField {
	struct ZField *next;
	ZObj *name;             /* string atom */
	int type;
	union { ZObj *s; int32_t i32; int64_t i64; ZObj *o; uint32_t t; } v;
} ZField;

struct ZObj {
	uint32_t magic;
	int kind;
	int refs;               /* atomic; strings are immortal and ignore it */
	ZObj *type;             /* managed type name atom, or NULL */
	ZField *fields;         /* guarded by lock */
	pthread_mutex_t lock;
	ZFreeFn free_fn;        /* frees data's contents (not the ZObj) */
	void *data;             /* kind-specific payload */
};

/* strings (interned, immortal atoms; equal content gives the same pointer) */
typedef struct ZStr { char *utf8; size_t bytes; uint16_t *u16; int len; } ZStr;
ZObj *zstr(const char *utf8);
ZObj *zstr_n(const char *utf8, size_t bytes);
ZObj *zstr_u16(const uint16_t *u16, int len);
const char *zstr_c(ZObj *s);                /* UTF-8 text, "" for NULL */
ZStr *zstr_data(ZObj *s);

/* objects */
ZObj *zobj_new(int kind, const char *managed_type, void *data, ZFreeFn free_fn); /* refs = 1 */
ZObj *zref(ZObj *o);                        /* NULL-safe; returns o */
int zderef(ZObj *o);                        /* NULL-safe; 1 if destroyed */

/* fields (name is a C string; values borrowed, the object takes its own references) */
void zset_str(ZObj *o, const char *name, ZObj *s);
void zset_i32(ZObj *o, const char *name, int32_t v);
void zset_i64(ZObj *o, const char *name, int64_t v);
void zset_obj(ZObj *o, const char *name, ZObj *v);
ZField *zget(ZObj *o, ZObj *name_atom);     /* caller holds o->lock or accepts a racy read */
int zget_i32(ZObj *o, const char *name, int32_t *out); /* 1 if found (coerces str/i64) */
ZObj *zget_obj(ZObj *o, const char *name);  /* an object field (+1), NULL if none */
ZObj *zget_str(ZObj *o, const char *name);  /* a string field (an atom), NULL if none */
ZObj *ztree_item(const char *type, const char *name, ZObj *content); /* a data-tree item */
void zitem_changed(ZObj *o);                /* posts a ZDataChangedEvent to o's _observer */

/* time, events, root */
int64_t znow_ms(void);                      /* monotonic-ish ms clock, same as NZTime_Now */
ZObj *zevent_new(const char *managed_type); /* kind ZK_EVENT, field time = znow_ms() */
void zqueue_post(ZObj *event);              /* takes over the caller's reference */
const char *zroot(void);                    /* device root: $MEDIAROOT, else ".." */
/* maps asset:/X, zsm:/X, file:///X to a file path (malloc'd), NULL if not mappable */
char *zuri_path(const char *uri);
/* cuts a line of a sample data file at its end and at tabs: up to max columns, their count */
int ztab_split(char *line, char **col, int max);

/* the calling thread's context (borrowed; events.c) and the display's view tree dump (render.c) */
ZObj *zcontext_current(void);
void zrender_dump(FILE *out);

/* logging to stderr, one line */
void zlog(const char *fmt, ...);

/* --- added by core --- */
/* Called after NZObject_Set*Field changed a field of an object of kind ZK_REGISTRY (set by the
 * registry area for persistence; NULL by default). Not called by the zset_* helpers. */
extern void (*zfield_changed_hook)(ZObj *o, ZObj *name);
/* Called by NZAP_ResetAllDefaults (set by the registry area; NULL by default). */
extern void (*zreset_defaults_hook)(void);
/* an object (kind ZK_OTHER) whose fields the managed code sets (NZObject_Set*Field) is told of
 * each change through fn, kept in its field "_onset" */
typedef void (*ZFieldSetFn)(ZObj *o, ZObj *name);
void zwatch_fields(ZObj *o, ZFieldSetFn fn);
/* Called by NZLog_Post for a log made with upload on, with its line (set by the area that uploads
 * logs, radio.c; NULL by default). */
extern void (*zlog_upload_hook)(ZObj *log, ZObj *line);

/* enumerator (kind ZK_ENUM): items are taken over (+1 each, the array is copied), item_type is
 * the managed type name of the items (e.g. "ZAP.Core.ZString") */
ZObj *zenum_new(const char *item_type, ZObj **items, int n);

/* list payload for kind ZK_OTHER objects that want one; NZList_* work on any such object */
typedef struct ZList { ZObj **items; int n, cap; } ZList;
ZObj *zlist_new(const char *managed_type);  /* refs = 1, empty list */
void zlist_add(ZObj *list, ZObj *item);     /* item borrowed: the list takes its own reference */
ZList *zlist_of(ZObj *o);                   /* the list payload, or NULL if o has none */

/* true if o looks like a live object (non-NULL, magic intact) */
int zvalid(ZObj *o);
#define ZMAGIC 0x5A4F424Au


/* --- added by store (store.c, xml.c) --- */
/* opens the file behind a URI (access 1 read, 2 write: created and truncated, 3 read/write:
 * created if absent; parents created on write; asset:/ is read-only): an fd, or a negative
 * result code (-1000 - errno, e.g. Z_ENOENT) */
int zuri_open_fd(const char *uri, int access);
ZObj *zstream_new_fd(int fd, int access);   /* +1 stream (kind ZK_STREAM) taking over fd */
ZObj *zstream_new_mem(const void *buf, size_t len); /* +1 read-only stream over a copy */
int zstream_read(ZObj *s, void *buf, int n);        /* count, 0 at the end, or < 0 code */
int zstream_write(ZObj *s, const void *buf, int n); /* count written, or < 0 code */
/* parses an XML text into element nodes: the +1 root node (kind ZK_XMLNODE), or NULL */
ZObj *zxml_parse_mem(const char *buf, size_t len, int *rc);


/* --- added by device (device.c) --- */
/* a device event of standard input: what is "dock", "headphones", "usb", "card" (on: docked,
 * plugged in, connected, inserted) or "battery" (value: percent, on: charging) */
void zdevice_event(const char *what, int on, int value);
/* 0 while the display is off or asleep */
int zdevice_display_on(void);
/* a data list changed (update: Insert 0, Delete 1, Replace 2, at pos, n items): its reader hears it */
void zdatalist_changed(ZObj *list, int update, int pos, int n);
/* a data list that loads: its ZDataStatus is its field "_status" (Ready without one), and its
 * Refresh calls fn (kept in its field "_refresh"), which loads it again */
typedef void (*ZDataRefreshFn)(ZObj *list);
void zdatalist_loads(ZObj *list, ZDataRefreshFn fn);

/* --- added by radio (radio.c) --- */
/* the data tree's folder Radio (borrowed: kept by radio.c for the run) */
ZObj *zradio_tree(void);

/* --- added by catalog (catalog.c) --- */
/* the data tree's Catalog folder: Catalog/Music, the music catalog (+1) */
ZObj *zcatalog_tree(void);

/* --- added by community (community.c) --- */
/* the data tree's Community folder (+1) */
ZObj *zcommunity_tree(void);
/* a line of standard input telling what another user does (invite, online, offline,
 * recommend): 1 if it is one */
int zcommunity_line(const char *cmd, const char *id, const char *arg);

#endif
