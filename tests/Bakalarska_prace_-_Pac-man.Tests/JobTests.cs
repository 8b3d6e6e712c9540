/*
 * Drives the game the way a user does: PlayedGame starts GameCore in a temporary folder, appends
 * settings to setting.cfg and presses keys one frame at a time. Each test then reads the static
 * GameCore.map and GameCore's measurement lists. Space, Enter, the solver keys A to H, and the
 * measurement keys E and P are each checked against what should have changed. The expected
 * positions come from the shipped map.txt, so editing that file changes what these tests expect.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Bakalarska_prace___Pac_man.Tests
{
    /// <summary>
    /// One test a job: what each key of GameCore.Update does, on the shipped map unless said otherwise
    /// </summary>
    public class JobTests
    {
        [Fact]
        public void StartReadsTheSettingsAndLoadsTheCheckedMap()
        {
            // The appended lines are read as settings, so "Seed: 5" is expected to reach
            // GameCore.randomSeed and "SearchDepthLimit: 8" to reach map.searchDepthLimit.
            using (new PlayedGame(null, "Seed: 5", "SearchDepthLimit: 8"))
            {
                var map = PlayedGame.Map;
                Assert.Equal("", GameCore.errorLogString);
                Assert.Equal(5, GameCore.randomSeed);
                Assert.Equal(8, map.searchDepthLimit);
                // These sizes and positions are those of the shipped map.txt, listed in pac-man
                // and ghost order.
                Assert.Equal(new Point(12, 9), map.mapSize);
                Assert.Equal(new[] { new Point(1, 1), new Point(10, 1), new Point(1, 7) }, map.pacmen.Select(p => p.position));
                Assert.Equal(new[] { new Point(10, 7), new Point(3, 7), new Point(6, 4) }, map.ghosts.Select(g => g.position));
                Assert.False(map.invalidMap);
                // With no solver key pressed yet, the map is expected to start with the
                // cooperative A* solver.
                Assert.IsType<CooperativeAStarSolver>(map.mAPFSolver);
            }
        }

        [Fact]
        public void SpacePlaysOneTurnWithTheGhostsMovingAtTheirPace()
        {
            using (var game = new PlayedGame(null, "GhostsWaitingTime: 2"))
            {
                var map = PlayedGame.Map;
                for (int turn = 1; turn <= 4; turn++)
                {
                    var ghosts = map.ghosts.Select(g => g.position).ToList();
                    var pacmen = map.pacmen.Select(p => p.position).ToList();

                    game.Press(Keys.Space);

                    Assert.Equal(turn, map.turn);
                    // ghostLifeLength grows by 3 each turn, one for each of the 3 live ghosts, so
                    // no ghost may be caught in these four turns.
                    Assert.Equal(3 * turn, map.ghostLifeLength);
                    // waiting 2 turns, the ghosts first move on the 4th
                    Assert.Equal(turn == 4, !ghosts.SequenceEqual(map.ghosts.Select(g => g.position)));
                    for (int i = 0; i < map.pacmen.Count; i++)
                    {
                        // After a turn, each pac-man's path is expected to begin with the tile it
                        // now stands on.
                        Assert.Equal(map.pacmen[i].position, map.pacmen[i].path[0]);
                        // A pac-man moves at most one tile a turn, with the distance measured
                        // across the wrapped edges; 0 lets it wait.
                        Assert.True(map.HeuristicManhattanForToroidMap(pacmen[i], map.pacmen[i].position) <= 1);
                    }
                }
            }
        }

        [Theory]
        [InlineData(Keys.A)]
        [InlineData(Keys.S)]
        public void SpaceFindsNoPathToAGhostInAWallAndCatchesItWhenItStepsOut(Keys algorithm)
        {
            // the map check lets a ghost on a wall pass: ghost 0 in the right border, whose only way out is to the left
            var shipped = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "map.txt"));
            // The ghost moves from (10, 7) to (11, 7) on the right border.
            using (var game = new PlayedGame(shipped.Replace("e 10, 7", "e 11, 7")))
            {
                // The key restarts the game with the A or S solver before the turn is played.
                game.Press(algorithm);
                var map = PlayedGame.Map;
                var start = map.pacmen.Select(p => p.position).ToList();

                // the first turn of Space plans before the ghost moves, on a thread of its own so that a hang fails
                var firstTurn = Task.Run(() => map.MovePacmenOnMap(false));
                // Wait returns false after 20 seconds, which fails the test instead of hanging it;
                // the task itself keeps running.
                Assert.True(firstTurn.Wait(TimeSpan.FromSeconds(20)), "the search for the ghost in the wall does not end");
                // With no path to the ghost in the wall, no pac-man may move in that turn.
                Assert.Equal(start, map.pacmen.Select(p => p.position));

                // Enter plays on; once the ghost has moved off the wall it can be reached and
                // caught.
                game.Press(Keys.Enter);
                Assert.True(map.AllGhostsDead());
            }
        }

        [Fact]
        public void EnterPlaysUntilEveryGhostIsCaught()
        {
            using (var game = new PlayedGame(null))
            {
                game.Press(Keys.Enter);

                var map = PlayedGame.Map;
                Assert.True(map.AllGhostsDead());
                // p.number indexes the ghost list, so each pac-man must end on the tile where its
                // own ghost was caught.
                Assert.All(map.pacmen, p => Assert.Equal(map.ghosts[p.number].position, p.position));
            }
        }

        [Theory]
        [InlineData(Keys.A, typeof(CooperativeAStarSolver))]
        [InlineData(Keys.S, typeof(GeneralizedAdaptiveSolver))]
        [InlineData(Keys.D, typeof(HCA))]
        [InlineData(Keys.F, typeof(HCGAA))]
        [InlineData(Keys.G, typeof(HwithGAAHCA))]
        [InlineData(Keys.H, typeof(HwithGAAHCGAA))]
        public void RestartKeyReplaysTheSameSeedWithItsAlgorithm(Keys key, Type solver)
        {
            using (var game = new PlayedGame(null, "Seed: 3"))
            {
                // One row of Figures for each of the two runs.
                var played = new int[2][];
                for (int run = 0; run < 2; run++)
                {
                    // Each press restarts: turn 0, every ghost alive, the solver that belongs to
                    // the key.
                    game.Press(key);
                    var map = PlayedGame.Map;
                    Assert.IsType(solver, map.mAPFSolver);
                    Assert.Equal(0, map.turn);
                    Assert.False(map.AllGhostsDead());

                    game.Press(Keys.Enter);
                    Assert.True(map.AllGhostsDead());
                    played[run] = PlayedGame.Figures;
                }
                // Both runs must give the same turns, survival, expanded and generated counts, so
                // a restart reuses the seed from the start.
                Assert.Equal(played[0], played[1]);
                // Replaying must not change the configured seed.
                Assert.Equal(3, GameCore.randomSeed);
            }
        }

        [Fact]
        public void MeasureKeyWritesTheResultsOfOneAlgorithm()
        {
            using (var game = new PlayedGame(null, "PerformedMeasurements: 4", "ResultFileName: hca.txt"))
            {
                // A stale file checks that a measurement overwrites its result file rather than
                // appending to it.
                File.WriteAllText(Path.Combine(game.folder, "hca.txt"), "an earlier measurement");

                game.Press(Keys.E);

                // GameCore.turns holds one entry per performed run.
                Assert.Equal(4, GameCore.turns.Count);
                var results = game.Read("hca.txt");
                Assert.DoesNotContain("an earlier measurement", results);
                Assert.Contains("Performed Measurements: 4\n", results);
                // Each run's turn count is padded to three digits and followed by "; ", for
                // example 7 becomes "007; ".
                Assert.Contains("Turns: \n" + string.Join("", GameCore.turns.Select(t => t.ToString("000") + "; ")) + " - HCA\n", results);
                // 0 runs are expected to have been cut short.
                Assert.Contains("Measurement Terminated: \n0 - HCA\n", results);
            }
        }

        [Fact]
        public void CompareKeyMeasuresAllSixAlgorithmsInOneFile()
        {
            using (var game = new PlayedGame(null, "PerformedMeasurements: 2"))
            {
                game.Press(Keys.P);

                // No ResultFileName is appended here, so the results are read from Results.txt.
                var results = game.Read("Results.txt");
                var names = new[] { "CA", "CGAA", "HCA", "HCGAA", "HpCA", "HpCGAA" };
                Assert.Contains("Measurement Terminated: \n" + string.Join("", names.Select(n => "0 - " + n + "\n")), results);
                // The six lines after the first "Turns:" header are expected to be one line per
                // algorithm, in the order of names.
                var turns = results.Split("Turns: \n")[1].Split('\n').Take(6).ToList();
                // Only the part from " - " on is compared, because the turn counts before it
                // depend on the runs.
                Assert.Equal(names.Select(n => " - " + n), turns.Select(l => l.Substring(l.IndexOf(" - "))));
            }
        }
    }
}
