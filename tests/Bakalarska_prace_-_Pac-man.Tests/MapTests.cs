/*
 * Writes each map text to a temporary file and loads it into a new Map with the wrapped Manhattan
 * heuristic. The tests then check the message that loading leaves in GameCore.errorLogString and
 * whether invalidMap was set. In the map text, "s x, y" lines place pac-men and "e x, y" lines
 * place ghosts, followed by rows where X is a wall and a space is free. The last two tests cover
 * random placement and neighbours and distances that wrap around the edges.
 */
using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Xunit;

namespace Bakalarska_prace___Pac_man.Tests
{
    /// <summary>
    /// The checks of a loaded map, and the Pac-men that NumberOfPac-men places at random
    /// </summary>
    public class MapTests
    {
        /// <summary>
        /// Loads the map as GameCore.InitializeMap does
        /// </summary>
        private static Map Load(string text, int numberOfPacmen)
        {
            // The log is static and only tested with Contains, so it is cleared to keep earlier
            // messages from matching.
            GameCore.errorLogString = "";
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
            // With null text no file is written, which produces the missing-file message.
            if (text != null)
                File.WriteAllText(path, text);

            var map = new Map(20, 1);
            map.heuristic = new Map.Heuristic(map.HeuristicManhattanForToroidMap);
            map.LoadMap(path, numberOfPacmen);
            File.Delete(path);
            return map;
        }

        /// <summary>
        /// A 4 by 4 room whose only free tiles are the 2 by 2 block from (1, 1) to (2, 2).
        /// </summary>
        private const string Room = "XXXX\nX  X\nX  X\nXXXX\n";

        [Theory]
        [InlineData(null, -1, "No file named \"", false)]
        [InlineData("s 1, 1\ne 2, 2\nXXXX\nX  X\nX   X\nXXXX\n", -1, "Map is not a rectangle. Line 2 (counted from zero)", false)]
        [InlineData("s 4, 1\ne 2, 2\n" + Room, -1, "Pac-man is out of map, its position = {X:4 Y:1}", false)]
        [InlineData("s 1, 1\ne 2, -1\n" + Room, -1, "Ghost is out of map, its position = {X:2 Y:-1}", false)]
        [InlineData("s 1, 1\ne 0, 2\n" + Room, -1, "Ghost is on the tile with a wall. Postion = {X:0 Y:2}", false)]
        [InlineData("s 1, 0\ne 2, 2\n" + Room, -1, "Pac-man is on the tile with a wall. Postion = {X:1 Y:0}", true)]
        [InlineData("s 1, 1\ns 1, 1\ne 2, 2\ne 2, 1\n" + Room, -1, "Two or more pac-man share the same position. Pac-man 0 and 1", false)]
        [InlineData("s 1, 1\ne 4, 1\nXXXXXX\nX XX X\nXXXXXX\n", -1, "There isn't any possible path for agent 0", true)]
        [InlineData(Room, 5, "Too many Pac-men for the selected map.", false)]
        public void MapCheckLeavesItsMessage(string text, int numberOfPacmen, string message, bool invalid)
        {
            var map = Load(text, numberOfPacmen);

            Assert.Contains(message, GameCore.errorLogString);
            Assert.Equal(invalid, map.invalidMap); // no path: PlayOneTurn does nothing
        }

        [Fact]
        public void NumberOfPacmenPlacesEachPacmanAndGhostOnAFreeTile()
        {
            // A fixed seed makes the random placement the same on every run.
            GameCore.random = new Random(1);
            var map = Load(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "map.txt")), 30);

            Assert.Equal("", GameCore.errorLogString);
            Assert.Equal(30, map.pacmen.Count);
            Assert.Equal(30, map.ghosts.Count);
            // The pac-men must be on 30 different tiles; ghosts are only checked to be on free
            // tiles.
            Assert.Equal(30, map.pacmen.Select(p => p.position).Distinct().Count());
            Assert.All(map.pacmen.Select(p => p.position).Concat(map.ghosts.Select(g => g.position)), p => Assert.Equal(' ', map.map[p.Y][p.X]));
            // No pac-man may start on the tile of its own ghost.
            Assert.All(map.pacmen, p => Assert.NotEqual(map.ghosts[p.number].position, p.position));
        }

        [Fact]
        public void NeighboursWrapAroundTheMapAndTheDistanceToo()
        {
            // A 5 by 5 map whose middle row and middle column are open through the borders, so
            // paths can wrap around the edges.
            var map = Load("s 1, 1\ne 3, 3\nXX XX\nX   X\n     \nX   X\nXX XX\n", -1);

            // From (0, 2), the tiles above and below are walls, and the left neighbour wraps to
            // (4, 2).
            Assert.Equal(new[] { new Point(1, 2), new Point(4, 2) }, map.AdjacentSquaresWithoutWalls(new Point(0, 2)));
            Assert.Equal(new[] { new Point(2, 0), new Point(2, 3) }, map.AdjacentSquaresWithoutWalls(new Point(2, 4)));
            Assert.Equal(1, map.HeuristicManhattanForToroidMap(new Point(0, 2), new Point(4, 2)));
            Assert.Equal(1, map.HeuristicManhattanForToroidMap(new Point(2, 0), new Point(2, 4)));
            // The x distance wraps to 1 instead of 4, and the y distance is min(3, 5 - 3) = 2, so
            // the total is 3.
            Assert.Equal(3, map.HeuristicManhattanForToroidMap(new Point(0, 0), new Point(4, 3)));
            // Neither axis gains from wrapping: min(2, 3) + min(2, 3) = 4.
            Assert.Equal(4, map.HeuristicManhattanForToroidMap(new Point(1, 1), new Point(3, 3)));
        }
    }
}
