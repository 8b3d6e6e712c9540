using System;
using Microsoft.Xna.Framework;

//sequential planning (Cooperative A* algorithm)
namespace Bakalarska_prace___Pac_man
{
    public class CooperativeAStarSolver : MAPFSolver
    {
        public CooperativeAStarSolver(Map map, Map.Heuristic heuristic) : base(map)
        {
            this.heuristic = heuristic;
            for (int i = 0; i < map.pacmen.Count; i++)
            {
                map.pacmen[i].aStar = new SpaceTimeAStar(map, map.pacmen[i], this);
            }
        }
        public override bool Paths()
        {
            int safe = 0;
            int index;
            int maxAtempts = map.pacmen.Count > 5 ? map.pacmen.Count * 10 : GlobContent.Factorial(map.pacmen.Count);
            while (safe < maxAtempts)
            {
                reservationTable.Clear();           // clears table of already solved pacmen
                index = -1;
                for (int i = 0; i < map.pacmen.Count; i++)              // cycle for finding paths to all pacmen
                {
                    map.pacmen[i].path = map.pacmen[i].aStar.Path(null);
                    if (map.pacmen[i].path == null)                     // path for actual pacman wasn't found
                    {
                        index = i;
                        break;
                    }
                    else                                                // path was found -> adding path to reservation table
                        for (int j = 0; j < map.searchDepthLimit; j++)
                            reservationTable.Add(new SpaceTimeStateWithPacman(j, map.pacmen[i].path[j], map.pacmen[i].number));
                }
                if (index == -1) return true;           // algorithm finished successfully (found all paths)
                MovePacmanToTopPriority(index);         // algorithm finished unsuccessfully (didn't found path for pacman at position ¨index¨) 
                safe++;
            }
            return false;                               // algorithm finished unsuccessfully (exeeded maximum number of iterations)
        }
    }
}
