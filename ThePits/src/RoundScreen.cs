/*
 * Begins each round. Init randomly picks which of PitScreen's tire slots need a tire, clears
 * layers 0 to 2, and prints the needed tires. Any key press then starts PitScreen.
 */
using System;
using CGE;

namespace ThePits
{
    public class RoundScreen : GameScreen
    {
        public override void Init()
        {
            Random r = new Random();
            // The screen registered as "PitScreen" must be a PitScreen, or this cast throws.
            PitScreen ps = (PitScreen) Game.GetGameScreen("PitScreen");
            // r.Next(0, 100) gives 0 to 99, so a slot is needed on 21 to 99, which is 79 chances
            // in 100.
            ps.NeedTires[0] = (r.Next(0, 100) > 20);
            ps.NeedTires[1] = (r.Next(0, 100) > 20);
            ps.NeedTires[2] = (r.Next(0, 100) > 20);
            ps.NeedTires[3] = (r.Next(0, 100) > 20);
    
            // Each label ends in ", ". Two needed slots print "You need the left back, right
            // front, tires."
            string lb = "";
            string lf = "";
            string rb = "";
            string rf = "";

            if(ps.NeedTires[0])
                lb = "left back, ";

            if(ps.NeedTires[1])
                lf = "left front, ";

            if(ps.NeedTires[2])
                rb = "right back, ";

            if(ps.NeedTires[3])
                rf = "right front, ";

            Renderer.SetLayer(0);
            Renderer.Flush(ConsoleColor.Black, ConsoleColor.Black, ' ');
            Renderer.SetLayer(1);
            Renderer.Flush(ConsoleColor.Black, ConsoleColor.Black, ' ');
            Renderer.SetLayer(2);
            Renderer.Flush(ConsoleColor.Black, ConsoleColor.Black, ' ');

            Renderer.DrawText(0, 0, ConsoleColor.Black, ConsoleColor.White, "You need the " + lb + lf + rb + rf + "tires.\n\nPress any key to start...");
        }

        public override void Update(float deltaTime)
        {
            if(Console.KeyAvailable)
            {
                // Reads and drops the key so that PitScreen does not read it as a move.
                Console.ReadKey();
                Game.SetGameScreen("PitScreen");
            }
        }

        public override void Shutdown()
        {
        }
    }
}
