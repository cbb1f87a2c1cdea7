/*
 * Stand-in for the device firmware (lib__Internal.so), not the real firmware.
 * Area: the media player (NZMediaPlayer_*). Nothing is heard: playing advances the position in
 * real time from the item's duration; the player posts ZMediaPlayerStateInternalEvent with the
 * fields of ZMediaPlayerState that changed (mode, the item's iterator and metadata, position,
 * duration, at start / at end); at the end of an item it moves its nested-list iterator to the
 * next item (auto advance) or, after the last one, stops at the end. A live item (radio.c) has no
 * duration: it plays on, from the live point of its tune list.
 */
#define _GNU_SOURCE
#include "zobj.h"

#include <stdlib.h>
#include <string.h>
#include <unistd.h>

/* medialist.c (declared by the managed code with these signatures) */
void *NZNestedListIter_Clone(void *iter, int32_t layer);
void *NZNestedListIter_Current(void *iter);
int32_t NZNestedListIter_Seek(void *iter, int32_t offset, int32_t origin);
int32_t NZNestedListIter_ShuffleMode(void *iter);
int32_t NZNestedListIter_Shuffle(void *iter, int32_t mode);

/* ZMediaPlayer.PlayMode, ZMediaPlayerState.ChangedFlags, SeekOrigin */
enum { PLAY, PAUSE, FASTFORWARD, REVERSE, STOP, NOP };
enum { F_MODE = 1, F_ITER = 1 << 2, F_META = 1 << 3, F_POS = 1 << 4, F_DUR = 1 << 5, F_START = 1 << 9,
	F_END = 1 << 10, F_AUDIO = 1 << 13 };
enum { ORIGIN_BEGIN, ORIGIN_CURRENT, ORIGIN_END };
#define TICK_MS 250
#define POSITION_EVERY_MS 1000

static pthread_mutex_t p_lock = PTHREAD_MUTEX_INITIALIZER;
static ZObj *g_player;
static int p_mode = STOP, p_counter, p_autoadvance = 1, p_at_end;
static ZObj *p_iter;                    /* the player's own iterator (+1), NULL when idle */
static int64_t p_pos, p_since;          /* position at p_since (ms, znow_ms) while playing */
static int32_t p_dur;

static int64_t position_locked(void)
{
	int64_t pos = p_pos;
	if (p_mode == PLAY)
		pos += znow_ms() - p_since;
	return pos < 0 ? 0 : pos;
}

static int32_t duration_of_current_locked(void)
{
	int32_t d = 0;
	ZObj *o = p_iter ? NZNestedListIter_Current(p_iter) : NULL;
	zget_i32(o, "duration", &d);
	zderef(o);
	return d;
}

/* a live tune list (radio.c) is played from its live point: an iterator not on an item plays the
 * last item when it is live (its field "live"), another list from its first; caller holds p_lock */
static void live_point_locked(void)
{
	int32_t live = 0;
	ZObj *o = NZNestedListIter_Current(p_iter);
	if (!o && NZNestedListIter_Seek(p_iter, -1, ORIGIN_END)) {
		ZObj *last = NZNestedListIter_Current(p_iter);
		if (!zget_i32(last, "live", &live) || !live)
			NZNestedListIter_Seek(p_iter, 0, ORIGIN_BEGIN);
		zderef(last);
	}
	zderef(o);
}

/* the player's one video surface, a ZVideo kept for the program's life (the screen dump shows it
 * as the resource of the view that holds it) */
static ZObj *video_out_locked(void)
{
	static ZObj *video;
	if (!video)
		video = zobj_new(ZK_OTHER, "ZAP.Graphics.ZVideo", NULL, NULL);
	return video;
}

/* posts the state with the fields that changed; caller holds p_lock */
static void post_state_locked(int changed)
{
	ZObj *ev = zevent_new("ZAP.MediaPlayer.ZMediaPlayerStateInternalEvent");
	ZObj *st = zobj_new(ZK_OTHER, "ZAP.MediaPlayer.ZMediaPlayerState", NULL, NULL);
	int64_t pos = position_locked();
	zset_i32(st, "whatChanged", changed);
	zset_i32(st, "counter", p_counter);
	zset_i32(st, "playmode", p_mode);
	zset_i32(st, "scalingRatio", 256);
	zset_i32(st, "playbackError", 0);
	zset_i32(st, "mediaPos", (int32_t)(pos > p_dur && p_dur > 0 ? p_dur : pos));
	zset_i32(st, "mediaDur", p_dur);
	zset_i32(st, "expectedMediaDur", p_dur);
	zset_i32(st, "buffering", 100);
	zset_i32(st, "live", 0);
	zset_i32(st, "atStart", pos == 0);
	zset_i32(st, "atEnd", p_at_end);
	zset_str(st, "audioMimeType", zstr("audio/mpeg"));
	zset_obj(st, "videoOut", video_out_locked());
	if (changed & F_ITER) {
		/* a copy, so the managed state does not move with the player */
		ZObj *copy = p_iter ? NZNestedListIter_Clone(p_iter, 0) : NULL;
		zset_obj(st, "mediaIter", copy);
		zderef(copy);
	}
	zset_obj(ev, "state", st);
	zderef(st);
	zqueue_post(ev);
}

/* the item ended: the next one plays from its start, or the player stops at the end */
static void advance_locked(void)
{
	if (p_autoadvance && p_iter && NZNestedListIter_Seek(p_iter, 1, ORIGIN_CURRENT)) {
		p_dur = duration_of_current_locked();
		p_pos = 0;
		p_since = znow_ms();
		zlog("player: next item, %d ms", p_dur);
		post_state_locked(F_ITER | F_META | F_POS | F_DUR | F_START);
		return;
	}
	p_pos = p_dur;
	if (p_autoadvance) {
		p_mode = STOP;
		p_at_end = 1;
		zlog("player: end of the list");
	} else {
		p_mode = PAUSE;
	}
	post_state_locked(F_MODE | F_POS | F_END);
}

static void *ticker(void *arg)
{
	int64_t last_post = 0;
	(void)arg;
	for (;;) {
		usleep(TICK_MS * 1000);
		pthread_mutex_lock(&p_lock);
		if (p_mode == PLAY && p_iter) {
			int64_t now = znow_ms();
			if (p_dur > 0 && position_locked() >= p_dur) {
				advance_locked();
				last_post = now;
			} else if (now - last_post >= POSITION_EVERY_MS) {
				post_state_locked(F_POS);
				last_post = now;
			}
		}
		pthread_mutex_unlock(&p_lock);
	}
	return NULL;
}

void *NZMediaPlayer_New(void *name)
{
	pthread_t t;
	pthread_mutex_lock(&p_lock);
	if (!g_player) {
		g_player = zobj_new(ZK_OTHER, NULL, NULL, NULL);
		zset_str(g_player, "name", name);
		if (pthread_create(&t, NULL, ticker, NULL) == 0)
			pthread_detach(t);
	}
	ZObj *p = zref(g_player);
	pthread_mutex_unlock(&p_lock);
	return p;
}

int32_t NZMediaPlayer_Reset(void *player)
{
	(void)player;
	pthread_mutex_lock(&p_lock);
	zderef(p_iter);
	p_iter = NULL;
	p_mode = STOP;
	p_pos = p_dur = 0;
	p_at_end = 0;
	int32_t c = ++p_counter;
	post_state_locked(F_MODE | F_ITER | F_POS | F_DUR);
	pthread_mutex_unlock(&p_lock);
	return c;
}

/* mode (NOP keeps it), a new iterator to play from (NULL keeps the current item), an offset from
 * the start, the current position or the end of the item; returns the new state counter */
int32_t NZMediaPlayer_PlayConfig(void *player, uint32_t mode, int32_t ratio, void *iter,
	int32_t offset, uint8_t whence, int32_t offset_type)
{
	int changed = 0;
	(void)player;
	(void)ratio;
	(void)offset_type;
	pthread_mutex_lock(&p_lock);
	int64_t pos = position_locked();
	if (iter) {
		zderef(p_iter);
		p_iter = NZNestedListIter_Clone(iter, 0);
		live_point_locked();
		p_dur = duration_of_current_locked();
		pos = 0;
		p_at_end = 0;
		changed |= F_ITER | F_META | F_DUR | F_START;
	}
	if (!p_iter) {
		pthread_mutex_unlock(&p_lock);
		return -1001;                   /* nothing to play */
	}
	if (whence == ORIGIN_BEGIN)
		pos = offset;
	else if (whence == ORIGIN_CURRENT)
		pos += offset;
	else
		pos = p_dur - offset;
	if (pos < 0)
		pos = 0;
	if (mode != NOP && (int)mode != p_mode) {
		p_mode = mode == FASTFORWARD || mode == REVERSE ? PLAY : (int)mode;
		changed |= F_MODE;
		zlog("player: %s", p_mode == PLAY ? "playing" : p_mode == PAUSE ? "paused" : "stopped");
	}
	if (p_mode == STOP)
		pos = 0;
	p_pos = pos;
	p_since = znow_ms();
	int32_t c = ++p_counter;
	post_state_locked(changed | F_POS | F_AUDIO);
	pthread_mutex_unlock(&p_lock);
	return c;
}

void NZMediaPlayer_SetAutoAdvanceConfig(void *player, int32_t config)
{
	(void)player;
	pthread_mutex_lock(&p_lock);
	p_autoadvance = config != 0;
	pthread_mutex_unlock(&p_lock);
}

int32_t NZMediaPlayer_ShuffleMode(void *player)
{
	(void)player;
	pthread_mutex_lock(&p_lock);
	int32_t m = p_iter ? NZNestedListIter_ShuffleMode(p_iter) : 0;
	pthread_mutex_unlock(&p_lock);
	return m;
}

int32_t NZMediaPlayer_Shuffle(void *player, int32_t mode)
{
	(void)player;
	pthread_mutex_lock(&p_lock);
	if (!p_iter) {
		pthread_mutex_unlock(&p_lock);
		return -1002;                   /* nothing loaded */
	}
	int32_t rc = NZNestedListIter_Shuffle(p_iter, mode);
	int32_t c = rc == 0 ? ++p_counter : rc;
	if (rc == 0)
		post_state_locked(F_ITER);
	pthread_mutex_unlock(&p_lock);
	return c;
}
