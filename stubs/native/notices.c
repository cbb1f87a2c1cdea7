/*
 * Stand-in for the device firmware (lib__Internal.so), not the real firmware.
 * Area: what the system notices hear from the firmware:
 *   - the card media service: a mount or removal of the card it watches (NZCardMediaImpl_WatchCard,
 *     device.c) is scanned: a ZCardMediaImpl+ScanEvent (complete 0), the card's media into or out
 *     of the library (media.c), then the ScanEvent with complete 1.
 */
#define _GNU_SOURCE
#include "zobj.h"

#include <stdlib.h>
#include <string.h>

/* device.c, media.c */
ZObj *NZCardMediaImpl_Instance(void);
void zmedia_card(int present);

#define SCAN_EVENT "ZAP.CardMediaImpl.ZCardMediaImpl+ScanEvent"

/* a field's object (+1), NULL if there is none */
static ZObj *field_obj(ZObj *o, const char *name)
{
	ZObj *v = NULL;
	pthread_mutex_lock(&o->lock);
	ZField *f = zget(o, zstr(name));
	if (f && f->type == ZF_OBJ)
		v = zref(f->v.o);
	pthread_mutex_unlock(&o->lock);
	return v;
}

/* a string field (an atom), NULL if there is none */
static ZObj *field_str(ZObj *o, const char *name)
{
	ZObj *v = NULL;
	pthread_mutex_lock(&o->lock);
	ZField *f = zget(o, zstr(name));
	if (f && f->type == ZF_STR)
		v = f->v.s;
	pthread_mutex_unlock(&o->lock);
	return v;
}

/* ------------------------------------------------------------------------------------------ */
/* card media                                                                                   */

static void post_scan(ZObj *card, int present, int complete)
{
	ZObj *e = zevent_new(SCAN_EVENT);
	zset_obj(e, "card", card);
	zset_str(e, "cardID", field_str(card, "cardID"));
	zset_i32(e, "cardPresent", present);
	zset_i32(e, "complete", complete);
	zqueue_post(e);
}

/* the managed side forwarded the kernel's mount (1) or removal (0) of a card's file system
 * (ValrolioStorageCard_KernelCardDetect, device.c): a watched card is scanned */
void zcardmedia_detect(ZObj *card, int mounted)
{
	ZObj *impl = NZCardMediaImpl_Instance();
	ZObj *watched = impl ? field_obj(impl, "card") : NULL;
	if (watched && watched == card) {
		post_scan(card, mounted, 0);
		zmedia_card(mounted);
		post_scan(card, mounted, 1);
	}
	zderef(watched);
	zderef(impl);
}
