/*
 * STAND-IN, not part of the product: the user32 functions that Talraria3 declares, answered on
 * the X display ($DISPLAY). The foreground window is the X input focus, its process id the
 * _NET_WM_PID property of it or of a window above it (else, for windows without it such as
 * Mono's, the pid that the X-Resource extension gives for the window's client), its class the
 * WM_CLASS class; key and mouse events go through the XTest extension. Built into libtalrariastub.so by stubs/start.sh.
 */
#include <pthread.h>
#include <stdio.h>
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>
#include <X11/Xutil.h>
#include <X11/keysym.h>
#include <X11/extensions/XRes.h>
#include <X11/extensions/XTest.h>

static Display *display;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static Display *open_display(void)
{
    if (!display) display = XOpenDisplay(NULL);
    return display;
}

static Window parent_of(Window w)
{
    Window root, parent, *children = NULL;
    unsigned int count;
    if (!XQueryTree(display, w, &root, &parent, &children, &count)) return None;
    if (children) XFree(children);
    return parent == root ? None : parent;
}

void *GetForegroundWindow(void)
{
    Window focus = None;
    int revert;
    pthread_mutex_lock(&lock);
    if (open_display()) XGetInputFocus(display, &focus, &revert);
    pthread_mutex_unlock(&lock);
    return focus == PointerRoot ? NULL : (void *)focus;
}

unsigned int GetWindowThreadProcessId(void *hwnd, unsigned int *processId)
{
    Atom pidAtom, type;
    int format;
    unsigned long items, after;
    unsigned char *data = NULL;
    Window w = (Window)hwnd;
    XResClientIdSpec spec;
    XResClientIdValue *ids = NULL;
    long count = 0;
    *processId = 0;
    pthread_mutex_lock(&lock);
    if (open_display()) {
        pidAtom = XInternAtom(display, "_NET_WM_PID", False);
        for (; w != None && *processId == 0; w = parent_of(w)) {
            if (XGetWindowProperty(display, w, pidAtom, 0, 1, False, XA_CARDINAL, &type, &format, &items, &after, &data) == Success && data) {
                if (items) *processId = (unsigned int)*(unsigned long *)data;
                XFree(data);
                data = NULL;
            }
        }
        spec.client = (XID)hwnd;
        spec.mask = XRES_CLIENT_ID_PID_MASK;
        if (*processId == 0 && XResQueryClientIds(display, 1, &spec, &count, &ids) == Success) {
            if (count > 0 && XResGetClientPid(&ids[0]) > 0) *processId = (unsigned int)XResGetClientPid(&ids[0]);
            XResClientIdsDestroy(count, ids);
        }
    }
    pthread_mutex_unlock(&lock);
    return *processId;
}

int GetClassName(void *hwnd, char *className, int maxCount)
{
    XClassHint hint;
    Window w = (Window)hwnd;
    int found = 0;
    className[0] = 0;
    pthread_mutex_lock(&lock);
    if (open_display()) {
        for (; w != None && !found; w = parent_of(w)) {
            if (XGetClassHint(display, w, &hint)) {
                snprintf(className, maxCount, "%s", hint.res_class ? hint.res_class : "");
                if (hint.res_name) XFree(hint.res_name);
                if (hint.res_class) XFree(hint.res_class);
                found = 1;
            }
        }
    }
    pthread_mutex_unlock(&lock);
    return (int)strlen(className);
}

static KeySym keysym_of(unsigned char vk)
{
    if (vk >= 'A' && vk <= 'Z') return XK_a + (vk - 'A');
    if (vk >= '0' && vk <= '9') return XK_0 + (vk - '0');
    if (vk >= 0x70 && vk <= 0x7B) return XK_F1 + (vk - 0x70);
    switch (vk) {
    case 0x08: return XK_BackSpace;
    case 0x09: return XK_Tab;
    case 0x0D: return XK_Return;
    case 0x10: return XK_Shift_L;
    case 0x11: return XK_Control_L;
    case 0x12: return XK_Alt_L;
    case 0x1B: return XK_Escape;
    case 0x20: return XK_space;
    case 0x21: return XK_Prior;
    case 0x22: return XK_Next;
    case 0x23: return XK_End;
    case 0x24: return XK_Home;
    case 0x25: return XK_Left;
    case 0x26: return XK_Up;
    case 0x27: return XK_Right;
    case 0x28: return XK_Down;
    case 0x2D: return XK_Insert;
    case 0x2E: return XK_Delete;
    }
    return NoSymbol;
}

void keybd_event(unsigned char virtualKey, unsigned char scanCode, unsigned int flags, void *extraInfo)
{
    KeySym sym = keysym_of(virtualKey);
    pthread_mutex_lock(&lock);
    if (sym != NoSymbol && open_display()) {
        XTestFakeKeyEvent(display, XKeysymToKeycode(display, sym), !(flags & 0x0002 /* KEYEVENTF_KEYUP */), CurrentTime);
        XFlush(display);
    }
    pthread_mutex_unlock(&lock);
}

int SetCursorPos(int x, int y)
{
    int ok = 0;
    pthread_mutex_lock(&lock);
    if (open_display()) {
        ok = XTestFakeMotionEvent(display, -1, x, y, CurrentTime);
        XFlush(display);
    }
    pthread_mutex_unlock(&lock);
    return ok;
}

void mouse_event(unsigned int flags, int dx, int dy, unsigned int data, void *extraInfo)
{
    pthread_mutex_lock(&lock);
    if (open_display()) {
        if (flags & 0x0002) XTestFakeButtonEvent(display, 1, True, CurrentTime);
        if (flags & 0x0004) XTestFakeButtonEvent(display, 1, False, CurrentTime);
        if (flags & 0x0008) XTestFakeButtonEvent(display, 3, True, CurrentTime);
        if (flags & 0x0010) XTestFakeButtonEvent(display, 3, False, CurrentTime);
        XFlush(display);
    }
    pthread_mutex_unlock(&lock);
}
