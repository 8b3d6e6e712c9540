/*
 * Loads a grid of 'X' walls and ' ' free tiles from a text file and pairs each pac-man with a
 * ghost. Positions come either from the file or from random placement, and the result is
 * validated. The map then runs turns: MoveGhosts walks living ghosts randomly, and MovePacmenOnMap
 * asks the selected solver for paths and steps each pac-man one tile. A ghost dies when its own
 * pac-man reaches it, and that pac-man is sent to the end of the list. Every edge wraps to the
 * opposite side. heuristic must be assigned before LoadMap, because validation runs an RRAs search
 * that calls it.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Bakalarska_prace___Pac_man
{
    public class Map
    {
        #region Fields

        public int searchDepthLimit;

        /// <summary>
        /// Created by InitMAPFSolver and called by MovePacmenOnMap, so it must exist before the
        /// first pac-man turn.
        /// </summary>
        public MAPFSolver mAPFSolver;
        /// <summary>
        /// Used by RRAs during validation and handed to the CA and CGAA solvers when they are
        /// built.
        /// </summary>
        public Heuristic heuristic;
        /// <summary>
        /// Only read when composing the statistics text.
        /// </summary>
        private GlobContent.AlgorithmNames algorithmName;

        /// <summary>
        /// Tiles indexed map[y][x]; 'X' is a wall and ' ' is free.
        /// </summary>
        public List<List<char>> map = new List<List<char>>();
        /// <summary>
        /// X is the length of the last map line read and Y is the number of rows. The rectangle
        /// check compares every row against X.
        /// </summary>
        public Point mapSize = new Point(0, 0);
        /// <summary>
        /// Ghost i belongs to the pac-man whose number is i. This list is never reordered, while
        /// pacmen is reordered as ghosts die.
        /// </summary>
        public List<Ghost> ghosts = new List<Ghost>();
        public List<Pacman> pacmen = new List<Pacman>();

        /// <summary>
        /// Counts MovePacmenOnMap calls; while it is 0 the first call always computes paths.
        /// </summary>
        public int turn = 0;

        /// <summary>
        /// RRAs adds one for each new open-list entry. It is reset after validation so that search
        /// is not included in the statistics.
        /// </summary>
        public int generated = 0;
        /// <summary>
        /// Grows by one for every living ghost on each pac-man turn; see MovePacmenOnMap for when a
        /// turn counts.
        /// </summary>
        public int ghostLifeLength = 0;

        public float scale = 1;

        /// <summary>
        /// RRAs adds one per dequeued tile. It is reset after validation, like generated.
        /// </summary>
        public int expanded = 0;

        /// <summary>
        /// Set when a ghost dies, either in MoveGhosts or after pac-men move. It forces a replan on
        /// the next pac-man turn even if the ghosts did not move.
        /// </summary>
        private bool ghostKilledLastTurn;

        /// <summary>
        /// Set only when some pac-man cannot reach its ghost. Unlike the other validation failures,
        /// it leaves the agents in place.
        /// </summary>
        public bool invalidMap = false;

        #endregion

        #region Constructor
        public Map(int searchDepthLimit, float scale)
        {
            this.searchDepthLimit = searchDepthLimit;
            this.scale = scale;
        }

        #endregion

        #region Loading from file
        /// <summary>
        /// numberOfPacmen -1 to use pacman and ghost positios from file
        /// </summary>
        /// <param name="mapName"></param>
        public void LoadMap(string mapName, int numberOfPacmen)
        {
            // A missing file only logs an error. Placement and validation below still run on the
            // empty map.
            if (File.Exists(mapName))
            {
                using (StreamReader sr = new StreamReader(mapName))
                {
                    char spaceChar = ' ';
                    string line;

                    while ((line = sr.ReadLine()) != null)
                    {
                        // Blank lines are skipped. Lines starting with any other character,
                        // including 's' and 'e' when placement is random, are ignored.
                        if (line.Length == 0)
                        {
                            continue;
                        }
                        else if (line[0] == 's' && numberOfPacmen == -1) //Pacman
                        {
                            // Expected form is a letter followed by "x, y". For example, "s 3, 5"
                            // splits into "s", "3," and "5", which gives x = 3 after trimming the
                            // comma and y = 5.
                            string[] words = line.Split(spaceChar);
                            int x = Convert.ToInt32(words[1].TrimEnd(','));
                            int y = Convert.ToInt32(words[2]);
                            pacmen.Add(new Pacman(new Point(x, y), pacmen.Count));
                        }
                        else if (line[0] == 'e' && numberOfPacmen == -1) //Ghost
                        {
                            string[] words = line.Split(spaceChar);
                            int x = Convert.ToInt32(words[1].TrimEnd(','));
                            int y = Convert.ToInt32(words[2]);
                            // Ghost numbers follow file order, so the n-th 'e' line pairs with the
                            // n-th 's' line. Setting lastPosition to the start tile lets the
                            // ghost's first move go in any direction.
                            ghosts.Add(new Ghost(new Point(x, y), new Point(x, y), ghosts.Count));
                        }
                        else if (line[0] == 'X' || line[0] == ' ') //Map
                        {
                            // A row is read only up to its first character that is neither 'X' nor
                            // ' '.
                            map.Add(new List<char>());
                            for (int i = 0; i < line.Length; i++)
                            {
                                if (line[i] == 'X' || line[i] == ' ')
                                    map[mapSize.Y].Add(line[i]);
                                else
                                    break;
                            }
                            // The width comes from the whole line length, not from the tiles kept,
                            // so a row cut short by another character fails the rectangle check.
                            mapSize.X = line.Length;
                            mapSize.Y++;
                        }
                    }
                }
            }

            else
                GameCore.errorLogString += "No file named \"" + mapName + "\" was found.\n";

            // Random placement waits until every row is read, because it needs the full set of
            // free tiles.
            if (numberOfPacmen != -1)
                PlacePacmen(numberOfPacmen);

            MapValidytyCheck();
        }

        private void PlacePacmen(int numberOfPacmen)
        {
            // Gathers every free tile, row by row.
            List<Point> freePoints = new List<Point>();

            for (int y = 0; y < mapSize.Y; y++)
            {
                for (int x = 0; x < mapSize.X; x++)
                {
                    if (map[y][x] == ' ')
                    {
                        freePoints.Add(new Point(x, y));
                    }
                }
            }

            // This only rejects more pac-men than free tiles. Ghosts are drawn from the same pool
            // without removal, so they can share tiles with each other and with other pac-men.
            if (numberOfPacmen > freePoints.Count)
            {
                GameCore.errorLogString += "Too many Pac-men for the selected map.\n";
            }
            else
            {
                for (int i = 0; i < numberOfPacmen; i++)
                {
                    Point ghostPoint = freePoints[GameCore.random.Next(freePoints.Count)];
                    ghosts.Add(new Ghost(ghostPoint, ghostPoint, i));
                }

                for (int i = 0; i < numberOfPacmen; i++)
                {
                    Point pacmanPoint = freePoints[GameCore.random.Next(freePoints.Count)];
                    // A pac-man may not start on its own ghost's tile. On a hit, the same index i
                    // is drawn again.
                    if (pacmanPoint == ghosts[i].position)
                    {
                        if (freePoints.Count == 1) //the only free tile left is the one of its own ghost
                        {
                            GameCore.errorLogString += "Too many Pac-men for the selected map.\n";
                            pacmen.Clear();
                            ghosts.Clear();
                            return;
                        }
                        i--;
                        continue;
                    }
                    pacmen.Add(new Pacman(pacmanPoint, i));
                    // Removing the tile keeps pac-men on distinct tiles for later draws.
                    freePoints.Remove(pacmanPoint);
                }
            }
        }

        /// <summary>
        /// Checks run in order. Shape, bounds and count failures log an error, clear the agents and
        /// return. Wall and overlap problems only log the first case found. An unreachable ghost
        /// sets invalidMap.
        /// </summary>
        private void MapValidytyCheck()
        {
            for (int i = 0; i < mapSize.Y; i++)
            {
                // A non-rectangular map is also emptied, so Draw then shows nothing.
                if (map[i].Count != mapSize.X)
                {
                    GameCore.errorLogString += "Map is not a rectangle. Line " + i.ToString() + " (counted from zero) has different number of tiles than the previous ones.\n";
                    map.Clear();
                    pacmen.Clear();
                    ghosts.Clear();
                    return;
                }
            }

            for (int i = 0; i < pacmen.Count; i++)
            {
                Point pos = pacmen[i].position;
                if ((pos.X < 0 || pos.X >= mapSize.X) || (pos.Y < 0 || pos.Y >= mapSize.Y))
                {
                    GameCore.errorLogString += "Pac-man is out of map, its position = " + pos.ToString() + "\n";
                    pacmen.Clear();
                    ghosts.Clear();
                    return;
                }
            }

            for (int i = 0; i < ghosts.Count; i++)
            {
                Point pos = ghosts[i].position;
                if ((pos.X < 0 || pos.X >= mapSize.X) || (pos.Y < 0 || pos.Y >= mapSize.Y))
                {
                    GameCore.errorLogString += "Ghost is out of map, its position = " + pos.ToString() + "\n";
                    pacmen.Clear();
                    ghosts.Clear();
                    return;
                }
            }

            // Pairs are matched by index, so the counts must agree before the tile checks read
            // ghosts[i] next to pacmen[i].
            if (pacmen.Count != ghosts.Count)
            {
                GameCore.errorLogString += "Number of pac-men (" + pacmen.Count + ") and ghosts (" + ghosts.Count + ") differs.\n";
                pacmen.Clear();
                ghosts.Clear();
                return;
            }

            bool noMatch = false;
            for (int i = 0; i < pacmen.Count; i++)
            {
                if (map[ghosts[i].position.Y][ghosts[i].position.X] != ' ')
                {
                    GameCore.errorLogString += "Ghost is on the tile with a wall. Postion = " + ghosts[i].position.ToString() + "\n";
                    break;
                }
                if (map[pacmen[i].position.Y][pacmen[i].position.X] != ' ')
                {
                    GameCore.errorLogString += "Pac-man is on the tile with a wall. Postion = " + pacmen[i].position.ToString() + "\n";
                    break;
                }
                // Each overlapping partner of pac-man i is logged, and the outer loop stops after
                // the first pac-man that has any.
                for (int j = 0; j < pacmen.Count; j++)
                    if (i != j && pacmen[i].position == pacmen[j].position)
                    {
                        GameCore.errorLogString += "Two or more pac-man share the same position. Pac-man " + pacmen[i].number + " and " + pacmen[j].number + " (counted from zero)\n";
                        noMatch = true;
                    }

                if (noMatch)
                    break;
            }

            // For each pair, a reverse search starts at the ghost and is asked for the step count
            // to the pac-man. Int32.MaxValue means its open list ran empty first.
            for (int agentNum = 0; agentNum < pacmen.Count; agentNum++)
            {
                var abstractPath = new RRAs(this, ghosts[agentNum].position, pacmen[agentNum].position); //Abstraction with RRAs
                if (abstractPath.AbstractDist(pacmen[agentNum].position) == Int32.MaxValue)
                {
                    GameCore.errorLogString += "There isn't any possible path for agent " + agentNum + " due to map obstacles (counted from zero).\n";
                    invalidMap = true;
                    break;
                }
            }

            // Discards the counts produced by the validation searches.
            expanded = 0;
            generated = 0;
        }

        #endregion

        #region Play function

        public void MovePacmenOnMap(bool ghostsMoved)
        {
            bool outOfPaths = false;
            // Equals ghostsMoved || turn == 0 || ghostKilledLastTurn. Paths are recomputed on the
            // first turn, after ghosts move, and after a kill has reordered pacmen.
            if (!(!ghostsMoved && turn != 0) || ghostKilledLastTurn)
            {
                ghostKilledLastTurn = false;
                if (!mAPFSolver.Paths()) //Compute paths with selected algorithm only when the ghosts have moved, because their move is able to invalidate cetain path
                    outOfPaths = true;
            }

            // If any single pac-man has no path, every pac-man stays put this turn.
            for (int i = 0; i < pacmen.Count; i++)
                if (pacmen[i].path == null)
                    outOfPaths = true;

            if (!outOfPaths) //Just moving pac-men
            {
                for (int i = 0; i < pacmen.Count; i++)
                {
                    // path[0] is the current tile. With path [A, B, C], the pac-man moves to B and
                    // the path becomes [B, C]. A one-tile path means it stays put.
                    if (pacmen[i].path.Count > 1)
                    {
                        // In this branch, a living ghost counts only if its pac-man actually
                        // moved; in the stalled branch below, every living ghost counts.
                        if (!ghosts[pacmen[i].number].dead) //ghostPenalty
                            ghostLifeLength++;

                        pacmen[i].position = pacmen[i].path[1];
                        pacmen[i].path.RemoveAt(0);
                    }
                }
            }
            else
            {
                for (int i = 0; i < pacmen.Count; i++)
                    if (!ghosts[pacmen[i].number].dead) //ghostPenalty
                        ghostLifeLength++;
            }
            // Checked after moving, so a pac-man stepping onto its ghost kills it this turn. The
            // result decides whether the next call replans.
            ghostKilledLastTurn = GhostsKilledCheck();
            turn++;
        }

        #endregion

        #region Algorithm setting

        /// <summary>
        /// The CA and CGAA solvers receive the current heuristic delegate, so it must be set first.
        /// An algorithm not listed here leaves mAPFSolver unchanged.
        /// </summary>
        internal void InitMAPFSolver(GlobContent.AlgorithmNames algorithm)
        {
            algorithmName = algorithm;
            if (algorithm == GlobContent.AlgorithmNames.CA)
                mAPFSolver = new CooperativeAStarSolver(this, heuristic);
            else if (algorithm == GlobContent.AlgorithmNames.CGAA)
                mAPFSolver = new GeneralizedAdaptiveSolver(this, heuristic);
            else if (algorithm == GlobContent.AlgorithmNames.HCA)
                mAPFSolver = new HCA(this);
            else if (algorithm == GlobContent.AlgorithmNames.HCGAA)
                mAPFSolver = new HCGAA(this);
            else if (algorithm == GlobContent.AlgorithmNames.HpCA)
                mAPFSolver = new HwithGAAHCA(this);
            else if (algorithm == GlobContent.AlgorithmNames.HpCGAA)
                mAPFSolver = new HwithGAAHCGAA(this);
        }
        #endregion

        #region Heuristics
        public delegate int Heuristic(Point p1, Point p2);

        /// <summary>
        /// Distance without wrapping; for example, (0,0) to (3,4) gives 7.
        /// </summary>
        public int HeuristicManhattan(Point p1, Point p2)
        {
            return Math.Abs(p1.X - p2.X) + Math.Abs(p1.Y - p2.Y);
        }

        /// <summary>
        /// Takes the shorter way round in each axis because edges wrap. For example, on width 10, x
        /// = 1 and x = 9 differ by 8, which exceeds 5, so the horizontal distance becomes 10 - 8 =
        /// 2.
        /// </summary>
        public int HeuristicManhattanForToroidMap(Point p1, Point p2)
        {
            int horizontallDiff = Math.Abs(p1.X - p2.X);
            int verticalDiff = Math.Abs(p1.Y - p2.Y);
            if (horizontallDiff > mapSize.X / 2)
                horizontallDiff = mapSize.X - horizontallDiff;

            if (verticalDiff > mapSize.Y / 2)
                verticalDiff = mapSize.Y - verticalDiff;

            return horizontallDiff + verticalDiff;
        }

        #endregion

        #region Ghost

        /// <summary>
        /// This is a random walk that avoids turning back. The tile just left is excluded unless it
        /// is the only free neighbour.
        /// </summary>
        public void MoveGhosts()
        {
            for (int i = 0; i < ghosts.Count; i++)
            {
                if (ghosts[i].dead)
                    continue;
                var list = AdjacentSquaresWithoutWalls(ghosts[i].position);
                // Holds at the start, since lastPosition equals the spawn tile. Here lastPosition
                // is not updated, so on the next move the spawn tile is excluded.
                if (ghosts[i].position == ghosts[i].lastPosition) // can go back
                {
                    ghosts[i].position = list[GameCore.random.Next(list.Count)];
                }
                else if (list.Count == 1) // can't go back
                {
                    ghosts[i].lastPosition = ghosts[i].position;
                    ghosts[i].position = list[0];
                }
                else // can go back but it has more options instead of going back
                {
                    // For example, a corridor tile with the previous tile A and another neighbour
                    // B leaves only B to choose.
                    list.Remove(ghosts[i].lastPosition);
                    ghosts[i].lastPosition = ghosts[i].position;
                    ghosts[i].position = list[GameCore.random.Next(list.Count)];
                }
            }
            // Only a kill writes the flag here, so a kill flag already set is not cleared before
            // the pac-men's turn reads it.
            bool ghostKilled = GhostsKilledCheck();
            if (ghostKilled)
                ghostKilledLastTurn = ghostKilled;
        }

        /// <summary>
        /// A ghost dies only when its own pac-man stands on its tile. Killers are moved to the end
        /// of pacmen after the loop, because reordering the list during the indexed loop would skip
        /// or revisit entries.
        /// </summary>
        private bool GhostsKilledCheck()
        {
            List<Pacman> pacmenToMove = new List<Pacman>();
            for (int i = 0; i < ghosts.Count; i++)
            {
                if (ghosts[pacmen[i].number].dead)
                    continue;
                if (ghosts[pacmen[i].number].position == pacmen[i].position)
                {
                    ghosts[pacmen[i].number].dead = true;
                    pacmenToMove.Add(pacmen[i]);
                }
            }
            foreach(Pacman pacman in pacmenToMove)
                MovePacmanToLastPosition(pacman);

            if (pacmenToMove.Count > 0)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Places the pac-man at the end of pacmen, behind every other pac-man.
        /// </summary>
        private void MovePacmanToLastPosition(Pacman pacman)
        {
            pacmen.Remove(pacman);
            pacmen.Add(pacman);
        }

        #endregion

        #region Others
        /// <summary>
        /// returns false if at least one ghost is alive true when all ghost are dead
        /// </summary>
        /// <returns></returns>
        public bool AllGhostsDead()
        {
            // Also returns true when there are no ghosts at all.
            foreach (Ghost ghost in ghosts)
                if (!ghost.dead)
                    return false;
            return true;
        }

        /// <summary>
        /// Function returns the points, that create the possible move for a player from the position
        /// </summary>
        public List<Point> AdjacentSquaresWithoutWalls(Point point)
        {
            // Checks right, down, left and up in that order. A step past an edge wraps to the
            // opposite edge; for example, x = width - 1 looks at x = 0. RRAs relies on this order
            // and reverses it.
            List<Point> list = new List<Point>();
            if (point.X + 1 < mapSize.X)
            { 
                if(map[point.Y][point.X + 1] == ' ')
                    list.Add(new Point(point.X + 1, point.Y));
            }
            else
            {
                if (map[point.Y][0] == ' ')
                    list.Add(new Point(0, point.Y));
            }

            if (point.Y + 1 < mapSize.Y)
            {
                if (map[point.Y + 1][point.X] == ' ')
                    list.Add(new Point(point.X, point.Y + 1));
            }
            else
            {
                if (map[0][point.X] == ' ')
                    list.Add(new Point(point.X, 0));
            }

            if (point.X - 1 >= 0)
            {
                if (map[point.Y][point.X - 1] == ' ')
                    list.Add(new Point(point.X - 1, point.Y));
            }
            else
            {
                if (map[point.Y][mapSize.X - 1] == ' ')
                    list.Add(new Point(mapSize.X - 1, point.Y));
            }

            if (point.Y - 1 >= 0)
            {
                if (map[point.Y - 1][point.X] == ' ')
                    list.Add(new Point(point.X, point.Y - 1));
            }
            else
            {
                if (map[mapSize.Y - 1][point.X] == ' ')
                    list.Add(new Point(point.X, mapSize.Y - 1));
            }

            return list;
        }

        internal void Draw(SpriteBatch spriteBatch)
        {
            // An empty map, left by a failed load or the rectangle check, draws nothing.
            if (map.Count == 0)
                return;

            //Drawing map
            Texture2D sprite;
            for (int y = 0; y < mapSize.Y; y++)
            {
                for (int x = 0; x < mapSize.X; x++)
                {
                    sprite = GlobContent.spr_empty;
                    if (map[y][x] == 'X')
                        sprite = GlobContent.spr_wall;
                    // The origin at half the sprite size centres each sprite on the tile's pixel
                    // point.
                    spriteBatch.Draw(sprite, CoordinatesToPixels(new Point(x, y)), null, Color.White, 0, new Vector2(sprite.Width / 2.0f, sprite.Height / 2.0f), scale, SpriteEffects.None, 0f);
                }
            }

            //Drawing coordinates around map
            string str;
            // Row numbers go in the column just right of the map, and column numbers in the row
            // just below it.
            for (int y = 0; y < mapSize.Y; y++)
            {
                str = y.ToString();
                spriteBatch.DrawString(GlobContent.arialBold, str, CoordinatesToPixels(new Point(mapSize.X, y)), Color.Black, 0, new Vector2(GlobContent.arialBold.MeasureString(str).X / 2.0f, GlobContent.arialBold.MeasureString(str).Y / 2.0f), scale, SpriteEffects.None, 0f);
            }

            for (int x = 0; x < mapSize.X; x++)
            {
                str = x.ToString();
                spriteBatch.DrawString(GlobContent.arialBold, str, CoordinatesToPixels(new Point(x, mapSize.Y)), Color.Black, 0, new Vector2(GlobContent.arialBold.MeasureString(str).X / 2.0f, GlobContent.arialBold.MeasureString(str).Y / 2.0f), scale, SpriteEffects.None, 0f);
            }

            //Drawing pac-man and ghosts
            for (int i = 0; i < pacmen.Count; i++)
            {
                // Ghost i is labelled i. pacmen[i] may belong to a different ghost after
                // reordering, so its label uses its own number.
                if (!ghosts[i].dead)
                {
                    sprite = GlobContent.spr_ghost;
                    spriteBatch.Draw(sprite, CoordinatesToPixels(ghosts[i].position), null, Color.White, 0, new Vector2(sprite.Width / 2.0f, sprite.Height / 2.0f), scale, SpriteEffects.None, 0f);

                    str = i.ToString();
                    spriteBatch.DrawString(GlobContent.arialBold, str, CoordinatesToPixels(ghosts[i].position), Color.Black, 0, new Vector2(GlobContent.arialBold.MeasureString(str).X / 2.0f, GlobContent.arialBold.MeasureString(str).Y / 2.0f), scale, SpriteEffects.None, 0f);

                }
                sprite = GlobContent.spr_pacman;
                spriteBatch.Draw(sprite, CoordinatesToPixels(pacmen[i].position), null, Color.White, 0, new Vector2(sprite.Width / 2.0f, sprite.Height / 2.0f), scale, SpriteEffects.None, 0f);

                str = pacmen[i].number.ToString();
                spriteBatch.DrawString(GlobContent.arialBold, str, CoordinatesToPixels(pacmen[i].position), Color.Black, 0, new Vector2(GlobContent.arialBold.MeasureString(str).X / 2.0f, GlobContent.arialBold.MeasureString(str).Y / 2.0f), scale, SpriteEffects.None, 0f);
            }

            //Drawing paths
            for (int i = 0; i < pacmen.Count; i++)
            {
                if (pacmen[i].path != null)
                {
                    for (int j = 0; j < pacmen[i].path.Count - 1; j++)
                    {
                        // Consecutive path tiles more than one apart mean the path wraps across an
                        // edge. Each of the two tiles then gets a line out to its own map border
                        // instead of a line across the map.
                        if (AreSquaresVisualyAdjacent(pacmen[i].path[j], pacmen[i].path[j + 1]))
                        {
                            GlobContent.DrawLine(spriteBatch, CoordinatesToPixels(pacmen[i].path[j]) + PacmenPathLineShift(pacmen[i].number), CoordinatesToPixels(pacmen[i].path[j + 1]) + PacmenPathLineShift(pacmen[i].number), Color.Black, 1);
                        }
                        else //Path on the edge of the map, making a Pac-man to go through edge of the map
                        {
                            GlobContent.DrawLine(spriteBatch, CoordinatesToPixels(pacmen[i].path[j]) + PacmenPathLineShift(pacmen[i].number),
                                PixelsOfMapEdgeBetweenCoordinatesWithShift(pacmen[i].path[j], pacmen[i].path[j + 1], pacmen[i].number), Color.Black, 1);
                            GlobContent.DrawLine(spriteBatch, CoordinatesToPixels(pacmen[i].path[j + 1]) + PacmenPathLineShift(pacmen[i].number),
                                PixelsOfMapEdgeBetweenCoordinatesWithShift(pacmen[i].path[j + 1], pacmen[i].path[j], pacmen[i].number), Color.Black, 1);
                        }
                    }
                }
            }

            str = AllStats();
            // The statistics text starts two tiles to the right of the map.
            spriteBatch.DrawString(GlobContent.arial, str, CoordinatesToPixels(new Point(mapSize.X + 2, 1)), Color.Black);
        }

        //Writing all stats
        string AllStats()
        {
            // Mixes this map's live counters with totals and averages over the measurements kept
            // in GameCore.
            return "Algorithm: " + algorithmName.ToString() + "\nSeed: " + GameCore.randomSeed.ToString() + "\nTurn: " + turn.ToString() + "\nCumulative survival of ghosts: " + ghostLifeLength.ToString() + "\nFully expanded: " + expanded.ToString() + "\nGenerated: " + generated.ToString() + "\n\n\nPerformed measurements: " + GameCore.measurementsCount.ToString() + "\nRepeat Same Measurement: " + GameCore.repeatSameMeasurement.ToString() + "\n\n" + StatsSum() + "\n" + StatsAvg() + "\n\n\n";
        }

        //Writing all stats to file
        public string StatsToFile()
        {
            return "Algorithm: " + algorithmName.ToString() + "\n\n" + StatsSum() + "\n" + StatsAvg() + "\n\n";
        }

        public string StatsHeaderToFile()
        {
            return "Performed measurements: " + GameCore.measurementsCount.ToString() + "\nRepeat Same Measurement: " + GameCore.repeatSameMeasurement.ToString() + "\n\n";
        }

        string StatsSum()
        {
            return "Sums: \nTurns: " + GameCore.turns.Sum().ToString() + "\nCumulative survival of ghosts: " + GameCore.ghostsLifeLength.Sum().ToString() + "\nFully expanded: " + GameCore.expanded.Sum().ToString() + "\nGenerated: " + GameCore.generated.Sum().ToString() + "\nTime: " + new TimeSpan(GameCore.times.Sum(x => x.Ticks)).ToString() + "\n";
        }

        string StatsAvg()
        { 
            // Each average divides its sum by the measurement count. Time averages the summed
            // ticks and rebuilds a TimeSpan.
            return "Average: \nTurns: " + (GameCore.turns.Sum() / GameCore.measurementsCount).ToString() + "\nCumulative survival of ghosts: " + (GameCore.ghostsLifeLength.Sum() / GameCore.measurementsCount).ToString() + "\nFully expanded: " + (GameCore.expanded.Sum() / GameCore.measurementsCount).ToString() + "\nGenerated: " + (GameCore.generated.Sum() / GameCore.measurementsCount).ToString() + "\nTime: " + (new TimeSpan(GameCore.times.Sum(x => x.Ticks) / GameCore.measurementsCount).ToString()) + "\n";
        }

        bool AreSquaresVisualyAdjacent(Point point1, Point point2)
        {
            // Within one tile on both axes. A wrapped step differs by the full width or height, so
            // it fails this test.
            return Math.Abs(point1.X - point2.X) <= 1 && (Math.Abs(point1.Y - point2.Y) <= 1);
        }

        Vector2 PacmenPathLineShift(int pacmanNumber)
        {
            // Spreads the path lines of different pac-men across the tile. With tile width w,
            // pac-man n of k is offset by w*scale*((n+1)/(k+1) - 1/2) on both axes. For example,
            // with w = 32, scale 1 and 3 pac-men, numbers 0, 1 and 2 get offsets -8, 0 and +8.
            float shift = GlobContent.spr_empty.Width * this.scale / (this.pacmen.Count + 1) * (pacmanNumber + 1) - GlobContent.spr_empty.Width * this.scale / 2;
            return new Vector2(shift, shift);
        }

        Vector2 CoordinatesToPixels(Point position)
        {
            // Tile (0,0) is centred at pixel (30, 70), and each tile spans the empty sprite's size
            // times scale.
            return new Vector2(30 + position.X * GlobContent.spr_empty.Width * scale, 70 + position.Y * GlobContent.spr_empty.Height * scale);
        }

        Vector2 PixelsOfMapEdgeBetweenCoordinatesWithShift(Point position1, Point position2, int pacmanNumber)
        {
            // The unit vector points from position2 toward position1. For a wrap from x = 0 to x =
            // width - 1, it is (-1, 0) at x = 0, so the line runs half a tile out to the left
            // border.
            Point direction = position1 - position2;
            Vector2 normalized = new Vector2(direction.X, direction.Y);
            normalized.Normalize();
            Vector2 shift = PacmenPathLineShift(pacmanNumber);
            // The pac-man's shift is kept only along the border, so the line ends exactly on the
            // edge.
            if (normalized.Y != 0)
                shift.Y = 0;
            else
                shift.X = 0;
            Vector2 result = CoordinatesToPixels(position1) + normalized * GlobContent.spr_empty.Width * this.scale / 2 + shift;

            return result;
        }
        #endregion
    }
}
