/*
 * Stand-in for the device firmware (lib__Internal.so), not the real firmware.
 * Area: what the system notices hear from the firmware:
 *   - the card media service: a mount or removal of the card it watches (NZCardMediaImpl_WatchCard,
 *     device.c) is scanned: a ZCardMediaImpl+ScanEvent (complete 0), the card's media into or out
 *     of the library (media.c), then the ScanEvent with complete 1.
 *   - upgrades: the line "upgrade <kind>[+<kind>...]" of standard input (events.c) runs a forced
 *     upgrade of those components (OS, RootFS, ZAP, BBFW, DockFW, Asset, Blob, OTABBFW) as the
 *     firmware does: ZUpgradeEvent Downloading, Extracting, Transferring and Verifying, each at
 *     0, 50 and 100 % a second apart, then Successful (NZUpgradeEvent_Last gives the last one).
 *   - MTP, the PC at the other end of the USB cable: connecting it ("usb on", device.c) starts an
 *     MTP session, a ZMtpConnectionEvent for each state (Started, LoadingSongs, LoadingAlbums,
 *     LoadingFolders, LoadingPlaylists, 0.6 s apart), then DoneConnecting (also when the cable is
 *     pulled before). "usb wifi <file>" has the PC copy a WiFi configuration file (format: see
 *     NZWiFiNetwork_CreateFromMtpConfig, device.c) into zsm/data of the device root: a
 *     ZMtpTransferEvent as it starts and as it completes, then a ZMtpNewWiFiConfigFileEvent.
 *   - sleep: the device sleeps (NZAP_Sleep, core.c) until the power button is pressed or a WiFi
 *     scan finds a preferred network (device.c).
 */
#define _GNU_SOURCE
#include "zobj.h"

#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <unistd.h>

/* device.c, media.c */
ZObj *NZCardMediaImpl_Instance(void);
void zmedia_card(int present);

#define SCAN_EVENT "ZAP.CardMediaImpl.ZCardMediaImpl+ScanEvent"

/* ------------------------------------------------------------------------------------------ */
/* card media                                                                                   */

static void post_scan(ZObj *card, int present, int complete)
{
	ZObj *e = zevent_new(SCAN_EVENT);
	zset_obj(e, "card", card);
	zset_str(e, "cardID", zget_str(card, "cardID"));
	zset_i32(e, "cardPresent", present);
	zset_i32(e, "complete", complete);
	zqueue_post(e);
}

/* the managed side forwarded the kernel's mount (1) or removal (0) of a card's file system
 * (ValrolioStorageCard_KernelCardDetect, device.c): a watched card is scanned */
void zcardmedia_detect(ZObj *card, int mounted)
{
	ZObj *impl = NZCardMediaImpl_Instance();
	ZObj *watched = impl ? zget_obj(impl, "card") : NULL;
	if (watched && watched == card) {
		post_scan(card, mounted, 0);
		zmedia_card(mounted);
		post_scan(card, mounted, 1);
	}
	zderef(watched);
	zderef(impl);
}

/* ------------------------------------------------------------------------------------------ */
/* upgrades                                                                                     */

/* ZUpgradeEvent's component bits and states (012_ZAP/src/ZAP/Upgrade/ZUpgradeManager.cs) */
static const struct { const char *name; int bit; } up_kinds[] = {
	{ "OS", 1 << 0 }, { "RootFS", 1 << 1 }, { "ZAP", 1 << 2 }, { "BBFW", 1 << 3 },
	{ "DockFW", 1 << 4 }, { "Asset", 1 << 5 }, { "Blob", 1 << 6 }, { "OTABBFW", 1 << 11 },
};
static const struct { const char *name; int state; } up_steps[] = {
	{ "Downloading", 3 }, { "Extracting", 4 }, { "Transferring", 8 }, { "Verifying", 7 },
};
#define UP_SUCCESSFUL 1
#define UP_STEP_MS 1000

static pthread_mutex_t up_lock = PTHREAD_MUTEX_INITIALIZER;
static ZObj *g_last_upgrade;

static void post_upgrade(const char *name, int state, int type, int progress)
{
	ZObj *e = zevent_new("ZAP.Upgrade.ZUpgradeEvent");
	zset_i32(e, "state", state);
	zset_i32(e, "swInstalled", type);
	zset_i32(e, "progress", progress);
	zset_i32(e, "forced", 1);
	pthread_mutex_lock(&up_lock);
	zderef(g_last_upgrade);
	g_last_upgrade = zref(e);
	pthread_mutex_unlock(&up_lock);
	zlog("upgrade: %s %d%%", name, progress);
	zqueue_post(e);
}

static void *upgrade_main(void *arg)
{
	int type = (int)(intptr_t)arg;
	for (size_t i = 0; i < sizeof up_steps / sizeof up_steps[0]; i++) {
		for (int progress = 0; progress <= 100; progress += 50) {
			post_upgrade(up_steps[i].name, up_steps[i].state, type, progress);
			usleep(UP_STEP_MS * 1000);
		}
	}
	post_upgrade("Successful", UP_SUCCESSFUL, type, 100);
	return NULL;
}

/* "upgrade ZAP", "upgrade Blob+OS+ZAP": runs the upgrade on a thread of its own */
void zupgrade_start(char *kinds)
{
	int type = 0;
	for (char *k = kinds ? strtok(kinds, "+") : NULL; k; k = strtok(NULL, "+")) {
		size_t i;
		for (i = 0; i < sizeof up_kinds / sizeof up_kinds[0]; i++)
			if (!strcasecmp(k, up_kinds[i].name))
				break;
		if (i == sizeof up_kinds / sizeof up_kinds[0]) {
			zlog("input: upgrade: unknown component '%s'", k);
			return;
		}
		type |= up_kinds[i].bit;
	}
	if (!type) {
		zlog("input: upgrade needs a component such as ZAP or Blob+OS+ZAP");
		return;
	}
	pthread_t t;
	if (pthread_create(&t, NULL, upgrade_main, (void *)(intptr_t)type) == 0)
		pthread_detach(t);
}

/* the last upgrade event posted (+1), NULL before any */
void *NZUpgradeEvent_Last(void)
{
	pthread_mutex_lock(&up_lock);
	ZObj *e = zref(g_last_upgrade);
	pthread_mutex_unlock(&up_lock);
	return e;
}

/* ------------------------------------------------------------------------------------------ */
/* MTP                                                                                          */

/* ZMtpConnectionEvent.ConnectionState: Started 1 ... LoadingPlaylists 5, DoneConnecting 100 */
#define MTP_STARTED 1
#define MTP_LOADING_PLAYLISTS 5
#define MTP_DONE 100
#define MTP_STEP_MS 600

static pthread_mutex_t mtp_lock = PTHREAD_MUTEX_INITIALIZER;
static int g_cable;                     /* the USB cable connected */
static unsigned g_cable_gen;            /* counts connects and disconnects */

static void post_mtp_state(int state)
{
	ZObj *e = zevent_new("ZAP.MediaTransfer.ZMtpConnectionEvent");
	zset_i64(e, "state", state);
	zlog("mtp: connection state %d", state);
	zqueue_post(e);
}

/* the session of one connect: its states while the cable stays in, then DoneConnecting */
static void *mtp_session(void *arg)
{
	unsigned gen = (unsigned)(uintptr_t)arg;
	for (int state = MTP_STARTED; state <= MTP_LOADING_PLAYLISTS; state++) {
		pthread_mutex_lock(&mtp_lock);
		int live = g_cable && g_cable_gen == gen;
		pthread_mutex_unlock(&mtp_lock);
		if (!live)
			break;
		post_mtp_state(state);
		usleep(MTP_STEP_MS * 1000);
	}
	post_mtp_state(MTP_DONE);
	return NULL;
}

/* the USB cable connected (1) or pulled (0), after its ZUSBEvent (device.c) */
void zmtp_cable(int on)
{
	pthread_mutex_lock(&mtp_lock);
	int was = g_cable;
	g_cable = on;
	unsigned gen = ++g_cable_gen;
	pthread_mutex_unlock(&mtp_lock);
	pthread_t t;
	if (on && !was && pthread_create(&t, NULL, mtp_session, (void *)(uintptr_t)gen) == 0)
		pthread_detach(t);
}

static void post_transfer(ZObj *uri, int64_t pos, int64_t size, int complete)
{
	ZObj *e = zevent_new("ZAP.MediaTransfer.ZMtpTransferEvent");
	zset_str(e, "uri", uri);
	zset_i64(e, "pos", pos);
	zset_i64(e, "size", size);
	zset_i32(e, "complete", complete);
	zqueue_post(e);
}

/* "usb wifi <file>": the PC copies a WiFi configuration file into zsm/data of the device */
void zmtp_wifi_file(const char *file)
{
	pthread_mutex_lock(&mtp_lock);
	int cable = g_cable;
	pthread_mutex_unlock(&mtp_lock);
	if (!cable || !file) {
		zlog("input: usb wifi needs a file and the cable connected (usb on)");
		return;
	}
	FILE *in = fopen(file, "rb");
	if (!in) {
		zlog("input: usb wifi: cannot read %s", file);
		return;
	}
	const char *base = strrchr(file, '/') ? strrchr(file, '/') + 1 : file;
	char path[PATH_MAX], uri[PATH_MAX];
	snprintf(path, sizeof path, "%s/zsm/data", zroot());
	mkdir(path, 0755);
	snprintf(path, sizeof path, "%s/zsm/data/%s", zroot(), base);
	snprintf(uri, sizeof uri, "zsm:/data/%s", base);
	FILE *out = fopen(path, "wb");
	if (!out) {
		fclose(in);
		zlog("mtp: cannot write %s", path);
		return;
	}
	char buf[4096];
	size_t n;
	int64_t size = 0;
	post_transfer(zstr(uri), 0, 0, 0);
	while ((n = fread(buf, 1, sizeof buf, in)) > 0)
		size += (int64_t)fwrite(buf, 1, n, out);
	fclose(in);
	fclose(out);
	post_transfer(zstr(uri), size, size, 1);
	zlog("mtp: copied %s (%lld bytes)", uri, (long long)size);
	ZObj *e = zevent_new("ZAP.MediaTransfer.ZMtpNewWiFiConfigFileEvent");
	zset_str(e, "uri", zstr(uri));
	zqueue_post(e);
}

/* ------------------------------------------------------------------------------------------ */
/* sleep                                                                                        */

static pthread_mutex_t sleep_lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t sleep_cond = PTHREAD_COND_INITIALIZER;
static int g_asleep, g_wake_reason;

#define BUTTON_POWER 0x0f               /* ZButton.Power */
#define WAKE_REASON_POWER 4             /* WakeReason.PowerButtonWokeFromSleep */

/* blocks until a press of the power button (or WiFi, zsleep_wake) wakes the device: the reason */
int zsleep_until_power(void)
{
	pthread_mutex_lock(&sleep_lock);
	g_asleep = 1;
	while (g_asleep)
		pthread_cond_wait(&sleep_cond, &sleep_lock);
	int reason = g_wake_reason;
	pthread_mutex_unlock(&sleep_lock);
	return reason;
}

int zsleeping(void)
{
	pthread_mutex_lock(&sleep_lock);
	int asleep = g_asleep;
	pthread_mutex_unlock(&sleep_lock);
	return asleep;
}

/* wakes the sleeping device for a reason (a WakeReason) */
void zsleep_wake(int reason)
{
	pthread_mutex_lock(&sleep_lock);
	if (g_asleep) {
		g_asleep = 0;
		g_wake_reason = reason;
		pthread_cond_broadcast(&sleep_cond);
	}
	pthread_mutex_unlock(&sleep_lock);
}

/* a button's press or release, or a wheel turn (button -1; events.c): 1 if the sleeping device
 * takes it, a press of the power button waking it; the others are not seen */
int zsleep_input(int button, int pressed)
{
	int taken = zsleeping();
	if (taken && pressed && button == BUTTON_POWER)
		zsleep_wake(WAKE_REASON_POWER);
	return taken;
}
