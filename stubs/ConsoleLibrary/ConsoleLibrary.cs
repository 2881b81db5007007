using System;
using System.Threading;

// Stand-in for the ConsoleLibrary library that Stars draws and reads keys through: outside
// code that no registry serves. It has only the members Stars calls, each done with System.Console.
namespace ConsoleLibrary
{
    public enum Color
    {
        Black = ConsoleColor.Black,
        Blue = ConsoleColor.Blue,
        Yellow = ConsoleColor.Yellow,
        Red = ConsoleColor.Red,
        Green = ConsoleColor.Green,
        White = ConsoleColor.White,
        DarkGray = ConsoleColor.DarkGray,
    }

    public static class Display
    {
        public static void HideCursor()
        {
            Console.CursorVisible = false;
        }

        public static void SetConsoleTitleA(string title)
        {
            Console.Title = title;
        }

        public static void Cls()
        {
            Console.Clear();
        }

        /// <summary>
        /// Like the console call underneath it, a position outside the screen moves nothing and
        /// throws nothing, so text is then written where the cursor was.
        /// </summary>
        public static void SetCursorPosition(int x, int y)
        {
            if (x >= 0 && y >= 0 && x < Console.BufferWidth && y < Console.BufferHeight)
                Console.SetCursorPosition(x, y);
        }

        public static void SetBackColor(Color color)
        {
            Console.BackgroundColor = (ConsoleColor)color;
        }

        public static void SetForeColor(Color color)
        {
            Console.ForegroundColor = (ConsoleColor)color;
        }
    }

    public static class Keyboard
    {
        /// <summary>
        /// The next key pressed, without waiting, or 0 when none is waiting. A key with a character
        /// gives its character code; an arrow gives 2000 plus its keyboard scan code.
        /// </summary>
        public static int GetKey()
        {
            if (!Console.KeyAvailable)
                return 0;
            ConsoleKeyInfo key = Console.ReadKey(true);
            switch (key.Key)
            {
                case ConsoleKey.UpArrow:
                    return 2072;
                case ConsoleKey.LeftArrow:
                    return 2075;
                case ConsoleKey.RightArrow:
                    return 2077;
                case ConsoleKey.DownArrow:
                    return 2080;
                case ConsoleKey.Enter:
                    // A terminal may hand Enter over as a line feed
                    return 13;
            }
            return key.KeyChar;
        }
    }

    public static class Process
    {
        public static void Sleep(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }
    }
}
