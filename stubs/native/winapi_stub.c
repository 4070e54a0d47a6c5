/*
 * Stand-in for the Windows API libraries the program calls (user32, kernel32, gdi32, winspool,
 * dwmapi, shell32, shcore, uxtheme, ole32, oleaut32, oleacc, advapi32, userenv, wtsapi32, mpr,
 * wintrust, dxgi, mfplat, mfreadwrite). Mono maps those names here through <dllmap> entries in
 * PrineZo.exe.config.
 *
 * Every export answers as a desktop with nothing to do would: no window is found, no printer,
 * display path or COM class exists, and every request to change something is refused. Out
 * parameters are cleared so the caller never reads garbage.
 */
#include <stdint.h>
#include <stddef.h>

#define EXPORT __attribute__((visibility("default")))

typedef int32_t BOOL;
typedef int32_t HRESULT;
typedef void *HANDLE;

#define E_NOTIMPL ((HRESULT)0x80004001u)
#define REGDB_E_CLASSNOTREG ((HRESULT)0x80040154u)
#define MK_E_UNAVAILABLE ((HRESULT)0x800401E3u)
#define TRUST_E_NOSIGNATURE ((HRESULT)0x800B0100u)
#define ERROR_NOT_SUPPORTED 50
#define ERROR_NO_NETWORK 1222

static void clear_ptr(void **p) { if (p) *p = NULL; }
static void clear_u32(uint32_t *p) { if (p) *p = 0; }

/* ---- user32 ---- */
EXPORT BOOL AllowSetForegroundWindow(int32_t pid) { (void)pid; return 0; }
EXPORT BOOL ClipCursor(const void *rect) { (void)rect; return 0; }
EXPORT int32_t DisplayConfigGetDeviceInfo(void *request) { (void)request; return ERROR_NOT_SUPPORTED; }
EXPORT int32_t GetDisplayConfigBufferSizes(uint32_t flags, uint32_t *paths, uint32_t *modes)
{
    (void)flags; clear_u32(paths); clear_u32(modes); return ERROR_NOT_SUPPORTED;
}
EXPORT int32_t QueryDisplayConfig(uint32_t flags, uint32_t *pathCount, void *paths, uint32_t *modeCount,
                                  void *modes, void *topology)
{
    (void)flags; (void)paths; (void)modes; (void)topology;
    clear_u32(pathCount); clear_u32(modeCount); return ERROR_NOT_SUPPORTED;
}
/* No windows: the callback is never called. */
EXPORT BOOL EnumWindows(void *callback, intptr_t lparam) { (void)callback; (void)lparam; return 1; }
EXPORT void *FindWindow(const void *cls, const void *name) { (void)cls; (void)name; return NULL; }
EXPORT void *FindWindowW(const void *cls, const void *name) { (void)cls; (void)name; return NULL; }
EXPORT void *FindWindowA(const void *cls, const void *name) { (void)cls; (void)name; return NULL; }
EXPORT void *GetForegroundWindow(void) { return NULL; }
EXPORT intptr_t GetMessageExtraInfo(void) { return 0; }
EXPORT int32_t GetSystemMetrics(int32_t index) { (void)index; return 0; }
EXPORT void *GetWindowDC(void *hwnd) { (void)hwnd; return NULL; }
EXPORT int32_t ReleaseDC(void *hwnd, void *hdc) { (void)hwnd; (void)hdc; return 0; }
EXPORT int32_t GetWindowText(void *hwnd, void *buffer, int32_t max) { (void)hwnd; (void)buffer; (void)max; return 0; }
EXPORT int32_t GetWindowTextW(void *hwnd, void *buffer, int32_t max) { (void)hwnd; (void)buffer; (void)max; return 0; }
EXPORT int32_t GetWindowTextA(void *hwnd, void *buffer, int32_t max) { (void)hwnd; (void)buffer; (void)max; return 0; }
EXPORT BOOL HideCaret(void *hwnd) { (void)hwnd; return 0; }
EXPORT BOOL IsWindowVisible(void *hwnd) { (void)hwnd; return 0; }
/* MonitorFromPoint takes a POINT by value (two ints, passed in one register on x86-64). */
EXPORT void *MonitorFromPoint(int64_t point, uint32_t flags) { (void)point; (void)flags; return NULL; }
EXPORT BOOL PostMessage(void *hwnd, uint32_t msg, intptr_t w, intptr_t l) { (void)hwnd; (void)msg; (void)w; (void)l; return 0; }
EXPORT BOOL PostMessageW(void *hwnd, uint32_t msg, intptr_t w, intptr_t l) { (void)hwnd; (void)msg; (void)w; (void)l; return 0; }
EXPORT BOOL PostMessageA(void *hwnd, uint32_t msg, intptr_t w, intptr_t l) { (void)hwnd; (void)msg; (void)w; (void)l; return 0; }
EXPORT intptr_t SendMessage(void *hwnd, uint32_t msg, intptr_t w, intptr_t l) { (void)hwnd; (void)msg; (void)w; (void)l; return 0; }
EXPORT intptr_t SendMessageW(void *hwnd, uint32_t msg, intptr_t w, intptr_t l) { (void)hwnd; (void)msg; (void)w; (void)l; return 0; }
EXPORT intptr_t SendMessageA(void *hwnd, uint32_t msg, intptr_t w, intptr_t l) { (void)hwnd; (void)msg; (void)w; (void)l; return 0; }
EXPORT BOOL PrintWindow(void *hwnd, void *hdc, uint32_t flags) { (void)hwnd; (void)hdc; (void)flags; return 0; }
EXPORT BOOL RedrawWindow(void *hwnd, const void *rect, void *region, uint32_t flags) { (void)hwnd; (void)rect; (void)region; (void)flags; return 0; }
EXPORT BOOL SetForegroundWindow(void *hwnd) { (void)hwnd; return 0; }
EXPORT BOOL SetWindowPos(void *hwnd, void *after, int32_t x, int32_t y, int32_t cx, int32_t cy, uint32_t flags)
{
    (void)hwnd; (void)after; (void)x; (void)y; (void)cx; (void)cy; (void)flags; return 0;
}
/* The system-wide settings are not changed from here. */
EXPORT BOOL SystemParametersInfo(uint32_t action, uint32_t param, void *pv, uint32_t ini) { (void)action; (void)param; (void)pv; (void)ini; return 0; }
EXPORT BOOL SystemParametersInfoW(uint32_t action, uint32_t param, void *pv, uint32_t ini) { (void)action; (void)param; (void)pv; (void)ini; return 0; }
EXPORT BOOL SystemParametersInfoA(uint32_t action, uint32_t param, void *pv, uint32_t ini) { (void)action; (void)param; (void)pv; (void)ini; return 0; }
EXPORT void keybd_event(uint8_t vk, uint8_t scan, uint32_t flags, intptr_t extra) { (void)vk; (void)scan; (void)flags; (void)extra; }

/* ---- gdi32 ---- */
EXPORT BOOL BitBlt(void *dst, int32_t x, int32_t y, int32_t cx, int32_t cy, void *src, int32_t x1, int32_t y1, uint32_t rop)
{
    (void)dst; (void)x; (void)y; (void)cx; (void)cy; (void)src; (void)x1; (void)y1; (void)rop; return 0;
}

/* ---- kernel32 ---- */
EXPORT BOOL CloseHandle(void *handle) { (void)handle; return 0; }
EXPORT BOOL GlobalMemoryStatusEx(void *status) { (void)status; return 0; }
EXPORT BOOL QueryFullProcessImageName(void *process, int32_t flags, void *name, int32_t *size)
{
    (void)process; (void)flags; (void)name; if (size) *size = 0; return 0;
}
EXPORT BOOL QueryFullProcessImageNameW(void *process, int32_t flags, void *name, int32_t *size)
{
    return QueryFullProcessImageName(process, flags, name, size);
}
EXPORT BOOL QueryUnbiasedInterruptTime(uint64_t *time) { if (time) *time = 0; return 0; }

/* ---- dwmapi, uxtheme, shcore, shell32 ---- */
EXPORT HRESULT DwmSetWindowAttribute(void *hwnd, int32_t attr, const void *value, int32_t size) { (void)hwnd; (void)attr; (void)value; (void)size; return E_NOTIMPL; }
EXPORT HRESULT SetWindowTheme(void *hwnd, const void *app, const void *id) { (void)hwnd; (void)app; (void)id; return E_NOTIMPL; }
EXPORT HRESULT GetDpiForMonitor(void *monitor, int32_t type, uint32_t *x, uint32_t *y) { (void)monitor; (void)type; clear_u32(x); clear_u32(y); return E_NOTIMPL; }
EXPORT HRESULT SHCreateItemFromParsingName(const void *path, void *bind, const void *iid, void **item) { (void)path; (void)bind; (void)iid; clear_ptr(item); return E_NOTIMPL; }

/* ---- winspool: no printers ---- */
EXPORT BOOL OpenPrinter(const void *name, void **printer, void *defaults) { (void)name; (void)defaults; clear_ptr(printer); return 0; }
EXPORT BOOL OpenPrinterW(const void *name, void **printer, void *defaults) { return OpenPrinter(name, printer, defaults); }
EXPORT BOOL ClosePrinter(void *printer) { (void)printer; return 0; }
EXPORT int32_t DocumentProperties(void *hwnd, void *printer, const void *device, void *out, void *in, int32_t mode)
{
    (void)hwnd; (void)printer; (void)device; (void)out; (void)in; (void)mode; return -1;
}
EXPORT int32_t DocumentPropertiesW(void *hwnd, void *printer, const void *device, void *out, void *in, int32_t mode)
{
    return DocumentProperties(hwnd, printer, device, out, in, mode);
}
EXPORT BOOL GetPrinter(void *printer, int32_t level, void *buffer, int32_t size, int32_t *needed) { (void)printer; (void)level; (void)buffer; (void)size; if (needed) *needed = 0; return 0; }
EXPORT BOOL GetPrinterW(void *printer, int32_t level, void *buffer, int32_t size, int32_t *needed) { return GetPrinter(printer, level, buffer, size, needed); }

/* ---- COM and OLE: no class is registered, nothing is running ---- */
EXPORT HRESULT CLSIDFromProgID(const void *progId, void *clsid) { (void)progId; (void)clsid; return REGDB_E_CLASSNOTREG; }
EXPORT HRESULT CoRegisterMessageFilter(void *filter, void **old) { (void)filter; clear_ptr(old); return E_NOTIMPL; }
EXPORT HRESULT GetActiveObject(const void *clsid, void *reserved, void **unknown) { (void)clsid; (void)reserved; clear_ptr(unknown); return MK_E_UNAVAILABLE; }
EXPORT uint32_t GetProcessIdForWindow(void *hwnd, uint32_t *pid) { (void)hwnd; clear_u32(pid); return 0; }

/* ---- sessions, tokens, processes: refused ---- */
EXPORT BOOL WTSQueryUserToken(uint32_t session, void **token) { (void)session; clear_ptr(token); return 0; }
EXPORT BOOL WTSQuerySessionInformation(void *server, uint32_t session, int32_t info, void **buffer, uint32_t *bytes)
{
    (void)server; (void)session; (void)info; clear_ptr(buffer); clear_u32(bytes); return 0;
}
EXPORT BOOL WTSQuerySessionInformationW(void *server, uint32_t session, int32_t info, void **buffer, uint32_t *bytes)
{
    return WTSQuerySessionInformation(server, session, info, buffer, bytes);
}
EXPORT void WTSFreeMemory(void *memory) { (void)memory; }
EXPORT BOOL CreateEnvironmentBlock(void **environment, void *token, BOOL inherit) { (void)token; (void)inherit; clear_ptr(environment); return 0; }
EXPORT BOOL DestroyEnvironmentBlock(void *environment) { (void)environment; return 0; }
EXPORT BOOL CreateProcessAsUser(void *token, const void *app, void *cmd, void *pa, void *ta, BOOL inherit,
                                uint32_t flags, void *env, const void *dir, void *startup, void *info)
{
    (void)token; (void)app; (void)cmd; (void)pa; (void)ta; (void)inherit; (void)flags; (void)env; (void)dir; (void)startup; (void)info;
    return 0;
}
EXPORT BOOL CreateProcessAsUserW(void *token, const void *app, void *cmd, void *pa, void *ta, BOOL inherit,
                                 uint32_t flags, void *env, const void *dir, void *startup, void *info)
{
    return CreateProcessAsUser(token, app, cmd, pa, ta, inherit, flags, env, dir, startup, info);
}

/* ---- network shares: no network provider ---- */
EXPORT int32_t WNetAddConnection2(const void *resource, const void *password, const void *user, int32_t flags)
{
    (void)resource; (void)password; (void)user; (void)flags; return ERROR_NO_NETWORK;
}
EXPORT int32_t WNetAddConnection2W(const void *resource, const void *password, const void *user, int32_t flags)
{
    return WNetAddConnection2(resource, password, user, flags);
}

/* ---- signatures: nothing is trusted ---- */
EXPORT int32_t WinVerifyTrust(void *hwnd, const void *action, void *data) { (void)hwnd; (void)action; (void)data; return TRUST_E_NOSIGNATURE; }

/* ---- graphics and media: no adapter, no media foundation ---- */
EXPORT HRESULT CreateDXGIFactory1(const void *riid, void **factory) { (void)riid; clear_ptr(factory); return E_NOTIMPL; }
EXPORT HRESULT MFStartup(int32_t version, int32_t flags) { (void)version; (void)flags; return E_NOTIMPL; }
EXPORT HRESULT MFCreateAttributes(void **attributes, int32_t size) { (void)size; clear_ptr(attributes); return E_NOTIMPL; }
EXPORT HRESULT MFCreateMediaType(void **type) { clear_ptr(type); return E_NOTIMPL; }
EXPORT HRESULT MFCreateSourceReaderFromURL(const void *url, void *attributes, void **reader) { (void)url; (void)attributes; clear_ptr(reader); return E_NOTIMPL; }
