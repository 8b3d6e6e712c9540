/*
 * Plans pacman paths like the prioritized HCA solver but with the generalized adaptive space-time
 * A*, letting each search reuse states released since the previous pass. A failing pacman no
 * longer ends the pass: every pacman is still planned, the first failure is remembered, and then
 * all paths and the priority order are copied into oldPaths and oldOrder. FreedSTS compares that
 * snapshot with the reservation table built so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using Priority_Queue;
using Microsoft.Xna.Framework;

namespace Bakalarska_prace___Pac_man
{
    class HCGAA : MAPFSolver
    {
        int currentPacmanNumber;
        /// <summary>
        /// Indexed by list position in the previous pass, not by pacman number; oldOrder gives the
        /// number at each position.
        /// </summary>
        public List<List<Point>> oldPaths= new List<List<Point>>();
        public List<int> oldOrder = new List<int>();

        private readonly List<RRAs> rRAs = new List<RRAs>();

        public HCGAA(Map map) : base(map)
        {
            this.heuristic = HeuristicHCA;

            for (int i = 0; i < map.pacmen.Count; i++)
            {
                map.pacmen[i].aStar = new GeneralizedAdaptiveSpaceTimeAStar(map, map.pacmen[i], this);
                oldPaths.Add(new List<Point>());
                // Starting order 0 to n-1 with empty old paths, so the very first pass frees
                // nothing.
                oldOrder.Add(i);
                rRAs.Add(new RRAs());
            }
        }

        public override bool Paths()
        {
            int times = 0,index;
            int factorialLimit = map.pacmen.Count > 5 ? map.pacmen.Count * 10 : GlobContent.Factorial(map.pacmen.Count);      

            //výpočet A* + pokud nelze nalezvnout volnou cestu pro Pacmana -> zprava priority
            while (times < factorialLimit)
            {
                reservationTable.Clear();
                index = -1;
                for (int i = 0; i < map.pacmen.Count; i++)
                {
                    currentPacmanNumber = map.pacmen[i].number;
                    rRAs[map.pacmen[i].number] = new RRAs(map, map.ghosts[map.pacmen[i].number].position, map.pacmen[i].position);
                    map.pacmen[i].path = map.pacmen[i].aStar.Path(FreedSTS(i));
                    
                    //není možné najít cestu pro Pacmana - totéž co u PP algoritmů při chybějící cestě
                    if (map.pacmen[i].path == null && index == -1)
                    {
                        // Only the first failure is recorded, so that pacman is the one promoted;
                        // later pacmen are still planned against the reservations of the
                        // successful ones.
                        index = i;
                    }

                    if (map.pacmen[i].path != null)
                    {
                        for (int j = 0; j < map.searchDepthLimit; j++)
                        {
                            reservationTable.Add(new SpaceTimeStateWithPacman(j, map.pacmen[i].path[j], map.pacmen[i].number));
                        }
                    }
                }

                // The snapshot is taken before the success test and kept in fields, so the first
                // pass of the next call to Paths compares against this call's final paths; a null
                // path leaves an empty list.
                oldPaths.Clear();
                for (int i = 0; i < map.pacmen.Count; i++)
                {
                    oldPaths.Add(new List<Point>());
                    if (map.pacmen[i].path == null)
                        continue;
                    for (int j = 0; j < map.pacmen[i].path.Count; j++)
                        oldPaths[i].Add(map.pacmen[i].path[j]);
                }
                oldOrder.Clear();
                for (int i = 0; i < map.pacmen.Count; i++)
                    oldOrder.Add(map.pacmen[i].number);


                //nalezenou cestu pro všechny aktéry
                if (index == -1)
                {
                    return true;
                }
                
                MovePacmanToTopPriority(index);

                times++;
            }

            return false;
        }

        /// <summary>
        /// Uvolneni dulezitych STS z path v predchozi iteraci hledani (alg HCGAA)
        /// </summary>
        private List<SpaceTimeState> FreedSTS(int pacmanIndex)
        {
            List<SpaceTimeState> freedStates = new List<SpaceTimeState>();
            int pacmanNumber = map.pacmen[pacmanIndex].number;
            // Walks the previous order only up to this pacman's own position, e.g. with old order
            // [2, 0, 1] pacman 1 looks at the old paths of 2 and 0. A state at time j on those
            // paths is freed when absent from the reservation table, which here holds only pacmen
            // planned earlier in this pass; the probe uses -1 as pacman number.
            for (int i = 0; i < oldPaths.Count; i++)
            {
                if (pacmanNumber == oldOrder[i])
                    break;

                if (oldPaths[i].Count == 0)
                    continue;

                for (int j = 0; j < map.searchDepthLimit; j++)
                {
                    if (!reservationTable.Contains(new SpaceTimeStateWithPacman(j, oldPaths[i][j], -1)))
                        freedStates.Add(new SpaceTimeState(j, oldPaths[i][j]));
                }
            }

            return freedStates;
        }

        public int HeuristicHCA(Point toFind, Point goal)
        {
            return rRAs[currentPacmanNumber].AbstractDist(toFind);
        }
    }
}
