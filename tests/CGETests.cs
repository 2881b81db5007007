/*
 * Checks CGE's rectangle overlap, the reading of animations from XML, playback of one-shot and
 * looping animations on an AnimatedObject, and the order in which Game initialises and shuts down
 * screens. Animations go through WriteAnimation, because the Animation constructor only takes a
 * file path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CGE;
using Xunit;

namespace Tests
{
    public class CGETests
    {
        [Fact]
        public void RectsIntersectWhenTheyShareACellButNotWhenTheyOnlyTouch()
        {
            // The rectangle covers columns and rows 10 to 13, so Right and Bottom are 14; (13, 13)
            // shares the corner cell, while rectangles starting at column 14 or row 14 only touch
            // the edge.
            Rect r = new Rect(10, 10, 4, 4);
            Assert.True(r.Intersects(new Rect(13, 13, 2, 2)));
            Assert.False(r.Intersects(new Rect(14, 10, 2, 2)));
            Assert.False(r.Intersects(new Rect(10, 14, 2, 2)));
            // The order of the operands must not change the answer.
            Assert.False(new Rect(14, 10, 2, 2).Intersects(r));
            Assert.True(r.Intersects(new Rect(0, 0, 50, 50)));
        }

        static string WriteAnimation(string body)
        {
            // GetTempFileName gives a new, empty file with a unique name, which the text then
            // overwrites; the files are never deleted.
            string file = Path.GetTempFileName();
            File.WriteAllText(file, body);
            return file;
        }

        [Fact]
        public void AnAnimationReadsItsFramesLoopFrameTimeAndCells()
        {
            // The second frame's first Character is the entity &lt;, so the XML stays well formed;
            // the parser turns it into '<'.
            Animation anim = new Animation(WriteAnimation(
                "<Animation FrameTime=\"0.25\" Loop=\"false\">" +
                "<Frame><Cell X=\"0\" Y=\"0\" Character=\"a\" ForegroundColor=\"Red\" BackgroundColor=\"Blue\" /></Frame>" +
                "<Frame><Cell X=\"3\" Y=\"-2\" Character=\"&lt;\" ForegroundColor=\"Yellow\" BackgroundColor=\"Black\" />" +
                "<Cell X=\"1\" Y=\"1\" Character=\"b\" ForegroundColor=\"Gray\" BackgroundColor=\"Gray\" /></Frame>" +
                "</Animation>"));
            Assert.Equal(2, anim.FrameCount);
            Assert.False(anim.Loop);
            Assert.Equal(0.25f, anim.FrameTime);
            // Frames and cells keep document order, so index 1 is the second Frame and cells[0] is
            // its first Cell.
            List<PositionedCell> cells = anim.GetCellList(1);
            Assert.Equal(2, cells.Count);
            Assert.Equal(3, cells[0].X);
            Assert.Equal(-2, cells[0].Y);
            Assert.Equal('<', cells[0].Cell.Character);
            Assert.Equal(ConsoleColor.Yellow, cells[0].Cell.ForegroundColor);
            Assert.Equal(ConsoleColor.Black, cells[0].Cell.BackgroundColor);
            Assert.Equal('a', anim.GetCellList(0)[0].Cell.Character);
            // The path does not exist, so File.ReadAllText throws before any XML is parsed.
            Assert.Throws<FileNotFoundException>(() => new Animation("missing.xml"));
        }

        [Fact]
        public void AOneShotAnimationStopsOnItsLastFrameAndALoopStartsOver()
        {
            // Three empty frames: only the frame count and the Loop flag matter here.
            string frames = "<Frame /><Frame /><Frame />";
            Animation once = new Animation(WriteAnimation("<Animation FrameTime=\"0.1\" Loop=\"false\">" + frames + "</Animation>"));
            Animation loop = new Animation(WriteAnimation("<Animation FrameTime=\"0.1\" Loop=\"true\">" + frames + "</Animation>"));
            AnimatedObject a = new AnimatedObject();
            AnimatedObject b = new AnimatedObject();
            a.PlayAnimation(once);
            b.PlayAnimation(loop);
            // Three updates of 0.2 s at a FrameTime of 0.1 add up to six frame times over three
            // frames; the one-shot animation is expected to stop on frame 2, and the looping one
            // to be back on frame 0 after two full cycles.
            for (int i = 0; i < 3; i++)
            {
                a.Update(0.2f);
                b.Update(0.2f);
            }
            Assert.True(a.AnimDone);
            // Assert.Same compares references, so Cells must be the very list that GetCellList
            // returns.
            Assert.Same(once.GetCellList(2), a.Cells);
            Assert.False(b.AnimDone);
            Assert.Same(loop.GetCellList(0), b.Cells);
        }

        class RecordingScreen : GameScreen
        {
            public List<string> Calls = new List<string>();
            public override void Init() { Calls.Add("Init"); }
            public override void Shutdown() { Calls.Add("Shutdown"); }
            public override void Update(float deltaTime) { }
        }

        [Fact]
        public void SetGameScreenShutsTheOldScreenAndInitialisesTheNewOne()
        {
            RecordingScreen first = new RecordingScreen(), second = new RecordingScreen();
            // Game is used through static calls, so these screens stay registered for every later
            // test in the same process.
            Game.AddGameScreen("TestFirst", first);
            Game.AddGameScreen("TestSecond", second);
            Game.SetGameScreen("TestFirst");
            Game.SetGameScreen("TestSecond");
            // Setting the screen that is already current is expected to do nothing: second is
            // initialised once and never shut down.
            Game.SetGameScreen("TestSecond");
            Assert.Equal(new[] { "Init", "Shutdown" }, first.Calls);
            Assert.Equal(new[] { "Init" }, second.Calls);
        }
    }
}
