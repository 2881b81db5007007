using System;

namespace CGE
{
  // A rectangle of cells.  Right and Bottom are exclusive, so a rectangle at
  // column 2 that is 3 wide covers columns 2, 3 and 4 and has Right 5
  public class Rect
  {
    public int Left, Top, Right, Bottom;

    public Rect()
    {
    }

    public Rect(int x, int y, int width, int height)
    {
      Left = x;
      Top = y;
      Right = x + width;
      Bottom = y + height;
    }

    // Returns if the two rectangles share at least one cell; rectangles that
    // only touch at an edge do not intersect
    public bool Intersects(Rect other)
    {
      return Left < other.Right && other.Left < Right &&
        Top < other.Bottom && other.Top < Bottom;
    }
  }
}
