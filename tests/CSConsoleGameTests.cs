/*
 * Tests CSConsoleGame at several levels: the ConsoleLib cell buffer, loading the shipped
 * level.txt, player and enemy moves on a hand-built map, picking up stars, and the whole program
 * run in a terminal. GameObject and GameWorld keep static state that is shared between tests, so
 * every world test first clears the objects and stars, through NewWorld or by explicit calls. The
 * last test starts the built executable through Terminal and reads the captured screen.
 */
using System;
using System.IO;
using System.Linq;
using CSConsoleGame;
using Xunit;

namespace Tests
{
    public class CSConsoleGameTests
    {
        [Fact]
        public void CellsSetThroughTheWrapperReadBack()
        {
            // The finally block calls QuitConsole even when an assertion fails.
            ConsoleLib.ConsoleLib.InitConsole("test", 80, 50);
            try
            {
                ConsoleLib.ConsoleLib.SetCC(3, 4, 65, 0x1E);
                Assert.Equal(65, ConsoleLib.ConsoleLib.GetChar(3, 4));
                Assert.Equal(0x1E, ConsoleLib.ConsoleLib.GetColor(3, 4));
                // SetChar changes only the character and SetColor only the colour, so each call
                // leaves the other value as it was.
                ConsoleLib.ConsoleLib.SetChar(3, 4, 177);
                Assert.Equal(0x1E, ConsoleLib.ConsoleLib.GetColor(3, 4));
                ConsoleLib.ConsoleLib.SetColor(3, 4, 0x07);
                Assert.Equal(177, ConsoleLib.ConsoleLib.GetChar(3, 4));
                Assert.Equal(0x07, ConsoleLib.ConsoleLib.GetColor(3, 4));
                // After InitConsole, a cell that was never written, here the last one, is expected
                // to hold a space.
                Assert.Equal((byte)' ', ConsoleLib.ConsoleLib.GetChar(79, 49));
            }
            finally
            {
                ConsoleLib.ConsoleLib.QuitConsole();
            }
        }

        [Fact]
        public void LoadMapGivesTheShippedLevelsWallsFloorStarsAndEnemies()
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "level.txt");
            // The first five lines are a header (the short-row file below holds width, height and
            // three more numbers), so rows keeps only the 50 map rows.
            string[] rows = File.ReadAllLines(file).Skip(5).ToArray();
            // Objects and stars left over from other tests would change the counts below.
            GameObject.DeleteAll();
            GameWorld.mAllStars.Clear();
            GameWorld.LoadMap(file);
            int stars = 0;
            for (int y = 0; y < 50; y++)
            {
                for (int x = 0; x < 80; x++)
                {
                    // Random walls, enemies and stars land only within x 1..77 and y 1..46
                    bool fixedCell = x == 0 || x > 77 || y == 0 || y > 46;
                    // In the file, '1' is a wall, which must block movement and be drawn as
                    // character 177, and ' ' is floor.
                    if (rows[y][x] == '1' && fixedCell)
                    {
                        Assert.False(GameWorld.map[x, y].mov);
                        Assert.Equal(177, GameWorld.map[x, y].ch);
                    }
                    else if (rows[y][x] == ' ' && fixedCell)
                        Assert.True(GameWorld.map[x, y].mov);
                    else if (rows[y][x] == '2')
                    {
                        // '2' marks a star and '3' an enemy.
                        stars++;
                        Assert.Contains(GameWorld.mAllStars, s => s.x == x && s.y == y);
                    }
                    else if (rows[y][x] == '3')
                        Assert.True(GameObject.HasObject(x, y));
                }
            }
            Assert.True(stars > 0);
            // Loading is expected to add exactly eight stars beyond the ones marked in the file.
            Assert.Equal(stars + 8, GameWorld.mAllStars.Count);
            Assert.Equal((byte)'S', GameWorld.map[1, 49].ch);

            // A row shorter than the width stops the load instead of leaving the map half filled
            string shortRow = Path.GetTempFileName();
            // Width 80, height 50, three header numbers, then a first row only three cells long;
            // Assert.Throws wants the exact type Exception, not a subclass.
            File.WriteAllText(shortRow, "80\n50\n0\n0\n0\n111\n");
            Assert.Throws<Exception>(() => GameWorld.LoadMap(shortRow));
        }

        // An open world with the player at (5, 5) and nothing else.
        static Character NewWorld()
        {
            GameObject.DeleteAll();
            GameWorld.mAllStars.Clear();
            // The map is replaced with a fresh 80 by 50 array of space tiles.
            GameWorld.map = new Tile[80, 50];
            for (int y = 0; y < 50; y++)
                for (int x = 0; x < 80; x++)
                    GameWorld.map[x, y] = new Tile((byte)' ', 0, 0);
            return new Character(5, 5);
        }

        [Fact]
        public void ThePlayerIsBlockedByAWallAndMovesOntoFloor()
        {
            Character player = NewWorld();
            // The wall is directly to the left of the player at (5, 5).
            GameWorld.map[4, 5].mov = false;
            player.lr = -1;
            // lr and ud are the player's step directions for an update; the blocked step leaves x
            // at 5, and then (1, 1) moves the player diagonally to (6, 6) in one update.
            GameObject.UpdateAll(1);
            Assert.Equal(5, player.x);
            player.lr = 1;
            player.ud = 1;
            GameObject.UpdateAll(1);
            Assert.Equal(6, player.x);
            Assert.Equal(6, player.y);
        }

        [Fact]
        public void SteppingOntoAStarRemovesIt()
        {
            Character player = NewWorld();
            // The star is one cell to the right of the player; it is expected to go on the update
            // after the one in which the player steps onto it.
            GameWorld.mAllStars.AddFirst(new Star(6, 5));
            player.lr = 1;
            GameObject.UpdateAll(1);
            Assert.Single(GameWorld.mAllStars);
            GameObject.UpdateAll(1);
            Assert.Empty(GameWorld.mAllStars);
        }

        [Fact]
        public void AnEnemyHitCostsALifeAndTheSecondEndsTheRun()
        {
            // Standard input holds one newline, so a read of Enter when the run ends returns at
            // once.
            Console.SetIn(new StringReader("\n"));
            Program.isRunning = true;
            Character player = NewWorld();
            // The enemy starts on the player's cell; each hit takes one from player.Ch.ch, and the
            // second hit, which brings it to 0, clears isRunning.
            new Enemy1(5, 5);
            GameObject.UpdateAll(1);
            Assert.Equal(1, player.Ch.ch);
            Assert.True(Program.isRunning);
            // The enemy that hit the player is expected not to have gone on to the next cell.
            Assert.False(GameObject.HasObjectBesidesPlayer(6, 5));
            new Enemy1(5, 5);
            GameObject.UpdateAll(1);
            Assert.Equal(0, player.Ch.ch);
            Assert.False(Program.isRunning);
        }

        [Fact]
        public void ABlockedEnemyTurnsAndThenWalksOn()
        {
            NewWorld();
            // The wall at (11, 10) blocks the enemy's first step; the star at (10, 8) blocks its
            // second step after the turn.
            GameWorld.map[11, 10].mov = false;
            Enemy1 enemy = new Enemy1(10, 10);
            new Star(10, 8);
            GameObject.UpdateAll(1);
            // A blocked enemy turns (dir becomes 1) and stays where it is; its next update walks
            // it up to y 9, and the star then makes it turn again, to 2.
            Assert.Equal(1, enemy.dir);
            Assert.Equal(10, enemy.x);
            GameObject.UpdateAll(1);
            Assert.Equal(9, enemy.y);
            // Another object blocks it too
            GameObject.UpdateAll(1);
            Assert.Equal(9, enemy.y);
            Assert.Equal(2, enemy.dir);
        }

        // Waits until the player's face shows in column 5 of a row, and returns the screen.
        static string WaitForFace(Terminal t, int y)
        {
            // WaitUntil returns the last screen even after a timeout, so the assertion that
            // follows gives the failure; U+263B is the filled face.
            string screen = t.WaitUntil(s => Terminal.Row(s, y).IndexOf('\u263B') == 5, 5);
            Assert.Equal(5, Terminal.Row(screen, y).IndexOf('\u263B'));
            return screen;
        }

        [Fact]
        public void TheIntroLeadsToTheLevelWhereThePlayerMovesAndEscapeQuits()
        {
            using (Terminal t = new Terminal("CSConsoleGame/bin/Debug", "CSConsoleGame.exe"))
            {
                t.WaitFor("Press Enter to begin.");
                t.Keys("Enter");
                // The counter is expected to show three digits with a leading 0.
                Assert.Matches("Starstuff:  0[0-9][0-9]", t.WaitFor("Starstuff:"));
                string level = WaitForFace(t, 5);
                // A step to the first side that is floor
                int dy = Terminal.Row(level, 4)[5] == ' ' ? -1 : 1;
                t.Keys(dy < 0 ? "Up" : "Down");
                WaitForFace(t, 5 + dy);
                t.Keys("Escape");
                // Escape is expected to end the level and print the average FPS.
                t.WaitFor("Average FPS");
            }
        }
    }
}
