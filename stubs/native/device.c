/*
 * Stand-in for the device firmware (lib__Internal.so), not the real firmware.
 * Area: the device and its parts, storage, media manager, sound and volume, and a few
 * singletons the components ask for at start-up:
 *   NZDevice_*, NZDock_*, NZSpeaker_*, NZHeadphone_*, NZMicrophone_*, NZLEDSet_*,
 *   NZTemperature_*, NZFMTransmitter_*, NZBatteryChangeHandler_*, NZGraphics_*, NZ_CardFormat,
 *   ValrolioStorageCard_*; NZStorageManager_*, NZStorageSection_*, NZStorageFile_*,
 *   NZStorageAllocation_*, ValrolioAutoDelete_*; NZMediaManager_*; NZSoundManager_*,
 *   NZVolume_*, NZAudioIOManager_*; NZLicenseManager_InitClockSet; NZWiFi_*,
 *   NZWiFiAccessPoint_*, NZWiFiNetwork_*, NZWiFiNetworkList_*; NZMediaRecorder_*,
 *   NZCardMediaImpl_*.
 *
 * Device readings are plain values kept here: battery 80 % and not charging (no external
 * power), not docked, no headphone plugged in, no storage card in the card slot, no FM
 * transmitter, LED set or light sensor on the unit; the speaker, headphone, line-out and
 * microphone keep what they are told. The device-event lines of standard input (events.c) change
 * them through zdevice_event: a dock or the USB cable gives external power, which charges the
 * battery. The backlight level, graphics power state, volume (max 20), mute and sound factor are
 * kept. Nothing is heard and nothing is recorded.
 *
 * Storage is real: each storage section is a folder <root>/zsm/<section> (state, temp, data,
 * log, user in the "system"/"userMedia" allocations, media and dynamic holding media), its files
 * are the files there, and the numbers (used, file count, reserved, available) are counted from
 * them against a device capacity of 8 GiB.
 *
 * WiFi: a scan finds the sample networks of <root>/sample/wifi.txt (stubs/device/wifi.txt; its
 * format is told there), each posted as a ZWiFiAccessPointEvent, then a "Scanned" status event; a
 * hidden network shows no name but to a scan for its name. Connecting needs the network's key (none
 * for a clear one): the status goes Connecting, then Connected, or Failed with the cause
 * (BadPassword, OutOfRange). The preferred-network list is kept in memory.
 */
#define _GNU_SOURCE
#include "zobj.h"

#include <dirent.h>
#include <errno.h>
#include <fcntl.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <sys/types.h>
#include <unistd.h>

#define ZERR(e) (-1000 - (e))
#define Z_NOTIMPL (-2)
#define Z_INVALIDARG (-4)

/* from store.c (declared by the managed code with these signatures) */
int NZUri_Open(ZObj **out, ZObj *uri, int mode);
/* notices.c */
void zcardmedia_detect(ZObj *card, int mounted);
void zmtp_cable(int on);
int zsleeping(void);
void zsleep_wake(int reason);
/* xml.c */
ZObj *NZXMLNode_FindChild(ZObj *node, ZObj *name);
ZObj *NZXMLNode_GetValue(ZObj *node);

static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
static int64_t g_start_ms;

__attribute__((constructor)) static void device_start(void)
{
	g_start_ms = znow_ms();
}

/* ------------------------------------------------------------------------------------------ */
/* small field helpers                                                                          */
/* ------------------------------------------------------------------------------------------ */

static int32_t fi32(ZObj *o, const char *name)
{
	int32_t v = 0;
	zget_i32(o, name, &v);
	return v;
}

static int64_t fi64(ZObj *o, const char *name)
{
	int64_t v = 0;
	if (!zvalid(o))
		return 0;
	pthread_mutex_lock(&o->lock);
	ZField *f = zget(o, zstr(name));
	if (f && f->type == ZF_I64)
		v = f->v.i64;
	else if (f && f->type == ZF_I32)
		v = f->v.i32;
	pthread_mutex_unlock(&o->lock);
	return v;
}

/* posts an event carrying one int32 field */
static void post_i32(const char *type, const char *field, int32_t v)
{
	ZObj *e = zevent_new(type);
	zset_i32(e, field, v);
	zqueue_post(e);
}

/* ------------------------------------------------------------------------------------------ */
/* the device and its parts                                                                     */
/* ------------------------------------------------------------------------------------------ */

#define BATTERY_PERCENT 80
#define BATTERY_FULL_SECONDS (10 * 3600)       /* a full battery plays ten hours */
#define BATTERY_TEMPERATURE 30                  /* degrees C */
#define SATELLITE_MAX_TEMPERATURE 60
#define BATTERY_STATUS_NORMAL 4
#define BATTERY_STATUS_LOW 2
#define BATTERY_STATUS_CRITICAL 1
#define CHARGER_MODE_ENABLED 2
#define BATTERY_STATUS_CHARGING 20
#define BATTERY_STATUS_CHARGED 24
#define CHARGER_STATUS_CHARGING 2
#define CHARGER_STATUS_CHARGED 3
#define CHARGER_STATUS_SUSPENDED 4
#define DOCK_KIND_HOME 3
#define OUTPUT_MAX_VOLUME 20

static pthread_once_t dev_once = PTHREAD_ONCE_INIT;
static ZObj *g_device, *g_battery, *g_charger, *g_speaker, *g_headphone, *g_lineout, *g_mic;
static ZObj *g_card;                            /* the card slot (slot 0) */
static ZObj *g_dock;                            /* the dock the player stands in, or NULL */
static int g_headphone_in;                      /* plugged-in headphone: none */
static int g_docked;                            /* dock: none */
static int g_usb;                               /* USB cable: none */
static int g_charger_in;                        /* a charger ("battery N charging"): none */

/* 32 hex digits naming this device, derived from the device root so it stays the same */
static void device_id(char out[33])
{
	char buf[PATH_MAX];
	const char *root = realpath(zroot(), buf) ? buf : zroot();
	uint64_t h1 = 1469598103934665603ull, h2 = 1099511628211ull * 31;
	for (const char *p = root; *p; p++) {
		h1 = (h1 ^ (unsigned char)*p) * 1099511628211ull;
		h2 = (h2 ^ (unsigned char)*p) * 1099511628211ull + 0x9E3779B97F4A7C15ull;
	}
	snprintf(out, 33, "%016llx%016llx", (unsigned long long)h1, (unsigned long long)h2);
}

static void battery_status_locked(int percent)
{
	int power = g_docked || g_usb || g_charger_in;
	int status = percent <= 5 ? BATTERY_STATUS_CRITICAL
		: percent <= 15 ? BATTERY_STATUS_LOW : BATTERY_STATUS_NORMAL;
	if (power)
		status = percent >= 100 ? BATTERY_STATUS_CHARGED : BATTERY_STATUS_CHARGING;
	zset_i32(g_battery, "percent", percent);
	zset_i64(g_battery, "timeRemaining", (int64_t)BATTERY_FULL_SECONDS * percent / 100);
	zset_i32(g_battery, "status", status);
	zset_i32(g_device, "externalPower", power);
	zset_i32(g_charger, "status", !power ? CHARGER_STATUS_SUSPENDED
		: percent >= 100 ? CHARGER_STATUS_CHARGED : CHARGER_STATUS_CHARGING);
}

static void *uptime_ticker(void *arg)
{
	(void)arg;
	for (;;) {
		sleep(1);
		zset_i64(g_device, "uptime", (znow_ms() - g_start_ms) / 1000);
	}
	return NULL;
}

static ZObj *output_new(const char *type, int power)
{
	ZObj *o = zobj_new(ZK_OTHER, type, NULL, NULL);
	zset_i32(o, "power", power);
	zset_i32(o, "volume", OUTPUT_MAX_VOLUME);
	zset_i32(o, "maxvolume", OUTPUT_MAX_VOLUME);
	return o;
}

static void device_init(void)
{
	char id[33];
	device_id(id);
	g_device = zobj_new(ZK_OTHER, "ZAP.Device.ZDevice", NULL, NULL);
	zset_str(g_device, "id", zstr(id));
	zset_str(g_device, "name", zstr("Stand-in device"));
	zset_str(g_device, "zap", zstr("1.0"));
	zset_str(g_device, "os", zstr("stand-in"));
	zset_str(g_device, "bootLoader", zstr("stand-in"));
	zset_str(g_device, "fileSystem", zstr("stand-in"));
	zset_str(g_device, "platform", zstr("stand-in"));
	zset_i64(g_device, "uptime", 0);

	g_charger = zobj_new(ZK_OTHER, "ZAP.Device.ZBatteryCharger", NULL, NULL);
	zset_i32(g_charger, "mode", CHARGER_MODE_ENABLED);

	g_battery = zobj_new(ZK_OTHER, "ZAP.Device.ZBattery", NULL, NULL);
	battery_status_locked(BATTERY_PERCENT);
	zset_i32(g_battery, "temperature", BATTERY_TEMPERATURE);
	zset_i32(g_battery, "overTemp", 0);
	zset_i32(g_battery, "present", 1);

	g_card = zobj_new(ZK_OTHER, "Valrolio.Device.ValrolioStorageCard", NULL, NULL);
	zset_i32(g_card, "cardPresent", 0);
	zset_i32(g_card, "writeProtected", 0);

	/* "Auto": the speaker plays while no headphone is plugged in and no dock is connected */
	g_speaker = output_new("ZAP.Device.ZSpeaker", !g_headphone_in && !g_docked);
	g_headphone = output_new("ZAP.Device.ZHeadphone", g_headphone_in && !g_docked);
	g_lineout = zobj_new(ZK_OTHER, "ZAP.Device.ZLineout", NULL, NULL);
	zset_i32(g_lineout, "power", g_docked);
	g_mic = zobj_new(ZK_OTHER, "ZAP.Device.ZMicrophone", NULL, NULL);
	zset_str(g_mic, "uri", NULL);
	zset_i32(g_mic, "recording", 0);

	zset_obj(g_device, "battery", g_battery);
	zset_obj(g_device, "charger", g_charger);
	zset_obj(g_device, "speaker", g_speaker);
	zset_obj(g_device, "headphone", g_headphone);
	zset_obj(g_device, "lineout", g_lineout);
	zset_obj(g_device, "microphone", g_mic);
	/* parts this unit does not have: found, NULL */
	zset_obj(g_device, "fmTransmitter", NULL);
	zset_obj(g_device, "lightLevelSensor", NULL);
	zset_obj(g_device, "ledSet", NULL);

	pthread_t t;
	pthread_attr_t a;
	pthread_attr_init(&a);
	pthread_attr_setdetachstate(&a, PTHREAD_CREATE_DETACHED);
	if (pthread_create(&t, &a, uptime_ticker, NULL) != 0)
		zlog("device: no uptime thread");
	pthread_attr_destroy(&a);
}

static void dev(void)
{
	pthread_once(&dev_once, device_init);
}

ZObj *NZDevice_GetDevice(void)
{
	dev();
	return zref(g_device);
}

/* one card slot, slot 0 */
ZObj *NZDevice_GetStorageCard(ZObj *device, int32_t slot)
{
	(void)device;
	dev();
	return slot == 0 ? zref(g_card) : NULL;
}

int32_t NZ_CardFormat(ZObj *card, int32_t sync)
{
	(void)card;
	(void)sync;
	return ZERR(ENODEV);                    /* there is no card to format */
}

/* the managed side forwards the kernel's mount / remove of a card path */
void ValrolioStorageCard_KernelCardDetect(ZObj *card, ZObj *path, int32_t mounted)
{
	if (!zvalid(card))
		return;
	zset_i32(card, "cardPresent", mounted != 0);
	zset_str(card, "path", mounted ? path : NULL);
	zcardmedia_detect(card, mounted != 0);  /* notices.c: the card media service scans it */
}

ZObj *NZDock_GetDock(void)
{
	dev();
	pthread_mutex_lock(&g_lock);
	ZObj *d = zref(g_dock);
	pthread_mutex_unlock(&g_lock);
	return d;
}

int32_t NZDock_DockDetect(void)
{
	return g_docked;
}

int32_t NZDock_Probe_HasExtAmp(void)
{
	return 0;
}

int32_t NZDock_UpdateFirmware(ZObj *dock, ZObj *uri)
{
	(void)uri;
	return zvalid(dock) ? Z_NOTIMPL : ZERR(ENODEV);
}

int32_t NZHeadphone_HeadphoneDetect(void)
{
	return g_headphone_in;
}

/* ------------------------------------------------------------------------------------------ */
/* device events from standard input (events.c): each changes the value the code reads back     */
/* and posts what the device posts                                                              */
/* ------------------------------------------------------------------------------------------ */

/* a ZStorageCard+KernelCardDetectEvent: the card's file system path and what happened to it */
static void post_card_detect(const char *path, const char *action)
{
	ZObj *e = zevent_new("ZAP.Device.ZStorageCard+KernelCardDetectEvent");
	zset_str(e, "card", zstr(path));
	zset_str(e, "action", zstr(action));
	zqueue_post(e);
}

/* a ZBatteryChangeEvent with the battery's values */
static void post_battery(void)
{
	ZObj *e = zevent_new("ZAP.Device.ZBatteryChangeEvent");
	zset_i32(e, "percent", fi32(g_battery, "percent"));
	zset_i64(e, "timeRemaining", (int64_t)BATTERY_FULL_SECONDS * fi32(g_battery, "percent") / 100);
	zset_i32(e, "status", fi32(g_battery, "status"));
	zset_i32(e, "temperature", fi32(g_battery, "temperature"));
	zset_i32(e, "overTemp", fi32(g_battery, "overTemp"));
	zqueue_post(e);
}

void zdevice_event(const char *what, int on, int value)
{
	ZObj *e;
	char path[PATH_MAX];

	dev();
	pthread_mutex_lock(&g_lock);
	if (!strcmp(what, "dock")) {
		/* a home dock, which powers the player */
		g_docked = on;
		zderef(g_dock);
		g_dock = NULL;
		if (on) {
			g_dock = zobj_new(ZK_OTHER, "ZAP.Device.ZDock", NULL, NULL);
			zset_i32(g_dock, "kind", DOCK_KIND_HOME);
			zset_obj(g_dock, "batteryCharger", g_charger);
		}
	} else if (!strcmp(what, "headphones")) {
		g_headphone_in = on;
	} else if (!strcmp(what, "usb")) {
		g_usb = on;
	} else if (!strcmp(what, "battery")) {
		g_charger_in = on;
	}
	battery_status_locked(!strcmp(what, "battery") ? value : fi32(g_battery, "percent"));
	pthread_mutex_unlock(&g_lock);

	if (!strcmp(what, "dock")) {
		post_i32("ZAP.Device.ZDockDetectEvent", "undocked", !on);
		e = zevent_new("ZAP.Device.ZDockChangeEvent");
		zset_obj(e, "dock", on ? g_dock : NULL);
		zqueue_post(e);
	} else if (!strcmp(what, "headphones")) {
		post_i32("ZAP.Device.ZHeadphoneEvent", "unplugged", !on);
	} else if (!strcmp(what, "usb")) {
		e = zevent_new("ZAP.Network.ZUSBEvent");
		zset_str(e, "connected", zstr(on ? "true" : "false"));
		zqueue_post(e);
		zmtp_cable(on);                 /* notices.c: the PC's MTP session */
	} else if (!strcmp(what, "card")) {
		/* the card's files are the folder sdcard of the device root */
		snprintf(path, sizeof path, "%s/sdcard", zroot());
		if (on) {
			mkdir(path, 0755);
			zset_str(g_card, "cardID", zstr("SD-STAND-IN-0001"));
			post_card_detect(path, "insert");
			post_card_detect(path, "mount");
		} else {
			post_card_detect(path, "remove");
		}
		e = zevent_new("ZAP.Device.ZStorageCardChangeEvent");
		zset_obj(e, "card", g_card);
		zset_i32(e, "cardPresent", on);
		zset_str(e, "cardID", zget_str(g_card, "cardID"));
		zqueue_post(e);
	}
	if (!strcmp(what, "battery") || !strcmp(what, "dock") || !strcmp(what, "usb"))
		post_battery();
}

int32_t NZSpeaker_SetPower(ZObj *speaker, int32_t power)
{
	if (!zvalid(speaker))
		return Z_INVALIDARG;
	zset_i32(speaker, "power", power != 0);
	return Z_OK;
}

int32_t NZSpeaker_SetVolume(ZObj *speaker, int32_t volume)
{
	if (!zvalid(speaker))
		return Z_INVALIDARG;
	int32_t max = fi32(speaker, "maxvolume");
	if (volume < 0 || volume > max)
		return Z_INVALIDARG;
	zset_i32(speaker, "volume", volume);
	return Z_OK;
}

/* the microphone keeps its state; nothing is captured */
int32_t NZMicrophone_StartRecording(ZObj *mic, ZObj *uri)
{
	if (!zvalid(mic) || !uri)
		return Z_INVALIDARG;
	if (fi32(mic, "recording"))
		return ZERR(EBUSY);
	zset_str(mic, "uri", uri);
	zset_i32(mic, "recording", 1);
	return Z_OK;
}

int32_t NZMicrophone_StopRecording(ZObj *mic)
{
	if (!zvalid(mic))
		return Z_INVALIDARG;
	zset_i32(mic, "recording", 0);
	zset_str(mic, "uri", NULL);
	return Z_OK;
}

/* LED sets (only a dock would have one): the status of LED i is kept in field "led<i>" */
int32_t NZLEDSet_GetLEDStatus(ZObj *leds, int32_t index, int32_t *value)
{
	if (value)
		*value = 0;
	if (!zvalid(leds) || !value)
		return Z_INVALIDARG;
	if (index < 0 || index >= fi32(leds, "ledCount"))
		return ZERR(EINVAL);
	char name[32];
	snprintf(name, sizeof name, "led%d", index);
	*value = fi32(leds, name);
	return Z_OK;
}

int32_t NZLEDSet_SetLEDStatus(ZObj *leds, int32_t index, int32_t value)
{
	if (!zvalid(leds))
		return Z_INVALIDARG;
	if (index < 0 || index >= fi32(leds, "ledCount"))
		return ZERR(EINVAL);
	int32_t max = fi32(leds, "ledMaxLevel");
	if (value < 0 || (max > 0 && value > max))
		return ZERR(EINVAL);
	char name[32];
	snprintf(name, sizeof name, "led%d", index);
	zset_i32(leds, name, value);
	return Z_OK;
}

/* FM transmitters (only a dock would have one): available frequency i is 87.5 MHz + i x 200
 * kHz (in kHz); presets are kept in fields "preset<n>" */
int32_t NZFMTransmitter_GetAvailableFrequency(ZObj *fm, int32_t index, int32_t *freq)
{
	if (freq)
		*freq = 0;
	if (!zvalid(fm) || !freq)
		return Z_INVALIDARG;
	if (index < 0 || index >= fi32(fm, "numAavailableFrequencies"))
		return ZERR(EINVAL);
	*freq = 87500 + index * 200;
	return Z_OK;
}

int32_t NZFMTransmitter_GetPresetFrequency(ZObj *fm, int32_t preset, int32_t *freq)
{
	if (freq)
		*freq = 0;
	if (!zvalid(fm) || !freq)
		return Z_INVALIDARG;
	if (preset < 0 || preset >= fi32(fm, "numPresets"))
		return ZERR(EINVAL);
	char name[32];
	snprintf(name, sizeof name, "preset%d", preset);
	*freq = fi32(fm, name);
	return Z_OK;
}

int32_t NZFMTransmitter_SetPresetFrequency(ZObj *fm, int32_t preset, int32_t freq)
{
	if (!zvalid(fm))
		return Z_INVALIDARG;
	if (preset < 0 || preset >= fi32(fm, "numPresets"))
		return ZERR(EINVAL);
	char name[32];
	snprintf(name, sizeof name, "preset%d", preset);
	zset_i32(fm, name, freq);
	return Z_OK;
}

int32_t NZTemperature_GetSatelliteTemperature(int32_t *temp)
{
	dev();
	if (temp)
		*temp = fi32(g_battery, "temperature") + 3;
	return temp ? Z_OK : Z_INVALIDARG;
}

int32_t NZTemperature_GetSatelliteMaxTemperature(int32_t *temp)
{
	if (temp)
		*temp = SATELLITE_MAX_TEMPERATURE;
	return temp ? Z_OK : Z_INVALIDARG;
}

/* a battery reading handed in by the managed side: kept on the battery object and posted */
void NZBatteryChangeHandler_PostChange(int32_t present, int32_t over_temp, int32_t life)
{
	dev();
	if (life < 0)
		life = 0;
	if (life > 100)
		life = 100;
	pthread_mutex_lock(&g_lock);
	zset_i32(g_battery, "present", present != 0);
	zset_i32(g_battery, "overTemp", over_temp != 0);
	battery_status_locked(life);
	pthread_mutex_unlock(&g_lock);
	post_battery();
}

/* graphics: backlight percent and power state (PowerState: On 0, SleepMode 1, Off 2, ...) */
#define POWERSTATE_ON 0
#define POWERSTATE_SLEEP 1
#define POWERSTATE_OFF 2
static uint32_t g_backlight = 80;
static int32_t g_gfx_state = POWERSTATE_ON;

int32_t NZGraphics_GetBacklightLevel(uint32_t *percent)
{
	pthread_mutex_lock(&g_lock);
	uint32_t v = g_backlight;
	pthread_mutex_unlock(&g_lock);
	if (percent)
		*percent = v;
	return percent ? Z_OK : Z_INVALIDARG;
}

int32_t NZGraphics_SetBacklightLevel(uint32_t percent)
{
	if (percent > 100)
		return Z_INVALIDARG;
	pthread_mutex_lock(&g_lock);
	g_backlight = percent;
	pthread_mutex_unlock(&g_lock);
	return Z_OK;
}

int32_t NZGraphics_GetGraphicsPowerState(int32_t *state)
{
	pthread_mutex_lock(&g_lock);
	int32_t v = g_gfx_state;
	pthread_mutex_unlock(&g_lock);
	if (state)
		*state = v;
	return state ? Z_OK : Z_INVALIDARG;
}

/* 0 while the display is off or asleep (the screen dump of render.c) */
int zdevice_display_on(void)
{
	pthread_mutex_lock(&g_lock);
	int on = g_gfx_state != POWERSTATE_OFF && g_gfx_state != POWERSTATE_SLEEP;
	pthread_mutex_unlock(&g_lock);
	return on;
}

/* switching the display on or off completes at once and is reported as the firmware does */
int32_t NZGraphics_SetGraphicsPowerState(int32_t state)
{
	pthread_mutex_lock(&g_lock);
	int was_off = g_gfx_state == POWERSTATE_OFF || g_gfx_state == POWERSTATE_SLEEP;
	g_gfx_state = state;
	int is_off = state == POWERSTATE_OFF || state == POWERSTATE_SLEEP;
	pthread_mutex_unlock(&g_lock);
	if (was_off != is_off)
		post_i32("ZAP.Device.ZGraphicsPowerStateChangeCompleteEvent", "poweringUp", !is_off);
	return Z_OK;
}

/* ------------------------------------------------------------------------------------------ */
/* storage                                                                                      */
/* ------------------------------------------------------------------------------------------ */

#define MiB (1024LL * 1024)
#define GiB (1024LL * MiB)
#define DEVICE_CAPACITY (8 * GiB)
#define CARD_CAPACITY (2 * GiB)
#define SYSTEM_MAX (512 * MiB)
#define SYSTEM_MIN (64 * MiB)
#define MAX_FILES 100000
#define DEFAULT_MIX_PERCENT 20

enum { AL_SYSTEM, AL_USER, AL_DYNAMIC, AL_N };
static const char *const alloc_names[AL_N] = { "system", "userMedia", "dynamicMedia" };

typedef struct Section {
	const char *name;
	int alloc;
	int media;              /* holds media files */
	const char *hint;       /* auto-delete hint, or NULL */
	int prio;
	ZObj *obj;
} Section;

static Section sections[] = {
	{ "state", AL_SYSTEM, 0, NULL, 0, NULL },
	{ "temp", AL_SYSTEM, 0, NULL, 0, NULL },
	{ "data", AL_SYSTEM, 0, NULL, 0, NULL },
	{ "log", AL_SYSTEM, 0, NULL, 0, NULL },
	{ "user", AL_USER, 0, NULL, 0, NULL },
	{ "media", AL_USER, 1, NULL, 0, NULL },
	{ "dynamic", AL_DYNAMIC, 1, "dynamic", 1, NULL },
};
#define NSECTIONS ((int)(sizeof sections / sizeof sections[0]))

typedef struct Reservation { ZObj *uri; int64_t size; } Reservation;

static pthread_mutex_t st_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_once_t st_once = PTHREAD_ONCE_INIT;
static ZObj *g_sm;
static ZObj *g_alloc[AL_N];
static ZObj *g_card_alloc;              /* "card0": the card in the slot */
static Reservation *g_res;
static int g_nres, g_capres;
static ZObj *g_autodelete;

static void autodelete_init(void);

typedef struct Count { int64_t bytes; int64_t files; } Count;

static void count_tree(const char *path, Count *c, int depth)
{
	DIR *d = opendir(path);
	if (!d)
		return;
	struct dirent *e;
	while ((e = readdir(d))) {
		if (!strcmp(e->d_name, ".") || !strcmp(e->d_name, ".."))
			continue;
		char *p;
		if (asprintf(&p, "%s/%s", path, e->d_name) < 0)
			continue;
		struct stat st;
		if (lstat(p, &st) == 0) {
			if (S_ISDIR(st.st_mode)) {
				if (depth < 32)
					count_tree(p, c, depth + 1);
			} else {
				c->bytes += st.st_size;
				c->files++;
			}
		}
		free(p);
	}
	closedir(d);
}

/* an allocation's fields: its limits, what its files use (c) and what is left */
static void set_allocation(ZObj *o, const char *name, int64_t minsize, int64_t maxsize,
	const Count *c, int64_t empty, int64_t available, int64_t reserved)
{
	zset_str(o, "name", zstr(name));
	zset_i64(o, "minsize", minsize);
	zset_i64(o, "maxsize", maxsize);
	zset_i64(o, "maxfiles", MAX_FILES);
	zset_i64(o, "used", c->bytes);
	zset_i64(o, "empty", empty);
	zset_i64(o, "available", available);
	zset_i64(o, "reserved", reserved);
	zset_i64(o, "filecount", c->files);
	zset_i64(o, "opencount", 0);
}

static char *section_dir(const Section *s)
{
	char uri[64];
	snprintf(uri, sizeof uri, "zsm:/%s", s->name);
	return zuri_path(uri);
}

static Section *section_of(ZObj *o)
{
	for (int i = 0; i < NSECTIONS; i++)
		if (o && sections[i].obj == o)
			return &sections[i];
	return NULL;
}

/* recounts every number from the files; caller holds st_lock */
static void storage_refresh_locked(void)
{
	Count all = { 0, 0 }, per[AL_N];
	int64_t reserved[AL_N];
	memset(per, 0, sizeof per);
	memset(reserved, 0, sizeof reserved);

	char *zsm = zuri_path("zsm:/");
	if (zsm)
		count_tree(zsm, &all, 0);
	free(zsm);
	for (int i = 0; i < NSECTIONS; i++) {
		if (sections[i].alloc == AL_SYSTEM)
			continue;
		char *dir = section_dir(&sections[i]);
		if (dir)
			count_tree(dir, &per[sections[i].alloc], 0);
		free(dir);
	}
	per[AL_SYSTEM].bytes = all.bytes - per[AL_USER].bytes - per[AL_DYNAMIC].bytes;
	per[AL_SYSTEM].files = all.files - per[AL_USER].files - per[AL_DYNAMIC].files;

	/* outstanding reservations: the part of each reserved size its file has not filled yet */
	for (int i = 0; i < g_nres; i++) {
		const char *u = zstr_c(g_res[i].uri);
		char *p = zuri_path(u);
		struct stat st;
		int64_t have = (p && stat(p, &st) == 0) ? st.st_size : 0;
		free(p);
		int al = AL_SYSTEM;
		for (int k = 0; k < NSECTIONS; k++) {
			size_t n = strlen(sections[k].name);
			if (!strncmp(u, "zsm:/", 5) && !strncmp(u + 5, sections[k].name, n) && u[5 + n] == '/')
				al = sections[k].alloc;
		}
		if (g_res[i].size > have)
			reserved[al] += g_res[i].size - have;
	}

	int32_t mixpct = DEFAULT_MIX_PERCENT;
	if (g_autodelete)
		zget_i32(g_autodelete, "MixListStoragePercent", &mixpct);
	if (mixpct < 0 || mixpct > 100)
		mixpct = DEFAULT_MIX_PERCENT;
	int64_t maxsize[AL_N] = { SYSTEM_MAX, DEVICE_CAPACITY - SYSTEM_MAX,
		(DEVICE_CAPACITY - SYSTEM_MAX) * mixpct / 100 };
	int64_t minsize[AL_N] = { SYSTEM_MIN, 0, 0 };

	int64_t total_res = reserved[AL_SYSTEM] + reserved[AL_USER] + reserved[AL_DYNAMIC];
	int64_t free_b = DEVICE_CAPACITY - all.bytes;
	if (free_b < 0)
		free_b = 0;
	int64_t avail = free_b - total_res;
	if (avail < 0)
		avail = 0;
	zset_str(g_sm, "base", zstr("zsm:/"));
	zset_i64(g_sm, "total", DEVICE_CAPACITY);
	zset_i64(g_sm, "free", free_b);
	zset_i64(g_sm, "used", all.bytes);
	zset_i64(g_sm, "empty", free_b);
	zset_i64(g_sm, "elbow", DEVICE_CAPACITY / 20);
	zset_i64(g_sm, "system", per[AL_SYSTEM].bytes);
	zset_i64(g_sm, "user", per[AL_USER].bytes + per[AL_DYNAMIC].bytes);
	zset_i64(g_sm, "reserved", total_res);
	zset_i64(g_sm, "speculative", 0);
	zset_i64(g_sm, "available", avail);
	zset_i64(g_sm, "filecount", all.files);
	zset_i64(g_sm, "opencount", 0);

	for (int a = 0; a < AL_N; a++) {
		int64_t empty = maxsize[a] - per[a].bytes;
		if (empty < 0)
			empty = 0;
		int64_t av = empty - reserved[a];
		if (av > avail)
			av = avail;
		if (av < 0)
			av = 0;
		set_allocation(g_alloc[a], alloc_names[a], minsize[a], maxsize[a], &per[a], empty, av,
			reserved[a]);
	}
}

static void storage_init(void)
{
	autodelete_init();
	g_sm = zobj_new(ZK_OTHER, "ZAP.Storage.ZStorageManager", NULL, NULL);
	for (int a = 0; a < AL_N; a++)
		g_alloc[a] = zobj_new(ZK_OTHER, "ZAP.Storage.ZStorageAllocation", NULL, NULL);
	for (int i = 0; i < NSECTIONS; i++) {
		Section *s = &sections[i];
		char uri[64];
		snprintf(uri, sizeof uri, "zsm:/%s", s->name);
		s->obj = zobj_new(ZK_OTHER, "ZAP.Storage.ZStorageSection", NULL, NULL);
		zset_str(s->obj, "name", zstr(s->name));
		zset_str(s->obj, "path", zstr(uri));
		zset_i32(s->obj, "containsMedia", s->media);
		zset_str(s->obj, "autodeletehint", s->hint ? zstr(s->hint) : NULL);
		zset_i32(s->obj, "autodeletepriority", s->prio);
		zset_obj(s->obj, "allocation", g_alloc[s->alloc]);
	}
	pthread_mutex_lock(&st_lock);
	storage_refresh_locked();
	pthread_mutex_unlock(&st_lock);
}

static void storage(void)
{
	pthread_once(&st_once, storage_init);
}

static void storage_refresh(void)
{
	storage();
	pthread_mutex_lock(&st_lock);
	storage_refresh_locked();
	pthread_mutex_unlock(&st_lock);
}

ZObj *NZStorageManager_GetStorageManager(void)
{
	storage_refresh();
	return zref(g_sm);
}

ZObj *NZStorageManager_GetSection(ZObj *sm, ZObj *name)
{
	(void)sm;
	storage_refresh();
	const char *n = zstr_c(name);
	for (int i = 0; i < NSECTIONS; i++)
		if (!strcmp(sections[i].name, n))
			return zref(sections[i].obj);
	return NULL;                            /* no such section */
}

ZObj *NZStorageManager_GetAllocation(ZObj *sm, ZObj *name)
{
	(void)sm;
	storage_refresh();
	const char *n = zstr_c(name);
	for (int a = 0; a < AL_N; a++)
		if (!strcmp(alloc_names[a], n))
			return zref(g_alloc[a]);
	dev();
	ZObj *path = zget_str(g_card, "path");  /* set while the card is mounted */
	if (strcmp(n, "card0") || !path)
		return NULL;
	Count c = { 0, 0 };
	count_tree(zstr_c(path), &c, 0);
	pthread_mutex_lock(&st_lock);
	if (!g_card_alloc)
		g_card_alloc = zobj_new(ZK_OTHER, "ZAP.Storage.ZStorageAllocation", NULL, NULL);
	set_allocation(g_card_alloc, "card0", 0, CARD_CAPACITY, &c, CARD_CAPACITY - c.bytes,
		CARD_CAPACITY - c.bytes, 0);
	pthread_mutex_unlock(&st_lock);
	return zref(g_card_alloc);
}

/* The managed side casts these to IList, which no native-backed managed class implements, so
 * NULL (no list) is the only answer it can take. */
ZObj *NZStorageManager_GetSections(ZObj *sm)
{
	(void)sm;
	return NULL;
}

ZObj *NZStorageManager_GetAllocations(ZObj *sm)
{
	(void)sm;
	return NULL;
}

ZObj *NZStorageAllocation_GetSections(ZObj *alloc)
{
	(void)alloc;
	return NULL;
}

int32_t NZStorageManager_ScanFiles(ZObj *sm)
{
	(void)sm;
	storage_refresh();
	return Z_OK;
}

/* brings the storage back within its limits; nothing is over them here, so only recounts */
int32_t NZStorageManager_Recomply(ZObj *sm)
{
	(void)sm;
	storage_refresh();
	return Z_OK;
}

ZObj *NZStorageSection_GetAllocation(ZObj *section)
{
	storage();
	Section *s = section_of(section);
	return s ? zref(g_alloc[s->alloc]) : NULL;
}

/* a relative path inside a section: leading '/' dropped, no ".." segment, not empty */
static const char *clean_rel(ZObj *path)
{
	const char *p = zstr_c(path);
	while (*p == '/')
		p++;
	for (const char *q = p; *q; ) {
		const char *e = strchr(q, '/');
		size_t n = e ? (size_t)(e - q) : strlen(q);
		if (n == 2 && q[0] == '.' && q[1] == '.')
			return NULL;
		if (!e)
			break;
		q = e + 1;
	}
	return p;
}

static ZObj *section_uri(const Section *s, const char *rel)
{
	char *u;
	if (asprintf(&u, "zsm:/%s%s%s", s->name, *rel ? "/" : "", rel) < 0)
		return NULL;
	ZObj *a = zstr(u);
	free(u);
	return a;
}

/* a ZStorageFile for <section>/<rel>; NULL and *err set if it cannot be stat'ed */
static ZObj *file_obj(const Section *s, const char *rel, int *err)
{
	ZObj *uri = section_uri(s, rel);
	char *host = uri ? zuri_path(zstr_c(uri)) : NULL;
	struct stat st;
	if (!host || stat(host, &st) != 0) {
		*err = host ? ZERR(errno) : ZERR(EINVAL);
		free(host);
		return NULL;
	}
	char full[PATH_MAX];
	const char *fp = realpath(host, full) ? full : host;
	const char *base = strrchr(rel, '/');
	ZObj *f = zobj_new(ZK_OTHER, "ZAP.Storage.ZStorageFile", NULL, NULL);
	zset_str(f, "name", zstr(base ? base + 1 : rel));
	zset_str(f, "path", zstr(rel));
	zset_str(f, "fullpath", zstr(fp));
	zset_str(f, "uri", uri);
	zset_i64(f, "size", S_ISDIR(st.st_mode) ? 0 : st.st_size);
	zset_i64(f, "disksize", (int64_t)st.st_blocks * 512);
	zset_i64(f, "directory", S_ISDIR(st.st_mode) ? 1 : 0);
	zset_str(f, "section", zstr(s->name));
	free(host);
	*err = Z_OK;
	return f;
}

static int cmp_names(const void *a, const void *b)
{
	return strcmp(*(char *const *)a, *(char *const *)b);
}

/* the entries of a folder of the section, as a list of ZStorageFile (sorted by name) */
ZObj *NZStorageSection_ListFiles(ZObj *section, ZObj *path)
{
	storage();
	Section *s = section_of(section);
	const char *rel = clean_rel(path);
	if (!s || !rel)
		return NULL;
	ZObj *list = zlist_new("ZAP.Core.ZList");
	ZObj *uri = section_uri(s, rel);
	char *dir = uri ? zuri_path(zstr_c(uri)) : NULL;
	DIR *d = dir ? opendir(dir) : NULL;
	free(dir);
	if (!d)
		return list;
	char **names = NULL;
	int n = 0, cap = 0;
	struct dirent *e;
	while ((e = readdir(d))) {
		if (!strcmp(e->d_name, ".") || !strcmp(e->d_name, ".."))
			continue;
		if (n == cap) {
			cap = cap ? cap * 2 : 16;
			names = realloc(names, (size_t)cap * sizeof *names);
		}
		names[n++] = strdup(e->d_name);
	}
	closedir(d);
	qsort(names, (size_t)n, sizeof *names, cmp_names);
	for (int i = 0; i < n; i++) {
		char *r;
		if (asprintf(&r, "%s%s%s", rel, *rel ? "/" : "", names[i]) >= 0) {
			int err;
			ZObj *f = file_obj(s, r, &err);
			if (f) {
				zlist_add(list, f);
				zderef(f);
			}
			free(r);
		}
		free(names[i]);
	}
	free(names);
	return list;
}

int32_t NZStorageSection_GetFile(ZObj *section, ZObj **file, ZObj *path)
{
	if (file)
		*file = NULL;
	storage();
	Section *s = section_of(section);
	const char *rel = clean_rel(path);
	if (!s || !file)
		return Z_INVALIDARG;
	if (!rel)
		return ZERR(EINVAL);
	int err;
	*file = file_obj(s, rel, &err);
	return err;
}

static void make_parents(const char *path)
{
	char *p = strdup(path);
	for (char *q = p + 1; *q; q++) {
		if (*q == '/') {
			*q = 0;
			mkdir(p, 0777);
			*q = '/';
		}
	}
	free(p);
}

/* sets (size > 0) or drops (size < 0) the reservation for a URI; caller holds st_lock */
static void reserve_locked(ZObj *uri, int64_t size)
{
	for (int i = 0; i < g_nres; i++) {
		if (g_res[i].uri == uri) {
			if (size < 0)
				g_res[i] = g_res[--g_nres];
			else
				g_res[i].size = size;
			return;
		}
	}
	if (size < 0)
		return;
	if (g_nres == g_capres) {
		g_capres = g_capres ? g_capres * 2 : 16;
		g_res = realloc(g_res, (size_t)g_capres * sizeof *g_res);
	}
	g_res[g_nres].uri = uri;
	g_res[g_nres].size = size;
	g_nres++;
}

static int64_t reserved_for_locked(ZObj *uri)
{
	for (int i = 0; i < g_nres; i++)
		if (g_res[i].uri == uri)
			return g_res[i].size;
	return 0;
}

/* room left in the section's allocation for `more` bytes; caller holds st_lock */
static int room_locked(const Section *s, int64_t more)
{
	storage_refresh_locked();
	return more <= 0 || fi64(g_alloc[s->alloc], "available") >= more;
}

/* creates the file (empty if new) and reserves `size` bytes for it */
int32_t NZStorageSection_ReserveFile(ZObj *section, ZObj **file, ZObj *path, int64_t size)
{
	if (file)
		*file = NULL;
	storage();
	Section *s = section_of(section);
	const char *rel = clean_rel(path);
	if (!s || !file || size < 0)
		return Z_INVALIDARG;
	if (!rel || !*rel)
		return ZERR(EINVAL);
	ZObj *uri = section_uri(s, rel);
	char *host = zuri_path(zstr_c(uri));
	if (!host)
		return ZERR(EINVAL);
	pthread_mutex_lock(&st_lock);
	struct stat st;
	int64_t have = stat(host, &st) == 0 ? st.st_size : 0;
	int64_t already = reserved_for_locked(uri);
	int64_t more = size - (already > have ? already : have);
	int rc = Z_OK;
	if (!room_locked(s, more)) {
		rc = ZERR(ENOSPC);
	} else {
		make_parents(host);
		int fd = open(host, O_WRONLY | O_CREAT, 0666);
		if (fd < 0)
			rc = ZERR(errno);
		else
			close(fd);
	}
	if (rc == Z_OK) {
		reserve_locked(uri, size);
		storage_refresh_locked();
	}
	pthread_mutex_unlock(&st_lock);
	free(host);
	if (rc != Z_OK)
		return rc;
	int err;
	*file = file_obj(s, rel, &err);
	return err;
}

int32_t NZStorageFile_AdjustReservation(ZObj *file, int64_t newsize)
{
	ZObj *uri = zget_str(file, "uri");
	if (!uri || newsize < 0)
		return Z_INVALIDARG;
	storage();
	Section *s = NULL;
	ZObj *sec = zget_str(file, "section");
	for (int i = 0; i < NSECTIONS; i++)
		if (sec && !strcmp(sections[i].name, zstr_c(sec)))
			s = &sections[i];
	if (!s)
		return Z_INVALIDARG;
	pthread_mutex_lock(&st_lock);
	int64_t more = newsize - reserved_for_locked(uri);
	int rc = room_locked(s, more) ? Z_OK : ZERR(ENOSPC);
	if (rc == Z_OK) {
		reserve_locked(uri, newsize);
		storage_refresh_locked();
	}
	pthread_mutex_unlock(&st_lock);
	return rc;
}

/* moves the original file to <section>/<path> */
int32_t NZStorageSection_RenameFile(ZObj *section, ZObj **file, ZObj *path, ZObj *original)
{
	if (file)
		*file = NULL;
	storage();
	Section *s = section_of(section);
	const char *rel = clean_rel(path);
	ZObj *from_uri = zget_str(original, "uri");
	if (!s || !file || !from_uri)
		return Z_INVALIDARG;
	if (!rel || !*rel)
		return ZERR(EINVAL);
	ZObj *to_uri = section_uri(s, rel);
	char *from = zuri_path(zstr_c(from_uri));
	char *to = zuri_path(zstr_c(to_uri));
	int rc = Z_OK;
	if (!from || !to) {
		rc = ZERR(EINVAL);
	} else {
		make_parents(to);
		if (rename(from, to) != 0)
			rc = ZERR(errno);
	}
	free(from);
	free(to);
	if (rc != Z_OK)
		return rc;
	pthread_mutex_lock(&st_lock);
	int64_t r = reserved_for_locked(from_uri);
	reserve_locked(from_uri, -1);
	if (r > 0)
		reserve_locked(to_uri, r);
	storage_refresh_locked();
	pthread_mutex_unlock(&st_lock);
	int err;
	*file = file_obj(s, rel, &err);
	return err;
}

int32_t NZStorageSection_RemoveFile(ZObj *section, ZObj *path)
{
	storage();
	Section *s = section_of(section);
	const char *rel = clean_rel(path);
	if (!s)
		return Z_INVALIDARG;
	if (!rel || !*rel)
		return ZERR(EINVAL);
	ZObj *uri = section_uri(s, rel);
	char *host = zuri_path(zstr_c(uri));
	if (!host)
		return ZERR(EINVAL);
	int rc = remove(host) == 0 ? Z_OK : ZERR(errno);
	free(host);
	pthread_mutex_lock(&st_lock);
	if (rc == Z_OK || rc == ZERR(ENOENT))
		reserve_locked(uri, -1);
	storage_refresh_locked();
	pthread_mutex_unlock(&st_lock);
	return rc;
}

/* opens the file as a stream (FileAccess: Read 1, Write 2, ReadWrite 3) */
int32_t NZStorageFile_Open(ZObj *file, ZObj **stream, int32_t access)
{
	if (stream)
		*stream = NULL;
	ZObj *uri = zget_str(file, "uri");
	if (!uri || !stream)
		return Z_INVALIDARG;
	return NZUri_Open(stream, uri, access);
}

/* auto-delete policy: the user's choice and the share kept for mixes */
static void autodelete_init(void)
{
	pthread_mutex_lock(&g_lock);
	if (!g_autodelete) {
		/* wrapped with "new", never inflated (the managed class has no (IntPtr) constructor) */
		g_autodelete = zobj_new(ZK_OTHER, NULL, NULL, NULL);
		zset_i32(g_autodelete, "UserAutoDelete", 0);
		zset_i32(g_autodelete, "MixListStoragePercent", DEFAULT_MIX_PERCENT);
	}
	pthread_mutex_unlock(&g_lock);
}

ZObj *ValrolioAutoDelete_Instance(void)
{
	autodelete_init();
	return zref(g_autodelete);
}

int32_t ValrolioAutoDelete_SetDefaults(ZObj *ad)
{
	if (!zvalid(ad))
		return Z_INVALIDARG;
	zset_i32(ad, "UserAutoDelete", 0);
	zset_i32(ad, "MixListStoragePercent", DEFAULT_MIX_PERCENT);
	storage_refresh();
	return Z_OK;
}

/* the deletion list orders auto-deletable files; it is rebuilt from the files on demand, so
 * only the numbers are recounted here (the mix share may have changed) */
int32_t ValrolioAutoDelete_RebuildDeletionList(ZObj *ad)
{
	if (!zvalid(ad))
		return Z_INVALIDARG;
	storage_refresh();
	return Z_OK;
}

/* ------------------------------------------------------------------------------------------ */
/* media manager                                                                                */
/* ------------------------------------------------------------------------------------------ */

static ZObj *g_mm;

ZObj *NZMediaManager_Instance(void)
{
	pthread_mutex_lock(&g_lock);
	if (!g_mm) {
		g_mm = zobj_new(ZK_OTHER, "ZAP.MediaUtils.ZMediaManager", NULL, NULL);
		zset_i32(g_mm, "NeedsRepair", 0);
	}
	ZObj *r = zref(g_mm);
	pthread_mutex_unlock(&g_lock);
	return r;
}

int32_t NZMediaManager_RepairMedia(ZObj *mm)
{
	if (zvalid(mm))
		zset_i32(mm, "NeedsRepair", 0);
	storage_refresh();
	return Z_OK;
}

/* nothing in the media store is inconsistent: verified */
int32_t NZMediaManager_VerifyMedia(ZObj *mm)
{
	(void)mm;
	return Z_OK;
}

int32_t NZMediaManager_RebuildMedia(ZObj *mm)
{
	(void)mm;
	storage_refresh();
	return Z_OK;
}

static int remove_tree(const char *path, int depth)
{
	int rc = 0;
	DIR *d = opendir(path);
	if (!d)
		return errno == ENOENT ? 0 : -1;
	struct dirent *e;
	while ((e = readdir(d))) {
		if (!strcmp(e->d_name, ".") || !strcmp(e->d_name, ".."))
			continue;
		char *p;
		if (asprintf(&p, "%s/%s", path, e->d_name) < 0)
			continue;
		struct stat st;
		if (lstat(p, &st) == 0 && S_ISDIR(st.st_mode) && depth < 32) {
			if (remove_tree(p, depth + 1) != 0 || rmdir(p) != 0)
				rc = -1;
		} else if (unlink(p) != 0) {
			rc = -1;
		}
		free(p);
	}
	closedir(d);
	return rc;
}

void zmedia_erase_all(void);         /* media.c */

/* erases the files of the sections that hold media, and the media library */
int32_t NZMediaManager_DeleteAllMedia(ZObj *mm)
{
	(void)mm;
	zmedia_erase_all();
	storage();
	int rc = Z_OK;
	for (int i = 0; i < NSECTIONS; i++) {
		if (!sections[i].media)
			continue;
		char *dir = section_dir(&sections[i]);
		if (dir && remove_tree(dir, 0) != 0)
			rc = ZERR(EIO);
		free(dir);
	}
	pthread_mutex_lock(&st_lock);
	g_nres = 0;
	storage_refresh_locked();
	pthread_mutex_unlock(&st_lock);
	return rc;
}

/* ------------------------------------------------------------------------------------------ */
/* sound and volume                                                                             */
/* ------------------------------------------------------------------------------------------ */

#define VOLUME_MAX 20
static int32_t g_volume = VOLUME_MAX * 40 / 100, g_muted, g_sound_factor = 100, g_eq_preset;

/* no sound is loaded: 0 is "no buffer" and every later call sees no buffer */
uint32_t NZSoundManager_InitSoundBufferFromURI(ZObj *uri, uint8_t nbufs, uint8_t discard_silence)
{
	(void)uri;
	(void)nbufs;
	(void)discard_silence;
	return 0;
}

uint32_t NZSoundManager_InitSoundBufferCustom(ZObj *path, uint32_t number)
{
	(void)path;
	(void)number;
	return 0;
}

uint8_t NZSoundManager_DeleteSoundBuffer(uint32_t handle)
{
	(void)handle;
	return 0;
}

uint8_t NZSoundManager_PlaySoundBuffer(uint32_t handle, int32_t volume_set, uint32_t volume)
{
	(void)handle;
	(void)volume_set;
	(void)volume;
	return 0;
}

uint8_t NZSoundManager_StopSoundBuffer(uint32_t handle)
{
	(void)handle;
	return 0;
}

uint8_t NZSoundManager_IsSoundBufferPlaying(uint32_t handle)
{
	(void)handle;
	return 0;
}

void NZSoundManager_SetSoundFactor(int32_t factor)
{
	pthread_mutex_lock(&g_lock);
	g_sound_factor = factor;
	pthread_mutex_unlock(&g_lock);
}

int32_t NZVolume_GetMaxLevel(int32_t *max)
{
	if (max)
		*max = VOLUME_MAX;
	return Z_OK;
}

int32_t NZVolume_GetLevel(int32_t *level)
{
	pthread_mutex_lock(&g_lock);
	int32_t v = g_volume;
	pthread_mutex_unlock(&g_lock);
	if (level)
		*level = v;
	return Z_OK;
}

/* out-of-range levels are clamped to 0..max */
int32_t NZVolume_SetLevel(int32_t level)
{
	if (level < 0)
		level = 0;
	if (level > VOLUME_MAX)
		level = VOLUME_MAX;
	pthread_mutex_lock(&g_lock);
	int changed = g_volume != level;
	g_volume = level;
	pthread_mutex_unlock(&g_lock);
	if (changed)
		zlog("volume: level %d", level);
	return Z_OK;
}

int32_t NZVolume_GetMuted(int32_t *muted)
{
	pthread_mutex_lock(&g_lock);
	int32_t v = g_muted;
	pthread_mutex_unlock(&g_lock);
	if (muted)
		*muted = v;
	return Z_OK;
}

int32_t NZVolume_SetMuted(int32_t muted)
{
	pthread_mutex_lock(&g_lock);
	int changed = g_muted != (muted != 0);
	g_muted = muted != 0;
	pthread_mutex_unlock(&g_lock);
	if (changed)
		zlog("volume: %s", muted ? "muted" : "not muted");
	return Z_OK;
}

void NZAudioIOManager_SetPreset(int32_t id)
{
	pthread_mutex_lock(&g_lock);
	g_eq_preset = id;
	pthread_mutex_unlock(&g_lock);
}

/* ------------------------------------------------------------------------------------------ */
/* singletons asked for at start-up                                                            */
/* ------------------------------------------------------------------------------------------ */

static ZObj *g_recorder, *g_cardmedia;
static int g_clock_set;

/* +1 reference to a lazily made singleton */
static ZObj *singleton(ZObj **slot, const char *type)
{
	pthread_mutex_lock(&g_lock);
	if (!*slot)
		*slot = zobj_new(ZK_OTHER, type, NULL, NULL);
	ZObj *r = zref(*slot);
	pthread_mutex_unlock(&g_lock);
	return r;
}

/* the licence clock is set from the system clock */
void NZLicenseManager_InitClockSet(void)
{
	pthread_mutex_lock(&g_lock);
	g_clock_set = 1;
	pthread_mutex_unlock(&g_lock);
}

/* a player handle, idle: mode 0 (nothing playing), position 0 */
/* ------------------------------------------------------------------------------------------ */
/* media recorder, card media                                                                   */
/* ------------------------------------------------------------------------------------------ */

#define RECORDMODE_NOTRECORDABLE 4

ZObj *NZMediaRecorder_Instance(void)
{
	return singleton(&g_recorder, "ZAP.MediaRecorder.ZMediaRecorder");
}

/* nothing can be recorded here: the request is answered with a "not recordable" state */
int32_t NZMediaRecorder_Record(ZObj *recorder, ZObj *media, ZObj *section)
{
	(void)recorder;
	(void)section;
	if (!zvalid(media))
		return Z_INVALIDARG;
	ZObj *e = zevent_new("ZAP.MediaRecorder.ZMediaRecorderState");
	zset_i32(e, "recordMode", RECORDMODE_NOTRECORDABLE);
	zset_obj(e, "mediaObject", media);
	zset_i32(e, "requestCount", 0);
	zqueue_post(e);
	return Z_OK;
}

/* no recording is ever running */
int32_t NZMediaRecorder_StopRecording(ZObj *recorder, ZObj *media)
{
	(void)recorder;
	(void)media;
	return Z_OK;
}

ZObj *NZCardMediaImpl_Instance(void)
{
	return singleton(&g_cardmedia, "ZAP.CardMediaImpl.ZCardMediaImpl");
}

/* the watched card is kept; its mount or removal is scanned (zcardmedia_detect, notices.c) */
int32_t NZCardMediaImpl_WatchCard(ZObj *impl, ZObj *card)
{
	if (!zvalid(impl) || !zvalid(card))
		return Z_INVALIDARG;
	zset_obj(impl, "card", card);
	return Z_OK;
}

/* ------------------------------------------------------------------------------------------ */
/* WiFi: the sample networks                                                                    */
/* ------------------------------------------------------------------------------------------ */

enum { WIFI_UNKNOWN = 0, WIFI_DISABLED = 1, WIFI_ENABLED = 3, WIFI_CONNECTING = 4,
	WIFI_CONNECTED = 5, WIFI_FAILED = 7, WIFI_SCANNED = 8 };
#define WIFI_CAUSE_BADPASSWORD 1
#define WIFI_CAUSE_OUTOFRANGE 2
#define WIFI_CAUSE_SELF 6
#define WIFI_STATUS_EVENT "ZAP.Network.ZWiFiStatusEvent"
#define WIFI_NETWORK "ZAP.Network.ZWiFiNetwork"

static pthread_once_t wifi_once = PTHREAD_ONCE_INIT;
static ZObj *g_wifi, *g_preferred;

/* ZWiFiCipher and the ZWiFiAuth that goes with it */
static const struct { const char *name; int cipher, auth; } ciphers[] = {
	{ "clear", 0, 0 }, { "wep", 1, 1 }, { "tkip", 2, 2 }, { "aes", 3, 4 },
};
typedef struct { char essid[64], key[64], mac[18]; int cipher, auth, signal, hidden; } SampleNet;
static SampleNet g_nets[16];
static int g_nnets;

/* tab-separated lines: network <essid> <clear|wep|tkip|aes> <key> <signal %> [hidden] */
static void wifi_load(void)
{
	char path[PATH_MAX], line[512];
	snprintf(path, sizeof path, "%s/sample/wifi.txt", zroot());
	FILE *f = fopen(path, "r");
	if (!f)
		return;
	while (fgets(line, sizeof line, f) && g_nnets < (int)(sizeof g_nets / sizeof g_nets[0])) {
		char *col[6] = { 0 };
		int n = ztab_split(line, col, 6);
		if (n < 5 || strcmp(col[0], "network"))
			continue;
		SampleNet *w = &g_nets[g_nnets];
		snprintf(w->essid, sizeof w->essid, "%s", col[1]);
		snprintf(w->key, sizeof w->key, "%s", col[3]);
		for (size_t i = 0; i < sizeof ciphers / sizeof ciphers[0]; i++)
			if (!strcmp(col[2], ciphers[i].name)) {
				w->cipher = ciphers[i].cipher;
				w->auth = ciphers[i].auth;
			}
		w->signal = atoi(col[4]);
		w->hidden = n > 5 && !strcmp(col[5], "hidden");
		snprintf(w->mac, sizeof w->mac, "02:00:00:00:00:%02x", g_nnets + 1);
		g_nnets++;
	}
	fclose(f);
}

static SampleNet *sample_net(ZObj *essid)
{
	for (int i = 0; essid && i < g_nnets; i++)
		if (!strcmp(g_nets[i].essid, zstr_c(essid)))
			return &g_nets[i];
	return NULL;
}

static int32_t wifi_status(ZObj *w);
static void post_link(int up);

/* the managed side powers the radio down or up (its "power" or "flightMode" field): the status
 * follows and is posted, as the firmware reports it; a connection does not outlive the radio */
static void wifi_field_set(ZObj *w, ZObj *name)
{
	if (name != zstr("power") && name != zstr("flightMode"))
		return;
	int32_t before = fi32(w, "status");
	int32_t now = wifi_status(w);
	if (now == before)
		return;
	if (now == WIFI_DISABLED && fi32(w, "connected")) {
		zset_i32(w, "connected", 0);
		zset_obj(w, "accessPoint", NULL);
		post_link(0);
	}
	post_i32(WIFI_STATUS_EVENT, "status", now);
}

static void wifi_init(void)
{
	char id[33];
	device_id(id);
	char mac[18];
	/* a locally administered address derived from the device id */
	snprintf(mac, sizeof mac, "02:%c%c:%c%c:%c%c:%c%c:%c%c", id[0], id[1], id[2], id[3], id[4],
		id[5], id[6], id[7], id[8], id[9]);
	g_wifi = zobj_new(ZK_OTHER, "ZAP.Network.ZWiFi", NULL, NULL);
	zset_i32(g_wifi, "status", WIFI_ENABLED);
	zset_i32(g_wifi, "connected", 0);
	zset_i32(g_wifi, "configured", 0);
	zset_i32(g_wifi, "power", 1);
	zset_i32(g_wifi, "powerSave", 0);
	zset_i32(g_wifi, "flightMode", 0);
	zset_i32(g_wifi, "disconnectCause", 0);
	zset_i32(g_wifi, "signal", 0);
	zset_i32(g_wifi, "bytes", 0);
	zset_str(g_wifi, "macAddress", zstr(mac));
	zset_obj(g_wifi, "accessPoint", NULL);
	g_preferred = zlist_new("ZAP.Network.ZWiFiNetworkList");
	zwatch_fields(g_wifi, wifi_field_set);
	wifi_load();
}

static void wifi(void)
{
	pthread_once(&wifi_once, wifi_init);
}

/* the radio's status follows the power and flight-mode fields the managed side writes */
static int32_t wifi_status(ZObj *w)
{
	int32_t st = fi32(w, "status");
	int on = fi32(w, "power") && !fi32(w, "flightMode");
	int32_t want = !on ? WIFI_DISABLED : (st == WIFI_DISABLED || st == WIFI_UNKNOWN) ? WIFI_ENABLED : st;
	if (want != st)
		zset_i32(w, "status", want);
	return want;
}

ZObj *NZWiFi_Instance(void)
{
	wifi();
	return zref(g_wifi);
}

ZObj *NZWiFi_GetPreferredNetworks(void)
{
	wifi();
	return zref(g_preferred);
}

/* a sample network as a scan finds it, under that name (+1) */
static ZObj *access_point(SampleNet *n, const char *essid)
{
	ZObj *ap = zobj_new(ZK_OTHER, "ZAP.Network.ZWiFiAccessPoint", NULL, NULL);
	zset_str(ap, "essid", zstr(essid));
	zset_str(ap, "name", zstr(essid));
	zset_str(ap, "macAddress", zstr(n->mac));
	zset_i32(ap, "signal", n->signal);
	zset_i32(ap, "dBm", n->signal / 2 - 100);
	zset_i32(ap, "cipher", n->cipher);
	zset_i32(ap, "auth", n->auth);
	zset_i32(ap, "canConnect", 1);
	zset_i32(ap, "hidden", n->hidden);
	return ap;
}

/* a scan posts each sample network in range (a hidden one nameless but to a scan for its name),
 * then a "Scanned" status event */
int32_t NZWiFi_Scanning(ZObj *w, int32_t enable, ZObj *ssid)
{
	if (!zvalid(w))
		return Z_INVALIDARG;
	zset_i32(w, "scanning", enable != 0);
	if (!enable)
		return Z_OK;
	if (wifi_status(w) == WIFI_DISABLED) {
		post_i32(WIFI_STATUS_EVENT, "status", WIFI_DISABLED);
		return Z_OK;
	}
	for (int i = 0; i < g_nnets; i++) {
		SampleNet *n = &g_nets[i];
		ZObj *ap = access_point(n, n->hidden && (!ssid || strcmp(zstr_c(ssid), n->essid)) ? "" :
			n->essid);
		ZObj *e = zevent_new("ZAP.Network.ZWiFiAccessPointEvent");
		zset_obj(e, "accessPoint", ap);
		zderef(ap);
		zqueue_post(e);
	}
	post_i32(WIFI_STATUS_EVENT, "status", WIFI_SCANNED);
	return Z_OK;
}

/* the WiFi interface up (with the device's address on it) or down: a ZNetworkEvent; the code
 * asks for it by the name of the WiFi resource (ZNetworkManager.IsUp(ZResourceManager.WiFi)) */
static void post_link(int up)
{
	ZObj *e = zevent_new("ZAP.Network.ZNetworkEvent");
	zset_str(e, "interface", zstr("WiFi"));
	zset_str(e, "address", up ? zstr("127.0.0.1") : NULL);
	zqueue_post(e);
}

/* joins a sample network in range with its key: Connecting, then Connected, or Failed */
int32_t NZWiFi_Connect(ZObj *w, ZObj *ap)
{
	if (!zvalid(w) || !zvalid(ap))
		return Z_INVALIDARG;
	if (wifi_status(w) == WIFI_DISABLED) {
		post_i32(WIFI_STATUS_EVENT, "status", WIFI_DISABLED);
		return Z_OK;
	}
	SampleNet *n = sample_net(zget_str(ap, "essid"));
	ZObj *key = zget_str(ap, "key");
	int cause = !n ? WIFI_CAUSE_OUTOFRANGE
		: n->cipher && strcmp(zstr_c(key), n->key) ? WIFI_CAUSE_BADPASSWORD : 0;
	zset_i32(w, "connected", 0);
	zset_obj(w, "accessPoint", NULL);
	zset_i32(w, "status", WIFI_CONNECTING);
	post_i32(WIFI_STATUS_EVENT, "status", WIFI_CONNECTING);
	if (cause) {
		zlog("wifi: cannot join %s (cause %d)", zstr_c(zget_str(ap, "essid")), cause);
		zset_i32(w, "disconnectCause", cause);
		zset_i32(w, "status", WIFI_FAILED);
		post_i32(WIFI_STATUS_EVENT, "status", WIFI_FAILED);
		return Z_OK;
	}
	zlog("wifi: joined %s", n->essid);
	zset_i32(ap, "auth", n->auth);
	zset_str(ap, "ipAddress", zstr("192.168.1.23"));       /* the device's address there */
	zset_i32(w, "connected", 1);
	zset_i32(w, "configured", 1);
	zset_i32(w, "signal", n->signal);
	zset_i32(w, "disconnectCause", 0);
	zset_obj(w, "accessPoint", ap);
	zset_i32(w, "status", WIFI_CONNECTED);
	post_i32(WIFI_STATUS_EVENT, "status", WIFI_CONNECTED);
	post_link(1);
	return Z_OK;
}

int32_t NZWiFi_Disconnect(ZObj *w)
{
	if (!zvalid(w))
		return Z_INVALIDARG;
	int was = fi32(w, "connected") || fi32(w, "status") == WIFI_CONNECTED;
	zset_i32(w, "connected", 0);
	zset_obj(w, "accessPoint", NULL);
	if (wifi_status(w) != WIFI_DISABLED)
		zset_i32(w, "status", WIFI_ENABLED);
	if (was) {
		zset_i32(w, "disconnectCause", WIFI_CAUSE_SELF);
		post_i32(WIFI_STATUS_EVENT, "status", fi32(w, "status"));
		post_link(0);
	}
	return Z_OK;
}

#define WAKE_REASON_WIFI 10                 /* WakeReason.WiFiWake */

static pthread_mutex_t scan_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_once_t scan_once = PTHREAD_ONCE_INIT;
static int64_t g_last_scan;                     /* when the last periodic scan ran (ms) */

/* the periodic scan, at the rate of the device's state (asleep or awake; 0: none): while not
 * connected, a preferred network in range is posted (ZWiFiPrefNetworkEvent), asleep the device
 * is woken for it; caller holds scan_lock */
static void wifi_periodic_scan(void)
{
	g_last_scan = znow_ms();
	if (fi32(g_wifi, "connected"))
		return;
	SampleNet *n = NULL;
	ZList *l = zlist_of(g_preferred);
	pthread_mutex_lock(&g_preferred->lock);
	for (int i = 0; i < l->n && !n; i++)
		n = sample_net(zget_str(l->items[i], "name"));
	pthread_mutex_unlock(&g_preferred->lock);
	if (!n) {
		zlog("wifi: scan found no preferred network");
		return;
	}
	zlog("wifi: scan found preferred network %s", n->essid);
	ZObj *ap = access_point(n, n->essid);
	ZObj *e = zevent_new("ZAP.Network.ZWiFiPrefNetworkEvent");
	zset_obj(e, "accessPoint", ap);
	zderef(ap);
	zqueue_post(e);
	zsleep_wake(WAKE_REASON_WIFI);
}

static int32_t scan_period(void)
{
	int32_t s = 0;
	zget_i32(g_wifi, zsleeping() ? "scanAsleep" : "scanAwake", &s);
	return s;
}

static void *wifi_scanner(void *arg)
{
	(void)arg;
	for (;;) {
		sleep(1);
		pthread_mutex_lock(&scan_lock);
		int32_t period = scan_period();
		if (period > 0 && znow_ms() - g_last_scan >= period * 1000LL)
			wifi_periodic_scan();
		pthread_mutex_unlock(&scan_lock);
	}
	return NULL;
}

static void scanner_start(void)
{
	pthread_t t;
	pthread_attr_t a;
	pthread_attr_init(&a);
	pthread_attr_setdetachstate(&a, PTHREAD_CREATE_DETACHED);
	if (pthread_create(&t, &a, wifi_scanner, NULL) != 0)
		zlog("wifi: no scan thread");
	pthread_attr_destroy(&a);
}

/* the line `wifi scan`: the periodic scan at once */
void zwifi_scan(void)
{
	wifi();
	pthread_mutex_lock(&scan_lock);
	if (scan_period() > 0)
		wifi_periodic_scan();
	else
		zlog("wifi: no periodic scan %s", zsleeping() ? "asleep" : "awake");
	pthread_mutex_unlock(&scan_lock);
}

int32_t NZWiFi_SetScanParams(ZObj *w, uint32_t awake_s, uint32_t asleep_s)
{
	if (!zvalid(w))
		return Z_INVALIDARG;
	pthread_mutex_lock(&scan_lock);
	zset_i64(w, "scanAwake", awake_s);
	zset_i64(w, "scanAsleep", asleep_s);
	g_last_scan = znow_ms();
	pthread_mutex_unlock(&scan_lock);
	pthread_once(&scan_once, scanner_start);
	return Z_OK;
}

static void copy_str(ZObj *to, ZObj *from, const char *name)
{
	zset_str(to, name, zget_str(from, name));
}

/* the access point takes the settings (auth, key, credentials) remembered for the network */
int32_t NZWiFiAccessPoint_Configure(ZObj *ap, ZObj *network)
{
	if (!zvalid(ap) || !zvalid(network))
		return Z_INVALIDARG;
	zset_i32(ap, "auth", fi32(network, "auth"));
	copy_str(ap, network, "key");
	copy_str(ap, network, "username");
	copy_str(ap, network, "password");
	return Z_OK;
}

/* a network remembered from an access point */
ZObj *NZWiFiNetwork_Create(ZObj *ap)
{
	ZObj *n = zobj_new(ZK_OTHER, WIFI_NETWORK, NULL, NULL);
	ZObj *essid = zget_str(ap, "essid");
	zset_str(n, "name", essid ? essid : zget_str(ap, "name"));
	zset_str(n, "provider", zget_str(ap, "provider"));
	zset_i32(n, "auth", fi32(ap, "auth"));
	zset_i32(n, "hidden", fi32(ap, "hidden"));
	copy_str(n, ap, "key");
	copy_str(n, ap, "username");
	copy_str(n, ap, "password");
	return n;
}

/* the trimmed text of a child element of a node (an atom), NULL if there is no such child */
static ZObj *child_text(ZObj *node, const char *name)
{
	ZObj *c = NZXMLNode_FindChild(node, zstr(name));
	ZObj *v = c ? NZXMLNode_GetValue(c) : NULL;
	zderef(c);
	return v;
}

/* A WiFi configuration file copied over MTP (notices.c), the network to remember:
 *   <network><name>HomeNet</name><cipher>aes</cipher><key>sunflower</key></network>
 * cipher clear, wep, tkip or aes as in wifi.txt (none: clear), key none for a clear one; NULL
 * without a name. */
ZObj *NZWiFiNetwork_CreateFromMtpConfig(ZObj *root)
{
	ZObj *name = child_text(root, "name"), *cipher = child_text(root, "cipher");
	if (!name || !*zstr_c(name))
		return NULL;
	ZObj *n = zobj_new(ZK_OTHER, WIFI_NETWORK, NULL, NULL);
	zset_str(n, "name", name);
	zset_i32(n, "auth", 0);
	for (size_t i = 0; cipher && i < sizeof ciphers / sizeof ciphers[0]; i++)
		if (!strcmp(zstr_c(cipher), ciphers[i].name))
			zset_i32(n, "auth", ciphers[i].auth);
	zset_str(n, "key", child_text(root, "key"));
	zlog("wifi: network %s from a configuration file", zstr_c(name));
	return n;
}

int32_t NZWiFiNetwork_Match(ZObj *network, ZObj *ap)
{
	ZObj *name = zget_str(network, "name");
	if (!name)
		return 0;
	return name == zget_str(ap, "essid") || name == zget_str(ap, "name");
}

int32_t NZWiFiNetworkList_Count(ZObj *list)
{
	ZList *l = zlist_of(list);
	if (!l)
		return 0;
	pthread_mutex_lock(&list->lock);
	int n = l->n;
	pthread_mutex_unlock(&list->lock);
	return n;
}

ZObj *NZWiFiNetworkList_Get(ZObj *list, int32_t index)
{
	ZList *l = zlist_of(list);
	ZObj *r = NULL;
	if (!l)
		return NULL;
	pthread_mutex_lock(&list->lock);
	if (index >= 0 && index < l->n)
		r = zref(l->items[index]);
	pthread_mutex_unlock(&list->lock);
	return r;
}

/* the index of the same network, or of one with the same name; -1 if none */
int32_t NZWiFiNetworkList_IndexOf(ZObj *list, ZObj *network)
{
	ZList *l = zlist_of(list);
	if (!l || !zvalid(network))
		return -1;
	ZObj *name = zget_str(network, "name");
	int idx = -1;
	pthread_mutex_lock(&list->lock);
	for (int i = 0; i < l->n && idx < 0; i++)
		if (l->items[i] == network || (name && zget_str(l->items[i], "name") == name))
			idx = i;
	pthread_mutex_unlock(&list->lock);
	return idx;
}

int32_t NZWiFiNetworkList_Add(ZObj *list, ZObj *network)
{
	if (!zlist_of(list) || !zvalid(network))
		return Z_INVALIDARG;
	if (NZWiFiNetworkList_IndexOf(list, network) >= 0)
		return ZERR(EEXIST);
	zlist_add(list, network);
	return Z_OK;
}

int32_t NZWiFiNetworkList_RemoveAt(ZObj *list, int32_t index)
{
	ZList *l = zlist_of(list);
	if (!l)
		return Z_INVALIDARG;
	ZObj *gone = NULL;
	pthread_mutex_lock(&list->lock);
	if (index >= 0 && index < l->n) {
		gone = l->items[index];
		memmove(&l->items[index], &l->items[index + 1],
			(size_t)(l->n - index - 1) * sizeof *l->items);
		l->n--;
	}
	pthread_mutex_unlock(&list->lock);
	if (!gone)
		return ZERR(EINVAL);
	zderef(gone);
	return Z_OK;
}

int32_t NZWiFiNetworkList_Clear(ZObj *list)
{
	ZList *l = zlist_of(list);
	if (!l)
		return Z_INVALIDARG;
	pthread_mutex_lock(&list->lock);
	int n = l->n;
	ZObj **items = l->items;
	l->items = NULL;
	l->n = l->cap = 0;
	pthread_mutex_unlock(&list->lock);
	for (int i = 0; i < n; i++)
		zderef(items[i]);
	free(items);
	return Z_OK;
}

/* a connection through the access point worked: its network goes first in the list */
int32_t NZWiFiNetworkList_Succeeded(ZObj *list, ZObj *ap)
{
	ZList *l = zlist_of(list);
	if (!l || !zvalid(ap))
		return Z_INVALIDARG;
	ZObj *fresh = NZWiFiNetwork_Create(ap);
	ZObj *name = zget_str(fresh, "name");
	ZObj *old = NULL;
	pthread_mutex_lock(&list->lock);
	for (int i = 0; i < l->n; i++) {
		if (name && zget_str(l->items[i], "name") == name) {
			old = l->items[i];
			memmove(&l->items[i], &l->items[i + 1], (size_t)(l->n - i - 1) * sizeof *l->items);
			l->n--;
			break;
		}
	}
	if (l->n == l->cap) {
		l->cap = l->cap ? l->cap * 2 : 8;
		l->items = realloc(l->items, (size_t)l->cap * sizeof *l->items);
	}
	memmove(&l->items[1], &l->items[0], (size_t)l->n * sizeof *l->items);
	l->items[0] = fresh;                    /* the list takes over our reference */
	l->n++;
	pthread_mutex_unlock(&list->lock);
	zderef(old);
	return Z_OK;
}

/* ---- data lists (NZDataListProxy_*) of the data tree (media.c) and media lists */
/* a data list: items are inflated by their own type names */
void *NZDataListProxy_GetItemType(void *list)
{
	(void)list;
	return NULL;
}

/* the changes of a data list not read yet (GetUpdate): update, position, count each */
typedef struct { int32_t (*u)[3]; int n; } ZListUpdates;
static pthread_mutex_t g_upd_lock = PTHREAD_MUTEX_INITIALIZER;

static void updates_free(ZObj *o)
{
	ZListUpdates *d = o->data;
	if (d)
		free(d->u);
	free(d);
	o->data = NULL;
}

/* the managed list reads its count when it is made: the context that made it hears its changes */
int32_t NZDataListProxy_Count(void *list)
{
	ZList *l = zlist_of(list);
	if (l && zcontext_current())
		zset_obj(list, "_reader", zcontext_current());
	return l ? l->n : 0;
}

/* a change of a data list (update Insert 0, Delete 1, Replace 2): kept for GetUpdate, and a
 * ChangedEvent to the context that reads the list */
void zdatalist_changed(ZObj *list, int update, int pos, int n)
{
	ZField *f;
	ZObj *ctx = NULL, *u = NULL;
	pthread_mutex_lock(&list->lock);
	if ((f = zget(list, zstr("_reader"))) && f->type == ZF_OBJ)
		ctx = zref(f->v.o);
	if ((f = zget(list, zstr("_updates"))) && f->type == ZF_OBJ)
		u = zref(f->v.o);
	pthread_mutex_unlock(&list->lock);
	if (!ctx)
		return;
	if (!u) {
		u = zobj_new(ZK_OTHER, NULL, calloc(1, sizeof(ZListUpdates)), updates_free);
		zset_obj(list, "_updates", u);
	}
	pthread_mutex_lock(&g_upd_lock);
	ZListUpdates *d = u->data;
	d->u = realloc(d->u, (size_t)(d->n + 1) * sizeof *d->u);
	d->u[d->n][0] = update;
	d->u[d->n][1] = pos;
	d->u[d->n++][2] = n;
	pthread_mutex_unlock(&g_upd_lock);
	ZObj *ev = zevent_new("ZAP.Core.ZDataListProxy+ChangedEvent");
	zset_obj(ev, "target", list);
	zset_obj(ev, "context", ctx);
	zqueue_post(ev);
	zderef(ctx);
	zderef(u);
}

void *NZDataListProxy_ChangedEvent_GetTarget(void *event)
{
	ZField *f = zvalid(event) ? zget(event, zstr("target")) : NULL;
	return f && f->type == ZF_OBJ ? zref(f->v.o) : NULL;
}

void *NZDataListProxy_Item(void *list, int32_t index)
{
	ZList *l = zlist_of(list);
	return l && index >= 0 && index < l->n ? zref(l->items[index]) : NULL;
}

void *NZDataListProxy_ItemByName(void *list, void *name)
{
	ZList *l = zlist_of(list);
	ZObj *name_atom = zstr("name");
	/* the code names paths in any case ("library/music/songs") */
	for (int i = 0; l && i < l->n; i++) {
		ZField *f = zget(l->items[i], name_atom);
		if (f && f->type == ZF_STR && !strcasecmp(zstr_c(f->v.s), zstr_c(name)))
			return zref(l->items[i]);
	}
	return NULL;
}

/* the oldest change not read yet: 1, or 0 when there is none */
int32_t NZDataListProxy_GetUpdate(void *list, int32_t *update, int32_t *pos, int32_t *nitems)
{
	ZField *f = zvalid(list) ? zget(list, zstr("_updates")) : NULL;
	ZListUpdates *d = f && f->type == ZF_OBJ ? f->v.o->data : NULL;
	int found = 0;
	pthread_mutex_lock(&g_upd_lock);
	if (d && d->n) {
		*update = d->u[0][0];
		*pos = d->u[0][1];
		*nitems = d->u[0][2];
		memmove(d->u, d->u + 1, (size_t)--d->n * sizeof *d->u);
		found = 1;
	}
	pthread_mutex_unlock(&g_upd_lock);
	return found;
}

/* ZDataStatus: Ready, or the "_status" of a list that loads */
int32_t NZDataListProxy_GetDataStatus(void *list)
{
	int32_t status = 3; /* ZDataStatus.Ready */
	if (zvalid(list) && !zget_i32(list, "_status", &status))
		status = 3;
	return status;
}

void zdatalist_loads(ZObj *list, ZDataRefreshFn fn)
{
	ZObj *r = zobj_new(ZK_OTHER, NULL, (void *)fn, NULL);
	zset_obj(list, "_refresh", r);
	zderef(r);
}

/* a list that loads loads again; the status after the call */
int32_t NZDataListProxy_Refresh(void *list)
{
	ZObj *r = NULL;
	if (!zvalid(list))
		return 0;
	pthread_mutex_lock(&((ZObj *)list)->lock);
	ZField *f = zget(list, zstr("_refresh"));
	if (f && f->type == ZF_OBJ)
		r = zref(f->v.o);
	pthread_mutex_unlock(&((ZObj *)list)->lock);
	if (r && r->data)
		((ZDataRefreshFn)r->data)(list);
	zderef(r);
	return NZDataListProxy_GetDataStatus(list);
}
