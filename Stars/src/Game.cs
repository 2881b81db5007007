/*
 * Runs the whole game: the constructor draws a title box and blocks until Enter, then Run loops
 * once per frame. Each frame clears the screen, may spawn an X-wing, reads a key, moves, draws,
 * checks hits, and culls dead objects from three lists in a fixed order. Objects are only marked
 * dead during the frame and are removed at its end. The loop ends when an X-wing reaches the
 * fighter near the left edge, and a closing box then shows the kill count.
 */
using System;
using ConsoleLibrary;
using System.Collections;

namespace Stars
{
    public class Game
    {


        /// <summary>
        /// One generator shared with Xwing for spawn rows and with Explosion for flame colours.
        /// </summary>
        public static Random Random = new Random();

        public Game()
        {
            Display.HideCursor();

            Display.SetConsoleTitleA("TIE Fighter: 2D Redux");
            
            Display.Cls();

            // Fills a blue box over columns 20-59 and rows 6-17 for the title text to sit on.
            for (int y = 6; y < 18; y++)
            {
                for (int x = 20; x < 60; x++)
                {
                    Display.SetCursorPosition(x, y);
                    Display.SetBackColor(Color.Blue);
                    Console.Write(" ");
                }
            }
            
            Display.SetBackColor(Color.Blue);
            Display.SetForeColor(Color.Yellow);

            Display.SetCursorPosition(29, 6);
            Console.Write("TIE FIGHTER: 2D REDUX");
            
            Display.SetCursorPosition(21, 8);
            Console.Write("Those rebel scum are attacking our");
            Display.SetCursorPosition(21, 9);
            Console.Write("Death Star! DESTROY THEM!");
            
            Display.SetCursorPosition(21, 12);
            Console.Write("Controls:");
            Display.SetCursorPosition(25, 13);
            Console.Write("ARROW KEYS - Move");
            Display.SetCursorPosition(25, 14);
            Console.Write("       TAB - Fire");

            Display.SetCursorPosition(29, 17);
            Console.Write("Press enter to begin.");

            Console.ReadLine();
        }

        public void Run()
        {
            Display.HideCursor();
            Display.SetBackColor(Color.Black);

            TieFighter tf = new TieFighter();
            ArrayList xWings = new ArrayList();
            ArrayList lasers = new ArrayList();
            ArrayList explosions = new ArrayList();

            bool gameIsOver = false;
            int i = 0;

            //number of x-wings destroyed
            int score = 0;


            int frame = 0;

            // Starting at -10 lets the first shot fire on frame 1, since -10 < 1 - 8.
            int lastShotFrame = -10;

            while (gameIsOver == false)
            {
                frame++;
                
                Display.Cls();

                // Next(0, 21) returns 0 to 20 and only 19 or 20 pass, so a new X-wing appears in
                // about 2 frames out of 21.
                if (Random.Next(0, 21) > 18)
                {
                    Xwing newx = new Xwing();
                    xWings.Add(newx);                  
                }

                int key = Keyboard.GetKey();

                // Codes 2072 and 2080 move the fighter one row; 9 and 13 both fire; any other
                // value does nothing this frame.
                switch (key)
                {
                    case 2072:
                        tf.Move(GameObject.Direction.Up);
                        break;

                    case 2080:
                        tf.Move(GameObject.Direction.Down);
                        break;

                    case 9:
                    case 13:
                        // Shots must be at least 9 frames apart: after a shot on frame 10, frame
                        // 18 fails (10 < 10 is false) and frame 19 passes.
                        if (lastShotFrame < frame - 8)
                        {
                            // The bolt starts in the column just right of the fighter's five
                            // characters, on the fighter's row.
                            Laser newl = new Laser(tf.X + tf.Width, tf.Y);
                            lasers.Add(newl);
                            lastShotFrame = frame;
                        }
                        break;
                }

                for (i = 0; i < xWings.Count; i++)
                {
                    ((Xwing)xWings[i]).Move(GameObject.Direction.Left);
                }

                for (i = 0; i < lasers.Count; i++)
                {
                    ((Laser)lasers[i]).Move(GameObject.Direction.Right);
                }

                tf.Render();

                for (i = 0; i < xWings.Count; i++)
                {
                    ((Xwing)xWings[i]).Render();
                }

                for (i = 0; i < lasers.Count; i++)
                {
                    ((Laser)lasers[i]).Render();
                }

                for (i = 0; i < explosions.Count; i++)
                {
                    ((Explosion)explosions[i]).Render();
                }

                // Hits are tested after drawing, so a hit object vanishes from the next frame on.
                // A laser must share the row and lie strictly inside the ship's span: an X-wing at
                // X 40, width 6, is hit by lasers at X 41 to 45. The Alive checks keep one bolt
                // from killing two ships.
                for (i = 0; i < lasers.Count; i++)
                {
                    Laser l = (Laser)lasers[i];

                    for (int j = 0; j < xWings.Count; j++)
                    {
                        Xwing x = (Xwing)xWings[j];

                        if (l.Alive && x.Alive && l.Y == x.Y
                            && l.X > x.X && l.X < x.X + x.Width)
                        {
                            l.Kill();
                            x.Kill();

                            Explosion newe = new Explosion(x.X + 2, x.Y);
                            explosions.Add(newe);
                            score++;
                        }
                    }
                }

                for (i = 0; i < xWings.Count; i++)
                {
                    Xwing x = (Xwing)xWings[i];

                    // With the fighter at X 0 and width 5, an X-wing on its row ends the game once
                    // its X drops below 4.
                    if (x.Alive && x.Y == tf.Y
                        && x.X < tf.X + tf.Width - 1)
                    {
                        Explosion newe = new Explosion(x.X + 2, x.Y);
                        explosions.Add(newe);

                        // Drawn at once because the screen is cleared after the loop exits, so
                        // this is its only chance to appear.
                        newe.Render();

                        // The rest of this frame still runs, including the status bar and the
                        // pause, before the loop exits.
                        gameIsOver = true;
                    }
                }



                for (i = 0; i < xWings.Count; i++)
                {
                    if (((Xwing)xWings[i]).Alive == false)
                    {
                        // Stepping i back is needed because RemoveAt shifts later items down one
                        // index; without it the next item would be skipped.
                        xWings.RemoveAt(i);
                        i--;
                    }
                }

                for (i = 0; i < lasers.Count; i++)
                {
                    if (((Laser)lasers[i]).Alive == false)
                    {
                        lasers.RemoveAt(i);
                        i--;
                    }
                }

                for (i = 0; i < explosions.Count; i++)
                {
                    if (((Explosion)explosions[i]).Alive == false)
                    {
                        explosions.RemoveAt(i);
                        i--;
                    }
                }

                // A row of 80 '=' characters on row 21 separates the play field from the kill
                // count on row 22.
                Display.SetCursorPosition(0, 21);
                Display.SetForeColor(Color.DarkGray);
                for (i = 0; i < 80; i++)
                {
                    Console.Write("=");
                }

                Display.SetCursorPosition(0, 22);
                Display.SetForeColor(Color.Yellow);
                Console.Write("KILLS: {0}", score);

                // Pauses 33 ms per frame, which holds the loop to about 30 frames a second at
                // most.
                Process.Sleep(33);
            }
            
            Display.Cls();
            
            for (int y = 8; y < 16; y++)
            {
                for (int x = 20; x < 60; x++)
                {
                    Display.SetCursorPosition(x, y);
                    Display.SetBackColor(Color.Blue);
                    Console.Write(" ");
                }
            }
            
            Display.SetBackColor(Color.Blue);
            Display.SetForeColor(Color.Yellow);

            Display.SetCursorPosition(23, 10);
            Console.Write("You have served the Emperor well.");
            
            Display.SetCursorPosition(28, 11);
            Console.Write("You destroyed {0} X-Wings.", score);

            Display.SetCursorPosition(31, 12);
            Console.Write("Press enter to exit.");

            Console.ReadLine();
        }
    }
}
