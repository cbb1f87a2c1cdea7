/*
 * Stand-in for the device firmware (lib__Internal.so): not the real firmware.
 * Area: media lists and their iterators (NZMediaList_*, NZMediaListIterator_*,
 * NZNestedListIter_*).
 *
 * A media list is a zlist_new("ZAP.MediaUtils.ZMediaList") object, so the NZList_* natives of
 * core.c (Count, Item, GetEnumerator) read the same items. The list holds +1 on each item; items
 * are compared by identity. Lists are flat and never lazy: adding or inserting a source list
 * copies its items in. What a list needs beyond its items (its name, the count of listeners to
 * its changes, its live iterators) sits in a small object kept in the list's field "_medialist",
 * which the list frees with its fields.
 *
 * An iterator is parked before the first item (Begin), on an item, or parked after the last
 * (End). It keeps a weak link to its list (a list is destroyed by its last Deref even while
 * iterators on it live; they then act as on an empty list), except the iterators of
 * NZMediaList_IteratorFor, which own the copy they walk. A shuffled iterator walks an order of
 * its own (walk position -> list index); the list itself is never reordered. When the list
 * changes, every iterator keeps its item; one whose item is removed moves on to the next item
 * of its walk, or parks at End. Items inserted while an iterator is shuffled join the end of its
 * walk.
 *
 * A nested list iterator has one layer here: its root and tail iterator are the same media list
 * iterator.
 *
 * Listeners: NZMediaList_ChangeNoisy > 0 makes a list post a ZMediaListChangeEvent (List, Delta:
 * the change of its count) for each change; NZMediaListIterator_ChangeNoisy > 0 makes an
 * iterator post a ZMediaListIteratorChangeEvent (Iterator, and Before, At, After: the change in
 * the number of items before it, at it (-1: its item went) and after it).
 */
#include "zobj.h"

#include <limits.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

#define Z_INVALIDARG (-4)
#define META_FIELD "_medialist"
#define LIST_TYPE "ZAP.MediaUtils.ZMediaList"

enum { AT_BEGIN, AT_ITEM, AT_END };
enum { UNSHUFFLE, SHUFFLE_AFTER, SHUFFLE_BEFORE_AND_AFTER, SHUFFLE_ALL_CURRENT_TO_START,
	SHUFFLE_AND_REWIND };

/* One lock for every media list's iterators and extra data. Never held while an object that may
 * be a list or an iterator is released (their free functions take it): such releases and the
 * event posts go through an Out and happen after unlocking. Lock order: g_ml, then a list's
 * own lock. */
static pthread_mutex_t g_ml = PTHREAD_MUTEX_INITIALIZER;

typedef struct MLMeta {
	ZObj *name;             /* string atom or NULL */
	int noisy;
	ZObj **iters;           /* weak: the live iterators on the list */
	int niters, cap;
} MLMeta;

typedef struct MLIter {
	ZObj *list;             /* weak; NULL once the list is gone */
	MLMeta *meta;           /* the list's, NULL once the list is gone */
	ZObj *owned;            /* +1 on the list when the iterator owns it (IteratorFor) */
	int state, pos;         /* pos: walk position, when on an item */
	int mode;               /* ZShuffleMode */
	int *order;             /* walk position -> list index, when shuffled; NULL otherwise */
	int norder;
	int noisy;
} MLIter;

typedef struct MLNested {
	ZObj *iter;             /* +1: the root (and tail) media list iterator */
} MLNested;

/* what to do once g_ml is released: objects to release, events to post */
typedef struct Out {
	ZObj **rel;
	int nrel, caprel;
	ZObj **evs;
	int nev, capev;
} Out;

static void meta_free(ZObj *o);
static void iter_free(ZObj *o);
static void nested_free(ZObj *o);

static void push(ZObj ***arr, int *n, int *cap, ZObj *o)
{
	if (*n == *cap) {
		*cap = *cap ? *cap * 2 : 8;
		*arr = realloc(*arr, (size_t)*cap * sizeof **arr);
	}
	(*arr)[(*n)++] = o;
}

static void out_rel(Out *out, ZObj *o)
{
	if (o) push(&out->rel, &out->nrel, &out->caprel, o);
}

static void out_ev(Out *out, ZObj *ev)
{
	push(&out->evs, &out->nev, &out->capev, ev);
}

/* call with g_ml released */
static void out_flush(Out *out)
{
	for (int i = 0; i < out->nev; i++) zqueue_post(out->evs[i]);
	for (int i = 0; i < out->nrel; i++) zderef(out->rel[i]);
	free(out->evs);
	free(out->rel);
	memset(out, 0, sizeof *out);
}

/* a reference to o unless o is already being destroyed (its memory must still be valid) */
static ZObj *try_ref(ZObj *o)
{
	int r = __atomic_load_n(&o->refs, __ATOMIC_SEQ_CST);
	while (r > 0)
		if (__atomic_compare_exchange_n(&o->refs, &r, r + 1, 0, __ATOMIC_SEQ_CST, __ATOMIC_SEQ_CST))
			return o;
	return NULL;
}

static uint64_t g_rng;

/* a random number below n (n > 0); caller holds g_ml */
static int rnd(int n)
{
	if (!g_rng)
		g_rng = ((uint64_t)time(NULL) << 20) ^ (uint64_t)getpid() ^ (uint64_t)(uintptr_t)&g_rng;
	g_rng ^= g_rng >> 12;
	g_rng ^= g_rng << 25;
	g_rng ^= g_rng >> 27;
	return (int)(((g_rng * 0x2545F4914F6CDD1Dull) >> 33) % (uint64_t)n);
}

/* shuffles a[0..n); for n >= 2 the result always differs from the order it had */
static void shuffle_ints(int *a, int n)
{
	if (n < 2) return;
	int *old = malloc((size_t)n * sizeof *old);
	memcpy(old, a, (size_t)n * sizeof *a);
	for (int i = n - 1; i > 0; i--) {
		int j = rnd(i + 1), t = a[i];
		a[i] = a[j];
		a[j] = t;
	}
	if (memcmp(old, a, (size_t)n * sizeof *a) == 0) {
		int t = a[0];
		a[0] = a[1];
		a[1] = t;
	}
	free(old);
}

/* ------------------------------------------------------------------------------------------ */
/* lists                                                                                        */
/* ------------------------------------------------------------------------------------------ */

static int count_of(ZObj *list)
{
	ZList *l = zlist_of(list);
	if (!l) return 0;
	pthread_mutex_lock(&list->lock);
	int n = l->n;
	pthread_mutex_unlock(&list->lock);
	return n;
}

static int duration_of(ZObj *item)
{
	int32_t v;
	return zget_i32(item, "duration", &v) && v > 0 ? v : 0;
}

/* the list's extra data, made on first need; caller holds g_ml */
static MLMeta *meta_of(ZObj *list, int create)
{
	ZObj *m = NULL;
	pthread_mutex_lock(&list->lock);
	ZField *f = zget(list, zstr(META_FIELD));
	if (f && f->type == ZF_OBJ && zvalid(f->v.o) && f->v.o->free_fn == meta_free)
		m = f->v.o;
	pthread_mutex_unlock(&list->lock);
	if (m) return m->data;
	if (!create) return NULL;
	MLMeta *d = calloc(1, sizeof *d);
	m = zobj_new(ZK_OTHER, NULL, d, meta_free);
	zset_obj(list, META_FIELD, m);
	zderef(m);              /* the list's field keeps it */
	return d;
}

/* runs while the list is destroyed: its iterators lose it */
static void meta_free(ZObj *o)
{
	MLMeta *d = o->data;
	if (!d) return;
	pthread_mutex_lock(&g_ml);
	for (int i = 0; i < d->niters; i++) {
		MLIter *it = d->iters[i]->data;
		it->list = NULL;
		it->meta = NULL;
	}
	pthread_mutex_unlock(&g_ml);
	free(d->iters);
	free(d);
	o->data = NULL;
}

static MLIter *iter_of(ZObj *o)
{
	return zvalid(o) && o->free_fn == iter_free ? o->data : NULL;
}

static MLNested *nested_of(ZObj *o)
{
	return zvalid(o) && o->free_fn == nested_free ? o->data : NULL;
}

/* list index of walk position w */
static int li_of(MLIter *it, int w)
{
	return it->order ? it->order[w] : w;
}

/* the list index an iterator stands on: -1 parked at Begin, INT_MAX parked at End; caller holds
 * g_ml */
static int iter_li(ZObj *o)
{
	MLIter *it = iter_of(o);
	if (!it || it->state == AT_BEGIN) return -1;
	if (it->state == AT_END) return INT_MAX;
	if (it->order && it->pos >= it->norder) return INT_MAX;
	return li_of(it, it->pos);
}

/* queues an iterator change event if someone listens; caller holds g_ml */
static void iter_changed(ZObj *io, MLIter *it, int before, int at, int after, Out *out)
{
	if (it->noisy <= 0 || (!before && !at && !after) || !try_ref(io)) return;
	ZObj *ev = zevent_new("ZAP.MediaUtils.ZMediaListIteratorChangeEvent");
	zset_obj(ev, "Iterator", io);
	zset_i32(ev, "Before", before);
	zset_i32(ev, "At", at);
	zset_i32(ev, "After", after);
	out_ev(out, ev);
	out_rel(out, io);
}

/* queues a list change event if someone listens; caller holds g_ml and a reference to list */
static void list_changed(ZObj *list, int delta, Out *out)
{
	MLMeta *m = meta_of(list, 0);
	if (!m || m->noisy <= 0) return;
	ZObj *ev = zevent_new("ZAP.MediaUtils.ZMediaListChangeEvent");
	zset_obj(ev, "List", list);
	zset_i32(ev, "Delta", delta);
	out_ev(out, ev);
}

/* inserts c items at index, taking over their references; caller holds g_ml and checked index */
static void ins(ZObj *list, int index, ZObj **items, int c, Out *out)
{
	ZList *l = zlist_of(list);
	if (c <= 0) return;
	pthread_mutex_lock(&list->lock);
	int n = l->n;
	if (l->n + c > l->cap) {
		while (l->n + c > l->cap) l->cap = l->cap ? l->cap * 2 : 8;
		l->items = realloc(l->items, (size_t)l->cap * sizeof *l->items);
	}
	memmove(&l->items[index + c], &l->items[index], (size_t)(n - index) * sizeof *l->items);
	memcpy(&l->items[index], items, (size_t)c * sizeof *items);
	l->n += c;
	pthread_mutex_unlock(&list->lock);

	MLMeta *m = meta_of(list, 0);
	for (int k = 0; m && k < m->niters; k++) {
		ZObj *io = m->iters[k];
		MLIter *it = io->data;
		int before = 0, after = 0;
		if (it->order) {
			/* the new items join the end of the walk */
			it->order = realloc(it->order, (size_t)(it->norder + c) * sizeof *it->order);
			for (int w = 0; w < it->norder; w++)
				if (it->order[w] >= index) it->order[w] += c;
			for (int i = 0; i < c; i++) it->order[it->norder++] = index + i;
			if (it->state == AT_END) before = c; else after = c;
		} else if (it->state == AT_ITEM && it->pos >= index) {
			it->pos += c;
			before = c;
		} else if (it->state == AT_END) {
			before = c;
		} else {
			after = c;
		}
		iter_changed(io, it, before, 0, after, out);
	}
	list_changed(list, c, out);
}

/* removes the c items at index (released later through out); caller holds g_ml and checked the
 * range */
static void del(ZObj *list, int index, int c, Out *out)
{
	ZList *l = zlist_of(list);
	if (c <= 0) return;
	pthread_mutex_lock(&list->lock);
	int n = l->n;
	for (int i = 0; i < c; i++) out_rel(out, l->items[index + i]);
	memmove(&l->items[index], &l->items[index + c], (size_t)(n - index - c) * sizeof *l->items);
	l->n -= c;
	pthread_mutex_unlock(&list->lock);

	MLMeta *m = meta_of(list, 0);
	for (int k = 0; m && k < m->niters; k++) {
		ZObj *io = m->iters[k];
		MLIter *it = io->data;
		int nw = it->order ? it->norder : n;
		int cur = it->state == AT_BEGIN ? -1 : it->state == AT_END ? nw : it->pos;
		int before = 0, at = 0, after = 0, kept = 0, kept_before = 0;
		for (int w = 0; w < nw; w++) {
			int li = li_of(it, w);
			if (li >= index && li < index + c) {
				if (w < cur) before--;
				else if (w == cur) at = -1;
				else after--;
				continue;
			}
			if (it->order) it->order[kept] = li >= index + c ? li - c : li;
			kept++;
			if (w < cur) kept_before++;
		}
		if (it->order) it->norder = kept;
		/* the iterator keeps its item, or moves on to the next one of its walk */
		if (it->state == AT_ITEM) {
			it->pos = kept_before;
			if (it->pos >= kept) it->state = AT_END;
		}
		iter_changed(io, it, before, at, after, out);
	}
	list_changed(list, -c, out);
}

/* finds item from start in a direction (>= 0 forward, < 0 backward): its index or -1 */
static int find(ZObj *list, ZObj *item, int start, int dir)
{
	ZList *l = zlist_of(list);
	int r = -1;
	if (!l) return -1;
	pthread_mutex_lock(&list->lock);
	if (dir >= 0) {
		for (int i = start < 0 ? 0 : start; i < l->n; i++)
			if (l->items[i] == item) { r = i; break; }
	} else {
		for (int i = start >= l->n ? l->n - 1 : start; i >= 0; i--)
			if (l->items[i] == item) { r = i; break; }
	}
	pthread_mutex_unlock(&list->lock);
	return r;
}

/* the start of a search from an iterator: parked at Begin, forward from 0 (backward finds
 * nothing); parked at End, backward from the last item (forward finds nothing) */
static int search_start(ZObj *at, int dir, int n)
{
	int li = iter_li(at);
	if (dir >= 0) return li < 0 ? 0 : li;
	return li == INT_MAX ? n - 1 : li;
}

/* where an insert at an iterator goes: before its item, at 0 parked at Begin, at the end parked
 * at End */
static int insert_index(ZObj *at, int n)
{
	int li = iter_li(at);
	if (li < 0) return 0;
	return li > n ? n : li;
}

ZObj *NZMediaList_New(void)
{
	ZObj *list = zlist_new(LIST_TYPE);
	pthread_mutex_lock(&g_ml);
	meta_of(list, 1);
	pthread_mutex_unlock(&g_ml);
	return list;
}

/* a new list of other's items (not its name) */
ZObj *NZMediaList_CopyConstructor(ZObj *other)
{
	ZObj *list = NZMediaList_New();
	ZList *l = zlist_of(other);
	if (!l) return list;
	pthread_mutex_lock(&other->lock);
	for (int i = 0; i < l->n; i++) zlist_add(list, l->items[i]);
	pthread_mutex_unlock(&other->lock);
	return list;
}

/* caller holds g_ml */
static ZObj *iter_new(ZObj *list, MLMeta *m)
{
	MLIter *it = calloc(1, sizeof *it);
	it->list = list;
	it->meta = m;
	it->state = AT_BEGIN;
	ZObj *o = zobj_new(ZK_OTHER, "ZAP.MediaUtils.ZMediaListIterator", it, iter_free);
	if (m) push(&m->iters, &m->niters, &m->cap, o);
	return o;
}

static void iter_free(ZObj *o)
{
	MLIter *it = o->data;
	if (!it) return;
	pthread_mutex_lock(&g_ml);
	if (it->meta) {
		MLMeta *m = it->meta;
		for (int i = 0; i < m->niters; i++) {
			if (m->iters[i] == o) {
				memmove(&m->iters[i], &m->iters[i + 1], (size_t)(m->niters - i - 1) * sizeof *m->iters);
				m->niters--;
				break;
			}
		}
	}
	ZObj *owned = it->owned;
	pthread_mutex_unlock(&g_ml);
	free(it->order);
	free(it);
	o->data = NULL;
	zderef(owned);
}

ZObj *NZMediaList_NewIterator(ZObj *list)
{
	if (!zlist_of(list)) return NULL;
	pthread_mutex_lock(&g_ml);
	ZObj *o = iter_new(list, meta_of(list, 1));
	pthread_mutex_unlock(&g_ml);
	return o;
}

/* An iterator over a data list (any object with a list payload): a media list is walked as it
 * is, another list through a media list copy the iterator owns. index > -1: on that item. */
ZObj *NZMediaList_IteratorFor(ZObj *proxy, int32_t index)
{
	ZList *l = zlist_of(proxy);
	ZObj *list = proxy, *owned = NULL;
	if (!l) return NULL;
	if (proxy->type != zstr(LIST_TYPE)) {
		list = owned = NZMediaList_New();
		pthread_mutex_lock(&proxy->lock);
		for (int i = 0; i < l->n; i++) zlist_add(list, l->items[i]);
		pthread_mutex_unlock(&proxy->lock);
	}
	pthread_mutex_lock(&g_ml);
	ZObj *o = iter_new(list, meta_of(list, 1));
	MLIter *it = o->data;
	it->owned = owned;
	if (index >= 0) {
		it->state = index < count_of(list) ? AT_ITEM : AT_END;
		it->pos = index;
	}
	pthread_mutex_unlock(&g_ml);
	return o;
}

ZObj *NZMediaList_GetName(ZObj *list)
{
	ZObj *r = NULL;
	if (!zlist_of(list)) return NULL;
	pthread_mutex_lock(&g_ml);
	MLMeta *m = meta_of(list, 0);
	if (m) r = m->name;     /* atoms are immortal: no reference to take */
	pthread_mutex_unlock(&g_ml);
	return r;
}

void NZMediaList_SetName(ZObj *list, ZObj *name)
{
	if (!zlist_of(list)) return;
	pthread_mutex_lock(&g_ml);
	meta_of(list, 1)->name = zstr_data(name) ? name : NULL;
	pthread_mutex_unlock(&g_ml);
}

int32_t NZMediaList_FinalCount(ZObj *list)
{
	return count_of(list);
}

int32_t NZMediaList_Lazy(ZObj *list)
{
	(void)list;
	return 0;
}

int32_t NZMediaList_LazyCount(ZObj *list)
{
	return count_of(list);
}

int32_t NZMediaList_Empty(ZObj *list)
{
	return count_of(list) == 0;
}

/* the sum of the items' "duration" fields (ms) */
int32_t NZMediaList_Duration(ZObj *list)
{
	ZList *l = zlist_of(list);
	int64_t sum = 0;
	if (!l) return 0;
	pthread_mutex_lock(&list->lock);
	for (int i = 0; i < l->n; i++) sum += duration_of(l->items[i]);
	pthread_mutex_unlock(&list->lock);
	return sum > INT32_MAX ? INT32_MAX : (int32_t)sum;
}

/* appends item: its index, or -1 */
int32_t NZMediaList_Add(ZObj *list, ZObj *item)
{
	Out out = {0};
	if (!zlist_of(list) || !zvalid(item)) return -1;
	pthread_mutex_lock(&g_ml);
	int n = count_of(list);
	zref(item);
	ins(list, n, &item, 1, &out);
	pthread_mutex_unlock(&g_ml);
	out_flush(&out);
	return n;
}

/*
 * The common insert of source items: at index (or at the iterator at, if given) the count items
 * of src from start (or from the iterator start_at, if given; parked at Begin: 0, at End: the
 * end). count -1: to the end of src; a count beyond the end stops there.
 */
static int insert_source(ZObj *list, int index, ZObj *at, ZObj *src, int start, ZObj *start_at,
	int count)
{
	Out out = {0};
	ZList *sl = zlist_of(src);
	ZObj **items = NULL;
	int rc = Z_OK;
	if (!zlist_of(list) || !sl || count < -1) return Z_INVALIDARG;
	pthread_mutex_lock(&g_ml);
	int n = count_of(list);
	if (at) index = insert_index(at, n);
	/* the items to insert, with references (src may be list itself) */
	pthread_mutex_lock(&src->lock);
	int sn = sl->n;
	if (start_at) {
		int li = iter_li(start_at);
		start = li < 0 ? 0 : li > sn ? sn : li;
	}
	if (index < 0 || index > n || start < 0 || start > sn) {
		rc = Z_INVALIDARG;
	} else {
		if (count == -1 || count > sn - start) count = sn - start;
		items = malloc(((size_t)count + 1) * sizeof *items);
		for (int i = 0; i < count; i++) items[i] = zref(sl->items[start + i]);
	}
	pthread_mutex_unlock(&src->lock);
	if (rc == Z_OK) ins(list, index, items, count, &out);
	pthread_mutex_unlock(&g_ml);
	free(items);
	out_flush(&out);
	return rc;
}

int32_t NZMediaList_AddSource(ZObj *list, ZObj *source)
{
	return insert_source(list, count_of(list), NULL, source, 0, NULL, -1);
}

int32_t NZMediaList_AddSourceSubset(ZObj *list, ZObj *source, int32_t startIndex, int32_t count)
{
	return insert_source(list, count_of(list), NULL, source, startIndex, NULL, count);
}

int32_t NZMediaList_AddSourceIteratorSubset(ZObj *list, ZObj *source, ZObj *startAt, int32_t count)
{
	if (!iter_of(startAt)) return Z_INVALIDARG;
	return insert_source(list, count_of(list), NULL, source, 0, startAt, count);
}

int32_t NZMediaList_InsertSource(ZObj *list, int32_t index, ZObj *source)
{
	return insert_source(list, index, NULL, source, 0, NULL, -1);
}

int32_t NZMediaList_InsertSourceSubset(ZObj *list, int32_t index, ZObj *source, int32_t startIndex,
	int32_t count)
{
	return insert_source(list, index, NULL, source, startIndex, NULL, count);
}

int32_t NZMediaList_InsertSourceSubsetIterator(ZObj *list, int32_t index, ZObj *source,
	ZObj *startAt, int32_t count)
{
	if (!iter_of(startAt)) return Z_INVALIDARG;
	return insert_source(list, index, NULL, source, 0, startAt, count);
}

int32_t NZMediaList_InsertIteratorSource(ZObj *list, ZObj *at, ZObj *source)
{
	if (!iter_of(at)) return Z_INVALIDARG;
	return insert_source(list, 0, at, source, 0, NULL, -1);
}

int32_t NZMediaList_InsertIteratorSourceSubset(ZObj *list, ZObj *at, ZObj *source,
	int32_t startIndex, int32_t count)
{
	if (!iter_of(at)) return Z_INVALIDARG;
	return insert_source(list, 0, at, source, startIndex, NULL, count);
}

int32_t NZMediaList_InsertIteratorSourceIterator(ZObj *list, ZObj *at, ZObj *source, ZObj *startAt,
	int32_t count)
{
	if (!iter_of(at) || !iter_of(startAt)) return Z_INVALIDARG;
	return insert_source(list, 0, at, source, 0, startAt, count);
}

/* inserts one item at index, or at the iterator at if given */
static int insert_item(ZObj *list, int index, ZObj *at, ZObj *item)
{
	Out out = {0};
	int rc = Z_OK;
	if (!zlist_of(list) || !zvalid(item)) return Z_INVALIDARG;
	pthread_mutex_lock(&g_ml);
	int n = count_of(list);
	if (at) index = insert_index(at, n);
	if (index < 0 || index > n) {
		rc = Z_INVALIDARG;
	} else {
		zref(item);
		ins(list, index, &item, 1, &out);
	}
	pthread_mutex_unlock(&g_ml);
	out_flush(&out);
	return rc;
}

int32_t NZMediaList_Insert(ZObj *list, int32_t index, ZObj *mediaInfo)
{
	return insert_item(list, index, NULL, mediaInfo);
}

int32_t NZMediaList_InsertIterator(ZObj *list, ZObj *at, ZObj *mediaInfo)
{
	if (!iter_of(at)) return Z_INVALIDARG;
	return insert_item(list, 0, at, mediaInfo);
}

int32_t NZMediaList_Clear(ZObj *list)
{
	Out out = {0};
	if (!zlist_of(list)) return Z_INVALIDARG;
	pthread_mutex_lock(&g_ml);
	del(list, 0, count_of(list), &out);
	pthread_mutex_unlock(&g_ml);
	out_flush(&out);
	return Z_OK;
}

int32_t NZMediaList_IndexOf(ZObj *list, ZObj *mediaInfo, int32_t startIndex, int32_t direction)
{
	return find(list, mediaInfo, startIndex, direction);
}

int32_t NZMediaList_IndexOfIterator(ZObj *list, ZObj *mediaInfo, ZObj *startAt, int32_t direction)
{
	if (!zlist_of(list) || !iter_of(startAt)) return -1;
	pthread_mutex_lock(&g_ml);
	int start = search_start(startAt, direction, count_of(list));
	int r = find(list, mediaInfo, start, direction);
	pthread_mutex_unlock(&g_ml);
	return r;
}

/* removes the first occurrence found from startIndex in a direction; Z_ENOENT if there is none */
int32_t NZMediaList_Remove(ZObj *list, ZObj *mediaInfo, int32_t startIndex, int32_t direction)
{
	Out out = {0};
	if (!zlist_of(list)) return Z_INVALIDARG;
	pthread_mutex_lock(&g_ml);
	int i = find(list, mediaInfo, startIndex, direction);
	if (i >= 0) del(list, i, 1, &out);
	pthread_mutex_unlock(&g_ml);
	out_flush(&out);
	return i >= 0 ? Z_OK : Z_ENOENT;
}

/* the number of items removed */
int32_t NZMediaList_RemoveAllOf(ZObj *list, ZObj *mediaInfo)
{
	Out out = {0};
	int removed = 0;
	if (!zlist_of(list)) return 0;
	pthread_mutex_lock(&g_ml);
	for (int i = find(list, mediaInfo, INT_MAX, -1); i >= 0; i = find(list, mediaInfo, i - 1, -1)) {
		del(list, i, 1, &out);
		removed++;
	}
	pthread_mutex_unlock(&g_ml);
	out_flush(&out);
	return removed;
}

/* removes count items from index (count -1: to the end; a count beyond the end stops there) */
static int remove_range(ZObj *list, int index, ZObj *at, int count)
{
	Out out = {0};
	int rc = Z_OK;
	if (!zlist_of(list) || count < -1) return Z_INVALIDARG;
	pthread_mutex_lock(&g_ml);
	int n = count_of(list);
	if (at) index = insert_index(at, n);
	if (index < 0 || index > n) {
		rc = Z_INVALIDARG;
	} else {
		if (count == -1 || count > n - index) count = n - index;
		del(list, index, count, &out);
	}
	pthread_mutex_unlock(&g_ml);
	out_flush(&out);
	return rc;
}

int32_t NZMediaList_RemoveRange(ZObj *list, int32_t index, int32_t count)
{
	return remove_range(list, index, NULL, count);
}

int32_t NZMediaList_RemoveRangeIterator(ZObj *list, ZObj *at, int32_t count)
{
	if (!iter_of(at)) return Z_INVALIDARG;
	return remove_range(list, 0, at, count);
}

/* removes the item at index, or under the iterator at if given (which must be on an item) */
static int remove_at(ZObj *list, int index, ZObj *at)
{
	Out out = {0};
	int rc = Z_OK;
	if (!zlist_of(list)) return Z_INVALIDARG;
	pthread_mutex_lock(&g_ml);
	if (at) index = iter_li(at);
	if (index < 0 || index >= count_of(list)) rc = Z_INVALIDARG;
	else del(list, index, 1, &out);
	pthread_mutex_unlock(&g_ml);
	out_flush(&out);
	return rc;
}

int32_t NZMediaList_RemoveAt(ZObj *list, int32_t index)
{
	return remove_at(list, index, NULL);
}

int32_t NZMediaList_RemoveAtIterator(ZObj *list, ZObj *at)
{
	if (!iter_of(at)) return Z_INVALIDARG;
	return remove_at(list, 0, at);
}

/* replaces the item at index, or under the iterator at if given */
static int set_item(ZObj *list, int index, ZObj *at, ZObj *item)
{
	Out out = {0};
	ZList *l = zlist_of(list);
	int rc = Z_OK;
	if (!l || !zvalid(item)) return Z_INVALIDARG;
	pthread_mutex_lock(&g_ml);
	if (at) index = iter_li(at);
	pthread_mutex_lock(&list->lock);
	if (index < 0 || index >= l->n) {
		rc = Z_INVALIDARG;
	} else {
		out_rel(&out, l->items[index]);
		l->items[index] = zref(item);
	}
	pthread_mutex_unlock(&list->lock);
	if (rc == Z_OK) list_changed(list, 0, &out);
	pthread_mutex_unlock(&g_ml);
	out_flush(&out);
	return rc;
}

int32_t NZMediaList_SetItem(ZObj *list, int32_t index, ZObj *mediaInfo)
{
	return set_item(list, index, NULL, mediaInfo);
}

int32_t NZMediaList_SetItemIterator(ZObj *list, ZObj *at, ZObj *mediaInfo)
{
	if (!iter_of(at)) return Z_INVALIDARG;
	return set_item(list, 0, at, mediaInfo);
}

/* raises (+1) or lowers (-1) the number of listeners to the list's changes */
int32_t NZMediaList_ChangeNoisy(ZObj *list, int32_t delta)
{
	if (!zlist_of(list)) return Z_INVALIDARG;
	pthread_mutex_lock(&g_ml);
	MLMeta *m = meta_of(list, 1);
	m->noisy += delta;
	if (m->noisy < 0) m->noisy = 0;
	pthread_mutex_unlock(&g_ml);
	return Z_OK;
}

/* ------------------------------------------------------------------------------------------ */
/* iterators                                                                                    */
/* ------------------------------------------------------------------------------------------ */

/* brings a shuffled order in line with a list changed behind the iterator's back (zlist_add
 * elsewhere, or the list gone): drops stale entries and walks the missing items last */
static void iter_sync(MLIter *it, int n)
{
	if (it->order && it->norder != n) {
		char *seen = calloc((size_t)n + 1, 1);
		int *o = malloc(((size_t)n + 1) * sizeof *o);
		int k = 0;
		for (int w = 0; w < it->norder; w++) {
			int li = it->order[w];
			if (li < n && !seen[li]) {
				seen[li] = 1;
				o[k++] = li;
			}
		}
		for (int i = 0; i < n; i++)
			if (!seen[i]) o[k++] = i;
		free(it->order);
		free(seen);
		it->order = o;
		it->norder = n;
	}
	if (it->state == AT_ITEM && (it->pos < 0 || it->pos >= n))
		it->state = AT_END;
}

/* Locks g_ml and returns the iterator's data, synced with its list; *list is the list with a
 * temporary reference (NULL once it is gone) and *n its count. NULL (nothing locked) for an
 * invalid iterator. Pair with iter_leave. */
static MLIter *iter_enter(ZObj *o, ZObj **list, int *n)
{
	MLIter *it = iter_of(o);
	*list = NULL;
	*n = 0;
	if (!it) return NULL;
	pthread_mutex_lock(&g_ml);
	if (it->list) *list = try_ref(it->list);
	if (*list) *n = count_of(*list);
	iter_sync(it, *n);
	return it;
}

static void iter_leave(ZObj *list)
{
	pthread_mutex_unlock(&g_ml);
	zderef(list);
}

/* walk position: -1 parked at Begin, n parked at End */
static int walk_pos(MLIter *it, int n)
{
	return it->state == AT_BEGIN ? -1 : it->state == AT_END ? n : it->pos;
}

/* moves to a walk position, parking outside 0..n-1; 1 if on an item */
static int iter_go(MLIter *it, int64_t target, int n)
{
	if (target < 0) {
		it->state = AT_BEGIN;
	} else if (target >= n) {
		it->state = AT_END;
	} else {
		it->state = AT_ITEM;
		it->pos = (int)target;
	}
	return it->state == AT_ITEM;
}

/* +1 on the current item, or NULL */
static ZObj *iter_item(MLIter *it, ZObj *list)
{
	ZList *l = zlist_of(list);
	ZObj *r = NULL;
	if (!l || it->state != AT_ITEM) return NULL;
	pthread_mutex_lock(&list->lock);
	int li = li_of(it, it->pos);
	if (li >= 0 && li < l->n) r = zref(l->items[li]);
	pthread_mutex_unlock(&list->lock);
	return r;
}

/* a new iterator at the same place, in the same order, on the same list */
ZObj *NZMediaListIterator_Clone(ZObj *iterator)
{
	ZObj *list;
	int n;
	MLIter *it = iter_enter(iterator, &list, &n);
	if (!it) return NULL;
	ZObj *o = iter_new(list ? it->list : NULL, list ? it->meta : NULL);
	MLIter *c = o->data;
	c->state = it->state;
	c->pos = it->pos;
	c->mode = it->mode;
	c->owned = zref(it->owned);
	if (it->order) {
		c->order = malloc(((size_t)it->norder + 1) * sizeof *c->order);
		memcpy(c->order, it->order, (size_t)it->norder * sizeof *c->order);
		c->norder = it->norder;
	}
	iter_leave(list);
	return o;
}

ZObj *NZMediaListIterator_List(ZObj *iterator)
{
	ZObj *list;
	int n;
	if (!iter_enter(iterator, &list, &n)) return NULL;
	pthread_mutex_unlock(&g_ml);
	return list;            /* the temporary reference becomes the caller's */
}

ZObj *NZMediaListIterator_Current(ZObj *iterator)
{
	ZObj *list;
	int n;
	MLIter *it = iter_enter(iterator, &list, &n);
	if (!it) return NULL;
	ZObj *r = iter_item(it, list);
	iter_leave(list);
	return r;
}

/* the walk position (the list index unless shuffled): -1 parked at Begin, the count at End */
int32_t NZMediaListIterator_Index(ZObj *iterator)
{
	ZObj *list;
	int n;
	MLIter *it = iter_enter(iterator, &list, &n);
	if (!it) return -1;
	int r = walk_pos(it, n);
	iter_leave(list);
	return r;
}

/* the list index of the current item: -1 parked at Begin, the count at End */
int32_t NZMediaListIterator_ListIndex(ZObj *iterator)
{
	ZObj *list;
	int n;
	MLIter *it = iter_enter(iterator, &list, &n);
	if (!it) return -1;
	int r = it->state == AT_ITEM ? li_of(it, it->pos) : walk_pos(it, n);
	iter_leave(list);
	return r;
}

/* the duration (ms) of the items walked before the current one */
int32_t NZMediaListIterator_TimeIndex(ZObj *iterator)
{
	ZObj *list;
	int n;
	MLIter *it = iter_enter(iterator, &list, &n);
	if (!it) return 0;
	int64_t sum = 0;
	int end = walk_pos(it, n);
	ZList *l = zlist_of(list);
	if (l) {
		pthread_mutex_lock(&list->lock);
		for (int w = 0; w < end && w < l->n; w++) sum += duration_of(l->items[li_of(it, w)]);
		pthread_mutex_unlock(&list->lock);
	}
	iter_leave(list);
	return sum > INT32_MAX ? INT32_MAX : (int32_t)sum;
}

/* 1 if parked; origin: 0 (Begin) or 2 (End) when parked, 1 (Current) on an item */
int32_t NZMediaListIterator_Parked(ZObj *iterator, int32_t *origin)
{
	ZObj *list;
	int n;
	MLIter *it = iter_enter(iterator, &list, &n);
	if (!it) {
		if (origin) *origin = 0;
		return 1;
	}
	int st = it->state;
	iter_leave(list);
	if (origin) *origin = st == AT_BEGIN ? 0 : st == AT_END ? 2 : 1;
	return st != AT_ITEM;
}

static ZObj *iter_list_ref(ZObj *iterator)
{
	ZObj *list;
	int n;
	if (!iter_enter(iterator, &list, &n)) return NULL;
	pthread_mutex_unlock(&g_ml);
	return list;
}

int32_t NZMediaListIterator_Duration(ZObj *iterator)
{
	ZObj *list = iter_list_ref(iterator);
	int r = NZMediaList_Duration(list);
	zderef(list);
	return r;
}

int32_t NZMediaListIterator_FinalCount(ZObj *iterator)
{
	ZObj *list = iter_list_ref(iterator);
	int r = count_of(list);
	zderef(list);
	return r;
}

int32_t NZMediaListIterator_Lazy(ZObj *iterator)
{
	(void)iterator;
	return 0;
}

int32_t NZMediaListIterator_Count(ZObj *iterator)
{
	return NZMediaListIterator_FinalCount(iterator);
}

/* parks at Begin; a shuffled iterator keeps its order */
void NZMediaListIterator_Reset(ZObj *iterator)
{
	ZObj *list;
	int n;
	MLIter *it = iter_enter(iterator, &list, &n);
	if (!it) return;
	it->state = AT_BEGIN;
	iter_leave(list);
}

/* 1 if both are on the same list and stand on the same item, or are parked at the same end */
int32_t NZMediaListIterator_Equals(ZObj *iterator, ZObj *other)
{
	MLIter *a = iter_of(iterator), *b = iter_of(other);
	if (!a || !b) return 0;
	pthread_mutex_lock(&g_ml);
	int r = a->list == b->list && a->state == b->state && iter_li(iterator) == iter_li(other);
	pthread_mutex_unlock(&g_ml);
	return r;
}

int32_t NZMediaListIterator_ShuffleMode(ZObj *iterator)
{
	ZObj *list;
	int n;
	MLIter *it = iter_enter(iterator, &list, &n);
	if (!it) return UNSHUFFLE;
	int r = it->mode;
	iter_leave(list);
	return r;
}

/*
 * Changes the walk order (the list keeps its own): Unshuffle walks the list order again;
 * ShuffleAfter shuffles what comes after the current item, ShuffleBeforeAndAfter what comes
 * before it and what comes after it, each apart (the current item keeps its walk position, or,
 * parked, everything is shuffled); ShuffleAllAndCurrentToStart walks the current item first and
 * the rest shuffled; ShuffleAndRewind shuffles everything and moves to the first item of the new
 * walk (never the item it was on, when there is another).
 */
int32_t NZMediaListIterator_Shuffle(ZObj *iterator, int32_t mode)
{
	ZObj *list;
	int n;
	if (mode < UNSHUFFLE || mode > SHUFFLE_AND_REWIND) return Z_INVALIDARG;
	MLIter *it = iter_enter(iterator, &list, &n);
	if (!it) return Z_INVALIDARG;
	int on = it->state == AT_ITEM, cur = walk_pos(it, n);
	if (mode == UNSHUFFLE) {
		if (on) it->pos = li_of(it, it->pos);
		free(it->order);
		it->order = NULL;
		it->norder = 0;
	} else {
		if (!it->order) {
			it->order = malloc(((size_t)n + 1) * sizeof *it->order);
			for (int i = 0; i < n; i++) it->order[i] = i;
			it->norder = n;
		}
		int *o = it->order;
		switch (mode) {
		case SHUFFLE_AFTER:
			shuffle_ints(o + cur + 1, n - cur - 1);
			break;
		case SHUFFLE_BEFORE_AND_AFTER:
			if (on) {
				shuffle_ints(o, cur);
				shuffle_ints(o + cur + 1, n - cur - 1);
			} else {
				shuffle_ints(o, n);
			}
			break;
		case SHUFFLE_ALL_CURRENT_TO_START:
			if (on) {
				int li = o[cur];
				memmove(&o[1], &o[0], (size_t)cur * sizeof *o);
				o[0] = li;
				shuffle_ints(o + 1, n - 1);
				it->pos = 0;
			} else {
				shuffle_ints(o, n);
			}
			break;
		case SHUFFLE_AND_REWIND: {
			int was = on ? o[cur] : -1;
			shuffle_ints(o, n);
			if (n > 1 && o[0] == was) {
				int j = 1 + rnd(n - 1), t = o[0];
				o[0] = o[j];
				o[j] = t;
			}
			iter_go(it, 0, n);
			break;
		}
		}
	}
	it->mode = mode;
	iter_leave(list);
	return Z_OK;
}

/* origin: 0 Begin (offset 0 is the first item), 1 Current (from Begin, offset 1 is the first
 * item), 2 End (offset 0 is parked at End, -1 the last item); 1 if on an item */
int32_t NZMediaListIterator_Seek(ZObj *iterator, int32_t offset, int32_t origin)
{
	ZObj *list;
	int n;
	MLIter *it = iter_enter(iterator, &list, &n);
	if (!it) return 0;
	int64_t base = origin == 0 ? 0 : origin == 2 ? n : walk_pos(it, n);
	int r = iter_go(it, base + offset, n);
	iter_leave(list);
	return r;
}

/* seeks relative to another iterator's walk position */
int32_t NZMediaListIterator_SeekIter(ZObj *iterator, int32_t offset, ZObj *origin)
{
	ZObj *list;
	int n;
	MLIter *o = iter_of(origin);
	MLIter *it = iter_enter(iterator, &list, &n);
	if (!it) return 0;
	int r = o ? iter_go(it, (int64_t)walk_pos(o, n) + offset, n) : 0;
	iter_leave(list);
	return r;
}

ZObj *NZMediaListIterator_SeekAndGet(ZObj *iterator, int32_t offset, int32_t origin)
{
	if (!NZMediaListIterator_Seek(iterator, offset, origin)) return NULL;
	return NZMediaListIterator_Current(iterator);
}

ZObj *NZMediaListIterator_SeekIterAndGet(ZObj *iterator, int32_t offset, ZObj *origin)
{
	if (!NZMediaListIterator_SeekIter(iterator, offset, origin)) return NULL;
	return NZMediaListIterator_Current(iterator);
}

/* moves to the next occurrence of an item in walk order from the current position (included),
 * forward (direction >= 0) or backward; 1 if found, else the iterator stays */
int32_t NZMediaListIterator_SeekTo(ZObj *iterator, ZObj *mediaInfo, int32_t direction)
{
	ZObj *list;
	int n;
	MLIter *it = iter_enter(iterator, &list, &n);
	if (!it) return 0;
	ZList *l = zlist_of(list);
	int found = -1, cur = walk_pos(it, n), step = direction >= 0 ? 1 : -1;
	int start = step > 0 ? (cur < 0 ? 0 : cur) : (cur >= n ? n - 1 : cur);
	if (l) {
		pthread_mutex_lock(&list->lock);
		for (int w = start; w >= 0 && w < n && w < l->n; w += step)
			if (l->items[li_of(it, w)] == mediaInfo) { found = w; break; }
		pthread_mutex_unlock(&list->lock);
	}
	if (found >= 0) iter_go(it, found, n);
	iter_leave(list);
	return found >= 0;
}

int32_t NZMediaListIterator_ChangeNoisy(ZObj *iterator, int32_t delta)
{
	MLIter *it = iter_of(iterator);
	if (!it) return Z_INVALIDARG;
	pthread_mutex_lock(&g_ml);
	it->noisy += delta;
	if (it->noisy < 0) it->noisy = 0;
	pthread_mutex_unlock(&g_ml);
	return Z_OK;
}

/* ------------------------------------------------------------------------------------------ */
/* nested list iterators (one layer)                                                            */
/* ------------------------------------------------------------------------------------------ */

static void nested_free(ZObj *o)
{
	MLNested *d = o->data;
	if (!d) return;
	zderef(d->iter);
	free(d);
	o->data = NULL;
}

/* a nested iterator over iter (taken over) */
static ZObj *nested_new(ZObj *iter)
{
	if (!iter) return NULL;
	MLNested *d = calloc(1, sizeof *d);
	d->iter = iter;
	return zobj_new(ZK_OTHER, "ZAP.MediaUtils.ZNestedListIter", d, nested_free);
}

static ZObj *nested_iter(ZObj *nested)
{
	MLNested *d = nested_of(nested);
	return d ? d->iter : NULL;
}

/* starts at the media list iterator's place, moving apart from it */
ZObj *NZNestedListIter_CreateFromMediaListIter(ZObj *iterator)
{
	return nested_new(NZMediaListIterator_Clone(iterator));
}

ZObj *NZNestedListIter_RootListIter(ZObj *iterator)
{
	return zref(nested_iter(iterator));
}

ZObj *NZNestedListIter_TailListIter(ZObj *iterator)
{
	return zref(nested_iter(iterator));
}

ZObj *NZNestedListIter_Clone(ZObj *iterator, int32_t layer)
{
	(void)layer;            /* one layer */
	return nested_new(NZMediaListIterator_Clone(nested_iter(iterator)));
}

int32_t NZNestedListIter_ShuffleMode(ZObj *iterator)
{
	return NZMediaListIterator_ShuffleMode(nested_iter(iterator));
}

int32_t NZNestedListIter_Shuffle(ZObj *iterator, int32_t mode)
{
	return NZMediaListIterator_Shuffle(nested_iter(iterator), mode);
}

int32_t NZNestedListIter_Lazy(ZObj *iterator)
{
	(void)iterator;
	return 0;
}

int32_t NZNestedListIter_LazyCount(ZObj *iterator)
{
	return NZMediaListIterator_Count(nested_iter(iterator));
}

int32_t NZNestedListIter_Seek(ZObj *iterator, int32_t offset, int32_t origin)
{
	return NZMediaListIterator_Seek(nested_iter(iterator), offset, origin);
}

ZObj *NZNestedListIter_Current(ZObj *iterator)
{
	return NZMediaListIterator_Current(nested_iter(iterator));
}

void NZNestedListIter_Reset(ZObj *iterator)
{
	NZMediaListIterator_Reset(nested_iter(iterator));
}

int32_t NZNestedListIter_TimeIndex(ZObj *iterator)
{
	return NZMediaListIterator_TimeIndex(nested_iter(iterator));
}
