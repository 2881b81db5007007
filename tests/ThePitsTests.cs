using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    public class ThePitsTests
    {
        const string Car = "/-----------\\";
        const string Tire = "/--\\";

        /// <summary>
        /// Starts the program and waits until Start Game is highlighted, so every test begins at
        /// the menu with that entry selected.
        /// </summary>
        static Terminal Start()
        {
            Terminal t = new Terminal("ThePits/bin/Debug", "ThePits.exe");
            t.WaitFor("> Start Game <");
            return t;
        }

        // Enter on Start Game, a key to finish the intro and a key after it lead to the round screen.
        static string ToRoundScreen(Terminal t)
        {
            t.Keys("Enter");
            t.WaitFor("Welcome");
            t.Keys("x");
            t.WaitFor("Esc to return to the menu");
            t.Keys("x");
            return t.WaitFor("Press any key to start");
        }

        /// <summary>
        /// Escaping makes the slashes and bars in the car and tire drawings match literally; in
        /// particular "/||\" would otherwise be read as a regex alternation.
        /// </summary>
        static int Count(string screen, string text)
        {
            return Regex.Matches(screen, Regex.Escape(text)).Count;
        }

        [Fact]
        public void TheMenuMovesItsHighlightAndQuitGameEndsTheProgram()
        {
            using (Terminal t = Start())
            {
                Assert.Contains("The Pits", t.Screen());
                t.Keys("Down");
                t.WaitFor("> Quit Game <");
                t.Keys("Up");
                t.WaitFor("> Start Game <");
                t.Keys("Down", "Enter");
                t.WaitFor("EXITED");
            }
        }

        [Fact]
        public void StartLeadsThroughTheIntroAndRoundToThePitAndEscapeBackToTheMenu()
        {
            using (Terminal t = Start())
            {
                string round = ToRoundScreen(t);
                // Each tire name is optional but the order is fixed, so "You need the left back,
                // right front, tires" matches.
                Assert.Matches("You need the (left back, )?(left front, )?(right back, )?(right front, )?tires", round);
                t.Keys("x");
                string pit = t.WaitFor(Car);
                // All four tires are on screen when the pit opens.
                Assert.Equal(4, Count(pit, Tire));
                Assert.Contains("/||\\", pit);
                t.Keys("Escape");
                t.WaitFor("Start Game");
                // The screen is counted once it has settled, so each menu entry must appear
                // exactly once, not just somewhere.
                string menu = t.Settle();
                Assert.Equal(1, Count(menu, "Start Game"));
                Assert.Equal(1, Count(menu, "Quit Game"));
                // Escape on the menu ends the program, just as Quit Game does.
                t.Keys("Escape");
                t.WaitFor("EXITED");
            }
        }

        [Fact]
        public void ThePlayerIsBlockedAndPushesTiresIntoTheSpotsUntilTheNextRound()
        {
            using (Terminal t = Start())
            {
                // Rounds are random; play one that needs all four tires
                for (int i = 0; !ToRoundScreen(t).Contains("left back, left front, right back, right front,"); i++)
                {
                    // This caps the search at 30 rounds, so the test fails instead of looping
                    // forever. Each skipped round is entered and left with Escape, and
                    // ToRoundScreen then starts a new one from the menu.
                    Assert.True(i < 30);
                    t.Keys("x");
                    t.WaitFor(Car);
                    t.Keys("Escape");
                    t.WaitFor("> Start Game <");
                }
                t.Keys("x");
                t.WaitFor(Car);
                // The player's head is at column 51 of row 25; the car stops him at 44, the screen's
                // edge at 77
                t.Keys("Left", 10);
                // Ten steps left from 51 would reach 41, but the car stops the head at 44. Forty
                // steps right from there would reach 84, which the edge caps at 77.
                Assert.Equal(44, Terminal.Row(t.Settle(), 25).IndexOf("()"));
                t.Keys("Right", 40);
                Assert.Equal(77, Terminal.Row(t.Settle(), 25).IndexOf("()"));
                // 77 - 26 = 51, which puts the head back at its starting column.
                t.Keys("Left", 26);
                // Each tire is taken along into a spot beside the car, where it disappears
                t.Keys("Up", 10); t.Keys("Right", 6); t.Keys("Left", 19);
                // Once the first tire is pushed into its spot, three remain.
                Assert.Equal(3, Count(t.Settle(), Tire));
                t.Keys("Right", 29); t.Keys("Left", 43);
                t.Keys("Up", 10); t.Keys("Right", 33); t.Keys("Left", 37); t.Keys("Down", 15);
                Assert.Equal(1, Count(t.Settle(), Tire));
                t.Keys("Up", 8); t.Keys("Right", 54); t.Keys("Up", 4); t.Keys("Down", 18); t.Keys("Left", 29);
                // Pushing in the last tire brings up the next round's start prompt.
                t.WaitFor("Press any key to start");
            }
        }
    }
}
