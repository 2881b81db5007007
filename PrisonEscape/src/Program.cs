/*
 * Runs a console game in which the player crosses an 80 by 48 tile grid among thirty randomly
 * wandering prisoners and tries to reach an exit on its right edge. Main shows a menu and polls
 * keys; choosing play calls GameLoop, which builds the grid with MakeMap, places the actors, then
 * repeats fixed 100 ms ticks of player input through PlayerMove followed by prisoner steps through
 * EnemiesMove. All state lives in static fields shared by these methods: map holds tile codes 0 to
 * 6, Enemies and player hold the actors, and isDone, PlayerWon and quit carry the end of a round
 * back to the callers. Drawing goes straight to console cursor positions, with each map cell at
 * its own column and row and the health bar on row 49.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Media;

namespace Prison.Escape
{
    class Program
    {
        /// <summary>
        /// Plays a looping background sound for the whole run of Main; it is stopped only after the
        /// menu loop ends.
        /// </summary>
        public static SoundPlayer bgMusic = new SoundPlayer();
        /// <summary>
        /// Set by the menu's quit keys and by Escape inside GameLoop; once true the menu loop ends
        /// and GameLoop skips its end screen.
        /// </summary>
        public static bool quit = false;
        /// <summary>
        /// Ends the current round's tick loop; set on Escape, on reaching the exit with no prisoner
        /// near, and when a prisoner's hit leaves the player at zero health.
        /// </summary>
        public static bool isDone;
        public static Actor player = null;
        /// <summary>
        /// Read only after the tick loop ends, to choose between the win box and the game-over box;
        /// GameLoop resets it to false for each round.
        /// </summary>
        public static bool PlayerWon;
        /// <summary>
        /// The three tile tables are indexed by the tile code stored in map, so each needs seven
        /// entries, one per code: 0 floor, 1 wall, 2 lake, 3 pool, 4 heart, 5 escape, 6 broken
        /// wall.
        /// </summary>
        static ConsoleColor[] tileBG = { ConsoleColor.Black, ConsoleColor.Gray, ConsoleColor.Red, ConsoleColor.Red, ConsoleColor.White, ConsoleColor.Gray, ConsoleColor.Black };
        static ConsoleColor[] tileFG = { ConsoleColor.Black, ConsoleColor.Gray, ConsoleColor.Red, ConsoleColor.White, ConsoleColor.Red, ConsoleColor.Blue, ConsoleColor.Gray };
        static char[] tileChar = { ' ', ' ', ' ', (char)21, (char)3, (char)15, '#' };
        // Characters 0 to 31 as the code page 437 pictures a Windows console shows for them
        static string lowGlyphs = " ☺☻♥♦♣♠•◘○◙♂♀♪♫☼►◄↕‼¶§▬↨↑↓→←∟↔▲▼";
        /// <summary>
        /// Characters below 32 are replaced by the matching lowGlyphs entry so they print as
        /// visible pictures rather than going to the console as control codes; every character
        /// drawn by DrawChar and DrawMapTile passes through here.
        /// </summary>
        static char Glyph(char c) {
            return c < 32 ? lowGlyphs[c] : c;
        }
        /// <summary>
        /// Indexed map[x, y] with x from 0 to 79 and y from 0 to 47, the same as the console column
        /// and row where the tile is drawn.
        /// </summary>
        public static int[,] map = null;
        /// <summary>
        /// Dead prisoners stay in this list with Health 0, so every loop over it has to skip them.
        /// </summary>
        public static LinkedList<Actor> Enemies = null;
        public static Random Rng = new Random();

        static void Main(string[] args)
        {
            //Screen Stuff
            try
            {
                Console.WindowLeft = 0;
                Console.WindowTop = 0;
                // The buffer can't be made smaller than the window, so the window shrinks first
                Console.SetWindowSize(1, 1);
                Console.BufferWidth = 80;
                Console.WindowWidth = 80;
                Console.BufferHeight = 50;
                Console.WindowHeight = 50;
            }
            catch (NotSupportedException)
            {
                // A terminal that can't be resized (Mono on Linux) keeps its own size.
            }
            // The cursor is hidden because every draw moves it around the screen.
            Console.CursorVisible = false;
            //Music
            bgMusic.SoundLocation = AppDomain.CurrentDomain.BaseDirectory + "\\hum.wav";
            bgMusic.PlayLooping();
            DisplayMainMenu();
            // Polls for keys every 20 ms rather than blocking, and handles all waiting keys before
            // each sleep.
            while (!quit)
            {
                while (Console.KeyAvailable)
                {
                    ConsoleKeyInfo keyin = Console.ReadKey(true);
                    switch (keyin.Key)
                    {
                        case ConsoleKey.D1: //play
                            // GameLoop returns when a round ends or Escape is pressed; the menu is
                            // redrawn either way, and if Escape set quit the outer loop then
                            // stops.
                            GameLoop();
                            DisplayMainMenu();
                            break;
                        case ConsoleKey.D2: //Instructs
                            // After the page is drawn, spins until any key arrives, then discards
                            // all waiting keys so the key that closed the page is not read again
                            // as a menu choice.
                            DisplayInstructions();
                            while (!Console.KeyAvailable);
                            while (Console.KeyAvailable) Console.ReadKey(true);
                            DisplayMainMenu();
                            break;
                        case ConsoleKey.D3: //Quit
                            quit = true;
                            break;
                        case ConsoleKey.Escape: //Escape
                            quit = true;
                            break;
                        default:
                            SetColor(ConsoleColor.Blue, ConsoleColor.White);
                            // Row 49 is the screen's bottom line; DrawStr keeps text off its last
                            // column.
                            DrawStr(0, 49, "Please press 1, 2, 3, or Escape");
                            break;
                    }
                }
                Thread.Sleep(20);
            }
            bgMusic.Stop();
            Console.BackgroundColor = ConsoleColor.Black;
        }
        //Draw main menu
        private static void DisplayMainMenu() {
            Console.BackgroundColor = ConsoleColor.Black;
            Console.ForegroundColor = ConsoleColor.Gray;
            Console.Clear();
            Console.CursorTop = 5;
            Console.CursorLeft = 5;

            //Red bg letters
            SetBG(ConsoleColor.Red);
            // Red rectangles followed by black ones cut out of them leave block lettering, so the
            // black pass has to come second.
            DrawRect(5, 5, 10, 6);
            DrawRect(7, 7, 8, 14);
            DrawRect(12, 5, 13, 14);
            DrawRect(16, 5, 17, 14);
            DrawRect(14, 9, 15, 10);
            DrawRect(19, 5, 24, 14);
            DrawRect(32, 5, 37, 14);
            DrawRect(39, 5, 44, 14);
            DrawRect(46, 5, 51, 6);
            DrawRect(48, 7, 49, 14);
            DrawRect(53, 5, 58, 14);

            //Black bg letters
            SetBG(ConsoleColor.Black);
            DrawRect(21, 7, 24, 8);
            DrawRect(21, 11, 24, 12);
            DrawRect(34, 7, 35, 8);
            DrawRect(34, 11, 37, 14);
            DrawRect(39, 7, 40, 12);
            DrawRect(43, 7, 44, 12);
            DrawRect(55, 7, 58, 8);
            DrawRect(53, 11, 56, 12);

            //Menu options
            Console.BackgroundColor = ConsoleColor.DarkBlue;
            Console.ForegroundColor = ConsoleColor.White;
            // Each menu option is a dark blue box three rows high with its label on the middle
            // row.
            DrawRect(60, 10, 76, 12);
            DrawStr(61, 11, "1. Play");
            DrawRect(60, 14, 76, 16);
            DrawStr(61, 15, "2. Instructions");
            DrawRect(60, 18, 76, 20);
            DrawStr(61, 19, "3. Quit");

            SetBG(ConsoleColor.Black);
            DrawStr(15, 40, "For best results and less flickers,");
            DrawStr(12, 42, "Please press Alt + Enter to go into fullscreen mode.");
        }
        //Displays Instructions
        private static void DisplayInstructions() {
            Console.BackgroundColor = ConsoleColor.Black;
            Console.ForegroundColor = ConsoleColor.Gray;
            Console.Clear();

            foreach (string s in new String[]{
                "The year is 438. You have been wrongly imprisioned by a despot. You were",
                "put in a place known only as \"The Pits\", a horror of a prision where all of",
                "the most violent offenders are kept. Unfortunately for you, a way to escape",
                "the prision was found, but only one prisioner will be able to use it. Now all",
                "the prisioners are killing each other, trying to be the only one left, the one",
                "who will escape. Will you escape unnoticed from the bloodbath, or will you be",
                "the last survivor, ir will you be trampled in the slaughter?",
                "",
                "Use the arrows or numpad to move.",
                "If you attack a prisioner by trying to move onto his square you damage him.",
                "However, the prisioners will also attack you.",
                "The bar on the bottom of the screen is your health.",
                "Grab the hearts to restore health.",
                "When it runs out, you lose.",
                "If you go to the blue escape path with no enemies within 3 squares, you win.",
                "",
                "Good luck."})
            Console.WriteLine(s);
        }
        //DrawMethods
        private static void DrawChar(int x, int y, char c) {
            // Writing the bottom-right cell of the 80 by 50 buffer would move the cursor past the
            // end and scroll the screen, so that cell is never drawn; positions outside the buffer
            // are dropped as well.
            if (x == 79 && y == 49) return;
            if (x < 0 || y < 0 || x >= Console.BufferWidth || y >= Console.BufferHeight) return;
            Console.CursorLeft = x;
            Console.CursorTop = y;
            Console.Write(Glyph(c));
        }
        /// <summary>
        /// Draws c at the new position and blanks the old one with a space in the current colors,
        /// as for a glyph moving one step.
        /// </summary>
        private static void DrawChar(int x, int y, char c, int oldx, int oldy) {
            DrawChar(x, y, c); DrawChar(oldx, oldy, ' ');
        }
        /// <summary>
        /// Fills the rectangle between (x0, y0) and (x1, y1), both corners included, with spaces in
        /// the current background; corners are clamped to the screen first and DrawPoint leaves out
        /// the bottom-right cell. DrawRect(60, 10, 76, 12) paints 17 columns by 3 rows.
        /// </summary>
        private static void DrawRect(int x0, int y0, int x1, int y1) {
            x0 = Math.Min(79, Math.Max(0, x0));
            x1 = Math.Min(79, Math.Max(0, x1));
            y0 = Math.Min(49, Math.Max(0, y0));
            y1 = Math.Min(49, Math.Max(0, y1));
            for (; y0 <= y1; y0++) {
                SetPos(x0, y0);
                for (int x = x0; x <= x1; x++) {
                    DrawPoint(x, y0);
                }
            }
        }
        private static void SetBG(ConsoleColor bg) {
            Console.BackgroundColor = bg;   
        }
        private static void SetColor(ConsoleColor bg, ConsoleColor fg) {
            Console.BackgroundColor = bg;
            Console.ForegroundColor = fg;
        }
        private static void SetPos(int x, int y) {
            Console.CursorLeft = x;
            Console.CursorTop  = y;
        }
        private static void DrawStr(int x, int y, string txt) {
            Console.CursorTop = y;
            Console.CursorLeft = x;
            // Text longer than the room left on the row is cut to end at column 78, or 77 on row
            // 49, so the cursor never wraps or scrolls; a 20-character string at x = 70 on row 49
            // keeps 8 characters.
            if (txt.Length > 80-x)
                Console.Write(txt.Substring(0, (y == 49 ? 78 : 79) - x));
            else
                Console.Write(txt);
        }
        /// <summary>
        /// Sets the background itself before writing the space and does no bounds check, so callers
        /// have to pass on-screen positions.
        /// </summary>
        private static void DrawPoint(int x, int y, ConsoleColor color) {
            Console.CursorLeft = x;
            Console.CursorTop = y;
            Console.BackgroundColor = color;
            Console.Write(' ');
        }
        private static void DrawPoint(int x, int y) {
            if (x == 79 && y == 49) return;
            if (x < 0 || y < 0 || x >= Console.BufferWidth || y >= Console.BufferHeight) return;
            Console.CursorLeft = x;
            Console.CursorTop = y;
            Console.Write(' ');
        }
        /// <summary>
        /// Draws a straight line of spaces in the current background by integer error stepping. A
        /// steep line has x and y swapped so the loop walks the longer axis, and the ends are
        /// ordered so x rises; error gains deltaY per column and y steps once twice the error
        /// reaches deltaX. From (0,0) to (4,2) it draws (0,0), (1,1), (2,1), (3,2), (4,2).
        /// </summary>
        private static void DrawLine(int x0, int y0, int x1, int y1) {
            bool steep = Math.Abs(y1 - y0) > Math.Abs(x1 - x0);
            if (steep) {
                int c = x0; x0 = y0; y0 = c;
                c = x1; x1 = y1; y1 = c;
            }
            if (x0 > x1) {
                int c = x0; x0 = x1; x1 = c;
                c = y0; y0 = y1; y1 = c;
            }
            int deltaX = x1 - x0;
            int deltaY = Math.Abs(y1 - y0);
            int error = 0;
            int ystep;
            int y = y0;
            if (y0 < y1) ystep = 1; else ystep = -1;
            for (int x = x0; x <= x1; x++) {
                if (steep) DrawPoint(y, x); else DrawPoint(x, y);
                error = error + deltaY;
                if (2 * error >= deltaX) {
                    y = y + ystep;
                    error = error - deltaX;
                }
            }
        }
        /// <summary>
        /// Traces a circle outline of radius r around (cx, cy) in the given background color. The
        /// four axis points come first; then for each step i the running y test decides when x
        /// shrinks by one, and each (i, x) pair is mirrored into all eight octants. The bound i
        /// &lt;= x is checked against the shrinking x, so the loop stops where the octants meet
        /// near the diagonal.
        /// </summary>
        private static void DrawCircle(int cx, int cy, int r, ConsoleColor color) {
            Console.BackgroundColor = color;
            int x = r, y = -r, err = -1;
            DrawPoint(cx, cy + x);
            DrawPoint(cx, cy - x);
            DrawPoint(cx, cy + x);
            DrawPoint(cx, cy - x);
            DrawPoint(cx - x, cy);
            DrawPoint(cx - x, cy);
            DrawPoint(cx + x, cy);
            DrawPoint(cx + x, cy);
            for (int i = 1; i <= x; i++) {
                err += 2;
                y += err;
                if (y >= 0) {
                    x--;
                    y += -(x << 1);
                }

                DrawPoint(cx + i, cy + x);
                DrawPoint(cx + i, cy - x);
                DrawPoint(cx - i, cy + x);
                DrawPoint(cx - i, cy - x);

                DrawPoint(cx - x, cy + i);
                DrawPoint(cx - x, cy - i);
                DrawPoint(cx + x, cy + i);
                DrawPoint(cx + x, cy - i);
            }
        }
        /// <summary>
        /// Draws one animation frame of rings at radii frame, frame - ringspace and so on down to
        /// zero; a ring's color comes from its radius divided by colorspace, running white, yellow,
        /// red, dark red, then black. Before each ring the circle one step inward is painted black.
        /// </summary>
        private static void DrawShockwave(int cx, int cy, int ringspace, int colorspace, int frame) {
            // Past the fourth color band the frame folds back so the pattern repeats every
            // ringspace frames: with ringspace 3 and colorspace 2, frame 20 becomes 8 + 2 = 10,
            // giving rings 10, 7, 4 and 1 in black, dark red, red and white.
            if (frame > 4 * colorspace)
                frame = 4 * colorspace + frame % ringspace;
            ConsoleColor color;
            for (int f = frame; f >= 0; f -= ringspace) {
                switch (f / colorspace) {
                    case 0:
                        color = ConsoleColor.White;
                        break;
                    case 1:
                        color = ConsoleColor.Yellow;
                        break;
                    case 2:
                        color = ConsoleColor.Red;
                        break;
                    case 3:
                        color = ConsoleColor.DarkRed;
                        break;
                    default:
                        color = ConsoleColor.Black;
                        break;
                }
                if (f != 0) DrawCircle(cx, cy, f - 1, ConsoleColor.Black);
                DrawCircle(cx, cy, f, color);
            }
        }
        /// <summary>
        /// Shows all 256 character codes in a 16 by 16 grid, two columns per cell, with hexadecimal
        /// labels on all four sides, and the 16 console background colors along row 21.
        /// </summary>
        private static void DisplayPallete() {
            Console.BackgroundColor = ConsoleColor.Black;
            Console.Clear();
            Console.ForegroundColor = ConsoleColor.Gray;
            for (int i = 0; i < 256; i++) {
                Console.CursorLeft = 2 + i % 16 * 2;
                Console.CursorTop = 2 + i / 16;
                Console.Write((char)i);
            }
            Console.CursorTop = 21;
            for (int i = 0; i < 16; i++) {
                Console.CursorLeft = 2 + i * 2;
                Console.BackgroundColor = (ConsoleColor)i;
                Console.Write(' ');
            }
            Console.BackgroundColor = ConsoleColor.Black;
            Console.ForegroundColor = ConsoleColor.White;
            for (int i = 0; i < 16; i++) {
                string str = string.Format("{0:x}", i);
                Console.CursorTop = 2 + i;
                Console.CursorLeft = 0;
                Console.Write(str);
                Console.CursorLeft = 2 + 2 * i;
                Console.CursorTop = 0;
                Console.Write(str);
                Console.CursorTop = 2 + i;
                Console.CursorLeft = 34;
                Console.Write(str);
                Console.CursorLeft = 2 + 2 * i;
                Console.CursorTop = 19;
                Console.Write(str);
            }
        }
        //Game
        private static void GameLoop() {
            //Make the map
            MakeMap();
            //Make enemies
            Enemies = new LinkedList<Actor>();
            PlayerWon = false;
            // Thirty prisoners are placed for j from 30 down to 1, then the player for j = 0; a
            // spot is redrawn until its tile is floor, lake or pool and no prisoner already stands
            // there. The player's column is drawn from 1 or 2 only, keeping him at the left edge,
            // far from the exit on the right.
            for (int j = 30; j >= 0; j--) {
                int px, py;
                while (true) {
                    px = Rng.Next(1, j == 0 ? 3 : 78);
                    py = Rng.Next(1, 46);
                    int t = map[px, py];
                    if (t != 0 && t != 2 && t != 3) continue;
                    bool found = false;
                    foreach (Actor p in Enemies)
                        if (p.x == px && p.y == py) found = true;
                    if (!found) break;
                }
                if (j == 0) {
                    player = new Actor(px, py);
                    // The player starts at 8 health, four times a prisoner's 2, and 8 fills the
                    // health bar.
                    player.Health = 8;
                    SetColor(ConsoleColor.Black, ConsoleColor.Yellow);
                    DrawChar(px, py, (char)2);
                } else {
                    Enemies.AddFirst(new LinkedListNode<Actor>(new Actor(px, py)));
                    SetColor(ConsoleColor.Black, ConsoleColor.Magenta);
                    DrawChar(px, py, (char)(21));
                }
            }
            // HealthBar reads player, so it can run only after the player is placed.
            HealthBar();
            //Game
            int mspt = 100;
            isDone = false;
            // Each pass waits until tick + 100 ms and then moves tick forward by exactly 100, so a
            // slow pass is made up on the next one instead of pushing the schedule later.
            int tick = Environment.TickCount;
            while (!isDone) {
                //Input
                ConsoleKeyInfo ki = new ConsoleKeyInfo();
                // All keys waiting since the last tick are handled, so several arrow presses can
                // move the player several squares in one tick; once isDone is set the prisoners
                // skip their step.
                while (Console.KeyAvailable) {
                    ki = Console.ReadKey(true);
                    if (ki.Key == ConsoleKey.Escape) {
                        quit = true;
                        isDone = true;
                    } else if (ki.Key == ConsoleKey.RightArrow) {
                        PlayerMove(player.x + 1, player.y);
                    } else if (ki.Key == ConsoleKey.LeftArrow) {
                        PlayerMove(player.x - 1, player.y);
                    } else if (ki.Key == ConsoleKey.UpArrow) {
                        PlayerMove(player.x, player.y - 1);
                    } else if (ki.Key == ConsoleKey.DownArrow) {
                        PlayerMove(player.x, player.y + 1);
                    }
                }
                //Prisoners
                if (!isDone) EnemiesMove();

                //Sleep
                while (tick + mspt > Environment.TickCount) Thread.Sleep(0);
                tick += mspt;
            }
            // The end box is shown only when the round ended by play rather than by Escape.
            if (!quit) {
                if (PlayerWon) {
                    SetColor(ConsoleColor.Blue, ConsoleColor.White);
                    DrawRect(25, 22, 55, 28);
                    DrawStr(30, 25, "YOU R T3H WINNAR!!!");
                } else {
                    SetColor(ConsoleColor.Red, ConsoleColor.White);
                    DrawRect(30, 22, 50, 28);
                    DrawStr(36, 25, "GAME OVER!");
                }
                // The pauses and the key flush stop keys pressed during the last moves from
                // dismissing the box at once; then it waits for a fresh key.
                Thread.Sleep(500);
                while (Console.KeyAvailable) Console.ReadKey(true);
                Thread.Sleep(500);
                while (!Console.KeyAvailable);
                while (Console.KeyAvailable) Console.ReadKey(true);
            }
        }
        //Player move
        public static void PlayerMove(int nx, int ny) {
            // The map edges are wall (1) or broken wall (6), which return early here, except the
            // escape tile (5) on the right edge: the player can stand on it, and a step past it off
            // the grid counts as wall.
            int tile = nx < map.GetLength(0) ? map[nx, ny] : 1;
            // Lake, pool, heart and floor can be walked on.
            if (tile == 1 || tile == 6) return;
            // count ends as the Manhattan distance from the target square to the nearest living
            // prisoner; it starts at 10000, so with no living prisoner the exit is always open.
            // Moving onto a living prisoner attacks him instead and the player stays put.
            int count = 10000;
            foreach (Actor p in Enemies) {
                if (p.Health == 0)
                    continue;
                if (p.x == nx && p.y == ny) {
                    HitEnemy(p);
                    return;
                }
                count = Math.Min(count, Math.Abs(nx - p.x) + Math.Abs(ny - p.y));
            }
            // With the exit at (79, epy) and a prisoner at (77, epy + 1), the distance is 2 + 1 =
            // 3, so the player steps onto the exit without winning; a further step right meets the
            // off-grid wall, so he has to step left and back on to try again.
            if (tile == 5 && count > 3) {
                PlayerWon = true;
                isDone = true;
            } else {
                // A heart restores 4 health capped at 8, so from 6 it gives 8; it is used up and
                // becomes floor only when the player is below 8, otherwise it stays and is redrawn
                // when he leaves.
                if (tile == 4 && player.Health < 8) {
                    player.Health = Math.Min(8, player.Health + 4);
                    map[nx, ny] = 0;
                    HealthBar();
                }
                // The square being left is redrawn from map before the player glyph moves, which
                // restores a heart or pool beneath him.
                DrawMapTile(player.x, player.y);
                player.x = nx;
                player.y = ny;
                SetColor(ConsoleColor.Black, ConsoleColor.Yellow);
                // Below 4 health the player is drawn with a different glyph.
                DrawChar(nx, ny, (char)(player.Health >= 4 ? 2 : 1));
            }

        }
        //Prisoners move
        public static void EnemiesMove() {
            // Each living prisoner steps one square in a random direction by the rules PlayerMove
            // uses: walls and broken walls block him, and so does the escape tile, which is the
            // player's alone. A step onto the player or onto another living prisoner hits that one
            // for 1 health instead of moving.
            foreach (Actor p in Enemies) {
                if (p.Health == 0)
                    continue;
                // d picks right, left, down or up with equal chance; every border cell is wall,
                // broken wall or escape, all of which block prisoners, and they start inside, so
                // nx and ny stay on the grid.
                int d = Rng.Next(4);
                int nx = p.x + (d == 0 ? 1 : d == 1 ? -1 : 0);
                int ny = p.y + (d == 2 ? 1 : d == 3 ? -1 : 0);
                int tile = map[nx, ny];
                if (tile == 1 || tile == 6 || tile == 5) continue;
                // Several prisoners can hit the player in one tick.
                if (nx == player.x && ny == player.y) {
                    player.Health--;
                    HealthBar();
                    SetColor(ConsoleColor.Black, ConsoleColor.Yellow);
                    DrawChar(nx, ny, (char)(player.Health >= 4 ? 2 : 1));
                    if (player.Health == 0) isDone = true;
                    continue;
                }
                Actor hit = null;
                // Dead prisoners are passed over, so a prisoner may walk onto the pool where
                // another died.
                foreach (Actor q in Enemies)
                    if (q.Health > 0 && q.x == nx && q.y == ny) hit = q;
                if (hit != null) {
                    HitEnemy(hit);
                    continue;
                }
                DrawMapTile(p.x, p.y);
                p.x = nx;
                p.y = ny;
                // A hurt prisoner keeps the look HitEnemy gives him.
                if (p.Health < 2) {
                    SetColor(ConsoleColor.Black, ConsoleColor.DarkMagenta);
                    DrawChar(nx, ny, (char)(15));
                } else {
                    SetColor(ConsoleColor.Black, ConsoleColor.Magenta);
                    DrawChar(nx, ny, (char)(21));
                }
            }
        }
        //A prisoner loses 1 health: a hurt one is drawn as 15, a dead one leaves a pool (3)
        private static void HitEnemy(Actor p) {
            // Prisoners start at 2 health, so the first hit gives the hurt glyph and the second
            // kills; the pool tile written at the death square covers his glyph and can be walked
            // on. The dead Actor keeps its position, but every search skips Health 0.
            p.Health--;
            if (p.Health == 0) {
                map[p.x, p.y] = 3;
                DrawMapTile(p.x, p.y);
            } else {
                SetColor(ConsoleColor.Black, ConsoleColor.DarkMagenta);
                DrawChar(p.x, p.y, (char)(15));
            }
        }
        //Map Methods
        public static void DrawMapTile(int x, int y) {
            // Draws one cell purely from map and the three tile tables; callers use it to restore
            // whatever an actor leaves behind.
            Console.CursorTop = y; Console.CursorLeft = x;
            int t = map[x, y];
            Console.BackgroundColor = tileBG[t];
            Console.ForegroundColor = tileFG[t];
            Console.Write(Glyph(tileChar[t]));
        }
        private static void HealthBar() {
            //Health bar
            SetBG(ConsoleColor.Green);
            Console.CursorTop = 49; Console.CursorLeft = 0;
            for (int x = 0; x < 79; x++) {
                // Each health point is ten green cells along row 49 and the rest is black,
                // stopping at column 78 to keep off the bottom-right cell: 5 health gives 50 green
                // and 29 black.
                if (x >= 10 * player.Health) SetBG(ConsoleColor.Black);
                Console.Write(' ');
            }
        }
        private static void MakeMap() {
            // With 48 rows the grid leaves screen rows 48 and 49 free for the health bar and
            // messages. Later steps overwrite earlier ones, so the order sets priority: lake and
            // pools, border, hearts, solid walls, broken walls on the border, and the exit last.
            map = new int[80, 48];
            //Lake
            int numP = Rng.Next(20, 40);
            for (int i = 0; i < numP; i++) {
                int size = Rng.Next(1, 5); int mod = Rng.Next(2, 5);
                int px = Rng.Next(1, 78); int py = Rng.Next(1, 46);
                // Each blob scatters 4 * size * size / mod lake cells at offsets from -size to
                // size - 1 around its centre, clamped to x 0 to 78 and y 0 to 46; size 3 with mod
                // 2 gives 18 cells in a 6 by 6 square. Cells can repeat, and the border pass
                // covers any on the edge.
                for (int j = 0; j < 4 * size * size / mod; j++) {
                    map[Math.Max(0, Math.Min(78, px + Rng.Next(-size, size))), Math.Max(0, Math.Min(46, py + Rng.Next(-size, size)))] = 2;
                }
                // Half of the blob centres become a pool.
                if (Rng.Next(2) == 0)
                    map[px, py] = 3;
            }
            //Outer walls
            for (int x = 0; x < 80; x++) {
                map[x, 0] = 1;
                map[x, 47] = 1;
            }
            for (int y = 1; y < 47; y++) {
                map[0, y] = 1;
                map[79, y] = 1;
            }
            //Hearts
            for (int i = 0; i < 25; i++) {
                // Hearts may land on the same cell or be covered by a later wall, so fewer than 25
                // can remain.
                map[Rng.Next(1, 78), Rng.Next(1, 46)] = 4;
            }
            //Walls
            //Solid Walls
            for (int i = 0; i < 50; i++) {
                // With chance 5 in 13 hori is true and the segment runs along y; otherwise it runs
                // along x. The start is chosen so the segment ends by column 77 or row 45, inside
                // the border.
                bool hori = Rng.Next(13) < 5;
                int size = Rng.Next(3, 10);
                int wx = Rng.Next(1, 79 - (hori ? 1 : size));
                int wy = Rng.Next(1, 47 - (hori ? size : 1));
                for (int j = 0; j < size; j++) {
                    map[wx+(hori?0:j), wy+(hori?j:0)] = 1;
                }
            }
            //Broken Walls
            for (int i = 0; i < 30; i++) {
                // Broken walls replace border cells only: with chance 5 in 13 on the left or right
                // column, otherwise on the top or bottom row.
                if (Rng.Next(13) < 5)
                    map[Rng.Next(2)==0?0:79, Rng.Next(1, 46)] = 6;
                else
                    map[Rng.Next(1, 78), Rng.Next(2) == 0 ? 0 : 47] = 6;
            }
            //Escape
            int epy = Rng.Next(5, 40);
            while (map[78, epy] == 1) epy = Rng.Next(5, 40);
            // The row, between 5 and 39, was redrawn until the cell just inside at column 78 is
            // not a solid wall, so the exit is not sealed from that side; the exit then replaces
            // the border cell at column 79, even a broken wall.
            map[79, epy] = 5;
            //Draw Map
            for (int x = 0; x < 80; x++) {
                // Every cell is drawn once here; afterward only changed cells are redrawn.
                for (int y = 0; y < 48; y++)
                    DrawMapTile(x, y);
            }
        }
    }
    //Actor - a prisoner on the map
    public class Actor
    {
        /// <summary>
        /// x is the console column and y the row, matching the map indices.
        /// </summary>
        public int x, y;
        /// <summary>
        /// Zero means dead for a prisoner and ends the round for the player.
        /// </summary>
        public int Health;

        public Actor(int x_, int y_)
        {
            this.x = x_;
            this.y = y_;
            // Every actor starts at 2; GameLoop raises the player to 8.
            this.Health = 2;
        }

    }
}
