/*
 * Runs a resumable grid A* from a ghost's square towards Pacman and keeps its results for later
 * queries. Per-square grids hold the distance from the start (d), the number of the search that
 * last touched the square, and a heuristic that is adapted lazily between searches from the
 * previous search's path cost and a running heuristic offset. Each later search is opened by
 * GoalStateChanged, then AInit, then ResumeRRA. AbstractDist answers distance queries by reusing
 * closed squares or resuming the same queue. Two space-time key structs follow.
 */
using System.Collections.Generic;
using System;
using Priority_Queue;
using Microsoft.Xna.Framework;

namespace Bakalarska_prace___Pac_man
{
    internal class ResumableAStarSearch
    {
        /// <summary>
        /// Supplies walls, neighbours, the base heuristic and the expanded/generated counters.
        /// </summary>
        private Map map;

        public Point goalStatePacman;
        /// <summary>
        /// Current search number; starts at 1 so that 0 in the search grid means a square was never
        /// initialized.
        /// </summary>
        private int counter;
        /// <summary>
        /// Stands for unreached or unknown distance; also returned and recorded as the path cost
        /// when no path exists.
        /// </summary>
        private const int maxVal = 1000000;
        /// <summary>
        /// Its number selects the ghost in map.ghosts, and its position becomes the goal after a
        /// move.
        /// </summary>
        private Pacman pacman;

        private SimplePriorityQueue<Point> q = new SimplePriorityQueue<Point>();
        /// <summary>
        /// Indexed [Y][X], as are search and heuristics.
        /// </summary>
        private List<List<int>> d = new List<List<int>>();
        private List<List<int>> search = new List<List<int>>();
        /// <summary>
        /// Indexed by search number; entry 0 is a placeholder so each search appends its goal cost
        /// at index counter.
        /// </summary>
        private List<int> pathCost = new List<int>();
        /// <summary>
        /// Cumulative heuristic offset per search number; a state last seen in search k has its h
        /// reduced by deltah[counter] - deltah[k].
        /// </summary>
        private List<int> deltah = new List<int>();
        private List<List<int>> heuristics = new List<List<int>>();

        /// <summary>
        /// Leaves map null and every grid empty, so no method can be used on such an instance.
        /// </summary>
        public ResumableAStarSearch() 
        {
        
        }

        public ResumableAStarSearch(Map map, Point ghostStartState, Point goalStatePacman, Pacman pacman)
        {
            this.map = map;
            this.goalStatePacman = goalStatePacman;
            this.pacman = pacman;
            counter = 1;

            // Placeholders for index 0 and deltah[1] = 0, which keeps both lists aligned with
            // counter starting at 1.
            deltah.Add(-1);
            deltah.Add(0);
            pathCost.Add(-1);

            for(int i = 0; i < map.mapSize.Y; i++)
            {
                d.Add(new List<int>());
                search.Add(new List<int>());
                heuristics.Add(new List<int>());
                for(int p = 0; p < map.mapSize.X; p++)
                {
                    d[i].Add(maxVal);
                    search[i].Add(0);
                    heuristics[i].Add(-1);
                }
            }

            InitializeState(map.ghosts[pacman.number].position);
            InitializeState(goalStatePacman);

            // Set after InitializeState, which would otherwise reset this d to maxVal.
            d[ghostStartState.Y][ghostStartState.X] = 0;
            q.Enqueue(ghostStartState, 0);

            ResumeRRA(goalStatePacman);
        }

        //RRA*
        private bool ResumeRRA(Point stateToFind)
        {
            // Pops the lowest d + h square and relaxes its neighbours.
            while (q.Count > 0)
            {
                Point u = q.Dequeue();
                map.expanded++;
                List<Point> reversedNeighbors = ReversedNeighbors(u);
                for (int i = 0; i < reversedNeighbors.Count; i++)
                {
                    // Brings the neighbour's d and h up to date for the current search before they
                    // are compared.
                    InitializeState(reversedNeighbors[i]);
                    int tentativeD = d[u.Y][u.X] + CostFunction(u, reversedNeighbors[i]);
                    if (tentativeD < d[(reversedNeighbors[i].Y)][(reversedNeighbors[i].X)])
                    {
                        d[reversedNeighbors[i].Y][reversedNeighbors[i].X] = tentativeD;
                        if (q.Contains(reversedNeighbors[i]))
                            q.UpdatePriority(reversedNeighbors[i], tentativeD + heuristics[reversedNeighbors[i].Y][reversedNeighbors[i].X]);
                        else
                        {
                            q.Enqueue(reversedNeighbors[i], tentativeD + heuristics[reversedNeighbors[i].Y][reversedNeighbors[i].X]);
                            map.generated++;
                        }
                    }
                }
                // Checked after expanding u, so the target's neighbours are already queued when
                // the search pauses, and resuming continues from there.
                if(u == stateToFind)
                {
                    if(stateToFind == goalStatePacman)
                    {
                        pathCost.Add(d[u.Y][u.X]);
                    }
                    return true;
                }
            }
            // An exhausted queue means the goal is unreachable, and maxVal keeps pathCost aligned
            // with counter.
            if (stateToFind == goalStatePacman)
                pathCost.Add(maxVal);
            return false;
        }

        //restart the search from the ghost's position after pacman has moved
        public bool BasicSearchAfterPacManMove()
        {
            // Must precede AInit so the new counter and goal are in force when the start and goal
            // squares are reinitialized.
            GoalStateChanged(pacman.position);
            AInit();
            return ResumeRRA(goalStatePacman);
        }

        //A*
        private void AInit()
        {
            InitializeState(map.ghosts[pacman.number].position);
            InitializeState(goalStatePacman);

            d[map.ghosts[pacman.number].position.Y][map.ghosts[pacman.number].position.X] = 0;
            // Drops the frontier of the previous search, whose priorities were built for the old
            // goal.
            q.Clear();
            q.Enqueue(map.ghosts[pacman.number].position, 0);
        }

        //RRAAs*
        public void GoalStateChanged(Point newPacmanPos)
        {
            if (goalStatePacman != newPacmanPos)
            {
                InitializeState(newPacmanPos);
                // If the new goal was reached with d + h under the last path cost, h is raised to
                // that cost minus d. Its adapted h is then added to the running offset.
                if (d[newPacmanPos.Y][newPacmanPos.X] + heuristics[newPacmanPos.Y][newPacmanPos.X] < pathCost[counter])
                    heuristics[newPacmanPos.Y][newPacmanPos.X] = pathCost[counter] - d[newPacmanPos.Y][newPacmanPos.X];
                deltah.Add(deltah[counter] + heuristics[newPacmanPos.Y][newPacmanPos.X]);


                goalStatePacman = newPacmanPos;
            }
            else
                deltah.Add(deltah[counter]);
            counter++;
        }

        /// <summary>
        /// Every move costs 1, so d counts steps.
        /// </summary>
        private int CostFunction(Point u, Point neighbor)
        {
                return 1;
        }

        private List<Point> ReversedNeighbors(Point u)
        {
            List<Point> neighbors = map.AdjacentSquaresWithoutWalls(u);
            // Only changes the order in which equally good neighbours are queued.
            neighbors.Reverse();
            return neighbors;
        }

        /// <summary>
        /// Returns the ghost-to-state distance from a closed square without searching, otherwise
        /// resumes the paused search until that state is expanded, or returns maxVal.
        /// </summary>
        public int AbstractDist(Point stateToFind)
        {
            if (IsClosed(stateToFind))
                return d[stateToFind.Y][stateToFind.X];
            else if (ResumeRRA(stateToFind))
                return d[stateToFind.Y][stateToFind.X];
            else
                return maxVal;
        }

        private bool IsClosed(Point state)
        {
            // A square is closed once it has a finite d and is no longer waiting in the queue.
            return ((d[state.Y][state.X] != maxVal) && (!q.Contains(state)));
        }

        private void InitializeState(Point st)
        {
            int searchNumber = search[st.Y][st.X];
            // For example, a square last seen in search 2, now counter 3, with pathCost[2] = 10, d
            // = 4 and h = 3: h becomes 6, then 6 - (deltah[3] - deltah[2]) = 6 - 2 = 4. It is
            // finally kept at least as large as map.heuristic, and d is reset.
            if (searchNumber != counter && searchNumber != 0)
            {
                if (d[st.Y][st.X] + heuristics[st.Y][st.X] < pathCost[searchNumber])
                    heuristics[st.Y][st.X] = pathCost[searchNumber] - d[st.Y][st.X];
                heuristics[st.Y][st.X] = heuristics[st.Y][st.X] - (deltah[counter] - deltah[searchNumber]);
                heuristics[st.Y][st.X] = Math.Max(heuristics[st.Y][st.X], map.heuristic(st, goalStatePacman));
                d[st.Y][st.X] = maxVal;
            }
            else if (searchNumber == 0)
            {
                d[st.Y][st.X] = maxVal;
                heuristics[st.Y][st.X] = map.heuristic(st, goalStatePacman);
            }
            search[st.Y][st.X] = counter;
        }
    }

    /// <summary>
    /// A position at a given time step, usable as a hash key: equal only when both time and
    /// position match.
    /// </summary>
    public struct SpaceTimeState
    {
        public int time;
        public Point position;
        public SpaceTimeState(int time, Point position)
        {
            this.time = time;
            this.position = position;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is SpaceTimeState))
            {
                return false;
            }
            else
            {
                SpaceTimeState sArg = (SpaceTimeState)obj;
                return time == sArg.time && position.Equals(sArg.position);
            }
        }

        public override int GetHashCode()
        {
            var hashCode = 1484454286;
            hashCode = hashCode * -1521134295 + time.GetHashCode();
            hashCode = hashCode * -1521134295 + EqualityComparer<Point>.Default.GetHashCode(position);
            return hashCode;
        }
    }

    /// <summary>
    /// Equality and hash use only spaceTimeState, so two values that differ only in pacman are
    /// treated as the same key.
    /// </summary>
    public struct SpaceTimeStateWithPacman
    {
        public SpaceTimeState spaceTimeState;
        public int pacman;

        public SpaceTimeStateWithPacman(SpaceTimeState spaceTimeState, int pacman)
        {
            this.spaceTimeState = spaceTimeState;
            this.pacman = pacman;
        }

        public SpaceTimeStateWithPacman(int time, Point position, int pacman)
        {
            this.spaceTimeState = new SpaceTimeState(time, position);
            this.pacman = pacman;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is SpaceTimeStateWithPacman))
            {
                return false;
            }

            var arg = (SpaceTimeStateWithPacman)obj;
            return EqualityComparer<SpaceTimeState>.Default.Equals(spaceTimeState, arg.spaceTimeState);
        }

        public override int GetHashCode()
        {
            return -1914317023 + EqualityComparer<SpaceTimeState>.Default.GetHashCode(spaceTimeState);
        }

    }
}
