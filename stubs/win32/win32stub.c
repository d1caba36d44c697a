/*
 * STAND-IN, not part of the product: the Windows HID, SetupAPI, kernel32 and user32 functions
 * that DalvoVio's Win32Usb declares, answered on Linux under Mono for the handset emulator in
 * stubs/handset. The emulator writes its state file (path of its pseudo-terminal, vendor id,
 * product id) to $TALRARIA_HANDSET, default /tmp/talraria-handset; while that file exists one
 * HID device is enumerated. CreateFile opens the pseudo-terminal through Mono's own MonoIO.Open,
 * so that a FileStream accepts the handle. Built by stubs/start.sh; Mono finds it by dllmap.
 */
#include <errno.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <mono/metadata/appdomain.h>
#include <mono/metadata/class.h>
#include <mono/metadata/debug-helpers.h>
#include <mono/metadata/object.h>

typedef struct { unsigned int d1; unsigned short d2, d3; unsigned char d4[8]; } GUID;
typedef struct { unsigned int cbSize; GUID guid; unsigned int flags; void *reserved; } SP_DEVICE_INTERFACE_DATA;
typedef struct { unsigned short usage, usagePage, input, output, feature, rest[27]; } HIDP_CAPS;
typedef struct { int present; char path[256]; } DEVICE_SET;

#define ERROR_NO_MORE_ITEMS 259
#define GENERIC_READ 0x80000000u
#define GENERIC_WRITE 0x40000000u
#define FILE_FLAG_OVERLAPPED 0x40000000u
#define REPORT_LENGTH 65

static const GUID hidGuid = { 0x4D1E55B2, 0xF16F, 0x11CF, { 0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 } };

/* Reads the emulator's state file: "<pty path> <vid> <pid>". The device path handed out is
 * \\?\hid#vid_xxxx&pid_yyyy#<pty path>. */
static int read_state(char *devicePath, size_t size)
{
    const char *stateFile = getenv("TALRARIA_HANDSET");
    char pty[200];
    unsigned int vid, pid;
    FILE *f = fopen(stateFile ? stateFile : "/tmp/talraria-handset", "r");
    int ok;
    if (!f) return 0;
    ok = fscanf(f, "%199s %x %x", pty, &vid, &pid) == 3;
    fclose(f);
    if (ok) snprintf(devicePath, size, "\\\\?\\hid#vid_%04x&pid_%04x#%s", vid, pid, pty);
    return ok;
}

void HidD_GetHidGuid(GUID *guid) { *guid = hidGuid; }

void *SetupDiGetClassDevs(GUID *guid, const char *enumerator, void *parent, int flags)
{
    DEVICE_SET *set = calloc(1, sizeof(DEVICE_SET));
    set->present = read_state(set->path, sizeof(set->path));
    return set;
}

int SetupDiEnumDeviceInterfaces(DEVICE_SET *set, void *info, GUID *guid, unsigned int index, SP_DEVICE_INTERFACE_DATA *data)
{
    if (!set->present || index > 0) { errno = ERROR_NO_MORE_ITEMS; return 0; }
    data->guid = hidGuid;
    data->flags = 1;
    return 1;
}

int SetupDiGetDeviceInterfaceDetail(DEVICE_SET *set, SP_DEVICE_INTERFACE_DATA *data, char *detail, unsigned int size, unsigned int *required, void *info)
{
    size_t need = 4 + strlen(set->path) + 1;
    if (required) *required = need;
    if (!detail || size < need) { errno = 122; return 0; }
    strcpy(detail + 4, set->path);
    return 1;
}

int SetupDiDestroyDeviceInfoList(DEVICE_SET *set) { free(set); return 1; }

int HidD_GetPreparsedData(void *handle, void **data) { *data = malloc(1); return 1; }

int HidD_FreePreparsedData(void *data) { free(data); return 1; }

int HidP_GetCaps(void *data, HIDP_CAPS *caps)
{
    memset(caps, 0, sizeof(*caps));
    caps->input = caps->output = REPORT_LENGTH;
    return 0x00110000;
}

/* Mono's own functions, not in its installed headers: code reached through P/Invoke runs in a
 * GC-safe state and must enter an unsafe region before it calls into the runtime. */
void *mono_threads_enter_gc_unsafe_region(void **stackdata);
void mono_threads_exit_gc_unsafe_region(void *cookie, void **stackdata);

static MonoMethod *monoio_method(const char *name)
{
    MonoClass *monoIO = mono_class_from_name(mono_get_corlib(), "System.IO", "MonoIO");
    MonoMethodDesc *desc = mono_method_desc_new(name, 1);
    MonoMethod *method = mono_method_desc_search_in_class(desc, monoIO);
    mono_method_desc_free(desc);
    return method;
}

void *CreateFile(const char *name, unsigned int access, unsigned int share, void *security, unsigned int creation, unsigned int flags, void *template)
{
    static MonoMethod *open;
    const char *path = strrchr(name, '#');
    int mode = 3 /* FileMode.Open */, fileShare = 3 /* ReadWrite */, monoError = 0;
    int fileAccess = ((access & GENERIC_READ) ? 1 : 0) | ((access & GENERIC_WRITE) ? 2 : 0);
    int options = (flags & FILE_FLAG_OVERLAPPED) ? 0x40000000 /* Asynchronous */ : 0;
    void *args[6], *stackdata, *cookie = mono_threads_enter_gc_unsafe_region(&stackdata), *handle;
    MonoObject *exc = NULL, *result;
    if (!open) open = monoio_method("System.IO.MonoIO:Open(string,System.IO.FileMode,System.IO.FileAccess,System.IO.FileShare,System.IO.FileOptions,System.IO.MonoIOError&)");
    args[0] = mono_string_new(mono_domain_get(), path ? path + 1 : name);
    args[1] = &mode; args[2] = &fileAccess; args[3] = &fileShare; args[4] = &options; args[5] = &monoError;
    result = mono_runtime_invoke(open, NULL, args, &exc);
    handle = exc || monoError ? (void *)-1 : *(void **)mono_object_unbox(result);
    mono_threads_exit_gc_unsafe_region(cookie, &stackdata);
    if (handle == (void *)-1) errno = monoError ? monoError : 1;
    return handle;
}

int CloseHandle(void *handle)
{
    static MonoMethod *close;
    int monoError = 0;
    void *args[2] = { &handle, &monoError }, *stackdata, *cookie = mono_threads_enter_gc_unsafe_region(&stackdata);
    MonoObject *exc = NULL, *result;
    int closed;
    if (!close) close = monoio_method("System.IO.MonoIO:Close(intptr,System.IO.MonoIOError&)");
    result = mono_runtime_invoke(close, NULL, args, &exc);
    closed = !exc && *(unsigned char *)mono_object_unbox(result);
    mono_threads_exit_gc_unsafe_region(cookie, &stackdata);
    return closed;
}

void *RegisterDeviceNotification(void *hwnd, void *filter, int flags) { return (void *)1; }

int UnregisterDeviceNotification(void *handle) { return 1; }
