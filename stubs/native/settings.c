/*
 * Stand-in for the device firmware (lib__Internal.so), not the real firmware.
 * Area: what the Settings applet sets and its debug menu reaches beyond the registry:
 *   NZParentalControl_* (the parental-control PIN), NZUSB_Set_IP_Mode, NZUSB_Set_MTP_Mode,
 *   GetUSBMode (the USB link's mode), NZMirror_CreateMirror, NZMirrorServer_Start/Stop.
 *
 * Parental control: Enable keeps the PIN it is given (in <root>/zsm/state/parental, so it lasts
 * across restarts; an enabled device starts locked), Unlock checks a PIN against it and refuses
 * any other (EPERM), Lock locks again. As the first commit's own fixture (ZParentalControlTests)
 * has it: Enable and Disable are not allowed while locked, Lock and Disable need it enabled
 * (NOTINITIALIZED), and a PIN is one or more characters. Each change posts a
 * ZParentalControlChangeEvent (data: bit 0 enabled, bit 1 locked).
 *
 * The USB link is in MTP mode (0) until IP mode (1) is set. The mirror server only keeps whether
 * it runs and logs its start and stop: no screen is sent anywhere.
 *
 * Factory reset (NZAP_ResetAllDefaults, through zreset_defaults_hook): the device's state, the
 * folder <root>/zsm (the registry's changes, the media library, ratings, downloads, the PIN), is
 * erased, and the program ends as the device restarts; the next start is a new device's, which
 * loads the sample content again.
 */
#define _GNU_SOURCE
#include "zobj.h"

#include <ftw.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <unistd.h>

#define Z_EPERM (-1001)
#define Z_INVALIDARG (-4)
#define Z_NOTINITIALIZED (-5)

static pthread_mutex_t s_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_once_t pc_once = PTHREAD_ONCE_INIT;
static ZObj *g_pc;                  /* the NZParentalControl_Instance handle */
static char *g_pin;                 /* the PIN while enabled, else NULL */
static int g_locked;

static char *pin_path(void)
{
	char *p = NULL;
	if (asprintf(&p, "%s/zsm/state/parental", zroot()) < 0)
		return NULL;
	return p;
}

static void pc_load(void)
{
	char *path = pin_path(), line[256];
	FILE *f = path ? fopen(path, "r") : NULL;
	if (f && fgets(line, sizeof line, f)) {
		line[strcspn(line, "\n")] = 0;
		if (*line) {
			g_pin = strdup(line);
			g_locked = 1;
		}
	}
	if (f)
		fclose(f);
	free(path);
	g_pc = zobj_new(ZK_OTHER, "ZAP.MediaPlayer.ZParentalControl", NULL, NULL);
}

/* keeps the PIN (none: the file removed) and tells the code of the new state; caller holds
 * s_lock */
static void pc_changed(void)
{
	char *path = pin_path();
	if (path) {
		char dir[4096];
		snprintf(dir, sizeof dir, "%s/zsm/state", zroot());
		mkdir(dir, 0755);
		if (g_pin) {
			FILE *f = fopen(path, "w");
			if (f) {
				fprintf(f, "%s\n", g_pin);
				fclose(f);
			}
		} else {
			unlink(path);
		}
		free(path);
	}
	ZObj *ev = zevent_new("ZAP.MediaPlayer.ZParentalControlChangeEvent");
	zset_i32(ev, "data", (g_pin ? 1 : 0) | (g_locked ? 2 : 0));
	zqueue_post(ev);
}

void *NZParentalControl_Instance(void)
{
	pthread_once(&pc_once, pc_load);
	return zref(g_pc);
}

int32_t NZParentalControl_IsEnabled(void *pc)
{
	(void)pc;
	pthread_mutex_lock(&s_lock);
	int on = g_pin != NULL;
	pthread_mutex_unlock(&s_lock);
	return on;
}

int32_t NZParentalControl_IsLocked(void *pc)
{
	(void)pc;
	pthread_mutex_lock(&s_lock);
	int locked = g_locked;
	pthread_mutex_unlock(&s_lock);
	return locked;
}

int32_t NZParentalControl_Enable(void *pc, void *code)
{
	(void)pc;
	const char *pin = code ? zstr_c(code) : "";
	if (!*pin || strchr(pin, '\n'))
		return Z_INVALIDARG;
	pthread_mutex_lock(&s_lock);
	int rc = Z_OK;
	if (g_locked) {
		rc = Z_EPERM;
	} else {
		free(g_pin);
		g_pin = strdup(pin);
		pc_changed();
		zlog("parental control: enabled");
	}
	pthread_mutex_unlock(&s_lock);
	return rc;
}

int32_t NZParentalControl_Disable(void *pc)
{
	(void)pc;
	pthread_mutex_lock(&s_lock);
	int rc = Z_OK;
	if (!g_pin) {
		rc = Z_NOTINITIALIZED;
	} else if (g_locked) {
		rc = Z_EPERM;
	} else {
		free(g_pin);
		g_pin = NULL;
		pc_changed();
		zlog("parental control: disabled");
	}
	pthread_mutex_unlock(&s_lock);
	return rc;
}

int32_t NZParentalControl_Lock(void *pc)
{
	(void)pc;
	pthread_mutex_lock(&s_lock);
	int rc = Z_OK;
	if (!g_pin) {
		rc = Z_NOTINITIALIZED;
	} else if (!g_locked) {
		g_locked = 1;
		pc_changed();
		zlog("parental control: locked");
	}
	pthread_mutex_unlock(&s_lock);
	return rc;
}

/* no code (NULL) stays locked */
int32_t NZParentalControl_Unlock(void *pc, void *code)
{
	(void)pc;
	pthread_mutex_lock(&s_lock);
	int rc = Z_OK;
	if (!g_pin) {
		rc = Z_NOTINITIALIZED;
	} else if (!code || strcmp(zstr_c(code), g_pin)) {
		rc = Z_EPERM;
		zlog("parental control: wrong PIN refused");
	} else if (g_locked) {
		g_locked = 0;
		pc_changed();
		zlog("parental control: unlocked");
	}
	pthread_mutex_unlock(&s_lock);
	return rc;
}

/* ------------------------------------------------------------------------------------------ */
/* the USB link's mode and the mirror server                                                    */

static int g_usb_mode;              /* 0 MTP, 1 IP */
static int g_mirror;

int32_t GetUSBMode(void)
{
	pthread_mutex_lock(&s_lock);
	int mode = g_usb_mode;
	pthread_mutex_unlock(&s_lock);
	return mode;
}

void NZUSB_Set_IP_Mode(void)
{
	pthread_mutex_lock(&s_lock);
	g_usb_mode = 1;
	pthread_mutex_unlock(&s_lock);
	zlog("usb: IP mode");
}

void NZUSB_Set_MTP_Mode(void)
{
	pthread_mutex_lock(&s_lock);
	g_usb_mode = 0;
	pthread_mutex_unlock(&s_lock);
	zlog("usb: MTP mode");
}

void *NZMirror_CreateMirror(void *name, void *address, int32_t port)
{
	ZObj *m = zobj_new(ZK_OTHER, "ZAP.Mirror.ZMirror", NULL, NULL);
	zset_str(m, "name", name);
	zset_str(m, "address", address);
	zset_i32(m, "port", port);
	return m;
}

void NZMirrorServer_Start(void)
{
	pthread_mutex_lock(&s_lock);
	int was = g_mirror;
	g_mirror = 1;
	pthread_mutex_unlock(&s_lock);
	if (!was)
		zlog("mirror: server started");
}

void NZMirrorServer_Stop(void)
{
	pthread_mutex_lock(&s_lock);
	int was = g_mirror;
	g_mirror = 0;
	pthread_mutex_unlock(&s_lock);
	if (was)
		zlog("mirror: server stopped");
}

/* ------------------------------------------------------------------------------------------ */
/* factory reset                                                                                */

static int remove_entry(const char *path, const struct stat *st, int flag, struct FTW *ftw)
{
	(void)st;
	(void)flag;
	if (ftw->level > 0)
		remove(path);
	return 0;
}

static void factory_reset(void)
{
	char dir[4096];
	snprintf(dir, sizeof dir, "%s/zsm", zroot());
	nftw(dir, remove_entry, 16, FTW_DEPTH | FTW_PHYS);
	zlog("factory reset: device state erased; restarting");
	fflush(NULL);
	_exit(0);
}

__attribute__((constructor)) static void settings_start(void)
{
	zreset_defaults_hook = factory_reset;
}
