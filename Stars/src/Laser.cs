/*
 * A one-cell bolt that Game moves right each frame. It is drawn as an underscore, preceded by a
 * space one column to its left, and it dies once it moves past column 79.
 */
using System;
using ConsoleLibrary;

namespace Stars
{
    public class Laser : GameObject
    {
        
        public Laser(int x, int y)
        {
            _x = x;
            _y = y;
            _alive = true;
            _width = 1;
        }

        public override void Render()
        {
            if (_alive)
            {
                Display.SetCursorPosition(_x - 1, _y);
                Display.SetForeColor(Color.Green);
                Console.Write(" _");
            }
        }

        public override void Move(Direction direction)
        {
            base.Move(direction);

            if (_x > 79)
            {
                _alive = false;
            }
        }
    }
}
