/* Stand-in for the kernel32 calls of WinSysUtils (001), which Mono lacks: LoadLibrary, GetProcAddress,
 * FreeLibrary and SetDllDirectory over dlopen/dlsym; and GetVolumeInformationW of SysUtils (the volume serial,
 * here the file system id). Built as libkernel32.so beside the program. */
#include <dlfcn.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <sys/statvfs.h>

static char dll_directory[4096];

/* UTF-16 (as Mono marshals CharSet.Unicode) to UTF-8. */
static void to_utf8(const uint16_t *s, char *out, size_t size)
{
    size_t n = 0;
    for (; s && *s && n + 4 < size; s++) {
        uint32_t c = *s;
        if (c < 0x80) out[n++] = (char)c;
        else if (c < 0x800) { out[n++] = 0xC0 | (c >> 6); out[n++] = 0x80 | (c & 0x3F); }
        else { out[n++] = 0xE0 | (c >> 12); out[n++] = 0x80 | ((c >> 6) & 0x3F); out[n++] = 0x80 | (c & 0x3F); }
    }
    out[n] = 0;
}

int SetDllDirectory(const uint16_t *path)
{
    to_utf8(path, dll_directory, sizeof dll_directory);
    return 1;
}

void *LoadLibrary(const uint16_t *fileName)
{
    char name[4096], path[8192];
    to_utf8(fileName, name, sizeof name);
    void *module = dlopen(name, RTLD_NOW);
    if (!module && dll_directory[0] && !strchr(name, '/')) {
        snprintf(path, sizeof path, "%s/%s", dll_directory, name);
        module = dlopen(path, RTLD_NOW);
    }
    if (!module) {
        fprintf(stderr, "kernel32: LoadLibrary(%s) failed: %s\n", name, dlerror());
        errno = 126; /* ERROR_MOD_NOT_FOUND */
    }
    return module;
}

int FreeLibrary(void *module)
{
    return dlclose(module) == 0;
}

void *GetProcAddress(void *module, const char *procName)
{
    void *proc = dlsym(module, procName);
    if (!proc)
        errno = 127; /* ERROR_PROC_NOT_FOUND */
    return proc;
}

/* Only the serial number is answered: the file system id of the path ("/" for none). */
int GetVolumeInformationW(const uint16_t *rootPath, uint16_t *volumeName, uint32_t volumeNameSize, uint32_t *serialNumber,
                          uint32_t *maxComponentLength, uint32_t *fileSystemFlags, uint16_t *fileSystemName, uint32_t fileSystemNameSize)
{
    char path[4096] = "/";
    struct statvfs st;
    if (rootPath && *rootPath)
        to_utf8(rootPath, path, sizeof path);
    if (statvfs(path, &st) != 0)
        return 0;
    if (serialNumber) *serialNumber = (uint32_t)st.f_fsid;
    if (maxComponentLength) *maxComponentLength = (uint32_t)st.f_namemax;
    if (fileSystemFlags) *fileSystemFlags = 0;
    if (volumeName && volumeNameSize) *volumeName = 0;
    if (fileSystemName && fileSystemNameSize) *fileSystemName = 0;
    return 1;
}
