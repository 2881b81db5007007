/*
 * Runs a console game on an 80 by 50 tile grid. Main shows a title map and waits for Enter, then
 * clears the objects, creates the player and loads the level. Each frame it reads arrow keys,
 * draws the map and then the objects, and updates every object. The game ends on Escape, on the
 * player's death, or when GameWorld.mAllStars is empty. LoadMap fills the shared static map and
 * creates Star and Enemy1 objects, which register themselves in GameObject's static list. Each
 * frame checks collisions before any object moves, and objects marked Dead are removed at the end
 * of that update pass.
 */
using System;
using System.Collections.Generic;

namespace CSConsoleGame
{
	/// <summary>
	/// One screen cell: a glyph byte, foreground and background colour values, and whether the
	/// player or an enemy may step onto it.
	/// </summary>
	struct Tile
	{
		public byte ch, fg, bg;
		public bool mov;

		/// <summary>
		/// The constructor always sets mov to true, so walls are made by clearing it afterwards.
		/// </summary>
		public Tile(byte c, byte f, byte b)
		{
			ch = c; fg = f; bg = b;
			mov = true;
		}

		/// <summary>
		/// Packs both colours into one attribute byte as 16*bg+fg, so bg=3 and fg=9 give 57. The
		/// packing only holds while both values stay below 16.
		/// </summary>
		public void Blit(int x, int y)
		{
			ConsoleLib.ConsoleLib.SetCC(x, y, ch, (byte)(16 * bg + fg));
		}
	}

	class GameWorld
	{
		/// <summary>
		/// Indexed [x, y] with 80 columns and 50 rows, matching Program.width and height. Drawing,
		/// movement checks and the star counter all share it.
		/// </summary>
		public static Tile[,] map = new Tile[80, 50];
		public static int stars = 0;
		/// <summary>
		/// Holds the stars not yet collected. A Star removes itself when it meets the player, and
		/// Main treats an empty list as the win.
		/// </summary>
		public static LinkedList<Star> mAllStars = new LinkedList<Star>();

		/// <summary>
		/// Draws row by row and runs before GameObject.DrawAll each frame, so objects paint over
		/// the tiles.
		/// </summary>
		public static void DrawMap()
		{
			for (int y = 0; y < map.GetLength(1); y++)
			{
				for (int x = 0; x < map.GetLength(0); x++)
				{
					map[x, y].Blit(x, y);
				}
			}
		}

		/// <summary>
		/// The file has five header lines: width, height, random star count, random enemy count and
		/// random wall count. Then come h rows, each at least w characters long. A space is floor,
		/// '1' a wall, '2' a star, '3' an enemy and '9' a player glyph; any other character is
		/// drawn as itself in colour 7.
		/// </summary>
		public static void LoadMap(string file)
		{
			stars = 0;
			try
			{
				System.IO.StreamReader sr = new System.IO.StreamReader(file);
				using (sr)
				{
					string line = sr.ReadLine();

					// Split('#')[0] keeps the text before the first '#', so "80#width" parses as
					// 80. Text that isn't a number throws FormatException.
					int w = int.Parse(line.Split('#')[0]);
					line = sr.ReadLine();
					int h = int.Parse(line.Split('#')[0]);
					line = sr.ReadLine();
					int stars = int.Parse(line.Split('#')[0]);
					line = sr.ReadLine();
					int enmy = int.Parse(line.Split('#')[0]);
					line = sr.ReadLine();
					int rand = int.Parse(line.Split('#')[0]);

					// One Tile is reused for every cell, and each switch branch sets all four of
					// its fields.
					Tile temp = new Tile(0, 0, 0);
					temp.bg = 0;
					temp.fg = 0;
					temp.ch = 0;

					for (int y = 0; y < h; y++)
					{
						line = sr.ReadLine();

						for (int x = 0; x < w; x++)
						{
							// A row shorter than w throws here, and the catch below passes it on.
							byte letter = (byte)(line[x]);

							switch (letter)
							{
								case (byte)' ':
									temp.ch = (byte)' ';
									temp.bg = 0;
									temp.fg = 0;
									temp.mov = true;
									break;
								case (byte)'1':
									temp.ch = 177;
									temp.fg = 9;
									temp.bg = 3;
									temp.mov = false;
									break;
								case (byte)'2':
									temp.ch = (byte)' ';
									temp.fg = 0;
									temp.bg = 8;
									temp.mov = true;
									new Star(x, y);
									mAllStars.AddFirst(new Star(x, y));
									break;
								case (byte)'3':
									temp.ch = (byte)' ';
									temp.fg = 0;
									temp.bg = 0;
									temp.mov = true;
									new Enemy1(x, y);
									break;
								case (byte)'9':
									temp.ch = 2;
									temp.fg = 14;
									temp.bg = 0;
									temp.mov = true;
									break;
								default:
									temp.ch = letter;
									temp.fg = 7;
									temp.bg = 0;
									temp.mov = true;
									break;
							}

							// Each cell gets a copy of temp.
							map[x, y] = temp;
						}
					}

					// Next's upper bound is exclusive, so x runs from 1 to 77 and y from 1 to 46.
					// The border and the bottom status row are never touched. Repeated picks can
					// land on the same cell, which gives fewer walls.
					while (rand > 0)
					{
						int x = Program.rand.Next(1, 78);
						int y = Program.rand.Next(1, 47);

						map[x, y].ch = 177;
						map[x, y].fg = 9;
						map[x, y].bg = 3;
						map[x, y].mov = false;

						rand--;
					}

					// This runs after the walls, and the cell is reset to walkable floor, so an
					// enemy never starts inside a random wall.
					while (enmy > 0)
					{
						int x = Program.rand.Next(1, 78);
						int y = Program.rand.Next(1, 47);

						new Enemy1(x, y);

						map[x, y].ch = (byte)' ';
						map[x, y].fg = 0;
						map[x, y].bg = 0;
						map[x, y].mov = true;

						enmy--;
					}

					while (stars > 0)
					{
						int x = Program.rand.Next(1, 78);
						int y = Program.rand.Next(1, 47);

						mAllStars.AddFirst(new Star(x, y));

						map[x, y].ch = (byte)' ';
						map[x, y].fg = 0;
						map[x, y].bg = 8;
						map[x, y].mov = true;

						stars--;
					}
				}

				sr.Close();

				// Sets the bottom-row counter as soon as the map is loaded.
				UpdateStars();
			}
			catch (Exception e)
			{
				// A map that can't be read stops the game instead of leaving it half loaded
				throw new Exception("Can't load the map " + file + ": " + e.Message, e);
			}

		}

		/// <summary>
		/// Writes the count as three decimal digits in cells 13 to 15 of the bottom row. For 142
		/// that is 142/100=1, 142/10%10=4 and 142%10=2. Only counts up to 999 come out as digits.
		/// </summary>
		public static void UpdateStars()
		{
			int stars = mAllStars.Count;

			map[13, 49].ch = (byte)('0' + stars / 100);
			map[14, 49].ch = (byte)('0' + stars / 10 % 10);
			map[15, 49].ch = (byte)('0' + stars % 10);

			map[13, 49].fg = 7;
			map[13, 49].bg = 0;

			map[14, 49].fg = 7;
			map[14, 49].bg = 0;

			map[15, 49].fg = 7;
			map[15, 49].bg = 0;
		}
	}

	class GameObject
	{
		/// <summary>
		/// Objects marked Dead are gathered here and removed after the loop, because removing from
		/// mAllObjects inside its own foreach would throw InvalidOperationException.
		/// </summary>
		protected static LinkedList<GameObject> mDeadObjects = new LinkedList<GameObject>();
		protected static LinkedList<GameObject> mAllObjects = new LinkedList<GameObject>();

		public int x, y;
		public bool Dead = false;
		public Tile Ch;

		/// <summary>
		/// The base constructor runs before the subclass body, and every object joins mAllObjects
		/// here. So new Enemy1(x, y) puts an enemy in the game even when the result is discarded,
		/// and subclasses overwrite the default glyph.
		/// </summary>
		public GameObject()
		{
			Ch.ch = 1;
			Ch.fg = 9;
			Ch.bg = 0;
			x = 0;
			y = 0;

			mAllObjects.AddLast(this);
		}

		public static bool HasObject(int x, int y)
		{
			foreach (GameObject G in mAllObjects)
				if (G.x == x && G.y == y)
					return true;
			return false;
		}

		/// <summary>
		/// Enemy1 uses this check, so an enemy turns at stars and at other enemies but walks into
		/// the player.
		/// </summary>
		public static bool HasObjectBesidesPlayer(int x, int y)
		{
			foreach (GameObject G in mAllObjects)
				if (G.x == x && G.y == y && !(G is Character))
					return true;
			return false;
		}

		protected virtual void OnCollision(GameObject obj)
		{
		}

		protected virtual void Update(int dt)
		{
		}

		public static void DrawAll()
		{
			foreach (GameObject obj in mAllObjects)
				obj.Ch.Blit(obj.x, obj.y);
		}

		/// <summary>
		/// Every ordered pair that shares a cell gets OnCollision, so each side sees the other.
		/// This runs before Update, so it tests the positions left by the previous frame.
		/// </summary>
		public static void UpdateAll(int dt)
		{
			foreach (GameObject A in mAllObjects)
			{
				foreach (GameObject B in mAllObjects)
				{
					if (A != B && A.x == B.x && A.y == B.y)
						A.OnCollision(B);
				}
			}

			// Objects killed during the collision pass above are removed in this same call.
			foreach (GameObject G in mAllObjects)
			{
				G.Update(dt);
				if (G.Dead == true)
					mDeadObjects.AddFirst(G);
			}

			foreach (GameObject G in mDeadObjects)
				mAllObjects.Remove(G);

			mDeadObjects.Clear();
		}

		public static void DeleteAll()
		{
			mAllObjects.Clear();
		}
	}

	class Program
	{
		public static bool isRunning = true;
		/// <summary>
		/// time holds the tick count of the previous frame, and dt is the milliseconds between
		/// frames, starting at 1.
		/// </summary>
		public static int time = Environment.TickCount;
		public static int dt = 1;

		public static int width = 80;
		public static int height = 50;

		public static string title = "Awesome CS Console Game";

		public static Random rand = new Random();

		static void Main(string[] args)
		{
			Console.CursorVisible = false;

			ConsoleLib.ConsoleLib.InitConsole(title, width, height);

			int frameCount = 0;
			int initFPS = Environment.TickCount;

			// Title screen time
			GameWorld.LoadMap("intro.txt");
			GameWorld.DrawMap();
			GameObject.DrawAll();
			ConsoleLib.ConsoleLib.UpdateConsole();
			Console.ReadLine();

			// Removes the title screen's objects before the player is created. The player's start
			// cell (5, 5) isn't checked against the map.
			GameObject.DeleteAll();

			// Initialize player
			Character character = new Character(5, 5);

			// Initialize game
			GameWorld.LoadMap("level.txt");

			// Main loop
			while (isRunning)
			{
				// Input
				while (Console.KeyAvailable)
				{
					// Several presses in one frame add up in ud and lr, but Character.Update moves
					// only one step, by their sign.
					ConsoleKeyInfo key = Console.ReadKey(true);

					switch (key.Key)
					{
						case ConsoleKey.Escape:
							isRunning = false;
							break;

						case ConsoleKey.UpArrow:
							character.ud--;
							break;
						case ConsoleKey.DownArrow:
							character.ud++;
							break;
						case ConsoleKey.LeftArrow:
							character.lr--;
							break;
						case ConsoleKey.RightArrow:
							character.lr++;
							break;

						case ConsoleKey.Spacebar:
							break;
						case ConsoleKey.PageUp:
							break;
						case ConsoleKey.PageDown:
							break;
						case ConsoleKey.End:
							break;
						case ConsoleKey.Home:
							break;
					}
				}

				// Formulas
				GameWorld.DrawMap();
				GameObject.DrawAll();
				GameWorld.UpdateStars();
				ConsoleLib.ConsoleLib.UpdateConsole();

				// This runs after drawing, so the screen shows positions from before this frame's
				// moves.
				GameObject.UpdateAll(dt);

				if (GameWorld.mAllStars.Count == 0)
				{
					Console.Title = "You win!";
					ConsoleLib.ConsoleLib.ForceUpdate();
					Console.SetCursorPosition(0, 0);
					Console.ForegroundColor = ConsoleColor.White;
					Console.BackgroundColor = ConsoleColor.Black;
					Console.WriteLine("You collected all the starstuff!");
					Console.WriteLine("Now you can return to your homeland and live happily ever after!");
					Console.WriteLine("Good job; you won the game.");
					Console.Beep(440, 100);
					System.Threading.Thread.Sleep(50);
					Console.Beep(440, 20);
					System.Threading.Thread.Sleep(20);
					Console.Beep(440, 20);
					System.Threading.Thread.Sleep(50);
					Console.Beep(466, 100);
					System.Threading.Thread.Sleep(50);
					Console.Beep(440, 100);
					System.Threading.Thread.Sleep(50);
					Console.Beep(466, 100);
					System.Threading.Thread.Sleep(50);
					Console.Beep(523, 1000);
					isRunning = false;
					Console.WriteLine("(Press Enter to exit.)");
					Console.ReadLine();
				}

				dt = Environment.TickCount - time;
				time += dt;

				frameCount++;

				System.Threading.Thread.Sleep(80);
			}

			// Gives frames per second as frames*1000 divided by the elapsed ms; 120 frames over
			// 10000 ms gives 12.
			frameCount = (int)((float)frameCount * 1000);
			frameCount /= (Environment.TickCount - initFPS);
			Console.WriteLine();
			Console.WriteLine("Average FPS: {0}", frameCount);

			ConsoleLib.ConsoleLib.QuitConsole();
		}
	}

	class Character : GameObject
	{
		public int ud = 0;
		public int lr = 0;

		public Character(int mx, int my)
		{
			Ch.ch = 2;
			Ch.fg = 14;
			Ch.bg = 0;
			x = mx;
			y = my;
		}

		protected override void OnCollision(GameObject obj)
		{
			if (obj is Enemy1)
			{
				// The glyph byte also serves as health. It starts at 2, so two enemy hits end the
				// game. Enemy1 marks itself Dead on the same contact, so each enemy hits only
				// once.
				Ch.ch--;
				if (Ch.ch == 0)
				{
					ConsoleLib.ConsoleLib.UpdateConsole();
					Console.SetCursorPosition(0, 0);
					Console.ForegroundColor = ConsoleColor.White;
					Console.BackgroundColor = ConsoleColor.Black;
					Console.WriteLine("You were killed by the evil aliens.");
					Console.WriteLine("Now your people are doomed.");
					Console.WriteLine("Good job, loser.");
					Console.Title = "You lose!";
					Console.Beep(110, 100);
					System.Threading.Thread.Sleep(150);
					Console.Beep(104, 100);
					System.Threading.Thread.Sleep(150);
					Console.Beep(98, 1000);
					Program.isRunning = false;
					Console.WriteLine("(Press Enter to exit.)");
					Console.ReadLine();
				}
				else
				{
					Console.Beep(880, 200);
				}
			}

			base.OnCollision(obj);
		}

		protected override void Update(int dt)
		{
			base.Update(dt);

			// Moves at most one cell per axis each frame, horizontal first, and only onto a tile
			// whose mov is true. The input is cleared whether or not the step happened.
			if (lr != 0)
			{
				if (GameWorld.map[x + Math.Sign(lr), y].mov)
				{
					x += Math.Sign(lr);
				}

				lr = 0;
			}

			if (ud != 0)
			{
				if (GameWorld.map[x, y + Math.Sign(ud)].mov)
				{
					y += Math.Sign(ud);
				}

				ud = 0;
			}
		}
	}

	class Star : GameObject
	{
		public Star(int mx, int my)
		{
			Ch.ch = 15;
			Ch.bg = 8;
			Ch.fg = 11;
			x = mx;
			y = my;
		}

		/// <summary>
		/// Leaves mAllStars at once, and mAllObjects at the end of this UpdateAll.
		/// </summary>
		protected override void OnCollision(GameObject obj)
		{
			if (obj is Character)
			{
				Dead = true;
				GameWorld.mAllStars.Remove(this);
			}

			base.OnCollision(obj);
		}
	}

	class Enemy1 : GameObject
	{
		/// <summary>
		/// From NextX and NextY: 0 is +x, 1 is -y, 2 is -x and 3 is +y.
		/// </summary>
		public int dir = 0;

		public Enemy1(int mx, int my)
		{
			x = mx;
			y = my;
			Ch.ch = 21;
			Ch.bg = 0;
			Ch.fg = 12;
		}

		public int NextX
		{
			get
			{
				return x + (dir == 0 ? 1 : (dir == 2 ? -1 : 0));
			}
		}

		public int NextY
		{
			get
			{
				return y + (dir == 1 ? -1 : (dir == 3 ? 1 : 0));
			}
		}

		/// <summary>
		/// Steps one cell if the next cell is walkable and holds no non-player object. Otherwise it
		/// only turns to the next direction and tries again next frame; dir 3 wraps to 0.
		/// </summary>
		protected override void Update(int dt)
		{
			if (!HasObjectBesidesPlayer(NextX, NextY) && GameWorld.map[NextX, NextY].mov)
			{
				x = NextX;
				y = NextY;
			}
			else
			{
				dir++;
				if (dir >= 4)
					dir -= 4;
			}
		}

		/// <summary>
		/// An enemy that touches the player is removed at the end of this update pass.
		/// </summary>
		protected override void OnCollision(GameObject obj)
		{
			if (obj is Character)
				Dead = true;

			base.OnCollision(obj);
		}
	}
}
