/*
 * The title screen shows through Game's constructor, then Run plays.
 */
using ConsoleLibrary;


namespace Stars
{
    public class MainApp
    {
        public static void Main(string[] args)
        {
            Game g = new Game();
            g.Run();
        }
    }
}
