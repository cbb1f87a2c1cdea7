/*
 * Stand-in for the device firmware (lib__Internal.so), not the real firmware.
 * Area: Lua (NZLuaState_*, Lua/ZLuaState.cs), handing on to Debian's Lua 5.4 (liblua5.4).
 *
 * A ZLuaState is one lua_State with the standard libraries, print sent to the log (stderr), and:
 *   LZObject_Call(obj, method, ...)  the global ZLuaMethod calls: obj[method](obj, ...)
 *   zap.http_get(url)               sends one GET (NZHTTPRequest_Create/SendAsync, http.c); gives
 *                                   the request (an object) and its request ID, or nil and the
 *                                   error code; the answer comes as a ZHTTPResponse event
 *   zap.http_status(response)       a ZHTTPResponse's HTTP status, error code and request ID
 *   zap.registry(key)               a registry value as a string, or nil
 *   zap.log(...)                    one line to the log
 *
 * Scripts: LoadScript takes an asset:/, zsm:/ or file: URI (mapped onto the device root), an
 * absolute file path, or a bare name such as "LNetworks", looked up as <name>.lua in the
 * downloaded scripts first, then the shipped ones:
 *   zsm:/state/LuaScripts/, zsm:/state/LuaScripts/Networks/,
 *   asset:/ZAP.Lua/LuaScripts/, asset:/ZAP.Lua/LuaScripts/Networks/
 * (package.path holds the same folders). It returns 0, ENOENT (-1002) or FAIL (-1, logged).
 *
 * Values crossing over:
 *   strings    ZString atoms <-> Lua strings (UTF-8)
 *   numbers    int <-> integer (a float pops truncated; a string pops as its number)
 *   booleans   bool <-> boolean (PopBool is Lua's truth: only nil and false are false)
 *   objects    a native object (NZObject handle) is a userdata holding its own reference; the
 *              same handle is always the same userdata, and it pops (PopTable) or goes into a
 *              table as the same handle. Its fields read as obj.name.
 *   tables     a ZHashtable (or any object's fields) pushes as a new table: text fields as
 *              strings (a null text as false), numbers as integers, nested hash tables as
 *              nested tables, other objects as userdata. A table pops as a new ZHashtable:
 *              keys as text (1 -> "1"), strings as text, integers as Int (Long past 32 bits),
 *              other numbers as text, true as "true" and false as a null text (the registry's
 *              spelling of booleans), nested tables as nested hash tables, objects as objects;
 *              functions and the like are left out.
 * Call(n, r) calls the function below the n arguments in protected mode. On an error (also a
 * missing function) it logs the message, leaves r nils in place of the results and returns
 * FAIL (-1). Popping an empty stack gives NULL, 0 or false.
 * Every entry point holds the state's lock; a NULL or foreign handle does nothing.
 */
#define _GNU_SOURCE
#include "zobj.h"

#include <lauxlib.h>
#include <limits.h>
#include <lua.h>
#include <lualib.h>
#include <math.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

#define Z_INVALIDARG (-4)

/* core.c and store.c */
ZObj *NZHashtable_Create(int32_t capacity);
ZObj *NZRegistry_GetRegistry(void);
uint8_t NZObject_GetStringField(ZObj *o, ZObj *name, ZObj **out);
int NZObject_SetStringField(ZObj *o, ZObj *name, ZObj *s);
int NZObject_SetLongField(ZObj *o, ZObj *name, int32_t v);
int NZObject_SetLongLongField(ZObj *o, ZObj *name, int64_t v);
int NZObject_SetNZObjectField(ZObj *o, ZObj *name, ZObj *v);

/* http.c (declared by the managed code, Network/ZHTTPRequest.cs, with these signatures) */
void *NZHTTPRequest_Create(void *method, void *uri);
int32_t NZHTTPRequest_SendAsync(void *request);
uint32_t NZHTTPRequest_GetRequestID(void *request);
void NZHTTPRequest_WaitUntilComplete(void *request, int32_t wait);
uint32_t NZHTTPResponse_GetRequestID(void *response);
int32_t NZHTTPResponse_GetError(void *response);
int32_t NZHTTPResponse_GetHTTPResult(void *response);

#define ZOBJ_META "ZAP.ZObject"
#define MAX_DEPTH 16            /* nesting of tables converted either way */

static char g_cache_key;        /* registry key: handle -> its userdata (weak values) */

typedef struct LuaData {
	lua_State *L;
} LuaData;

/* ------------------------------------------------------------------------------------------ */
/* the state object                                                                            */
/* ------------------------------------------------------------------------------------------ */

static void lua_free(ZObj *o)
{
	LuaData *d = o->data;
	if (!d) return;
	pthread_mutex_lock(&o->lock);
	if (d->L) lua_close(d->L);
	d->L = NULL;
	pthread_mutex_unlock(&o->lock);
	free(d);
	o->data = NULL;
}

/* the Lua state of a ZLuaState handle, with its lock taken; NULL (and no lock) if not one */
static lua_State *lock_state(ZObj *o)
{
	if (!zvalid(o) || o->free_fn != lua_free) return NULL;
	pthread_mutex_lock(&o->lock);
	LuaData *d = o->data;
	if (!d || !d->L) {
		pthread_mutex_unlock(&o->lock);
		return NULL;
	}
	return d->L;
}

static void unlock_state(ZObj *o)
{
	pthread_mutex_unlock(&o->lock);
}

static int is_hashtable(ZObj *o)
{
	static ZObj *type;
	if (!type) type = zstr("ZAP.Core.ZHashtable");
	return zvalid(o) && o->type == type;
}

/* ------------------------------------------------------------------------------------------ */
/* objects as userdata                                                                          */
/* ------------------------------------------------------------------------------------------ */

static void push_atom(lua_State *L, ZObj *s)
{
	ZStr *d = zstr_data(s);
	if (d) lua_pushlstring(L, d->utf8, d->bytes);
	else lua_pushnil(L);
}

/* the object a value stands for (borrowed), or NULL */
static ZObj *to_zobj(lua_State *L, int idx)
{
	ZObj **u = luaL_testudata(L, idx, ZOBJ_META);
	return u ? *u : NULL;
}

/* pushes o (borrowed): NULL as nil, a string as a Lua string, anything else as its userdata */
static void push_zobj(lua_State *L, ZObj *o)
{
	if (!zvalid(o)) { lua_pushnil(L); return; }
	if (o->kind == ZK_STRING) { push_atom(L, o); return; }
	lua_rawgetp(L, LUA_REGISTRYINDEX, &g_cache_key);
	if (lua_rawgetp(L, -1, o) == LUA_TUSERDATA) {
		lua_remove(L, -2);
		return;
	}
	lua_pop(L, 1);
	ZObj **u = lua_newuserdatauv(L, sizeof *u, 0);
	*u = NULL;
	luaL_setmetatable(L, ZOBJ_META);
	*u = zref(o);
	lua_pushvalue(L, -1);
	lua_rawsetp(L, -3, o);
	lua_remove(L, -2);
}

static int zobj_gc(lua_State *L)
{
	ZObj **u = luaL_checkudata(L, 1, ZOBJ_META);
	zderef(*u);
	*u = NULL;
	return 0;
}

/* a field's value copied out under the object's lock (an object value with its own reference) */
typedef struct FieldCopy {
	ZObj *name;
	int type;
	union { ZObj *s; int64_t n; ZObj *o; } v;
} FieldCopy;

static void copy_field(ZField *f, FieldCopy *c)
{
	c->name = f->name;
	c->type = f->type;
	switch (f->type) {
	case ZF_STR: c->v.s = f->v.s; break;
	case ZF_I32: c->v.n = f->v.i32; break;
	case ZF_I64: c->v.n = f->v.i64; break;
	case ZF_TIME: c->v.n = f->v.t; break;
	case ZF_OBJ: c->v.o = zref(f->v.o); break;
	}
}

static void push_table(lua_State *L, ZObj *bag, int depth);

/* pushes a copied field value; nested hash tables become tables while depth allows */
static void push_field(lua_State *L, FieldCopy *c, int depth)
{
	switch (c->type) {
	case ZF_STR:
		if (c->v.s) push_atom(L, c->v.s);
		else lua_pushboolean(L, 0);
		break;
	case ZF_I32:
	case ZF_I64:
	case ZF_TIME:
		lua_pushinteger(L, c->v.n);
		break;
	case ZF_OBJ:
		if (is_hashtable(c->v.o) && depth < MAX_DEPTH) push_table(L, c->v.o, depth + 1);
		else push_zobj(L, c->v.o);
		break;
	default:
		lua_pushnil(L);
	}
}

/* obj.name: the field's value, or nil */
static int zobj_index(lua_State *L)
{
	ZObj *o = to_zobj(L, 1);
	size_t len;
	const char *key = lua_tolstring(L, 2, &len);
	if (!zvalid(o) || !key) return 0;
	FieldCopy c;
	int found = 0;
	pthread_mutex_lock(&o->lock);
	ZField *f = zget(o, zstr_n(key, len));
	if (f) { copy_field(f, &c); found = 1; }
	pthread_mutex_unlock(&o->lock);
	if (!found) return 0;
	push_field(L, &c, 0);
	if (c.type == ZF_OBJ) zderef(c.v.o);
	return 1;
}

static int zobj_tostring(lua_State *L)
{
	ZObj *o = to_zobj(L, 1);
	lua_pushfstring(L, "%s: %p", zvalid(o) && o->type ? zstr_c(o->type) : "ZObject", (void *)o);
	return 1;
}

/* ------------------------------------------------------------------------------------------ */
/* tables <-> property bags                                                                     */
/* ------------------------------------------------------------------------------------------ */

/* pushes a new table holding the fields of bag */
static void push_table(lua_State *L, ZObj *bag, int depth)
{
	int n = 0;
	FieldCopy *cs = NULL;
	pthread_mutex_lock(&bag->lock);
	for (ZField *f = bag->fields; f; f = f->next) n++;
	cs = calloc((size_t)n + 1, sizeof *cs);
	int k = 0;
	for (ZField *f = bag->fields; f && k < n; f = f->next) copy_field(f, &cs[k++]);
	pthread_mutex_unlock(&bag->lock);
	luaL_checkstack(L, 4, "push_table");
	lua_createtable(L, 0, k);
	for (int i = 0; i < k; i++) {
		push_atom(L, cs[i].name);
		push_field(L, &cs[i], depth);
		lua_rawset(L, -3);
	}
	for (int i = 0; i < k; i++)
		if (cs[i].type == ZF_OBJ) zderef(cs[i].v.o);
	free(cs);
}

/* a key as a string atom; NULL for keys that have no text */
static ZObj *key_atom(lua_State *L, int idx)
{
	char buf[64];
	switch (lua_type(L, idx)) {
	case LUA_TSTRING: {
		size_t len;
		const char *s = lua_tolstring(L, idx, &len);
		return zstr_n(s, len);
	}
	case LUA_TNUMBER:
		if (lua_isinteger(L, idx))
			snprintf(buf, sizeof buf, "%lld", (long long)lua_tointeger(L, idx));
		else
			snprintf(buf, sizeof buf, "%.14g", (double)lua_tonumber(L, idx));
		return zstr(buf);
	case LUA_TBOOLEAN:
		return zstr(lua_toboolean(L, idx) ? "true" : "false");
	}
	return NULL;
}

static ZObj *table_to_bag(lua_State *L, int idx, int depth);

/* stores the value at idx as field name of bag */
static void set_from_value(lua_State *L, ZObj *bag, ZObj *name, int idx, int depth)
{
	char buf[64];
	switch (lua_type(L, idx)) {
	case LUA_TSTRING: {
		size_t len;
		const char *s = lua_tolstring(L, idx, &len);
		NZObject_SetStringField(bag, name, zstr_n(s, len));
		break;
	}
	case LUA_TNUMBER:
		if (lua_isinteger(L, idx)) {
			lua_Integer v = lua_tointeger(L, idx);
			if (v >= INT32_MIN && v <= INT32_MAX) NZObject_SetLongField(bag, name, (int32_t)v);
			else NZObject_SetLongLongField(bag, name, (int64_t)v);
		} else {
			lua_Number d = lua_tonumber(L, idx);
			if (d == floor(d) && d >= INT32_MIN && d <= INT32_MAX) {
				NZObject_SetLongField(bag, name, (int32_t)d);
			} else {
				snprintf(buf, sizeof buf, "%.14g", (double)d);
				NZObject_SetStringField(bag, name, zstr(buf));
			}
		}
		break;
	case LUA_TBOOLEAN:
		NZObject_SetStringField(bag, name, lua_toboolean(L, idx) ? zstr("true") : NULL);
		break;
	case LUA_TTABLE:
		if (depth < MAX_DEPTH) {
			ZObj *sub = table_to_bag(L, idx, depth + 1);
			NZObject_SetNZObjectField(bag, name, sub);
			zderef(sub);
		}
		break;
	case LUA_TUSERDATA: {
		ZObj *o = to_zobj(L, idx);
		if (zvalid(o)) NZObject_SetNZObjectField(bag, name, o);
		break;
	}
	}
}

/* a new (+1) ZHashtable holding the entries of the table at idx */
static ZObj *table_to_bag(lua_State *L, int idx, int depth)
{
	idx = lua_absindex(L, idx);
	ZObj *bag = NZHashtable_Create(0);
	luaL_checkstack(L, 3, "table_to_bag");
	lua_pushnil(L);
	while (lua_next(L, idx)) {
		ZObj *name = key_atom(L, -2);
		if (name) set_from_value(L, bag, name, -1, depth);
		lua_pop(L, 1);
	}
	return bag;
}

/* ------------------------------------------------------------------------------------------ */
/* the functions a state gives its scripts                                                      */
/* ------------------------------------------------------------------------------------------ */

/* the arguments as one line (tostring of each, tab separated) */
static const char *args_line(lua_State *L)
{
	int n = lua_gettop(L);
	luaL_Buffer b;
	luaL_buffinit(L, &b);
	for (int i = 1; i <= n; i++) {
		if (i > 1) luaL_addchar(&b, '\t');
		luaL_tolstring(L, i, NULL);
		luaL_addvalue(&b);
	}
	luaL_pushresult(&b);
	return lua_tostring(L, -1);
}

static int l_log(lua_State *L)
{
	zlog("lua: %s", args_line(L));
	return 0;
}

/* LZObject_Call(obj, method, ...): obj[method](obj, ...), with all its results */
static int l_zobject_call(lua_State *L)
{
	int n = lua_gettop(L);
	int t = lua_type(L, 1);
	const char *method = luaL_checkstring(L, 2);
	if (t != LUA_TTABLE && t != LUA_TUSERDATA)
		return luaL_error(L, "LZObject_Call: no object for method %s (a %s)", method, luaL_typename(L, 1));
	luaL_checkstack(L, n + 2, "LZObject_Call");
	lua_pushvalue(L, 2);
	lua_gettable(L, 1);
	if (!lua_isfunction(L, -1))
		return luaL_error(L, "LZObject_Call: the object has no method %s", method);
	lua_pushvalue(L, 1);
	for (int i = 3; i <= n; i++) lua_pushvalue(L, i);
	lua_call(L, n - 1, LUA_MULTRET);
	return lua_gettop(L) - n;
}

/* zap.http_get(url): request, request ID; or nil, error code */
static int l_http_get(lua_State *L)
{
	const char *url = luaL_checkstring(L, 1);
	ZObj *req = NZHTTPRequest_Create(zstr("GET"), zstr(url));
	if (!zvalid(req)) {
		lua_pushnil(L);
		lua_pushinteger(L, Z_FAIL);
		return 2;
	}
	/* as the managed ZHTTPRequest constructor does */
	NZHTTPRequest_WaitUntilComplete(req, 1);
	int rc = NZHTTPRequest_SendAsync(req);
	if (rc != Z_OK) {
		zderef(req);
		lua_pushnil(L);
		lua_pushinteger(L, rc);
		return 2;
	}
	lua_Integer id = NZHTTPRequest_GetRequestID(req);
	push_zobj(L, req);
	zderef(req);
	lua_pushinteger(L, id);
	return 2;
}

/* zap.http_status(response): HTTP status, error code, request ID */
static int l_http_status(lua_State *L)
{
	ZObj *resp = to_zobj(L, 1);
	if (!zvalid(resp)) return luaL_argerror(L, 1, "a ZHTTPResponse expected");
	lua_pushinteger(L, NZHTTPResponse_GetHTTPResult(resp));
	lua_pushinteger(L, NZHTTPResponse_GetError(resp));
	lua_pushinteger(L, (lua_Integer)NZHTTPResponse_GetRequestID(resp));
	return 3;
}

/* zap.registry(key): the value as a string, or nil */
static int l_registry(lua_State *L)
{
	size_t len;
	const char *key = luaL_checklstring(L, 1, &len);
	ZObj *reg = NZRegistry_GetRegistry();
	ZObj *v = NULL;
	int found = NZObject_GetStringField(reg, zstr_n(key, len), &v);
	zderef(reg);
	if (found && v) push_atom(L, v);
	else lua_pushnil(L);
	return 1;
}

static const luaL_Reg g_zap_lib[] = {
	{ "http_get", l_http_get },
	{ "http_status", l_http_status },
	{ "registry", l_registry },
	{ "log", l_log },
	{ NULL, NULL }
};

static const char *g_script_dirs[] = {
	"zsm:/state/LuaScripts/",
	"zsm:/state/LuaScripts/Networks/",
	"asset:/ZAP.Lua/LuaScripts/",
	"asset:/ZAP.Lua/LuaScripts/Networks/",
};
#define N_SCRIPT_DIRS (sizeof g_script_dirs / sizeof g_script_dirs[0])

static int open_state(lua_State *L)
{
	luaL_openlibs(L);

	lua_newtable(L);                    /* handle -> userdata, weak values */
	lua_newtable(L);
	lua_pushliteral(L, "v");
	lua_setfield(L, -2, "__mode");
	lua_setmetatable(L, -2);
	lua_rawsetp(L, LUA_REGISTRYINDEX, &g_cache_key);

	luaL_newmetatable(L, ZOBJ_META);
	lua_pushcfunction(L, zobj_gc);
	lua_setfield(L, -2, "__gc");
	lua_pushcfunction(L, zobj_index);
	lua_setfield(L, -2, "__index");
	lua_pushcfunction(L, zobj_tostring);
	lua_setfield(L, -2, "__tostring");
	lua_pop(L, 1);

	luaL_newlib(L, g_zap_lib);
	lua_setglobal(L, "zap");
	lua_pushcfunction(L, l_log);
	lua_setglobal(L, "print");
	lua_pushcfunction(L, l_zobject_call);
	lua_setglobal(L, "LZObject_Call");

	/* require finds modules in the script folders */
	luaL_Buffer b;
	luaL_buffinit(L, &b);
	for (size_t i = 0; i < N_SCRIPT_DIRS; i++) {
		char *dir = zuri_path(g_script_dirs[i]);
		if (!dir) continue;
		luaL_addstring(&b, dir);
		luaL_addstring(&b, "?.lua;");
		free(dir);
	}
	luaL_pushresult(&b);
	lua_getglobal(L, "package");
	lua_insert(L, -2);
	lua_setfield(L, -2, "path");
	lua_pop(L, 1);
	return 0;
}

static int on_panic(lua_State *L)
{
	const char *msg = lua_tostring(L, -1);
	zlog("lua: unprotected error: %s", msg ? msg : "?");
	return 0;                           /* Lua aborts next */
}

/* message handler of the protected calls: the message with a traceback */
static int on_error(lua_State *L)
{
	const char *msg = lua_tostring(L, 1);
	if (!msg) msg = lua_pushfstring(L, "(error object is a %s value)", luaL_typename(L, 1));
	luaL_traceback(L, L, msg, 1);
	return 1;
}

/* calls the function below nargs arguments; on an error logs it and leaves nothing */
static int pcall_logged(lua_State *L, int nargs, int nresults, const char *what)
{
	int base = lua_gettop(L) - nargs;
	lua_pushcfunction(L, on_error);
	lua_insert(L, base);
	int rc = lua_pcall(L, nargs, nresults, base);
	lua_remove(L, base);
	if (rc != LUA_OK) {
		const char *msg = lua_tostring(L, -1);
		zlog("lua: %s: %s", what, msg ? msg : "?");
		lua_pop(L, 1);
		return Z_FAIL;
	}
	return Z_OK;
}

/* ------------------------------------------------------------------------------------------ */
/* NZLuaState_* (Lua/ZLuaState.cs)                                                              */
/* ------------------------------------------------------------------------------------------ */

ZObj *NZLuaState_Create(void)
{
	lua_State *L = luaL_newstate();
	if (!L) return NULL;
	lua_atpanic(L, on_panic);
	lua_pushcfunction(L, open_state);
	if (lua_pcall(L, 0, 0, 0) != LUA_OK) {
		zlog("lua: cannot open a state: %s", lua_tostring(L, -1));
		lua_close(L);
		return NULL;
	}
	LuaData *d = calloc(1, sizeof *d);
	d->L = L;
	return zobj_new(ZK_OTHER, "ZAP.Lua.ZLuaState", d, lua_free);
}

/* the file behind a script name (malloc'd), or NULL */
static char *script_file(const char *name)
{
	if (!*name) return NULL;
	if (name[0] == '/') return access(name, R_OK) == 0 ? strdup(name) : NULL;
	if (strchr(name, ':')) {
		char *p = zuri_path(name);
		if (p && access(p, R_OK) == 0) return p;
		free(p);
		return NULL;
	}
	for (size_t i = 0; i < N_SCRIPT_DIRS; i++) {
		char uri[1024];
		snprintf(uri, sizeof uri, "%s%s.lua", g_script_dirs[i], name);
		char *p = zuri_path(uri);
		if (p && access(p, R_OK) == 0) return p;
		free(p);
	}
	return NULL;
}

int32_t NZLuaState_LoadScript(ZObj *o, ZObj *path)
{
	const char *name = zstr_c(path);
	char *file = script_file(name);
	if (!file) {
		zlog("lua: no script %s", name);
		return Z_ENOENT;
	}
	lua_State *L = lock_state(o);
	if (!L) {
		free(file);
		return Z_INVALIDARG;
	}
	int rc;
	if (luaL_loadfilex(L, file, "t") != LUA_OK) {
		zlog("lua: %s", lua_tostring(L, -1));
		lua_pop(L, 1);
		rc = Z_FAIL;
	} else {
		rc = pcall_logged(L, 0, 0, file);
	}
	unlock_state(o);
	free(file);
	return rc;
}

int32_t NZLuaState_Call(ZObj *o, int32_t nargs, int32_t nresults)
{
	lua_State *L = lock_state(o);
	if (!L) return Z_INVALIDARG;
	int rc;
	if (nargs < 0 || nresults < LUA_MULTRET || lua_gettop(L) < nargs + 1) {
		zlog("lua: Call(%d, %d) with %d values on the stack", nargs, nresults, lua_gettop(L));
		lua_settop(L, 0);
		rc = Z_INVALIDARG;
	} else {
		rc = pcall_logged(L, nargs, nresults, "Call");
	}
	if (rc != Z_OK && nresults > 0 && lua_checkstack(L, nresults))
		for (int i = 0; i < nresults; i++) lua_pushnil(L);
	unlock_state(o);
	return rc;
}

void NZLuaState_PushGlobal(ZObj *o, ZObj *symbol)
{
	lua_State *L = lock_state(o);
	if (!L) return;
	if (lua_checkstack(L, 2)) {
		ZStr *s = zstr_data(symbol);
		lua_pushglobaltable(L);
		if (s) {
			lua_pushlstring(L, s->utf8, s->bytes);
			lua_rawget(L, -2);
		} else {
			lua_pushnil(L);
		}
		lua_remove(L, -2);
	}
	unlock_state(o);
}

void NZLuaState_PushNZObject(ZObj *o, ZObj *obj)
{
	lua_State *L = lock_state(o);
	if (!L) return;
	if (lua_checkstack(L, 3)) push_zobj(L, obj);
	unlock_state(o);
}

void NZLuaState_PushString(ZObj *o, ZObj *value)
{
	lua_State *L = lock_state(o);
	if (!L) return;
	if (lua_checkstack(L, 3)) push_zobj(L, value);
	unlock_state(o);
}

void NZLuaState_PushInt(ZObj *o, int32_t value)
{
	lua_State *L = lock_state(o);
	if (!L) return;
	if (lua_checkstack(L, 1)) lua_pushinteger(L, value);
	unlock_state(o);
}

void NZLuaState_PushBool(ZObj *o, int32_t value)
{
	lua_State *L = lock_state(o);
	if (!L) return;
	if (lua_checkstack(L, 1)) lua_pushboolean(L, value != 0);
	unlock_state(o);
}

void NZLuaState_PushTable(ZObj *o, ZObj *table)
{
	lua_State *L = lock_state(o);
	if (!L) return;
	if (lua_checkstack(L, 1)) {
		if (zvalid(table) && table->kind != ZK_STRING) push_table(L, table, 0);
		else lua_pushnil(L);
	}
	unlock_state(o);
}

void NZLuaState_PushNil(ZObj *o)
{
	lua_State *L = lock_state(o);
	if (!L) return;
	if (lua_checkstack(L, 1)) lua_pushnil(L);
	unlock_state(o);
}

ZObj *NZLuaState_PopString(ZObj *o)
{
	lua_State *L = lock_state(o);
	if (!L) return NULL;
	ZObj *s = NULL;
	if (lua_gettop(L) > 0) {
		switch (lua_type(L, -1)) {
		case LUA_TSTRING:
		case LUA_TNUMBER: {
			size_t len;
			const char *p = lua_tolstring(L, -1, &len);
			s = zstr_n(p, len);
			break;
		}
		case LUA_TBOOLEAN:
			s = zstr(lua_toboolean(L, -1) ? "true" : "false");
			break;
		}
		lua_pop(L, 1);
	}
	unlock_state(o);
	return s;
}

int32_t NZLuaState_PopInt(ZObj *o)
{
	lua_State *L = lock_state(o);
	if (!L) return 0;
	int64_t v = 0;
	if (lua_gettop(L) > 0) {
		int isnum;
		if (lua_type(L, -1) == LUA_TBOOLEAN) {
			v = lua_toboolean(L, -1);
		} else {
			lua_Integer i = lua_tointegerx(L, -1, &isnum);
			if (isnum) {
				v = i;
			} else {
				lua_Number d = lua_tonumberx(L, -1, &isnum);
				if (isnum && d == d)
					v = d >= (lua_Number)INT32_MAX ? INT32_MAX : d <= (lua_Number)INT32_MIN ? INT32_MIN : (int64_t)d;
			}
		}
		lua_pop(L, 1);
	}
	unlock_state(o);
	return (int32_t)v;
}

int32_t NZLuaState_PopBool(ZObj *o)
{
	lua_State *L = lock_state(o);
	if (!L) return 0;
	int v = 0;
	if (lua_gettop(L) > 0) {
		v = lua_toboolean(L, -1);
		lua_pop(L, 1);
	}
	unlock_state(o);
	return v;
}

ZObj *NZLuaState_PopTable(ZObj *o)
{
	lua_State *L = lock_state(o);
	if (!L) return NULL;
	ZObj *t = NULL;
	if (lua_gettop(L) > 0) {
		if (lua_type(L, -1) == LUA_TTABLE) t = table_to_bag(L, -1, 0);
		else t = zref(to_zobj(L, -1));
		lua_pop(L, 1);
	}
	unlock_state(o);
	return t;
}

ZObj *NZLuaState_GetVersion(void)
{
	return zstr(LUA_RELEASE);
}
