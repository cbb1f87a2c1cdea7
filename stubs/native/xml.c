/*
 * Stand-in for the device firmware (lib__Internal.so), not the real firmware.
 * Area: XML (NZXML_*, NZXMLNode_*), parsed with expat into a DOM of element nodes only: no text
 * or whitespace nodes appear among the children; the character data directly inside an element,
 * trimmed of surrounding whitespace, is its value.
 *
 * References: a document (kind ZK_XML) holds one reference to its root node; each node (kind
 * ZK_XMLNODE) holds one reference to each of its children. Every node handed to managed code
 * carries +1, so a wrapper may outlive its document: when a node is freed it lets go of its
 * children, which become detached trees. One recursive mutex guards every tree.
 */
#define _GNU_SOURCE
#include "zobj.h"

#include <errno.h>
#include <expat.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define Z_EINVALARG (-4)


typedef struct XDoc XDoc;
typedef struct XNode XNode;

struct XNode {
	ZObj *obj;
	ZObj *name;                 /* atom */
	XNode *parent, *first, *last, *next, *prev;
	XDoc *doc;                  /* set while this node is a document's root */
	ZObj **attrs;               /* name, value atom pairs */
	int nattrs, capattrs;
	char *text;                 /* raw character data directly inside, or NULL */
	size_t ntext, captext;
};

struct XDoc {
	ZObj *obj;
	XNode *root;
};

static pthread_mutex_t xml_mu;
static pthread_once_t xml_once = PTHREAD_ONCE_INIT;

static void xml_mu_init(void)
{
	pthread_mutexattr_t a;
	pthread_mutexattr_init(&a);
	pthread_mutexattr_settype(&a, PTHREAD_MUTEX_RECURSIVE);
	pthread_mutex_init(&xml_mu, &a);
	pthread_mutexattr_destroy(&a);
}

static void xlock(void)
{
	pthread_once(&xml_once, xml_mu_init);
	pthread_mutex_lock(&xml_mu);
}

static void xunlock(void) { pthread_mutex_unlock(&xml_mu); }

/* ------------------------------------------------------------------------------------------ */
/* nodes                                                                                       */

static void node_free(ZObj *o)
{
	XNode *n = o->data;
	if (!n)
		return;
	xlock();
	XNode *c = n->first;
	n->first = n->last = NULL;
	for (XNode *k = c; k; k = k->next)
		k->parent = NULL;
	xunlock();
	while (c) {
		XNode *next = c->next;
		xlock();
		c->next = c->prev = NULL;
		xunlock();
		zderef(c->obj);         /* our reference to the child */
		c = next;
	}
	free(n->attrs);
	free(n->text);
	free(n);
	o->data = NULL;
}

/* a new detached node with refs = 1 */
static XNode *node_new(ZObj *name)
{
	XNode *n = calloc(1, sizeof *n);
	if (!n)
		return NULL;
	n->name = name ? name : zstr("");
	n->obj = zobj_new(ZK_XMLNODE, "ZAP.Core.ZXMLNode", n, node_free);
	if (!n->obj) {
		free(n);
		return NULL;
	}
	return n;
}

static XNode *node_of(ZObj *o)
{
	if (!o || !zvalid(o) || o->kind != ZK_XMLNODE)
		return NULL;
	return o->data;
}

/* appends child (whose reference the parent takes over); caller holds the lock */
static void node_append(XNode *parent, XNode *child)
{
	child->parent = parent;
	child->prev = parent->last;
	child->next = NULL;
	if (parent->last)
		parent->last->next = child;
	else
		parent->first = child;
	parent->last = child;
}

static void node_text_add(XNode *n, const char *s, size_t len)
{
	if (n->ntext + len + 1 > n->captext) {
		size_t cap = n->captext ? n->captext : 32;
		while (cap < n->ntext + len + 1)
			cap *= 2;
		char *p = realloc(n->text, cap);
		if (!p)
			return;
		n->text = p;
		n->captext = cap;
	}
	memcpy(n->text + n->ntext, s, len);
	n->ntext += len;
	n->text[n->ntext] = 0;
}

/* sets (value non-NULL) or removes an attribute; caller holds the lock */
static int node_set_attr(XNode *n, ZObj *name, ZObj *value)
{
	for (int i = 0; i < n->nattrs; i++) {
		if (n->attrs[2 * i] != name)
			continue;
		if (value) {
			n->attrs[2 * i + 1] = value;
		} else {
			memmove(n->attrs + 2 * i, n->attrs + 2 * i + 2,
				sizeof *n->attrs * 2 * (n->nattrs - i - 1));
			n->nattrs--;
		}
		return Z_OK;
	}
	if (!value)
		return Z_OK;
	if (n->nattrs == n->capattrs) {
		int cap = n->capattrs ? n->capattrs * 2 : 4;
		ZObj **a = realloc(n->attrs, sizeof *a * 2 * cap);
		if (!a)
			return Z_FAIL;
		n->attrs = a;
		n->capattrs = cap;
	}
	n->attrs[2 * n->nattrs] = name;
	n->attrs[2 * n->nattrs + 1] = value;
	n->nattrs++;
	return Z_OK;
}

static int is_space(char c) { return c == ' ' || c == '\t' || c == '\n' || c == '\r'; }

/* ------------------------------------------------------------------------------------------ */
/* documents                                                                                   */

static void doc_free(ZObj *o)
{
	XDoc *d = o->data;
	if (!d)
		return;
	xlock();
	XNode *root = d->root;
	d->root = NULL;
	if (root)
		root->doc = NULL;
	xunlock();
	if (root)
		zderef(root->obj);
	free(d);
	o->data = NULL;
}

static XDoc *doc_of(ZObj *o)
{
	if (!o || !zvalid(o) || o->kind != ZK_XML)
		return NULL;
	return o->data;
}

/* makes root (its reference taken over) the document's root; the old root is let go */
static void doc_set_root(XDoc *d, XNode *root)
{
	xlock();
	XNode *old = d->root;
	if (old)
		old->doc = NULL;
	d->root = root;
	if (root)
		root->doc = d;
	xunlock();
	if (old)
		zderef(old->obj);
}

ZObj *NZXML_New(void)
{
	XDoc *d = calloc(1, sizeof *d);
	if (!d)
		return NULL;
	d->obj = zobj_new(ZK_XML, "ZAP.Core.ZXML", d, doc_free);
	if (!d->obj)
		free(d);
	return d->obj;
}

ZObj *NZXML_GetRoot(ZObj *xml)
{
	XDoc *d = doc_of(xml);
	if (!d)
		return NULL;
	xlock();
	ZObj *r = d->root ? zref(d->root->obj) : NULL;
	xunlock();
	return r;
}

int NZXML_Create(ZObj *xml, ZObj *root_name, ZObj **out)
{
	if (out)
		*out = NULL;
	XDoc *d = doc_of(xml);
	if (!d || !root_name || !out)
		return Z_EINVALARG;
	XNode *n = node_new(root_name);
	if (!n)
		return Z_FAIL;
	*out = zref(n->obj);
	doc_set_root(d, n);
	return Z_OK;
}

/* ------------------------------------------------------------------------------------------ */
/* parsing                                                                                     */

typedef struct Parse {
	XML_Parser p;
	XNode *root;        /* owns one reference */
	XNode *cur;
	int failed;
} Parse;

static void on_start(void *ud, const XML_Char *name, const XML_Char **atts)
{
	Parse *ps = ud;
	if (ps->failed)
		return;
	XNode *n = node_new(zstr(name));
	if (!n) {
		ps->failed = 1;
		XML_StopParser(ps->p, XML_FALSE);
		return;
	}
	for (int i = 0; atts[i] && atts[i + 1]; i += 2)
		node_set_attr(n, zstr(atts[i]), zstr(atts[i + 1]));
	if (ps->cur)
		node_append(ps->cur, n);   /* not yet shared: no lock needed */
	else if (!ps->root)
		ps->root = n;
	else
		zderef(n->obj);            /* cannot happen in well-formed XML */
	ps->cur = n;
}

static void on_end(void *ud, const XML_Char *name)
{
	(void)name;
	Parse *ps = ud;
	if (ps->cur)
		ps->cur = ps->cur->parent;
}

static void on_text(void *ud, const XML_Char *s, int len)
{
	Parse *ps = ud;
	if (ps->cur && len > 0)
		node_text_add(ps->cur, s, (size_t)len);
}

static void parse_begin(Parse *ps, const char *encoding)
{
	memset(ps, 0, sizeof *ps);
	ps->p = XML_ParserCreate(encoding);
	if (!ps->p) {
		ps->failed = 1;
		return;
	}
	XML_SetUserData(ps->p, ps);
	XML_SetElementHandler(ps->p, on_start, on_end);
	XML_SetCharacterDataHandler(ps->p, on_text);
}

static int parse_chunk(Parse *ps, const char *buf, int len, int final, const char *what)
{
	if (ps->failed)
		return Z_FAIL;
	if (XML_Parse(ps->p, buf, len, final) == XML_STATUS_ERROR) {
		ps->failed = 1;
		zlog("xml: %s: line %lu: %s", what, (unsigned long)XML_GetCurrentLineNumber(ps->p),
		     XML_ErrorString(XML_GetErrorCode(ps->p)));
		return Z_FAIL;
	}
	return Z_OK;
}

/* ends a parse; returns the root (+1) or NULL */
static XNode *parse_end(Parse *ps)
{
	if (ps->p)
		XML_ParserFree(ps->p);
	if (ps->failed || !ps->root) {
		if (ps->root)
			zderef(ps->root->obj);
		return NULL;
	}
	return ps->root;
}

/* a +1 root element node for an XML text, NULL if it does not parse; for other areas */
ZObj *zxml_parse_mem(const char *buf, size_t len, int *rc)
{
	Parse ps;
	parse_begin(&ps, NULL);
	parse_chunk(&ps, buf ? buf : "", (int)len, 1, "buffer");
	XNode *root = parse_end(&ps);
	if (rc)
		*rc = root ? Z_OK : Z_FAIL;
	return root ? root->obj : NULL;
}

/* finishes a Parse* call: sets the document root and the out parameter */
static int parse_finish(XDoc *d, Parse *ps, ZObj **out)
{
	XNode *root = parse_end(ps);
	if (!root)
		return Z_FAIL;
	*out = zref(root->obj);
	doc_set_root(d, root);
	return Z_OK;
}

int NZXML_ParseUri(ZObj *xml, ZObj *uri, ZObj **out)
{
	if (out)
		*out = NULL;
	XDoc *d = doc_of(xml);
	if (!d || !out)
		return Z_EINVALARG;
	if (!uri)
		return Z_ENOENT;
	const char *u = zstr_c(uri);
	int fd = zuri_open_fd(u, 1);
	if (fd < 0)
		return fd;
	Parse ps;
	parse_begin(&ps, NULL);
	char buf[16384];
	for (;;) {
		ssize_t r = read(fd, buf, sizeof buf);
		if (r < 0 && errno == EINTR)
			continue;
		if (r < 0) {
			zlog("xml: read %s: %s", u, strerror(errno));
			ps.failed = 1;
			break;
		}
		if (parse_chunk(&ps, buf, (int)r, r == 0, u) != Z_OK || r == 0)
			break;
	}
	close(fd);
	return parse_finish(d, &ps, out);
}

/* reads the stream from its current position to its end */
int NZXML_ParseStream(ZObj *xml, ZObj *stream, ZObj **out)
{
	if (out)
		*out = NULL;
	XDoc *d = doc_of(xml);
	if (!d || !out || !stream)
		return Z_EINVALARG;
	Parse ps;
	parse_begin(&ps, NULL);
	char buf[16384];
	for (;;) {
		int r = zstream_read(stream, buf, sizeof buf);
		if (r < 0) {
			zlog("xml: stream read failed (%d)", r);
			ps.failed = 1;
			break;
		}
		if (parse_chunk(&ps, buf, r, r == 0, "stream") != Z_OK || r == 0)
			break;
	}
	return parse_finish(d, &ps, out);
}

/* the string is UTF-8 whatever its declaration says */
int NZXML_ParseString(ZObj *xml, ZObj *text, ZObj **out)
{
	if (out)
		*out = NULL;
	XDoc *d = doc_of(xml);
	if (!d || !out || !text)
		return Z_EINVALARG;
	ZStr *s = zstr_data(text);
	Parse ps;
	parse_begin(&ps, "UTF-8");
	parse_chunk(&ps, s && s->utf8 ? s->utf8 : "", s ? (int)s->bytes : 0, 1, "string");
	return parse_finish(d, &ps, out);
}

/* ------------------------------------------------------------------------------------------ */
/* writing                                                                                     */

typedef struct Out { char *p; size_t n, cap; } Out;

static void out_add(Out *o, const char *s, size_t n)
{
	if (o->n + n + 1 > o->cap) {
		size_t cap = o->cap ? o->cap : 256;
		while (cap < o->n + n + 1)
			cap *= 2;
		char *p = realloc(o->p, cap);
		if (!p)
			return;
		o->p = p;
		o->cap = cap;
	}
	memcpy(o->p + o->n, s, n);
	o->n += n;
	o->p[o->n] = 0;
}

static void out_adds(Out *o, const char *s) { out_add(o, s, strlen(s)); }

static void out_escaped(Out *o, const char *s, size_t n, int attr)
{
	for (size_t i = 0; i < n; i++) {
		char c = s[i];
		if (c == '&') out_adds(o, "&amp;");
		else if (c == '<') out_adds(o, "&lt;");
		else if (c == '>') out_adds(o, "&gt;");
		else if (attr && c == '"') out_adds(o, "&quot;");
		else if (attr && c == '\n') out_adds(o, "&#10;");
		else if (attr && c == '\t') out_adds(o, "&#9;");
		else if (c == '\r') out_adds(o, "&#13;");
		else out_add(o, &c, 1);
	}
}

/* trimmed text of a node: start and length */
static const char *node_trimmed(XNode *n, size_t *len)
{
	if (!n->text) {
		*len = 0;
		return "";
	}
	const char *s = n->text, *e = n->text + n->ntext;
	while (s < e && is_space(*s))
		s++;
	while (e > s && is_space(e[-1]))
		e--;
	*len = (size_t)(e - s);
	return s;
}

/* caller holds the lock */
static void write_node(Out *o, XNode *n, int pretty, int depth)
{
	if (pretty)
		for (int i = 0; i < depth; i++)
			out_adds(o, "  ");
	const char *name = zstr_c(n->name);
	out_adds(o, "<");
	out_adds(o, name);
	for (int i = 0; i < n->nattrs; i++) {
		out_adds(o, " ");
		out_adds(o, zstr_c(n->attrs[2 * i]));
		out_adds(o, "=\"");
		const char *v = zstr_c(n->attrs[2 * i + 1]);
		out_escaped(o, v, strlen(v), 1);
		out_adds(o, "\"");
	}
	size_t tlen;
	const char *text = node_trimmed(n, &tlen);
	if (!tlen && !n->first) {
		out_adds(o, pretty ? "/>\n" : "/>");
		return;
	}
	out_adds(o, ">");
	out_escaped(o, text, tlen, 0);
	if (n->first) {
		if (pretty)
			out_adds(o, "\n");
		for (XNode *c = n->first; c; c = c->next)
			write_node(o, c, pretty, depth + 1);
		if (pretty)
			for (int i = 0; i < depth; i++)
				out_adds(o, "  ");
	}
	out_adds(o, "</");
	out_adds(o, name);
	out_adds(o, pretty ? ">\n" : ">");
}

/* the text of a document (with its declaration) or of one node; malloc'd */
static Out serialize(XDoc *d, XNode *n, int pretty)
{
	Out o = {0};
	out_adds(&o, "");
	xlock();
	if (d) {
		out_adds(&o, "<?xml version=\"1.0\" encoding=\"utf-8\"?>");
		if (pretty)
			out_adds(&o, "\n");
		n = d->root;
	}
	if (n)
		write_node(&o, n, pretty, 0);
	xunlock();
	return o;
}

ZObj *NZXML_ToXMLString(ZObj *xml, int pretty)
{
	XDoc *d = doc_of(xml);
	if (!d)
		return NULL;
	Out o = serialize(d, NULL, pretty);
	ZObj *s = zstr_n(o.p ? o.p : "", o.n);
	free(o.p);
	return zref(s);
}

int NZXML_ToXMLStream(ZObj *xml, ZObj *stream, int pretty)
{
	XDoc *d = doc_of(xml);
	if (!d || !stream)
		return Z_EINVALARG;
	Out o = serialize(d, NULL, pretty);
	int rc = Z_OK;
	if (o.n) {
		int w = zstream_write(stream, o.p, (int)o.n);
		rc = w == (int)o.n ? Z_OK : (w < 0 ? w : Z_FAIL);
	}
	free(o.p);
	return rc;
}

int NZXML_ToXMLUri(ZObj *xml, ZObj *uri, int pretty)
{
	XDoc *d = doc_of(xml);
	if (!d || !uri)
		return Z_EINVALARG;
	int fd = zuri_open_fd(zstr_c(uri), 2);
	if (fd < 0)
		return fd;
	Out o = serialize(d, NULL, pretty);
	int rc = Z_OK;
	size_t done = 0;
	while (done < o.n) {
		ssize_t w = write(fd, o.p + done, o.n - done);
		if (w < 0 && errno == EINTR)
			continue;
		if (w <= 0) {
			rc = w < 0 ? -1000 - errno : Z_FAIL;
			break;
		}
		done += (size_t)w;
	}
	if (close(fd) != 0 && rc == Z_OK)
		rc = -1000 - errno;
	free(o.p);
	return rc;
}

/* ------------------------------------------------------------------------------------------ */
/* node entry points                                                                           */

ZObj *NZXMLNode_GetName(ZObj *node)
{
	XNode *n = node_of(node);
	return n ? zref(n->name) : NULL;
}

ZObj *NZXMLNode_Child(ZObj *node)
{
	XNode *n = node_of(node);
	if (!n)
		return NULL;
	xlock();
	ZObj *r = n->first ? zref(n->first->obj) : NULL;
	xunlock();
	return r;
}

ZObj *NZXMLNode_Next(ZObj *node)
{
	XNode *n = node_of(node);
	if (!n)
		return NULL;
	xlock();
	ZObj *r = n->next ? zref(n->next->obj) : NULL;
	xunlock();
	return r;
}

/* the first direct child with exactly this name */
ZObj *NZXMLNode_FindChild(ZObj *node, ZObj *name)
{
	XNode *n = node_of(node);
	if (!n || !name)
		return NULL;
	xlock();
	ZObj *r = NULL;
	for (XNode *c = n->first; c; c = c->next)
		if (c->name == name) {
			r = zref(c->obj);
			break;
		}
	xunlock();
	return r;
}

/* the character data directly inside the element, trimmed; "" when there is none */
ZObj *NZXMLNode_GetValue(ZObj *node)
{
	XNode *n = node_of(node);
	if (!n)
		return NULL;
	xlock();
	size_t len;
	const char *s = node_trimmed(n, &len);
	ZObj *r = zstr_n(s, len);
	xunlock();
	return zref(r);
}

int NZXMLNode_SetValue(ZObj *node, ZObj *text)
{
	XNode *n = node_of(node);
	if (!n)
		return Z_EINVALARG;
	ZStr *s = text ? zstr_data(text) : NULL;
	xlock();
	n->ntext = 0;
	if (n->text)
		n->text[0] = 0;
	if (s && s->bytes)
		node_text_add(n, s->utf8, s->bytes);
	xunlock();
	return Z_OK;
}

int NZXMLNode_GetAttrCount(ZObj *node)
{
	XNode *n = node_of(node);
	if (!n)
		return 0;
	xlock();
	int c = n->nattrs;
	xunlock();
	return c;
}

ZObj *NZXMLNode_GetAttrValue(ZObj *node, ZObj *name)
{
	XNode *n = node_of(node);
	if (!n || !name)
		return NULL;
	xlock();
	ZObj *r = NULL;
	for (int i = 0; i < n->nattrs; i++)
		if (n->attrs[2 * i] == name) {
			r = n->attrs[2 * i + 1];
			break;
		}
	xunlock();
	return zref(r);
}

/* a NULL value removes the attribute */
int NZXMLNode_SetAttrValue(ZObj *node, ZObj *name, ZObj *value)
{
	XNode *n = node_of(node);
	if (!n || !name)
		return Z_EINVALARG;
	xlock();
	int rc = node_set_attr(n, name, value);
	xunlock();
	return rc;
}

/* appends a new element as the last child; returns it (+1) */
ZObj *NZXMLNode_AddChild(ZObj *node, ZObj *name)
{
	XNode *n = node_of(node);
	if (!n || !name)
		return NULL;
	XNode *c = node_new(name);
	if (!c)
		return NULL;
	ZObj *r = zref(c->obj);     /* the caller's; the parent takes over the first */
	xlock();
	node_append(n, c);
	xunlock();
	return r;
}

/* detaches the node from its parent or document, which drop their reference */
void NZXMLNode_Remove(ZObj *node)
{
	XNode *n = node_of(node);
	if (!n)
		return;
	int held = 0;
	xlock();
	if (n->parent) {
		XNode *p = n->parent;
		if (n->prev)
			n->prev->next = n->next;
		else
			p->first = n->next;
		if (n->next)
			n->next->prev = n->prev;
		else
			p->last = n->prev;
		n->parent = n->next = n->prev = NULL;
		held = 1;
	} else if (n->doc) {
		n->doc->root = NULL;
		n->doc = NULL;
		held = 1;
	}
	xunlock();
	if (held)
		zderef(node);
}

ZObj *NZXMLNode_ToXMLString(ZObj *node, int pretty)
{
	XNode *n = node_of(node);
	if (!n)
		return NULL;
	Out o = serialize(NULL, n, pretty);
	ZObj *s = zstr_n(o.p ? o.p : "", o.n);
	free(o.p);
	return zref(s);
}
