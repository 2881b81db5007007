/*
 * Runs the tire-changing play screen. Init places the road dashes, car, player and four loose
 * tires, gives each a collision Rect by hand, and paints the static background. Each Update reads
 * at most one key and moves the player's Rect before its position, undoing the move on a
 * collision. A tire touching the player is dragged along with it. A tire that lands on a wanted
 * slot next to the car is killed and that slot's NeedTires flag is cleared. Once no flag is left,
 * the screen switches to RoundScreen, whose Init sets the flags for the next round.
 */
using System;
using CGE;

namespace ThePits
{
	public class PitScreen : GameScreen
	{
		private Rect sidewalkLeftRect;
		private Rect sidewalkRightRect;

        AnimatedObject yellowDashes;
        Animation yellowDashesAnim;

        GameObject car;
        Animation carAnimIdle;

        GameObject player;
        Animation playerAnimIdle;

        /// <summary>
        /// Target areas around the car; tireRects[i] is the slot for NeedTires[i], and any of the
        /// four tires can fill any slot.
        /// </summary>
        Rect[] tireRects = new Rect[4];
        GameObject[] tires = new GameObject[4];
        Animation tireAnimIdle;

        /// <summary>
        /// True means slot i still wants a tire; RoundScreen writes these before switching here.
        /// </summary>
        public bool[] NeedTires = new bool[4];

		public override void Init()
		{
			// Game variables that need to be initialized
			sidewalkLeftRect = new Rect();
			// The sidewalks are only painted by DrawBackground; ObjectCollideBackground tests the
			// console buffer edges, not these rectangles.
			sidewalkLeftRect.Left = 0;
			sidewalkLeftRect.Right = 5;
			sidewalkLeftRect.Top = 0;
			sidewalkLeftRect.Bottom = 50;

			sidewalkRightRect = new Rect();
			sidewalkRightRect.Left = 50;
			sidewalkRightRect.Right = 79;
			sidewalkRightRect.Top = 0;
			sidewalkRightRect.Bottom = 50;

            yellowDashesAnim = new Animation("..\\..\\Data\\Animations\\YellowDashes.xml");
            carAnimIdle = new Animation("..\\..\\Data\\Animations\\CarIdle.xml");
            playerAnimIdle = new Animation("..\\..\\Data\\Animations\\PlayerIdle.xml");
            tireAnimIdle = new Animation("..\\..\\Data\\Animations\\TireIdle.xml");

            yellowDashes = new AnimatedObject();
            yellowDashes.PlayAnimation(yellowDashesAnim);
            yellowDashes.PosX = 48;
            yellowDashes.Layer = 0;

            car = new GameObject();
            car.PlayAnimation(carAnimIdle);
            car.PosX = 30;
            car.PosY = 25;
            car.Layer = 0;
            // Starts from the car's position with a 13 by 16 box, then widens it by one column and
            // raises its top by 6 and its bottom by 7. The same box is filled gray in the
            // background and blocks the player.
            car.Rect = new Rect(car.PosX, car.PosY, 13, 16);
            car.Rect.Right++;
            car.Rect.Top -= 6;
            car.Rect.Bottom -= 7;

            player = new GameObject();
            player.PlayAnimation(playerAnimIdle);
            player.PosX = 50;
            player.PosY = 25;
            // The player box starts at 4 by 6, then loses a row at the top, three at the bottom
            // and a column at the left.
            player.Rect = new Rect(player.PosX, player.PosY, 4, 6);
            player.Rect.Top++;
            player.Rect.Bottom -= 3;
            player.Rect.Left++;
            player.Layer = 1;

            tires[0] = new GameObject();
            tires[0].PlayAnimation(tireAnimIdle);
            tires[0].PosX = 60;
            tires[0].PosY = 5;
            tires[0].Rect = new Rect(tires[0].PosX, tires[0].PosY, 4, 4);
            tires[0].Layer = 1;

            tires[1] = new GameObject();
            tires[1].PlayAnimation(tireAnimIdle);
            tires[1].PosX = 70;
            tires[1].PosY = 5;
            tires[1].Rect = new Rect(tires[1].PosX, tires[1].PosY, 4, 4);
            tires[1].Layer = 1;

            tires[2] = new GameObject();
            tires[2].PlayAnimation(tireAnimIdle);
            tires[2].PosX = 60;
            tires[2].PosY = 15;
            tires[2].Rect = new Rect(tires[2].PosX, tires[2].PosY, 4, 4);
            tires[2].Layer = 1;

            tires[3] = new GameObject();
            tires[3].PlayAnimation(tireAnimIdle);
            tires[3].PosX = 70;
            tires[3].PosY = 15;
            tires[3].Rect = new Rect(tires[3].PosX, tires[3].PosY, 4, 4);
            tires[3].Layer = 1;

            // Slots sit 7 columns left or right of car.PosX and 2 or 10 rows above car.PosY. With
            // the car at (30, 25), slot 0 starts from (23, 23) and slot 3 from (37, 15).
            tireRects[0] = new Rect(car.PosX - 7, car.PosY - 2, 5, 5);
            tireRects[1] = new Rect(car.PosX - 7, car.PosY - 10, 5, 5);
            tireRects[2] = new Rect(car.PosX + 7, car.PosY - 2, 5, 5);
            tireRects[3] = new Rect(car.PosX + 7, car.PosY - 10, 5, 5);

            // Must run after car.Rect is built, because the car area is filled from it.
            DrawBackground();
		}

		public override void Update(float deltaTime)
		{
            // The adjacent tire is picked from positions at the start of the frame, before this
            // frame's move, and that tire is the one dragged and checked against the slots below.
            int tireIndex = TireNextToPlayer();
			if(Console.KeyAvailable)
			{
				ConsoleKeyInfo cki = Console.ReadKey();

				// Returns at once so that nothing in the old screen updates after the switch.
				if(cki.Key == ConsoleKey.Escape)
				{
					Game.SetGameScreen("MainMenu");
					return;
				}
				// Move Left
				if(cki.Key == ConsoleKey.LeftArrow)
				{
                    // Move the box first and test it, and only commit PosX if nothing is hit, so
                    // the sprite position and Rect stay one cell apart at most for the length of
                    // this test.
                    player.Rect.Left--;
                    player.Rect.Right--;
					if(ObjectCollideBackground(player) || ObjectCollidesCar(player) || (tireIndex != -1 && !tires[tireIndex].Dead && !TireCanMove(tires[tireIndex]))){
						player.Rect.Left++;
						player.Rect.Right++;
					}
					else
					{
						player.PosX--;
                        // Dead tires are skipped, so a tire placed in a slot stays put. A live
                        // tire's Rect and position shift by the same cell as the player.
                        if(tireIndex != -1 && !tires[tireIndex].Dead)
                        {
                            tires[tireIndex].Rect.Left--;
                            tires[tireIndex].Rect.Right--;
                            tires[tireIndex].PosX--;
                        }
					}
				}

				// Move Right
				if(cki.Key == ConsoleKey.RightArrow)
				{
                    player.Rect.Left++;
                    player.Rect.Right++;
                    if(ObjectCollideBackground(player) || ObjectCollidesCar(player) || (tireIndex != -1 && !tires[tireIndex].Dead && !TireCanMove(tires[tireIndex]))){
                        player.Rect.Left--;
                        player.Rect.Right--;
                    }
					else
					{
						player.PosX++;
                        if(tireIndex != -1 && !tires[tireIndex].Dead)
                        {
                            tires[tireIndex].Rect.Left++;
                            tires[tireIndex].Rect.Right++;
                            tires[tireIndex].PosX++;
                        }
					}
				}

				// Move Down
				if(cki.Key == ConsoleKey.DownArrow)
				{
                    // Rows grow downward, so DownArrow raises Top and Bottom.
                    player.Rect.Top++;
                    player.Rect.Bottom++;
                    if(ObjectCollideBackground(player) || ObjectCollidesCar(player) || (tireIndex != -1 && !tires[tireIndex].Dead && !TireCanMove(tires[tireIndex]))){
                        player.Rect.Top--;
                        player.Rect.Bottom--;
                    }
					else
					{
						player.PosY++;
                        if(tireIndex != -1 && !tires[tireIndex].Dead)
                        {
                            tires[tireIndex].Rect.Top++;
                            tires[tireIndex].Rect.Bottom++;
                            tires[tireIndex].PosY++;
                        }
					}
				}

				// Move Up
				if(cki.Key == ConsoleKey.UpArrow)
				{
                    player.Rect.Top--;
                    player.Rect.Bottom--;
                    if(ObjectCollideBackground(player) || ObjectCollidesCar(player) || (tireIndex != -1 && !tires[tireIndex].Dead && !TireCanMove(tires[tireIndex]))){
                        player.Rect.Top++;
                        player.Rect.Bottom++;
                    }
					else
					{
						player.PosY--;

                        if(tireIndex != -1 && !tires[tireIndex].Dead)
                        {
                            tires[tireIndex].Rect.Top--;
                            tires[tireIndex].Rect.Bottom--;
                            tires[tireIndex].PosY--;
                        }
					}
				}
			}

            // Runs after input so the animations advance from the new positions. Killed tires skip
            // their own animation step inside GameObject.Update.
            yellowDashes.Update(deltaTime);
            car.Update(deltaTime);
            tires[0].Update(deltaTime);
            tires[1].Update(deltaTime);
            tires[2].Update(deltaTime);
            tires[3].Update(deltaTime);
            player.Update(deltaTime);

            if(tireIndex != -1)
            {
                for(int i = 0; i < 4; i++)
                {
                    // A tire counts only on a slot still marked as needed. On a slot that is not
                    // needed it stays alive and can be moved on.
                    if(NeedTires[i] && tires[tireIndex].Rect.Intersects(tireRects[i]))
                    {
                        tires[tireIndex].Kill();
                        NeedTires[i] = false;
                    }
                }
            }

            // The round is won when every flag is false. If RoundScreen draws all four as false,
            // this switches on the very first Update.
            bool win = true;
            for(int i = 0; i < 4; i++)
            {
                if(NeedTires[i])
                    win = false;
            }

            if(win)
            {
                Game.SetGameScreen("RoundScreen");
            }
		}

		private bool ObjectCollideBackground(GameObject obj)
		{
            // Only the buffer edges are tested, and each side is strict, so a Right exactly equal
            // to BufferWidth is still allowed.
            return obj.Rect.Right > Console.BufferWidth ||
                obj.Rect.Left < 0 ||
                obj.Rect.Top < 0 ||
                obj.Rect.Bottom > Console.BufferHeight;
		}

        private bool ObjectCollidesCar(GameObject obj)
        {
            return car.Rect.Intersects(obj.Rect);
        }

        private bool ObjectCollidesCarBody(GameObject obj)
        {
            return car.Rect.Intersects(obj.Rect);
        }

        private bool TireCanMove(GameObject tire)
        {
            return true;
        }

        /// <summary>
        /// Grows each tire's box by one cell on every side, so a tire that only touches the player
        /// also counts, tests it, then shrinks it back. The restore must mirror the grow exactly or
        /// the boxes drift each frame. When several tires qualify the highest index wins, and -1
        /// means none. Dead tires can be returned, so callers check Dead.
        /// </summary>
        private int TireNextToPlayer()
        {
            int tireIndex = -1;
            for(int i = 0; i < 4; i++)
            {
                tires[i].Rect.Left--;
                tires[i].Rect.Right++;
                tires[i].Rect.Top--;
                tires[i].Rect.Bottom++;

                if(player.Rect.Intersects(tires[i].Rect))
                    tireIndex = i;
                
                tires[i].Rect.Left++;
                tires[i].Rect.Right--;
                tires[i].Rect.Top++;
                tires[i].Rect.Bottom--;
            }
            return tireIndex;
        }

        private void DrawBackground()
        {
            // Layer 0 is cleared to black spaces, then the sidewalks and the car's box are filled
            // gray over it.
            Renderer.SetLayer(0);
            Renderer.Flush(ConsoleColor.Black, ConsoleColor.Black, ' ');
			Renderer.FillRect(sidewalkLeftRect, ConsoleColor.Gray);
			Renderer.FillRect(sidewalkRightRect, ConsoleColor.Gray);
			Renderer.FillRect(car.Rect, ConsoleColor.Gray);
        }

		public override void Shutdown()
		{
			AudioSystem.UnloadAllSounds();
		}
	}
}
