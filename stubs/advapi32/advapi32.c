/*
 * Stand-in for the Windows registry functions of advapi32.dll that PelleVio.RegistryHelper
 * P/Invokes (RegOpenKeyEx, RegQueryValueEx, RegCreateKeyEx, RegSetValueEx, RegEnumValue).
 * Mono loads it for "advapi32.dll" as libadvapi32.so from beside the calling assembly.
 *
 * Keys are folders and values are files under a root folder: $ADVAPI32_REGISTRY, or
 * /tmp/advapi32-registry when that is unset. HKEY_LOCAL_MACHINE\Software\A is the folder
 * <root>/HKEY_LOCAL_MACHINE/Software/A; a value file holds its 4-byte type, then its data.
 * A key handle is a pointer to the key's folder path (handles are never closed).
 * Strings are ANSI (char*), as the declarations marshal them.
 */
#include <dirent.h>
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define ERROR_SUCCESS 0
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_ACCESS_DENIED 5
#define ERROR_INVALID_HANDLE 6
#define ERROR_MORE_DATA 234
#define ERROR_NO_MORE_ITEMS 259
#define REG_CREATED_NEW_KEY 1
#define REG_OPENED_EXISTING_KEY 2

static const char *root_dir(void)
{
    const char *root = getenv("ADVAPI32_REGISTRY");
    return (root && *root) ? root : "/tmp/advapi32-registry";
}

/* The folder of a key handle: HKEY_LOCAL_MACHINE (the one root key the callers use), or a
   handle this library returned. */
static const char *key_dir(uintptr_t hkey, char *buf, size_t size)
{
    if (hkey == 0x80000002u) {
        snprintf(buf, size, "%s/HKEY_LOCAL_MACHINE", root_dir());
        return buf;
    }
    return hkey ? (const char *)hkey : NULL;
}

/* Appends a backslash-separated subkey to a key folder; returns a new string. */
static char *sub_dir(const char *dir, const char *sub)
{
    char *path = malloc(strlen(dir) + (sub ? strlen(sub) : 0) + 2);
    char *parts = strdup(sub ? sub : "");
    strcpy(path, dir);
    for (char *part = strtok(parts, "\\"); part; part = strtok(NULL, "\\")) {
        strcat(path, "/");
        strcat(path, part);
    }
    free(parts);
    return path;
}

static int is_dir(const char *path)
{
    struct stat st;
    return stat(path, &st) == 0 && S_ISDIR(st.st_mode);
}

static int make_dirs(const char *path)
{
    char *copy = strdup(path);
    for (char *p = copy + 1; ; p++) {
        if (*p == '/' || *p == '\0') {
            char c = *p;
            *p = '\0';
            if (mkdir(copy, 0755) != 0 && errno != EEXIST) { free(copy); return -1; }
            if (c == '\0') break;
            *p = c;
        }
    }
    free(copy);
    return 0;
}

/* The value file of a key folder; the unnamed (default) value is stored as "(default)". */
static void value_file(char *buf, size_t size, const char *dir, const char *name)
{
    snprintf(buf, size, "%s/%s", dir, (name && *name) ? name : "(default)");
}

int RegOpenKeyEx(uintptr_t hKey, const char *subKey, uint32_t options, int32_t sam, uintptr_t *phkResult)
{
    char buf[4096];
    const char *dir = key_dir(hKey, buf, sizeof buf);
    (void)options; (void)sam;
    if (!dir) return ERROR_INVALID_HANDLE;
    char *path = sub_dir(dir, subKey);
    if (!is_dir(path)) { free(path); return ERROR_FILE_NOT_FOUND; }
    *phkResult = (uintptr_t)path;
    return ERROR_SUCCESS;
}

int RegCreateKeyEx(uintptr_t hKey, const char *subKey, uint32_t reserved, const char *cls, uint32_t options,
                   int32_t sam, void *security, uintptr_t *phkResult, uint32_t *disposition)
{
    char buf[4096];
    const char *dir = key_dir(hKey, buf, sizeof buf);
    (void)reserved; (void)cls; (void)options; (void)sam; (void)security;
    if (!dir) return ERROR_INVALID_HANDLE;
    char *path = sub_dir(dir, subKey);
    int existed = is_dir(path);
    if (!existed && make_dirs(path) != 0) { free(path); return ERROR_ACCESS_DENIED; }
    *phkResult = (uintptr_t)path;
    if (disposition) *disposition = existed ? REG_OPENED_EXISTING_KEY : REG_CREATED_NEW_KEY;
    return ERROR_SUCCESS;
}

uint32_t RegSetValueEx(uintptr_t hKey, const char *name, int32_t reserved, uint32_t type, const char *data, int32_t cbData)
{
    char buf[4096], file[4096];
    const char *dir = key_dir(hKey, buf, sizeof buf);
    (void)reserved;
    if (!dir || !is_dir(dir)) return ERROR_INVALID_HANDLE;
    value_file(file, sizeof file, dir, name);
    FILE *f = fopen(file, "wb");
    if (!f) return ERROR_ACCESS_DENIED;
    fwrite(&type, sizeof type, 1, f);
    if (data && cbData > 0) fwrite(data, 1, (size_t)cbData, f);
    fclose(f);
    return ERROR_SUCCESS;
}

int RegQueryValueEx(uintptr_t hKey, const char *name, int32_t reserved, uint32_t *type, char *data, uint32_t *cbData)
{
    char buf[4096], file[4096];
    const char *dir = key_dir(hKey, buf, sizeof buf);
    uint32_t stored_type = 0;
    (void)reserved;
    if (!dir) return ERROR_INVALID_HANDLE;
    value_file(file, sizeof file, dir, name);
    FILE *f = fopen(file, "rb");
    if (!f) return ERROR_FILE_NOT_FOUND;
    if (fread(&stored_type, sizeof stored_type, 1, f) != 1) stored_type = 0;
    fseek(f, 0, SEEK_END);
    long end = ftell(f);
    uint32_t size = end > (long)sizeof stored_type ? (uint32_t)(end - (long)sizeof stored_type) : 0;
    fseek(f, sizeof stored_type, SEEK_SET);
    if (type) *type = stored_type;
    int status = ERROR_SUCCESS;
    if (data && cbData) {
        /* String data is handed back with its terminator, as the registry stores it. */
        if (size + 1 > *cbData) status = ERROR_MORE_DATA;
        else { size_t got = fread(data, 1, size, f); data[got] = '\0'; }
    }
    if (cbData) *cbData = size + 1;
    fclose(f);
    return status;
}

static int by_name(const void *a, const void *b)
{
    return strcmp(*(char *const *)a, *(char *const *)b);
}

uint32_t RegEnumValue(uintptr_t hKey, uint32_t index, char *name, uint32_t *cchName, void *reserved,
                      uint32_t *type, void *data, uint32_t *cbData)
{
    char buf[4096], file[4096];
    const char *dir = key_dir(hKey, buf, sizeof buf);
    (void)reserved; (void)type; (void)data; (void)cbData;
    if (!dir) return ERROR_INVALID_HANDLE;
    DIR *d = opendir(dir);
    if (!d) return ERROR_FILE_NOT_FOUND;
    char **names = NULL;
    size_t count = 0;
    struct dirent *e;
    while ((e = readdir(d)) != NULL) {
        snprintf(file, sizeof file, "%s/%s", dir, e->d_name);
        struct stat st;
        if (stat(file, &st) != 0 || !S_ISREG(st.st_mode)) continue;
        names = realloc(names, (count + 1) * sizeof *names);
        names[count++] = strdup(e->d_name);
    }
    closedir(d);
    qsort(names, count, sizeof *names, by_name);
    uint32_t status = ERROR_NO_MORE_ITEMS;
    if (index < count) {
        const char *value = strcmp(names[index], "(default)") == 0 ? "" : names[index];
        if (strlen(value) + 1 > *cchName) status = ERROR_MORE_DATA;
        else { strcpy(name, value); *cchName = (uint32_t)strlen(value); status = ERROR_SUCCESS; }
    }
    for (size_t i = 0; i < count; i++) free(names[i]);
    free(names);
    return status;
}
