/*
 * An enemy ship that appears at column 74 on a random row from 0 to 19. It is drawn six characters
 * wide, reaching column 79, and dies once it moves left past column 0.
 */
using System;
using ConsoleLibrary;


namespace Stars
{
    public class Xwing : GameObject
    {
        public Xwing()
        {
            _x = 74;
            _y = Game.Random.Next(0, 20);
            _width = 6;
            _alive = true;
        }

        public override void Render()
        {
            if (_alive)
            {
                Display.SetCursorPosition(_x, _y);
                Display.SetForeColor(Color.White);
                Console.Write("<==[]=");
            }
        }

        public override void Move(Direction direction)
        {
            base.Move(direction);

            if (_x < 0)
            {
                _alive = false;
            }
        }
    }
}
