/*
 * Stand-in for User32.dll's GetAsyncKeyState, the Windows desktop's keyboard state that
 * ConsoleLib.KeyDown asks for. It answers from the real keyboard state of the X display named by
 * DISPLAY (XQueryKeymap); with no display, no key is down. It knows the virtual-key codes of
 * System.Windows.Forms.Keys for letters, digits, the arrows, Escape, Enter, Space, Tab, Shift and
 * Control. The build compiles it into libUser32.so, where Mono finds "User32.dll".
 */
#include <X11/Xlib.h>
#include <X11/keysym.h>

static Display *display = NULL;
static int triedDisplay = 0;

/* The X key symbols of a virtual-key code; Shift and Control have a left and a right key */
static int KeySymbols(int vk, KeySym *syms)
{
    if (vk >= 'A' && vk <= 'Z')
        syms[0] = XK_a + (vk - 'A');
    else if (vk >= '0' && vk <= '9')
        syms[0] = XK_0 + (vk - '0');
    else switch (vk)
    {
        case 37: syms[0] = XK_Left; break;
        case 38: syms[0] = XK_Up; break;
        case 39: syms[0] = XK_Right; break;
        case 40: syms[0] = XK_Down; break;
        case 27: syms[0] = XK_Escape; break;
        case 13: syms[0] = XK_Return; break;
        case 32: syms[0] = XK_space; break;
        case 9: syms[0] = XK_Tab; break;
        case 160: syms[0] = XK_Shift_L; break;
        case 161: syms[0] = XK_Shift_R; break;
        case 162: syms[0] = XK_Control_L; break;
        case 163: syms[0] = XK_Control_R; break;
        case 16: syms[0] = XK_Shift_L; syms[1] = XK_Shift_R; return 2;
        case 17: syms[0] = XK_Control_L; syms[1] = XK_Control_R; return 2;
        default: return 0;
    }
    return 1;
}

short GetAsyncKeyState(int vk)
{
    KeySym syms[2];
    char keys[32];
    int count = KeySymbols(vk, syms);

    if (!triedDisplay)
    {
        display = XOpenDisplay(NULL);
        triedDisplay = 1;
    }
    if (display == NULL || count == 0)
        return 0;

    XQueryKeymap(display, keys);
    for (int i = 0; i < count; i++)
    {
        KeyCode code = XKeysymToKeycode(display, syms[i]);
        if (code != 0 && (keys[code / 8] & (1 << (code % 8))))
            return (short)0x8000;
    }
    return 0;
}
