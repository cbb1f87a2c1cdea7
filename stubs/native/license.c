/*
 * Stand-in for the device firmware (lib__Internal.so), not the real firmware.
 * Area: the licence manager's requests to the licence service (NZLicenseManager_RefreshRootLicense,
 * _ReportUsage, _GetTrackLicenseAsync, _FetchSecureClock). The stand-in has no DRM and the
 * licence service can't be had, so every request is refused: each goes to
 * svc://<realm>/License/<Root|Usage|Track|SecureClock> (the service replacement answers 403, so
 * the refusal shows in its log), and whatever the answer, the stand-in posts its result as a
 * failure: ZRootLicenseFetchEvent, ZUsageReportDoneEvent or ZLicenseFetchEvent with result
 * DRM_FAILURE (-10). The secure clock stays unset (NZLicenseManager_IsSecureClockSet 0) and the
 * licence store empty.
 */
#define _GNU_SOURCE
#include "zobj.h"

#include <stdio.h>
#include <stdlib.h>
#include <string.h>

/* http.c (declared by the managed code with these signatures) */
ZObj *NZServiceRequest_Create(ZObj *method, ZObj *uri);
int NZHTTPRequest_SendSync(ZObj *o, ZObj **out);
void NZHTTPResponse_Close(ZObj *o);

#define DRM_FAILURE (-10)

typedef struct Refusal { char *uri; ZObj *event; } Refusal;

/* asks the licence service, then posts the refusal */
static void *refuse_main(void *arg)
{
	Refusal *r = arg;
	ZObj *req = NZServiceRequest_Create(zstr("GET"), zstr(r->uri)), *resp = NULL;
	NZHTTPRequest_SendSync(req, &resp);
	if (resp)
		NZHTTPResponse_Close(resp);
	zderef(resp);
	zderef(req);
	zlog("licence: %s refused", r->uri);
	if (r->event) {
		zset_i32(r->event, "result", DRM_FAILURE);
		zqueue_post(r->event);
	}
	free(r->uri);
	free(r);
	return NULL;
}

/* the request goes out on its own thread, as the firmware's do; event (+1 taken over) may be NULL */
static void refuse(ZObj *realm, const char *what, const char *query, ZObj *event)
{
	Refusal *r = calloc(1, sizeof *r);
	if (!r || asprintf(&r->uri, "svc://%s/License/%s%s", realm ? zstr_c(realm) : "Yahoo", what,
			query) < 0) {
		free(r);
		zderef(event);
		return;
	}
	r->event = event;
	pthread_t th;
	pthread_attr_t a;
	pthread_attr_init(&a);
	pthread_attr_setdetachstate(&a, PTHREAD_CREATE_DETACHED);
	if (pthread_create(&th, &a, refuse_main, r))
		refuse_main(r);
	pthread_attr_destroy(&a);
}

void NZLicenseManager_RefreshRootLicense(ZObj *provider)
{
	ZObj *ev = zevent_new("ZAP.LicenseManager.ZRootLicenseFetchEvent");
	zset_obj(ev, "provider", provider);
	refuse(provider, "Root", "", ev);
}

void NZLicenseManager_ReportUsage(ZObj *provider)
{
	ZObj *ev = zevent_new("ZAP.LicenseManager.ZUsageReportDoneEvent");
	zset_obj(ev, "provider", provider);
	refuse(provider, "Usage", "", ev);
}

void NZLicenseManager_GetTrackLicenseAsync(ZObj *trackID, ZObj *provider)
{
	ZObj *ev = zevent_new("ZAP.LicenseManager.ZLicenseFetchEvent");
	zset_obj(ev, "trackID", trackID);
	zset_obj(ev, "provider", provider);
	zset_i32(ev, "usage", 0);
	char query[200];
	snprintf(query, sizeof query, "?trackId=%s", trackID ? zstr_c(trackID) : "");
	refuse(provider, "Track", query, ev);
}

void NZLicenseManager_FetchSecureClock(void)
{
	refuse(NULL, "SecureClock", "", NULL);
}
