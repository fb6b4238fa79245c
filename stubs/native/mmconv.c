/* Stand-in for mmconv.dll, the native media converter behind AlnoZa.Utils.mmconv. It does no transcoding: it
 * writes the output from the input as a plain copy under the name (and so the extension) it is given, measuring
 * the bytes it copies (convertFile reports them as a percentage to its callback), and prints one line per call to
 * standard error. uniteStreams keeps the video file's data
 * (the audio file is only checked to be readable). Built as libmmconv.so beside the program. */
#include <stdint.h>
#include <stdio.h>
#include <sys/stat.h>
#include <unistd.h>

enum { OK = 0, E_INPUT = 1, E_OUTPUT = 2 };

/* Told the percentage of the input copied so far. */
typedef void (*progress_fn)(int percent);

/* UTF-16 (as the declarations marshal it) to UTF-8. */
static char *to_utf8(const uint16_t *s, char *out, size_t size)
{
    size_t n = 0;
    for (; s && *s && n + 5 < size; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000) c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        if (c < 0x80) out[n++] = (char)c;
        else if (c < 0x800) { out[n++] = 0xC0 | (c >> 6); out[n++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { out[n++] = 0xE0 | (c >> 12); out[n++] = 0x80 | ((c >> 6) & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
        else { out[n++] = 0xF0 | (c >> 18); out[n++] = 0x80 | ((c >> 12) & 0x3F); out[n++] = 0x80 | ((c >> 6) & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
    }
    out[n] = 0;
    return out;
}

static int copy(const char *call, const char *in_path, const char *out_path, progress_fn progress)
{
    char chunk[65536];
    struct stat st;
    long long done = 0, total = stat(in_path, &st) == 0 ? (long long)st.st_size : 0;
    int ret = OK;
    FILE *in = fopen(in_path, "rb"), *out = in ? fopen(out_path, "wb") : NULL;
    if (!in) ret = E_INPUT;
    else if (!out) ret = E_OUTPUT;
    for (size_t n; ret == OK && (n = fread(chunk, 1, sizeof chunk, in)) > 0;) {
        if (fwrite(chunk, 1, n, out) != n) ret = E_OUTPUT;
        done += n;
        if (progress && total) progress((int)(done * 100 / total));
    }
    if (ret == OK && ferror(in)) ret = E_INPUT;
    if (in) fclose(in);
    if (out && fclose(out) && ret == OK) ret = E_OUTPUT;
    if (ret != OK && out) unlink(out_path);
    fprintf(stderr, "mmconv %s %s -> %s: %lld of %lld bytes (%d%%), result %d\n", call, in_path, out_path, done, total,
            total ? (int)(done * 100 / total) : 100, ret);
    return ret;
}

int uniteStreams(const uint16_t *video, const uint16_t *audio, const uint16_t *output)
{
    char v[4096], a[4096], o[4096];
    to_utf8(video, v, sizeof v); to_utf8(audio, a, sizeof a); to_utf8(output, o, sizeof o);
    if (access(a, R_OK) != 0) {
        fprintf(stderr, "mmconv uniteStreams: cannot read %s, result %d\n", a, E_INPUT);
        return E_INPUT;
    }
    return copy("uniteStreams", v, o, NULL);
}

int audioConvRaw(const uint16_t *input, const uint16_t *output)
{
    char i[4096], o[4096];
    return copy("audioConvRaw", to_utf8(input, i, sizeof i), to_utf8(output, o, sizeof o), NULL);
}

int convertFile(const uint16_t *input, const uint16_t *output, progress_fn progress)
{
    char i[4096], o[4096];
    return copy("convertFile", to_utf8(input, i, sizeof i), to_utf8(output, o, sizeof o), progress);
}
