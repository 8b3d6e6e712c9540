/*
 * Plays small maps and measurements through PlayedGame and checks the rules the jobs depend on. No
 * two pac-men may share a tile or swap tiles on their planned paths. A pac-man that catches its
 * ghost moves to the end of the order. A measurement plays run i on seed i of a chain started from
 * the configured seed. Its averages leave out the lowest and highest quarter of the runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Bakalarska_prace___Pac_man.Tests
{
    /// <summary>
    /// The rules that the jobs rest on: collision-free paths, the order of the Pac-men, the seeds and statistics of a measurement
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Four Pac-men, each starting on the tile of another's ghost, among pillars
        /// </summary>
        private const string Crossing = "s 1, 1\ns 7, 1\ns 1, 3\ns 7, 3\ne 7, 3\ne 1, 3\ne 7, 1\ne 1, 1\n"
                                      + "XXXXXXXXX\nX       X\nX X X X X\nX       X\nXXXXXXXXX\n";

        /// <summary>
        /// Pac-man 0 starts at (1, 1) and chases ghost 0 at (7, 3), while the others chase across
        /// it, so the planned paths have to cross among the pillars.
        /// </summary>
        [Theory]
        [InlineData(Keys.A)]
        [InlineData(Keys.S)]
        [InlineData(Keys.D)]
        [InlineData(Keys.F)]
        [InlineData(Keys.G)]
        [InlineData(Keys.H)]
        public void PacmenNeitherMeetNorSwapTilesOnTheirPaths(Keys algorithm)
        {
            using (var game = new PlayedGame(Crossing, "Seed: 4"))
            {
                game.Press(algorithm);
                var map = PlayedGame.Map;
                // The cap of 200 turns keeps a game that never ends from looping, and the final
                // assertion then fails.
                for (int turn = 0; turn < 200 && !map.AllGhostsDead(); turn++)
                {
                    game.Press(Keys.Space);

                    // A pac-man without a path is left out of the comparison.
                    var paths = map.pacmen.Select(p => p.path).Where(p => p != null).ToList();
                    for (int a = 0; a < paths.Count; a++)
                        for (int b = a + 1; b < paths.Count; b++)
                            for (int t = 0; t < Math.Min(paths[a].Count, paths[b].Count); t++)
                            {
                                // Two pac-men planned on the same tile at the same time step.
                                Assert.NotEqual(paths[a][t], paths[b][t]);
                                // Two pac-men exchanging tiles between steps t - 1 and t.
                                if (t > 0)
                                    Assert.False(paths[a][t] == paths[b][t - 1] && paths[b][t] == paths[a][t - 1], "swap at time " + t);
                            }
                }
                Assert.True(map.AllGhostsDead());
            }
        }

        [Fact]
        public void CaughtGhostDiesAndItsPacmanGoesToTheEndOfTheOrder()
        {
            // Pac-man 0 at (1, 1) stands next to its ghost at (2, 1), while pac-man 1 at (3, 3) is
            // two tiles from its ghost at (1, 3), so one turn catches only ghost 0.
            using (var game = new PlayedGame("s 1, 1\ns 3, 3\ne 2, 1\ne 1, 3\nXXXXX\nX   X\nX X X\nX   X\nXXXXX\n"))
            {
                game.Press(Keys.Space);

                var map = PlayedGame.Map;
                Assert.True(map.ghosts[0].dead);
                Assert.False(map.ghosts[1].dead);
                // The pac-man list is reordered: number 1 moves to the front and number 0, which
                // caught its ghost, goes last.
                Assert.Equal(new[] { 1, 0 }, map.pacmen.Select(p => p.number));
            }
        }

        /// <summary>
        /// Run i's figures in the same order as PlayedGame.Figures, for comparing a measurement run
        /// with a replayed game.
        /// </summary>
        private static int[] Run(int i) => new[] { GameCore.turns[i], GameCore.ghostsLifeLength[i], GameCore.expanded[i], GameCore.generated[i] };

        [Fact]
        public void MeasurementPlaysEachRunOnTheNextSeedOfTheChain()
        {
            var random = new Random(11);
            // The first run uses seed 11, and each later seed is the next value drawn from a
            // Random(11).
            var seeds = new[] { 11, random.Next(), random.Next() };
            var runs = new List<int[]>();
            using (var game = new PlayedGame(null, "Seed: 11", "PerformedMeasurements: 3"))
            {
                // Q measures the CA algorithm, judging by the " - CA" lines it writes.
                game.Press(Keys.Q);

                Assert.Contains("Seeds: \n" + string.Join("", seeds.Select(s => s + "; ")) + "\n", game.Read("Results.txt"));
                runs.AddRange(Enumerable.Range(0, 3).Select(Run));
            }
            for (int i = 0; i < seeds.Length; i++)
            {
                // Replaying each seed as an ordinary game must reproduce that run's figures, so
                // each measurement run starts like a fresh game on its seed.
                using (var game = new PlayedGame(null, "Seed: " + seeds[i]))
                {
                    game.Press(Keys.Enter);
                    Assert.Equal(runs[i], PlayedGame.Figures);
                }
            }
        }

        [Fact]
        public void RepeatSameMeasurementPlaysEveryRunOnTheFirstSeed()
        {
            using (var game = new PlayedGame(null, "Seed: 11", "PerformedMeasurements: 3", "RepeatSameMeasurement: True"))
            {
                game.Press(Keys.Q);

                // With repetition on, only the first seed is listed, without the "; " separator.
                Assert.Contains("Seeds: \n11\n", game.Read("Results.txt"));
                Assert.Equal(Run(0), Run(1));
                Assert.Equal(Run(0), Run(2));
            }
        }

        [Fact]
        public void InterquartileAveragesLeaveOutTheLowestAndHighestQuarterOfTheRuns()
        {
            using (var game = new PlayedGame(null, "Seed: 9", "PerformedMeasurements: 8"))
            {
                game.Press(Keys.Q);

                var results = game.Read("Results.txt");
                var measured = new Dictionary<string, List<int>>()
                {
                    { "Avg Turn (Q1-Q3): \n", GameCore.turns },
                    { "Avg cumulative survival of ghosts (Q1-Q3): \n", GameCore.ghostsLifeLength },
                    { "Avg Fully expanded (Q1-Q3): \n", GameCore.expanded },
                    { "Avg Generated (Q1-Q3): \n", GameCore.generated },
                };
                foreach (var (header, runs) in measured)
                    Assert.Contains(header + runs.OrderBy(r => r).Skip(2).Take(4).Sum() / 4 + " - CA\n", results);
                // Time is averaged in milliseconds as a double, so the expected text uses the
                // double's default formatting.
                double time = GameCore.times.OrderBy(t => t).Skip(2).Take(4).Sum(t => t.TotalMilliseconds) / 4;
                Assert.Contains("Avg Time (Q1-Q3) [ms]: \n" + time + " - CA\n", results);
            }
        }
    }
}
