/* Stand-in for dlhpr.dll, the native download-helper engine behind AlnoZa.Utils.dlhpr and dlmgr. It works on
 * local media only (a file path or a file:// URL) and uses no network: a job reports what it reads from the file
 * (its name as the title, its size, one stream whose format follows the extension), and a download copies the
 * file to the output on a worker thread, measuring the bytes written, so that pause, resume and remove act on a
 * running copy. Other addresses get the engine's 'not supported' answer. Built as libdlhpr.so beside the program. */
#include <errno.h>
#include <limits.h>
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <sys/stat.h>
#include <time.h>
#include <unistd.h>

enum { E_NO_JOB = -1, E_BUFFER = 122, E_NOT_AVAILABLE = 1002, E_NOT_SUPPORTED = 1005 };
enum { URL_MEDIA = 0, URL_NOT_SUPPORTED = -1, URL_NO_FILE = -2 };                    /* dlhpr_extern.UrlType */
enum { FMT_UNKNOWN, FMT_FLV, FMT_MP4, FMT_WEBM, FMT_3GP, FMT_AUDIO, FMT_VIDEO_ONLY, FMT_JPEG }; /* WebMediaFormatType */

typedef struct job {
    uint32_t id;
    char *src, *dst;          /* dst is NULL for a job taken by addJob_raw */
    int64_t done;
    int error, paused, complete, removed, running, created;
    struct job *next;
} job_t;

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t wake = PTHREAD_COND_INITIALIZER;
static job_t *jobs;
static uint32_t next_id = 1;
static long max_speed_kb; /* maxDownloadSpeed in KB/s, 0 = no limit */

static job_t *find(uint64_t id)
{
    for (job_t *j = jobs; j; j = j->next)
        if (j->id == id) return j;
    return NULL;
}

static job_t *add(const char *src, const char *dst)
{
    job_t *j = calloc(1, sizeof *j);
    j->src = src ? strdup(src) : NULL;
    j->dst = dst ? strdup(dst) : NULL;
    pthread_mutex_lock(&lock);
    j->id = next_id++;
    j->next = jobs;
    jobs = j;
    pthread_mutex_unlock(&lock);
    return j;
}

static void unlink_job(job_t *j)
{
    for (job_t **p = &jobs; *p; p = &(*p)->next)
        if (*p == j) { *p = j->next; return; }
}

static void free_job(job_t *j)
{
    if (j->created && !j->complete) unlink(j->dst); /* an unfinished output goes with its job */
    free(j->src); free(j->dst); free(j);
}

/* Copies text into a caller's buffer of `chars` bytes; E_BUFFER (and a cut at a character boundary) if it doesn't fit. */
static int put(char *buf, uint32_t chars, const char *s)
{
    if (!buf || !chars) return E_BUFFER;
    size_t n = strlen(s);
    if (n < chars) { memcpy(buf, s, n + 1); return 0; }
    n = chars - 1;
    while (n && ((unsigned char)s[n] & 0xC0) == 0x80) n--;
    memcpy(buf, s, n);
    buf[n] = 0;
    return E_BUFFER;
}

/* The local path a URL names, made absolute: "file://[host]/path" (percent-decoded), or a path. 0 if not local. */
static int local_path(const char *url, char *out)
{
    char path[PATH_MAX];
    if (!url || !*url) return 0;
    if (!strncasecmp(url, "file://", 7)) {
        const char *s = strchr(url + 7, '/');
        size_t n = 0;
        for (; s && *s && n + 1 < sizeof path; s++) {
            unsigned int c;
            if (*s == '%' && sscanf(s + 1, "%2x", &c) == 1) { path[n++] = (char)c; s += 2; }
            else path[n++] = *s;
        }
        path[n] = 0;
        if (!n) return 0;
    } else if (strstr(url, "://")) {
        return 0;
    } else {
        snprintf(path, sizeof path, "%s", url);
    }
    if (!realpath(path, out)) snprintf(out, PATH_MAX, "%s", path);
    return 1;
}

static int is_file(const char *path, struct stat *st)
{
    return stat(path, st) == 0 && S_ISREG(st->st_mode);
}

static int format_of(const char *path)
{
    static const struct { const char *ext; int fmt; } map[] = {
        { "mp4", FMT_MP4 }, { "m4v", FMT_MP4 }, { "mov", FMT_MP4 }, { "flv", FMT_FLV }, { "webm", FMT_WEBM },
        { "mkv", FMT_WEBM }, { "3gp", FMT_3GP }, { "mp3", FMT_AUDIO }, { "m4a", FMT_AUDIO }, { "aac", FMT_AUDIO },
        { "ogg", FMT_AUDIO }, { "opus", FMT_AUDIO }, { "wav", FMT_AUDIO }, { "flac", FMT_AUDIO }, { "wma", FMT_AUDIO },
        { "jpg", FMT_JPEG }, { "jpeg", FMT_JPEG },
    };
    const char *dot = strrchr(path, '.'), *slash = strrchr(path, '/');
    if (dot && (!slash || dot > slash))
        for (size_t i = 0; i < sizeof map / sizeof *map; i++)
            if (!strcasecmp(dot + 1, map[i].ext)) return map[i].fmt;
    return FMT_UNKNOWN;
}

/* Appends s as a JSON string body. */
static void json_str(char *out, size_t size, const char *s)
{
    size_t n = strlen(out);
    for (; *s && n + 7 < size; s++) {
        unsigned char c = (unsigned char)*s;
        if (c == '"' || c == '\\') { out[n++] = '\\'; out[n++] = c; }
        else if (c < 0x20) n += sprintf(out + n, "\\u%04x", c);
        else out[n++] = c;
    }
    out[n] = 0;
}

int setProperty(const char *name, const char *value)
{
    if (name && value && !strcmp(name, "maxDownloadSpeed")) {
        pthread_mutex_lock(&lock);
        max_speed_kb = atol(value);
        pthread_mutex_unlock(&lock);
    }
    return 0; /* the playlist, Instagram and 3D keys have nothing to act on here */
}

int dlmgr_setDownloadThreadCount(uint32_t count)
{
    (void)count; /* one copy thread per download */
    return 0;
}

int addJob_raw(const char *url, char *buf, uint32_t chars, int32_t *urlType, uint32_t *urlSubtype, uint32_t *jobId)
{
    char path[PATH_MAX];
    struct stat st;
    put(buf, chars, url ? url : "");
    *urlSubtype = 0;
    *jobId = 0;
    if (!local_path(url, path) || (!strstr(url, "://") && url[0] != '/' && !is_file(path, &st)))
        *urlType = URL_NOT_SUPPORTED;
    else if (!is_file(path, &st))
        *urlType = URL_NO_FILE;
    else {
        *urlType = URL_MEDIA;
        *jobId = add(path, NULL)->id;
    }
    return 0;
}

int getMediaUrlInfo_raw(uint64_t id, char *buf, uint32_t chars)
{
    char path[PATH_MAX], msg[PATH_MAX + 64], date[16], *info;
    struct stat st;
    pthread_mutex_lock(&lock);
    job_t *j = find(id);
    if (j) snprintf(path, sizeof path, "%s", j->src);
    pthread_mutex_unlock(&lock);
    if (!j) {
        put(buf, chars, id ? "jsonp(\"no such job\")" : "jsonp(\"address not supported\")");
        return id ? E_NO_JOB : E_NOT_SUPPORTED;
    }
    if (!is_file(path, &st)) {
        snprintf(msg, sizeof msg, "jsonp(\"cannot read %s\")", path);
        put(buf, chars, msg);
        return E_NOT_AVAILABLE;
    }
    char *name = strdup(strrchr(path, '/') ? strrchr(path, '/') + 1 : path), *dot = strrchr(name, '.');
    if (dot && dot != name) *dot = 0;
    strftime(date, sizeof date, "%d.%m.%Y", localtime(&st.st_mtime));
    size_t size = 3 * strlen(path) + 8 * strlen(name) + 512;
    info = malloc(size);
    strcpy(info, "{\"title_pn\":\"");
    json_str(info, size, name);
    snprintf(info + strlen(info), size - strlen(info), "\",\"duration_pn\":0,\"user_pn\":\"\",\"thumbnailImg_pn\":\"\","
             "\"cookies_pn\":\"\",\"achievedTime_pn\":\"%s\",\"streams\":[{\"StreamUrl\":\"", date);
    json_str(info, size, path);
    snprintf(info + strlen(info), size - strlen(info), "\",\"VideoFormat\":%d,\"Size\":%lld,\"FrameWidth\":0,"
             "\"FrameHeight\":0}]}", format_of(path), (long long)st.st_size);
    int ret = put(buf, chars, info);
    if (ret) put(buf, chars, "jsonp(\"media info too long\")");
    free(info);
    free(name);
    return ret;
}

int getCcUrls(uint64_t id, char *buf, uint32_t chars)
{
    pthread_mutex_lock(&lock);
    job_t *j = find(id);
    pthread_mutex_unlock(&lock);
    put(buf, chars, ""); /* a local file has no subtitle addresses */
    return j ? 0 : id ? E_NO_JOB : E_NOT_SUPPORTED;
}

int dlhpr_removeJob(uint64_t id)
{
    pthread_mutex_lock(&lock);
    job_t *j = find(id);
    if (j) {
        unlink_job(j);
        j->removed = 1;
        if (!j->running) free_job(j); /* else the copy thread ends and frees it */
        pthread_cond_broadcast(&wake);
    }
    pthread_mutex_unlock(&lock);
    return j ? 0 : E_NO_JOB;
}

static void *copy_thread(void *arg)
{
    job_t *j = arg;
    char chunk[65536];
    int error = 0;
    FILE *in = fopen(j->src, "rb"), *out = in ? fopen(j->dst, "wb") : NULL;
    if (!in || !out) error = E_NOT_AVAILABLE;
    j->created = out != NULL;
    while (!error) {
        pthread_mutex_lock(&lock);
        while (j->paused && !j->removed) pthread_cond_wait(&wake, &lock);
        int stop = j->removed;
        long speed = max_speed_kb;
        pthread_mutex_unlock(&lock);
        if (stop) break;
        size_t n = fread(chunk, 1, sizeof chunk, in);
        if (n && fwrite(chunk, 1, n, out) != n) error = E_NOT_AVAILABLE;
        else if (!n && ferror(in)) error = E_NOT_AVAILABLE;
        if (!n || error) break;
        pthread_mutex_lock(&lock);
        j->done += n;
        pthread_mutex_unlock(&lock);
        if (speed > 0) usleep((useconds_t)(n * 1000000ULL / ((unsigned long long)speed * 1024)));
    }
    if (in) fclose(in);
    if (out && fclose(out) && !error) error = E_NOT_AVAILABLE;
    pthread_mutex_lock(&lock);
    j->running = 0;
    if (j->removed) free_job(j);
    else if (error) j->error = error;
    else j->complete = 1;
    pthread_mutex_unlock(&lock);
    return NULL;
}

/* The output path comes as UTF-16 bytes; it is written to the file system as UTF-8. */
uint32_t download(const char *url, const uint16_t *path16, int32_t bytes, const char *cookies)
{
    char src[PATH_MAX], dst[PATH_MAX];
    struct stat st;
    size_t n = 0;
    (void)cookies;
    for (int32_t i = 0; path16 && i < bytes / 2 && path16[i] && n + 4 < sizeof dst; i++) {
        uint32_t c = path16[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < bytes / 2 && path16[i + 1] >= 0xDC00 && path16[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (path16[++i] - 0xDC00);
        if (c < 0x80) dst[n++] = (char)c;
        else if (c < 0x800) { dst[n++] = 0xC0 | (c >> 6); dst[n++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { dst[n++] = 0xE0 | (c >> 12); dst[n++] = 0x80 | ((c >> 6) & 0x3F); dst[n++] = 0x80 | (c & 0x3F); }
        else { dst[n++] = 0xF0 | (c >> 18); dst[n++] = 0x80 | ((c >> 12) & 0x3F); dst[n++] = 0x80 | ((c >> 6) & 0x3F); dst[n++] = 0x80 | (c & 0x3F); }
    }
    dst[n] = 0;
    int local = local_path(url, src);
    job_t *j = add(local ? src : NULL, dst);
    pthread_mutex_lock(&lock);
    if (!local) j->error = E_NOT_SUPPORTED;
    else if (!is_file(src, &st) || !n) j->error = E_NOT_AVAILABLE;
    else {
        pthread_t t;
        j->running = 1;
        if (pthread_create(&t, NULL, copy_thread, j)) { j->running = 0; j->error = E_NOT_AVAILABLE; }
        else pthread_detach(t);
    }
    uint32_t id = j->id;
    pthread_mutex_unlock(&lock);
    return id;
}

int pauseDownload(uint32_t id)
{
    pthread_mutex_lock(&lock);
    job_t *j = find(id);
    int ok = j && j->running;
    if (ok) j->paused = 1;
    pthread_mutex_unlock(&lock);
    return ok ? 0 : E_NO_JOB;
}

int resumeDownload(uint32_t id)
{
    pthread_mutex_lock(&lock);
    job_t *j = find(id);
    int ret = !j || !j->dst ? E_NO_JOB : j->error;
    if (!ret) { j->paused = 0; pthread_cond_broadcast(&wake); }
    pthread_mutex_unlock(&lock);
    return ret;
}

int getProgress(uint32_t id, int64_t *done, int32_t *error, int32_t *complete)
{
    pthread_mutex_lock(&lock);
    job_t *j = find(id);
    *done = j ? j->done : 0;
    *error = !j || !j->dst ? E_NO_JOB : j->error;
    *complete = j && j->complete;
    pthread_mutex_unlock(&lock);
    return *error;
}

/* Addresses in a text (tokens with a scheme, or absolute paths), one a line. */
int parseUrlsFromText(const char *text, char *buf, uint32_t chars)
{
    size_t size = strlen(text ? text : "") + 2, n = 0;
    char *out = calloc(1, size), *copy = strdup(text ? text : ""), *save = NULL;
    for (char *t = strtok_r(copy, " \t\r\n\"'<>", &save); t; t = strtok_r(NULL, " \t\r\n\"'<>", &save))
        if (strstr(t, "://") || t[0] == '/') n += sprintf(out + n, "%s%s", n ? "\n" : "", t);
    int ret = put(buf, chars, out);
    free(copy);
    free(out);
    return ret;
}

int parsePageWithEmbeddedLinks(const char *url, char *buf, uint32_t chars)
{
    (void)url;
    put(buf, chars, ""); /* no page is fetched: addJob_raw never reports a page with embedded links */
    return E_NOT_SUPPORTED;
}

int normalizePlaylistUrl(uint32_t id, const char *url, int32_t *urlType, int32_t *urlSubtype, char *buf, uint32_t chars)
{
    (void)id; (void)url; (void)urlType; (void)urlSubtype; (void)buf; (void)chars;
    return E_NOT_SUPPORTED; /* no playlists */
}

int parsePlaylist(uint32_t id, const char *url, int32_t urlType, int32_t urlSubtype, char *info, uint32_t infoChars,
                  char *content, uint32_t contentChars)
{
    (void)id; (void)url; (void)urlType; (void)urlSubtype;
    put(info, infoChars, "");
    put(content, contentChars, "");
    return E_NOT_SUPPORTED; /* no playlists */
}

int stopParsingPlaylist(const char *url)
{
    (void)url;
    return 0; /* no playlist is ever parsed */
}

/* There is no sound output here: the file is only checked for being readable. */
int playAudioFile(const char *path)
{
    char local[PATH_MAX];
    return local_path(path, local) && access(local, R_OK) == 0 ? 0 : E_NOT_AVAILABLE;
}
