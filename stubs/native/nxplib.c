/* Stand-in for nxplib.dll, the native RTMP download engine that RtmpDownloadWrapper (001) loads. It keeps a
 * table of downloads, answers the getters from it, moves states on pause, resume and stop, and calls the
 * callbacks it was handed; it downloads nothing. Each call prints one line to standard error.
 * Built as nxplib.dll (an ELF shared object) into the program's folder. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum { SUCCESS = 0, INVALID_PARAMETER = 2, BUFFER_TOO_SMALL = 5, ITEM_NOT_FOUND = 90, ENGINE_NOT_STARTED = 100 };
enum { STATE_IN_PROCESS = 30, STATE_COMPLETED = 40, STATE_PAUSED = 50, STATE_RESUMED = 60, STATE_STOPPED = 70 };
enum { MAX_DOWNLOADS = 256 };

typedef uint16_t tchar; /* _TCHAR as the wrapper marshals it: UTF-16 */

typedef struct {
    void (*started)(uint64_t id);
    void (*complete)(uint64_t id);
    void (*paused)(uint64_t id);
    void (*resumed)(uint64_t id);
    void (*stopped)(uint64_t id);
    void (*progress)(uint64_t id, int64_t downloadedBytes, float progress, float elapsedTime, float speed);
    void (*failed)(uint64_t id, int32_t error1, int32_t error2);
    void (*optionsChanged)(uint64_t id, int32_t param);
} DOWNLOAD_EVENT_CALLBACK;

typedef struct {
    int32_t (*sendRtmpPacket)(int8_t *response, uint64_t id, int32_t socket, int32_t packetType,
                              int32_t requestSize, void *request, int32_t responseBufferSize);
} SENDRTMPCOMMAND_CALLBACK;

typedef struct {
    uint64_t id;
    tchar *key, *url, *title, *output;
    int32_t format, state;
} download_t;

static download_t downloads[MAX_DOWNLOADS];
static int download_count;
static uint64_t next_id = 1;
static int started;
static DOWNLOAD_EVENT_CALLBACK events;
static SENDRTMPCOMMAND_CALLBACK packets;

static size_t tlen(const tchar *s) { size_t n = 0; while (s && s[n]) n++; return n; }

static tchar *tdup(const tchar *s)
{
    size_t n = tlen(s);
    tchar *copy = malloc((n + 1) * sizeof(tchar));
    if (n) memcpy(copy, s, n * sizeof(tchar));
    copy[n] = 0;
    return copy;
}

/* Text for the log line: UTF-16 to UTF-8, cut at 200 bytes. */
static const char *u8(const tchar *s, char *out)
{
    size_t n = 0;
    for (; s && *s && n < 200; s++) {
        uint32_t c = *s;
        if (c < 0x80) out[n++] = (char)c;
        else if (c < 0x800) { out[n++] = 0xC0 | (c >> 6); out[n++] = 0x80 | (c & 0x3F); }
        else { out[n++] = 0xE0 | (c >> 12); out[n++] = 0x80 | ((c >> 6) & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
    }
    out[n] = 0;
    return out;
}

static download_t *find(uint64_t id)
{
    for (int i = 0; i < download_count; i++)
        if (downloads[i].id == id) return &downloads[i];
    return NULL;
}

static int set_state(uint64_t id, int32_t state, void (*callback)(uint64_t), const char *name)
{
    fprintf(stderr, "nxplib: %s(%llu)\n", name, (unsigned long long)id);
    download_t *d = find(id);
    if (!d) return ITEM_NOT_FOUND;
    d->state = state;
    if (callback) callback(id);
    return SUCCESS;
}

static int get_text(uint64_t id, tchar *buffer, int32_t *bufferSize, int which, const char *name)
{
    fprintf(stderr, "nxplib: %s(%llu, %d)\n", name, (unsigned long long)id, *bufferSize);
    download_t *d = find(id);
    if (!d) return ITEM_NOT_FOUND;
    const tchar *text = which == 0 ? d->url : which == 1 ? d->title : d->output;
    int32_t needed = (int32_t)tlen(text) + 1;
    if (needed > *bufferSize) {
        *bufferSize = needed;
        return BUFFER_TOO_SMALL;
    }
    memcpy(buffer, text, needed * sizeof(tchar));
    return SUCCESS;
}

int hrtmp_start(void) { fprintf(stderr, "nxplib: hrtmp_start()\n"); started = 1; return SUCCESS; }

int hrtmp_stopDownloadAll(void)
{
    fprintf(stderr, "nxplib: hrtmp_stopDownloadAll()\n");
    for (int i = 0; i < download_count; i++)
        set_state(downloads[i].id, STATE_STOPPED, events.stopped, "stopped");
    return SUCCESS;
}

int hrtmp_stop(void)
{
    fprintf(stderr, "nxplib: hrtmp_stop()\n");
    hrtmp_stopDownloadAll();
    started = 0;
    memset(&events, 0, sizeof events);
    memset(&packets, 0, sizeof packets);
    return SUCCESS;
}

int hrtmp_startDownload(uint64_t *downloadId, const tchar *key, const tchar *url, const tchar *title,
                        const tchar *output, int32_t videoFormat)
{
    char k[208], u[208], t[208], o[208];
    fprintf(stderr, "nxplib: hrtmp_startDownload(key=%s, url=%s, title=%s, output=%s, format=%d)\n",
            u8(key, k), u8(url, u), u8(title, t), u8(output, o), videoFormat);
    if (!started) return ENGINE_NOT_STARTED;
    if (download_count == MAX_DOWNLOADS) return INVALID_PARAMETER;
    download_t *d = &downloads[download_count++];
    d->id = *downloadId = next_id++;
    d->key = tdup(key); d->url = tdup(url); d->title = tdup(title); d->output = tdup(output);
    d->format = videoFormat;
    d->state = STATE_IN_PROCESS;
    if (events.started) events.started(d->id);
    if (packets.sendRtmpPacket) {
        int8_t response[256] = {0}, request[1] = {0};
        int32_t answer = packets.sendRtmpPacket(response, d->id, -1, 0, 0, request, sizeof response);
        fprintf(stderr, "nxplib: send-packet callback of %llu answered %d%s, response \"%.*s\"\n",
                (unsigned long long)d->id, answer, answer == -1 ? " (default action)" : "",
                (int)sizeof response, (const char *)response);
    }
    return SUCCESS;
}

int hrtmp_pauseDownload(uint64_t id) { return set_state(id, STATE_PAUSED, events.paused, "hrtmp_pauseDownload"); }
int hrtmp_resumeDownload(uint64_t id) { return set_state(id, STATE_RESUMED, events.resumed, "hrtmp_resumeDownload"); }
int hrtmp_stopDownload(uint64_t id) { return set_state(id, STATE_STOPPED, events.stopped, "hrtmp_stopDownload"); }

int hrtmp_existsDownload(uint64_t id, int32_t *exists)
{
    fprintf(stderr, "nxplib: hrtmp_existsDownload(%llu)\n", (unsigned long long)id);
    *exists = find(id) != NULL;
    return SUCCESS;
}

int hrtmp_downloadCount(int32_t *count)
{
    fprintf(stderr, "nxplib: hrtmp_downloadCount()\n");
    *count = download_count;
    return SUCCESS;
}

int hrtmp_downloadIdAt(int32_t index, uint64_t *id)
{
    fprintf(stderr, "nxplib: hrtmp_downloadIdAt(%d)\n", index);
    if (index < 0 || index >= download_count) return INVALID_PARAMETER;
    *id = downloads[index].id;
    return SUCCESS;
}

int hrtmp_getDownloadUrl(uint64_t id, tchar *buffer, int32_t *size) { return get_text(id, buffer, size, 0, "hrtmp_getDownloadUrl"); }
int hrtmp_getDownloadTitle(uint64_t id, tchar *buffer, int32_t *size) { return get_text(id, buffer, size, 1, "hrtmp_getDownloadTitle"); }
int hrtmp_getDownloadOutput(uint64_t id, tchar *buffer, int32_t *size) { return get_text(id, buffer, size, 2, "hrtmp_getDownloadOutput"); }

int hrtmp_getDownloadState(uint64_t id, int32_t *state)
{
    fprintf(stderr, "nxplib: hrtmp_getDownloadState(%llu)\n", (unsigned long long)id);
    download_t *d = find(id);
    if (!d) return ITEM_NOT_FOUND;
    *state = d->state;
    return SUCCESS;
}

int hrtmp_isDownloadComplete(uint64_t id, int32_t *complete)
{
    fprintf(stderr, "nxplib: hrtmp_isDownloadComplete(%llu)\n", (unsigned long long)id);
    download_t *d = find(id);
    if (!d) return ITEM_NOT_FOUND;
    *complete = d->state == STATE_COMPLETED;
    return SUCCESS;
}

/* Nothing is downloaded, so duration, progress, elapsed time and speed stay 0. */
static int get_zero(uint64_t id, const char *name)
{
    fprintf(stderr, "nxplib: %s(%llu)\n", name, (unsigned long long)id);
    return find(id) ? SUCCESS : ITEM_NOT_FOUND;
}

int hrtmp_getDownloadDuration(uint64_t id, double *duration) { *duration = 0; return get_zero(id, "hrtmp_getDownloadDuration"); }
int hrtmp_getDownloadProgress(uint64_t id, float *progress) { *progress = 0; return get_zero(id, "hrtmp_getDownloadProgress"); }
int hrtmp_getDownloadElapsedTime(uint64_t id, float *time) { *time = 0; return get_zero(id, "hrtmp_getDownloadElapsedTime"); }
int hrtmp_getDownloadSpeed(uint64_t id, float *speed) { *speed = 0; return get_zero(id, "hrtmp_getDownloadSpeed"); }

int hrtmp_setDownloadCallbackFunctions(DOWNLOAD_EVENT_CALLBACK callback)
{
    fprintf(stderr, "nxplib: hrtmp_setDownloadCallbackFunctions()\n");
    events = callback;
    return SUCCESS;
}

int hrtmp_setSendRtmpPacketCallbackFunctions(SENDRTMPCOMMAND_CALLBACK callback)
{
    fprintf(stderr, "nxplib: hrtmp_setSendRtmpPacketCallbackFunctions()\n");
    packets = callback;
    return SUCCESS;
}

int hrtmp_sendCmd(const tchar *cmd)
{
    char c[208];
    fprintf(stderr, "nxplib: hrtmp_sendCmd(%s)\n", u8(cmd, c));
    return started ? SUCCESS : ENGINE_NOT_STARTED;
}

int hrtmp_sendCmd2Item(uint64_t id, const tchar *cmd)
{
    char c[208];
    fprintf(stderr, "nxplib: hrtmp_sendCmd2Item(%llu, %s)\n", (unsigned long long)id, u8(cmd, c));
    return find(id) ? SUCCESS : ITEM_NOT_FOUND;
}

int hrtmp_is3rdPluginInstalled(int32_t *installed)
{
    fprintf(stderr, "nxplib: hrtmp_is3rdPluginInstalled()\n");
    *installed = 0;
    return SUCCESS;
}
