/* Stand-in for the native Genesis emulator core (jEnesisDX); this is NOT the real emulator. */
/* It keeps a 64 KiB work RAM filled from the ROM image, a frame counter and a cursor that the
 * d-pad of player 1 moves one pixel a frame; it draws the cursor, saves/loads that state, reads
 * RAM for scores and keeps a rewind ring. Build:
 *   gcc -shared -fPIC -O2 -Wall -o libjEnesisDX.so jEnesisDX.c -lpthread
 * C# bool marshals as a 4-byte BOOL (int32_t), byte[] as uint8_t*, string as UTF-8 const char*. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <pthread.h>

#define API __attribute__((visibility("default")))
#define RAM_SIZE 0x10000
#define SCREEN_W 320
#define SCREEN_H 240
#define CURSOR_HALF 2 /* 5x5 square */
#define NUM_KEYS 12
enum { KEY_UP = 8, KEY_DOWN = 9, KEY_LEFT = 10, KEY_RIGHT = 11 };

static const char SAVE_MAGIC[8] = { 'J', 'D', 'X', 'S', 'T', 'U', 'B', '\0' };
#define SAVE_VERSION 1u
#define SAVE_SIZE (8 + 4 + RAM_SIZE + 4 + 4 + 4)

typedef struct {
  uint8_t ram[RAM_SIZE];
  uint32_t frame;
  int32_t cx, cy;
} State;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static State cur;
static int started;
static uint8_t keys[2][NUM_KEYS];
static int32_t sound_on, six_button;

/* Rewind ring: `count` states ending at `head - 1` (newest). `played` = frames handed back. */
static State *ring;
static int ring_cap, ring_head, ring_count, ring_played;

static void reset_state(void) {
  memset(&cur, 0, sizeof cur);
  cur.cx = SCREEN_W / 2;
  cur.cy = SCREEN_H / 2;
  memset(keys, 0, sizeof keys);
  started = 0;
}

static void clear_ring(void) { ring_head = ring_count = ring_played = 0; }

static void free_ring(void) {
  free(ring);
  ring = NULL;
  ring_cap = 0;
  clear_ring();
}

/* Index of the state `back` steps before the newest one (back = 0 is the newest). */
static int ring_index(int back) {
  return ((ring_head - 1 - back) % ring_cap + ring_cap) % ring_cap;
}

static void draw(const State *s, uint8_t *buf, int width, int height) {
  if (!buf || width <= 0 || height <= 0) return;
  for (int y = 0; y < height; y++) {
    uint8_t *p = buf + (size_t)y * width * 4;
    for (int x = 0; x < width; x++, p += 4) {
      int inside = x < SCREEN_W && y < SCREEN_H;
      int on_cursor = inside && abs(x - s->cx) <= CURSOR_HALF && abs(y - s->cy) <= CURSOR_HALF;
      if (on_cursor) { p[0] = 255; p[1] = 255; p[2] = 255; }
      else if (inside) { p[0] = 16; p[1] = 24; p[2] = 48; }
      else { p[0] = 0; p[1] = 0; p[2] = 0; }
      p[3] = 255;
    }
  }
}

static int clampi(int v, int lo, int hi) { return v < lo ? lo : v > hi ? hi : v; }

static void put_u32(uint8_t *p, uint32_t v) {
  p[0] = v & 0xFF; p[1] = (v >> 8) & 0xFF; p[2] = (v >> 16) & 0xFF; p[3] = (v >> 24) & 0xFF;
}

static uint32_t get_u32(const uint8_t *p) {
  return (uint32_t)p[0] | (uint32_t)p[1] << 8 | (uint32_t)p[2] << 16 | (uint32_t)p[3] << 24;
}

API void InitJenesis(void) {
  pthread_mutex_lock(&lock);
  reset_state();
  clear_ring();
  pthread_mutex_unlock(&lock);
}

API int32_t StartGameJenesis(const uint8_t *data, int32_t datasize) {
  if (!data || datasize <= 0) return 0;
  pthread_mutex_lock(&lock);
  reset_state();
  memcpy(cur.ram, data, datasize < RAM_SIZE ? (size_t)datasize : RAM_SIZE);
  started = 1;
  clear_ring();
  pthread_mutex_unlock(&lock);
  return 1;
}

API void UpdateJenesis(void) {
  pthread_mutex_lock(&lock);
  if (started) {
    const uint8_t *k = keys[0];
    cur.frame++;
    cur.cx = clampi(cur.cx + (k[KEY_RIGHT] != 0) - (k[KEY_LEFT] != 0), 0, SCREEN_W - 1);
    cur.cy = clampi(cur.cy + (k[KEY_DOWN] != 0) - (k[KEY_UP] != 0), 0, SCREEN_H - 1);
    /* While a rewind is being played back the ring is frozen so the handed-back order holds. */
    if (ring && ring_played == 0) {
      ring[ring_head] = cur;
      ring_head = (ring_head + 1) % ring_cap;
      if (ring_count < ring_cap) ring_count++;
    }
  }
  pthread_mutex_unlock(&lock);
}

API void GetFrameBufferJenesis(uint8_t *buffer, int32_t width, int32_t height) {
  pthread_mutex_lock(&lock);
  draw(&cur, buffer, width, height);
  pthread_mutex_unlock(&lock);
}

API void UpdateInputJenesis(const uint8_t *player1, const uint8_t *player2, int32_t numkey) {
  int n = clampi(numkey, 0, NUM_KEYS);
  pthread_mutex_lock(&lock);
  if (player1) memcpy(keys[0], player1, n);
  if (player2) memcpy(keys[1], player2, n);
  pthread_mutex_unlock(&lock);
}

API int32_t SaveGameJenesis(const char *filepath) {
  static uint8_t out[SAVE_SIZE];
  if (!filepath) return 0;
  pthread_mutex_lock(&lock);
  memcpy(out, SAVE_MAGIC, 8);
  put_u32(out + 8, SAVE_VERSION);
  memcpy(out + 12, cur.ram, RAM_SIZE);
  put_u32(out + 12 + RAM_SIZE, cur.frame);
  put_u32(out + 16 + RAM_SIZE, (uint32_t)cur.cx);
  put_u32(out + 20 + RAM_SIZE, (uint32_t)cur.cy);
  FILE *f = fopen(filepath, "wb");
  int ok = f && fwrite(out, 1, SAVE_SIZE, f) == SAVE_SIZE;
  if (f && fclose(f) != 0) ok = 0;
  pthread_mutex_unlock(&lock);
  return ok;
}

API int32_t LoadGameJenesis(const char *filepath, int32_t crc) {
  (void)crc; /* the real core checks the ROM CRC; the stand-in has none to check */
  if (!filepath) return 0;
  FILE *f = fopen(filepath, "rb");
  if (!f) return 0;
  uint8_t *in = malloc(SAVE_SIZE + 1); /* one extra byte to spot an over-long (foreign) file */
  size_t n = in ? fread(in, 1, SAVE_SIZE + 1, f) : 0;
  fclose(f);
  int32_t cx = n == SAVE_SIZE ? (int32_t)get_u32(in + 16 + RAM_SIZE) : -1;
  int32_t cy = n == SAVE_SIZE ? (int32_t)get_u32(in + 20 + RAM_SIZE) : -1;
  if (n != SAVE_SIZE || memcmp(in, SAVE_MAGIC, 8) != 0 || get_u32(in + 8) != SAVE_VERSION ||
      cx < 0 || cx >= SCREEN_W || cy < 0 || cy >= SCREEN_H) {
    free(in);
    return 0;
  }
  pthread_mutex_lock(&lock);
  memcpy(cur.ram, in + 12, RAM_SIZE);
  cur.frame = get_u32(in + 12 + RAM_SIZE);
  cur.cx = cx;
  cur.cy = cy;
  started = 1;
  pthread_mutex_unlock(&lock);
  free(in);
  return 1;
}

API void ShutDownJenesis(void) {
  pthread_mutex_lock(&lock);
  free_ring();
  reset_state();
  pthread_mutex_unlock(&lock);
}

API uint8_t GetByteAtJenesis(uint32_t address) {
  pthread_mutex_lock(&lock);
  uint8_t v = cur.ram[address & 0xFFFF];
  pthread_mutex_unlock(&lock);
  return v;
}

API int32_t GetValueAtJenesis(uint32_t address, int32_t isShort, int32_t isDecimal) {
  int len = isShort ? 2 : 4;
  uint32_t raw = 0;
  int32_t dec = 0;
  pthread_mutex_lock(&lock);
  for (int i = 0; i < len; i++) {
    uint8_t b = cur.ram[(address + i) & 0xFFFF];
    raw = raw << 8 | b;
    dec = dec * 100 + (b >> 4) * 10 + (b & 0x0F);
  }
  pthread_mutex_unlock(&lock);
  return isDecimal ? dec : (int32_t)raw;
}

API void EnableSoundJenesis(int32_t enable) { sound_on = enable != 0; }

API void EnableSixButtonControllJenesis(int32_t enable) { six_button = enable != 0; }

API void SetupGameReWindStateJenesis(int32_t second) {
  pthread_mutex_lock(&lock);
  int cap = second > 0 && second <= 3600 ? second * 60 : 0;
  if (cap != ring_cap) {
    free_ring();
    if (cap > 0 && (ring = calloc((size_t)cap, sizeof(State))) != NULL) ring_cap = cap;
  }
  clear_ring();
  pthread_mutex_unlock(&lock);
}

API int32_t GetFrameRewindBufferJenesis(uint8_t *buffer, int32_t width, int32_t height) {
  int ok = 0;
  pthread_mutex_lock(&lock);
  if (ring && ring_played < ring_count) {
    draw(&ring[ring_index(ring_played)], buffer, width, height);
    ring_played++;
    ok = 1;
  }
  pthread_mutex_unlock(&lock);
  return ok;
}

API void LoadGameReWindStateJenesis(void) {
  pthread_mutex_lock(&lock);
  if (ring && ring_played > 0) cur = ring[ring_index(ring_played - 1)];
  clear_ring();
  pthread_mutex_unlock(&lock);
}
