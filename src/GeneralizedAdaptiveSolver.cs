using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using static Bakalarska_prace___Pac_man.Map;

//sequential planning (Cooperative GAA* algorithm)
namespace Bakalarska_prace___Pac_man
{
    class GeneralizedAdaptiveSolver : MAPFSolver
    {
        public List<List<Point>> oldPaths = new List<List<Point>>();            //old paths, used for finfing fried SpaceTimeStates
        public List<int> oldOrder = new List<int>();                           // old orders, used for finfing fried SpaceTimeStates
        /// <summary>
        /// oldPaths starts with one empty list per pacman and oldOrder with the indexes 0..n-1, so
        /// the first round frees nothing.
        /// </summary>
        public GeneralizedAdaptiveSolver(Map map, Map.Heuristic heuristic) : base(map)              //initialize heruistics, oldPaths and oldOrder
        {
            this.heuristic = heuristic;
            for (int i = 0; i < map.pacmen.Count; i++)
            {
                map.pacmen[i].aStar = new GeneralizedAdaptiveSpaceTimeAStar(map, map.pacmen[i], this);
                oldPaths.Add(new List<Point>());
                oldOrder.Add(i);
            }
        }
        public override bool Paths()
        {
            int safe = 0;
            int index;
            // Retry limit: n! for up to five pacmen (3 gives 6, 5 gives 120), otherwise 10 per
            // pacman (6 gives 60 rather than 720).
            int maxAtempts = map.pacmen.Count > 5 ? map.pacmen.Count * 10 : GlobContent.Factorial(map.pacmen.Count);
            while (safe < maxAtempts)       // limit for try overs
            {
                // Every round plans all pacmen again in the current list order, each avoiding the
                // states reserved by those planned before it.
                reservationTable.Clear();           // clears table of already solved pacmen   
                index = -1;
                for (int j = 0; j < map.pacmen.Count; j++)          //for each pacman in current order...
                {
                    // FreedSTS runs before this pacman's path is reserved, so the table holds only
                    // pacmen earlier in this round.
                    map.pacmen[j].path = map.pacmen[j].aStar.Path(FreedSTS(j)); //finds path if it exists
                    // Only the first failing pacman is recorded; later pacmen are still planned so
                    // their paths are saved below.
                    if (map.pacmen[j].path == null && index == -1)      // algorithm for pacman stopped, not existing path
                    {
                        index = j;
                    }
                    if (map.pacmen[j].path != null)         // path was found -> adding path to reservation table
                    {
                        // Only the first searchDepthLimit steps are reserved, so every found path
                        // must have at least that many entries.
                        for (int i = 0; i < map.searchDepthLimit; i++)
                            reservationTable.Add(new SpaceTimeStateWithPacman(i, map.pacmen[j].path[i], map.pacmen[j].number));
                    }
                }

                // Copies indexed by position in this round's order; a pacman without a path gets
                // an empty list.
                oldPaths.Clear();
                for (int i = 0; i < map.pacmen.Count; i++)                  // saving paths for deletion purpose
                {
                    oldPaths.Add(new List<Point>());
                    if (map.pacmen[i].path == null) continue;
                    for (int j = 0; j < map.pacmen[i].path.Count; j++) oldPaths[i].Add(map.pacmen[i].path[j]);
                }

                oldOrder.Clear();
                for (int j = 0; j < map.pacmen.Count; j++) oldOrder.Add(map.pacmen[j].number);

                if (index == -1)
                {
                    return true;           // algorithm finished successfully (found all paths)
                }
                MovePacmanToTopPriority(index);         // algorithm finished unsuccessfully (didn't found path for pacman at position ¨index¨) 
                safe++;
            }
            return false;                               // algorithm finished unsuccessfully (exeeded maximum number of iterations)
        }
        //finds freed space time states of pacman with definite pacmanIndex
        private List<SpaceTimeState> FreedSTS(int pacmanIndex)
        {
            List<SpaceTimeState> list = new List<SpaceTimeState> { };
            int pacmanNumber = map.pacmen[pacmanIndex].number;                              // pacman number --> order
            for (int j = 0; j < oldPaths.Count; j++)                              //for every path in stored paths
            {
                // Only pacmen that came before this one in the previous round can have freed
                // states for it.
                if (pacmanNumber == oldOrder[j]) break;                             // break when pacman number occurs
                if (oldPaths[j].Count == 0) continue;
                // A state reserved last round but not now is freed; the pacman field is -1, so
                // only time and position are matched.
                for (int i = 0; i < map.searchDepthLimit; i++)                                  // checks if stored states exist in current RestervationTable -> si ststates
                    if (!reservationTable.Contains(new SpaceTimeStateWithPacman(i, oldPaths[j][i], -1)))
                        list.Add(new SpaceTimeState(i, oldPaths[j][i]));
            }
            return list;
        }
    }
}
