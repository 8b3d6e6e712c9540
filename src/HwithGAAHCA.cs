/*
 * Runs the same prioritized space-time A* with repeated passes as HCA, but takes its heuristic
 * from one ResumableAStarSearch per pacman, built once in the constructor from the matching
 * ghost's and pacman's positions. Instead of rebuilding the distance table each pass, every pass
 * after the first calls BasicSearchAfterPacManMove on it before that pacman's search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Priority_Queue;
using Microsoft.Xna.Framework;

namespace Bakalarska_prace___Pac_man
{
    class HwithGAAHCA : MAPFSolver
    {
        int currentPacmanNumber;
        private readonly List<ResumableAStarSearch> rRGAAs = new List<ResumableAStarSearch>();
        /// <summary>
        /// A field rather than a local, so it stays false across calls to Paths; only the very
        /// first pass of the solver's life skips the update.
        /// </summary>
        bool firstSearch = true;

        public HwithGAAHCA(Map map) : base(map)
        {
            this.heuristic = HeuristicHCA;

            for (int i = 0; i < map.pacmen.Count; i++)
            {
                map.pacmen[i].aStar = new SpaceTimeAStar(map, map.pacmen[i], this);
                rRGAAs.Add(new ResumableAStarSearch(map, map.ghosts[map.pacmen[i].number].position, map.pacmen[i].position, map.pacmen[i]));
            }
        }

        public override bool Paths()
        {
            int times = 0;
            int index;
            int factorialLimit = map.pacmen.Count > 5 ? map.pacmen.Count * 10 : GlobContent.Factorial(map.pacmen.Count);      

            //výpočet A* + pokud nelze nalezvnout volnou cestu pro Pacmana -> zprava priority
            while (times < factorialLimit)
            {
                reservationTable.Clear();
                index = -1;
                for (int i = 0; i < map.pacmen.Count; i++)
                {
                    // Must be set before Path runs, because HeuristicHCA ignores its goal argument
                    // and picks the search by this number.
                    currentPacmanNumber = map.pacmen[i].number;
                    if (!firstSearch)
                    {
                        rRGAAs[map.pacmen[i].number].BasicSearchAfterPacManMove();
                    }
                    map.pacmen[i].path = map.pacmen[i].aStar.Path(null);

                    //není možné najít cestu pro Pacmana - totéž co u PP algoritmů při chybějící cestě
                    if (map.pacmen[i].path == null)
                    {
                        index = i;
                        // Stopping here leaves later pacmen unplanned in this pass; the failing
                        // one is promoted and the whole pass repeats.
                        break;
                    }

                    for (int j = 0; j < map.searchDepthLimit; j++)
                    {
                        reservationTable.Add(new SpaceTimeStateWithPacman(j, map.pacmen[i].path[j], map.pacmen[i].number));
                    }
                }

                firstSearch = false;

                //nalezenou cestu pro všechny aktéry
                if (index == -1) 
                    return true;
                
                MovePacmanToTopPriority(index);

                times++;
            }

            return false;
        }

        public int HeuristicHCA(Point toFind, Point goal)
        {
            return rRGAAs[currentPacmanNumber].AbstractDist(toFind);
        }
    }
}
