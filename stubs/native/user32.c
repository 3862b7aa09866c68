/*
 * Stand-in for the user32 functions that the programs call. GetLastInputInfo reads this
 * machine's idle time from the X server (MIT-SCREEN-SAVER extension, libXss, loaded when first
 * needed). No window of the product's native launcher exists here, so FindWindow finds none and
 * SendMessage has no window to reach.
 */
#include <dlfcn.h>
#include <stdint.h>
#include <stdlib.h>
#include <time.h>

typedef struct {
    uint32_t cbSize;
    uint32_t dwTime;
} LASTINPUTINFO;

/* The parts of XScreenSaverInfo that are read: window, state, kind, til_or_since, idle, ... */
typedef struct {
    unsigned long window;
    int state;
    int kind;
    unsigned long til_or_since;
    unsigned long idle;
    unsigned long eventMask;
} XScreenSaverInfo;

/* Milliseconds since boot, as GetTickCount and Mono's Environment.TickCount count. */
static uint32_t tick_count(void)
{
    struct timespec now;
    clock_gettime(CLOCK_MONOTONIC, &now);
    return (uint32_t)(now.tv_sec * 1000 + now.tv_nsec / 1000000);
}

/* The tick count of the last keyboard or mouse input of this X display; fails without one. */
int GetLastInputInfo(LASTINPUTINFO *info)
{
    static void *x11, *xss;
    void *display;
    XScreenSaverInfo *saver;
    unsigned long idle;
    if (!x11)
        x11 = dlopen("libX11.so.6", RTLD_NOW);
    if (!xss)
        xss = dlopen("libXss.so.1", RTLD_NOW);
    if (!x11 || !xss || !info)
        return 0;
    void *(*open_display)(const char *) = dlsym(x11, "XOpenDisplay");
    int (*close_display)(void *) = dlsym(x11, "XCloseDisplay");
    unsigned long (*root_window)(void *, int) = dlsym(x11, "XRootWindow");
    int (*default_screen)(void *) = dlsym(x11, "XDefaultScreen");
    int (*free_memory)(void *) = dlsym(x11, "XFree");
    XScreenSaverInfo *(*alloc_info)(void) = dlsym(xss, "XScreenSaverAllocInfo");
    int (*query_info)(void *, unsigned long, XScreenSaverInfo *) = dlsym(xss, "XScreenSaverQueryInfo");
    if (!open_display || !close_display || !root_window || !default_screen || !free_memory || !alloc_info || !query_info)
        return 0;
    if (!(display = open_display(NULL)))
        return 0;
    saver = alloc_info();
    if (!saver || !query_info(display, root_window(display, default_screen(display)), saver)) {
        if (saver)
            free_memory(saver);
        close_display(display);
        return 0;
    }
    idle = saver->idle;
    free_memory(saver);
    close_display(display);
    info->dwTime = tick_count() - (uint32_t)idle;
    return 1;
}

void *FindWindowA(const char *className, const char *windowName)
{
    return NULL;
}

intptr_t SendMessageA(void *window, int message, intptr_t wParam, intptr_t lParam)
{
    return 0;
}

/* Shutting down or logging off this machine is refused, as it is to a caller without the privilege. */
int ExitWindowsEx(unsigned int flags, unsigned int reason)
{
    return 0;
}
