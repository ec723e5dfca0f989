/*
 * Stand-in for the Windows API under Mono: user32, kernel32, shell32, shlwapi, advapi32,
 * setupapi and hid do not exist on Linux. NorleNo.exe.config maps those DLL names to this
 * library (<dllmap>), which gives the entry points the program P/Invokes a harmless answer:
 * there is no clipboard viewer chain, no console, no named pipe, no registry notification and
 * no USB HID device. Path and file calls do the real work on the Linux file system.
 *
 * Build: gcc -shared -fPIC -O2 -o libnorlenowin32.so win32stub.c
 */
#include <errno.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

typedef int32_t BOOL;
typedef uint16_t WCHAR;
#define TRUE 1
#define FALSE 0
#define INVALID_HANDLE_VALUE ((void *)(intptr_t)-1)
#define EXPORT __attribute__((visibility("default")))

/* Windows error codes the callers may read back through Marshal.GetLastWin32Error. */
#define ERROR_FILE_NOT_FOUND 2
#define ERROR_NOT_SUPPORTED 50
#define ERROR_ALREADY_EXISTS 183
#define ERROR_CALL_NOT_IMPLEMENTED 120

/* ---- user32: windows and the clipboard viewer chain ---- */

/* No viewer chain: the window is the only viewer, so there is no next one. */
EXPORT void *SetClipboardViewer(void *hWndNewViewer) { (void)hWndNewViewer; return NULL; }
EXPORT BOOL ChangeClipboardChain(void *hWndRemove, void *hWndNewNext) { (void)hWndRemove; (void)hWndNewNext; return TRUE; }
EXPORT intptr_t SendMessage(void *hWnd, uint32_t msg, intptr_t wParam, intptr_t lParam)
{ (void)hWnd; (void)msg; (void)wParam; (void)lParam; return 0; }
EXPORT intptr_t SendMessageW(void *hWnd, uint32_t msg, intptr_t wParam, intptr_t lParam) { return SendMessage(hWnd, msg, wParam, lParam); }
EXPORT intptr_t SendMessageA(void *hWnd, uint32_t msg, intptr_t wParam, intptr_t lParam) { return SendMessage(hWnd, msg, wParam, lParam); }
EXPORT BOOL SetForegroundWindow(void *hWnd) { (void)hWnd; return TRUE; }
EXPORT BOOL HideCaret(void *hWnd) { (void)hWnd; return TRUE; }
/* Mono's icon handles are freed with the managed objects. */
EXPORT BOOL DestroyIcon(void *hIcon) { (void)hIcon; return TRUE; }

/* ---- kernel32: console, pipes, handles, paths ---- */

EXPORT BOOL AttachConsole(uint32_t processId) { (void)processId; errno = ERROR_CALL_NOT_IMPLEMENTED; return FALSE; }
EXPORT BOOL FreeConsole(void) { return TRUE; }
EXPORT BOOL GenerateConsoleCtrlEvent(uint32_t ctrlEvent, uint32_t processGroupId)
{ (void)ctrlEvent; (void)processGroupId; errno = ERROR_CALL_NOT_IMPLEMENTED; return FALSE; }
EXPORT BOOL SetConsoleCtrlHandler(void *handler, BOOL add) { (void)handler; (void)add; return TRUE; }

EXPORT void *CreateNamedPipe(const WCHAR *name, uint32_t openMode, uint32_t pipeMode, uint32_t maxInstances,
                             uint32_t outBufferSize, uint32_t inBufferSize, uint32_t defaultTimeOut, void *securityAttributes)
{
    (void)name; (void)openMode; (void)pipeMode; (void)maxInstances; (void)outBufferSize; (void)inBufferSize;
    (void)defaultTimeOut; (void)securityAttributes;
    errno = ERROR_NOT_SUPPORTED;
    return INVALID_HANDLE_VALUE;
}
EXPORT void *CreateNamedPipeW(const WCHAR *name, uint32_t openMode, uint32_t pipeMode, uint32_t maxInstances,
                              uint32_t outBufferSize, uint32_t inBufferSize, uint32_t defaultTimeOut, void *securityAttributes)
{ return CreateNamedPipe(name, openMode, pipeMode, maxInstances, outBufferSize, inBufferSize, defaultTimeOut, securityAttributes); }
EXPORT BOOL ConnectNamedPipe(void *hPipe, void *overlapped) { (void)hPipe; (void)overlapped; errno = ERROR_NOT_SUPPORTED; return FALSE; }
EXPORT BOOL DisconnectNamedPipe(void *hPipe) { (void)hPipe; return TRUE; }
EXPORT BOOL FlushFileBuffers(void *hFile) { (void)hFile; return TRUE; }
EXPORT BOOL CancelIo(void *hFile) { (void)hFile; return TRUE; }
EXPORT BOOL CloseHandle(void *hObject) { (void)hObject; return TRUE; }
EXPORT BOOL GetOverlappedResult(void *hFile, void *overlapped, uint32_t *transferred, BOOL wait)
{ (void)hFile; (void)overlapped; (void)wait; if (transferred) *transferred = 0; errno = ERROR_NOT_SUPPORTED; return FALSE; }
EXPORT uint32_t FormatMessage(uint32_t flags, void *source, uint32_t messageId, uint32_t languageId, void *buffer, uint32_t size, void *args)
{ (void)flags; (void)source; (void)messageId; (void)languageId; (void)buffer; (void)size; (void)args; return 0; }
EXPORT uint32_t FormatMessageW(uint32_t flags, void *source, uint32_t messageId, uint32_t languageId, void *buffer, uint32_t size, void *args)
{ return FormatMessage(flags, source, messageId, languageId, buffer, size, args); }
/* There is no USB HID device to open. */
EXPORT void *CreateFile(const void *fileName, uint32_t access, uint32_t share, void *security, uint32_t disposition, uint32_t flags, void *templateFile)
{ (void)fileName; (void)access; (void)share; (void)security; (void)disposition; (void)flags; (void)templateFile; errno = ERROR_FILE_NOT_FOUND; return INVALID_HANDLE_VALUE; }
EXPORT void *CreateFileA(const void *f, uint32_t a, uint32_t s, void *sec, uint32_t d, uint32_t fl, void *t) { return CreateFile(f, a, s, sec, d, fl, t); }
EXPORT void *CreateFileW(const void *f, uint32_t a, uint32_t s, void *sec, uint32_t d, uint32_t fl, void *t) { return CreateFile(f, a, s, sec, d, fl, t); }

static size_t wlen(const WCHAR *s) { size_t n = 0; while (s[n]) n++; return n; }

/* Linux paths have no short form: the long and short names are the path itself. */
static uint32_t copy_path(const WCHAR *in, WCHAR *out, uint32_t outLength)
{
    if (in == NULL) { errno = ERROR_FILE_NOT_FOUND; return 0; }
    size_t n = wlen(in);
    if (out == NULL || outLength <= n) return (uint32_t)(n + 1);
    memcpy(out, in, (n + 1) * sizeof(WCHAR));
    return (uint32_t)n;
}
EXPORT uint32_t GetLongPathName(const WCHAR *shortPath, WCHAR *longPath, uint32_t length) { return copy_path(shortPath, longPath, length); }
EXPORT uint32_t GetLongPathNameW(const WCHAR *shortPath, WCHAR *longPath, uint32_t length) { return copy_path(shortPath, longPath, length); }
EXPORT uint32_t GetShortPathName(const WCHAR *longPath, WCHAR *shortPath, uint32_t length) { return copy_path(longPath, shortPath, length); }
EXPORT uint32_t GetShortPathNameW(const WCHAR *longPath, WCHAR *shortPath, uint32_t length) { return copy_path(longPath, shortPath, length); }

/* UTF-16 to UTF-8; the result must be freed. */
static char *to_utf8(const WCHAR *s)
{
    size_t n = wlen(s), o = 0;
    char *r = malloc(n * 4 + 1);
    for (size_t i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n) { c = 0x10000 + ((c - 0xD800) << 10) + (s[i + 1] - 0xDC00); i++; }
        if (c < 0x80) r[o++] = (char)c;
        else if (c < 0x800) { r[o++] = (char)(0xC0 | (c >> 6)); r[o++] = (char)(0x80 | (c & 0x3F)); }
        else if (c < 0x10000) { r[o++] = (char)(0xE0 | (c >> 12)); r[o++] = (char)(0x80 | ((c >> 6) & 0x3F)); r[o++] = (char)(0x80 | (c & 0x3F)); }
        else { r[o++] = (char)(0xF0 | (c >> 18)); r[o++] = (char)(0x80 | ((c >> 12) & 0x3F)); r[o++] = (char)(0x80 | ((c >> 6) & 0x3F)); r[o++] = (char)(0x80 | (c & 0x3F)); }
    }
    r[o] = 0;
    return r;
}

#define MOVEFILE_REPLACE_EXISTING 0x1
#define MOVEFILE_DELAY_UNTIL_REBOOT 0x4

/* Renames the file; a move that waits for a reboot cannot be done here. */
EXPORT BOOL MoveFileEx(const WCHAR *existing, const WCHAR *target, uint32_t flags)
{
    if (existing == NULL || target == NULL || (flags & MOVEFILE_DELAY_UNTIL_REBOOT)) { errno = ERROR_NOT_SUPPORTED; return FALSE; }
    char *from = to_utf8(existing), *to = to_utf8(target);
    struct stat st;
    BOOL ok;
    if (!(flags & MOVEFILE_REPLACE_EXISTING) && stat(to, &st) == 0) { errno = ERROR_ALREADY_EXISTS; ok = FALSE; }
    else ok = rename(from, to) == 0;
    free(from);
    free(to);
    return ok;
}
EXPORT BOOL MoveFileExW(const WCHAR *existing, const WCHAR *target, uint32_t flags) { return MoveFileEx(existing, target, flags); }

/* ---- shell32, shlwapi, advapi32 ---- */

/* There is no shell to hand file operations to; the caller gets a failure code. */
EXPORT int32_t SHFileOperation(void *op) { (void)op; return ERROR_NOT_SUPPORTED; }
EXPORT int32_t SHFileOperationW(void *op) { return SHFileOperation(op); }
EXPORT void SHChangeNotify(int32_t eventId, uint32_t flags, void *item1, void *item2) { (void)eventId; (void)flags; (void)item1; (void)item2; }
/* No file associations are known (E_FAIL). */
EXPORT uint32_t AssocQueryString(int32_t flags, int32_t str, const WCHAR *assoc, const WCHAR *extra, WCHAR *out, uint32_t *outLength)
{ (void)flags; (void)str; (void)assoc; (void)extra; (void)out; (void)outLength; return 0x80004005u; }
EXPORT uint32_t AssocQueryStringW(int32_t flags, int32_t str, const WCHAR *assoc, const WCHAR *extra, WCHAR *out, uint32_t *outLength)
{ return AssocQueryString(flags, str, assoc, extra, out, outLength); }
EXPORT int32_t RegNotifyChangeKeyValue(void *key, BOOL watchSubtree, uint32_t filter, void *event, BOOL asynchronous)
{ (void)key; (void)watchSubtree; (void)filter; (void)event; (void)asynchronous; return ERROR_NOT_SUPPORTED; }

/* ---- setupapi and hid: there is no USB HID device ---- */

EXPORT void *SetupDiGetClassDevs(void *classGuid, const void *enumerator, void *hwndParent, uint32_t flags)
{ (void)classGuid; (void)enumerator; (void)hwndParent; (void)flags; return INVALID_HANDLE_VALUE; }
EXPORT void *SetupDiGetClassDevsA(void *g, const void *e, void *h, uint32_t f) { return SetupDiGetClassDevs(g, e, h, f); }
EXPORT void *SetupDiGetClassDevsW(void *g, const void *e, void *h, uint32_t f) { return SetupDiGetClassDevs(g, e, h, f); }
EXPORT BOOL SetupDiEnumDeviceInterfaces(void *set, void *devInfo, void *guid, uint32_t index, void *data)
{ (void)set; (void)devInfo; (void)guid; (void)index; (void)data; errno = 259 /* ERROR_NO_MORE_ITEMS */; return FALSE; }
EXPORT BOOL SetupDiGetDeviceInterfaceDetail(void *set, void *data, void *detail, uint32_t size, uint32_t *required, void *devInfo)
{ (void)set; (void)data; (void)detail; (void)size; (void)devInfo; if (required) *required = 0; errno = 259; return FALSE; }
EXPORT BOOL SetupDiGetDeviceInterfaceDetailA(void *s, void *d, void *dt, uint32_t sz, uint32_t *r, void *di) { return SetupDiGetDeviceInterfaceDetail(s, d, dt, sz, r, di); }
EXPORT BOOL SetupDiGetDeviceInterfaceDetailW(void *s, void *d, void *dt, uint32_t sz, uint32_t *r, void *di) { return SetupDiGetDeviceInterfaceDetail(s, d, dt, sz, r, di); }
EXPORT BOOL SetupDiDestroyDeviceInfoList(void *set) { (void)set; return TRUE; }

/* The device interface class of HID devices, {4D1E55B2-F16F-11CF-88CB-001111000030}. */
EXPORT void HidD_GetHidGuid(uint8_t *guid)
{
    static const uint8_t hid[16] = { 0xB2, 0x55, 0x1E, 0x4D, 0x6F, 0xF1, 0xCF, 0x11, 0x88, 0xCB, 0x00, 0x11, 0x11, 0x00, 0x00, 0x30 };
    memcpy(guid, hid, sizeof hid);
}
EXPORT BOOL HidD_GetAttributes(void *device, void *attributes) { (void)device; (void)attributes; return FALSE; }
EXPORT BOOL HidD_GetPreparsedData(void *device, void **data) { (void)device; if (data) *data = NULL; return FALSE; }
EXPORT BOOL HidD_FreePreparsedData(void *data) { (void)data; return TRUE; }
/* HIDP_STATUS_INVALID_PREPARSED_DATA */
EXPORT int32_t HidP_GetCaps(void *data, void *caps) { (void)data; (void)caps; return (int32_t)0xC0110001u; }
