/*
 * Stand-in for the device firmware (lib__Internal.so), not the real firmware.
 * Area: the native event queue (NZEventQueue_*, zqueue_post), the device's buttons and wheel
 * read from standard input, the idle timer, and contexts (NZContext_*).
 *
 * Standard input, one command a line (read by a thread started by the first
 * NZEventQueue_GetEvent call, i.e. once the native event dispatcher runs):
 *   <ZButton name>   Select, Up, Down, Left, Right, Back, Next, Previous, Home, PlayPause, Hold,
 *                    Mute, Louder, Quieter, Power: a press, then a release, from the unit
 *   press <ZButton>  a press that stays down (held, as the hold switch is while on) until
 *   release <ZButton>  its release
 *   dock on | off    the player put in / taken out of its dock
 *   headphones on | off, usb on | off   headphones plugged in / out, the USB cable connected /
 *                    disconnected
 *   card in | out    a microSD card inserted / removed
 *   battery N [charging]  the battery at N %, on a charger or not
 *   upgrade <kind>[+<kind>...]  the firmware runs an upgrade of those components (notices.c)
 *   usb wifi <file>  over the connected cable, the PC copies a WiFi configuration file (notices.c)
 *   wifi scan        the periodic WiFi scan at once (device.c)
 *   wheel +1 | -1    a ZWheelEvent turning the wheel by that many steps (+ is clockwise)
 *   volume +1 | -1   a ZVolumeWheelEvent
 *   wait N           sleeps N ms
 *   screen           prints the visible view tree (see render.c) to standard output
 *   invite <id>, online <id>, offline <id>, recommend <id> <track id>   what another user of
 *                    the messenger does (community.c)
 * Empty lines and lines starting with '#' are skipped. At the end of input the thread ends and
 * the program keeps running.
 */
#define _GNU_SOURCE
#include "zobj.h"

#include <ctype.h>
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>
#include <unistd.h>

/* render.c */

/* notices.c */
void zupgrade_start(char *kinds);
void zmtp_wifi_file(const char *file);
int zsleep_input(int button, int pressed);
/* device.c */
void zwifi_scan(void);

/* ------------------------------------------------------------------------------------------ */
/* queue                                                                                      */

typedef struct QNode { struct QNode *next; ZObj *ev; } QNode;

static pthread_mutex_t qlock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t qcond;
static pthread_once_t qonce = PTHREAD_ONCE_INIT;
static QNode *qhead, *qtail;
static int qstopped;            /* NZEventQueue_Stop: for good */
static unsigned qcancel_gen;    /* NZEventQueue_CancelGet wakes the waiters of that moment */

/* idle timer (guarded by qlock) */
static int idle_delay;          /* ms, 0 = off */
static int64_t idle_start;      /* the idle time counts from here */
static int64_t idle_last_reset; /* last input or ResetIdle */
static int idle_posted;         /* one ZIdleEvent per idle period */

static void q_init(void)
{
	pthread_condattr_t a;
	pthread_condattr_init(&a);
	pthread_condattr_setclock(&a, CLOCK_MONOTONIC);
	pthread_cond_init(&qcond, &a);
	pthread_condattr_destroy(&a);
	idle_start = idle_last_reset = znow_ms();
}

static void q_lock(void)
{
	pthread_once(&qonce, q_init);
	pthread_mutex_lock(&qlock);
}

void zqueue_post(ZObj *event)
{
	QNode *n;
	if (!event)
		return;
	q_lock();
	if (qstopped) {
		pthread_mutex_unlock(&qlock);
		zderef(event);
		return;
	}
	n = malloc(sizeof *n);
	if (!n) {
		pthread_mutex_unlock(&qlock);
		zderef(event);
		return;
	}
	n->next = NULL;
	n->ev = event;
	if (qtail)
		qtail->next = n;
	else
		qhead = n;
	qtail = n;
	pthread_cond_broadcast(&qcond);
	pthread_mutex_unlock(&qlock);
}

/* caller holds qlock */
static void idle_reset_locked(void)
{
	idle_start = idle_last_reset = znow_ms();
	idle_posted = 0;
	pthread_cond_broadcast(&qcond);
}

static void idle_reset(void)
{
	q_lock();
	idle_reset_locked();
	pthread_mutex_unlock(&qlock);
}

static void input_start(void);

void *NZEventQueue_GetEvent(uint32_t waitMs)
{
	ZObj *ev = NULL;
	unsigned gen;
	int64_t deadline = -1, now, wake;
	struct timespec ts;

	input_start();
	q_lock();
	gen = qcancel_gen;
	if (waitMs != 0xFFFFFFFFu)
		deadline = znow_ms() + waitMs;
	for (;;) {
		if (qstopped || qcancel_gen != gen)
			break;
		if (qhead) {
			QNode *n = qhead;
			qhead = n->next;
			if (!qhead)
				qtail = NULL;
			ev = n->ev;
			free(n);
			break;
		}
		now = znow_ms();
		wake = deadline;
		if (idle_delay > 0 && !idle_posted) {
			int64_t due = idle_start + idle_delay;
			if (now >= due) {
				/* no input for the idle delay: one ZIdleEvent until the next reset */
				idle_posted = 1;
				ev = zevent_new("ZAP.Core.ZIdleEvent");
				zset_i32(ev, "data", 0);
				zset_i64(ev, "idle", now - idle_last_reset);
				break;
			}
			if (wake < 0 || due < wake)
				wake = due;
		}
		if (deadline >= 0 && now >= deadline)
			break;
		if (wake < 0) {
			pthread_cond_wait(&qcond, &qlock);
		} else {
			/* znow_ms and CLOCK_MONOTONIC may differ in origin: wait a relative time */
			int64_t ms = wake - now;
			clock_gettime(CLOCK_MONOTONIC, &ts);
			ts.tv_sec += ms / 1000;
			ts.tv_nsec += (ms % 1000) * 1000000L;
			if (ts.tv_nsec >= 1000000000L) {
				ts.tv_sec++;
				ts.tv_nsec -= 1000000000L;
			}
			pthread_cond_timedwait(&qcond, &qlock, &ts);
		}
	}
	pthread_mutex_unlock(&qlock);
	return ev;
}

void NZEventQueue_CancelGet(void)
{
	q_lock();
	qcancel_gen++;
	pthread_cond_broadcast(&qcond);
	pthread_mutex_unlock(&qlock);
}

void *NZEventQueue_Stop(void)
{
	QNode *n, *list;
	q_lock();
	qstopped = 1;
	list = qhead;
	qhead = qtail = NULL;
	pthread_cond_broadcast(&qcond);
	pthread_mutex_unlock(&qlock);
	while (list) {
		n = list;
		list = n->next;
		zderef(n->ev);
		free(n);
	}
	return NULL;
}

void *NZEventQueue_SetIdleDelay(int32_t delay)
{
	q_lock();
	idle_delay = delay > 0 ? delay : 0;
	idle_start = znow_ms();
	idle_posted = 0;
	pthread_cond_broadcast(&qcond);
	pthread_mutex_unlock(&qlock);
	return NULL;
}

void NZEventQueue_ResetIdle(void)
{
	idle_reset();
}

int64_t NZEventQueue_LastReset(void)
{
	int64_t t;
	q_lock();
	t = idle_last_reset;
	pthread_mutex_unlock(&qlock);
	return t;
}

/* ------------------------------------------------------------------------------------------ */
/* buttons and wheels                                                                         */

/* A pressed event stays referenced here until its release, which sets its "down" field to 0 on
 * the same object (ZButtonWatcher polls Down on the live event). */
#define MAX_HELD 64
static struct { int source, button; ZObj *ev; } held[MAX_HELD];
static int nheld;
static pthread_mutex_t held_lock = PTHREAD_MUTEX_INITIALIZER;

static void post_check_event(void)
{
	zqueue_post(zevent_new("ZAP.Core.ZButtonWatcher+CheckEvent"));
}

/* takes the held press of (source, button) out of the table; the caller owns the reference */
static ZObj *held_take(int source, int button)
{
	ZObj *ev = NULL;
	int i;
	for (i = 0; i < nheld; i++) {
		if (held[i].source == source && held[i].button == button) {
			ev = held[i].ev;
			held[i] = held[--nheld];
			break;
		}
	}
	return ev;
}

void NZEventQueue_PostButton(int32_t source, int32_t button, int32_t state)
{
	ZObj *ev, *old;
	int32_t data = (int32_t)(((uint32_t)source << 16) | ((uint32_t)(state & 0xF) << 12) |
		((uint32_t)button & 0xFFF));

	/* asleep, the device sees no button; the power button's press wakes it (notices.c) */
	if (zsleep_input(button, state != 0))
		return;
	/* A release posts no event of its own: as the device does, it ends the held press (its "down"
	 * field) and posts the CheckEvent on which ZButtonWatcher delivers Released. */
	if (state == 0) {
		pthread_mutex_lock(&held_lock);
		old = held_take(source, button);
		pthread_mutex_unlock(&held_lock);
		if (old)
			zset_i32(old, "down", 0);
		zderef(old);
		idle_reset();
		post_check_event();
		return;
	}
	ev = zevent_new("ZAP.Core.ZButtonEvent");
	if (!ev)
		return;
	zset_i32(ev, "data", data);
	/* raw: a scan code of the key, the same for its press and release */
	zset_i32(ev, "raw", (int32_t)(((uint32_t)source << 16) | ((uint32_t)button & 0xFFF)));
	zset_i32(ev, "down", state != 0);

	pthread_mutex_lock(&held_lock);
	old = held_take(source, button);
	if (state == 1 && nheld < MAX_HELD) {
		held[nheld].source = source;
		held[nheld].button = button;
		held[nheld].ev = zref(ev);
		nheld++;
	}
	pthread_mutex_unlock(&held_lock);
	/* a new press without a release ends the held one */
	if (old)
		zset_i32(old, "down", 0);
	zderef(old);

	idle_reset();
	zqueue_post(ev);
}

void NZEventQueue_ResetKeyDownEvents(void)
{
	ZObj *evs[MAX_HELD];
	int i, n;
	pthread_mutex_lock(&held_lock);
	n = nheld;
	for (i = 0; i < n; i++)
		evs[i] = held[i].ev;
	nheld = 0;
	pthread_mutex_unlock(&held_lock);
	for (i = 0; i < n; i++) {
		zset_i32(evs[i], "down", 0);
		zderef(evs[i]);
	}
	if (n > 0)
		post_check_event();
}

void NZEventQueue_PostWheel(int32_t source, int32_t delta)
{
	if (zsleep_input(-1, 0))        /* asleep: not seen */
		return;
	ZObj *ev = zevent_new("ZAP.Core.ZWheelEvent");
	if (!ev)
		return;
	zset_i32(ev, "data", (int32_t)((uint32_t)source << 16));
	zset_i32(ev, "delta", delta);
	zset_i32(ev, "speed", delta < 0 ? -delta : delta);
	idle_reset();
	zqueue_post(ev);
}

void NZEventQueue_PostVolumeWheel(int32_t source, int32_t delta)
{
	if (zsleep_input(-1, 0))        /* asleep: not seen */
		return;
	ZObj *ev = zevent_new("ZAP.Core.ZVolumeWheelEvent");
	if (!ev)
		return;
	zset_i32(ev, "data", (int32_t)(((uint32_t)source << 16) | ((uint32_t)delta & 0xFFFF)));
	idle_reset();
	zqueue_post(ev);
}

/* ------------------------------------------------------------------------------------------ */
/* input from standard input                                                                  */

/* ZButton values, from 012_ZAP/src/ZAP/Core/ZButton.cs */
static const struct { const char *name; int value; } buttons[] = {
	{ "Select", 0x01 }, { "Up", 0x02 }, { "Down", 0x03 }, { "Left", 0x04 }, { "Right", 0x05 },
	{ "Back", 0x06 }, { "Next", 0x07 }, { "Previous", 0x08 }, { "Home", 0x09 },
	{ "PlayPause", 0x0a }, { "Power", 0x0f }, { "Hold", 0x1f }, { "Mute", 0x20 },
	{ "Louder", 0x21 }, { "Quieter", 0x22 },
};

#define SOURCE_UNIT 1           /* ZUISource.Unit */

static void sleep_ms(long ms)
{
	struct timespec ts;
	if (ms <= 0)
		return;
	ts.tv_sec = ms / 1000;
	ts.tv_nsec = (ms % 1000) * 1000000L;
	while (nanosleep(&ts, &ts) != 0 && errno == EINTR)
		;
}

static void print_screen(void)
{
	char *buf = NULL;
	size_t len = 0;
	FILE *m = open_memstream(&buf, &len);
	if (!m)
		return;
	zrender_dump(m);
	fclose(m);
	/* one write, so the dump is not interleaved with other output */
	fwrite(buf, 1, len, stdout);
	fflush(stdout);
	free(buf);
}

static int button_value(const char *name)
{
	size_t i;
	for (i = 0; name && i < sizeof buttons / sizeof buttons[0]; i++)
		if (!strcasecmp(name, buttons[i].name))
			return buttons[i].value;
	return -1;
}

static void run_command(char *line)
{
	char *cmd = strtok(line, " \t");
	char *arg = strtok(NULL, " \t");
	char *arg2 = strtok(NULL, " \t");
	int b;

	if (!strcasecmp(cmd, "wait")) {
		sleep_ms(arg ? strtol(arg, NULL, 10) : 0);
		return;
	}
	if (!strcasecmp(cmd, "screen")) {
		print_screen();
		return;
	}
	if (!strcasecmp(cmd, "wheel") || !strcasecmp(cmd, "volume")) {
		long d = arg ? strtol(arg, NULL, 10) : 0;
		if (d == 0) {
			zlog("input: %s needs a step such as +1 or -1", cmd);
			return;
		}
		if (!strcasecmp(cmd, "wheel"))
			NZEventQueue_PostWheel(SOURCE_UNIT, (int32_t)d);
		else
			NZEventQueue_PostVolumeWheel(SOURCE_UNIT, (int32_t)d);
		return;
	}
	if (!strcasecmp(cmd, "press") || !strcasecmp(cmd, "release")) {
		if ((b = button_value(arg)) < 0) {
			zlog("input: %s needs a button name", cmd);
			return;
		}
		NZEventQueue_PostButton(SOURCE_UNIT, b, !strcasecmp(cmd, "press"));
		return;
	}
	if (!strcasecmp(cmd, "battery")) {
		long pct = arg ? strtol(arg, NULL, 10) : -1;
		if (pct < 0 || pct > 100) {
			zlog("input: battery needs a level 0 to 100");
			return;
		}
		zdevice_event("battery", arg2 && !strcasecmp(arg2, "charging"), (int)pct);
		return;
	}
	if (!strcasecmp(cmd, "usb") && arg && !strcasecmp(arg, "wifi")) {
		zmtp_wifi_file(arg2);
		return;
	}
	if (!strcasecmp(cmd, "dock") || !strcasecmp(cmd, "headphones") || !strcasecmp(cmd, "usb") ||
	    !strcasecmp(cmd, "card")) {
		int on = arg && (!strcasecmp(arg, "on") || !strcasecmp(arg, "in"));
		if (!arg || (!on && strcasecmp(arg, "off") && strcasecmp(arg, "out"))) {
			zlog("input: %s needs on or off (a card: in or out)", cmd);
			return;
		}
		for (b = 0; cmd[b]; b++)
			cmd[b] = (char)tolower((unsigned char)cmd[b]);
		zdevice_event(cmd, on, 0);
		return;
	}
	if (!strcasecmp(cmd, "wifi") && arg && !strcasecmp(arg, "scan")) {
		zwifi_scan();
		return;
	}
	if (!strcasecmp(cmd, "upgrade")) {
		zupgrade_start(arg);
		return;
	}
	if ((b = button_value(cmd)) >= 0) {
		/* a press, held briefly as a finger would, then the release */
		NZEventQueue_PostButton(SOURCE_UNIT, b, 1);
		sleep_ms(50);
		NZEventQueue_PostButton(SOURCE_UNIT, b, 0);
		return;
	}
	if (zcommunity_line(cmd, arg, arg2))
		return;
	zlog("input: unknown command '%s'", cmd);
}

static void *input_main(void *arg)
{
	char line[1024];
	int first = 1;
	(void)arg;
	while (fgets(line, sizeof line, stdin)) {
		char *s = line, *e;
		while (isspace((unsigned char)*s))
			s++;
		e = s + strlen(s);
		while (e > s && isspace((unsigned char)e[-1]))
			*--e = 0;
		if (!*s || *s == '#')
			continue;
		/* Kept simple: a fixed pause before each command after the first gives the program
		 * time to handle the previous one (there is no handshake with the managed side). */
		if (!first)
			sleep_ms(300);
		first = 0;
		run_command(s);
	}
	return NULL;
}

static pthread_once_t input_once = PTHREAD_ONCE_INIT;

static void input_launch(void)
{
	pthread_t t;
	pthread_attr_t a;
	pthread_attr_init(&a);
	pthread_attr_setdetachstate(&a, PTHREAD_CREATE_DETACHED);
	if (pthread_create(&t, &a, input_main, NULL) != 0)
		zlog("input: cannot start the input thread");
	pthread_attr_destroy(&a);
}

/* The reader starts with the first NZEventQueue_GetEvent call: the dispatcher is then running,
 * so commands reach a program that is up. */
static void input_start(void)
{
	pthread_once(&input_once, input_launch);
}

/* ------------------------------------------------------------------------------------------ */
/* contexts                                                                                   */

typedef struct ZCtx {
	int prevent_blocking;
	int blocking_allowed;
	int stopped;
} ZCtx;

static __thread ZObj *current_ctx;      /* borrowed */

static void ctx_free(ZObj *o)
{
	free(o->data);
	o->data = NULL;
}

static ZCtx *as_ctx(void *h)
{
	ZObj *o = h;
	return (o && o->kind == ZK_CONTEXT && o->free_fn == ctx_free) ? o->data : NULL;
}

void *NZContext_CreateContext(void *name)
{
	ZCtx *c = calloc(1, sizeof *c);
	ZObj *o;
	if (!c)
		return NULL;
	c->blocking_allowed = 1;
	o = zobj_new(ZK_CONTEXT, "ZAP.Core.ZContext", c, ctx_free);
	if (!o) {
		free(c);
		return NULL;
	}
	/* the name, for the screen dump and other areas */
	zset_str(o, "name", name ? (ZObj *)name : zstr(""));
	zlog("context %s created", zstr_c(name));
	/* Contexts are few and live as long as the program: one reference is kept for good, so a
	 * context pointer is never reused (ZContext is a cached object keyed by this pointer). */
	zref(o);
	return o;
}

/* the context set on the calling thread (borrowed), for other areas */
ZObj *zcontext_current(void)
{
	return current_ctx;
}

void NZContext_SetCurrentContext(void *context)
{
	current_ctx = context;
}

void NZContext_SetPriority(int32_t priority)
{
	(void)priority;
}

void NZContext_StopContext(void *context)
{
	ZObj *o = context;
	ZCtx *c = as_ctx(o);
	if (!c)
		return;
	pthread_mutex_lock(&o->lock);
	c->stopped = 1;
	pthread_mutex_unlock(&o->lock);
}

void NZContext_SetPreventBlockingExceptions(void *context, int32_t value)
{
	ZObj *o = context;
	ZCtx *c = as_ctx(o);
	if (!c)
		return;
	pthread_mutex_lock(&o->lock);
	c->prevent_blocking = value != 0;
	pthread_mutex_unlock(&o->lock);
}

int32_t NZContext_GetPreventBlockingExceptions(void *context)
{
	ZObj *o = context;
	ZCtx *c = as_ctx(o);
	int v;
	if (!c)
		return 0;
	pthread_mutex_lock(&o->lock);
	v = c->prevent_blocking;
	pthread_mutex_unlock(&o->lock);
	return v;
}

void NZContext_SetBlockingAllowed(void *context, int32_t value)
{
	ZObj *o = context;
	ZCtx *c = as_ctx(o);
	if (!c)
		return;
	pthread_mutex_lock(&o->lock);
	c->blocking_allowed = value != 0;
	pthread_mutex_unlock(&o->lock);
}
