/*
 * Draws an animated blast of asterisks that grows from one cell to a plus, then to an eleven-cell
 * burst, then shrinks back. It advances one stage per Render call and kills itself after nine
 * calls, so Game can drop it from its list.
 */
using System;
using ConsoleLibrary;

namespace Stars
{
    public class Explosion : GameObject
    {
        /// <summary>
        /// Animation stage from 0 through 8; stages come in pairs that share a shape, except the
        /// final stage 8.
        /// </summary>
        private int _size;

        public Explosion(int x, int y)
        {
            _x = x;
            _y = y;
            _alive = true;
            _width = 5;
            _size = 0;
        }

        public override void Render()
        {
            if (_alive)
            {
                // Stages 0-1 draw one cell, 2-3 a five-cell plus, 4-5 an eleven-cell burst
                // reaching two columns each side, 6-7 the plus again, and 8 a single cell.
                switch (_size)
                {
                    case 0:
                    case 1:
                        DrawFlame(_x, _y);
                        break;
                    case 2:
                    case 3:
                        DrawFlame(_x, _y - 1);
                        DrawFlame(_x - 1, _y);
                        DrawFlame(_x, _y);
                        DrawFlame(_x + 1, _y);
                        DrawFlame(_x, _y + 1);
                        break;
                    case 4:
                    case 5:
                        DrawFlame(_x - 1, _y - 1);
                        DrawFlame(_x, _y - 1);
                        DrawFlame(_x + 1, _y - 1);

                        DrawFlame(_x - 2, _y);
                        DrawFlame(_x - 1, _y);
                        DrawFlame(_x, _y);
                        DrawFlame(_x + 1, _y);
                        DrawFlame(_x + 2, _y);

                        DrawFlame(_x - 1, _y + 1);
                        DrawFlame(_x, _y + 1);
                        DrawFlame(_x + 1, _y + 1);
                        break;

                    case 6:
                    case 7:
                        DrawFlame(_x, _y - 1);
                        DrawFlame(_x - 1, _y);
                        DrawFlame(_x, _y);
                        DrawFlame(_x + 1, _y);
                        DrawFlame(_x, _y + 1);
                        break;
                    case 8:
                        DrawFlame(_x, _y);
                        break;
                }
                // Stepping after drawing means stage 8 is still shown; the ninth call moves size
                // from 8 to 9 and kills it, so Alive turns false after exactly nine renders.
                _size++;
                if (_size > 8)
                {
                    Kill();
                }
            }
        }

        private void DrawFlame(int x, int y)
        {
            // Each cell picks red or yellow independently with even odds, so the flame flickers
            // from frame to frame.
            if (Game.Random.Next(0, 100) < 50)
                Display.SetForeColor(Color.Red);
            else
                Display.SetForeColor(Color.Yellow);

            Display.SetCursorPosition(x, y);
            Console.Write("*");
        }

        public override void Move(Direction direction)
        {
            base.Move(direction);
        }
    }
}
