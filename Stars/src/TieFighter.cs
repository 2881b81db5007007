/*
 * The player's ship, drawn as five dark-gray characters starting at column 0, row 0. Moving shifts
 * it by single base-class steps, without bounds checks.
 */
using System;

namespace Stars
{
    public class TieFighter : GameObject
    {
        public TieFighter()
        {
            _x = 0;
            _y = 0;
            _alive = true;
            _width = 5;
        }

        public override void Render()
        {
            ConsoleLibrary.Display.SetCursorPosition(_x, _y);
            ConsoleLibrary.Display.SetForeColor(ConsoleLibrary.Color.DarkGray);

            Console.Write("[X])]");
        }

        public override void Move(Direction direction)
        {
            base.Move(direction);
        }
    }
}
