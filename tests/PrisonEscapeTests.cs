using System.Collections.Generic;
using Prison.Escape;
using Xunit;

namespace Tests
{
    [Collection("Console")]
    public class PrisonEscapeTests
    {
        // A walled 80x48 map of floor, the player at (10, 10) with 8 health and one prisoner.
        static Actor NewGame(int ex, int ey)
        {
            Program.map = new int[80, 48];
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
            Program.PlayerMove(11, 10);
            Assert.Equal(1, enemy.Health);
            Assert.Equal(10, Program.player.x);
            Program.PlayerMove(11, 10);
            Assert.Equal(0, enemy.Health);
            Assert.Equal(3, Program.map[11, 10]);
            Program.PlayerMove(11, 10);
            Assert.Equal(11, Program.player.x);
        }
    }
}
