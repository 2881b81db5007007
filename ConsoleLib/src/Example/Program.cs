using System;
using System.Threading;
using System.Windows.Forms;

namespace Example
{
    /// <summary>
    /// One short example of ConsoleLib: draws a few cells, reads one back, shows garbage while G
    /// is held and ends on Escape.
    /// </summary>
    class Program
    {
        static void Write(int x, int y, string text, byte color)
        {
            for (int i = 0; i < text.Length; i++)
                ConsoleLib.ConsoleLib.SetCC(x + i, y, (byte)text[i], color);
        }

        static void Draw()
        {
            for (int y = 0; y < 25; y++)
                for (int x = 0; x < 80; x++)
                    ConsoleLib.ConsoleLib.SetCC(x, y, (byte)' ', 0x07);

            // Yellow on blue, then a face, a heart and a star in code page 437
            Write(2, 2, "Hello, ConsoleLib", 0x1E);
            ConsoleLib.ConsoleLib.SetCC(2, 4, 1, 0x0E);
            ConsoleLib.ConsoleLib.SetCC(4, 4, 3, 0x0C);
            ConsoleLib.ConsoleLib.SetCC(6, 4, 15, 0x0B);

            // The face becomes the filled one and the heart white on red
            ConsoleLib.ConsoleLib.SetChar(2, 4, 2);
            ConsoleLib.ConsoleLib.SetColor(4, 4, 0x4F);

            byte ch = ConsoleLib.ConsoleLib.GetChar(4, 4);
            byte color = ConsoleLib.ConsoleLib.GetColor(4, 4);
            Write(2, 6, String.Format("Cell (4, 4) holds character {0} in colour 0x{1:X2}", ch, color), 0x07);
            Write(2, 8, "Hold G for garbage, Esc quits", 0x0A);
        }

        static void Main(string[] args)
        {
            Console.CursorVisible = false;
            ConsoleLib.ConsoleLib.InitConsole("ConsoleLib example", 80, 25);
            Draw();
            ConsoleLib.ConsoleLib.UpdateConsole();

            bool garbage = false;
            while (!ConsoleLib.ConsoleLib.KeyDown(Keys.Escape))
            {
                if (ConsoleLib.ConsoleLib.KeyDown(Keys.G))
                {
                    ConsoleLib.ConsoleLib.WriteGarbage();
                    ConsoleLib.ConsoleLib.ForceUpdate();
                    garbage = true;
                }
                else if (garbage)
                {
                    Draw();
                    ConsoleLib.ConsoleLib.UpdateConsole();
                    garbage = false;
                }

                // Keys pressed are taken from the terminal so it does not echo them
                while (Console.KeyAvailable)
                    Console.ReadKey(true);
                Thread.Sleep(50);
            }

            ConsoleLib.ConsoleLib.QuitConsole();
        }
    }
}
