/*
 * Tests Prison Escape's player moves, prisoner moves and the menu of the real program. Program
 * keeps the map, the player, the prisoners and the isDone and PlayerWon flags in static fields, so
 * NewGame rebuilds all of them before each test. The map codes as these tests use them are 0
 * floor, 1 wall, 3 the square of a dead prisoner, 4 heart, 5 exit and 6 broken wall. Because
 * prisoner moves are not predictable, those tests repeat EnemiesMove for a bounded number of turns
 * until the expected event happens.
 */
using System.Collections.Generic;
using Prison.Escape;
using Xunit;

namespace Tests
{
    public class PrisonEscapeTests
    {
        // A walled 80x48 map of floor, the player at (10, 10) with 8 health and one prisoner.
        static Actor NewGame(int ex, int ey)
        {
            Program.map = new int[80, 48];
            // Rows 0 and 47 and columns 0 and 79 become walls.
            for (int x = 0; x < 80; x++) { Program.map[x, 0] = 1; Program.map[x, 47] = 1; }
            for (int y = 0; y < 48; y++) { Program.map[0, y] = 1; Program.map[79, y] = 1; }
            Program.player = new Actor(10, 10) { Health = 8 };
            Program.Enemies = new LinkedList<Actor>();
            Actor enemy = new Actor(ex, ey);
            Program.Enemies.AddFirst(enemy);
            Program.isDone = false;
            Program.PlayerWon = false;
            return enemy;
        }

        [Fact]
        public void MovingOntoAPrisonerHitsHimAndTheSecondHitKillsHim()
        {
            Actor enemy = NewGame(11, 10);
            // Moving onto the prisoner hits him instead of moving, so the player stays at x 10;
            // two hits bring the prisoner from 2 to 0 health.
            Program.PlayerMove(11, 10);
            Assert.Equal(1, enemy.Health);
            Assert.Equal(10, Program.player.x);
            Program.PlayerMove(11, 10);
            Assert.Equal(0, enemy.Health);
            // A dead prisoner leaves code 3, which the player can then step onto.
            Assert.Equal(3, Program.map[11, 10]);
            Program.PlayerMove(11, 10);
            Assert.Equal(11, Program.player.x);
        }

        [Fact]
        public void AHeartHealsUpToEightAndStaysWhenTheHealthIsFull()
        {
            // The prisoner is placed far away so that he plays no part.
            NewGame(40, 40);
            Program.map[11, 10] = 4;
            Program.map[12, 10] = 4;
            Program.player.Health = 6;
            // One heart heals from 6 up to the cap of 8 and turns its square to floor; at full
            // health the second heart stays.
            Program.PlayerMove(11, 10);
            Assert.Equal(8, Program.player.Health);
            Assert.Equal(0, Program.map[11, 10]);
            Program.PlayerMove(12, 10);
            Assert.Equal(8, Program.player.Health);
            Assert.Equal(4, Program.map[12, 10]);
        }

        [Fact]
        public void TheExitWinsOnlyWithNoLivingPrisonerWithinThreeSquares()
        {
            // The prisoner at x 76 is exactly three squares from the exit at x 79.
            Actor enemy = NewGame(76, 10);
            Program.map[79, 10] = 5;
            Program.player.x = 78;
            // The player stands on the exit, but the game does not end while a living prisoner is
            // within three squares.
            Program.PlayerMove(79, 10);
            Assert.False(Program.isDone);
            Assert.Equal(79, Program.player.x);
            // A move past the right edge is expected to leave the player where he is.
            Program.PlayerMove(80, 10);
            Assert.Equal(79, Program.player.x);
            Program.player.x = 78;
            enemy.Health = 0;
            Program.PlayerMove(79, 10);
            Assert.True(Program.isDone);
            Assert.True(Program.PlayerWon);
        }

        [Fact]
        public void WallsAndBrokenWallsBlockThePlayer()
        {
            NewGame(40, 40);
            // A wall to the right and a broken wall below; neither move may change the player's
            // position.
            Program.map[11, 10] = 1;
            Program.map[10, 11] = 6;
            Program.PlayerMove(11, 10);
            Program.PlayerMove(10, 11);
            Assert.Equal(10, Program.player.x);
            Assert.Equal(10, Program.player.y);
        }

        // Walls the square on every side but the one given.
        static void WallIn(int x, int y, int openX, int openY)
        {
            // One of the four neighbours is left open, the one given as the open square.
            foreach (int[] d in new[] { new[] { 1, 0 }, new[] { -1, 0 }, new[] { 0, 1 }, new[] { 0, -1 } })
                if (x + d[0] != openX || y + d[1] != openY)
                    Program.map[x + d[0], y + d[1]] = 1;
        }

        [Fact]
        public void APrisonerSteppingOntoThePlayerCostsOneHealthAndZeroEndsTheGameLost()
        {
            Actor enemy = NewGame(9, 10);
            // The prisoner's only free side is toward the player; up to 200 turns give his random
            // moves time to reach it.
            WallIn(9, 10, 10, 10);
            for (int i = 0; i < 200 && Program.player.Health == 8; i++)
                Program.EnemiesMove();
            Assert.Equal(7, Program.player.Health);
            // The prisoner hits without moving, so he is still at x 9.
            Assert.Equal(9, enemy.x);
            Assert.False(Program.isDone);
            // With 1 health left, the next hit brings it to 0 and ends the game as a loss.
            Program.player.Health = 1;
            for (int i = 0; i < 200 && Program.player.Health == 1; i++)
                Program.EnemiesMove();
            Assert.Equal(0, Program.player.Health);
            Assert.True(Program.isDone);
            Assert.False(Program.PlayerWon);
        }

        [Fact]
        public void PrisonersAreBlockedByWallsAndTheExitAndHitEachOtherToDeath()
        {
            Actor enemy = NewGame(20, 20);
            Program.map[21, 20] = 6;
            Program.map[20, 21] = 5;
            // The only side left open is the broken wall at (21, 20), so 100 turns must leave the
            // prisoner where he is.
            WallIn(20, 20, 21, 20);
            for (int i = 0; i < 100; i++)
                Program.EnemiesMove();
            Assert.Equal(20, enemy.x);
            Assert.Equal(20, enemy.y);

            // Two prisoners are walled in facing each other, so the only move either has is to hit
            // the other; the loop stops once one of them is dead.
            Actor other = new Actor(31, 20);
            Program.Enemies.AddFirst(other);
            enemy.x = 30;
            WallIn(30, 20, 31, 20);
            WallIn(31, 20, 30, 20);
            for (int i = 0; i < 400 && enemy.Health > 0 && other.Health > 0; i++)
                Program.EnemiesMove();
            Actor dead = enemy.Health == 0 ? enemy : other;
            Assert.Equal(0, dead.Health);
            Assert.Equal(3, Program.map[dead.x, dead.y]);
            // Neither of them moved while fighting.
            Assert.Equal(new[] { 30, 31 }, new[] { enemy.x, other.x });
        }

        [Fact]
        public void TheMenuHintInstructionsAndGameShowAndEscapeQuits()
        {
            using (Terminal t = new Terminal("PrisonEscape/bin/Debug", "PrisonEscape.exe"))
            {
                t.WaitFor("3. Quit");
                // A key that is not on the menu shows the prompt on the bottom row, 49.
                t.Keys("x");
                Assert.StartsWith("Please press 1, 2, 3, or Escape", Terminal.Row(t.WaitFor("Please press"), 49));
                t.Keys("2");
                // '2' shows the instructions, and any key goes back to the menu.
                t.WaitFor("Grab the hearts to restore health.");
                t.Keys("x");
                t.WaitFor("2. Instructions");
                t.Keys("1");
                // '1' starts the game, whose screen must show the face, a § and a heart.
                string game = t.WaitFor("\u263B");
                Assert.Contains("\u00A7", game);
                Assert.Contains("\u2665", game);
                // The exit on the right edge
                Assert.Contains(game.Split('\n'), row => row.Length == 80 && row[79] == '\u263C');
                t.Keys("Escape");
                // Now and then Mono ends the program only some 26 s after the looping music stops
                t.WaitFor("EXITED", 40);
            }
        }
    }
}
