/*
 * Exposes a native console library's exported functions to managed code through P/Invoke, plus a
 * keyboard check built on the Win32 GetAsyncKeyState call. Every member is static, so callers use
 * the class without an instance, and the native calls take cell coordinates with byte character
 * and color values.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ConsoleLib
{
    public class ConsoleLib
    {
        [DllImport("ConsoleLib.dll")]
        public static extern void InitConsole(String title, int width, int height);
        [DllImport("ConsoleLib.dll")]
        public static extern void SetCC(int x, int y, byte ch, byte col);
        [DllImport("ConsoleLib.dll")]
        public static extern void SetChar(int x, int y, byte c);
        [DllImport("ConsoleLib.dll")]
        public static extern void SetColor(int x, int y, byte color);
        [DllImport("ConsoleLib.dll")]
        public static extern byte GetChar(int x, int y);
        [DllImport("ConsoleLib.dll")]
        public static extern byte GetColor(int x, int y);
        [DllImport("ConsoleLib.dll")]
        public static extern void UpdateConsole();
        [DllImport("ConsoleLib.dll")]
        public static extern void ForceUpdate();
        [DllImport("ConsoleLib.dll")]
        public static extern void WriteGarbage();
        [DllImport("ConsoleLib.dll")]
        public static extern void QuitConsole();
        [DllImport("User32.dll")]
        private static extern short GetAsyncKeyState(int keyCode);
        public static bool KeyDown(Keys key)
        {
            // The high bit (0x8000) of the returned short is set while the key is down at the
            // moment of the call; the low bit is ignored.
            return ((0x8000 & GetAsyncKeyState((int)key)) != 0);
        }
    }
}
