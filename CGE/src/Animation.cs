using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace CGE
{
  // A set of frames read from an XML file of this form:
  //
  // <Animation FrameTime="0.5" Loop="true">
  //   <Frame>
  //     <Cell X="0" Y="0" Character="#" ForegroundColor="Yellow" BackgroundColor="Black" />
  //   </Frame>
  // </Animation>
  //
  // FrameTime is the number of seconds each frame shows, and X and Y are the
  // offsets of a cell from the position of the object that plays it
  public class Animation
  {
    List<List<PositionedCell>> frames = new List<List<PositionedCell>>();
    float frameTime;
    bool loop;

    public Animation(String xmlFile)
    {
      // The file is read through File, so a missing file throws
      // FileNotFoundException
      XmlDocument doc = new XmlDocument();
      doc.LoadXml(File.ReadAllText(xmlFile));

      XmlElement root = doc.DocumentElement;
      frameTime = XmlConvert.ToSingle(root.GetAttribute("FrameTime"));
      loop = XmlConvert.ToBoolean(root.GetAttribute("Loop"));

      foreach(XmlElement frameElement in root.GetElementsByTagName("Frame"))
      {
        List<PositionedCell> cells = new List<PositionedCell>();

        foreach(XmlElement cellElement in frameElement.GetElementsByTagName("Cell"))
        {
          PositionedCell cell = new PositionedCell();
          cell.X = XmlConvert.ToInt32(cellElement.GetAttribute("X"));
          cell.Y = XmlConvert.ToInt32(cellElement.GetAttribute("Y"));
          cell.Cell = new Renderer.Cell(
            (ConsoleColor)Enum.Parse(typeof(ConsoleColor), cellElement.GetAttribute("BackgroundColor")),
            (ConsoleColor)Enum.Parse(typeof(ConsoleColor), cellElement.GetAttribute("ForegroundColor")),
            cellElement.GetAttribute("Character")[0]);
          cells.Add(cell);
        }

        frames.Add(cells);
      }
    }

    // Seconds that each frame shows
    public float FrameTime
    {
      get
      {
        return frameTime;
      }
    }

    public int FrameCount
    {
      get
      {
        return frames.Count;
      }
    }

    // If the animation starts over after its last frame
    public bool Loop
    {
      get
      {
        return loop;
      }
    }

    // Returns the cells of a frame, counted from 0
    public List<PositionedCell> GetCellList(int frame)
    {
      return frames[frame];
    }
  }
}
