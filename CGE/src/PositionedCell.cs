using System;

namespace CGE
{
  // A cell of an animation frame, placed at an offset from the position of
  // the object that draws it
  public class PositionedCell
  {
    public int X, Y;
    public Renderer.Cell Cell;
  }
}
