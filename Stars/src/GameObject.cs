using ConsoleLibrary;

namespace Stars
{
    /// <summary>
    /// Represents an object in the game
    /// </summary>
    public abstract class GameObject
    {
        /// <summary>
        /// Y grows downward, so Up decrements _y.
        /// </summary>
        public enum Direction
        {
            Up,
            Down,
            Left,
            Right,
        }

        //instance variables

        //x coordinate
        protected int _x;
        //y coordinate
        protected int _y;
        
        //width of item (in characters)
        protected int _width;

        //wether or not item is still moving
        protected bool _alive;

        //property, provides access to protected field _x
        public int X { get { return _x; } }

        //property, provides access to protected field _y
        public int Y { get { return _y; } }

        public int Width { get { return _width; } }

        public bool Alive { get { return _alive; } }


        /// <summary>
        /// Render this object on the screen
        /// </summary>
        public abstract void Render();
        

        /// <summary>
        /// Move this object one cell
        /// </summary>
        public virtual void Move(Direction direction)
        {
            switch (direction)
            {
                case Direction.Up:
                    _y--;
                    break;

                case Direction.Down:
                    _y++;
                    break;
                
                case Direction.Left:
                    _x--;
                    break;

                case Direction.Right:
                    _x++;
                    break;
            }
        }

        /// <summary>
        /// Only clears the flag. Game drops dead objects in its sweep at the end of the frame.
        /// </summary>
        public virtual void Kill()
        {
            _alive = false;
        }
    }
}
