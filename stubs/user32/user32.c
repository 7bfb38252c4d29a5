/*
 * Stand-in for Windows' user32.dll under Mono: only the functions the client calls
 * (TaskbarForm's window styles and z-order, TGU.UnregHotKey). Mono's own Windows Forms
 * draws the windows, so these have no window manager to talk to: they keep the extended
 * style that was set and report success. Client.exe.config maps user32.dll to this library.
 */
#include <stdint.h>

static int32_t exstyle;

int32_t GetWindowLong(void *hwnd, int32_t index) { return index == -20 ? exstyle : 0; }
int32_t SetWindowLong(void *hwnd, int32_t index, int32_t value)
{
    int32_t old = GetWindowLong(hwnd, index);
    if (index == -20) exstyle = value;
    return old;
}
int32_t SetLayeredWindowAttributes(void *hwnd, int32_t key, uint8_t alpha, int32_t flags) { return 1; }
void *FindWindow(const char *cls, const char *name) { return 0; }
int32_t SetWindowPos(void *hwnd, void *after, int32_t x, int32_t y, int32_t cx, int32_t cy, uint32_t flags) { return 1; }
int32_t UnregisterHotKey(void *hwnd, int32_t id) { return 1; }
