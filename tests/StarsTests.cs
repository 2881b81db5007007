/*
 * Tests Stars in two ways: the whole game run in a 25-row terminal, and, on objects made directly,
 * the rules for edges, explosion frames and movement.
 */
using System.Threading;
using Stars;
using Xunit;

namespace Tests
{
    public class StarsTests
    {
        [Fact]
        public void TheFighterMovesShootsXWingsAndTheGameEndsWhenOneReachesHim()
        {
            // The window here is 25 rows instead of the default 50.
            using (Terminal t = new Terminal("Stars/bin/Debug", "Stars.exe", 25))
            {
                t.WaitFor("Press enter to begin.");
                t.Keys("Enter");
                t.WaitFor("KILLS: 0");
                t.Keys("Down");
                // After one step down, the fighter is expected at the left of row 1, drawn as
                // [X])].
                string screen = t.WaitUntil(s => Terminal.Row(s, 1).StartsWith("[X])]"), 5);
                Assert.StartsWith("[X])]", Terminal.Row(screen, 1));
                // Tab and Enter fire lasers until one hits an X-wing on his row
                bool hit = false;
                // Up to 300 shots 100 ms apart, about 30 seconds, to hit an X-wing.
                for (int i = 0; i < 300 && !hit; i++)
                {
                    t.Keys(i % 2 == 0 ? "Tab" : "Enter");
                    Thread.Sleep(100);
                    hit = t.Screen().Contains("KILLS: 1");
                }
                Assert.True(hit);
                // Without firing, an X-wing on his row reaches him
                screen = t.WaitFor("You have served the Emperor well.", 120);
                Assert.Matches("You destroyed [1-9][0-9]* X-Wings.", screen);
                t.Keys("Enter");
                t.WaitFor("EXITED");
            }
        }

        [Fact]
        public void ALaserDiesPastColumn79AndAnXWingPastColumn0()
        {
            // At column 78 one step right still lives at 79; the step past 79 kills it.
            Laser laser = new Laser(78, 3);
            laser.Move(GameObject.Direction.Right);
            Assert.True(laser.Alive);
            laser.Move(GameObject.Direction.Right);
            Assert.False(laser.Alive);

            Xwing xwing = new Xwing();
            // The X-wing stays alive all the way to column 0 and dies only on the step past it.
            while (xwing.X > 0)
            {
                Assert.True(xwing.Alive);
                xwing.Move(GameObject.Direction.Left);
            }
            Assert.True(xwing.Alive);
            xwing.Move(GameObject.Direction.Left);
            Assert.False(xwing.Alive);
        }

        [Fact]
        public void AnExplosionIsKilledAfterItsNinthFrame()
        {
            Explosion explosion = new Explosion(10, 0);
            // Eight renders leave the explosion alive; the ninth kills it.
            for (int i = 0; i < 8; i++)
                explosion.Render();
            Assert.True(explosion.Alive);
            explosion.Render();
            Assert.False(explosion.Alive);
        }

        [Fact]
        public void EachDirectionMovesOneCellTheRightWay()
        {
            // A new fighter starts at (0, 0): Down adds one to Y and Right one to X, so three
            // moves end at (1, 2), and Up and Left undo one each.
            TieFighter fighter = new TieFighter();
            fighter.Move(GameObject.Direction.Down);
            fighter.Move(GameObject.Direction.Down);
            fighter.Move(GameObject.Direction.Right);
            Assert.Equal(2, fighter.Y);
            Assert.Equal(1, fighter.X);
            fighter.Move(GameObject.Direction.Up);
            fighter.Move(GameObject.Direction.Left);
            Assert.Equal(1, fighter.Y);
            Assert.Equal(0, fighter.X);
        }
    }
}
