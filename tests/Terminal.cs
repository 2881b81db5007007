using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Tests
{
    // Starts a program the way the README does, in a detached tmux session of 80x50, to type keys
    // into it and read its screen.
    sealed class Terminal : IDisposable
    {
        readonly string session = "t" + Guid.NewGuid().ToString("N").Substring(0, 8);

        // folder is the program's output folder, relative to the repository root.
        public Terminal(string folder, string exe, int rows = 50)
        {
            string dir = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../..", folder));
            Tmux("new-session -d -s " + session + " -x 80 -y " + rows + " -c " + dir +
                " \"LANG=C.UTF-8 MONO_IOMAP=all mono " + exe + " 2>/dev/null; echo EXITED; sleep 60\"");
        }

        public void Keys(params string[] keys)
        {
            foreach (string key in keys)
            {
                Tmux("send-keys -t " + session + " " + key);
                Thread.Sleep(150);
            }
        }

        // Sends one key count times in one go.
        public void Keys(string key, int count)
        {
            Tmux("send-keys -t " + session + " " + string.Join(" ", System.Linq.Enumerable.Repeat(key, count)));
        }

        // Waits until the screen stops changing, and returns it.
        public string Settle()
        {
            string last = null, screen = Screen();
            for (int i = 0; i < 100 && screen != last; i++)
            {
                Thread.Sleep(300);
                last = screen;
                screen = Screen();
            }
            return screen;
        }

        public string Screen()
        {
            return Tmux("capture-pane -p -t " + session);
        }

        // Waits until the screen fits, and returns the screen.
        public string WaitUntil(Func<string, bool> fits, int seconds = 10)
        {
            string screen = Screen();
            for (int i = 0; i < 10 * seconds && !fits(screen); i++)
            {
                Thread.Sleep(100);
                screen = Screen();
            }
            return screen;
        }

        // Waits until the screen shows the text, and returns the screen.
        public string WaitFor(string text, int seconds = 10)
        {
            string screen = WaitUntil(s => s.Contains(text), seconds);
            Assert.Contains(text, screen);
            return screen;
        }

        public static string Row(string screen, int y)
        {
            return screen.Split('\n')[y];
        }

        public void Dispose()
        {
            Tmux("kill-session -t " + session);
        }

        static string Tmux(string args)
        {
            ProcessStartInfo info = new ProcessStartInfo("tmux", args);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            using (Process p = Process.Start(info))
            {
                string output = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return output;
            }
        }
    }
}
