/*
 * Stand-in for the device firmware (lib__Internal.so), not the real firmware.
 * Area: the community (NZCommunity*, NZBuddy*, NZGroup_*, NZRoster_*, the community events):
 * a plain stand-in for the outside messenger server the device talks to, not that server.
 *
 * Its people are the sample content <root>/sample/community.txt (stubs/device/community.txt; its
 * format is told there): the device owner's account and the sign-in the device keeps, the friends
 * of the account in their groups (online or offline, with the song they play) and the users of
 * the local network. A network of protocol "yahoo" is the messenger: its Connect signs in with the
 * kept sign-in (a password other than the account's is refused: an authentication failure, then
 * Disconnected) and fills its roster with the friends; "mdns" (Others nearby) fills it with the
 * nearby users. Every network has a connection and a roster: the roster's groups (each with its
 * buddies by category: All, Online, Offline, WithMedia, WithoutMedia) and All, a group of every
 * buddy. Changes come into the lists handed out, in place, and their pages hear them.
 *
 * The data tree's Community folder (zcommunity_tree): Networks/<network>/Connection/Roster/
 * {All, Groups/<group>}/<category>, and Messengers/YahooMessenger/Buddies/{GroupList (the
 * messenger's groups), AllFriendsList (the nearby users), ConferenceList, GroupChatList}.
 *
 * What other users do comes as lines of standard input (events.c hands them on):
 *   invite <id>             <id> asks to be the messenger account's friend (OnBuddyRequest)
 *   online <id> | offline <id>   a friend comes online / goes offline
 *   recommend <id> <track id>    a friend recommends a track (OnRecommendation)
 * The stand-in logs what the device sends: "community: Messenger shares Neon Avenue / Mira Vale",
 * "community: recommended Neon Avenue (T1001) to dana", "community: Messenger added kim.novak to
 * Friends", "community: Messenger declined pat".
 */
#define _GNU_SOURCE
#include "zobj.h"

#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <unistd.h>

enum { CAT_ALL, CAT_ONLINE, CAT_OFFLINE, CAT_WITHMEDIA, CAT_WITHOUTMEDIA, NCAT };
static const char *cat_names[NCAT] = { "All", "Online", "Offline", "WithMedia", "WithoutMedia" };

/* CommunityState */
enum { ST_AUTHENTICATED = 1, ST_DISCONNECTED = 2, ST_CONNECTING = 3 };

/* a person of the sample content */
typedef struct Person {
	char *id, *group, *first, *last, *foreign;
	int online, nearby;
	ZObj *media;                            /* ZMetaData of the song played, or NULL */
} Person;

typedef struct Net {
	ZObj *net, *conn, *roster, *all, *groups; /* all: a group; groups: a data list */
	int yahoo, status;
	ZObj **buddies;
	int nb;
} Net;

/* a group's lists by category */
typedef struct Group { ZObj *cat[NCAT]; } Group;

static pthread_mutex_t c_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_once_t c_once = PTHREAD_ONCE_INIT;
static Person *people;
static int npeople;
static char *acc_id, *acc_pw, *acc_first, *acc_last, *login_id, *login_pw;
static Net *nets[4];
static int nnets;
static ZObj *g_networks, *g_tree, *g_grouplist, *g_nearbylist; /* the last two: items */

static char *dup_col(char *s)
{
	return s && *s ? strdup(s) : NULL;
}

static ZObj *metadata(const char *title, const char *artist, const char *album, const char *track)
{
	ZObj *md = zobj_new(ZK_OTHER, "ZAP.MediaUtils.ZMetaData", NULL, NULL);
	if (title)
		zset_str(md, "title", zstr(title));
	if (artist)
		zset_str(md, "artist", zstr(artist));
	if (album) {
		zset_str(md, "album", zstr(album));
		zset_str(md, "albumID", zstr(album));
	}
	if (track)
		zset_str(md, "trackID", zstr(track));
	return md;
}

static void load(void)
{
	char path[4096], line[1024], *col[10];
	snprintf(path, sizeof path, "%s/sample/community.txt", zroot());
	FILE *f = fopen(path, "r");
	if (!f)
		return;
	while (fgets(line, sizeof line, f)) {
		if (line[0] == '#')
			continue;
		int n = ztab_split(line, col, 10);
		if (n >= 5 && !strcmp(col[0], "account")) {
			acc_id = strdup(col[1]);
			acc_pw = strdup(col[2]);
			acc_first = strdup(col[3]);
			acc_last = strdup(col[4]);
		} else if (n >= 3 && !strcmp(col[0], "login")) {
			login_id = strdup(col[1]);
			login_pw = strdup(col[2]);
		} else if ((n >= 6 && !strcmp(col[0], "friend")) || (n >= 4 && !strcmp(col[0], "nearby"))) {
			people = realloc(people, (size_t)(npeople + 1) * sizeof *people);
			Person *p = &people[npeople++];
			memset(p, 0, sizeof *p);
			p->id = strdup(col[1]);
			if (!strcmp(col[0], "friend")) {
				p->group = strdup(col[2]);
				p->first = dup_col(col[3]);
				p->last = dup_col(col[4]);
				p->online = !strcmp(col[5], "online");
				if (n >= 8)
					p->media = metadata(col[6], col[7], n > 8 && *col[8] ? col[8] : NULL,
						n > 9 && *col[9] ? col[9] : NULL);
			} else {
				p->group = strdup("Nearby");
				p->nearby = p->online = 1;
				p->first = dup_col(col[2]);
				p->last = dup_col(col[3]);
				p->foreign = n > 4 ? dup_col(col[4]) : NULL;
				if (n >= 7)
					p->media = metadata(col[5], col[6], NULL, NULL);
			}
		}
	}
	fclose(f);
}

/* a folder whose content is a new data list: the list (borrowed) */
static ZObj *folder(ZObj *parent_list, const char *name, ZObj **content)
{
	ZObj *list = zlist_new("ZAP.Core.ZDataListProxy");
	ZObj *o = ztree_item("ZAP.Core.ZDataItem", name, list);
	zlist_add(parent_list, o);
	zderef(o);
	zderef(list);
	if (content)
		*content = list;
	return o;
}

static void init(void)
{
	load();
	ZObj *top = zlist_new("ZAP.Core.ZDataListProxy"), *messengers, *yahoo, *buddies;
	g_tree = ztree_item("ZAP.Core.ZDataItem", "Community", top);
	folder(top, "Networks", &g_networks);
	folder(top, "Messengers", &messengers);
	folder(messengers, "YahooMessenger", &yahoo);
	folder(yahoo, "Buddies", &buddies);
	g_grouplist = folder(buddies, "GroupList", NULL);
	folder(buddies, "ConferenceList", NULL);
	folder(buddies, "GroupChatList", NULL);
	g_nearbylist = folder(buddies, "AllFriendsList", NULL);
	zderef(top);
}

static void once(void)
{
	pthread_once(&c_once, init);
}

ZObj *zcommunity_tree(void)
{
	once();
	return zref(g_tree);
}

/* a data list gets the items, in place; its reader hears the change */
static void list_set(ZObj *list, ZObj **items, int n)
{
	ZList *l = zlist_of(list);
	pthread_mutex_lock(&list->lock);
	int before = l->n;
	ZObj **old = l->items;
	l->items = NULL;
	l->n = l->cap = 0;
	pthread_mutex_unlock(&list->lock);
	for (int i = 0; i < n; i++)
		zlist_add(list, items[i]);
	for (int i = 0; i < before; i++)
		zderef(old[i]);
	free(old);
	if (before)
		zdatalist_changed(list, 1, 0, before);
	if (n)
		zdatalist_changed(list, 0, 0, n);
}

static ZObj *new_group(const char *name)
{
	Group *g = calloc(1, sizeof *g);
	ZObj *content = zlist_new("ZAP.Core.ZDataListProxy");
	ZObj *o = zobj_new(ZK_OTHER, "ZAP.Community.ZGroup", g, NULL);
	zset_str(o, "name", zstr(name));
	zset_str(o, "label", zstr(name));
	zset_obj(o, "content", content);
	for (int c = 0; c < NCAT; c++) {
		g->cat[c] = zlist_new("ZAP.Core.ZDataListProxy");
		ZObj *item = ztree_item("ZAP.Core.ZDataItem", cat_names[c], g->cat[c]);
		zlist_add(content, item);
		zderef(item);
	}
	zderef(content);
	return o;
}

static Group *group_of(ZObj *o)
{
	return zvalid(o) && o->type == zstr("ZAP.Community.ZGroup") ? o->data : NULL;
}

static const char *text(ZObj *o, const char *name)
{
	ZField *f = zvalid(o) ? zget(o, zstr(name)) : NULL;
	return f && f->type == ZF_STR && f->v.s ? zstr_c(f->v.s) : NULL;
}

static ZObj *obj(ZObj *o, const char *name)
{
	ZField *f = zvalid(o) ? zget(o, zstr(name)) : NULL;
	return f && f->type == ZF_OBJ ? f->v.o : NULL;
}

static int32_t int_of(ZObj *o, const char *name)
{
	int32_t v = 0;
	zget_i32(o, name, &v);
	return v;
}

/* the group's lists from the buddies in it (all: every buddy of the network); caller holds c_lock */
static void group_fill(Net *n, ZObj *group, int all)
{
	Group *g = group_of(group);
	ZObj **in[NCAT];
	int cnt[NCAT] = {0};
	for (int c = 0; c < NCAT; c++)
		in[c] = calloc((size_t)n->nb + 1, sizeof(ZObj *));
	/* online with media, online without, then offline: the order the friends page lists */
	for (int pass = 0; pass < 3; pass++)
		for (int i = 0; i < n->nb; i++) {
			ZObj *b = n->buddies[i];
			int on = int_of(b, "available"), media = obj(b, "media") != NULL;
			if ((!all && obj(b, "group") != group) || pass != (on ? (media ? 0 : 1) : 2))
				continue;
			in[CAT_ALL][cnt[CAT_ALL]++] = b;
			int c = on ? CAT_ONLINE : CAT_OFFLINE;
			in[c][cnt[c]++] = b;
			if (on) {
				c = media ? CAT_WITHMEDIA : CAT_WITHOUTMEDIA;
				in[c][cnt[c]++] = b;
			}
		}
	for (int c = 0; c < NCAT; c++) {
		list_set(g->cat[c], in[c], cnt[c]);
		free(in[c]);
	}
	zitem_changed(group);
}

/* every list of the network from its buddies; caller holds c_lock */
static void net_fill(Net *n)
{
	ZList *gl = zlist_of(n->groups);
	group_fill(n, n->all, 1);
	for (int i = 0; i < gl->n; i++)
		group_fill(n, gl->items[i], 0);
}

/* the network's group of that name, made if missing (borrowed); caller holds c_lock */
static ZObj *net_group(Net *n, const char *name)
{
	ZList *gl = zlist_of(n->groups);
	for (int i = 0; i < gl->n; i++)
		if (!strcmp(text(gl->items[i], "name"), name))
			return gl->items[i];
	ZObj *g = new_group(name);
	ZObj **items = malloc((size_t)(gl->n + 1) * sizeof *items);
	memcpy(items, gl->items, (size_t)gl->n * sizeof *items);
	items[gl->n] = g;
	list_set(n->groups, items, gl->n + 1);
	free(items);
	zderef(g);
	return g;
}

/* the network's buddy of that id (borrowed), or NULL; caller holds c_lock */
static ZObj *net_buddy(Net *n, const char *id)
{
	for (int i = 0; i < n->nb; i++)
		if (!strcmp(text(n->buddies[i], "id"), id))
			return n->buddies[i];
	return NULL;
}

/* a buddy for the person (or, unknown, for the id alone) in the group; caller holds c_lock */
static void net_add(Net *n, const char *id, Person *p, const char *group, int online)
{
	ZObj *b = zobj_new(ZK_OTHER, "ZAP.Community.ZBuddy", NULL, NULL);
	const char *first = p && p->first ? p->first : id;
	char label[256];
	snprintf(label, sizeof label, "%s%s%s", first, p && p->last ? " " : "", p && p->last ? p->last : "");
	zset_str(b, "id", zstr(id));
	zset_str(b, "first", zstr(first));
	if (p && p->last)
		zset_str(b, "last", zstr(p->last));
	zset_str(b, "name", zstr(id));
	zset_str(b, "label", zstr(label));
	zset_i32(b, "available", online);
	if (p && p->media)
		zset_obj(b, "media", p->media);
	if (p && p->foreign)
		zset_str(b, "foreign", zstr(p->foreign));
	zset_obj(b, "group", net_group(n, group));
	n->buddies = realloc(n->buddies, (size_t)(n->nb + 1) * sizeof *n->buddies);
	n->buddies[n->nb++] = b;
}

static Net *net_of_conn(ZObj *conn)
{
	for (int i = 0; i < nnets; i++)
		if (nets[i]->conn == conn)
			return nets[i];
	return NULL;
}

static Net *net_of(ZObj *net)
{
	for (int i = 0; i < nnets; i++)
		if (nets[i]->net == net)
			return nets[i];
	return NULL;
}

static Net *net_named(const char *protocol)
{
	for (int i = 0; i < nnets; i++)
		if (nets[i]->yahoo == !strcmp(protocol, "yahoo"))
			return nets[i];
	return NULL;
}

static ZObj *community_event(const char *type, Net *n)
{
	ZObj *ev = zevent_new(type);
	zset_obj(ev, "connection", n->conn);
	return ev;
}

/* the connection's state: its listeners and the items that show it hear it */
static void set_status(Net *n, int status)
{
	n->status = status;
	ZObj *ev = community_event("ZAP.Community.ZCommunityStatusEvent", n);
	zset_i32(ev, "status", status);
	zqueue_post(ev);
	zitem_changed(n->conn);
}

/* ------------------------------------------------------------------------------------------ */
/* NZCommunity_*                                                                                */

void *NZCommunity_CreateNetwork(void *name, void *protocol, int32_t persisting)
{
	(void)persisting;
	once();
	pthread_mutex_lock(&c_lock);
	Net *n = calloc(1, sizeof *n);
	n->yahoo = !strcmp(zstr_c(protocol), "yahoo");
	n->status = ST_DISCONNECTED;
	n->net = zobj_new(ZK_OTHER, "ZAP.Community.ZCommunityNetwork", NULL, NULL);
	zset_str(n->net, "name", name);
	zset_str(n->net, "label", name);
	zset_str(n->net, "protocol", protocol);
	ZObj *netc = zlist_new("ZAP.Core.ZDataListProxy"), *connc = zlist_new("ZAP.Core.ZDataListProxy");
	ZObj *rosterc = zlist_new("ZAP.Core.ZDataListProxy");
	n->conn = zobj_new(ZK_OTHER, "ZAP.Community.ZCommunityConnection", NULL, NULL);
	n->roster = zobj_new(ZK_OTHER, "ZAP.Community.ZRoster", NULL, NULL);
	zset_str(n->conn, "name", zstr("Connection"));
	zset_str(n->conn, "label", zstr("Connection"));
	zset_str(n->roster, "name", zstr("Roster"));
	zset_str(n->roster, "label", zstr("Roster"));
	zset_obj(n->net, "content", netc);
	zset_obj(n->conn, "content", connc);
	zset_obj(n->roster, "content", rosterc);
	zlist_add(netc, n->conn);
	zlist_add(connc, n->roster);
	n->all = new_group("All");
	zlist_add(rosterc, n->all);
	folder(rosterc, "Groups", &n->groups);
	zderef(netc);
	zderef(connc);
	zderef(rosterc);
	if (nnets < 4)
		nets[nnets++] = n;
	ZList *top = zlist_of(g_networks);
	ZObj **items = malloc((size_t)(top->n + 1) * sizeof *items);
	memcpy(items, top->items, (size_t)top->n * sizeof *items);
	items[top->n] = n->net;
	list_set(g_networks, items, top->n + 1);
	free(items);
	/* the messenger's groups and the nearby users, where the Messengers folder names them */
	if (n->yahoo)
		zset_obj(g_grouplist, "content", n->groups);
	else
		zset_obj(g_nearbylist, "content", group_of(n->all)->cat[CAT_ALL]);
	pthread_mutex_unlock(&c_lock);
	return zref(n->net);
}

void *NZCommunity_GetNetwork(void *name)
{
	ZObj *r = NULL;
	once();
	pthread_mutex_lock(&c_lock);
	for (int i = 0; i < nnets && !r; i++)
		if (!strcmp(text(nets[i]->net, "name"), zstr_c(name)))
			r = zref(nets[i]->net);
	pthread_mutex_unlock(&c_lock);
	return r;
}

void *NZCommunityNetwork_GetConnection(void *network)
{
	Net *n = net_of(network);
	return n ? zref(n->conn) : NULL;
}

void *NZCommunityNetwork_GetRoster(void *network)
{
	Net *n = net_of(network);
	return n ? zref(n->roster) : NULL;
}

/* ------------------------------------------------------------------------------------------ */
/* NZCommunityConnection_*                                                                      */

void NZCommunityConnection_GetStatus(void *con, int32_t *status)
{
	Net *n = net_of_conn(con);
	*status = n ? n->status : ST_DISCONNECTED;
}

int32_t NZCommunityConnection_GetNetwork(void *con, void **network)
{
	Net *n = net_of_conn(con);
	*network = n ? zref(n->net) : NULL;
	return n ? Z_OK : Z_FAIL;
}

void NZCommunityConnection_GetRoster(void *con, void **roster)
{
	Net *n = net_of_conn(con);
	*roster = n ? zref(n->roster) : NULL;
}

/* the server's answer to a sign-in, a moment after it was sent */
static void *sign_in(void *arg)
{
	Net *n = arg;
	usleep(500 * 1000);
	pthread_mutex_lock(&c_lock);
	if (n->status != ST_CONNECTING) {
		pthread_mutex_unlock(&c_lock);
		return NULL;
	}
	if (n->yahoo && (!acc_id || !login_id || strcmp(login_id, acc_id) || strcmp(login_pw, acc_pw))) {
		zlog("community: Messenger refused the sign-in of %s: wrong ID or password",
			login_id ? login_id : "(none)");
		ZObj *ev = community_event("ZAP.Community.ZAuthenticationFailedEvent", n);
		zset_str(ev, "message", zstr("Invalid ID or password"));
		zqueue_post(ev);
		set_status(n, ST_DISCONNECTED);
		pthread_mutex_unlock(&c_lock);
		return NULL;
	}
	for (int i = 0; i < npeople; i++)
		if (people[i].nearby == !n->yahoo)
			net_add(n, people[i].id, &people[i], people[i].group, people[i].online);
	net_fill(n);
	if (n->yahoo) {
		zset_str(n->conn, "userID", zstr(acc_id));
		ZObj *ev = community_event("ZAP.Community.ZCommunityAccountInfoEvent", n);
		zset_str(ev, "first", zstr(acc_first));
		zset_str(ev, "last", zstr(acc_last));
		zqueue_post(ev);
	}
	zlog("community: %s signed in%s%s, %d buddies", text(n->net, "name"), n->yahoo ? " as " : "",
		n->yahoo ? acc_id : "", n->nb);
	set_status(n, ST_AUTHENTICATED);
	pthread_mutex_unlock(&c_lock);
	return NULL;
}

void NZCommunityConnection_Connect(void *con, int32_t weakLogin)
{
	(void)weakLogin;
	pthread_t t;
	Net *n = net_of_conn(con);
	if (!n)
		return;
	pthread_mutex_lock(&c_lock);
	if (n->status == ST_DISCONNECTED) {
		set_status(n, ST_CONNECTING);
		if (pthread_create(&t, NULL, sign_in, n) == 0)
			pthread_detach(t);
	}
	pthread_mutex_unlock(&c_lock);
}

void NZCommunityConnection_Disconnect(void *con)
{
	Net *n = net_of_conn(con);
	if (!n)
		return;
	pthread_mutex_lock(&c_lock);
	if (n->status != ST_DISCONNECTED) {
		for (int i = 0; i < n->nb; i++)
			zderef(n->buddies[i]);
		n->nb = 0;
		net_fill(n);
		list_set(n->groups, NULL, 0);
		zset_str(n->conn, "userID", NULL);
		zlog("community: %s signed out", text(n->net, "name"));
		set_status(n, ST_DISCONNECTED);
	}
	pthread_mutex_unlock(&c_lock);
}

static int32_t name_of(Net *n, int signed_in, const char *v, void **out)
{
	*out = n && signed_in && v ? zstr(v) : NULL;
	return *out ? Z_OK : Z_FAIL;
}

/* the messenger's account names; the other networks the names the device gave them */
int32_t NZCommunityConnection_GetFirstName(void *con, void **name)
{
	Net *n = net_of_conn(con);
	return name_of(n, n && (!n->yahoo || n->status == ST_AUTHENTICATED),
		n && n->yahoo ? acc_first : text(con, "first"), name);
}

int32_t NZCommunityConnection_GetLastName(void *con, void **name)
{
	Net *n = net_of_conn(con);
	return name_of(n, n && (!n->yahoo || n->status == ST_AUTHENTICATED),
		n && n->yahoo ? acc_last : text(con, "last"), name);
}

int32_t NZCommunityConnection_GetPhoto(void *con, void **uri)
{
	Net *n = net_of_conn(con);
	return name_of(n, n && !n->yahoo, text(con, "photo"), uri);
}

void NZCommunityConnection_SetFirstName(void *con, void *name)
{
	zset_str(con, "first", name);
}

void NZCommunityConnection_SetLastName(void *con, void *name)
{
	zset_str(con, "last", name);
}

void NZCommunityConnection_SetPhoto(void *con, void *uri)
{
	zset_str(con, "photo", uri);
}

/* what the user plays, shown to his friends */
static void share(void *con, ZObj *md)
{
	Net *n = net_of_conn(con);
	if (!n)
		return;
	if (md)
		zlog("community: %s shares %s / %s", text(n->net, "name"), text(md, "title"),
			text(md, "artist"));
	else
		zlog("community: %s shares nothing", text(n->net, "name"));
}

void NZCommunityConnection_SetMedia(void *con, void *media, void *chn)
{
	(void)chn;
	share(con, media ? obj(media, "metaData") : NULL);
}

void NZCommunityConnection_SetServiceMedia(void *con, void *media, void *chn, void *metaData)
{
	(void)media;
	(void)chn;
	share(con, metaData);
}

/* a buddy put in a group of the messenger's list (a nearby user by the messenger id he has) */
static void add_buddy(Net *n, const char *id, const char *group)
{
	Person *p = NULL;
	for (int i = 0; i < npeople && !p; i++)
		if (!strcmp(people[i].id, id) || (people[i].foreign && !strcmp(people[i].foreign, id)))
			p = &people[i];
	net_add(n, id, p, group, 1);
	net_fill(n);
}

void NZCommunityConnection_AddBuddy(void *con, void *buddy, void *group)
{
	Net *n = net_of_conn(con);
	if (!n)
		return;
	pthread_mutex_lock(&c_lock);
	if (n->status == ST_AUTHENTICATED && !net_buddy(n, zstr_c(buddy))) {
		add_buddy(n, zstr_c(buddy), zstr_c(group));
		zlog("community: %s added %s to %s", text(n->net, "name"), zstr_c(buddy), zstr_c(group));
	}
	pthread_mutex_unlock(&c_lock);
}

void NZCommunityConnection_AcceptBuddy(void *con, void *buddy, void *group)
{
	Net *n = net_of_conn(con);
	if (!n)
		return;
	pthread_mutex_lock(&c_lock);
	if (group && !net_buddy(n, zstr_c(buddy)))
		add_buddy(n, zstr_c(buddy), zstr_c(group));
	zlog("community: %s accepted %s%s%s", text(n->net, "name"), zstr_c(buddy),
		group ? " into " : "", group ? zstr_c(group) : "");
	pthread_mutex_unlock(&c_lock);
}

void NZCommunityConnection_DeclineBuddy(void *con, void *buddy)
{
	Net *n = net_of_conn(con);
	if (n)
		zlog("community: %s declined %s", text(n->net, "name"), zstr_c(buddy));
}

/* ------------------------------------------------------------------------------------------ */
/* NZRoster_*, NZGroup_*, NZBuddy_*                                                             */

void *NZRoster_AllBuddies(void *roster)
{
	for (int i = 0; i < nnets; i++)
		if (nets[i]->roster == roster)
			return zref(nets[i]->all);
	return NULL;
}

void *NZRoster_Groups(void *roster)
{
	for (int i = 0; i < nnets; i++)
		if (nets[i]->roster == roster)
			return zref(nets[i]->groups);
	return NULL;
}

int32_t NZGroup_GetName(void *group, void **name)
{
	*name = group_of(group) ? zstr(text(group, "name")) : NULL;
	return *name ? Z_OK : Z_FAIL;
}

int32_t NZGroup_GetBuddies(void *group, int32_t category, void **list)
{
	Group *g = group_of(group);
	*list = g && category >= 0 && category < NCAT ? zref(g->cat[category]) : NULL;
	return *list ? Z_OK : Z_FAIL;
}

int32_t NZGroup_GetBuddiesCount(void *group, int32_t category)
{
	Group *g = group_of(group);
	return g && category >= 0 && category < NCAT ? zlist_of(g->cat[category])->n : 0;
}

/* a buddy of that id in the group */
int32_t NZGroup_HasBuddy(void *group, void *name)
{
	Group *g = group_of(group);
	int found = 0;
	pthread_mutex_lock(&c_lock);
	ZList *l = g ? zlist_of(g->cat[CAT_ALL]) : NULL;
	for (int i = 0; l && i < l->n && !found; i++)
		found = !strcmp(text(l->items[i], "id"), zstr_c(name));
	pthread_mutex_unlock(&c_lock);
	return found;
}

int32_t NZBuddy_Available(void *buddy)
{
	return int_of(buddy, "available");
}

int32_t NZBuddy_HasMedia(void *buddy)
{
	return obj(buddy, "media") != NULL;
}

int32_t NZBuddy_GetMedia(void *buddy, void **media)
{
	*media = zref(obj(buddy, "media"));
	return *media ? Z_OK : Z_FAIL;
}

int32_t NZBuddy_GetGroup(void *buddy, void **group)
{
	*group = zref(obj(buddy, "group"));
	return *group ? Z_OK : Z_FAIL;
}

/* no buddy has a photo */
int32_t NZBuddy_GetPhoto(void *buddy, void **uri)
{
	(void)buddy;
	*uri = NULL;
	return Z_FAIL;
}

/* a nearby user's id on the messenger */
int32_t NZBuddy_GetForeignId(void *buddy, void *network, void **id)
{
	(void)network;
	const char *f = text(buddy, "foreign");
	*id = f ? zstr(f) : NULL;
	return f ? Z_OK : Z_FAIL;
}

int32_t NZBuddy_Compare(void *first, void *second)
{
	const char *a = text(first, "label"), *b = text(second, "label");
	return strcasecmp(a ? a : "", b ? b : "");
}

int32_t NZBuddy_SendRecommendation(void *buddy, void *media, int32_t allowDelay)
{
	(void)allowDelay;
	ZObj *md = obj(media, "metaData");
	zlog("community: recommended %s (%s) to %s", text(md, "title"), text(md, "trackID"),
		text(buddy, "id"));
	return Z_OK;
}

/* ------------------------------------------------------------------------------------------ */
/* the community events                                                                         */

static int32_t event_obj(void *evt, const char *name, void **out)
{
	*out = zref(obj(evt, name));
	return *out ? Z_OK : Z_FAIL;
}

static int32_t event_str(void *evt, const char *name, void **out)
{
	const char *s = text(evt, name);
	*out = s ? zstr(s) : NULL;
	return s ? Z_OK : Z_FAIL;
}

int32_t NZCommunityEvent_GetConnection(void *evt, void **connection)
{
	return event_obj(evt, "connection", connection);
}

int32_t NZCommunityMessage_GetSender(void *evt, void **buddy)
{
	return event_obj(evt, "sender", buddy);
}

int32_t NZRecommendation_GetMetaData(void *evt, void **metaData)
{
	return event_obj(evt, "metaData", metaData);
}

int32_t NZBuddyRequestEvent_GetBuddy(void *evt, void **buddy)
{
	return event_str(evt, "buddy", buddy);
}

int32_t NZAccountInfoEvent_GetFirst(void *evt, void **name)
{
	return event_str(evt, "first", name);
}

int32_t NZAccountInfoEvent_GetLast(void *evt, void **name)
{
	return event_str(evt, "last", name);
}

int32_t NZAccountInfoEvent_GetAvatar(void *evt, void **name)
{
	return event_str(evt, "avatar", name);
}

int32_t NZAuthenticationFailedEvent_GetMessage(void *evt, void **message)
{
	return event_str(evt, "message", message);
}

/* ------------------------------------------------------------------------------------------ */
/* what other users do: lines of standard input                                                 */

int zcommunity_line(const char *cmd, const char *id, const char *arg)
{
	int invite = !strcasecmp(cmd, "invite"), online = !strcasecmp(cmd, "online");
	int offline = !strcasecmp(cmd, "offline"), recommend = !strcasecmp(cmd, "recommend");
	if (!invite && !online && !offline && !recommend)
		return 0;
	once();
	pthread_mutex_lock(&c_lock);
	Net *n = net_named("yahoo");
	ZObj *b = n && id ? net_buddy(n, id) : NULL;
	if (!n || n->status != ST_AUTHENTICATED || !id || (!invite && !b) || (recommend && !arg)) {
		zlog("input: %s needs a user of the signed-in messenger%s", cmd,
			recommend ? " and a track id" : "");
	} else if (invite) {
		zlog("community: invitation from %s", id);
		ZObj *ev = community_event("ZAP.Community.ZCommunityBuddyRequestEvent", n);
		zset_str(ev, "buddy", zstr(id));
		zqueue_post(ev);
	} else if (recommend) {
		/* the track as a friend plays it, when one does */
		ZObj *md = NULL;
		for (int i = 0; i < npeople && !md; i++)
			if (people[i].media && text(people[i].media, "trackID") &&
			    !strcmp(text(people[i].media, "trackID"), arg))
				md = zref(people[i].media);
		if (!md)
			md = metadata(NULL, NULL, NULL, arg);
		zlog("community: %s recommends %s", id, arg);
		ZObj *ev = community_event("ZAP.Community.ZRecommendationEvent", n);
		zset_obj(ev, "sender", b);
		zset_obj(ev, "metaData", md);
		zderef(md);
		zqueue_post(ev);
	} else {
		zset_i32(b, "available", online);
		net_fill(n);
		zlog("community: %s is %s", id, online ? "online" : "offline");
	}
	pthread_mutex_unlock(&c_lock);
	return 1;
}
