/*
 * Stand-in for Windows' user32.dll: the hook and foreground-window calls that the library makes.
 * keybd_event and mouse_event play the input device: they call every installed keyboard
 * (WH_KEYBOARD) or mouse (WH_MOUSE) hook with HC_ACTION, as a key press or a mouse move does.
 */
#include <stdint.h>
#include <stddef.h>

#define MAX_HOOKS 64
#define WH_KEYBOARD 2
#define WH_MOUSE 7
#define HC_ACTION 0
#define KEYEVENTF_KEYUP 2
#define WM_MOUSEMOVE 0x200
#define HTCLIENT 1

typedef intptr_t (*HOOKPROC)(int code, intptr_t wParam, intptr_t lParam);

static struct {
    int type;
    HOOKPROC proc;
} hooks[MAX_HOOKS];

intptr_t SetWindowsHookEx(int idHook, HOOKPROC lpfn, void *hmod, int dwThreadId)
{
    for (int i = 0; i < MAX_HOOKS; i++) {
        if (!hooks[i].proc) {
            hooks[i].type = idHook;
            hooks[i].proc = lpfn;
            return i + 1;
        }
    }
    return 0;
}

intptr_t CallNextHookEx(intptr_t hHook, int nCode, intptr_t wParam, intptr_t lParam)
{
    return 0;
}

intptr_t UnhookWindowsHookEx(intptr_t hHook)
{
    if (hHook < 1 || hHook > MAX_HOOKS || !hooks[hHook - 1].proc)
        return 0;
    hooks[hHook - 1].proc = NULL;
    return 1;
}

int AllowSetForegroundWindow(uint32_t dwProcessId)
{
    return 1;
}

static void call_hooks(int type, intptr_t wParam, intptr_t lParam)
{
    for (int i = 0; i < MAX_HOOKS; i++) {
        if (hooks[i].proc && hooks[i].type == type)
            hooks[i].proc(HC_ACTION, wParam, lParam);
    }
}

void keybd_event(uint8_t bVk, uint8_t bScan, uint32_t dwFlags, uintptr_t dwExtraInfo)
{
    /* lParam as a keyboard hook receives it: repeat count 1, the scan code, bit 31 on key up */
    intptr_t keyUp = (dwFlags & KEYEVENTF_KEYUP) ? (intptr_t)1 << 31 : 0;
    call_hooks(WH_KEYBOARD, bVk, 1 | (intptr_t)bScan << 16 | keyUp);
}

void mouse_event(uint32_t dwFlags, uint32_t dx, uint32_t dy, uint32_t dwData, uintptr_t dwExtraInfo)
{
    /* MOUSEHOOKSTRUCT: the point, the window, the hit-test code and the extra information */
    struct {
        int32_t x, y;
        void *hwnd;
        uint32_t hitTestCode;
        uintptr_t extraInfo;
    } info = { (int32_t)dx, (int32_t)dy, NULL, HTCLIENT, dwExtraInfo };
    call_hooks(WH_MOUSE, WM_MOUSEMOVE, (intptr_t)&info);
}
