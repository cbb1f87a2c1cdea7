/*
 * Stand-in for the device firmware (lib__Internal.so), not the real firmware.
 * Area: the renderer. NZView_*, NZAnimation_*, NZText_*, NZFont_*, NZVisualizer_*, NZVideo_*,
 * NZImageCache_*, NZImage_*, NZImageSet_*, NZColor_*, NZScreen_*.
 *
 * Nothing is drawn. The renderer keeps the view tree (parents, children back to front, bounds,
 * translation, scale, transparency, visibility, resource), the texts with plausible metrics, and
 * the images with their URIs. Animations only carry timing: a detach or transparency given one
 * takes effect at its end, every other end value at once.
 * zrender_dump prints what the display shows (the "screen" input command, see events.c).
 */
#define _GNU_SOURCE
#include "zobj.h"

#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

/* One lock for the whole renderer. Recursive: dropping a reference inside the lock may free a
 * view, whose free function takes the lock again. */
static pthread_mutex_t rlock = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;
#define RLOCK() pthread_mutex_lock(&rlock)
#define RUNLOCK() pthread_mutex_unlock(&rlock)

/* ------------------------------------------------------------------------------------------ */
/* payloads; each kind is told by its free function                                          */

typedef struct RView {
	ZObj *self;             /* no reference */
	ZObj *parent;           /* no reference: the parent holds one on this view */
	ZObj **kids;            /* back to front; one reference each */
	int nkids, cap;
	int x, y, w, h, tx, ty, sx, sy, transp, visible, align;
	ZObj *res;              /* reference */
} RView;

typedef struct RText {
	ZObj *text, *font;      /* string atoms */
	int size, linegap, ellipsis, outline, shadow_x, shadow_y;
	uint32_t argb, outline_argb, shadow_argb;
} RText;

typedef struct RImage {
	ZObj *uri;              /* string atom */
	int valid, w, h, sticky, loaded;
} RImage;

typedef struct RImageSet { int n; ZObj **imgs; } RImageSet;     /* a NULL entry stays empty */
typedef struct RColor { uint32_t argb; } RColor;
typedef struct RScreen { ZObj *ctx; int w, h; ZObj *root; } RScreen;
typedef struct RAnim { int64_t time; int duration, motion, repeats; } RAnim;
typedef struct RVis { ZObj *name; int x, y, w, h, suspend, paused; ZObj *alt; } RVis;
typedef struct RCache { ZObj *section, *name; int maxkb; } RCache;

static void view_free(ZObj *o);
static void text_free(ZObj *o);
static void image_free(ZObj *o);
static void imageset_free(ZObj *o);
static void plain_free(ZObj *o);        /* colour, animation */
static void screen_free(ZObj *o);
static void vis_free(ZObj *o);
static void cache_free(ZObj *o);

static void *payload(void *h, ZFreeFn fn)
{
	ZObj *o = h;
	return (o && o->free_fn == fn) ? o->data : NULL;
}

#define AS_VIEW(h) ((RView *)payload(h, view_free))
#define AS_TEXT(h) ((RText *)payload(h, text_free))
#define AS_IMAGE(h) ((RImage *)payload(h, image_free))
#define AS_IMAGESET(h) ((RImageSet *)payload(h, imageset_free))
#define AS_SCREEN(h) ((RScreen *)payload(h, screen_free))
#define AS_VIS(h) ((RVis *)payload(h, vis_free))
#define AS_CACHE(h) ((RCache *)payload(h, cache_free))

static int is_color(void *h)
{
	ZObj *o = h;
	return o && o->kind == ZK_COLOR && o->free_fn == plain_free;
}

static void plain_free(ZObj *o)
{
	free(o->data);
	o->data = NULL;
}

/* ------------------------------------------------------------------------------------------ */
/* views                                                                                      */

/* removes kid from its parent's list; returns the parent's reference, which the caller drops */
static ZObj *unlink_kid(ZObj *kid)
{
	RView *k = AS_VIEW(kid), *p;
	int i;
	if (!k || !k->parent)
		return NULL;
	p = AS_VIEW(k->parent);
	k->parent = NULL;
	if (!p)
		return NULL;
	for (i = 0; i < p->nkids; i++) {
		if (p->kids[i] == kid) {
			memmove(p->kids + i, p->kids + i + 1, (size_t)(p->nkids - i - 1) * sizeof *p->kids);
			p->nkids--;
			return kid;
		}
	}
	return NULL;
}

/* inserts kid (with a reference the caller hands over) into parent before index at */
static void insert_kid(ZObj *parent, ZObj *kid, int at)
{
	RView *p = AS_VIEW(parent), *k = AS_VIEW(kid);
	if (p->nkids == p->cap) {
		int cap = p->cap ? p->cap * 2 : 4;
		ZObj **n = realloc(p->kids, (size_t)cap * sizeof *n);
		if (!n) {
			zderef(kid);
			return;
		}
		p->kids = n;
		p->cap = cap;
	}
	if (at < 0 || at > p->nkids)
		at = p->nkids;
	memmove(p->kids + at + 1, p->kids + at, (size_t)(p->nkids - at) * sizeof *p->kids);
	p->kids[at] = kid;
	p->nkids++;
	k->parent = parent;
}

static void view_free(ZObj *o)
{
	RView *v = o->data;
	int i;
	RLOCK();
	unlink_kid(o);  /* not expected: a parent holds a reference while the view is attached */
	for (i = 0; i < v->nkids; i++) {
		RView *k = AS_VIEW(v->kids[i]);
		if (k)
			k->parent = NULL;
		zderef(v->kids[i]);
	}
	free(v->kids);
	zderef(v->res);
	free(v);
	o->data = NULL;
	RUNLOCK();
}

static ZObj *view_new(int x, int y, int w, int h, int tx, int ty, int sx, int sy, int transp,
	int visible, ZObj *res, int align)
{
	RView *v = calloc(1, sizeof *v);
	ZObj *o;
	if (!v)
		return NULL;
	o = zobj_new(ZK_VIEW, NULL, v, view_free);
	if (!o) {
		free(v);
		return NULL;
	}
	v->self = o;
	v->x = x; v->y = y; v->w = w; v->h = h;
	v->tx = tx; v->ty = ty; v->sx = sx; v->sy = sy;
	v->transp = transp; v->visible = visible != 0; v->align = align;
	v->res = zref(res);
	return o;
}

void *NZView_Create(void *parent, int32_t x, int32_t y, int32_t w, int32_t h, int32_t tx,
	int32_t ty, int32_t sx, int32_t sy, uint8_t transparency, int32_t visible, void *resource,
	int32_t align)
{
	ZObj *o = view_new(x, y, w, h, tx, ty, sx, sy, transparency, visible, resource, align);
	if (!o)
		return NULL;
	RLOCK();
	if (AS_VIEW(parent))
		insert_kid(parent, zref(o), -1);
	RUNLOCK();
	return o;
}

/* 1 if a is b or one of b's ancestors */
static int is_ancestor(ZObj *a, ZObj *b)
{
	int n = 0;
	while (b && n++ < 4096) {
		if (a == b)
			return 1;
		b = AS_VIEW(b) ? AS_VIEW(b)->parent : NULL;
	}
	return 0;
}

/* append = front-most */
void NZView_AttachTo(void *view, void *parent)
{
	ZObj *old;
	RLOCK();
	if (AS_VIEW(view) && AS_VIEW(parent) && !is_ancestor(view, parent)) {
		zref(view);
		old = unlink_kid(view);
		insert_kid(parent, view, -1);
		zderef(old);
	}
	RUNLOCK();
}

/* a detach (transp -1) or transparency given an animation, due at the animation's end */
typedef struct Pending { ZObj *view; int64_t at; int transp; } Pending;
static Pending *pending;
static int npending, cappending;

/* applies the changes due by now, in the order of their ends; caller holds rlock */
static void apply_due(void)
{
	int64_t now = znow_ms();
	for (;;) {
		int i, first = -1;
		for (i = 0; i < npending; i++)
			if (pending[i].at <= now && (first < 0 || pending[i].at < pending[first].at))
				first = i;
		if (first < 0)
			return;
		Pending p = pending[first];
		memmove(pending + first, pending + first + 1, (size_t)(npending - first - 1) * sizeof *pending);
		npending--;
		if (p.transp < 0)
			zderef(unlink_kid(p.view));
		else if (AS_VIEW(p.view))
			AS_VIEW(p.view)->transp = p.transp;
		zderef(p.view);
	}
}

/* 1 if the change waits for the end of anim (kept in pending); caller holds rlock */
static int put_off(void *view, void *anim, int transp)
{
	RAnim *a = anim && ((ZObj *)anim)->kind == ZK_ANIM ? ((ZObj *)anim)->data : NULL;
	apply_due();
	if (!a || !AS_VIEW(view) || a->time + a->duration <= znow_ms())
		return 0;
	if (npending == cappending) {
		int cap = cappending ? cappending * 2 : 16;
		Pending *n = realloc(pending, (size_t)cap * sizeof *n);
		if (!n)
			return 0;
		pending = n;
		cappending = cap;
	}
	pending[npending++] = (Pending){ zref(view), a->time + a->duration, transp };
	return 1;
}

void NZView_Detach(void *view, void *anim)
{
	RLOCK();
	if (!put_off(view, anim, -1))
		zderef(unlink_kid(view));
	RUNLOCK();
}

/* puts view just behind sibling (same parent); no sibling: in front of all */
void NZView_MoveBehind(void *view, void *sibling, void *anim)
{
	RView *v;
	ZObj *ref;
	int i, at = -1;
	(void)anim;
	RLOCK();
	v = AS_VIEW(view);
	if (v && v->parent && sibling != view &&
		(!sibling || (AS_VIEW(sibling) && AS_VIEW(sibling)->parent == v->parent))) {
		ZObj *parent = v->parent;
		ref = unlink_kid(view);
		if (ref) {
			if (sibling) {
				RView *p = AS_VIEW(parent);
				for (i = 0; i < p->nkids; i++)
					if (p->kids[i] == sibling)
						at = i;
			}
			insert_kid(parent, ref, at);
		}
	}
	RUNLOCK();
}

void NZView_SetResource(void *view, void *resource, int32_t align, void *anim)
{
	RView *v;
	ZObj *old = NULL;
	(void)anim;
	RLOCK();
	v = AS_VIEW(view);
	if (v) {
		old = v->res;
		v->res = zref(resource);
		v->align = align;
	}
	zderef(old);
	RUNLOCK();
}

void NZView_SetBounds(void *view, int32_t x, int32_t y, int32_t w, int32_t h, void *anim)
{
	RView *v;
	(void)anim;
	RLOCK();
	if ((v = AS_VIEW(view)) != NULL) {
		v->x = x; v->y = y; v->w = w; v->h = h;
	}
	RUNLOCK();
}

void NZView_SetTranslation(void *view, int32_t tx, int32_t ty, void *anim)
{
	RView *v;
	(void)anim;
	RLOCK();
	if ((v = AS_VIEW(view)) != NULL) {
		v->tx = tx; v->ty = ty;
	}
	RUNLOCK();
}

void NZView_SetScale(void *view, int32_t sx, int32_t sy, void *anim)
{
	RView *v;
	(void)anim;
	RLOCK();
	if ((v = AS_VIEW(view)) != NULL) {
		v->sx = sx; v->sy = sy;
	}
	RUNLOCK();
}

void NZView_SetTransparency(void *view, uint8_t transparency, void *anim)
{
	RView *v;
	RLOCK();
	if ((v = AS_VIEW(view)) != NULL && !put_off(view, anim, transparency))
		v->transp = transparency;
	RUNLOCK();
}

void NZView_SetVisible(void *view, int32_t visible, void *anim)
{
	RView *v;
	(void)anim;
	RLOCK();
	if ((v = AS_VIEW(view)) != NULL)
		v->visible = visible != 0;
	RUNLOCK();
}

int32_t NZView_GetOffscreen(void *view)
{
	(void)view;
	return 0;
}

/* ------------------------------------------------------------------------------------------ */
/* screens                                                                                    */

static ZObj *display;   /* the first screen made (the root context's layer 0): what is shown */

static void screen_free(ZObj *o)
{
	RScreen *s = o->data;
	zderef(s->root);
	zderef(s->ctx);
	free(s);
	o->data = NULL;
}

void *NZScreen_Create(void *context, int32_t width, int32_t height)
{
	RScreen *s = calloc(1, sizeof *s);
	ZObj *o;
	if (!s)
		return NULL;
	o = zobj_new(ZK_SCREEN, NULL, s, screen_free);
	if (!o) {
		free(s);
		return NULL;
	}
	s->ctx = zref(context);
	s->w = width;
	s->h = height;
	s->root = view_new(0, 0, width, height, 0, 0, 256, 256, 255, 1, NULL, 0);
	RLOCK();
	if (!display)
		display = zref(o);
	RUNLOCK();
	return o;
}

void *NZScreen_GetRootView(void *screen)
{
	RScreen *s = AS_SCREEN(screen);
	return s ? zref(s->root) : NULL;
}

/* ------------------------------------------------------------------------------------------ */
/* animations                                                                                 */

void NZAnimation_GetTickCount(int64_t *ticks)
{
	int64_t t = znow_ms();
	if (ticks)
		*ticks = t > 0 ? t : 1;         /* ZAnimation rejects a time of 0 */
}

void *NZAnimation_CreateAnimation(int64_t time, int32_t duration, int32_t motion, int32_t repeats)
{
	RAnim *a = calloc(1, sizeof *a);
	ZObj *o;
	if (!a)
		return NULL;
	a->time = time;
	a->duration = duration;
	a->motion = motion;
	a->repeats = repeats;
	o = zobj_new(ZK_ANIM, NULL, a, plain_free);
	if (!o)
		free(a);
	return o;
}

/* ------------------------------------------------------------------------------------------ */
/* text: a character is 7*size/13 px wide, a line (4*size+2)/3 px high (7 and 18 at size 13) */

static void text_free(ZObj *o)
{
	free(o->data);
	o->data = NULL;
}

static int line_height(const RText *t)
{
	return (t->size * 4 + 2) / 3;
}

static int64_t chars_width(const RText *t, int64_t n)
{
	return n * 7 * t->size / 13;
}

/* Lays the text out in lines no wider than maxw (<= 0: no limit), breaking at '\n', else at the
 * last space that fits, else between characters. Returns the line count; the start and end of
 * line `want` go to *ws and *we, the widest line to *widest. */
static int text_layout(const RText *t, int maxw, int want, int *ws, int *we, int64_t *widest)
{
	ZStr *zs = zstr_data(t->text);
	const uint16_t *u = zs ? zs->u16 : NULL;
	int len = zs ? zs->len : 0;
	int64_t fit;
	int pos = 0, lines = 0;

	*widest = 0;
	if (!u || len == 0)
		return 0;
	if (maxw <= 0)
		fit = len;
	else {
		fit = (int64_t)maxw * 13 / (7 * (int64_t)(t->size > 0 ? t->size : 1));
		if (fit < 1)
			fit = 1;
	}
	while (pos <= len) {
		int para_end = pos, s = pos, e;
		while (para_end < len && u[para_end] != '\n')
			para_end++;
		/* one paragraph, maybe several lines */
		for (;;) {
			if (para_end - s <= fit) {
				e = para_end;
			} else {
				int i;
				e = -1;
				for (i = s + (int)fit; i > s; i--) {
					if (u[i] == ' ') {
						e = i;
						break;
					}
				}
				if (e < 0)
					e = s + (int)fit;
			}
			{
				int le = e;
				while (le > s && u[le - 1] == ' ')
					le--;
				if (lines == want) {
					*ws = s;
					*we = le;
				}
				if (chars_width(t, le - s) > *widest)
					*widest = chars_width(t, le - s);
			}
			lines++;
			s = e;
			while (s < para_end && u[s] == ' ')
				s++;
			if (s >= para_end)
				break;
		}
		pos = para_end + 1;
	}
	return lines;
}

void *NZText_CreateText(void *text, void *font, int32_t size, uint32_t argb)
{
	RText *t = calloc(1, sizeof *t);
	ZObj *o;
	if (!t)
		return NULL;
	t->text = text ? zref(text) : zstr("");
	t->font = font ? zref(font) : zstr("");
	t->size = size > 0 ? size : 1;
	t->argb = argb;
	o = zobj_new(ZK_TEXT, NULL, t, text_free);
	if (!o)
		free(t);
	return o;
}

void NZText_SetEllipsis(void *text, int32_t ellipsis)
{
	RText *t;
	RLOCK();
	if ((t = AS_TEXT(text)) != NULL)
		t->ellipsis = ellipsis;
	RUNLOCK();
}

void NZText_SetShadow(void *text, uint32_t argb, int32_t xoff, int32_t yoff)
{
	RText *t;
	RLOCK();
	if ((t = AS_TEXT(text)) != NULL) {
		t->shadow_argb = argb;
		t->shadow_x = xoff;
		t->shadow_y = yoff;
	}
	RUNLOCK();
}

void NZText_SetOutline(void *text, uint32_t argb, int32_t size)
{
	RText *t;
	RLOCK();
	if ((t = AS_TEXT(text)) != NULL) {
		t->outline_argb = argb;
		t->outline = size;
	}
	RUNLOCK();
}

void NZText_SetLineGap(void *text, int32_t linegap)
{
	RText *t;
	RLOCK();
	if ((t = AS_TEXT(text)) != NULL)
		t->linegap = linegap;
	RUNLOCK();
}

/* width of the UTF-16 units [start, end); an end out of range means the end of the text */
int32_t NZText_GetWidth(void *text, int32_t start, int32_t end)
{
	RText *t;
	ZStr *zs;
	int len;
	int32_t w = 0;
	RLOCK();
	if ((t = AS_TEXT(text)) != NULL) {
		zs = zstr_data(t->text);
		len = zs ? zs->len : 0;
		if (start < 0)
			start = 0;
		if (start > len)
			start = len;
		if (end < 0 || end > len)
			end = len;
		if (end > start)
			w = (int32_t)chars_width(t, end - start);
	}
	RUNLOCK();
	return w;
}

void NZText_GetBounds(void *text, int32_t maxwidth, int32_t *width, int32_t *height)
{
	RText *t;
	int32_t w = 0, h = 0;
	RLOCK();
	if ((t = AS_TEXT(text)) != NULL) {
		int s, e, n;
		int64_t widest;
		n = text_layout(t, maxwidth, -1, &s, &e, &widest);
		if (n > 0) {
			if (maxwidth > 0 && widest > maxwidth)
				widest = maxwidth;
			w = (int32_t)widest;
			h = n * line_height(t) + (n - 1) * t->linegap;
		}
	}
	RUNLOCK();
	if (width)
		*width = w;
	if (height)
		*height = h;
}

/* line i of the text laid out at maxwidth, as a string atom; NULL past the last line */
void *NZText_GetLine(void *text, int32_t i, int32_t maxwidth)
{
	RText *t;
	ZObj *line = NULL;
	RLOCK();
	if ((t = AS_TEXT(text)) != NULL && i >= 0) {
		int s = 0, e = 0;
		int64_t widest;
		if (i < text_layout(t, maxwidth, i, &s, &e, &widest))
			line = zstr_u16(zstr_data(t->text)->u16 + s, e - s);
	}
	RUNLOCK();
	return line;
}

/* ------------------------------------------------------------------------------------------ */
/* fonts, visualizer, video                                                                   */

static int uri_is_file(ZObj *uri, struct stat *st)
{
	char *path = uri ? zuri_path(zstr_c(uri)) : NULL;
	int ok = path && stat(path, st) == 0;
	free(path);
	return ok;
}

int32_t NZFont_LoadFonts(void *uri)
{
	struct stat st;
	return uri_is_file(uri, &st) ? Z_OK : Z_ENOENT;
}

static void vis_free(ZObj *o)
{
	RVis *v = o->data;
	zderef(v->alt);
	free(v);
	o->data = NULL;
}

void *NZVisualizer_CreateVisualizer(void *name, int32_t x, int32_t y, int32_t width,
	int32_t height, int32_t suspend, int32_t paused, void *altImg)
{
	RVis *v = calloc(1, sizeof *v);
	ZObj *o;
	if (!v)
		return NULL;
	v->name = name ? (ZObj *)name : zstr("");
	v->x = x; v->y = y; v->w = width; v->h = height;
	v->suspend = suspend != 0;
	v->paused = paused != 0;
	v->alt = zref(altImg);
	o = zobj_new(ZK_OTHER, NULL, v, vis_free);
	if (!o) {
		zderef(v->alt);
		free(v);
	}
	return o;
}

void NZVisualizer_SetSuspend(void *vis, int32_t suspend)
{
	RVis *v;
	RLOCK();
	if ((v = AS_VIS(vis)) != NULL)
		v->suspend = suspend != 0;
	RUNLOCK();
}

void NZVisualizer_SetPaused(void *vis, int32_t paused)
{
	RVis *v;
	RLOCK();
	if ((v = AS_VIS(vis)) != NULL)
		v->paused = paused != 0;
	RUNLOCK();
}

/* video surfaces belong to the media player; nothing is shown */
void NZVideo_SetBounds(void *vid, int32_t x, int32_t y, int32_t w, int32_t h)
{
	(void)vid; (void)x; (void)y; (void)w; (void)h;
}

void NZVideo_SetEnable(void *vid, int32_t enable)
{
	(void)vid; (void)enable;
}

/* ------------------------------------------------------------------------------------------ */
/* images, image sets, colours                                                                */

static uint32_t be32(const unsigned char *p)
{
	return (uint32_t)p[0] << 24 | (uint32_t)p[1] << 16 | (uint32_t)p[2] << 8 | p[3];
}

/* valid when the URI maps to an existing file; size from a PNG or JPEG header, else 0 */
/* an image named without a scheme is an asset of the calling applet, else of the system */
static char *image_path(ZObj *uri)
{
	const char *name = zstr_c(uri);
	char buf[1024];
	ZObj *current = zcontext_current();
	ZField *ctx;
	char *path;
	struct stat st;
	if (strchr(name, ':'))
		return zuri_path(name);
	ctx = current ? zget(current, zstr("name")) : NULL;
	snprintf(buf, sizeof buf, "asset:/%s/%s", ctx && ctx->type == ZF_STR ? zstr_c(ctx->v.s) : "System", name);
	path = zuri_path(buf);
	if (path && stat(path, &st) == 0)
		return path;
	free(path);
	snprintf(buf, sizeof buf, "asset:/System/%s", name);
	return zuri_path(buf);
}

static void image_probe(ZObj *uri, int *valid, int *w, int *h)
{
	char *path = uri ? image_path(uri) : NULL;
	struct stat st;
	unsigned char b[24];
	FILE *f;

	*valid = *w = *h = 0;
	/* "<set>:<name>" (such as ms-gray:Loading01): an image built into the firmware */
	const char *u = uri ? zstr_c(uri) : "", *colon = strchr(u, ':');
	if (!path && colon && colon > u && colon[1] && colon[1] != '/') {
		*valid = 1;
		return;
	}
	if (!path || stat(path, &st) != 0 || !S_ISREG(st.st_mode)) {
		free(path);
		return;
	}
	*valid = 1;
	f = fopen(path, "rb");
	free(path);
	if (!f)
		return;
	if (fread(b, 1, 24, f) == 24 && !memcmp(b, "\x89PNG\r\n\x1a\n", 8) && !memcmp(b + 12, "IHDR", 4)) {
		*w = (int)be32(b + 16);
		*h = (int)be32(b + 20);
	} else if (b[0] == 0xFF && b[1] == 0xD8) {
		/* JPEG: walk the segments to the first start-of-frame */
		long off = 2;
		int n;
		for (n = 0; n < 512 && fseek(f, off, SEEK_SET) == 0 && fread(b, 1, 9, f) == 9; n++) {
			int m = b[1], seglen = b[2] << 8 | b[3];
			if (b[0] != 0xFF)
				break;
			if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC) {
				*h = b[5] << 8 | b[6];
				*w = b[7] << 8 | b[8];
				break;
			}
			if (m == 0xD9 || m == 0xDA || seglen < 2)
				break;
			off += 2 + seglen;
		}
	}
	fclose(f);
}

static void image_free(ZObj *o)
{
	free(o->data);
	o->data = NULL;
}

void *NZImage_Create(void *uri, int32_t load, int32_t sticky)
{
	RImage *im = calloc(1, sizeof *im);
	ZObj *o;
	if (!im)
		return NULL;
	im->uri = uri ? (ZObj *)uri : zstr("");
	im->sticky = sticky != 0;
	image_probe(im->uri, &im->valid, &im->w, &im->h);
	im->loaded = load && im->valid;
	o = zobj_new(ZK_IMAGE, NULL, im, image_free);
	if (!o)
		free(im);
	return o;
}

int32_t NZImage_Load(void *image)
{
	RImage *im;
	int v, w, h, ok = 0;
	RLOCK();
	if ((im = AS_IMAGE(image)) != NULL) {
		image_probe(im->uri, &v, &w, &h);
		im->valid = v;
		im->w = w;
		im->h = h;
		im->loaded = v;
		ok = v;
	}
	RUNLOCK();
	return ok;
}

void NZImage_SetSticky(void *image, int32_t sticky)
{
	RImage *im;
	RLOCK();
	if ((im = AS_IMAGE(image)) != NULL)
		im->sticky = sticky != 0;
	RUNLOCK();
}

int32_t NZImage_IsValid(void *image)
{
	RImage *im;
	int v = 0;
	RLOCK();
	if ((im = AS_IMAGE(image)) != NULL)
		v = im->valid;
	RUNLOCK();
	return v;
}

int32_t NZImage_GetWidth(void *image)
{
	RImage *im;
	int v = 0;
	RLOCK();
	if ((im = AS_IMAGE(image)) != NULL)
		v = im->w;
	RUNLOCK();
	return v;
}

int32_t NZImage_GetHeight(void *image)
{
	RImage *im;
	int v = 0;
	RLOCK();
	if ((im = AS_IMAGE(image)) != NULL)
		v = im->h;
	RUNLOCK();
	return v;
}

static void imageset_free(ZObj *o)
{
	RImageSet *s = o->data;
	int i;
	for (i = 0; i < s->n; i++)
		zderef(s->imgs[i]);
	free(s->imgs);
	free(s);
	o->data = NULL;
}

void *NZImageSet_Create(void **images, int32_t count)
{
	RImageSet *s = calloc(1, sizeof *s);
	ZObj *o;
	int i;
	if (!s)
		return NULL;
	if (count > 0 && images) {
		s->imgs = calloc((size_t)count, sizeof *s->imgs);
		if (s->imgs) {
			s->n = count;
			for (i = 0; i < count; i++)
				s->imgs[i] = zref(images[i]);
		}
	}
	o = zobj_new(ZK_OTHER, NULL, s, imageset_free);
	if (!o) {
		for (i = 0; i < s->n; i++)
			zderef(s->imgs[i]);
		free(s->imgs);
		free(s);
	}
	return o;
}

void *NZColor_Create(uint32_t argb)
{
	RColor *c = calloc(1, sizeof *c);
	ZObj *o;
	if (!c)
		return NULL;
	c->argb = argb;
	o = zobj_new(ZK_COLOR, NULL, c, plain_free);
	if (!o)
		free(c);
	return o;
}

/* ------------------------------------------------------------------------------------------ */
/* image caches: local images (asset:/, zsm:/, file://) are their own cached copy; a remote
 * image is never fetched here, so it stays missing (ENOENT)                                  */

static void cache_free(ZObj *o)
{
	free(o->data);
	o->data = NULL;
}

void *NZImageCache_Create(void *section, void *name, int32_t maxkb)
{
	RCache *c = calloc(1, sizeof *c);
	ZObj *o;
	if (!c)
		return NULL;
	c->section = section;   /* only kept for show; no reference */
	c->name = name ? (ZObj *)name : zstr("");
	c->maxkb = maxkb;
	o = zobj_new(ZK_OTHER, NULL, c, cache_free);
	if (!o)
		free(c);
	return o;
}

static int32_t cache_lookup(void **res, void *uri)
{
	struct stat st;
	if (res)
		*res = NULL;
	if (!uri || !uri_is_file(uri, &st) || !S_ISREG(st.st_mode))
		return Z_ENOENT;
	if (res)
		*res = zref(uri);
	return Z_OK;
}

int32_t NZImageCache_Get(void *cache, void **res, void *uri, int32_t width, int32_t height,
	int32_t rotation)
{
	(void)cache; (void)width; (void)height; (void)rotation;
	return cache_lookup(res, uri);
}

int32_t NZImageCache_Load(void *cache, void **res, void *uri, int32_t width, int32_t height,
	int32_t rotation, int32_t foreground, uint32_t prioOrder)
{
	(void)cache; (void)width; (void)height; (void)rotation; (void)foreground; (void)prioOrder;
	return cache_lookup(res, uri);
}

int32_t NZImageCache_Background(void *cache, void *uri)
{
	(void)cache; (void)uri;
	return Z_OK;
}

int32_t NZImageCache_GetSize(void *cache, void *uri, int32_t *width, int32_t *height,
	int32_t *rotation)
{
	int v = 0, w = -1, h = -1;
	(void)cache;
	if (uri)
		image_probe(uri, &v, &w, &h);
	if (!v) {
		w = -1;
		h = -1;
	}
	if (width)
		*width = w;
	if (height)
		*height = h;
	if (rotation)
		*rotation = 0;
	return v ? Z_OK : Z_ENOENT;
}

int32_t NZImageCache_Stop(void *cache)
{
	(void)cache;
	return Z_OK;
}

/* ------------------------------------------------------------------------------------------ */
/* the dump: one line for each effectively visible view (it and all its ancestors visible with
 * transparency > 0), children back to front, indented two spaces a level:
 *   <kind> <content> [x,y wxh] [alpha=N] [scale=sx,sy]
 * kind: view (no resource), text "..." , image <uri> (missing), images <uri>..., colour
 * 0xAARRGGBB, visualizer <name>, resource <type>, screen <context> WxH (its root view follows
 * one level deeper). x,y are absolute display coordinates. The dump starts with "--- screen"
 * and ends with "--- end".                                                                  */

static void put_quoted(FILE *out, const char *s)
{
	fputc('"', out);
	for (; *s; s++) {
		unsigned char c = (unsigned char)*s;
		if (c == '"' || c == '\\')
			fprintf(out, "\\%c", c);
		else if (c == '\n')
			fputs("\\n", out);
		else if (c < 0x20)
			fprintf(out, "\\x%02x", c);
		else
			fputc(c, out);
	}
	fputc('"', out);
}

static const char *ctx_name(ZObj *ctx)
{
	const char *name = "?";
	ZField *f;
	if (!ctx)
		return name;
	pthread_mutex_lock(&ctx->lock);
	f = zget(ctx, zstr("name"));
	if (f && f->type == ZF_STR && f->v.s)
		name = zstr_c(f->v.s);     /* atoms are immortal */
	pthread_mutex_unlock(&ctx->lock);
	return name;
}

static void put_resource(FILE *out, ZObj *res)
{
	RText *t;
	RImage *im;
	RImageSet *set;
	RScreen *s;
	RVis *vis;
	int i;

	if (!res) {
		fputs("view", out);
	} else if ((t = AS_TEXT(res)) != NULL) {
		fputs("text ", out);
		put_quoted(out, zstr_c(t->text));
	} else if ((im = AS_IMAGE(res)) != NULL) {
		fprintf(out, "image %s%s", zstr_c(im->uri), im->valid ? "" : " (missing)");
	} else if ((set = AS_IMAGESET(res)) != NULL) {
		fputs("images", out);
		for (i = 0; i < set->n; i++) {
			im = AS_IMAGE(set->imgs[i]);
			fprintf(out, " %s", im ? zstr_c(im->uri) : "-");
		}
	} else if (is_color(res)) {
		fprintf(out, "colour 0x%08X", ((RColor *)res->data)->argb);
	} else if ((s = AS_SCREEN(res)) != NULL) {
		fprintf(out, "screen %s %dx%d", ctx_name(s->ctx), s->w, s->h);
	} else if ((vis = AS_VIS(res)) != NULL) {
		fprintf(out, "visualizer %s", zstr_c(vis->name));
	} else {
		fprintf(out, "resource %s", res->type ? zstr_c(res->type) : "?");
	}
}

static void dump_view(FILE *out, ZObj *vo, int depth, int ox, int oy)
{
	RView *v = AS_VIEW(vo);
	RScreen *s;
	int i, ax, ay;

	if (!v || !v->visible || v->transp == 0 || depth > 64)
		return;
	ax = ox + v->x;
	ay = oy + v->y;
	fprintf(out, "%*s", depth * 2, "");
	put_resource(out, v->res);
	fprintf(out, " [%d,%d %dx%d]", ax, ay, v->w, v->h);
	if (v->transp != 255)
		fprintf(out, " alpha=%d", v->transp);
	if (v->sx != 256 || v->sy != 256)
		fprintf(out, " scale=%d,%d", v->sx, v->sy);
	fputc('\n', out);
	/* children sit in this view's content, which is moved by its translation */
	if ((s = AS_SCREEN(v->res)) != NULL && s->root)
		dump_view(out, s->root, depth + 1, ax - v->tx, ay - v->ty);
	for (i = 0; i < v->nkids; i++)
		dump_view(out, v->kids[i], depth + 1, ax - v->tx, ay - v->ty);
}

void zrender_dump(FILE *out)
{
	RScreen *s;
	RLOCK();
	apply_due();
	fputs("--- screen\n", out);
	if (!zdevice_display_on()) {
		fputs("display off\n", out);
	} else if ((s = AS_SCREEN(display)) != NULL) {
		put_resource(out, display);
		fprintf(out, " [0,0 %dx%d]\n", s->w, s->h);
		dump_view(out, s->root, 1, 0, 0);
	}
	fputs("--- end\n", out);
	RUNLOCK();
}
